/*
 * Brings stored data up to the current layout in two ways: it imports legacy data held by the
 * configuration helper into the database, and it rebuilds database tables that lack newer columns.
 * Each migration pairs a check with an action. MigrationRequired ORs all the checks,
 * GetTotalMigrationSteps turns them into a step count to measure progress against, and
 * MigrateStorage runs each action whose check holds, in a fixed order. Actions report finished
 * work through MigrationProgressEvent as increments, not running totals.
 */
namespace Core
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using APICommon;
	using APICommon.Common;

	/// <summary>
	/// Holds no migration state of its own; every decision is recomputed from the injected managers
	/// at the moment it is asked.
	/// </summary>
	public class StorageMigrator
	{
		/// <summary>
		/// Logger named after the declaring type, which is resolved through reflection so the line
		/// names no class.
		/// </summary>
		protected static readonly log4net.ILog LogWriter =	log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Subscribers receive the number of steps just completed, such as 1 for a table rebuild or
		/// the size of a batch of imported tracks, and must add these up themselves.
		/// </summary>
		public delegate void MigrationProgressEventHandler(int progress);
		public event MigrationProgressEventHandler MigrationProgressEvent;

		private readonly ConfigurationHelper _configurationHelper;
		private readonly DataAccessManager _dataAccessManager;
		private readonly TrackHistoryManager _trackHistoryManager;
		private readonly TrackListManager _playlistManager;
		private readonly TrackListManager _shortlistManager;
		private readonly DatasourceManager _datasourceManager;

		/// <summary>
		/// Application settings are loaded through the data access manager as soon as the migrator
		/// exists, before any check runs. The two TrackListManager arguments have distinct roles:
		/// the first is read for the legacy playlist, the second for the legacy shortlist.
		/// </summary>
		public StorageMigrator(ConfigurationHelper configurationHelper, DataAccessManager dataAccessManager, TrackHistoryManager trackHistoryManager, TrackListManager playlistManager, TrackListManager shortlistManager, DatasourceManager datasourceManager)
		{
			_configurationHelper = configurationHelper;
			_dataAccessManager = dataAccessManager;
			_trackHistoryManager = trackHistoryManager;
			_playlistManager = playlistManager;
			_shortlistManager = shortlistManager;
			_datasourceManager = datasourceManager;
			_dataAccessManager.LoadApplicationSettings();
		}

		/// <summary>
		/// Does nothing when no handler is attached, so actions can report progress
		/// unconditionally.
		/// </summary>
		internal void RaiseMigrationProgressEvent(int progress)
		{
			if (MigrationProgressEvent != null) { MigrationProgressEvent.Invoke(progress); }
		}

		/// <summary>
		/// Order matters. The DateTimeAdded rebuilds come before the BPM rebuilds because the BPM
		/// rebuild copies DateTimeAdded out of the existing table and would fail on a table that
		/// lacks it. The legacy imports follow, and the database-only migrations (prices, action
		/// code, track history table, filters table) run last. There is no catch here, so an
		/// exception from a step skips the remaining steps and propagates; true is returned only
		/// after every applicable step has run.
		/// </summary>
		public bool MigrateStorage()
		{
			if (DateTimeAddedMigrationRequired(TrackListType.Playlist))
			{
				LogWriter.Debug("Migrating Playlist to record DateTimeAdded..");
				MigratePlaylistForDateTimeAdded();
			}

			if (DateTimeAddedMigrationRequired(TrackListType.Shortlist))
			{
				LogWriter.Debug("Migrating Shortlist to record DateTimeAdded..");
				MigrateShortlistForDateTimeAdded();
			}

			if (BpmMigrationRequired(TrackListType.Playlist))
			{
				LogWriter.Debug("Migrating Playlist to record Bpm..");
				MigratePlaylistForBpm();
			}

			if (BpmMigrationRequired(TrackListType.Shortlist))
			{
				LogWriter.Debug("Migrating Shortlist to record Bpm..");
				MigrateShortlistForBpm();
			}

			// Legacy track history is discarded, not imported; see MigrateTrackHistory.
			if (_configurationHelper.LegacyTrackHistoryExists())
			{
				LogWriter.Debug("Migrating Trackhistory..");
				MigrateTrackHistory();
			}

			if (_configurationHelper.LegacyPlaylistExists())
			{
				LogWriter.Debug("Migrating Playlist..");
				MigratePlaylist();
			}

			if (_configurationHelper.LegacyShortlistExists())
			{
				LogWriter.Debug("Migrating Shortlist..");
				MigrateShortlist();
			}

			if (_configurationHelper.LegacySettingsExists())
			{
				LogWriter.Debug("Migrating Settings..");
				MigrateSettings();
			}

			if (_configurationHelper.LegacyLastFetchTimesExists())
			{
				LogWriter.Debug("Migrating LastFetchTimes..");
				MigrateLastFetchTimes();
			}

			if (_configurationHelper.LegacySupressedGenresExists())
			{
				LogWriter.Debug("Migrating SupressedGenres..");
				MigrateSupressedGenres();
			}

			if (_configurationHelper.LegacyFiltersExists())
			{
				LogWriter.Debug("Migrating Filters..");
				MigrateFilters();
			}

			if (PriceMigrationRequired())
			{
				LogWriter.Debug("Migrating Prices..");
				MigratePrices();
			}

			if (ActionCodeMigrationRequired())
			{
				LogWriter.Debug("Migrating ActionCode column..");
				MigrateActionCode();
			}

			if (TrackHistoryMigrationRequired())
			{
				LogWriter.Debug("Migrating Track History table..");
				MigrateTrackHistoryTable();
			}

			if(FiltersNeedMigrating())
			{
				LogWriter.Debug("Migrating filters..");
				MigrateFiltersTable();
			}

			LogWriter.Debug("Migration finished");

			return true;
		}

		/// <summary>
		/// Returns false without consulting any check while DataAccessManager.IsInitialised is
		/// false. Otherwise the checks are ORed with short-circuiting, so evaluation stops at the
		/// first one that holds and the later checks, some of which query the database, are not
		/// run.
		/// </summary>
		public bool MigrationRequired()
		{
			if (DataAccessManager.IsInitialised)
			{
				LogWriter.Debug("Checking whether storage migration is required");

				if (_configurationHelper.LegacyTrackHistoryExists()
					|| _configurationHelper.LegacyPlaylistExists()
					|| _configurationHelper.LegacyShortlistExists()
					|| _configurationHelper.LegacySettingsExists()
					|| _configurationHelper.LegacyLastFetchTimesExists()
					|| _configurationHelper.LegacySupressedGenresExists()
					|| _configurationHelper.LegacyFiltersExists()
					|| DateTimeAddedMigrationRequired(TrackListType.Playlist)
					|| DateTimeAddedMigrationRequired(TrackListType.Shortlist)
					|| PriceMigrationRequired()
					|| BpmMigrationRequired(TrackListType.Playlist)
					|| BpmMigrationRequired(TrackListType.Shortlist)
					|| ActionCodeMigrationRequired()
					|| TrackHistoryMigrationRequired()
					|| FiltersNeedMigrating()
					)
				{
					LogWriter.Debug("Storage migration is required");
					return true;
				}
			}
			LogWriter.Debug("Storage migration is not required");

			return false;
		}

		/// <summary>
		/// Required only when the legacy playlist is gone and the data access manager reports an
		/// ActionCode length under 40, the width MigrateActionCode declares. For example, a length
		/// of 20 triggers the rebuild and a length of 40 does not.
		/// </summary>
		private bool ActionCodeMigrationRequired()
		{
			LogWriter.Debug("Checking migration status for action code");
			if (!_configurationHelper.LegacyPlaylistExists() && _dataAccessManager.ActionCodeLength < 40)
			{
				LogWriter.Debug("Migration required");
				return true;
			}
			return false;
		}

		/// <summary>
		/// True when either list still holds old-format prices; the shortlist is queried only if
		/// the playlist has none.
		/// </summary>
		private bool PriceMigrationRequired()
		{
			return (ListHasPricesWithoutCurrency(TrackListType.Playlist) || ListHasPricesWithoutCurrency(TrackListType.Shortlist));
		}
		
		/// <summary>
		/// Converts both lists and reports a single step, matching the one step
		/// GetTotalMigrationSteps counts for prices.
		/// </summary>
		private void MigratePrices()
		{
			LogWriter.Debug("Migrating prices..");
			UpdateListPricesWithoutCurrency(TrackListType.Playlist);
			UpdateListPricesWithoutCurrency(TrackListType.Shortlist);
			RaiseMigrationProgressEvent(1);
		}

		/// <summary>
		/// Only the first comma-separated entry of each non-null Prices value is inspected. It
		/// counts as lacking a currency when it splits on '|' into exactly two parts:
		/// "SrcA|1.99,SrcB|0.99" yields "SrcA|1.99", which has two parts, so the result is true. An
		/// empty string yields one part and is ignored. Any exception is logged and the method
		/// returns false, so a failed read is treated as nothing to migrate.
		/// </summary>
		public bool ListHasPricesWithoutCurrency(TrackListType listType)
		{
			try
			{
				LogWriter.Debug("Checking list [" + listType + "] has prices that need to be migrated..");
				// The list type's string form is used directly as the table name.
				DataTable listData = _dataAccessManager.GetDatabaseManager().GetDataTable("select Prices from " + listType, false);
				LogWriter.Debug("Rows found [" + listData.Rows.Count + "]");
				foreach (DataRow row in listData.Rows)
				{
					object pricesValue = row["Prices"];
					if (!(pricesValue is DBNull))
					{
						string [] pricesSplit = ((string) pricesValue).Split(',');
						if (pricesSplit.Length > 0 && pricesSplit[0].Split('|').Length == 2)
						{
							LogWriter.Debug("Price without currency found");
							return true;
						}
					}
				}
			}
			catch(Exception e)
			{
				LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Failed checking whether list has prices without a currency", false));
			}
			return false;
		}

		public void UpdateListPricesWithoutCurrency(TrackListType listType)
		{
			LogWriter.Debug("Updating prices in [" + listType + "]..");
			// The statement name includes the list type, so the playlist and shortlist statements
			// are distinct and each is cleared after its own commit.
			string statementName = string.Format("MigrateTrackPrices{0}", listType);
			// Every update for the list runs inside one transaction, which is committed only after
			// all rows are written.
			_dataAccessManager.GetDatabaseManager().StartTransaction();
			_dataAccessManager.GetDatabaseManager().PrepareStatement(statementName, "update " + listType + " set Prices = @Prices where ID = @ID;");
			
			// Every row with a non-null Prices value is rewritten, not only the first-entry case
			// the check looked at.
			DataTable listData = _dataAccessManager.GetDatabaseManager().GetDataTable("select ID, Prices from " + listType, false);
			LogWriter.Debug("Rows to update [" + listData.Rows.Count + "]");
			foreach (DataRow row in listData.Rows)
			{
				if (row["Prices"] is DBNull)
				{
					continue;
				}
				// Each legacy price keeps its source and amount and gains the currency code of the
				// registered datasource whose name equals that source.
				List<DLL_LegacyTrackPrice> oldPriceInfo = StringHelper.LegacyPricesStringToList((string)row["Prices"]);
				List<DLL_TrackPrice> newPriceInfo = new List<DLL_TrackPrice>();
				foreach (DLL_LegacyTrackPrice oldPrice in oldPriceInfo)
				{
					string currencyCode = _datasourceManager.GetRegisteredDatasourceByName(oldPrice.Source).GetCurrencyCode();
					LogWriter.Debug("Setting price Source[" + oldPrice.Source + "] Price[" + oldPrice.Price + "] to Currency[" + currencyCode +"]");
					newPriceInfo.Add(new DLL_TrackPrice(oldPrice.Source, currencyCode, oldPrice.Price));
				}
				// The row is matched by its ID, and its Prices column is replaced by the new list
				// serialised through CommonHelper.
				Dictionary<string, object> paramDict = new Dictionary<string, object>()
				{
					{"ID", row["ID"]},
					{"Prices", CommonHelper.PricesListToString(newPriceInfo)}
				};
				_dataAccessManager.GetDatabaseManager().ExecutePreparedNonQuery(statementName, paramDict);
			}
			_dataAccessManager.GetDatabaseManager().CommitTransaction();
			_dataAccessManager.GetDatabaseManager().ClearPreparedStatements(new[] { statementName });
		}

		/// <summary>
		/// A list needs this migration only when its legacy copy no longer exists and the database
		/// reports that the table does not record DateTimeAdded; while a legacy copy is still
		/// present the result is false. A list type other than Playlist or Shortlist is logged as
		/// an error and yields false.
		/// </summary>
		private bool DateTimeAddedMigrationRequired(TrackListType listType)
		{
			if (listType.Equals(TrackListType.Playlist))
			{
				LogWriter.Debug("Checking migration status for [" + listType + "]");
				if (!_configurationHelper.LegacyPlaylistExists() && !_dataAccessManager.DateTimeAddedGetsRecorded(TrackListType.Playlist))
				{
					LogWriter.Debug("[" + listType + "] migration required");
					return true;
				}
			}
			else if (listType.Equals(TrackListType.Shortlist))
			{
				LogWriter.Debug("Checking migration status for [" + listType + "]");
				if (!_configurationHelper.LegacyShortlistExists() && !_dataAccessManager.DateTimeAddedGetsRecorded(TrackListType.Shortlist))
				{
					LogWriter.Debug("[" + listType + "] migration required");
					return true;
				}
			}
			else
			{
				LogWriter.Error("Unknown list type [" + listType + "]");
				return false;
			}
			LogWriter.Debug("[" + listType + "] migration not required");
			return false;
		}

		/// <summary>
		/// Same structure and rules as DateTimeAddedMigrationRequired, asking the data access
		/// manager whether BPM is recorded instead.
		/// </summary>
		private bool BpmMigrationRequired(TrackListType listType)
		{
			if (listType.Equals(TrackListType.Playlist))
			{
				LogWriter.Debug("Checking migration status for [" + listType + "]");
				if (!_configurationHelper.LegacyPlaylistExists() && !_dataAccessManager.BpmGetsRecorded(TrackListType.Playlist))
				{
					LogWriter.Debug("[" + listType + "] migration required");
					return true;
				}
			}
			else if (listType.Equals(TrackListType.Shortlist))
			{
				LogWriter.Debug("Checking migration status for [" + listType + "]");
				if (!_configurationHelper.LegacyShortlistExists() && !_dataAccessManager.BpmGetsRecorded(TrackListType.Shortlist))
				{
					LogWriter.Debug("[" + listType + "] migration required");
					return true;
				}
			}
			else
			{
				LogWriter.Error("Unknown list type [" + listType + "]");
				return false;
			}
			LogWriter.Debug("[" + listType + "] migration not required");
			return false;
		}

		/// <summary>
		/// Required whenever the data access manager still finds any filters stored the legacy way;
		/// an empty list means there is nothing to do.
		/// </summary>
		private bool FiltersNeedMigrating()
		{
			LogWriter.Debug("Checking migration status for filters");
			if (_dataAccessManager.LegacyLoadFilters().Count > 0)
			{
				LogWriter.Debug("Filter migration required");
				return true;
			}
			return false;
		}

		/// <summary>
		/// Required when the data access manager reports that the track history table does not
		/// record the artist at top level.
		/// </summary>
		private bool TrackHistoryMigrationRequired()
		{
			LogWriter.Debug("Checking migration status for track history");
			if (!_dataAccessManager.TrackHistoryArtistGetsRecordedOnTopLevel())
			{
				LogWriter.Debug("Migration required");
				return true;
			}
			LogWriter.Debug("Migration not required");
			return false;
		}

		/// <summary>
		/// Reads the whole listening history through the track history manager and hands it to the
		/// data access manager's bulk copy in one call, then reports one step.
		/// </summary>
		private void MigrateTrackHistoryTable()
		{
			_dataAccessManager.BulkCopyTrackHistoryForMigration(_trackHistoryManager.GetListeningHistory());
			RaiseMigrationProgressEvent(1);	
		}

		/// <summary>
		/// Rebuilds Playlist inside one transaction to add a BPM column: copy the rows to
		/// Playlist_temp, drop Playlist, recreate it with BPM, copy the rows back, and drop the
		/// temp table. Only the columns named in these statements survive the rebuild, so a column
		/// added to Playlist elsewhere must also be added to both CREATE statements and both column
		/// lists.
		/// </summary>
		private void MigratePlaylistForBpm()
		{
			_dataAccessManager.GetDatabaseManager().StartTransaction();

			// The temp table already requires DateTimeAdded, which is why this rebuild depends on
			// the DateTimeAdded migration having run first.
			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"CREATE TABLE [Playlist_temp] (" +
				"[ID] INTEGER  NOT NULL PRIMARY KEY," +
				"[Title] VARCHAR(255)  NOT NULL," +
				"[Artist] VARCHAR(255)  NOT NULL," +
				"[Remixer] VARCHAR(255)  NULL," +
				"[PublishingLabel] VARCHAR(255)  NULL," +
				"[Genres] TEXT NULL," +
				"[ReleaseDate] DATE  NULL," +
				"[PreviewURL] VARCHAR(255)  NULL," +
				"[PreloadedPreviewURL] VARCHAR(255)  NULL," +
				"[CoverURL] VARCHAR(255)  NULL," +
				"[Listened] BOOLEAN  NULL," +
				"[Prices] TEXT NULL," +
				"[Sources] TEXT NULL, " +
				"DateTimeAdded INTEGER NOT NULL, " +
				"UNIQUE (Title, Artist));", false);

			// The copy carries ID across, so primary keys are unchanged after the round trip.
			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"INSERT INTO [Playlist_temp] " +
				"(ID, Title, Artist, Remixer, PublishingLabel, Genres, ReleaseDate, PreviewURL, PreloadedPreviewURL, CoverURL, Listened, " +
				"Prices, Sources, DateTimeAdded) " +
				"SELECT ID, Title, Artist, Remixer, PublishingLabel, Genres, ReleaseDate, PreviewURL, PreloadedPreviewURL, CoverURL, Listened, " +
				"Prices, Sources, DateTimeAdded from [Playlist];", false);

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"DROP TABLE [Playlist];", false);

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"CREATE TABLE [Playlist] (" +
				"[ID] INTEGER  NOT NULL PRIMARY KEY," +
				"[Title] VARCHAR(255)  NOT NULL," +
				"[Artist] VARCHAR(255)  NOT NULL," +
				"[Remixer] VARCHAR(255)  NULL," +
				"[PublishingLabel] VARCHAR(255)  NULL," +
				"[Genres] TEXT NULL," +
				"[ReleaseDate] DATE  NULL," +
				"[PreviewURL] VARCHAR(255)  NULL," +
				"[PreloadedPreviewURL] VARCHAR(255)  NULL," +
				"[CoverURL] VARCHAR(255)  NULL," +
				"[Listened] BOOLEAN  NULL," +
				"[Prices] TEXT NULL," +
				"[Sources] TEXT NULL, " +
				"DateTimeAdded INTEGER NOT NULL, " +
				"BPM INTEGER, " +
				"UNIQUE (Title, Artist));", false);

			// BPM is absent from the column list, so every existing row ends with a null BPM.
			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"INSERT INTO [Playlist] " +
				"(ID, Title, Artist, Remixer, PublishingLabel, Genres, ReleaseDate, PreviewURL, PreloadedPreviewURL, CoverURL, Listened, " +
				"Prices, Sources, DateTimeAdded) " +
				"SELECT ID, Title, Artist, Remixer, PublishingLabel, Genres, ReleaseDate, PreviewURL, PreloadedPreviewURL, CoverURL, Listened, " +
				"Prices, Sources, DateTimeAdded from [Playlist_temp];", false);

			// The temp table is dropped inside the same transaction, so after the commit only the
			// rebuilt Playlist remains.
			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"DROP TABLE Playlist_temp;", false);

			_dataAccessManager.GetDatabaseManager().CommitTransaction();
			RaiseMigrationProgressEvent(1);
		}

		/// <summary>
		/// Shortlist counterpart of MigratePlaylistForBpm, with the same steps, the same
		/// transaction and the same null BPM for existing rows.
		/// </summary>
		private void MigrateShortlistForBpm()
		{
			_dataAccessManager.GetDatabaseManager().StartTransaction();

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"CREATE TABLE [Shortlist_temp] (" +
				"[ID] INTEGER  NOT NULL PRIMARY KEY," +
				"[Title] VARCHAR(255)  NOT NULL," +
				"[Artist] VARCHAR(255)  NOT NULL," +
				"[Remixer] VARCHAR(255)  NULL," +
				"[PublishingLabel] VARCHAR(255)  NULL," +
				"[Genres] TEXT NULL," +
				"[ReleaseDate] DATE  NULL," +
				"[PreviewURL] VARCHAR(255)  NULL," +
				"[PreloadedPreviewURL] VARCHAR(255)  NULL," +
				"[CoverURL] VARCHAR(255)  NULL," +
				"[Listened] BOOLEAN  NULL," +
				"[Prices] TEXT NULL," +
				"[Sources] TEXT NULL, " +
				"DateTimeAdded INTEGER NOT NULL, " +
				"UNIQUE (Title, Artist)" +
				");", false);

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"INSERT INTO " +
				"[Shortlist_temp] (ID, Title, Artist, Remixer, PublishingLabel, Genres, ReleaseDate, PreviewURL, PreloadedPreviewURL, " +
				"CoverURL, Listened, Prices, Sources, DateTimeAdded) " +
				"SELECT ID, Title, Artist, Remixer, PublishingLabel, Genres, ReleaseDate, PreviewURL, PreloadedPreviewURL, CoverURL, " +
				"Listened, Prices, Sources, DateTimeAdded from [Shortlist];", false);

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"DROP TABLE [Shortlist];", false);

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"CREATE TABLE [Shortlist] (" +
				"[ID] INTEGER  NOT NULL PRIMARY KEY," +
				"[Title] VARCHAR(255)  NOT NULL," +
				"[Artist] VARCHAR(255)  NOT NULL," +
				"[Remixer] VARCHAR(255)  NULL," +
				"[PublishingLabel] VARCHAR(255)  NULL," +
				"[Genres] TEXT NULL," +
				"[ReleaseDate] DATE  NULL," +
				"[PreviewURL] VARCHAR(255)  NULL," +
				"[PreloadedPreviewURL] VARCHAR(255)  NULL," +
				"[CoverURL] VARCHAR(255)  NULL," +
				"[Listened] BOOLEAN  NULL," +
				"[Prices] TEXT NULL," +
				"[Sources] TEXT NULL," +
				"[DateTimeAdded] INTEGER NOT NULL, " +
				"BPM INTEGER, " +
				"UNIQUE (Title, Artist));", false);

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"INSERT INTO [Shortlist] " +
				"(ID, Title, Artist, Remixer, PublishingLabel, Genres, ReleaseDate, PreviewURL, PreloadedPreviewURL, CoverURL, Listened, " +
				"Prices, Sources, DateTimeAdded) " +
				"SELECT ID, Title, Artist, Remixer, PublishingLabel, Genres, ReleaseDate, PreviewURL, PreloadedPreviewURL, CoverURL, Listened, " +
				"Prices, Sources, DateTimeAdded from [Shortlist_temp];", false);

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"DROP TABLE Shortlist_temp;", false);


			_dataAccessManager.GetDatabaseManager().CommitTransaction();
			RaiseMigrationProgressEvent(1);
		}

		/// <summary>
		/// Adds a NOT NULL DateTimeAdded column to Playlist using the same sequence of copy, drop,
		/// recreate and copy back. The temp table has no DateTimeAdded column, so the first copy
		/// works on a table that predates it.
		/// </summary>
		private void MigratePlaylistForDateTimeAdded()
		{
			_dataAccessManager.GetDatabaseManager().StartTransaction();

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"CREATE TABLE [Playlist_temp] (" +
																	"[ID] INTEGER  NOT NULL PRIMARY KEY," +
																	"[Title] VARCHAR(255)  NOT NULL," +
																	"[Artist] VARCHAR(255)  NOT NULL," +
																	"[Remixer] VARCHAR(255)  NULL," +
																	"[PublishingLabel] VARCHAR(255)  NULL," +
																	"[Genres] TEXT NULL," +
																	"[ReleaseDate] DATE  NULL," +
																	"[PreviewURL] VARCHAR(255)  NULL," +
																	"[PreloadedPreviewURL] VARCHAR(255)  NULL," +
																	"[CoverURL] VARCHAR(255)  NULL," +
																	"[Listened] BOOLEAN  NULL," +
																	"[Prices] TEXT NULL," +
																	"[Sources] TEXT NULL, " +																	
																	"UNIQUE (Title, Artist));", false);

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"INSERT INTO [Playlist_temp] " +
				"(ID, Title, Artist, Remixer, PublishingLabel, Genres, ReleaseDate, PreviewURL, PreloadedPreviewURL, CoverURL, Listened, " +
				"Prices, Sources) " +
				"SELECT ID, Title, Artist, Remixer, PublishingLabel, Genres, ReleaseDate, PreviewURL, PreloadedPreviewURL, CoverURL, Listened, " +
				"Prices, Sources from [Playlist];", false);

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"DROP TABLE [Playlist];", false);

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"CREATE TABLE [Playlist] (" +
				"[ID] INTEGER  NOT NULL PRIMARY KEY," +
				"[Title] VARCHAR(255)  NOT NULL," +
				"[Artist] VARCHAR(255)  NOT NULL," +
				"[Remixer] VARCHAR(255)  NULL," +
				"[PublishingLabel] VARCHAR(255)  NULL," +
				"[Genres] TEXT NULL," +
				"[ReleaseDate] DATE  NULL," +
				"[PreviewURL] VARCHAR(255)  NULL," +
				"[PreloadedPreviewURL] VARCHAR(255)  NULL," +
				"[CoverURL] VARCHAR(255)  NULL," +
				"[Listened] BOOLEAN  NULL," +
				"[Prices] TEXT NULL," +
				"[Sources] TEXT NULL, " +
				"DateTimeAdded INTEGER NOT NULL, " +
				"UNIQUE (Title, Artist));", false);

			// DateTime.Now.Ticks is read once and spliced into the SQL as a literal. Every
			// existing row therefore gets the same value, the local time of the migration counted
			// in 100-nanosecond ticks, which fills the NOT NULL column the old rows had no value
			// for.
			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"INSERT INTO [Playlist] " +
				"(ID, Title, Artist, Remixer, PublishingLabel, Genres, ReleaseDate, PreviewURL, PreloadedPreviewURL, CoverURL, Listened, " +
				"Prices, Sources, DateTimeAdded) " +
				"SELECT ID, Title, Artist, Remixer, PublishingLabel, Genres, ReleaseDate, PreviewURL, PreloadedPreviewURL, CoverURL, Listened, " +
				"Prices, Sources, " + DateTime.Now.Ticks + " from [Playlist_temp];", false);

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"DROP TABLE Playlist_temp;", false);

			_dataAccessManager.GetDatabaseManager().CommitTransaction();
			RaiseMigrationProgressEvent(1);
		}

		/// <summary>
		/// Shortlist counterpart of MigratePlaylistForDateTimeAdded, with the same single timestamp
		/// applied to every existing row.
		/// </summary>
		private void MigrateShortlistForDateTimeAdded()
		{
			_dataAccessManager.GetDatabaseManager().StartTransaction();

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"CREATE TABLE [Shortlist_temp] (" +
															"[ID] INTEGER  NOT NULL PRIMARY KEY," +
															"[Title] VARCHAR(255)  NOT NULL," +
															"[Artist] VARCHAR(255)  NOT NULL," +
															"[Remixer] VARCHAR(255)  NULL," +
															"[PublishingLabel] VARCHAR(255)  NULL," +
															"[Genres] TEXT NULL," +
															"[ReleaseDate] DATE  NULL," +
															"[PreviewURL] VARCHAR(255)  NULL," +
															"[PreloadedPreviewURL] VARCHAR(255)  NULL," +
															"[CoverURL] VARCHAR(255)  NULL," +
															"[Listened] BOOLEAN  NULL," +
															"[Prices] TEXT NULL," +
															"[Sources] TEXT NULL, " +
															"UNIQUE (Title, Artist)" +
															");", false);

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"INSERT INTO " +
																	"[Shortlist_temp] (ID, Title, Artist, Remixer, PublishingLabel, Genres, ReleaseDate, PreviewURL, PreloadedPreviewURL, " +
																	"CoverURL, Listened, Prices, Sources) " +
																	"SELECT ID, Title, Artist, Remixer, PublishingLabel, Genres, ReleaseDate, PreviewURL, PreloadedPreviewURL, CoverURL, " +
																	"Listened, Prices, Sources from [Shortlist];", false);

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"DROP TABLE [Shortlist];", false);

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"CREATE TABLE [Shortlist] (" +
																	"[ID] INTEGER  NOT NULL PRIMARY KEY," +
																	"[Title] VARCHAR(255)  NOT NULL," +
																	"[Artist] VARCHAR(255)  NOT NULL," +
																	"[Remixer] VARCHAR(255)  NULL," +
																	"[PublishingLabel] VARCHAR(255)  NULL," +
																	"[Genres] TEXT NULL," +
																	"[ReleaseDate] DATE  NULL," +
																	"[PreviewURL] VARCHAR(255)  NULL," +
																	"[PreloadedPreviewURL] VARCHAR(255)  NULL," +
																	"[CoverURL] VARCHAR(255)  NULL," +
																	"[Listened] BOOLEAN  NULL," +
																	"[Prices] TEXT NULL," +
																	"[Sources] TEXT NULL, " +
																	"DateTimeAdded INTEGER NOT NULL, " +
																	"UNIQUE (Title, Artist));", false);

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"INSERT INTO [Shortlist] " +
																	"(ID, Title, Artist, Remixer, PublishingLabel, Genres, ReleaseDate, PreviewURL, PreloadedPreviewURL, CoverURL, Listened, " +
																	"Prices, Sources, DateTimeAdded) " +
																	"SELECT ID, Title, Artist, Remixer, PublishingLabel, Genres, ReleaseDate, PreviewURL, PreloadedPreviewURL, CoverURL, Listened, " +
																	"Prices, Sources, " + DateTime.Now.Ticks +" from [Shortlist_temp];", false);

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"DROP TABLE Shortlist_temp;", false);

			_dataAccessManager.GetDatabaseManager().CommitTransaction();
			RaiseMigrationProgressEvent(1);
		}

		/// <summary>
		/// Rebuilds ActionTracking so that ActionCode is declared VARCHAR(40). ID, ActionDate,
		/// ActionCode, Status and Data are copied through ActionTracking_temp and back inside one
		/// transaction, and one step is reported at the end.
		/// </summary>
		private void MigrateActionCode()
		{
			_dataAccessManager.GetDatabaseManager().StartTransaction();

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"CREATE TABLE ActionTracking_temp (" +
				"ID INTEGER NOT NULL, " +
				"ActionDate DATE, " +
				"ActionCode VARCHAR(40), " +
				"Status VARCHAR(20), " +
				"Data TEXT, " +
				"PRIMARY KEY (ID), " +
				"UNIQUE (ID)" +
				");", false);

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"INSERT INTO " +
				"[ActionTracking_temp] (ID, ActionDate, ActionCode, Status, Data) " +
				"SELECT ID, ActionDate, ActionCode, Status, Data from [ActionTracking];", false);

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"DROP TABLE [ActionTracking];", false);

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"CREATE TABLE ActionTracking (" +
				"ID INTEGER NOT NULL, " +
				"ActionDate DATE, " +
				"ActionCode VARCHAR(40), " +
				"Status VARCHAR(20), " +
				"Data TEXT, " +
				"PRIMARY KEY (ID), " +
				"UNIQUE (ID));", false);

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"INSERT INTO [ActionTracking] " +
				"(ID, ActionDate, ActionCode, Status, Data) " +
				"SELECT ID, ActionDate, ActionCode, Status, Data from [ActionTracking_temp];", false);

			_dataAccessManager.GetDatabaseManager().ExecuteNonQuery(@"DROP TABLE ActionTracking_temp;", false);

			_dataAccessManager.GetDatabaseManager().CommitTransaction();
			RaiseMigrationProgressEvent(1);
		}

		/// <summary>
		/// Legacy history cannot be imported because it lacks title and artist, so it is only
		/// deleted. Nothing is reported through the progress event, and GetTotalMigrationSteps does
		/// not count it.
		/// </summary>
		private void MigrateTrackHistory()
		{
			LogWriter.Warn("Can't migrate track history data, title and artist data not in legacy history");
			_configurationHelper.RemoveLegacyTrackHistory();
		}

		/// <summary>
		/// The database playlist is cleared first, so the import replaces its contents rather than
		/// merging with them. Tracks are written in batches that flush once a batch exceeds 50,
		/// that is at 51 tracks, and the remainder is written after the loop; each flush reports
		/// its batch size. For 120 legacy tracks the reports are 51, 51 and then 18, adding up to
		/// the 120 that GetTotalMigrationSteps counted. The legacy playlist is removed only after
		/// all batches are written.
		/// </summary>
		private void MigratePlaylist()
		{
			_dataAccessManager.ClearTrackList(TrackListType.Playlist);
			List<DLL_Track> tracks = new List<DLL_Track>();
			foreach (KeyValuePair<string, DLL_Track> playlistEntry in _playlistManager.GetLegacyTrackList())
			{
				tracks.Add(playlistEntry.Value);
				if (tracks.Count > 50)
				{
					_dataAccessManager.AddTracksToList(tracks, TrackListType.Playlist);
					RaiseMigrationProgressEvent(tracks.Count);
					tracks.Clear();
				}
			}

			if (tracks.Count > 0)
			{
				_dataAccessManager.AddTracksToList(tracks, TrackListType.Playlist);
				RaiseMigrationProgressEvent(tracks.Count);
				tracks.Clear();
			}
			
			_configurationHelper.RemoveLegacyPlaylist();
		}

		/// <summary>
		/// Shortlist counterpart of MigratePlaylist. Here the flush condition is a count above
		/// zero, so each track is written and reported on its own right after it is added, and the
		/// block after the loop finds an empty batch. The legacy shortlist is removed last.
		/// </summary>
		private void MigrateShortlist()
		{
			_dataAccessManager.ClearTrackList(TrackListType.Shortlist);
			List<DLL_Track> tracks = new List<DLL_Track>();
			foreach (KeyValuePair<string, DLL_Track> playlistEntry in _shortlistManager.GetLegacyTrackList())
			{
				tracks.Add(playlistEntry.Value);
				if (tracks.Count > 0)
				{
					_dataAccessManager.AddTracksToList(tracks, TrackListType.Shortlist);
					RaiseMigrationProgressEvent(tracks.Count);
					tracks.Clear();
				}
			}
			if (tracks.Count > 0)
			{
				_dataAccessManager.AddTracksToList(tracks, TrackListType.Shortlist);
				RaiseMigrationProgressEvent(tracks.Count);
				tracks.Clear();
			}
			
			_configurationHelper.RemoveLegacyShortlist();
		}

		/// <summary>
		/// Saves the whole legacy settings object, although only two of its fields are logged. The
		/// legacy settings are removed after the save, so a save that throws leaves them in place
		/// for a later run.
		/// </summary>
		private void MigrateSettings()
		{
			DLL_Settings legacySettings = _configurationHelper.GetLegacyApplicationSettings();
			LogWriter.Debug("Subset of data being migrated for debug purposes");
			LogWriter.Debug("Migrating iFastPreviewSkipPercent[" + legacySettings.iFastPreviewSkipPercent + "]");
			LogWriter.Debug("Migrating iPlayerSkipPercent[" + legacySettings.iPlayerSkipPercent + "]");
			_dataAccessManager.SaveApplicationSettings(legacySettings);
			_configurationHelper.RemoveLegacySettings();
			RaiseMigrationProgressEvent(1);
		}

		/// <summary>
		/// Moves filters from their legacy place in the database into the filters store, then
		/// deletes the 'TrackFilters' settings group. Because the delete comes after the save, a
		/// failed save keeps the old rows. This step reports no progress.
		/// </summary>
		private void MigrateFiltersTable()
		{
			LogWriter.Debug("Migrating filters table..");
			List<TrackFilter> legacyFilters = _dataAccessManager.LegacyLoadFilters();
			_dataAccessManager.SaveFilters(legacyFilters);
			_dataAccessManager.GetDatabaseManager().ExecuteScalar("delete from ApplicationSettings where SettingsGroupName = 'TrackFilters';", false);
		}

		/// <summary>
		/// Same save-then-remove order as MigrateSettings, applied to the string-keyed last fetch
		/// times.
		/// </summary>
		private void MigrateLastFetchTimes()
		{
			SerializableDictionary<string, DateTime> legacyLastFetchTimes = _configurationHelper.GetLegacyLastFetchTimes();
			_dataAccessManager.SaveLastFetchTimes(legacyLastFetchTimes);
			_configurationHelper.RemoveLegacyLastFetchTimes();
			RaiseMigrationProgressEvent(1);
		}

		/// <summary>
		/// The nested dictionary is handed to the data access manager as a whole, and the legacy
		/// copy is removed only after the save returns.
		/// </summary>
		private void MigrateSupressedGenres()
		{
			SerializableDictionary<string, SerializableDictionary<string, bool>> legacySuppressedGenres = _configurationHelper.GetLegacySupressedGenres();
			_dataAccessManager.SaveSupressedGenres(legacySuppressedGenres);
			_configurationHelper.RemoveLegacySupressedGenres();
			RaiseMigrationProgressEvent(1);
		}

		/// <summary>
		/// Reads filters from the configuration helper's legacy store, unlike MigrateFiltersTable,
		/// which reads legacy filters from the database.
		/// </summary>
		private void MigrateFilters()
		{
			List<TrackFilter> legacyFilters = _configurationHelper.GetLegacyFilters();
			_dataAccessManager.SaveFilters(legacyFilters);
			_configurationHelper.RemoveLegacyFilters();
			RaiseMigrationProgressEvent(1);
		}

		/// <summary>
		/// Returns the legacy playlist and shortlist track counts (one step per imported track)
		/// plus one for each pending migration. The two BPM rebuilds together count as one step,
		/// and legacy track history is not counted. Example: 120 playlist tracks, 10 shortlist
		/// tracks, legacy settings present and a price migration pending give 120 + 10 + 1 + 1 =
		/// 132.
		/// </summary>
		public int GetTotalMigrationSteps()
		{
			int totalSteps = _playlistManager.GetLegacyTrackList().Count + _shortlistManager.GetLegacyTrackList().Count;
			if (_configurationHelper.LegacySettingsExists())
			{
				totalSteps++;
			}

			if (_configurationHelper.LegacyLastFetchTimesExists())
			{
				totalSteps++;
			}

			if (_configurationHelper.LegacySupressedGenresExists())
			{
				totalSteps++;
			}

			if (_configurationHelper.LegacyFiltersExists())
			{
				totalSteps++;
			}

			if (DateTimeAddedMigrationRequired(TrackListType.Playlist))
			{
				totalSteps++;
			}

			if (DateTimeAddedMigrationRequired(TrackListType.Shortlist))
			{
				totalSteps++;
			}

			if (PriceMigrationRequired())
			{
				totalSteps++;
			}

			if (BpmMigrationRequired(TrackListType.Playlist) || BpmMigrationRequired(TrackListType.Shortlist))
			{
				totalSteps++;
			}

			if (ActionCodeMigrationRequired())
			{
				totalSteps++;
			}

			if (TrackHistoryMigrationRequired())
			{
				totalSteps++;
			}

			if (FiltersNeedMigrating())
			{
				totalSteps++;
			}

			return totalSteps;
		}
	}
}
