/*
 * Wraps one SQLite file per manager name behind a lazily opened connection held in a static map,
 * so every instance built with the same name shares, and locks on, one connection. Ad hoc queries,
 * scalar calls and cached prepared statements run on that connection. They join this instance's
 * single active transaction when one is open. The bulk insert, migration and action-saving methods
 * each open their own short-lived connection with its own transaction. Most entry points return
 * early when DataAccessManager is not initialised; errors that look like a corrupt image trigger
 * one REINDEX and one retry, and SQLite's Corrupt code raises a process-wide flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using APICommon.Common;
using log4net;
using Mono.Data.Sqlite;

namespace Core
{
	/// <summary>
	/// Instances that share a manager name share one open connection through the static map, but
	/// each instance keeps its own transaction, prepared statement cache and fix counter.
	/// </summary>
	public class DatabaseManager : Core.DataAccess.IDatabaseManager
	{
		private static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private readonly string _managerName;
		private readonly string _dbConnectionString;
		/// <summary>
		/// Counts calls to TryFixDatabase on this instance; it only feeds the log message and is
		/// never reset.
		/// </summary>
		private int _dbFixAttemptCount = 0;
		/// <summary>
		/// At most one transaction per instance. ExecuteNonQuery, GetDataTable, ExecuteScalar and
		/// the prepared calls attach it to their commands while it is set, and CommitTransaction or
		/// RollbackTransaction clear it.
		/// </summary>
		private SqliteTransaction _activeTransaction;
		/// <summary>
		/// Static and keyed by manager name, so every instance constructed with the same name
		/// reuses one connection object and locks on that same object.
		/// </summary>
		private static readonly Dictionary<string, SqliteConnection> DatabaseConnections = new Dictionary<string, SqliteConnection>();
		public SqliteConnection DatabaseConnection
		{
			get
			{
				// The connection is opened lazily on first use. It is opened again after Cleanup
				// has removed the entry or Disconnect has closed it.
				if (!DatabaseConnections.ContainsKey(_managerName) || DatabaseConnections[_managerName] == null || DatabaseConnections[_managerName].State == ConnectionState.Closed)
				{
					LogWriter.Debug("Connecting to database [" + _dbConnectionString + "]");

					// CreateConnection returns null when Open fails, so the map may hold null
					// here; the null check above makes the next read try to connect again.
					DatabaseConnections[_managerName] = CreateConnection(_dbConnectionString);
				}
				return DatabaseConnections[_managerName];
			}
		}
		/// <summary>
		/// Set by HandleCorruption and cleared nowhere in this class, so once any instance sees
		/// SQLite's Corrupt code the flag stays true for the rest of the process.
		/// </summary>
		private static bool _corruptionFound = false;

		public static bool CorruptionFound
		{
			get { return _corruptionFound; }
		}

		/// <summary>
		/// Never reassigned in this class, so PrepareStatement returns early for a cached key and
		/// ClearPreparedStatements keeps every cached command.
		/// </summary>
		private bool PersistPreparedStatements = true;

		/// <summary>
		/// Commands prepared against the shared connection, keyed by caller-chosen names; the
		/// prepared execute methods rebind their parameters on every call.
		/// </summary>
		private readonly Dictionary<string, SqliteCommand> _preparedStatements = new Dictionary<string, SqliteCommand>();

		/// <summary>
		/// The name given here becomes the key into the shared connection map, so two instances
		/// built with the same name use one connection.
		/// </summary>
		public DatabaseManager(string inputFile, string managerName)
		{
			_managerName = managerName;
			LogWriter.Debug("Instantiated manager Name[" + _managerName + "]");

			try
			{
				// Only the connection string is built here; no connection is opened until
				// DatabaseConnection is first read. BusyTimeout and the shared cache setting are
				// passed to the provider as written.
				_dbConnectionString = string.Format("URI=file:{0},Version=3,BusyTimeout=100,cache=shared", inputFile);
			}
			catch (SqliteException e)
			{
				if (e.ErrorCode.Equals(SQLiteErrorCode.Corrupt))
					HandleCorruption(e);
				else
					LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Failed creating database connection"));
				throw;
			}
			catch (Exception e)
			{
				LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Failed creating database connection"));
				throw;
			}
		}

		/// <summary>
		/// An Open failure is logged and turned into a null result instead of an exception.
		/// </summary>
		private static SqliteConnection CreateConnection(string connectionString)
		{
			try
			{
				SqliteConnection newConnection = new SqliteConnection(connectionString);
				newConnection.Open();
				return newConnection;
			}
			catch (Exception e)
			{
				LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Failed connecting to database"));
			}

			return null;
		}

		/// <summary>
		/// Removing the entry makes the next DatabaseConnection read build a brand new connection
		/// object for this name.
		/// </summary>
		private void RemoveConnection()
		{
			if (DatabaseConnections.ContainsKey(_managerName))
				DatabaseConnections.Remove(_managerName);
		}

		/// <summary>
		/// Closes the connection for every instance that shares this manager name but keeps the map
		/// entry, so the next DatabaseConnection read opens a new connection in its place.
		/// </summary>
		public void Disconnect()
		{
			if (DatabaseConnections.ContainsKey(_managerName) && DatabaseConnections[_managerName] != null && DatabaseConnections[_managerName].State != ConnectionState.Closed)
			{
				DatabaseConnections[_managerName].Close();
			}
		}

		/// <summary>
		/// Closing before removing ensures the dropped connection is not left open once nothing in
		/// the map refers to it.
		/// </summary>
		public void Cleanup()
		{
			Disconnect();
			RemoveConnection();
		}

		/// <summary>
		/// Logs and raises the process-wide CorruptionFound flag; unlike TryFixDatabase it neither
		/// retries nor repairs anything.
		/// </summary>
		private static void HandleCorruption(Exception e)
		{
			LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "SQLite Database corruption found"));
			_corruptionFound = true;
		}

		/// <summary>
		/// Returns false without touching the database when DataAccessManager is not initialised,
		/// when BeginTransaction throws, or when this instance already holds a transaction, so
		/// transactions cannot be nested.
		/// </summary>
		public bool StartTransaction()
		{
			if (!DataAccessManager.IsInitialised)
			{
				LogWriter.Warn("Terminating, DataAccessManager not initialised");
				return false;
			}

			if (_activeTransaction == null)
			{
				// The lock is taken on the connection object itself, so it serialises against
				// every other call on any instance sharing this manager name.
				lock (DatabaseConnection)
				{
					try
					{
						_activeTransaction = DatabaseConnection.BeginTransaction();
						LogWriter.Info("Started Transaction");
						return true;
					}
					catch (Exception e)
					{
						LogWriter.Error("Failed starting transaction", e);
					}
					return false;
				}
			}

			LogWriter.Error("Cannot start a transaction when one is already active, commit existing transactions first");
			return false;
		}

		public bool CommitTransaction()
		{
			if (_activeTransaction != null)
			{
				lock (DatabaseConnection)
				{
					// This message is written before Commit runs, so it appears in the log even
					// when the commit then fails.
					LogWriter.Info("Committed Transaction");
					bool committed = false;
					try
					{
						_activeTransaction.Commit();
						committed = true;
					}
					catch (SqliteException e)
					{
						SQLiteErrorCode errorCode = e.ErrorCode;
						if (errorCode.Equals(SQLiteErrorCode.Corrupt))
							HandleCorruption(e);
						else
							LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Failed committing transaction"));
					}
					catch (Exception e)
					{
						LogWriter.Error("Failed committing transaction: " + ErrorHandler.ExtractExceptionInfo(e));
					}
					// The transaction reference is cleared even when Commit threw, because both
					// exception paths are caught above; false is returned in that case.
					_activeTransaction = null;
					return committed;
				}
			}
			LogWriter.Error("No active transaction to commit");
			return false;
		}

		/// <summary>
		/// An exception from Rollback reaches the caller before the field below is cleared, since
		/// nothing here catches it.
		/// </summary>
		public bool RollbackTransaction()
		{
			if (_activeTransaction != null)
			{
				lock (DatabaseConnection)
				{
					// As in CommitTransaction, the message is logged before the operation it
					// reports has run.
					LogWriter.Info("Rolled back Transaction");
					_activeTransaction.Rollback();
					_activeTransaction = null;
					return true;
				}
			}
			LogWriter.Error("No active transaction to rollback");
			return false;
		}

		/// <summary>
		/// Returns an empty table when not initialised unless overrideInitialisationCheck is set. A
		/// SqliteException is logged and swallowed, returning whatever FillDatatable had loaded by
		/// then; any other exception is logged and rethrown once the command is disposed.
		/// </summary>
		public DataTable GetDataTable(string sql, bool overrideInitialisationCheck = false)
		{
			LogWriter.Debug(string.Format("GetDataTable[{0}][{1}]", Thread.CurrentThread.ManagedThreadId, sql));
			var dt = new DataTable();

			if (!DataAccessManager.IsInitialised && !overrideInitialisationCheck)
			{
				LogWriter.Warn("Terminating, DataAccessManager not initialised");
				return dt;
			}

			// This placeholder gives the finally block a command to dispose if the lock or the
			// constructor below throws before the real command is assigned.
			SqliteCommand command = new SqliteCommand();
			try
			{
				lock (DatabaseConnection)
				{
					command = new SqliteCommand(sql, DatabaseConnection);
					// Joining the active transaction lets this read run inside it instead of as a
					// separate statement on the shared connection.
					if (_activeTransaction != null)
						command.Transaction = _activeTransaction;

					FillDatatable(command, dt);
				}
			}
			catch (SqliteException e)
			{
				if (e.ErrorCode.Equals(SQLiteErrorCode.Corrupt))
					HandleCorruption(e);
				else
					LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e));
			}
			catch (Exception e)
			{
				LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e));
				throw;
			}
			finally
			{
				command.Dispose();
			}
			LogWriter.Info("Rows Returned[" + dt.Rows.Count + "]");
			return dt;
		}

		/// <summary>
		/// Builds the columns from the reader's reported field types, then copies each row. Null
		/// values and types missing from the chain below are left unset, so those cells read as
		/// DBNull. Exceptions are logged and rethrown, so GetDataTable handles them as well.
		/// </summary>
		private static void FillDatatable(SqliteCommand command, DataTable dt)
		{
			try
			{
				SqliteDataReader reader = command.ExecuteReader();

				int totalNumberFields = reader.FieldCount;

				for (int i = 0; i < reader.FieldCount; i++)
				{
					DataColumn col = new DataColumn
					{
						DataType = reader.GetFieldType(i),
						ColumnName = reader.GetName(i)
					};
					dt.Columns.Add(col);
				}
				while (reader.Read())
				{
					DataRow dr = dt.NewRow();

					for (int i = 0; i < totalNumberFields; i++)
					{
						if (!reader.IsDBNull(i))
						{
							// Each branch uses the typed getter matching the column type so the
							// value fits the DataColumn created above. The bool branch goes
							// through SafeCastToBoolean, which accepts a bool, a long (true above
							// zero) or a parsable string from GetValue.
							if (reader.GetFieldType(i) == typeof(string))
								dr[dt.Columns[i].ColumnName] = reader.GetString(i);
							else if (reader.GetFieldType(i) == typeof(Int16))
								dr[dt.Columns[i].ColumnName] = reader.GetInt16(i);
							else if (reader.GetFieldType(i) == typeof(Int32))
								dr[dt.Columns[i].ColumnName] = reader.GetInt32(i);
							else if (reader.GetFieldType(i) == typeof(Int64))
								dr[dt.Columns[i].ColumnName] = reader.GetInt64(i);
							else if (reader.GetFieldType(i) == typeof(bool))
								dr[dt.Columns[i].ColumnName] = SafeCastToBoolean(reader.GetValue(i));
							else if (reader.GetFieldType(i) == typeof(byte))
								dr[dt.Columns[i].ColumnName] = reader.GetByte(i);
							else if (reader.GetFieldType(i) == typeof(char))
								dr[dt.Columns[i].ColumnName] = reader.GetChar(i);
							else if (reader.GetFieldType(i) == typeof(DateTime))
								dr[dt.Columns[i].ColumnName] = reader.GetDateTime(i);
							else if (reader.GetFieldType(i) == typeof(decimal))
								dr[dt.Columns[i].ColumnName] = reader.GetDecimal(i);
							else if (reader.GetFieldType(i) == typeof(double))
								dr[dt.Columns[i].ColumnName] = reader.GetDouble(i);
							else if (reader.GetFieldType(i) == typeof(Single))
								dr[dt.Columns[i].ColumnName] = reader.GetFloat(i);
							else if (reader.GetFieldType(i) == typeof(Guid))
								dr[dt.Columns[i].ColumnName] = reader.GetGuid(i);
						}
					}
					dt.Rows.Add(dr);
				}
				dt.EndLoadData();
				reader.Close();
				reader.Dispose();
			}
			catch (SqliteException e)
			{
				if (e.ErrorCode.Equals(SQLiteErrorCode.Corrupt))
					HandleCorruption(e);
				else
					LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e));
				// Rethrowing leaves the final decision to the caller; for a SqliteException,
				// GetDataTable repeats the corrupt check and logging on the same exception.
				throw;
			}
			catch (Exception e)
			{
				LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e));
				throw;
			}
		}

		/// <summary>
		/// Returns the affected row count, or 0 when not initialised or when the statement fails;
		/// failures are logged, not thrown. A corrupt-looking error triggers one repair and one
		/// retry.
		/// </summary>
		public int ExecuteNonQuery(string sql, bool ignoreInitialisedState = false)
		{
			LogWriter.Info(string.Format("ExecuteNonQuery[{0}][{1}]", Thread.CurrentThread.ManagedThreadId, sql));

			if (!ignoreInitialisedState && !DataAccessManager.IsInitialised)
			{
				LogWriter.Warn(string.Format("Terminating, DataAccessManager not initialised SQL[{0}]", sql));
				return 0;
			}

			int rowsEffected = 0;
			int tryCount = 0;
			bool retry = true;

			// Trace: the first attempt throws a corrupt-looking error with tryCount 0, so
			// TryFixDatabase runs, tryCount becomes 1 and the loop repeats; if the second attempt
			// throws too, tryCount < 1 fails and the error is only logged, leaving rowsEffected at
			// 0.
			while (retry)
			{
				if (tryCount > 0)
				{
					LogWriter.Warn(string.Format("Retrying [{0}] times NonQuery [{1}]", tryCount, sql));
				}
				try
				{
					// Cleared before executing so that only the corrupt branch in the catch can
					// request another pass.
					retry = false;
					lock (DatabaseConnection)
					{
						SqliteCommand command = new SqliteCommand(sql, DatabaseConnection);
						if (_activeTransaction != null)
							command.Transaction = _activeTransaction;

						rowsEffected = command.ExecuteNonQuery();
						command.Dispose();
					}
					LogWriter.Info("Rows effected[" + rowsEffected.ToString() + "]");
				}
				catch (Exception e)
				{
					// TryFixDatabase calls this method again with "REINDEX", so that inner call
					// does not try to fix the database again.
					if (CheckExceptionForCorruptImage(e) && tryCount < 1 && sql != "REINDEX")
					{
						LogWriter.Error(string.Format("Corrupt Database File found while performing NonQuery [{0}]", sql));
						TryFixDatabase();
						tryCount++;
						retry = true;
					}
					else
					{
						LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, string.Format("Failed performing NonQuery [{0}]", sql)));
					}
				}
			}

			return rowsEffected;
		}

		internal bool IsDatabaseIntegrityOk()
		{
			// Mono.Data.Sqlite reads the file when it opens it, so a file that is no database leaves no connection.
			if (DatabaseConnection == null)
				return false;

			// Passing true skips the initialisation check, so integrity can be checked before
			// DataAccessManager is ready. An error swallowed by GetDataTable yields an empty
			// table, which falls through to false with nothing logged.
			DataTable result = GetDataTable("pragma integrity_check", true);

			if (result.Rows.Count == 1 && ((string)result.Rows[0][0]).Equals("ok"))
				return true;

			foreach (DataRow row in result.Rows)
			{
				LogWriter.Error(string.Format("DB Integrity Problem: {0}", row[0]));
			}

			return false;
		}

		/// <summary>
		/// Treats an exception as a corrupt image only when its HResult equals this specific value
		/// and its message does not mention a constraint violation, so a constraint failure
		/// carrying the same HResult is kept out of the repair-and-retry path.
		/// </summary>
		private static bool CheckExceptionForCorruptImage(Exception exception)
		{
			int errorCode = exception.HResult;
			bool corruptException = false;
			if (errorCode == -2147467259)
			{
				corruptException = true;
				if (exception.Message != null && exception.Message.Contains("Abort due to constraint violation"))
				{

					corruptException = false;
				}
			}
			return corruptException;
		}

		/// <summary>
		/// Waits half a second, then runs REINDEX through ExecuteNonQuery, which rebuilds the
		/// database's indexes; a failure there is logged by ExecuteNonQuery rather than thrown.
		/// </summary>
		internal void TryFixDatabase()
		{
			_dbFixAttemptCount++;
			LogWriter.Warn(string.Format("Trying to fix the database Attempt[{0}]..", _dbFixAttemptCount));
			Thread.Sleep(500);
			ExecuteNonQuery("REINDEX");
		}

		//Large performance boost vs Insert
		public int BulkCopyTrackHistoryForMigration(List<TrackHistoryItem> trackHistoryItems)
		{
			// Rebuilds TrackHistory from the given items inside one transaction on its own
			// connection, so _activeTransaction and the shared lock are not involved. Rows go
			// first into a temporary table whose UNIQUE (Artist, Title) constraint rejects
			// duplicates; each rejected row is logged and skipped. The old table is then dropped,
			// recreated with the same schema and refilled from the temporary one. Returns the
			// number of rows accepted.
			int tracksCount = 0;

			using (SqliteConnection connection = new SqliteConnection(_dbConnectionString))
			{
				connection.Open();
				using (SqliteCommand command = new SqliteCommand(connection))
				{
					using (SqliteTransaction transaction = connection.BeginTransaction())
					{
						command.CommandText = "CREATE TABLE TrackHistory_temp ("
											  + "ID INTEGER NOT NULL, "
											  + "Artist TEXT NOT NULL, "
											  + "Title TEXT NOT NULL, "
											  + "DateAdded VARCHAR(23), "
											  + "PRIMARY KEY (ID), "
											  + "UNIQUE (Artist, Title));";
						// If TrackHistory_temp already exists this statement throws, and because
						// it sits outside the per-row try the exception leaves the method with the
						// transaction uncommitted.
						command.ExecuteNonQuery();

						command.CommandText = "insert into TrackHistory_temp (ID, Artist, Title, DateAdded) "
											  + "values (@ID, @Artist, @Title, @DateAdded);";

						foreach (TrackHistoryItem trackHistoryItem in trackHistoryItems)
						{
							try
							{
								command.Parameters.AddWithValue("@ID", trackHistoryItem.Id);
								command.Parameters.AddWithValue("@Artist", trackHistoryItem.Artist);
								command.Parameters.AddWithValue("@Title", trackHistoryItem.Title);
								command.Parameters.AddWithValue("@DateAdded", trackHistoryItem.DateAdded);

								command.ExecuteNonQuery();
								// Parameters are cleared after every row, on success and in the
								// catch, so the next row's AddWithValue calls do not pile onto old
								// ones.
								command.Parameters.Clear();
								tracksCount++;
							}
							catch (Exception e)
							{
								LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Failed migrating"));
								command.Parameters.Clear();
							}
						}

						// From here on any exception escapes the method before Commit, so none of
						// the drop, recreate or copy steps are committed.
						command.CommandText = "DROP TABLE [TrackHistory];";
						command.ExecuteNonQuery();

						command.CommandText = "CREATE TABLE TrackHistory ("
											  + "ID INTEGER NOT NULL, "
											  + "Artist TEXT NOT NULL, "
											  + "Title TEXT NOT NULL, "
											  + "DateAdded VARCHAR(23), "
											  + "PRIMARY KEY (ID), "
											  + "UNIQUE (Artist, Title));";
						command.ExecuteNonQuery();

						command.CommandText = "INSERT INTO [TrackHistory] (ID, Artist, Title, DateAdded) SELECT ID, Artist, Title, DateAdded from [TrackHistory_temp];";
						command.ExecuteNonQuery();

						command.CommandText = "DROP TABLE TrackHistory_temp;";
						command.ExecuteNonQuery();

						transaction.Commit();
					}
				}
				connection.Close();
			}

			return tracksCount;
		}

		//For inserting 1000's of rows quickly
		public int BulkInsert(List<TrackHistoryItem> trackHistoryItems)
		{
			// Inserts each item into TrackHistory on a separate connection inside one transaction,
			// letting SQLite assign the ID, then writes every entry of the item's Artists list to
			// TrackHistoryArtists under that ID. A failing item is counted and its exception kept
			// while the loop moves on, and one summary warning is written at the end. Returns the
			// number of items whose main row and all artist rows were inserted.
			LogWriter.Debug(string.Format("BulkInsert() trackHistoryItemsCount[{0}]", trackHistoryItems.Count));
			int tracksCount = 0;
			int countFailures = 0;
			Exception lastException = null;
			using (SqliteConnection connection = new SqliteConnection(_dbConnectionString))
			{
				connection.Open();
				using (SqliteCommand command = new SqliteCommand(connection))
				{
					using (SqliteTransaction transaction = connection.BeginTransaction())
					{
						foreach (TrackHistoryItem trackHistoryItem in trackHistoryItems)
						{
							try
							{
								command.CommandText = "insert into TrackHistory "
													  + "(Artist, Title, DateAdded) "
													  + "values (@Artist, @Title, @DateAdded);";

								command.Parameters.AddWithValue("@Artist", trackHistoryItem.Artist);
								command.Parameters.AddWithValue("@Title", trackHistoryItem.Title);
								command.Parameters.AddWithValue("@DateAdded", trackHistoryItem.DateAdded);

								int trackRowsAffected = command.ExecuteNonQuery();
								command.Parameters.Clear();
								if (trackRowsAffected > 0)
								{
									//Get ID Of Inserted
									command.CommandText = "select last_insert_rowid()";
									// last_insert_rowid is read on this same connection, so it is
									// the row just inserted above. A rowid above int.MaxValue
									// would make int.Parse throw, which the catch counts as a
									// failure.
									int rickRollId = int.Parse(command.ExecuteScalar().ToString(), System.Globalization.CultureInfo.InvariantCulture);

									command.CommandText = "insert into TrackHistoryArtists (ID, Artist) "
														  + "values (@ID, @Artist);";

									// @ID stays bound for every artist while @Artist is added and
									// removed on each pass; an item with two artists yields two
									// TrackHistoryArtists rows sharing one ID.
									command.Parameters.AddWithValue("@ID", rickRollId);

									// If an artist insert throws, the main row and earlier artist
									// rows stay in the transaction and are committed, but
									// tracksCount is not incremented for that item.
									foreach (string trackHistoryArtist in trackHistoryItem.Artists)
									{
										SqliteParameter artistParam = command.Parameters.AddWithValue("@Artist", trackHistoryArtist);

										command.ExecuteNonQuery();
										command.Parameters.Remove(artistParam);
									}
									command.Parameters.Clear();

									tracksCount++;
								}
							}
							catch (Exception e)
							{
								countFailures++;
								lastException = e;
								command.Parameters.Clear();
							}
						}
						// Commit runs after the loop however many items failed, so every
						// successful insert is kept.
						transaction.Commit();
					}
				}
				connection.Close();
			}

			if (countFailures > 0)
				LogWriter.Warn(string.Format("BulkInsert() ExceptionCount[{0}] Possibly due to rows existing. LastException[{1}]", countFailures, ErrorHandler.ExtractExceptionInfo(lastException)));

			return tracksCount;
		}

		/// <summary>
		/// Inserts one ActionTracking row on its own connection and returns its rowid, or -1 when
		/// the insert fails or affects no rows. actionData must hold ActionDate, ActionCode, Status
		/// and Data; a missing key throws inside the try and ends on the same -1 path with only the
		/// Exists! warning.
		/// </summary>
		public int SaveAction(Dictionary<string, object> actionData)
		{
			int id = -1;

			using (SqliteConnection connection = new SqliteConnection(_dbConnectionString))
			{
				connection.Open();
				using (SqliteCommand command = new SqliteCommand(connection))
				{
					using (SqliteTransaction transaction = connection.BeginTransaction())
					{
						try
						{
							command.CommandText = "insert into ActionTracking "
												  + "(ActionDate, ActionCode, Status, Data) "
												  + "values (@ActionDate, @ActionCode, @Status, @Data);";

							command.Parameters.AddWithValue("@ActionDate", actionData["ActionDate"]);
							command.Parameters.AddWithValue("@ActionCode", actionData["ActionCode"]);
							command.Parameters.AddWithValue("@Status", actionData["Status"]);
							command.Parameters.AddWithValue("@Data", actionData["Data"]);

							int affectedRows = command.ExecuteNonQuery();
							command.Parameters.Clear();
							if (affectedRows > 0)
							{
								//Get ID of saved
								command.CommandText = "select last_insert_rowid()";
								id = int.Parse(command.ExecuteScalar().ToString(), System.Globalization.CultureInfo.InvariantCulture);
							}
						}
						catch (Exception)
						{
							LogWriter.Warn("Exists!");
							command.Parameters.Clear();
						}

						// Committed even after a caught failure, in which case nothing was
						// inserted.
						transaction.Commit();
					}
				}
				connection.Close();
			}
			return id;
		}

		/// <summary>
		/// Drains the queue into ActionTracking in one transaction and returns the count inserted.
		/// One try covers the whole loop, so the first failure stops it: the failing item is
		/// already dequeued and not saved, later items stay queued, and earlier ones are committed.
		/// Example: five items where the third fails returns 2 and leaves two items in the queue.
		/// </summary>
		public int SaveBatchedActionQueue(Queue<Dictionary<string, object>> actionQueue)
		{
			int rowsSaved = 0;
			using (SqliteConnection connection = new SqliteConnection(_dbConnectionString))
			{
				connection.Open();
				using (SqliteCommand command = new SqliteCommand(connection))
				{
					using (SqliteTransaction transaction = connection.BeginTransaction())
					{

						try
						{
							while (actionQueue.Count > 0)
							{
								Dictionary<string, object> actionData = actionQueue.Dequeue();
								command.CommandText = "insert into ActionTracking "
													  + "(ActionDate, ActionCode, Status, Data) "
													  + "values (@ActionDate, @ActionCode, @Status, @Data);";

								command.Parameters.AddWithValue("@ActionDate", actionData["ActionDate"]);
								command.Parameters.AddWithValue("@ActionCode", actionData["ActionCode"]);
								command.Parameters.AddWithValue("@Status", actionData["Status"]);
								command.Parameters.AddWithValue("@Data", actionData["Data"]);

								int affectedRows = command.ExecuteNonQuery();
								command.Parameters.Clear();
								if (affectedRows > 0)
								{
									rowsSaved++;
								}
							}
						}
						catch (Exception)
						{
							LogWriter.Warn("Exists!");
							command.Parameters.Clear();
						}

						transaction.Commit();
					}
				}
				connection.Close();
			}
			return rowsSaved;
		}

		//For inserting 1000's of rows quickly
		public int SaveTracks(List<DLL_Track> tracksToAdd, TrackListType list)
		{
			// Inserts tracks into the table named by the TrackListType value on a separate
			// connection, skipping any track whose insert throws, and commits once at the end.
			// Returns how many inserts affected a row.
			int rowsSaved = 0;
			using (SqliteConnection connection = new SqliteConnection(_dbConnectionString))
			{
				connection.Open();
				using (SqliteCommand command = new SqliteCommand(connection))
				{
					using (SqliteTransaction transaction = connection.BeginTransaction())
					{

						// The table name comes from the enum value's ToString, so each
						// TrackListType member used here has to match a table with these columns.
						command.CommandText = "insert into " + list.ToString()
											  + " (Title, Artist, Remixer, PublishingLabel, Genres, ReleaseDate, PreviewURL, PreloadedPreviewURL, CoverURL, Listened, Prices, Sources, DateTimeAdded, BPM) "
											  + "values (@Title, @Artist, @Remixer, @PublishingLabel, @Genres, @ReleaseDate, @PreviewURL, @PreloadedPreviewURL, @CoverURL, @Listened, @Prices, @Sources, @DateTimeAdded, @BPM)";
						foreach (DLL_Track track in tracksToAdd)
						{
							try
							{
								command.Parameters.AddWithValue("@Title", track.Title);
								command.Parameters.AddWithValue("@Artist", track.Artist);
								command.Parameters.AddWithValue("@Remixer", track.Remixer);
								command.Parameters.AddWithValue("@PublishingLabel", track.PublishingLabel);
								command.Parameters.AddWithValue("@Genres", CommonHelper.GenresListToString(track.Genres));
								// Lists are flattened to strings by CommonHelper and ReleaseDate
								// uses DateTimeToStringForDB. DateTimeAdded is the current local
								// time in ticks, read again for each track.
								command.Parameters.AddWithValue("@ReleaseDate", DateTimeToStringForDB(track.ReleaseDate));
								command.Parameters.AddWithValue("@PreviewURL", track.PreviewURL);
								command.Parameters.AddWithValue("@PreloadedPreviewURL", track.PreloadedPreviewURL);
								command.Parameters.AddWithValue("@CoverURL", track.CoverURL);
								command.Parameters.AddWithValue("@Listened", track.Listened);
								command.Parameters.AddWithValue("@Prices", CommonHelper.PricesListToString(track.Prices));
								command.Parameters.AddWithValue("@Sources", CommonHelper.SourcesListToString(track.Sources));
								command.Parameters.AddWithValue("@DateTimeAdded", DateTime.Now.Ticks);
								command.Parameters.AddWithValue("@BPM", track.Bpm);

								int trackRowsAffected = command.ExecuteNonQuery();
								command.Parameters.Clear();
								if (trackRowsAffected > 0)
								{
									rowsSaved++;
								}
							}
							catch (Exception)
							{
								LogWriter.Warn("Exists!");
								command.Parameters.Clear();
							}
						}

						transaction.Commit();
					}
				}
				connection.Close();
			}
			return rowsSaved;
		}

		/// <summary>
		/// Runs a statement cached by PrepareStatement after rebinding its parameters from the
		/// dictionary, attaching the active transaction when one exists. A corrupt-looking error
		/// gets one repair and one retry; any other failure is logged and 0 is returned.
		/// </summary>
		public int ExecutePreparedNonQuery(string key, Dictionary<string, object> parameters)
		{
			if (!DataAccessManager.IsInitialised)
			{
				LogWriter.Warn("Terminating, DataAccessManager not initialised");
				return 0;
			}
			// An unprepared key makes this indexer throw KeyNotFoundException before the try
			// below, so that exception reaches the caller.
			LogWriter.Info(string.Format("ExecutePreparedNonQuery[{0}][{1}][{2}]", Thread.CurrentThread.ManagedThreadId, key, _preparedStatements[key].CommandText));
			try
			{
				lock (DatabaseConnection)
				{
					LogParameters(parameters);
					AddParametersToCommand(key, parameters);

					if (_activeTransaction != null)
					{
						LogWriter.Debug(string.Format("Using transaction [{0}]", _activeTransaction));
						// The transaction stays assigned to the cached command after this call,
						// which is why the branch below warns when a command still carries one
						// while no transaction is active.
						_preparedStatements[key].Transaction = _activeTransaction;
					}
					else if (_preparedStatements[key].Transaction != null)
						LogWriter.Warn(string.Format("No active transaction and prepared statement has transaction associated [{0}]", key));

					int rowsEffected = 0;
					if (_preparedStatements.ContainsKey(key))
					{
						int tryCount = 0;
						bool retry = true;

						while (retry)
						{
							if (tryCount > 0)
							{
								LogWriter.Warn(string.Format("Retrying [{0}] times PreparedNonQuery [{1}][{2}]", tryCount, key, _preparedStatements[key].CommandText));
							}
							try
							{
								retry = false;
								rowsEffected = _preparedStatements[key].ExecuteNonQuery();
							}
							catch (Exception e)
							{
								if (CheckExceptionForCorruptImage(e) && tryCount < 1)
								{
									LogWriter.Error(string.Format("Corrupt Database File found while executing PreparedNonQuery [{0}][{1}]", key, _preparedStatements[key].CommandText));
									TryFixDatabase();
									tryCount++;
									retry = true;
								}
								else
								{
									// Rethrown to the outer catch, which logs it with the key and
									// returns 0.
									throw;
								}
							}
						}
					}

					LogWriter.Info("Rows affected[" + rowsEffected.ToString() + "]");

					return rowsEffected;
				}
			}
			catch (Exception e)
			{
				LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, string.Format("Failed executing PreparedNonQuery[{0}]", key)));
			}

			return 0;
		}

		/// <summary>
		/// A null value is logged with an empty value field; any other value is passed through
		/// StringHelper.LargeStringDebugSnippet before logging.
		/// </summary>
		private static void LogParameters(Dictionary<string, object> parameters)
		{
			foreach (string parameterKey in parameters.Keys)
			{

				if (parameters[parameterKey] != null)
					LogWriter.Debug("\t Key[" + parameterKey + "] " + StringHelper.LargeStringDebugSnippet("Value: ", parameters[parameterKey].ToString()));
				else
					LogWriter.Debug(string.Format("\t Key[{0}] Value[{1}]", parameterKey, parameters[parameterKey]));
			}
		}

		/// <summary>
		/// Returns the first column of the first row as a string, or an empty string when not
		/// initialised, when the result is null or when the statement fails. A corrupt-looking
		/// error gets one repair and one retry, as in ExecuteNonQuery.
		/// </summary>
		public string ExecuteScalar(string sql, bool ignoreInitialisedState = false)
		{
			LogWriter.Info(string.Format("ExecuteScalar[{0}][{1}]", Thread.CurrentThread.ManagedThreadId, sql));
			if (!ignoreInitialisedState && !DataAccessManager.IsInitialised)
			{
				LogWriter.Warn(string.Format("Terminating, DataAccessManager not initialised SQL[{0}]", sql));
				return "";
			}

			int tryCount = 0;
			bool retry = true;

			while (retry)
			{
				if (tryCount > 0)
				{
					LogWriter.Warn(string.Format("Retrying [{0}] times Scalar [{1}]", tryCount, sql));
				}
				try
				{
					retry = false;
					lock (DatabaseConnection)
					{

						SqliteCommand command = new SqliteCommand(sql, DatabaseConnection);
						if (_activeTransaction != null)
							command.Transaction = _activeTransaction;

						command.CommandText = sql;
						object theValue = command.ExecuteScalar();
						command.Dispose();

						if (theValue != null)
						{
							// Returning inside the lock releases it; a null result instead leaves
							// the loop and falls through to the empty string below.
							return theValue.ToString();
						}
					}
				}
				catch (Exception e)
				{
					if (CheckExceptionForCorruptImage(e) && tryCount < 1)
					{
						LogWriter.Error(string.Format("Corrupt Database File found while executing Scalar [{0}]", sql));
						TryFixDatabase();
						tryCount++;
						retry = true;
					}
					else
					{
						LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, string.Format("Failed executing Scalar [{0}]", sql)));
					}
				}
			}
			LogWriter.Info("Result [NULL]");
			return "";
		}

		/// <summary>
		/// Like ExecuteScalar but for a cached statement. It has no outer catch, unlike
		/// ExecutePreparedNonQuery, so a non-corrupt error, or a second corrupt one, is rethrown to
		/// the caller; an unknown key throws KeyNotFoundException at the log line.
		/// </summary>
		public string ExecutePreparedScalar(string key, Dictionary<string, object> parameters)
		{
			if (!DataAccessManager.IsInitialised)
			{
				LogWriter.Warn("Terminating, DataAccessManager not initialised");
				return "";
			}
			LogWriter.Info(string.Format("ExecutePreparedScalar[{0}][{1}][{2}]", Thread.CurrentThread.ManagedThreadId, key, _preparedStatements[key].CommandText));
			lock (DatabaseConnection)
			{
				LogParameters(parameters);
				AddParametersToCommand(key, parameters);

				if (_activeTransaction != null)
					_preparedStatements[key].Transaction = _activeTransaction;

				object theValue = null;

				int tryCount = 0;
				bool retry = true;

				while (retry)
				{
					if (tryCount > 0)
					{
						LogWriter.Warn(string.Format("Retrying [{0}] times PreparedScalar [{1}][{2}]", tryCount, key, _preparedStatements[key].CommandText));
					}
					try
					{
						retry = false;
						theValue = _preparedStatements[key].ExecuteScalar();
					}
					catch (Exception e)
					{
						if (CheckExceptionForCorruptImage(e) && tryCount < 1)
						{
							LogWriter.Error(string.Format("Corrupt Database File found while executing PreparedScalar [{0}][{1}]", key, _preparedStatements[key].CommandText));
							TryFixDatabase();
							tryCount++;
							retry = true;
						}
						else
						{
							throw;
						}
					}
				}

				if (theValue != null)
				{
					LogWriter.Info("Result [" + (theValue != null ? theValue.ToString() : null) + "]");
					return theValue.ToString();
				}
			}
			LogWriter.Info("Result [NULL]");
			return "";
		}

		/// <summary>
		/// Caches a prepared command under key and returns true, or returns true at once when the
		/// key is already cached. A preparation error is logged and gives false. If the key appears
		/// between the early check and the lock, the loop waits 500 ms and checks again, giving up
		/// with false after three attempts.
		/// </summary>
		public bool PrepareStatement(string key, string sql)
		{
			if (PersistPreparedStatements)
			{
				if (_preparedStatements.ContainsKey(key))
					return true;
			}

			const int maxAttempt = 3;
			bool statementAlreadyPrepared = false;
			int attempt = 0;
			bool retry = true;
			while (retry)
			{
				attempt++;
				lock (_preparedStatements)
				{
					if (!_preparedStatements.ContainsKey(key))
					{
						statementAlreadyPrepared = false;
						try
						{
							SqliteCommand command;
							lock (DatabaseConnection)
							{
								command = new SqliteCommand(sql, DatabaseConnection);
								// Prepared while holding the connection lock; the cached command
								// stays bound to this connection object for as long as it remains
								// in the cache.
								command.Prepare();
							}

							_preparedStatements.Add(key, command);

							LogWriter.Debug(string.Format("Prepared statement[{0}][{1}]", key, sql));
							return true;
						}
						catch (SqliteException e)
						{
							if (e.ErrorCode.Equals(SQLiteErrorCode.Corrupt))
								HandleCorruption(e);
							else
								LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e));
						}
						catch (Exception e)
						{
							LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, string.Format("Exception has occurred within PrepareStatement([{0}][{1}]) at _preparedStatements.Add", key, sql)));
						}
					}
					else
					{
						LogWriter.Warn(string.Format("Prepared statement [{0}][{1}] already exists Attempt[{2}]", key, sql, attempt));
						statementAlreadyPrepared = true;
					}
				}

				// Trace: attempts 1 and 2 find the key already present and sleep; attempt 3 finds
				// it again, attempt < maxAttempt fails, and the method returns false.
				if (statementAlreadyPrepared && attempt < maxAttempt)
				{
					retry = true;
					Thread.Sleep(500);
				}
				else
				{
					retry = false;
				}
			}
			return false;
		}

		/// <summary>
		/// Disposes and removes each listed cached command, warning for keys that are not cached.
		/// While PersistPreparedStatements is true it returns at once and the cache is left intact.
		/// </summary>
		public void ClearPreparedStatements(string[] statementKeysToClear)
		{
			if (PersistPreparedStatements)
				return;

			foreach (string key in statementKeysToClear)
			{
				lock (_preparedStatements)
				{
					if (_preparedStatements.ContainsKey(key))
					{
						_preparedStatements[key].Dispose();
						_preparedStatements.Remove(key);
						LogWriter.Info("Cleared prepared statement [" + key + "]");
					}
					else
						LogWriter.Warn("Cannot clear prepared statement [" + key + "] as it doesn't exist");
				}
			}
		}

		private void AddParametersToCommand(string key, Dictionary<string, object> parameters)
		{
			_preparedStatements[key].Parameters.Clear();
			foreach (KeyValuePair<string, object> kvp in parameters)
			{
				_preparedStatements[key].Parameters.AddWithValue("@" + kvp.Key, kvp.Value);
			}
		}

		/// <summary>
		/// The DELETE is built by plain concatenation, so where is placed into the SQL as raw text
		/// and any literals in it must already be escaped, for example with EscapeStringForDb.
		/// </summary>
		public bool Delete(string tableName, string where)
		{
			LogWriter.Info("Delete[" + tableName + "][" + where + "]");

			if (!DataAccessManager.IsInitialised)
			{
				LogWriter.Warn("Terminating, DataAccessManager not initialised");
				return false;
			}

			var success = true;
			try
			{
				ExecuteNonQuery("delete from " + tableName + " where " + where + ";");
			}
			catch (SqliteException e)
			{
				if (e.ErrorCode.Equals(SQLiteErrorCode.Corrupt))
					HandleCorruption(e);
				else
					LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e));
				success = false;
			}
			catch (Exception e)
			{
				LogWriter.Error(e.Message);
				success = false;
			}
			LogWriter.Info("Result [" + success + "]");
			return success;
		}

		/// <summary>
		/// Reads every table name from SQLITE_MASTER and empties each one with ClearTable,
		/// returning true once all have been attempted; the results of the individual ClearTable
		/// calls are not checked.
		/// </summary>
		public bool ClearDb()
		{
			LogWriter.Info("ClearDB");
			if (!DataAccessManager.IsInitialised)
			{
				LogWriter.Warn("Terminating, DataAccessManager not initialised");
				return false;
			}

			try
			{
				//clear each table
				DataTable tables = GetDataTable("select NAME from SQLITE_MASTER where type='table' order by NAME;", false);
				foreach (DataRow row in tables.Rows)
				{
					ClearTable(row["NAME"].ToString());
				}
				return true;
			}
			catch (SqliteException e)
			{
				if (e.ErrorCode.Equals(SQLiteErrorCode.Corrupt))
					HandleCorruption(e);
				else
					LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e));
				return false;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Deletes every row of the named table; the name is concatenated into the SQL exactly as
		/// given.
		/// </summary>
		public bool ClearTable(string table)
		{
			LogWriter.Info("ClearTable[" + table + "]");
			if (!DataAccessManager.IsInitialised)
			{
				LogWriter.Warn("Terminating, DataAccessManager not initialised");
				return false;
			}
			try
			{
				ExecuteNonQuery("delete from " + table + ";");
				return true;
			}
			catch (SqliteException e)
			{
				if (e.ErrorCode.Equals(SQLiteErrorCode.Corrupt))
					HandleCorruption(e);
				else
					LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e));
				return false;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Quotes and escapes each string and joins them with commas: x and it's give 'x','it''s'.
		/// An empty array gives an empty string.
		/// </summary>
		public static string BuildStringListForDb(string[] stringList)
		{
			string list = "";
			for (int i = 0; i < stringList.Length; i++)
			{
				if (i > 0)
					list += ",";
				list += "'" + EscapeStringForDb(stringList[i]) + "'";
			}

			return list;
		}

		/// <summary>
		/// Uses each enum value's name, so a list holding members A and B yields 'A','B'.
		/// </summary>
		public static string BuildStringListForDb(List<Enum> list)
		{
			return BuildStringListForDb(list.Select(s => s.ToString()).ToArray());
		}

		/// <summary>
		/// Doubles every single quote, which is how SQLite escapes a quote inside a quoted literal;
		/// a null argument throws at Replace.
		/// </summary>
		public static string EscapeStringForDb(string stringToEscape)
		{
			return stringToEscape.Replace("'", "''");
		}

		/// <summary>
		/// The separators are quoted literals so the current culture's date and time separators are
		/// not used, and HH gives a 24-hour clock: year-month-day, a space, then
		/// hours:minutes:seconds.
		/// </summary>
		public static string DateTimeToStringForDB(DateTime dateTimeToConvert)
		{
			return dateTimeToConvert.ToString("yyyy'-'MM'-'dd HH':'mm':'ss");
		}

		/// <summary>
		/// Null and DBNull become 0; other values go to Convert.ToInt32, which throws for values it
		/// cannot convert or that fall outside the int range.
		/// </summary>
		public static int SafeCastToInt(object objectToCast)
		{
			if (objectToCast != null && !(objectToCast is DBNull))
			{
				return Convert.ToInt32(objectToCast);
			}
			return 0;
		}

		/// <summary>
		/// Null and DBNull become null; any value that is not a string throws InvalidCastException
		/// at the cast.
		/// </summary>
		public static string SafeCastToString(object objectToCast)
		{
			if (objectToCast != null && !(objectToCast is DBNull))
			{
				return (string)objectToCast;
			}
			return null;
		}

		/// <summary>
		/// Null and DBNull become DateTime.MinValue; any value that is not a boxed DateTime throws
		/// at the unboxing cast.
		/// </summary>
		public static DateTime SafeCastToDateTime(object objectToCast)
		{
			if (objectToCast != null && !(objectToCast is DBNull))
			{
				return (DateTime)objectToCast;
			}
			return DateTime.MinValue;
		}

		/// <summary>
		/// Accepts a bool as is, a long as true only when greater than zero (so -1 is false), and a
		/// string through Boolean.Parse, which takes True or False in any case and throws
		/// otherwise. Null, DBNull and every other type, such as an int, give false.
		/// </summary>
		public static bool SafeCastToBoolean(object objectToCast)
		{
			if (objectToCast != null && !(objectToCast is DBNull))
			{
				string objectString = objectToCast.ToString();
				if (objectToCast is bool)
					return (bool)objectToCast;

				if (objectToCast is long)
				{
					if ((long)objectToCast > 0)
						return true;
					return false;
				}

				if (objectToCast is string)
					return Boolean.Parse(objectString);
			}
			return false;
		}
	}
}
