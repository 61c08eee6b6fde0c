/*
 * Stores the application's data in one SQLite database file: the Playlist and Shortlist track
 * tables, listening history split across TrackHistory and TrackHistoryArtists, the ActionTracking
 * queue, Filters, and named serialized objects in ApplicationSettings. The constructor wraps the
 * file in a DatabaseManager and runs InitialiseDataStore, which creates any missing table, so the
 * other methods assume the schema exists. Most settings are saved the same way: serialize to XML,
 * then in one transaction delete the group's row, insert the new row through a named prepared
 * statement, commit and clear that statement. Actions are turned into XML per ActionCode in
 * SaveAction and rebuilt per code in CastActionDataFromDatabase, so the two switches must list the
 * same codes with the same data types. Track list loads return only a success flag and hand the
 * rows to listeners in chunks through TracksLoadedToTracklistEvent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using APICommon.ActionTracking;
using APICommon.Common;
using APICommon.InAppMessaging;
using APICommon.TrackComparison;
using APICommon.TrackDatasourceConfig;
using Core.SyncLogic;
using Core.ThirdPartyAPI;
using Action = APICommon.ActionTracking.Action;

namespace Core
{
    /// <summary>
    /// Every query goes through the single DatabaseManager held in _databaseManager.
    /// ResetToNewDatabase replaces that instance, so a reference obtained earlier from
    /// GetDatabaseManager still points at the old, cleaned-up manager.
    /// </summary>
    public class DataAccessManager : DataAccess.IDataStorageService, DataAccess.IDataAccessManager
    {
        #region Events

        /// <summary>
        /// Raised only from GetItemsFromHistory in this class, with text of the form "History: 3 of
        /// 10".
        /// </summary>
        public delegate void MessageEventHandler(DataAccessManager l, string message);

        /// <summary>
        /// GetItemsFromHistory raises this with a null message and a percentage between 0 and 100
        /// that grows with each joined row read.
        /// </summary>
        public delegate void ProgressEventHandler(DataAccessManager l, string message, int percentComplete);

        /// <summary>
        /// LoadTrackList raises this with chunks of up to 51 tracks. The list instance is cleared
        /// right after each raise, so a handler must copy it to keep the tracks.
        /// </summary>
        public delegate void TracksLoadedToTracklistEventHandler(List<DLL_Track> tracks, TrackListType tracklistType);

        /// <summary>
        /// Within this class it is raised once per processed item with progress 1 and an empty
        /// message, so the value is a step to add up, not a percentage.
        /// </summary>
        public delegate void BulkOperationProgressEventHandler(int progress, string message);

        #endregion

        #region Constants and Fields

        /// <summary>
        /// Shared logger for every instance, named after the declaring type.
        /// </summary>
        private static readonly log4net.ILog LogWriter = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Not readonly because ResetToNewDatabase swaps it for a new manager. It is null for the
        /// short span between Cleanup and the new assignment.
        /// </summary>
        private DatabaseManager _databaseManager;
        /// <summary>
        /// Static, so it is shared by every instance. It becomes true only at the end of a full
        /// InitialiseDataStore run, stays false when the integrity check fails, and nothing here
        /// sets it back to false.
        /// </summary>
        internal static bool IsInitialised { get; private set; }

        /// <summary>
        /// Path given to the constructor. ResetToNewDatabase moves the file at this path to a
        /// backup and creates the fresh database at the same path.
        /// </summary>
        private readonly string _databaseFile;

        /// <summary>
        /// Create statement for the database table holding the main Playlist
        /// </summary>
        public const string CreatePlaylistTableSql =
                "CREATE TABLE [Playlist] ([ID] INTEGER  NOT NULL PRIMARY KEY,[Title] VARCHAR(255)  NOT " +
                "NULL,[Artist] VARCHAR(255)  NOT NULL,[Remixer] VARCHAR(255)  NULL,[PublishingLabel] VARCHAR(255)  NULL,[Genres] TEXT" +
                " NULL,[ReleaseDate] DATE  NULL,[PreviewURL] VARCHAR(255)  NULL,[PreloadedPreviewURL] VARCHAR(255)  NULL,[CoverURL] VARCHAR(255) " +
                " NULL,[Listened] BOOLEAN  NULL,[Prices] TEXT NULL,[Sources] TEXT NULL, DateTimeAdded INTEGER NOT NULL, BPM INTEGER, UNIQUE (Title, Artist));";

        /// <summary>
        /// Create statement for the database table holding the main Shortlist
        /// </summary>
        public const string CreateShortlistTableSql =
            "CREATE TABLE [Shortlist] ([ID] INTEGER  NOT NULL PRIMARY KEY,[Title] VARCHAR(255)  NOT NULL,[Artist] VARCHAR(255)  " +
                "NOT NULL,[Remixer] VARCHAR(255)  NULL,[PublishingLabel] VARCHAR(255)  NULL,[Genres] TEXT NULL,[ReleaseDate] DATE  " +
                "NULL,[PreviewURL] VARCHAR(255)  NULL,[PreloadedPreviewURL] VARCHAR(255)  NULL,[CoverURL] VARCHAR(255)  NULL,[Listened]" +
                " BOOLEAN  NULL,[Prices] TEXT NULL,[Sources] TEXT NULL,[DateTimeAdded] INTEGER NOT NULL, BPM INTEGER, UNIQUE (Title, Artist));";

        /// <summary>
        /// Create statement for the database table holding the main Track History
        /// </summary>
        public const string CreateTrackHistoryTableSql =
            "CREATE TABLE TrackHistory (ID INTEGER NOT NULL, Artist TEXT NOT NULL, Title TEXT NOT NULL, DateAdded VARCHAR(23), PRIMARY KEY (ID), UNIQUE (Artist, Title));";

        /// <summary>
        /// The primary key covers all four columns, so one filter can appear only once. SaveFilters
        /// empties the table before inserting, which means only duplicates inside a single save can
        /// collide.
        /// </summary>
        public const string CreateFiltersTableSql =
            "CREATE TABLE Filters (Inclusive INTEGER NOT NULL, Key VARCHAR(60) NOT NULL, Value VARCHAR(255) NOT NULL, Type VARCHAR(60) NOT NULL, PRIMARY KEY (Inclusive, " +
            "Key, Value, Type), UNIQUE (Inclusive, Key, Value, Type));";

        /// <summary>
        /// Prefix used to partition configuration for each track datasource independently. Instead of keeping a single config for TDS 
        /// we internally keep all configs in different groups, this is the key prefix to use for each tracksource based on its name.
        /// 
        /// To get the appropriate key to store/retrieve a config an instance's name is appended to the end of the key prefix e.g.
        /// 
        /// TrackDataSourceConfigKeyPrefix + TrackDatasourceConfig.Name
        /// </summary>
        private const string TrackDataSourceConfigKeyPrefix = "TDSConfig_";

        /// <summary>
        /// Static flag shared by all instances. While it is true, SaveAction queues rows instead of
        /// inserting them. StartBatchQueue sets it and a successful PurgeBatchQueue clears it.
        /// </summary>
        private static bool _batchingActions = false;
        /// <summary>
        /// Static queue of the parameter dictionaries SaveAction builds while batching. It is
        /// handed whole to DatabaseManager.SaveBatchedActionQueue, and StartBatchQueue empties it
        /// only when a batch was already open.
        /// </summary>
        private static Queue<Dictionary<String, Object>> _actionsBatchQueue = new Queue<Dictionary<string, object>>();
        /// <summary>
        /// Set by ResetToNewDatabase and never cleared here, so it stays true for the life of this
        /// instance once a reset has happened.
        /// </summary>
        private bool _databaseWasReset;
        /// <summary>
        /// Empty until a reset happens. After that it holds the timestamped path the corrupt file
        /// was moved to.
        /// </summary>
        private string _databaseResetPath = string.Empty;

        #endregion

        #region Events

        /// <summary>
        /// Raised through RaiseShowMessageEvent, for example when SaveCredentialsWallett cannot
        /// start a transaction.
        /// </summary>
        public event ApplicationLogic.ShowMessageEventHandler ShowMessageEvent;

        public event ProgressEventHandler ProgressUpdate;

        public event MessageEventHandler ProgressMessage;

        public event TracksLoadedToTracklistEventHandler TracksLoadedToTracklistEvent;

        public event BulkOperationProgressEventHandler BulkOperationProgressEvent;

        #endregion

        #region Properties

        /// <summary>
        /// Lets callers learn after start-up whether the database file was moved aside and
        /// replaced.
        /// </summary>
        public bool DatabaseWasReset
        {
            get { return _databaseWasReset; }
        }

        /// <summary>
        /// Only meaningful when DatabaseWasReset is true. Otherwise it is the empty string.
        /// </summary>
        public string DatabaseResetPath
        {
            get { return _databaseResetPath; }
        }

        /// <summary>
        /// Not cached: every read queries sqlite_master again through GetActionCodeLength.
        /// </summary>
        public int ActionCodeLength
        {
            get { return GetActionCodeLength(); }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// _databaseFile is stored before InitialiseDataStore runs, so a later ResetToNewDatabase
        /// can find the same path.
        /// </summary>
        public DataAccessManager(string dbPath)
        {
            LogWriter.Debug("Setting up database manager");

            _databaseFile = dbPath;
            // The second argument joins a fixed text with the path. ResetToNewDatabase passes a
            // different fixed text when it builds the replacement manager.
            _databaseManager = new DatabaseManager(dbPath, "DataAccessManager" + dbPath);
            // If the integrity check fails, the constructor still returns normally, but the
            // manager has been disconnected and IsInitialised stays false.
            InitialiseDataStore();
        }

        #endregion

        #region Public Methods

        #region Batch Process Actions

        /// <summary>
        /// Start batching actions to be written to the datastore
        /// This allows for us to queue up a number of actions and save them
        /// all to the database in a single transaction, this significantly speeds
        /// up the datastore load operation since every save operation will no longer
        /// require an individual transaction.
        /// </summary>
        public void StartBatchQueue()
        {
            // Calling this while a batch is already open throws away every queued action without
            // writing any of it.
            if (_batchingActions)
            {
                LogWriter.Warn("Starting a fresh batch queue, last one will be lost");
                // Only the already-open case clears the queue here. A fresh start relies on the
                // queue being empty from the previous purge.
                _actionsBatchQueue.Clear();
            }
            // From here on, every SaveAction call on any instance queues its row and returns 0
            // instead of an ID.
            _batchingActions = true;
        }

        /// <summary>
        /// Write all the currently batched actions to database and clear the queue.
        /// </summary>
        /// <returns></returns>
        public int PurgeBatchQueue()
        {
            // PurgeBatchQueue is the only way out of batching mode, and it may only be called
            // after StartBatchQueue.
            if (!_batchingActions) throw new Exception("Not batching");
            // All queued rows go to the manager in one call. The returned count is whatever that
            // call reports.
            int result = _databaseManager.SaveBatchedActionQueue(_actionsBatchQueue);
            // This is reached only if the write did not throw. If it throws, batching stays on and
            // later SaveAction calls keep adding to the same queue.
            _batchingActions = false;

            return result;
        }

        #endregion

        /// <summary>
        /// Reads the declared size of ActionTracking.ActionCode from the table's stored CREATE
        /// text. For "ActionCode VARCHAR(40)" the regex captures "40" and the method returns 40. If
        /// nothing usable is captured, the parse fails and the result is 0.
        /// </summary>
        private int GetActionCodeLength()
        {
            // sqlite_master keeps the original CREATE TABLE text in its sql column. That text is
            // the only source of the declared length, because SQLite does not enforce VARCHAR
            // sizes.
            string tableDefinitionSql = _databaseManager.ExecuteScalar("select sql from sqlite_master where name = 'ActionTracking' and type='table'");
            //example: ActionCode VARCHAR(40)
            string maxLengthSubstring = StringHelper.ExtractFromStringUsingRegex(tableDefinitionSql, @"ActionCode VARCHAR\((.*?)\)");
            Int32 maxLength;
            // The boolean result is ignored. A failed parse leaves maxLength at 0, and that 0 is
            // returned.
            Int32.TryParse(maxLengthSubstring, out maxLength);
            return maxLength;
        }

        /// <summary>
        /// Resets Datastore to a suitable state, this is done in the event the
        /// database file becomes corrupt. The database will be moved to a backup
        /// path an set to a state that would allow the application to start up
        /// a connection to the database.
        /// </summary>
        internal void ResetToNewDatabase()
        {
            // We need to disconnect from our old database file and
            // close any connections before moving the file.
            _databaseWasReset = true;
            // Cleanup runs before the move so that this process no longer holds the file open.
            _databaseManager.Cleanup();
            // If the File.Move below throws, the field stays null and every later method that uses
            // it fails with a NullReferenceException.
            _databaseManager = null;

            //Backup will have a timestamp appended to it
            // for diagnostics.
            _databaseResetPath = StringHelper.AppendTimeStampToFileName(_databaseFile);

            //The reset is done primarily to prevent access violations
            // on an existing database file, so we move the file first.
            System.IO.File.Move(_databaseFile, _databaseResetPath);

            //Create and load a fresh database.
            _databaseManager = new DatabaseManager(_databaseFile, "DataAccessManagerReset");
            // The new file starts empty, so InitialiseDataStore creates every table again.
            // _databaseWasReset was already set above, so callers can tell the data is gone.
            InitialiseDataStore();
        }

        /// <summary>
        /// Retrieve a TrackDatasourceConfig by name. Names are internal use only.
        /// </summary>
        /// <example>
        ///  <!-- // Retrieving a specific TrackDatasourceConfig instance
        ///  TrackDatasourceConfig providerConfig = core.LoadProviderConfig("TDSFoo"); -->
        ///  
        /// // Retrieving all >=v1.4.x TrackDatasourceConfigs
        /// var trackDatasources = new Dictionary&lt;string, TrackDatasourceConfig&gt;();
        /// 
        ///  foreach (var info in TrackDatasource.DiscoverProviders())
        ///  {
        ///     trackDatasources.Add(info.Name, core.LoadTrackDatasourceConfig(info.Name));
        ///  }
        /// </example>
        /// <param name="name">The configuration/datasource's internal name (TDSFoo)</param>
        /// <returns>The instance of the TrackDatasourceConfig for the given name or null</returns>
        public TrackDatasourceConfig LoadTrackDatasourceConfig(string name)
        {
            // The instance name is used only inside the group key. Nothing here rejects a null or
            // empty name.
            LogWriter.Debug("Loading TrackDatasourceConfig Name[" + name + "]");

            // The row key is the prefix followed by the name. Each data source therefore has its
            // own ApplicationSettings row, the same key SaveTrackDatasourceConfig writes.
            string groupName = TrackDataSourceConfigKeyPrefix + name;
            string instanceXml = _databaseManager.ExecuteScalar("select SettingsForGroup from ApplicationSettings where SettingsGroupName = '" + DatabaseManager.EscapeStringForDb(groupName) + "';");

            // A missing row and an empty stored value both take the else branch and return null.
            if (!string.IsNullOrEmpty(instanceXml))
            {
                LogWriter.Debug("TrackDatasourceConfig are present in data store");
                try
                {
                    // The XML must fit the current TrackDatasourceConfig shape. Otherwise the
                    // catch below logs the error and returns null.
                    return SerializerHelper.DeserializeFromXml<TrackDatasourceConfig>(instanceXml);
                }
                catch (Exception ex)
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex, string.Format("Failed loading trackdatasource config [{0}]", name), false));
                    // Returning null here, as for a missing row, means callers cannot tell corrupt
                    // data from absent data.
                    return null;
                }
            }
            else
            {
                LogWriter.Debug("No TrackDatasourceConfig present in data store");
                // A null result tells the caller that nothing is stored for this name.
                return null;
            }
        }

        /// <summary>
        /// Persist a given TrackDatasourceConfig to disk. This is done by serializing the TDS instance to XML which should
        /// matched the XML schema TrackDataSourceConfig.xsd
        /// 
        /// The configuration is stored internally in its own group based on the instance name to partition between different sources.
        /// </summary>
        /// <example>
        /// 
        /// Saving the data stored in an instance
        /// 
        /// var config = new TrackDataSourceConfig
        /// {
        ///     Name = "TDSFoo",
        ///     UseProxy = true
        ///     // etc.
        /// };
        /// 
        /// core.SaveTrackDatasourceConfig(config);
        /// </example>
        /// <param name="config">Insteace of the TDS to setup</param>
        public void SaveTrackDatasourceConfig(TrackDatasourceConfig config)
        {
            // config.Name is read before anything else, so a null config throws
            // NullReferenceException right here.
            LogWriter.Debug("Saving TrackDatasourceConfig Name[" + config.Name + "]");

            // If serialization gives an empty string, only an error is logged and the existing
            // stored config is kept.
            string instanceXml = SerializerHelper.SerializeToXml(config);
            if (!string.IsNullOrEmpty(instanceXml))
            {
                LogWriter.Debug("Storing TrackDatasourceConfig in data store");

                // determine row group based on name of TrackDatasource instance
                string instanceTableRow = TrackDataSourceConfigKeyPrefix + config.Name;

                // The delete and the insert share one transaction, so the group's row is swapped
                // in one commit. ApplicationSettings allows one row per SettingsGroupName because
                // that column is its primary key.
                _databaseManager.StartTransaction();
                _databaseManager.ExecuteNonQuery("delete from ApplicationSettings where SettingsGroupName = '" + DatabaseManager.EscapeStringForDb(instanceTableRow) + "';");
                // The statement name includes the group key, so each data source gets its own
                // prepared statement name, e.g. "InsertTrackDatasourceConfig" followed by the
                // prefix and the name.
                string preparedStatementName = string.Format("InsertTrackDatasourceConfig{0}", instanceTableRow);
                // The group key is placed in the SQL as an escaped literal. Only the XML value is
                // bound as the @SETTINGSVALUE parameter.
                _databaseManager.PrepareStatement(preparedStatementName,
                     "insert into ApplicationSettings (SettingsGroupName, SettingsForGroup) values ('" + DatabaseManager.EscapeStringForDb(instanceTableRow) + "', @SETTINGSVALUE);");
                // setup statement data
                var data = new Dictionary<string, object>();
                data.Add("SETTINGSVALUE", instanceXml);
                _databaseManager.ExecutePreparedNonQuery(preparedStatementName, data);
                // The commit happens before the statement is cleared. Exceptions from any of these
                // calls reach the caller, and this method does no rollback.
                _databaseManager.CommitTransaction();
                _databaseManager.ClearPreparedStatements(new string[] { preparedStatementName });
            }
            else
            {
                LogWriter.Error("Failed serializing TrackDatasourceConfig object, cannot save them to data store");
            }
        }

        /// <summary>
        /// Returns the single TrackHistory row with the smallest DateAdded value, with its artists
        /// filled in. Returns null when the table is empty.
        /// </summary>
        public TrackHistoryItem GetOldestHistoryTrack()
        {
            LogWriter.Debug("Fetching oldest item from history..");
            TrackHistoryItem trackHistoryItem = null;

            // DateAdded is a VARCHAR(23) column, so "oldest" is decided by SQLite comparing the
            // stored values, not by parsing them as dates.
            DataTable resultTable = _databaseManager.GetDataTable("select id, title, dateadded from trackhistory order by dateadded asc limit 1");

            LogWriter.Debug("Rows to load [" + resultTable.Rows.Count + "]");

            // The query has LIMIT 1, so this loop runs at most once. It exists only to read that
            // one row if present.
            foreach (DataRow row in resultTable.Rows)
            {
                // Convert.ToDateTime throws on a null or unparsable DateAdded. That exception is
                // not caught here.
                trackHistoryItem = new TrackHistoryItem(Convert.ToInt64(row["ID"]), DatabaseManager.SafeCastToString(row["Title"]),
                                                        Convert.ToDateTime(row["DateAdded"]));

                // Artists are in a separate table keyed by the same ID, so a second query fills
                // the item's Artists list.
                var resultTableArtists = _databaseManager.GetDataTable("select Artist from trackhistoryartists where id = " + trackHistoryItem.Id);

                LogWriter.Debug("Rows to load [" + resultTableArtists.Rows.Count + "]");

                foreach (DataRow artistRow in resultTableArtists.Rows)
                {
                    trackHistoryItem.Artists.Add(DatabaseManager.SafeCastToString(artistRow["Artist"]));
                }
            }

            return trackHistoryItem;
        }

        /// <summary>
        /// Returns titles only: the items' Artists lists stay empty. LoadTrackHistoryArtists
        /// supplies the artists separately, and both queries are ordered by ID so the two results
        /// can be walked side by side.
        /// </summary>
        public List<TrackHistoryItem> LoadTrackHistoryTitles()
        {
            LogWriter.Debug("Loading track titles from history..");
            var trackHistoryItemList = new List<TrackHistoryItem>();

            // Rows come back in ascending ID order.
            DataTable resultTable = _databaseManager.GetDataTable("select id, title, dateadded from trackhistory order by id");

            LogWriter.Debug("Rows to load [" + resultTable.Rows.Count + "]");

            foreach (DataRow row in resultTable.Rows)
            {
                TrackHistoryItem trackHistoryItem = new TrackHistoryItem(Convert.ToInt64(row["ID"]), DatabaseManager.SafeCastToString(row["Title"]), Convert.ToDateTime(row["DateAdded"]));

                trackHistoryItemList.Add(trackHistoryItem);
            }

            return trackHistoryItemList;
        }

        /// <summary>
        /// Each TrackHistoryArtists row becomes one queue entry, so a history item with two artists
        /// yields two entries with the same ID next to each other.
        /// </summary>
        public Queue<RawTrackHistoryArtist> LoadTrackHistoryArtists()
        {
            LogWriter.Debug("Loading track artists from history..");
            var rawTrackHistoryArtistList = new Queue<RawTrackHistoryArtist>();

            // Ordered by ID to match LoadTrackHistoryTitles.
            DataTable resultTable = _databaseManager.GetDataTable("select id, Artist from trackhistoryartists order by id");

            LogWriter.Debug("Rows to load [" + resultTable.Rows.Count + "]");

            foreach (DataRow row in resultTable.Rows)
            {
                var rawTrackHistoryArtist = new RawTrackHistoryArtist
                {
                    ID = Convert.ToInt64(row["ID"]),
                    Artist = DatabaseManager.SafeCastToString(row["Artist"])
                };

                rawTrackHistoryArtistList.Enqueue(rawTrackHistoryArtist);
            }

            return rawTrackHistoryArtistList;
        }

        /// <summary>
        /// Mirror of GetOldestHistoryTrack that sorts DateAdded descending. Returns null when there
        /// is no history.
        /// </summary>
        public TrackHistoryItem GetMostRecentHistoryTrack()
        {
            LogWriter.Debug("Fetching most recent item from history..");
            TrackHistoryItem trackHistoryItem = null;

            // Same textual ordering of DateAdded as in GetOldestHistoryTrack, reversed.
            DataTable resultTable = _databaseManager.GetDataTable("select id, title, dateadded from trackhistory order by dateadded desc limit 1");

            LogWriter.Debug("Rows to load [" + resultTable.Rows.Count + "]");

            foreach (DataRow row in resultTable.Rows)
            {
                trackHistoryItem = new TrackHistoryItem(Convert.ToInt64(row["ID"]), DatabaseManager.SafeCastToString(row["Title"]), Convert.ToDateTime(row["DateAdded"]));

                var resultTableArtists = _databaseManager.GetDataTable("select Artist from trackhistoryartists where id = " + trackHistoryItem.Id);

                LogWriter.Debug("Rows to load [" + resultTableArtists.Rows.Count + "]");

                foreach (DataRow artistRow in resultTableArtists.Rows)
                {
                    trackHistoryItem.Artists.Add(DatabaseManager.SafeCastToString(artistRow["Artist"]));
                }
            }

            return trackHistoryItem;
        }

        /// <summary>
        /// Runs a database VACUUM command to reorganise the database and recover unused space.
        /// Please note: this operation should never be done within a transaction because we cannot
        /// gurantee how long it will take.
        /// </summary>
        public void OptimiseDatabase()
        {
            // SQLite rejects VACUUM while a transaction is open on the connection, so callers must
            // not have one running.
            _databaseManager.ExecuteNonQuery("VACUUM");
        }

        /// <summary>
        /// Hands out the live manager. After ResetToNewDatabase this field points to a new object,
        /// so callers should fetch it again instead of keeping it.
        /// </summary>
        public DatabaseManager GetDatabaseManager()
        {
            return _databaseManager;
        }

        /// <summary>
        /// Pass-through. All of the work and its return value come from DatabaseManager.
        /// </summary>
        public int BulkCopyTrackHistoryForMigration(List<TrackHistoryItem> trackHistoryItems)
        {
            return _databaseManager.BulkCopyTrackHistoryForMigration(trackHistoryItems);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Brings the file up to the expected schema. It creates each missing table and leaves
        /// existing tables unchanged, so it is harmless to run against an existing database.
        /// </summary>
        private void InitialiseDataStore()
        {
            LogWriter.Debug("Initialising DataStore");

            //If the d/b file is corrupt, this may exit the application
            if (!_databaseManager.IsDatabaseIntegrityOk())
            {
                // Returning here skips both the table creation and the IsInitialised assignment,
                // and leaves the manager disconnected.
                LogWriter.Error("Database integrity check failed, cancelling datastore initialisation");
                _databaseManager.Disconnect();
                return;
            }

            // An empty scalar result is taken to mean that sqlite_master has no such table. The
            // same check is repeated below for each table.
            if (_databaseManager.ExecuteScalar(
                    "SELECT name FROM sqlite_master WHERE type='table' AND name='TrackHistory';", true).Equals(""))
            {
                LogWriter.Debug("Creating TrackHistory store..");
                // The value in brackets is the ExecuteNonQuery result, written to the debug log.
                LogWriter.Debug("[" + _databaseManager.ExecuteNonQuery(CreateTrackHistoryTableSql, true) + "]");

                //Create the TrackHistory Artist list table
                LogWriter.Debug("[" + _databaseManager.ExecuteNonQuery("CREATE TABLE TrackHistoryArtists (ID INTEGER NOT NULL, Artist TEXT NOT NULL);", true) + "]");

            }
            else
            {
                LogWriter.Debug("TrackHistory table present");
            }
            if (_databaseManager.ExecuteScalar(
                    "SELECT name FROM sqlite_master WHERE type='table' AND name='Playlist';", true).Equals(""))
            {
                LogWriter.Debug("Creating Playlist store..");
                LogWriter.Debug("[" + _databaseManager.ExecuteNonQuery(CreatePlaylistTableSql, true) + "]");
            }
            else
            {
                LogWriter.Debug("Playlist table present");
            }
            if (_databaseManager.ExecuteScalar(
                    "SELECT name FROM sqlite_master WHERE type='table' AND name='Shortlist';", true).Equals(""))
            {
                LogWriter.Debug("Creating Shortlist store..");
                LogWriter.Debug("[" + _databaseManager.ExecuteNonQuery(CreateShortlistTableSql, true) + "]");
            }
            else
            {
                LogWriter.Debug("Shortlist table present");
            }

            if (_databaseManager.ExecuteScalar(
                    "SELECT name FROM sqlite_master WHERE type='table' AND name='ApplicationSettings';", true).Equals(""))
            {
                LogWriter.Debug("Creating ApplicationSettings store..");
                // SettingsGroupName is the primary key, which is why every settings saver deletes
                // a group's row before inserting its new value.
                LogWriter.Debug("[" + _databaseManager.ExecuteNonQuery("CREATE TABLE [ApplicationSettings] ([SettingsGroupName] VARCHAR(50) NOT NULL PRIMARY KEY," +
                                     "[SettingsForGroup] TEXT NOT NULL)", true) + "]");
            }
            else
            {
                LogWriter.Debug("ApplicationSettings table present");
            }

            if (_databaseManager.ExecuteScalar(
                    "SELECT name FROM sqlite_master WHERE type='table' AND name='ActionTracking';", true).Equals(""))
            {
                LogWriter.Debug("Creating ActionTracking store..");
                // ID INTEGER PRIMARY KEY makes ID SQLite's rowid, so new actions get IDs
                // automatically. VARCHAR(40) is the size ActionCodeLength reads back, though
                // SQLite does not enforce it.
                LogWriter.Debug("[" + _databaseManager.ExecuteNonQuery("CREATE TABLE ActionTracking (ID INTEGER NOT NULL, ActionDate DATE, ActionCode VARCHAR(40), Status VARCHAR(20), Data TEXT, " +
                                               "PRIMARY KEY (ID), UNIQUE (ID));", true) + "]");
            }
            else
            {
                LogWriter.Debug("TrackHistory table present");
            }

            // Uses TableExists, which runs the same sqlite_master query as the checks above.
            if (!TableExists("Filters"))
            {
                LogWriter.Debug("Creating Filters store..");
                LogWriter.Debug("[" + _databaseManager.ExecuteNonQuery(CreateFiltersTableSql, true) + "]");
            }
            else
            {
                LogWriter.Debug("Filters table present");
            }

            // Reached only after every table has been checked or created.
            IsInitialised = true;
        }

        /// <summary>
        /// True when sqlite_master holds a table entry with exactly this name. The name goes into
        /// the SQL as given.
        /// </summary>
        public bool TableExists(string tableName)
        {
            if (!_databaseManager.ExecuteScalar("SELECT name FROM sqlite_master WHERE type='table' AND name='" + tableName + "';", true).Equals(""))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes a queue the caller supplies. Unlike PurgeBatchQueue, it neither reads nor changes
        /// the static batching state.
        /// </summary>
        public int SaveBatchedActions(Queue<Dictionary<string, object>> queue)
        {
            return _databaseManager.SaveBatchedActionQueue(queue);
        }

        /// <summary>
        /// Add an Action to the tracking queue
        /// that will be dealt with by the Synchroniser
        /// </summary>
        /// <param name="actionToSave"></param>
        /// <param name="isRetry"></param>
        /// <returns></returns>
        public int SaveAction(Action actionToSave, bool isRetry = false)
        {
            // Start time, used only for the elapsed-time log line at the end.
            var tsFuncWork = DateTime.Now;

            LogWriter.Debug(String.Format("Saving action Code[{0}] Date[{1}] Status[{2}]", actionToSave.Code, actionToSave.Date,
                                      actionToSave.Status));
            int result = 0;

            string rawActionData;

            // Each code's Data is cast to the type that CastActionDataFromDatabase deserializes
            // for that code. A mismatched type throws InvalidCastException here, before the try,
            // so there is no retry and no database repair.
            switch (actionToSave.Code)
            {
                case ActionCode.AddToShortlist:
                    rawActionData = SerializerHelper.SerializeToXml((DLL_Track)actionToSave.Data);
                    break;
                case ActionCode.AddToSollavanCart:
                    rawActionData = SerializerHelper.SerializeToXml((List<DLL_Track>)actionToSave.Data);
                    break;
                case ActionCode.AddToStoreCart:
                    rawActionData = SerializerHelper.SerializeToXml((AddToStoreCartData)actionToSave.Data);
                    break;
                case ActionCode.InAppMessageRead:
                    // This case also needs actionToSave to be an ActionInAppMessageRead, because
                    // ActionTaken is read from it. The wrapper is what the loader takes Message
                    // and Action back from.
                    rawActionData = SerializerHelper.SerializeToXml(new InAppMessageRead((InAppMessage)actionToSave.Data, ((ActionInAppMessageRead)actionToSave).ActionTaken));
                    break;
                case ActionCode.CustomEvent:
                    // The string must be the name of a CustomEvent value, because loading parses
                    // it with Enum.Parse. The Data-based lookups in
                    // CleanCustomEventActionsWithName and GetLastCustomEventActionWithName match
                    // this exact XML form.
                    rawActionData = SerializerHelper.SerializeToXml((string)actionToSave.Data);
                    break;
                case ActionCode.SyncAddMultipleToPlaylist:
                    rawActionData = SerializerHelper.SerializeToXml((List<DLL_Track>)actionToSave.Data);
                    break;
                case ActionCode.SyncUpdateMultipleToPlaylist:
                    rawActionData = SerializerHelper.SerializeToXml((List<DLL_Track>)actionToSave.Data);
                    break;
                case ActionCode.SyncUpdateFilters:
                    rawActionData = SerializerHelper.SerializeToXml((List<SyncUpdateFiltersAction>)actionToSave.Data);
                    break;
                case ActionCode.SyncUpdateMultipleToShortlist:
                    rawActionData = SerializerHelper.SerializeToXml((List<DLL_Track>)actionToSave.Data);
                    break;
                case ActionCode.SyncAddToShortlist:
                    rawActionData = SerializerHelper.SerializeToXml((DLL_Track)actionToSave.Data);
                    break;
                case ActionCode.SyncRemoveFromPlaylist:
                    rawActionData = SerializerHelper.SerializeToXml((DLL_Track)actionToSave.Data);
                    break;
                case ActionCode.SyncRemoveMultipleFromPlaylist:
                    rawActionData = SerializerHelper.SerializeToXml((List<DLL_Track>)actionToSave.Data);
                    break;
                case ActionCode.SyncRemoveFromShortlist:
                    rawActionData = SerializerHelper.SerializeToXml((DLL_Track)actionToSave.Data);
                    break;
                case ActionCode.SyncRemoveMultipleFromShortlist:
                    rawActionData = SerializerHelper.SerializeToXml((List<DLL_Track>)actionToSave.Data);
                    break;
                case ActionCode.SyncMarkListened:
                    rawActionData = SerializerHelper.SerializeToXml((DLL_Track)actionToSave.Data);
                    break;
                case ActionCode.SyncMultiListened:
                    rawActionData = SerializerHelper.SerializeToXml((List<DLL_Track>)actionToSave.Data);
                    break;
                case ActionCode.SyncMarkNotListened:
                    rawActionData = SerializerHelper.SerializeToXml((DLL_Track)actionToSave.Data);
                    break;
                case ActionCode.SyncChangeSources:
                    rawActionData = SerializerHelper.SerializeToXml((DatasourceUserSettings)actionToSave.Data);
                    break;
                case ActionCode.SyncAddHistory:
                    rawActionData = SerializerHelper.SerializeToXml((List<TrackHistoryItem>)actionToSave.Data);
                    break;
                case ActionCode.SyncCustomEvent:
                    rawActionData = SerializerHelper.SerializeToXml((string)actionToSave.Data);
                    break;
                case ActionCode.SyncLastFetchTimesChanged:
                    rawActionData = SerializerHelper.SerializeToXml((DatasourceFetchData)actionToSave.Data);
                    break;
                default:
                    // Codes missing from this switch cannot be saved. Any new code needs a case
                    // here and a matching case in CastActionDataFromDatabase.
                    throw new Exception("Bad ActionCode[" + actionToSave.Code + "] on Save");
            }

            bool needDatabaseFixing = false;
            // Created before the try so the catch block can include its values in the error log.
            var data = new Dictionary<string, object>();
            try
            {
                // ActionCode and Status are stored as enum names. GetActions, ExpireActions and
                // the Sync% update all compare against those names.
                data = new Dictionary<string, object>
                    {
                     {"ActionDate", DatabaseManager.DateTimeToStringForDB(actionToSave.Date)},
                      {"ActionCode", actionToSave.Code.ToString()},
                      {"Status", actionToSave.Status.ToString()},
                      {"Data", rawActionData}
                  };

                // Outside a batch the row is inserted now and result holds what
                // DatabaseManager.SaveAction returns. The final log line reports it as the action
                // ID.
                if (!_batchingActions)
                {
                    result = _databaseManager.SaveAction(data);
                    LogWriter.Debug("Action Inserted");
                }
                else
                {
                    // Inside a batch nothing is written yet and result stays 0, so batched callers
                    // get no ID.
                    _actionsBatchQueue.Enqueue(data);
                    LogWriter.Debug("Action Queued");
                }
            }
            catch (Exception ex)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex,
                                                                      "Failed saving action Date[" + data["ActionDate"]?.ToString() + "] " +
                                                                       "Code[" + data["ActionCode"]?.ToString() + "] Status[" + data["Status"]?.ToString() + "] Data[" + data["Data"]?.ToString() + "]"));
                // -1 marks the failed attempt. If this is already the retry, -1 is what the caller
                // gets.
                result = -1;
                needDatabaseFixing = true;
                // The repair is attempted only on the first failure, so a failing database
                // triggers TryFixDatabase at most once per call.
                if (!isRetry) _databaseManager.TryFixDatabase();
            }

            LogWriter.Debug(string.Format("Saved Action ID[{0}] TimeElapsed[{1}]", result, CommonHelper.FriendlyElapsedTime(tsFuncWork)));

            // One retry at most. For example, if the first insert throws, the method repairs,
            // calls itself with isRetry true, and returns that call's result: a new ID on success,
            // or -1 if it fails again.
            return (needDatabaseFixing && !isRetry) ? SaveAction(actionToSave, true) : result;
        }

        /// <summary>
        /// Returns every row with this code and status, in no stated order and with no limit.
        /// </summary>
        public List<Action> GetActions(ActionCode code, ActionStatus status)
        {
            LogWriter.Debug("Loading Actions with Code[" + code + "]");

            List<Action> actionsToReturn = new List<Action>();

            // Code and status are placed into the SQL as their enum names, the same form
            // SaveAction stores.
            string sql = "select * from ActionTracking where ActionCode = '" + code + "' and Status = '" + status.ToString() + "'";
            LogWriter.Debug("Loading actions using SQL[" + sql + "]..");
            DataTable actionsTable = _databaseManager.GetDataTable(sql);
            LogWriter.Debug("Rows to load [" + actionsTable.Rows.Count + "]");

            foreach (DataRow actionRow in actionsTable.Rows)
            {
                Int64 loadedActionId = Convert.ToInt64(actionRow["ID"]);
                // A direct cast: it works only if the data provider returns a DateTime for this
                // DATE column. This line and the status parse sit outside the try, so their
                // exceptions leave the method.
                DateTime actionDate = (DateTime)actionRow["ActionDate"];
                // Enum.Parse throws on a status name the enum does not define. That exception is
                // not caught per row.
                ActionStatus actionStatus = (ActionStatus)Enum.Parse(typeof(ActionStatus), DatabaseManager.SafeCastToString(actionRow["Status"]));

                try
                {
                    // The requested code is used instead of the row's ActionCode column. The query
                    // already limits rows to that code.
                    Action loadedAction = CastActionDataFromDatabase(code, actionRow["Data"], loadedActionId, actionDate, actionStatus);
                    LogWriter.Debug("Loaded action [" + loadedAction.ID + "][" + loadedAction.Code + "]");
                    actionsToReturn.Add(loadedAction);
                }
                catch (Exception ex)
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex, "Failed casting action data from database"));
                    // A row whose data cannot be rebuilt is marked Consumed. That keeps it out of
                    // later queries for other statuses and lets CleanDeadActions delete it.
                    MarkActionsConsumed(new List<Int64> {loadedActionId});
                }
            }

            return actionsToReturn;
        }

        /// <summary>
        /// numberToFetch above 0 adds a LIMIT; 0 or a negative value fetches every match. For
        /// example, two codes, status Pending and 10 produce "... ActionCode in (&lt;list&gt;) and
        /// Status = 'Pending' order by ActionDate asc limit 10".
        /// </summary>
        public List<Action> GetActions(List<ActionCode> codes, ActionStatus status, int numberToFetch)
        {
            var codesAsStrings = codes.Select(s => s.ToString()).ToArray();
            LogWriter.Debug("Loading Actions with Codes[" + CommonHelper.StringArrayToString(codesAsStrings, ",") + "]");

            List<Action> actionsToReturn = new List<Action>();

            // Oldest first, so a limited fetch returns the earliest queued actions.
            string sql = "select * from ActionTracking where ActionCode in (" + DatabaseManager.BuildStringListForDb(codesAsStrings) + ") and Status = '" + status.ToString() + "' order" +
                         " by ActionDate asc";

            if (numberToFetch > 0)
            {
                sql += " limit " + numberToFetch;
            }

            LogWriter.Debug("Loading actions using SQL[" + sql + "]..");
            DataTable actionsTable = _databaseManager.GetDataTable(sql);
            LogWriter.Debug("Rows to load [" + actionsTable.Rows.Count + "]");
            foreach (DataRow actionRow in actionsTable.Rows)
            {
                Int64 loadedActionId = Convert.ToInt64(actionRow["ID"]);
                DateTime actionDate = (DateTime)actionRow["ActionDate"];
                ActionStatus actionStatus = (ActionStatus)Enum.Parse(typeof(ActionStatus), DatabaseManager.SafeCastToString(actionRow["Status"]));
                // With several codes, each row's own ActionCode decides which type to rebuild. An
                // unknown name throws here, outside the per-row try.
                ActionCode actionCode = (ActionCode)Enum.Parse(typeof(ActionCode), DatabaseManager.SafeCastToString(actionRow["ActionCode"]));

                try
                {
                    LogWriter.Debug("Loading action ID[" + loadedActionId + "] Date[" + actionDate + "] Status[" + actionStatus + "] Code[" + actionCode + "]");
                    // A cast failure is logged inside the cast method and rethrown, and the catch
                    // below then marks that row consumed.
                    Action loadedAction = CastActionDataFromDatabase(actionCode, actionRow["Data"], loadedActionId, actionDate, actionStatus);
                    LogWriter.Debug("Loaded action [" + loadedAction.ID + "][" + loadedAction.Code + "]");
                    actionsToReturn.Add(loadedAction);
                }
                catch (Exception ex)
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex, "Failed casting action data from database"));
                    MarkActionsConsumed(new List<Int64> {loadedActionId});
                }
            }

            return actionsToReturn;
        }

        /// <summary>
        /// Turns a stored row back into the concrete Action subclass for its code. The case list
        /// must match SaveAction's switch, and each case must deserialize the type that SaveAction
        /// serialized.
        /// </summary>
        private static Action CastActionDataFromDatabase(ActionCode actionCode, Object data, Int64 id, DateTime actionDate,
                                                        ActionStatus actionStatus)
        {
            string rawDatabaseActionData = DatabaseManager.SafeCastToString(data);
            // The snippet is built only when debug logging is on, so large data strings are not
            // processed otherwise.
            if (LogWriter.IsDebugEnabled)
            {
                LogWriter.Debug("Casting data into Action object for code [" + actionCode + "] " + StringHelper.LargeStringDebugSnippet("ActionData", rawDatabaseActionData));
            }
            try
            {
                // Each case deserializes the XML and passes the row's ID, date and status to the
                // matching subclass constructor.
                switch (actionCode)
                {
                    case ActionCode.AddToShortlist:
                        var trackForShortlist = SerializerHelper.DeserializeFromXml<DLL_Track>(rawDatabaseActionData);

                        return new ActionAddToShortlist(id, actionDate, actionStatus, trackForShortlist);

                    case ActionCode.AddToSollavanCart:
                        var multipleTracks = SerializerHelper.DeserializeFromXml<List<DLL_Track>>(rawDatabaseActionData);

                        return new ActionAddToSollavanCart(id, actionDate, actionStatus, multipleTracks);

                    case ActionCode.AddToStoreCart:
                        var trackForCart = SerializerHelper.DeserializeFromXml<AddToStoreCartData>(rawDatabaseActionData);

                        return new ActionAddToStoreCart(id, actionDate, actionStatus, trackForCart);

                    case ActionCode.InAppMessageRead:
                        var msgData = SerializerHelper.DeserializeFromXml<InAppMessageRead>(rawDatabaseActionData);

                        // Message and Action come from the InAppMessageRead wrapper that
                        // SaveAction built around the message and ActionTaken.
                        return new ActionInAppMessageRead(id, actionDate, actionStatus, msgData.Message, msgData.Action);

                    case ActionCode.CustomEvent:
                        var eventString = SerializerHelper.DeserializeFromXml<string>(rawDatabaseActionData);
                        // Enum.Parse is case-sensitive here and throws for a name CustomEvent does
                        // not define. That leads to the rethrow below, and GetActions then marks
                        // the row consumed.
                        var eventData = (CustomEvent)Enum.Parse(typeof(CustomEvent), DatabaseManager.SafeCastToString(eventString));

                        return new ActionCustomEvent(id, actionDate, actionStatus, eventData);

                    case ActionCode.SyncAddMultipleToPlaylist:
                        var addedTracks = SerializerHelper.DeserializeFromXml<List<DLL_Track>>(rawDatabaseActionData);

                        return new ActionSyncAddMultipleToPlaylist(id, actionDate, actionStatus, addedTracks);

                    case ActionCode.SyncUpdateMultipleToPlaylist:
                        var updatedTracks = SerializerHelper.DeserializeFromXml<List<DLL_Track>>(rawDatabaseActionData);

                        return new ActionSyncUpdateMultipleToPlaylist(id, actionDate, actionStatus, updatedTracks);

                    case ActionCode.SyncUpdateFilters:
                        var updatedFilters = SerializerHelper.DeserializeFromXml<List<SyncUpdateFiltersAction>>(rawDatabaseActionData);

                        return new ActionSyncUpdateFilters(id, actionDate, actionStatus, updatedFilters);

                    case ActionCode.SyncUpdateMultipleToShortlist:
                        var trackToUpdate = SerializerHelper.DeserializeFromXml<List<DLL_Track>>(rawDatabaseActionData);

                        return new ActionSyncUpdateMultipleToShortlist(id, actionDate, actionStatus, trackToUpdate);

                    case ActionCode.SyncAddToShortlist:
                        var shortlistTrackToAdd = SerializerHelper.DeserializeFromXml<DLL_Track>(rawDatabaseActionData);

                        return new ActionSyncAddToShortlist(id, actionDate, actionStatus, shortlistTrackToAdd);

                    case ActionCode.SyncRemoveFromPlaylist:
                        var playlistTrackToRemove = SerializerHelper.DeserializeFromXml<DLL_Track>(rawDatabaseActionData);

                        return new ActionSyncRemoveFromPlaylist(id, actionDate, actionStatus, playlistTrackToRemove);

                    case ActionCode.SyncRemoveMultipleFromPlaylist:
                        var multiplePlaylistTracksRemove = SerializerHelper.DeserializeFromXml<List<DLL_Track>>(rawDatabaseActionData);

                        return new ActionSyncRemoveMultipleFromPlaylist(id, actionDate, actionStatus, multiplePlaylistTracksRemove);

                    case ActionCode.SyncRemoveFromShortlist:
                        var shortlistTrackToRemove = SerializerHelper.DeserializeFromXml<DLL_Track>(rawDatabaseActionData);

                        return new ActionSyncRemoveFromShortlist(id, actionDate, actionStatus, shortlistTrackToRemove);

                    case ActionCode.SyncRemoveMultipleFromShortlist:
                        var multipleShortlistTracksRemove = SerializerHelper.DeserializeFromXml<List<DLL_Track>>(rawDatabaseActionData);

                        return new ActionSyncRemoveMultipleFromShortlist(id, actionDate, actionStatus, multipleShortlistTracksRemove);

                    case ActionCode.SyncMarkListened:
                        var markListenedTrack = SerializerHelper.DeserializeFromXml<DLL_Track>(rawDatabaseActionData);

                        return new ActionSyncMarkListened(id, actionDate, actionStatus, markListenedTrack);

                    case ActionCode.SyncMultiListened:
                        var multiMarkListenedTracks = SerializerHelper.DeserializeFromXml<List<DLL_Track>>(rawDatabaseActionData);

                        return new ActionSyncMultiMarkListened(id, actionDate, actionStatus, multiMarkListenedTracks);

                    case ActionCode.SyncMarkNotListened:
                        var markNotListenedTrack = SerializerHelper.DeserializeFromXml<DLL_Track>(rawDatabaseActionData);

                        return new ActionSyncMarkNotListened(id, actionDate, actionStatus, markNotListenedTrack);

                    case ActionCode.SyncChangeSources:
                        var newSources = SerializerHelper.DeserializeFromXml<DatasourceUserSettings>(rawDatabaseActionData);

                        return new ActionSyncChangeSources(id, actionDate, actionStatus, newSources);

                    case ActionCode.SyncAddHistory:
                        var newHistoryQueue = SerializerHelper.DeserializeFromXml<List<TrackHistoryItem>>(rawDatabaseActionData);

                        return new ActionSyncAddHistory(id, actionDate, actionStatus, newHistoryQueue);

                    case ActionCode.SyncCustomEvent:
                        var eventString2 = SerializerHelper.DeserializeFromXml<string>(rawDatabaseActionData);

                        // Unlike CustomEvent, the sync variant keeps the event as a plain string
                        // without parsing it.
                        return new ActionSyncCustomEvent(id, actionDate, actionStatus, eventString2);

                    case ActionCode.SyncLastFetchTimesChanged:
                        var fetchData = SerializerHelper.DeserializeFromXml<DatasourceFetchData>(rawDatabaseActionData);

                        return new ActionSyncLastFetchTimesChanged(id, actionDate, actionStatus, fetchData);

                    // A code that exists in the database but has no case here always fails to
                    // load.
                    default: throw new Exception("Bad ActionCode[" + actionCode + "] on Load");
                }
            }
            catch (Exception e)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e,
                                                                      "Failed casting Action data ID[" + id + "] Code[" + actionCode + "] Date[" + actionDate + "]" +
                                                                      " Status[" + actionStatus + "] " + StringHelper.LargeStringDebugSnippet("ActionData", rawDatabaseActionData)));
                // A bare throw keeps the original stack trace. The GetActions callers catch it and
                // mark the action consumed.
                throw;
            }
        }

        /// <summary>
        /// Collects the IDs and delegates to the ID-based overload, so both overloads behave the
        /// same way.
        /// </summary>
        public int MarkActionsConsumed(List<Action> actionsToMark)
        {
            List<Int64> actionsIdsToMark = new List<long>();
            foreach (Action actionToMark in actionsToMark)
            {
                actionsIdsToMark.Add(actionToMark.ID);
            }

            return MarkActionsConsumed(actionsIdsToMark);
        }

        /// <summary>
        /// Returns the total number of rows updated. For IDs [5, 9, 12] where 9 no longer exists,
        /// the result is 2. An empty list commits an empty transaction and returns 0.
        /// </summary>
        public int MarkActionsConsumed(List<Int64> actionsToMark)
        {
            int rowsAffected = 0;

            _databaseManager.StartTransaction();
            // One prepared statement, reused for every ID inside the single transaction.
            _databaseManager.PrepareStatement("MarkActionsConsumed", "update ActionTracking set Status = @Status where ID = @ID");

            foreach (long actionNumber in actionsToMark)
            {
                var data = new Dictionary<string, object>
                               {
                                    {"ID", actionNumber},
                                    {"Status", ActionStatus.Consumed.ToString()}
                                };

                // A failure for one ID is logged and skipped, so the other IDs are still updated
                // and committed.
                try
                {
                    rowsAffected += _databaseManager.ExecutePreparedNonQuery("MarkActionsConsumed", data);
                }
                catch (Exception ex)
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex,
                                                                          "Failed performing MarkActionsConsumed prepared statement ID[" + actionNumber + "]"));
                }
            }

            // Commit and clear happen even if some IDs failed, because those failures were caught
            // above.
            _databaseManager.CommitTransaction();
            _databaseManager.ClearPreparedStatements(new[] { "MarkActionsConsumed" });

            return rowsAffected;
        }

        /// <summary>
        /// Sets every action whose code starts with "Sync" to Consumed, whatever its current
        /// status. Expired rows are included. Returns the number of rows updated.
        /// </summary>
        public int MarkSyncActionsConsumed()
        {
            int rowsAffected = 0;

            _databaseManager.StartTransaction();
            // SQLite's LIKE ignores ASCII case by default, so 'Sync%' also matches codes stored
            // with a lowercase prefix.
            _databaseManager.PrepareStatement("MarkSyncActionsConsumed", "update ActionTracking set Status = @Status where ActionCode like 'Sync%'");
            var data = new Dictionary<string, object>
                           {
                                {"Status", ActionStatus.Consumed.ToString()}
                            };

            try
            {
                rowsAffected = _databaseManager.ExecutePreparedNonQuery("MarkSyncActionsConsumed", data);
            }
            catch (Exception ex)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex,
                                                                      "Failed performing MarkSyncActionsConsumed"));
            }

            _databaseManager.CommitTransaction();
            _databaseManager.ClearPreparedStatements(new[] { "MarkSyncActionsConsumed" });

            return rowsAffected;
        }

        /// <summary>
        /// Removes the two terminal states. Rows with any other status stay in the table.
        /// </summary>
        public void CleanDeadActions()
        {
            _databaseManager.ExecuteNonQuery("delete from ActionTracking where Status = '" + ActionStatus.Consumed + "'" +
                                             " or Status = '" + ActionStatus.Expired + "';");
        }

        /// <summary>
        /// Expire the actions which are older than the threshold given e.g. expire actions older than an hour, or day
        /// </summary>
        /// <param name="codes"></param>
        /// <param name="threshold"></param>
        public void ExpireActions(List<ActionCode> codes, DateTime threshold)
        {
            // Enum names, the same form SaveAction writes to ActionCode.
            var codesAsStrings = codes.Select(s => s.ToString()).ToArray();

            // Actions whose ActionDate is before the threshold are set to Expired, whatever their
            // status, consumed ones included. ActionDate is compared with the
            // DateTimeToStringForDB text of the threshold, so both must use the same format for
            // the comparison to follow time order.
            string sql = "update ActionTracking set Status = '" + ActionStatus.Expired + "' where Status <> '" + ActionStatus.Expired +
                         "' and ActionDate < '" + DatabaseManager.DateTimeToStringForDB(threshold) + "' and ActionCode in (" + DatabaseManager.BuildStringListForDb(codesAsStrings) +
                         ");";

            _databaseManager.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Deletes CustomEvent actions whose Data equals the XML serialization of name. That is
        /// exactly what SaveAction stores, so only the exact event name matches.
        /// </summary>
        public void CleanCustomEventActionsWithName(string name)
        {
            var eventString = SerializerHelper.SerializeToXml(name);

            // Status is ignored: pending and consumed rows with this event are all deleted.
            _databaseManager.ExecuteNonQuery("delete from ActionTracking where ActionCode = '" + ActionCode.CustomEvent + "'" +
                                             " and Data='" + DatabaseManager.EscapeStringForDb(eventString) + "';");
        }

        /// <summary>
        /// Returns the newest CustomEvent action for this event in any status, or null when none is
        /// stored.
        /// </summary>
        public ActionCustomEvent GetLastCustomEventActionWithName(CustomEvent customEvent)
        {
            LogWriter.Debug("Loading latest CustomEventAction with Name[" + customEvent + "]");

            // The event's name is serialized the same way SaveAction serializes a CustomEvent's
            // string, so the equality test on Data can match.
            var eventString = SerializerHelper.SerializeToXml(customEvent.ToString());

            string sql = "select * from ActionTracking where ActionCode = '" + ActionCode.CustomEvent + "' and " +
                         "Data = '" + eventString + "' order by ActionDate desc limit 1";

            LogWriter.Debug("Loading actions using SQL[" + sql + "]..");
            DataTable actionsTable = _databaseManager.GetDataTable(sql);
            LogWriter.Debug("Rows to load [" + actionsTable.Rows.Count + "]");

            // The query has LIMIT 1, so the first row is returned at once.
            foreach (DataRow actionRow in actionsTable.Rows)
            {
                Int64 eventActionId = Convert.ToInt64(actionRow["ID"]);
                DateTime actionDate = (DateTime)actionRow["ActionDate"];
                ActionStatus actionStatus = (ActionStatus)Enum.Parse(typeof(ActionStatus), DatabaseManager.SafeCastToString(actionRow["Status"]));
                string eventString2 = SerializerHelper.DeserializeFromXml<string>(DatabaseManager.SafeCastToString(actionRow["Data"]));
                var eventActionCustomEvent = (CustomEvent)Enum.Parse(typeof(CustomEvent), DatabaseManager.SafeCastToString(eventString2));

                var eventAction = new ActionCustomEvent(eventActionId, actionDate, actionStatus, eventActionCustomEvent);

                LogWriter.Debug("Loaded action [" + eventAction.ID + "][" + eventAction.Code + "]");

                return eventAction;
            }

            // Reached only when no matching row exists.
            return null;
        }

        /// <summary>
        /// A null state is ignored and nothing is written.
        /// </summary>
        public void SaveFacebookState(FacebookState fbState)
        {
            if (fbState == null) return;

            LogWriter.Debug("Saving FacebookState");

            string fbStateString = SerializerHelper.SerializeToXml(fbState);
            if (!string.IsNullOrEmpty(fbStateString))
            {
                LogWriter.Debug("Storing FacebookState in data store");
                // Same delete-then-insert transaction as the other settings groups, using a fixed
                // group name.
                _databaseManager.StartTransaction();
                _databaseManager.ExecuteNonQuery("delete from ApplicationSettings where SettingsGroupName = 'FacebookState';");
                _databaseManager.PrepareStatement("InsertFacebookState", "insert into ApplicationSettings (SettingsGroupName, SettingsForGroup) values ('FacebookState', @SETTINGSVALUE);");
                // setup statement data
                var data = new Dictionary<string, object>
                                  {
                                   {"SETTINGSVALUE", fbStateString}
                               };
                _databaseManager.ExecutePreparedNonQuery("InsertFacebookState", data);
                _databaseManager.CommitTransaction();
                _databaseManager.ClearPreparedStatements(new[] { "InsertFacebookState" });
            }
            else
            {
                LogWriter.Error("Failed serializing FacebookState object, cannot save to data store");
            }
        }

        /// <summary>
        /// Never returns null: a missing row yields a new default object.
        /// </summary>
        public FacebookState LoadFacebookState()
        {
            LogWriter.Debug("Loading FacebookState");

            string databaseFbStateString = _databaseManager.ExecuteScalar("select SettingsForGroup from ApplicationSettings where SettingsGroupName = 'FacebookState';");
            if (!string.IsNullOrEmpty(databaseFbStateString))
            {
                LogWriter.Debug("FacebookState is present in data store");
                // No try here: malformed stored XML throws to the caller instead of falling back
                // to the default.
                return SerializerHelper.DeserializeFromXml<FacebookState>(databaseFbStateString);
            }
            else
            {
                LogWriter.Debug("No FacebookState present in data store, returning a default FacebookState object");
                return new FacebookState();
            }
        }

        /// <summary>
        /// Counts TrackHistory rows through their non-null Title. Any failure returns 0, so 0 can
        /// mean an empty table or an error.
        /// </summary>
        public int GetTrackHistoryCount()
        {
            try
            {
                return Int32.Parse(_databaseManager.ExecuteScalar("select COUNT(Title) from TrackHistory;"), CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex));
                // The error is only logged. Callers get 0 either way.
                return 0;
            }
        }

        /// <summary>
        /// True when some history row has the same title, ignoring case, and shares at least one
        /// artist with the track. Title and artists are first converted to history format. Any
        /// exception gives false.
        /// </summary>
        public bool TrackInHistory(DLL_Track trackToFind)
        {
            try
            {
                // The converted item supplies the title and artist list in the form the insert
                // methods store.
                var trackHistoryItem = TrackComparisonManager.CreateTrackHistoryItem(trackToFind);

                // For a converted item with title T and artists [X, Y], the query counts joined
                // rows where lower(Title) = lower(T) and the row's artist is x or y. One matching
                // artist is enough.
                string sql = "select COUNT(Title) from TrackHistory, TrackHistoryArtists where lower(Title) = lower('" + DatabaseManager.EscapeStringForDb(trackHistoryItem.Title) + "') and lower(TrackHistoryArtists.Artist) " +
                             "in (" + DatabaseManager.BuildStringListForDb(trackHistoryItem.Artists.ToArray()).ToLower() + ") and TrackHistory.ID = TrackHistoryArtists.ID;";

                LogWriter.Debug("Checking history with query[" + sql + "]");

                // Joined rows are counted, so one history item with two matching artists counts
                // twice. Any count above 0 is a hit.
                return Int32.Parse(_databaseManager.ExecuteScalar(sql), CultureInfo.InvariantCulture) > 0;
            }
            catch (Exception ex)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex));
                return false;
            }
        }

        /// <summary>
        /// Searches the TrackHistory table for a track
        /// </summary>
        /// <param name="trackToFind"></param>
        /// <returns></returns>
        public int GetTrackHistoryId(DLL_Track trackToFind)
        {
            try
            {
                // The same title and artist conversions AddTracksToHistory uses, so a track added
                // through it can be found again.
                string title =
                    TrackComparisonManager.TransformStandardTitleToHistoryFormat(
                        trackToFind.Title);
                string[] artists =
                    TrackComparisonManager.TransformStandardArtistToHistoryFormat(
                        trackToFind.Artist);

                string sql = "select TrackHistory.ID from TrackHistory, TrackHistoryArtists where lower(Title) = lower('" + DatabaseManager.EscapeStringForDb(title) + "') and lower(TrackHistoryArtists.Artist) " +
                             "in (" + DatabaseManager.BuildStringListForDb(artists).ToLower() + ") and TrackHistory.ID = TrackHistoryArtists.ID;";

                // With no match the scalar is empty, Int32.Parse throws, and the catch returns -1.
                return Int32.Parse(_databaseManager.ExecuteScalar(sql), CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex));
                // -1 is the not-found value. RemoveTrackFromHistory relies on it deleting nothing.
                return -1;
            }
        }

        /// <summary>
        /// The handler is called only when one is attached.
        /// </summary>
        internal void RaiseShowMessageEvent(string title, string message, MessageType messageType,
                                            MessageButtons messageButtons)
        {
            if (ShowMessageEvent != null)
            {
                ShowMessageEvent(title, message, messageType, messageButtons);
            }
        }

        /// <summary>
        /// Same guard as above.
        /// </summary>
        internal void RaiseBulkOperationProgressEvent(int progress, string message)
        {
            if (BulkOperationProgressEvent != null)
            {
                BulkOperationProgressEvent(progress, message);
            }
        }

        /// <summary>
        /// Adds every track in one transaction. A track that fails is logged and skipped, the
        /// others still commit, and the result is false if any track failed.
        /// </summary>
        public bool AddTracksToHistory(List<DLL_Track> tracksToAdd)
        {
            // One transaction around all inserts, so a large list is written with a single commit.
            _databaseManager.StartTransaction();
            _databaseManager.PrepareStatement("InsertTracksToHistory",
                                              "insert into TrackHistory (Artist, Title, DateAdded) values (@Artist, @Title, @DateAdded);");
            _databaseManager.PrepareStatement("InsertTracksArtistsToHistory",
                                              "insert into TrackHistoryArtists (ID, Artist) values (@ID, @Artist);");

            bool allTracksInsertedSuccessfully = true;

            foreach (DLL_Track track in tracksToAdd)
            {
                bool trackInsertedSuccessfully;
                //Convert track to a standard format
                //Transform a message title if possible into something
                //more palatable for display
                try
                {
                    // DateAdded is the current time, not the time the track was heard.
                    TrackHistoryItem trackHistoryItem = new TrackHistoryItem
                    {
                        Title =
                            TrackComparisonManager.TransformStandardTitleToHistoryFormat(
                                track.Title),
                        DateAdded = DateTime.Now
                    };

                    // The artist text is split into separate names, and each name becomes its own
                    // TrackHistoryArtists row below.
                    trackHistoryItem.Artists.AddRange(
                        TrackComparisonManager.TransformStandardArtistToHistoryFormat(
                            track.Artist));

                    // TrackHistory keeps the item's combined Artist value as well as the
                    // per-artist rows.
                    var data = new Dictionary<string, object>
                                   {
                                    {"Artist", trackHistoryItem.Artist},
                                    {"Title", trackHistoryItem.Title},
                                    {"DateAdded", DatabaseManager.DateTimeToStringForDB(trackHistoryItem.DateAdded)}
                                };

                    LogWriter.Debug("Adding track history with prepared query data Artist[" + data["Artist"] + "] Title[" +
                                          data["Title"] + "]");

                    // An insert that affects no rows, or throws, for example on the (Artist,
                    // Title) UNIQUE constraint, makes this track count as failed.
                    if (_databaseManager.ExecutePreparedNonQuery("InsertTracksToHistory", data) > 0)
                    {
                        // last_insert_rowid returns the rowid of the insert just made on this
                        // connection. Because ID is the INTEGER PRIMARY KEY, that rowid is the new
                        // item's ID.
                        int trackHistoryId =
                            Int32.Parse(_databaseManager.ExecuteScalar("select last_insert_rowid()"), CultureInfo.InvariantCulture);

                        // Unlike AddTrackToHistory, blank artist names are not filtered out here.
                        foreach (string artist in trackHistoryItem.Artists)
                        {
                            data = new Dictionary<string, object>
                                       {
                                        {"ID", trackHistoryId},
                                        {"Artist", artist}
                                    };

                            _databaseManager.ExecutePreparedNonQuery("InsertTracksArtistsToHistory", data);
                        }

                        trackInsertedSuccessfully = true;
                    }
                    else
                    {
                        trackInsertedSuccessfully = false;
                    }
                }
                catch (Exception ex)
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex));
                    trackInsertedSuccessfully = false;
                }

                // One failure is enough to turn the overall result false.
                if (!trackInsertedSuccessfully)
                {
                    allTracksInsertedSuccessfully = false;
                }

                // Raised for every track, failed or not, so a listener can count progress through
                // the list.
                RaiseBulkOperationProgressEvent(1, "");
            }

            // The statements are cleared after the commit, and only if no exception escaped the
            // loop.
            _databaseManager.CommitTransaction();
            _databaseManager.ClearPreparedStatements(new[] { "InsertTracksToHistory", "InsertTracksArtistsToHistory" });

            return allTracksInsertedSuccessfully;
        }

        /// <summary>
        /// Adds one track without opening a transaction. Its statement names differ from those of
        /// AddTracksToHistory.
        /// </summary>
        public bool AddTrackToHistory(DLL_Track trackToAdd, DateTime timeListened)
        {
            LogWriter.Info("Adding track history Artist[" + trackToAdd.Artist + "] Title[" + trackToAdd.Title + "]");

            // Prepared again on every call and cleared in the finally block.
            _databaseManager.PrepareStatement("InsertTrackToHistory",
                                              "insert into TrackHistory (Artist, Title, DateAdded) values (@Artist, @Title, @DateAdded);");
            _databaseManager.PrepareStatement("InsertTrackArtistsToHistory",
                                              "insert into TrackHistoryArtists (ID, Artist) values (@ID, @Artist);");

            bool trackAddedSuccessfully;

            try
            {
                // timeListened is passed to CreateTrackHistoryItem, which supplies the DateAdded
                // value that gets stored.
                TrackHistoryItem trackHistoryItem = TrackComparisonManager.CreateTrackHistoryItem(trackToAdd,
                                                                                                  timeListened);

                var data = new Dictionary<string, object>
                               {
                                    {"Artist", trackHistoryItem.Artist},
                                    {"Title", trackHistoryItem.Title},
                                    {"DateAdded", DatabaseManager.DateTimeToStringForDB(trackHistoryItem.DateAdded)}
                               };

                LogWriter.Debug("Adding track history with prepared query data Artist[" + data["Artist"] + "] Title[" +
                                      data["Title"] + "]");

                if (_databaseManager.ExecutePreparedNonQuery("InsertTrackToHistory", data) > 0)
                {
                    int trackHistoryId =
                        Int32.Parse(_databaseManager.ExecuteScalar("select last_insert_rowid()"), CultureInfo.InvariantCulture);

                    foreach (string artist in trackHistoryItem.Artists)
                    {
                        // Names that are empty or only whitespace get no artist row.
                        if (!String.IsNullOrEmpty(artist.Trim()))
                        {
                            data = new Dictionary<string, object>
                                   {
                                        {"ID", trackHistoryId},
                                        {"Artist", artist}
                                    };

                            _databaseManager.ExecutePreparedNonQuery("InsertTrackArtistsToHistory", data);
                        }
                    }

                    trackAddedSuccessfully = true;
                }
                else
                {
                    trackAddedSuccessfully = false;
                }
            }
            catch (Exception ex)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex));
                trackAddedSuccessfully = false;
            }
            finally
            {
                // Runs on success and on failure, so the statement names are always free for the
                // next call.
                _databaseManager.ClearPreparedStatements(new[] { "InsertTrackToHistory", "InsertTrackArtistsToHistory" });
            }

            LogWriter.Info(string.Format("Finished adding track history Artist[{0}] Title[{1}] result[{2}]", trackToAdd.Artist, trackToAdd.Title, trackAddedSuccessfully));
            return trackAddedSuccessfully;
        }

        /// <summary>
        /// Unlike AddTracksToHistory, each item keeps its own ID, so IDs from another store are
        /// kept. An ID already in the table breaks the primary key and that item counts as failed.
        /// </summary>
        public bool AddHistoryItemsToHistory(List<TrackHistoryItem> historyItemsToAdd)
        {
            _databaseManager.StartTransaction();
            // ID is inserted explicitly, so last_insert_rowid is not needed here.
            _databaseManager.PrepareStatement("InsertHistoryItemsToHistory",
                                              "insert into TrackHistory (ID, Artist, Title, DateAdded) values (@ID, @Artist, @Title, @DateAdded);");
            _databaseManager.PrepareStatement("InsertTracksArtistsToHistory",
                                              "insert into TrackHistoryArtists (ID, Artist) values (@ID, @Artist);");

            bool allItemsInsertedSuccessfully = true;

            foreach (TrackHistoryItem historyItem in historyItemsToAdd)
            {
                bool historyItemInsertedSuccessfully;

                try
                {
                    // Artists come from parsing the item's combined Artist string, not from its
                    // Artists list.
                    var artists = TrackComparisonManager.GetListOfArtistsFromString(historyItem.Artist);

                    var data = new Dictionary<string, object>
                                   {
                                    {"ID", historyItem.Id},
                                    {"Artist", historyItem.Artist},
                                    {"Title", historyItem.Title},
                                    {"DateAdded", DatabaseManager.DateTimeToStringForDB(historyItem.DateAdded)}
                                };

                    // Artist rows reuse historyItem.Id, the ID just inserted above.
                    if (_databaseManager.ExecutePreparedNonQuery("InsertHistoryItemsToHistory", data) > 0)
                    {
                        foreach (string artist in artists)
                        {
                            data = new Dictionary<string, object>
                                       {
                                        {"ID", historyItem.Id},
                                        {"Artist", artist}
                                    };

                            _databaseManager.ExecutePreparedNonQuery("InsertTracksArtistsToHistory", data);
                        }

                        historyItemInsertedSuccessfully = true;
                    }
                    else
                    {
                        historyItemInsertedSuccessfully = false;
                    }
                }
                catch (Exception ex)
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex));
                    historyItemInsertedSuccessfully = false;
                }

                if (!historyItemInsertedSuccessfully)
                {
                    allItemsInsertedSuccessfully = false;
                }

                // One progress step per item, as in AddTracksToHistory.
                RaiseBulkOperationProgressEvent(1, "");
            }

            _databaseManager.CommitTransaction();
            _databaseManager.ClearPreparedStatements(new[] { "InsertHistoryItemsToHistory", "InsertTracksArtistsToHistory" });

            return allItemsInsertedSuccessfully;
        }

        /// <summary>
        /// Both the work and the returned count come from DatabaseManager.BulkInsert.
        /// </summary>
        public Int64 AddTracksToHistory(List<TrackHistoryItem> tracksToAdd)
        {
            return _databaseManager.BulkInsert(tracksToAdd);
        }

        public bool RemoveTrackFromHistory(DLL_Track trackToRemove)
        {
            _databaseManager.PrepareStatement("RemoveTrackFromHistory", "delete from TrackHistory where ID = @ID");
            _databaseManager.PrepareStatement("RemoveTrackArtistsFromHistory", "delete from TrackHistoryArtists where ID = @ID");

            try
            {
                // The row is found by title and artist, in history format. If more than one row
                // matches, a single ID is taken. No match gives -1, which deletes nothing, so the
                // method returns false.
                var trackHistoryId = GetTrackHistoryId(trackToRemove);
                var data = new Dictionary<string, object>
                               {
                                    {"ID", trackHistoryId}
                               };

                // Artist rows are deleted only when the TrackHistory delete matched a row, so the
                // -1 lookup result deletes neither table.
                if (_databaseManager.ExecutePreparedNonQuery("RemoveTrackFromHistory", data) > 0)
                {
                    var artistData = new Dictionary<string, object>
                               {
                                    {"ID", trackHistoryId}
                               };
                    // The artist rows' delete count is not checked. Removing the main row is what
                    // decides the true result.
                    _databaseManager.ExecutePreparedNonQuery("RemoveTrackArtistsFromHistory", artistData);
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex));
                return false;
            }
            finally
            {
                _databaseManager.ClearPreparedStatements(new[] { "RemoveTrackFromHistory", "RemoveTrackArtistsFromHistory" });
            }
        }

        /// <summary>
        /// Deletes by ID directly. It returns true even when no row had that ID, and false only
        /// when an exception occurs.
        /// </summary>
        public bool RemoveTrackFromHistoryById(int trackHistoryId)
        {
            _databaseManager.PrepareStatement("RemoveTrackFromHistory", "delete from TrackHistory where ID = @ID");
            _databaseManager.PrepareStatement("RemoveTrackArtistsFromHistory", "delete from TrackHistoryArtists where ID = @ID");

            try
            {
                var data = new Dictionary<string, object>
                {
                    {"ID", trackHistoryId}
                };
                // The main row is deleted first, then the artist rows, with no transaction around
                // the pair.
                _databaseManager.ExecutePreparedNonQuery("RemoveTrackFromHistory", data);

                var artistData = new Dictionary<string, object>
                {
                    {"ID", trackHistoryId}
                };
                _databaseManager.ExecutePreparedNonQuery("RemoveTrackArtistsFromHistory", artistData);
                // Reaching this line only means both statements ran without throwing.
                return true;
            }
            catch (Exception ex)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex));
                return false;
            }
            finally
            {
                _databaseManager.ClearPreparedStatements(new[] { "RemoveTrackFromHistory", "RemoveTrackArtistsFromHistory" });
            }
        }

        /// <summary>
        /// Deletes history items older than beforeDate together with their artist rows. Both
        /// deletes must report success for the result to be true.
        /// </summary>
        public bool CleanUpTrackHistory(DateTime beforeDate)
        {
            // The subquery finds the old TrackHistory IDs. It must run before TrackHistory is
            // pruned, or it would find nothing and leave those artist rows behind.
            string deleteWhereClause = "ID in (select ID from TrackHistory where DateTime(DateAdded) < DateTime('" +
                                       DatabaseManager.DateTimeToStringForDB(beforeDate) +
                                       "'))";

            // && stops after a failed artist delete, so TrackHistory is then left as it was. If
            // SQLite's DateTime() cannot read a stored DateAdded, it returns NULL, the comparison
            // is false and the row is kept.
            return (_databaseManager.Delete("TrackHistoryArtists", deleteWhereClause) && _databaseManager.Delete("TrackHistory",
                                                                                "DateTime(DateAdded) < DateTime('" +
                                                                                DatabaseManager.DateTimeToStringForDB(beforeDate) + "')"));
        }

        /// <summary>
        /// Same order as CleanUpTrackHistory: artist rows first, then the main table. The second
        /// clear runs only if the first succeeds.
        /// </summary>
        public bool ClearTrackHistory()
        {
            return (_databaseManager.ClearTable("TrackHistoryArtists") && _databaseManager.ClearTable("TrackHistory"));
        }

        /// <summary>
        /// Adds a new Track to the stipulated list in the
        /// data store
        /// </summary>
        /// <param name="trackToAdd"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool AddTrackToList(DLL_Track trackToAdd, TrackListType list)
        {
            // Wraps the track in a one-item list so there is only one save path.
            return AddTracksToList(new List<DLL_Track> { trackToAdd }, list);
        }

        /// <summary>
        /// Detects whether the list table has a DateTimeAdded column: selecting a missing column
        /// raises an error, and the catch turns that into false. The enum name is used as the table
        /// name.
        /// </summary>
        public bool DateTimeAddedGetsRecorded(TrackListType listType)
        {
            try
            {
                // An empty scalar result is also treated as no column.
                return !_databaseManager.ExecuteScalar("select count(DateTimeAdded) from " + listType + ";").Equals("");
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same column probe as DateTimeAddedGetsRecorded, applied to BPM.
        /// </summary>
        public bool BpmGetsRecorded(TrackListType listType)
        {
            try
            {
                return !_databaseManager.ExecuteScalar("select count(BPM) from " + listType + ";").Equals("");
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks for the Filters table that InitialiseDataStore creates.
        /// </summary>
        public bool FilterTableExists()
        {
            return TableExists("Filters");
        }

        /// <summary>
        /// Detects whether TrackHistory has its own Artist column, the column all the history
        /// insert statements write.
        /// </summary>
        public bool TrackHistoryArtistGetsRecordedOnTopLevel()
        {
            try
            {
                return !_databaseManager.ExecuteScalar("select count(Artist) from TrackHistory;").Equals("");
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true for an empty list, and otherwise when DatabaseManager.SaveTracks reports
        /// more than zero saved rows.
        /// </summary>
        public bool AddTracksToList(List<DLL_Track> tracksToAdd, TrackListType list)
        {
            LogWriter.Debug("Adding [" + tracksToAdd.Count + "] tracks to list [" + list + "]");
            // An empty list skips the database and counts as success.
            if (tracksToAdd.Count <= 0) return true;

            int saveResult = _databaseManager.SaveTracks(tracksToAdd, list);

            return saveResult > 0;
        }

        /// <summary>
        /// Updates an existing track in the list passed.
        /// </summary>
        /// <param name="trackToUpdate"></param>
        /// <param name="list"></param>
        /// <param name="callingKey"> </param>
        public int UpdateTrackInList(DLL_Track trackToUpdate, TrackListType list, string callingKey)
        {
            // Finds the row by title and artist, ignoring case, then overwrites every other
            // column. Title and Artist themselves never change. Returns the rows updated, 0 when
            // no row matches.
            LogWriter.Debug("Updating track [" + trackToUpdate.Title + "] in list [" + list + "]");

            //Find the Database ID of the track in the list with the same title and artist
            string getIdKey = string.Format("GetUpdateTrackID_{0}{1}", callingKey, list.ToString());
            // callingKey keeps statement names apart for different callers. For callingKey "Sync"
            // and list Playlist the names are "GetUpdateTrackID_SyncPlaylist" and
            // "UpdateTrack_SyncPlaylist".
            string updateKey = string.Format("UpdateTrack_{0}{1}", callingKey, list.ToString());
            int rowsAffected = 0;
            // -1 means no row was found, and the update is skipped.
            int trackId = -1;

            // The match ignores case, while the table's UNIQUE (Title, Artist) constraint uses
            // SQLite's default case-sensitive comparison. More than one row can therefore match,
            // and the scalar supplies one of them.
            _databaseManager.PrepareStatement(getIdKey, "select ID from " + list + " where lower(Title) = lower(@Title) and lower(Artist) = lower(@Artist)");

            var dataForTitle = new Dictionary<string, object>
            {
                {"Title", trackToUpdate.Title},
                {"Artist", trackToUpdate.Artist}
            };
            try
            {
                string queryResult = _databaseManager.ExecutePreparedScalar(getIdKey, dataForTitle);

                // An empty result leaves trackId at -1.
                if (!String.IsNullOrEmpty(queryResult))
                {
                    trackId = Int32.Parse(queryResult, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex,
                                                                   "Failed performing [" + getIdKey + "] Title[" +
                                                                   trackToUpdate.Title + "] NormalisedTitle[" + trackToUpdate.Title + "]" +
                                                                   " Artist[" + trackToUpdate.Artist + "]"));
            }

            // The update statement is prepared only when a row was found. Clearing both names
            // afterwards also covers the case where it never was.
            if (trackId > -1)
            {
                LogWriter.Debug("Updating track ID[" + trackId + "]");
                // Only the ID is used to locate the row, so the update touches exactly the row
                // found above.
                _databaseManager.PrepareStatement(updateKey,
                                                  "update " + list +
                                                  " set Remixer = @Remixer, PublishingLabel = @PublishingLabel, Genres = @Genres, ReleaseDate = @ReleaseDate," +
                                                  " PreviewURL = @PreviewURL, PreloadedPreviewURL = @PreloadedPreviewURL, CoverURL = @CoverURL, Listened = @Listened," +
                                                  " Prices = @Prices, Sources = @Sources, BPM = @BPM where ID = @ID");

                // Genres, Prices and Sources are flattened into text with CommonHelper.
                // LoadTrackList reverses this with the matching StringToList helpers.
                var data = new Dictionary<string, object>
                               {
                                            {"ID", trackId},
                                   {"Remixer", trackToUpdate.Remixer},
                                   {"PublishingLabel", trackToUpdate.PublishingLabel},
                                   {"Genres", CommonHelper.GenresListToString(trackToUpdate.Genres)},
                                   {
                                       "ReleaseDate",
                                       DatabaseManager.DateTimeToStringForDB(trackToUpdate.ReleaseDate)
                                   },
                                   {"PreviewURL", trackToUpdate.PreviewURL},
                                   {"PreloadedPreviewURL", trackToUpdate.PreloadedPreviewURL},
                                   {"CoverURL", trackToUpdate.CoverURL},
                                   {"Listened", trackToUpdate.Listened},
                                   {"Prices", CommonHelper.PricesListToString(trackToUpdate.Prices)},
                                   {"Sources", CommonHelper.SourcesListToString(trackToUpdate.Sources)},
                                   {"BPM", trackToUpdate.Bpm}
                               };

                try
                {
                    rowsAffected = _databaseManager.ExecutePreparedNonQuery(updateKey, data);
                }
                catch (Exception ex)
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex,
                                                                       "Failed performing [" + updateKey + "] TrackID[" + trackId + "]" +
                                                                       " Title[" + trackToUpdate.Title + "]Normalised[" + trackToUpdate.Title + "]" +
                                                                       " Artist[" + trackToUpdate.Artist + "]"));
                }
            }

            // Both names are cleared whether or not the update ran or succeeded.
            _databaseManager.ClearPreparedStatements(new[] { getIdKey, updateKey });

            return rowsAffected;
        }

        /// <summary>
        /// Updates a number of existing tracks in the list passed
        /// </summary>
        /// <param name="tracksToUpdate"></param>
        /// <param name="list"></param>
        public int UpdateTracksInList(List<DLL_Track> tracksToUpdate, TrackListType list)
        {
            // Total rows updated across all tracks. Tracks with no matching row add nothing.
            int rowsAffected = 0;

            // All lookups and updates run in one transaction, committed once after the loop.
            _databaseManager.StartTransaction();

            // Unlike UpdateTrackInList, the names carry no calling key, only the list name.
            string getIdKey = string.Format("GetUpdateTracksID{0}", list.ToString());
            string updateKey = string.Format("UpdateTracks{0}", list.ToString());
            _databaseManager.PrepareStatement(getIdKey, "select ID from " + list + " where lower(Title) = lower(@Title) and lower(Artist) = lower(@Artist)");
            _databaseManager.PrepareStatement(updateKey,
                                              "update " + list +
                                              " set Remixer = @Remixer, PublishingLabel = @PublishingLabel, Genres = @Genres, ReleaseDate = @ReleaseDate," +
                                              " PreviewURL = @PreviewURL, PreloadedPreviewURL = @PreloadedPreviewURL, CoverURL = @CoverURL, Listened = @Listened," +
                                              " Prices = @Prices, Sources = @Sources, BPM = @BPM where ID = @ID");

            foreach (DLL_Track trackToUpdate in tracksToUpdate)
            {
                var dataForTitle = new Dictionary<string, object>
                {
                    {"Title", trackToUpdate.Title},
                    {"Artist", trackToUpdate.Artist}
                };

                string queryResult = null;
                try
                {
                    queryResult = _databaseManager.ExecutePreparedScalar(getIdKey, dataForTitle);
                }
                catch (Exception ex)
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex,
                                                                       "Failed performing GetUpdateTracksID prepared statement, " +
                                                                       "Title[" + trackToUpdate.Title + "] NormalisedTitle[" + trackToUpdate.Title + "]" +
                                                                       " Artist[" + trackToUpdate.Artist + "]"));
                }

                // Tracks not found, or whose lookup threw, are skipped without an update.
                if (!String.IsNullOrEmpty(queryResult))
                {
                    int trackId;

                    try
                    {
                        trackId = Int32.Parse(queryResult, CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex)
                    {
                        LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex, "Failed extracting number from String[" + queryResult + "] during UpdateTracksInList()"));
                        // An ID that cannot be parsed skips only this track. The loop and the
                        // transaction continue.
                        continue;
                    }

                    var data = new Dictionary<string, object>
                                   {
                                     {"ID", trackId},
                                        {"Remixer", trackToUpdate.Remixer},
                                        {"PublishingLabel", trackToUpdate.PublishingLabel},
                                        {"Genres", CommonHelper.GenresListToString(trackToUpdate.Genres)},
                                        {
                                            "ReleaseDate",
                                            DatabaseManager.DateTimeToStringForDB(trackToUpdate.ReleaseDate)
                                        },
                                        {"PreviewURL", trackToUpdate.PreviewURL},
                                        {"PreloadedPreviewURL", trackToUpdate.PreloadedPreviewURL},
                                        {"CoverURL", trackToUpdate.CoverURL},
                                        {"Listened", trackToUpdate.Listened},
                                        {"Prices", CommonHelper.PricesListToString(trackToUpdate.Prices)},
                                        {"Sources", CommonHelper.SourcesListToString(trackToUpdate.Sources)},
                                        {"BPM", trackToUpdate.Bpm}
                                    };

                    try
                    {
                        // A failed update is logged and the rest still run. rowsAffected counts
                        // only the updates that succeeded.
                        rowsAffected += _databaseManager.ExecutePreparedNonQuery(updateKey, data);
                    }
                    catch (Exception ex)
                    {
                        LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex,
                                                                           "Failed performing UpdateTracks prepared statement ID[" +
                                                                           queryResult + "] Title[" + trackToUpdate.Title + "] Artist[" + trackToUpdate.Artist + "]"));
                    }
                }
            }

            _databaseManager.CommitTransaction();
            _databaseManager.ClearPreparedStatements(new[] { getIdKey, updateKey });

            return rowsAffected;
        }

        /// <summary>
        /// Removes an existing track from the specified database table
        /// </summary>
        /// <param name="trackToRemove"></param>
        /// <param name="list"></param>
        public bool RemoveTrackFromList(DLL_Track trackToRemove, TrackListType list)
        {
            //First find the Database ID of the track in the list with the same title
            string queryResult = _databaseManager.ExecuteScalar("select ID from " + list +
                                                                    " where lower(Title) = lower('" + DatabaseManager.EscapeStringForDb(trackToRemove.Title) + "') and lower(Artist) = lower('" +
                                                                    DatabaseManager.EscapeStringForDb(trackToRemove.Artist) + "');");

            // The returned ID goes into the delete condition as "ID = <value>". If the match is
            // not unique, only the row returned by the scalar is deleted.
            if (!String.IsNullOrEmpty(queryResult))
            {
                // The result is whatever DatabaseManager.Delete reports.
                return _databaseManager.Delete(list.ToString(), "ID = " + queryResult);
            }
            
            // Not found is logged as an error and returns false.
            LogWriter.Error("Track [" + trackToRemove.Title + "] not found in [" + list + "] track list");
            return false;
        }

        /// <summary>
        /// Removes all Tracks from the specified database table
        /// </summary>
        /// <param name="list"></param>
        public bool ClearTrackList(TrackListType list)
        {
            // The result of the delete is not checked, so this method returns true whenever the
            // statement does not throw.
            _databaseManager.ExecuteNonQuery("delete from " + list);

            return true;
        }

        /// <summary>
        /// Returns a count of tracks in the database
        /// </summary>
        public int GetTrackListCount(string listName)
        {
            // listName goes into the SQL as given and must be a table name. Any failure, such as a
            // missing table, returns 0.
            string sqlQuery = "select COUNT(Title) from " + listName + ";";

            try
            {
                return Int32.Parse(_databaseManager.ExecuteScalar(sqlQuery), CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex, "From query[" + sqlQuery + "]"));
                // 0 here cannot be told apart from an empty list.
                return 0;
            }
        }

        /// <summary>
        /// Does nothing when no handler is attached. The chunks are then lost, because
        /// LoadTrackList does not return the tracks.
        /// </summary>
        internal void RaiseTracksLoadedToTracklistEvent(List<DLL_Track> tracks, TrackListType tracklistType)
        {
            if (TracksLoadedToTracklistEvent != null)
            {
                // Handlers get the caller's chunk list, which LoadTrackList clears right
                // afterwards.
                TracksLoadedToTracklistEvent(tracks, tracklistType);
            }
        }

        /// <summary>
        /// Sends every valid row of the list table to TracksLoadedToTracklistEvent in chunks and
        /// returns true. Any exception, a cancelled sync included, is logged and returns false, and
        /// chunks already sent stay delivered.
        /// </summary>
        public bool LoadTrackList(TrackListType list, string sortKey, string sortOrder)
        {
            try
            {
                var tracksInChunk = new List<DLL_Track>();

                // The enum name is the table name: Playlist or Shortlist.
                string sql = "select * from " + list;

                // sortKey and sortOrder are appended as given. For sortKey "Artist" with no
                // sortOrder the SQL becomes "select * from Playlist order by Artist asc".
                if (!String.IsNullOrEmpty(sortKey))
                {
                    sql += " order by " + sortKey;
                    if (!String.IsNullOrEmpty(sortOrder))
                    {
                        sql += " " + sortOrder;
                    }
                    else
                    {
                        sql += " asc";
                    }
                }

                LogWriter.Debug("Loading tracks from [" + list + "] using SQL[" + sql + "]..");
                DataTable rows = _databaseManager.GetDataTable(sql);
                LogWriter.Debug("Rows to load [" + rows.Rows.Count + "]");

                int tracksLoadedSuccessfully = 0;

                //Opena  DB connection, get a result set, then traverse it and
                //add the tracks to the track list.
                foreach (DataRow row in rows.Rows)
                {
                    var track = new DLL_Track();
                    // If reading a column throws, track is still the empty DLL_Track created
                    // above, and the check below decides what happens to it.
                    try
                    {
                        var genres = CommonHelper.GenresStringToList(DatabaseManager.SafeCastToString(row["Genres"]));
                        var prices = CommonHelper.PricesStringToList(DatabaseManager.SafeCastToString(row["Prices"]));
                        var sources = CommonHelper.SourcesStringToList(DatabaseManager.SafeCastToString(row["Sources"]));

                        track = new DLL_Track(DatabaseManager.SafeCastToString(row["Title"]), 
                                              DatabaseManager.SafeCastToString(row["Artist"]), 
                                              DatabaseManager.SafeCastToString(row["Remixer"]), 
                                              DatabaseManager.SafeCastToString(row["PublishingLabel"]), 
                                              genres, 
                                              DatabaseManager.SafeCastToDateTime(row["ReleaseDate"]), 
                                              DatabaseManager.SafeCastToString(row["PreviewURL"]), 
                                              DatabaseManager.SafeCastToString(row["PreloadedPreviewURL"]), 
                                              prices, 
                                              DatabaseManager.SafeCastToString(row["CoverURL"]), 
                                              DatabaseManager.SafeCastToBoolean(row["Listened"]),
                                              sources)
                        {
                            Bpm = DatabaseManager.SafeCastToInt(row["BPM"])
                        };
                    }
                    catch (Exception)
                    {
                        // The exception details are not logged, only the list name.
                        LogWriter.Error(String.Format("Problem loading track data to {0}",list));
                    }

                    // Only valid tracks are sent on. Invalid ones are logged as warnings and
                    // dropped.
                    if (track.IsValid())
                    {
                        LogWriter.Debug("Loading track [" + track.Title + "][" + track.Artist + "]");
                        tracksInChunk.Add(track);
                        tracksLoadedSuccessfully++;
                    }
                    else
                    {
                        LogWriter.Warn("Attempt to load invalid track Title[" + track.Title + "] Artist[" + track.Artist + "]");
                    }

                    // The check follows each add, so chunks hold 51 tracks. 120 valid rows give
                    // events of 51, 51 and then 18 from the flush after the loop.
                    if (tracksInChunk.Count > 50)
                    {
                        RaiseTracksLoadedToTracklistEvent(tracksInChunk, list);
                        tracksInChunk.Clear();
                    }

                    // Cancellation is checked once per row, and only while a sync is running.
                    if (BackgroundJobManager.StopIsPending() && SyncManager.SynchInProgress)
                    {
                        throw new Core.SyncLogic.SyncException("Synch cancelled");
                    }
                }

                // Sends the remaining tracks, fewer than 51, after the last row.
                if (tracksInChunk.Count > 0)
                {
                    RaiseTracksLoadedToTracklistEvent(tracksInChunk, list);
                    tracksInChunk.Clear();
                }

                LogWriter.Debug("Loaded [" + tracksLoadedSuccessfully + "] tracks successfully");
                return true;
            }
            catch (Exception ex)
            {
                // Reached for a failed query and for a cancelled sync alike.
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex, "Failed loading tracklist"));
            }

            return false;
        }

        /// <summary>
        /// Same chunked loading as the other overload, with an optional Prices filter. This
        /// overload has no outer try, so query errors and the sync-cancel SyncException reach the
        /// caller.
        /// </summary>
        public bool LoadTrackList(TrackListType list, string sortKey, string sortOrder, MusicFileTypes typesToLoad)
        {
            var tracksInChunk = new List<DLL_Track>();

            string whereClause = "";

            // The filter text is built before the SQL string it is appended to.
            switch (typesToLoad)
            {
                case MusicFileTypes.Track:
                    // When the type is Track, tracks are limited to those whose Prices mention wav,
                    // mp3 or aif. Stem keeps those mentioning "stem-". Any other value applies no
                    // filter.
                    whereClause = " where Prices like '%wav%' or Prices like '%mp3%' or Prices like '%aif%' COLLATE NOCASE";
                    break;
                case MusicFileTypes.Stem:
                    whereClause = " where Prices like '%stem-%' ";
                    break;
            }

            // The WHERE clause goes after the table name and before any ORDER BY appended below.
            string sql = "select * from " + list + whereClause;

            if (!String.IsNullOrEmpty(sortKey))
            {
                sql += " order by " + sortKey;
                if (!String.IsNullOrEmpty(sortOrder))
                {
                    sql += " " + sortOrder;
                }
                else
                {
                    sql += " asc";
                }
            }

            LogWriter.Debug("Loading tracks from [" + list + "] using SQL[" + sql + "]..");
            DataTable rows = _databaseManager.GetDataTable(sql);
            LogWriter.Debug("Rows to load [" + rows.Rows.Count + "]");

            int tracksLoadedSuccessfully = 0;

            //Opena  DB connection, get a result set, then traverse it and
            //add the tracks to the track list.
            foreach (DataRow row in rows.Rows)
            {
                // This overload uses the same safe casts as the other one, so a NULL Genres,
                // Prices, Sources or ReleaseDate does not throw.
                var genres = CommonHelper.GenresStringToList(DatabaseManager.SafeCastToString(row["Genres"]));
                var prices = CommonHelper.PricesStringToList(DatabaseManager.SafeCastToString(row["Prices"]));
                var sources = CommonHelper.SourcesStringToList(DatabaseManager.SafeCastToString(row["Sources"]));

                // Unlike the other overload, no per-row try surrounds this construction, so a
                // column that cannot be read ends the whole load.
                var track = new DLL_Track(DatabaseManager.SafeCastToString(row["Title"]), DatabaseManager.SafeCastToString(row["Artist"]), DatabaseManager.SafeCastToString(row["Remixer"]),
                               DatabaseManager.SafeCastToString(row["PublishingLabel"]), genres, DatabaseManager.SafeCastToDateTime(row["ReleaseDate"]), DatabaseManager.SafeCastToString(row["PreviewURL"]), DatabaseManager.SafeCastToString(row["PreloadedPreviewURL"]),
                               prices, DatabaseManager.SafeCastToString(row["CoverURL"]), DatabaseManager.SafeCastToBoolean(row["Listened"]), sources)
                {
                    Bpm = DatabaseManager.SafeCastToInt(row["BPM"])
                };

                if (track.IsValid())
                {
                    LogWriter.Debug("Loading track [" + track.Title + "][" + track.Artist + "]");
                    tracksInChunk.Add(track);
                    tracksLoadedSuccessfully++;
                }
                else
                {
                    LogWriter.Warn("Attempt to load invalid track Title[" + track.Title +
                                   "] Artist[" + track.Artist + "]");
                }

                if (tracksInChunk.Count > 50)
                {
                    RaiseTracksLoadedToTracklistEvent(tracksInChunk, list);
                    tracksInChunk.Clear();
                }

                // Thrown from inside the loop. Chunks already sent are not taken back.
                if (BackgroundJobManager.StopIsPending() && SyncManager.SynchInProgress)
                {
                    throw new Core.SyncLogic.SyncException("Synch cancelled");
                }
            }

            // Flushes the last partial chunk, as in the other overload.
            if (tracksInChunk.Count > 0)
            {
                RaiseTracksLoadedToTracklistEvent(tracksInChunk, list);
                tracksInChunk.Clear();
            }

            LogWriter.Debug("Loaded [" + tracksLoadedSuccessfully + "] tracks successfully");
            return true;
        }

        /// <summary>
        /// Sets the flag on every Playlist row at once. Shortlist is not touched.
        /// </summary>
        public void MarkAllPlaylistTracksListened()
        {
            _databaseManager.ExecuteNonQuery("update Playlist set Listened = 1;");
        }

        /// <summary>
        /// Deletes Playlist rows whose Listened value is 1. Rows with NULL in Listened stay.
        /// </summary>
        public void RemoveListenedTracksFromPlaylist()
        {
            _databaseManager.ExecuteNonQuery("delete from Playlist where Listened = 1;");
        }

        #region Application settings methods

        /// <summary>
        /// Returns an empty list when no queue is stored. Malformed XML throws to the caller, since
        /// there is no catch.
        /// </summary>
        internal List<InAppMessage> LoadInAppMessageQueue()
        {
            LogWriter.Debug("Loading InAppMessageQueue");

            string databaseAppQueueString = _databaseManager.ExecuteScalar("select SettingsForGroup from ApplicationSettings where SettingsGroupName = 'InAppMessageQueue';");
            if (!string.IsNullOrEmpty(databaseAppQueueString))
            {
                LogWriter.Debug("InAppMessageQueue are present in data store");
                // The whole queue is stored as one XML list in a single settings row.
                return SerializerHelper.DeserializeFromXml<List<InAppMessage>>(databaseAppQueueString);
            }
            else
            {
                LogWriter.Debug("No InAppMessageQueue present in data store, returning a default settings object");
                // A new empty list, so callers can add to it straight away.
                return new List<InAppMessage>();
            }
        }

        /// <summary>
        /// Replaces the stored queue as a whole. Serialization that gives an empty string writes
        /// nothing and keeps the old queue.
        /// </summary>
        internal void SaveInAppMessageQueue(List<InAppMessage> queueToSave)
        {
            LogWriter.Debug("Saving InAppMessageQueue");

            string appQueueString = SerializerHelper.SerializeToXml(queueToSave);
            // The delete and insert inside run in one transaction, as for the other settings
            // groups.
            if (!string.IsNullOrEmpty(appQueueString))
            {
                LogWriter.Debug("Storing InAppMessageQueue in data store");
                _databaseManager.StartTransaction();
                _databaseManager.ExecuteNonQuery("delete from ApplicationSettings where SettingsGroupName = 'InAppMessageQueue';");
                _databaseManager.PrepareStatement("InsertInAppMessageQueue", "insert into ApplicationSettings (SettingsGroupName, SettingsForGroup) values ('InAppMessageQueue', @SETTINGSVALUE);");
                // setup statement data
                var data = new Dictionary<string, object>
                                       {
                                        {"SETTINGSVALUE", appQueueString}
                                     };
                _databaseManager.ExecutePreparedNonQuery("InsertInAppMessageQueue", data);
                _databaseManager.CommitTransaction();
                _databaseManager.ClearPreparedStatements(new[] { "InsertInAppMessageQueue" });
            }
            else
            {
                LogWriter.Error("Failed serializing InAppMessageQueue object, cannot save them to data store");
            }
        }

        /// <summary>
        /// Never returns null: a missing row and XML that fails to deserialize both return new
        /// default settings.
        /// </summary>
        public DLL_Settings LoadApplicationSettings()
        {
            LogWriter.Debug("Loading ApplicationSettings");

            string databaseAppsString = _databaseManager.ExecuteScalar("select SettingsForGroup from ApplicationSettings where SettingsGroupName = 'MainApplicationSettings';");
            if (!string.IsNullOrEmpty(databaseAppsString))
            {
                LogWriter.Debug("ApplicationSettings are present in data store");
                try
                {
                    // The XML must fit the current DLL_Settings shape. Otherwise the catch falls
                    // through to the default.
                    return SerializerHelper.DeserializeFromXml<DLL_Settings>(databaseAppsString);
                }
                catch (Exception ex)
                {
                    // After the error, control falls through to the default return below, so the
                    // following debug line also appears for present but unreadable data.
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex, "Failed loading application settings"));
                }
            }

            LogWriter.Debug("No ApplicationSettings present in data store, returning a default settings object");
            return new DLL_Settings();
        }

        /// <summary>
        /// Saves the main settings group. A SQLite Corrupt error resets the database and saves
        /// again into the new file.
        /// </summary>
        public void SaveApplicationSettings(DLL_Settings oSettingsToSave)
        {
            LogWriter.Debug("Saving ApplicationSettings");

            string appsString = SerializerHelper.SerializeToXml(oSettingsToSave);
            // Only the database work is inside the try. Serialization errors, and non-SQLite
            // exceptions thrown inside it, reach the caller.
            try
            {
                if (!string.IsNullOrEmpty(appsString))
                {
                    LogWriter.Debug("Storing ApplicationSettings in data store");

                    _databaseManager.StartTransaction();
                    _databaseManager.ExecuteNonQuery("delete from ApplicationSettings where SettingsGroupName = 'MainApplicationSettings';");
                    _databaseManager.PrepareStatement("InsertMainApplicationSettings", "insert into ApplicationSettings (SettingsGroupName, SettingsForGroup) values ('MainApplicationSettings', @SETTINGSVALUE);");
                    // setup statement data
                    var data = new Dictionary<string, object>
                                   {
                                    {"SETTINGSVALUE", appsString}
                                };
                    _databaseManager.ExecutePreparedNonQuery("InsertMainApplicationSettings", data);
                    _databaseManager.CommitTransaction();
                    _databaseManager.ClearPreparedStatements(new[] { "InsertMainApplicationSettings" });
                }
                else
                {
                    LogWriter.Error("Failed serializing ApplicationSettings object, cannot save them to data store");
                }
            }
            catch (Mono.Data.Sqlite.SqliteException ex)
            {
                // Only the Corrupt error code leads to a reset. Other SQLite errors are logged and
                // the save is dropped.
                if (ex.ErrorCode.Equals(Mono.Data.Sqlite.SQLiteErrorCode.Corrupt))
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex, "SQLite Database is corrupt, resetting database"));
                    // Moves the corrupt file to a backup and builds a fresh empty database at the
                    // original path.
                    ResetToNewDatabase();
                    // Saves the same settings again, so the fresh database at least holds the
                    // current application settings.
                    SaveApplicationSettings(oSettingsToSave);
                }
                else
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex, "Problem with SQLite database, failed saving application settings"));
                }
            }
            
        }

        /// <summary>
        /// Tries the XML form first, then an older format read by DeserializeFromString. If both
        /// fail, or nothing is stored, it returns an empty dictionary.
        /// </summary>
        public SerializableDictionary<string, DateTime> LoadLastFetchTimes()
        {
            LogWriter.Debug("Loading LastFetchTimes");

            string databaseLftsString = _databaseManager.ExecuteScalar("select SettingsForGroup from ApplicationSettings where SettingsGroupName = 'DatasourceLastFetchTimes';");
            if (!string.IsNullOrEmpty(databaseLftsString))
            {
                LogWriter.Debug("LastFetchTimes are present in data store");

                try
                {
                    LogWriter.Debug("Trying to de-serialize from XML");
                    // XML is the form SaveLastFetchTimes writes now, so it is tried first.
                    return SerializerHelper.DeserializeFromXml<SerializableDictionary<string, DateTime>>(databaseLftsString);
                }
                catch (Exception ex) {LogWriter.Warn(ErrorHandler.ExtractExceptionInfo(ex, "Failed de-serializing from binary"));}

                //Compatibility for old format where data was stored using the plain binary encoding
                try
                {
                    LogWriter.Debug("Trying to de-serialize from binary");
                    // The older format deserializes to a plain Dictionary, which is copied entry
                    // by entry into a SerializableDictionary so callers always get the same type.
                    var dictionary = SerializerHelper.DeserializeFromString<Dictionary<string, DateTime>>(databaseLftsString);
                    var output = new SerializableDictionary<string, DateTime>();
                    foreach (var item in dictionary.Keys)
                    {
                        output.Add(item, dictionary[item]);
                    }
                    return output;           
                }
                catch (Exception ex) { LogWriter.Warn(ErrorHandler.ExtractExceptionInfo(ex, "Failed de-serializing from binary")); }
            }

            LogWriter.Debug("No LastFetchTimes present in data store, returning a default LastFetchTimes object");
            // Also the result when both formats fail. The warnings above are the only sign of
            // that.
            return new SerializableDictionary<string, DateTime>();
        }

        /// <summary>
        /// Saves last fetch times for track datasources
        /// </summary>
        public void SaveLastFetchTimes(SerializableDictionary<string, DateTime> oLastFetchTimesToSave)
        {
            // Entries more than 365 days old are removed from the caller's own dictionary before
            // it is saved, so the caller sees the removal too.
            LogWriter.Debug("Saving LastFetchTimes");

            // ToList takes a snapshot of the pairs, so the Remove calls below do not change the
            // collection being enumerated. A time 400 days old is removed and one 10 days old is
            // kept.
            var staleKeys = oLastFetchTimesToSave.ToList().Where(pair => pair.Value < DateTime.Now.AddDays(-365));

            foreach (var staleKey in staleKeys)
            {
                LogWriter.Debug(String.Format("Removing stale last fetch time Key[{0}] Value[{1}]", staleKey.Key, staleKey.Value));
                // Changes the argument itself, not a copy.
                oLastFetchTimesToSave.Remove(staleKey.Key);
            }

            // Serialized after pruning, so stale entries are never stored.
            string lastfetchString = SerializerHelper.SerializeToXml(oLastFetchTimesToSave);
            if (!string.IsNullOrEmpty(lastfetchString))
            {
                LogWriter.Debug("Storing LastFetchTimes in data store");
                
                _databaseManager.StartTransaction();
                _databaseManager.ExecuteNonQuery("delete from ApplicationSettings where SettingsGroupName = 'DatasourceLastFetchTimes';");
                _databaseManager.PrepareStatement("InsertLFAppSettings", "insert into ApplicationSettings (SettingsGroupName, SettingsForGroup) values ('DatasourceLastFetchTimes', @SETTINGSVALUE);");
                // setup statement data
                var data = new SerializableDictionary<string, object>
                               {
                                   {"SETTINGSVALUE", lastfetchString}
                               };
                _databaseManager.ExecutePreparedNonQuery("InsertLFAppSettings", data);
                _databaseManager.CommitTransaction();
                _databaseManager.ClearPreparedStatements(new[] { "InsertLFAppSettings" });
            }
            else
            {
                LogWriter.Error("Failed serializing LastFetchTimes object, cannot save them to data store");
            }
        }

        /// <summary>
        /// XML is the only format read here. A missing row or failed deserialization returns an
        /// empty wallet.
        /// </summary>
        internal SerializableDictionary<string, Authentication.CredentialsModel> LoadCredentialsWallett()
        {
            LogWriter.Debug("Loading CredentialsWallett");

            string databaseCredentialsWallettString = _databaseManager.ExecuteScalar("select SettingsForGroup from ApplicationSettings where SettingsGroupName = 'CredentialsWallett';");
            if (!String.IsNullOrEmpty(databaseCredentialsWallettString))
            {
                LogWriter.Debug("CredentialsWallett is present in data store");

                try
                {
                    LogWriter.Debug("Trying to de-serialize from XML");
                    return SerializerHelper.DeserializeFromXml<SerializableDictionary<string, Authentication.CredentialsModel>>(databaseCredentialsWallettString);
                }
                catch (Exception ex) { LogWriter.Warn(ErrorHandler.ExtractExceptionInfo(ex, "Failed de-serializing from XML")); }
            }

            LogWriter.Debug("No CredentialsWallett present in data store, returning a default CredentialsWallett object");
            // Never null, so callers can add entries without a null check.
            return new SerializableDictionary<string, Authentication.CredentialsModel>();
        }

        /// <summary>
        /// Saves the credentials wallet
        /// </summary>
        internal void SaveCredentialsWallett(SerializableDictionary<string, Authentication.CredentialsModel> credentialsWallett)
        {
            // Replaces the stored wallet as a whole, as the other settings savers do.
            LogWriter.Debug("Saving CredentialsWallett");

            string credentialsWallettString = SerializerHelper.SerializeToXml(credentialsWallett);
            if (!String.IsNullOrEmpty(credentialsWallettString))
            {
                LogWriter.Debug("Storing CredentialsWallett in data store");

                // The only saver in this class that checks StartTransaction's result. When it
                // returns false, nothing is written.
                if (_databaseManager.StartTransaction())
                {
                    _databaseManager.ExecuteNonQuery("delete from ApplicationSettings where SettingsGroupName = 'CredentialsWallett';");
                    _databaseManager.PrepareStatement("InsertCWAppSettings", "insert into ApplicationSettings (SettingsGroupName, SettingsForGroup) values ('CredentialsWallett', @SETTINGSVALUE);");
                    // setup statement data
                    var data = new SerializableDictionary<string, object>
                                   {
                                    {"SETTINGSVALUE", credentialsWallettString}
                                };
                    _databaseManager.ExecutePreparedNonQuery("InsertCWAppSettings", data);
                    _databaseManager.CommitTransaction();
                    _databaseManager.ClearPreparedStatements(new[] { "InsertCWAppSettings" });
                }
                else
                {
                    LogWriter.Error("Failed saving CredentialsWallett check logs");
                    // The failure is also shown to the user through ShowMessageEvent, if a handler
                    // is attached.
                    RaiseShowMessageEvent("Error", "Failed saving credentials to wallet.\n\nIf this problem persists "+
                        "please generate a report in the help menu and send it to support."
                        , MessageType.Error, MessageButtons.Ok);
                }
            }
            else
            {
                LogWriter.Error("Failed serializing CredentialsWallett object, cannot save them to data store");
            }
        }

        /// <summary>
        /// Attempts to enrypt the object before saving it
        /// </summary>
        public bool StoreObject<T>(T objectToSave, string key, string encryptionPhrase)
        {
            // objectToSave.GetType() runs first, so a null object throws NullReferenceException
            // here.
            LogWriter.Debug("Storing Object[" + objectToSave.GetType() + "] Key[" + key + "]");

            string objectXml = SerializerHelper.SerializeToXml(objectToSave);

            // Encryption is applied only when a phrase is given. Otherwise the plain XML is
            // stored, and RetrieveObject must then be called with no phrase as well.
            if (!String.IsNullOrEmpty(encryptionPhrase))
            {
                objectXml = EncryptionHelper.Encrypt(objectXml, encryptionPhrase);
            }

            if (!String.IsNullOrEmpty(objectXml))
            {
                LogWriter.Debug("Storing object in data store");

                _databaseManager.StartTransaction();
                // key is used as the SettingsGroupName, in the same space as the fixed groups such
                // as MainApplicationSettings, so a key with one of those names would overwrite
                // that group.
                _databaseManager.ExecuteNonQuery("delete from ApplicationSettings where SettingsGroupName = '" + DatabaseManager.EscapeStringForDb(key) + "';");
                _databaseManager.PrepareStatement("InsertObjectAppSettings", "insert into ApplicationSettings (SettingsGroupName, SettingsForGroup) values ('" + DatabaseManager.EscapeStringForDb(key) + "', @SETTINGSVALUE);");
                // setup statement data
                var data = new SerializableDictionary<string, object>
                                   {
                                    {"SETTINGSVALUE", objectXml}
                                };
                _databaseManager.ExecutePreparedNonQuery("InsertObjectAppSettings", data);
                _databaseManager.CommitTransaction();
                _databaseManager.ClearPreparedStatements(new[] { "InsertObjectAppSettings" });

                // True means the write sequence ran without throwing. There is no separate check
                // of the result.
                return true;
            }
            else
            {
                LogWriter.Error("Failed serializing Object[" + objectToSave.GetType() + "] Key[" + key + "], cannot save them to data store");
                return false;
            }
        }

        /// <summary>
        /// Attempts to decrypt stored settings using the phrase given
        /// </summary>
        public T RetrieveObject<T>(string key, string encryptionPhrase)
        {
            // Returns default(T), which is null for reference types, when nothing is stored or the
            // stored text cannot be deserialized.
            LogWriter.Debug("Retrieving Object with Key[" + key + "]");

            string objectXml = _databaseManager.ExecuteScalar("select SettingsForGroup from ApplicationSettings where SettingsGroupName = '" + DatabaseManager.EscapeStringForDb(key) + "';");
            // Decryption runs only when both a stored value and a phrase exist. The phrase must be
            // the one given to StoreObject.
            if (!String.IsNullOrEmpty(objectXml) && !String.IsNullOrEmpty(encryptionPhrase))
            {
                objectXml = EncryptionHelper.Decrypt(objectXml, encryptionPhrase);
            }

            if (!String.IsNullOrEmpty(objectXml))
            {
                LogWriter.Debug("Object is present in data store");

                try
                {
                    LogWriter.Debug("Trying to de-serialize from XML");
                    // If the value was encrypted but no phrase was given, the ciphertext fails as
                    // XML and the catch leads to default(T).
                    return SerializerHelper.DeserializeFromXml<T>(objectXml);
                }
                catch (Exception ex)
                {
                    LogWriter.Warn(ErrorHandler.ExtractExceptionInfo(ex, "Failed de-serializing from XML"));
                }
            }

            LogWriter.Debug("No object present in data store, returning a default object");
            // Also returned after a deserialization failure, which only the warning above reveals.
            return default(T);
        }

        /// <summary>
        /// Same two-step read as LoadLastFetchTimes, but for a dictionary of dictionaries keyed by
        /// data source and then by genre.
        /// </summary>
        public SerializableDictionary<string, SerializableDictionary<string, bool>> LoadSupressedGenres()
        {
            LogWriter.Debug("Loading SupressedGenres");

            string databaseSupressedGenresString = _databaseManager.ExecuteScalar("select SettingsForGroup from ApplicationSettings where SettingsGroupName = 'DatasourceSupressedGenres';");
            if (!string.IsNullOrEmpty(databaseSupressedGenresString))
            {
                LogWriter.Debug("SupressedGenres are present in data store");

                try
                {
                    LogWriter.Debug("Trying to de-serialize from XML");
                    return SerializerHelper.DeserializeFromXml<SerializableDictionary<string, SerializableDictionary<string, bool>>>(databaseSupressedGenresString);
                }
                catch (Exception ex) { LogWriter.Warn(ErrorHandler.ExtractExceptionInfo(ex, "Failed de-serializing from XML")); }

                //Compatibility for old format where data was stored using the plain binary encoding
                try
                {
                    LogWriter.Debug("Trying to de-serialize from binary");
                    // In the older format the inner values are plain dictionaries, so each one is
                    // rebuilt as a SerializableDictionary, entry by entry.
                    var dictionary = SerializerHelper.DeserializeFromString<Dictionary<string, Dictionary<string, bool>>>(databaseSupressedGenresString);
                    var output = new SerializableDictionary<string, SerializableDictionary<string, bool>>();
                    foreach (var item in dictionary.Keys)
                    {
                        output.Add(item, new SerializableDictionary<string, bool>());
                        foreach (var innerItem in dictionary[item].Keys)
                        {
                            output[item].Add(innerItem, dictionary[item][innerItem]);
                        }
                    }
                    return output;
                }
                catch (Exception ex) { LogWriter.Warn(ErrorHandler.ExtractExceptionInfo(ex, "Failed de-serializing from binary")); }
            }

            LogWriter.Debug("No SupressedGenres present in data store, returning a default SupressedGenres object");
            return new SerializableDictionary<string, SerializableDictionary<string, bool>>();
        }

        /// <summary>
        /// Replaces the whole stored structure in one transaction. An empty serialization writes
        /// nothing.
        /// </summary>
        public void SaveSupressedGenres(SerializableDictionary<string, SerializableDictionary<string, bool>> oSupressedGenresToSave)
        {
            LogWriter.Debug("Saving SupressedGenres");

            string supressedGenresString = SerializerHelper.SerializeToXml(oSupressedGenresToSave);
            if (!string.IsNullOrEmpty(supressedGenresString))
            {
                _databaseManager.StartTransaction();
                _databaseManager.ExecuteNonQuery("delete from ApplicationSettings where SettingsGroupName = 'DatasourceSupressedGenres';");
                _databaseManager.PrepareStatement("InsertSGAppSettings", "insert into ApplicationSettings (SettingsGroupName, SettingsForGroup) values ('DatasourceSupressedGenres', @SETTINGSVALUE);");
                // setup statement data
                var data = new Dictionary<string, object>
                               {
                                    {"SETTINGSVALUE", supressedGenresString}
                               };
                _databaseManager.ExecutePreparedNonQuery("InsertSGAppSettings", data);
                _databaseManager.CommitTransaction();
                _databaseManager.ClearPreparedStatements(new[] { "InsertSGAppSettings" });
            }
            else
            {
                LogWriter.Error("Failed serializing SupressedGenres object, cannot save them to data store");
            }
        }

        /// <summary>
        /// Same structure and fallback order as LoadSupressedGenres, stored under its own group.
        /// </summary>
        public SerializableDictionary<string, SerializableDictionary<string, bool>> LoadDatasourceSettings()
        {
            LogWriter.Debug("Loading DatasourceSettings");

            string databaseSettingsString = _databaseManager.ExecuteScalar("select SettingsForGroup from ApplicationSettings where SettingsGroupName = 'DatasourceSettings';");
            if (!string.IsNullOrEmpty(databaseSettingsString))
            {
                LogWriter.Debug("DatasourceSettings are present in data store");

                try
                {
                    LogWriter.Debug("Trying to de-serialize from XML");
                    return SerializerHelper.DeserializeFromXml<SerializableDictionary<string, SerializableDictionary<string, bool>>>(databaseSettingsString);
                }
                catch (Exception ex) { LogWriter.Warn(ErrorHandler.ExtractExceptionInfo(ex, "Failed de-serializing from binary")); }

                //Compatibility for old format where data was stored using the plain binary encoding
                try
                {
                    LogWriter.Debug("Trying to de-serialize from binary");
                    var dictionary = SerializerHelper.DeserializeFromString<Dictionary<string, Dictionary<string, bool>>>(databaseSettingsString);
                    var output = new SerializableDictionary<string, SerializableDictionary<string, bool>>();
                    foreach (var item in dictionary.Keys)
                    {
                        output.Add(item, new SerializableDictionary<string, bool>());
                        foreach (var innerItem in dictionary[item].Keys)
                        {
                            output[item].Add(innerItem, dictionary[item][innerItem]);
                        }
                    }
                    return output;
                }
                catch (Exception ex) { LogWriter.Warn(ErrorHandler.ExtractExceptionInfo(ex, "Failed de-serializing from binary")); }
            }

            LogWriter.Debug("No DatasourceSettings present in data store, returning a default DatasourceSettings object");
            return new SerializableDictionary<string, SerializableDictionary<string, bool>>();
        }

        /// <summary>
        /// Replaces the stored data source settings as a whole, with the usual delete-then-insert
        /// transaction.
        /// </summary>
        public void SaveDatasourceSettings(SerializableDictionary<string, SerializableDictionary<string, bool>> datasourceSettings)
        {
            LogWriter.Debug("Saving DatasourceSettings");

            string settingsString = SerializerHelper.SerializeToXml(datasourceSettings);
            if (!string.IsNullOrEmpty(settingsString))
            {
                // The full XML is written to the debug log.
                LogWriter.Debug("Storing DatasourceSettings in data store [" + settingsString + "]");

                _databaseManager.StartTransaction();
                _databaseManager.ExecuteNonQuery("delete from ApplicationSettings where SettingsGroupName = 'DatasourceSettings';");
                _databaseManager.PrepareStatement("InsertDSAppSettings", "insert into ApplicationSettings (SettingsGroupName, SettingsForGroup) values ('DatasourceSettings', @SETTINGSVALUE);");
                // setup statement data
                var data = new Dictionary<string, object>
                                       {
                                        {"SETTINGSVALUE", settingsString}
                                     };
                _databaseManager.ExecutePreparedNonQuery("InsertDSAppSettings", data);
                _databaseManager.CommitTransaction();
                _databaseManager.ClearPreparedStatements(new[] { "InsertDSAppSettings" });
            }
            else
            {
                LogWriter.Error("Failed serializing DatasourceSettings object, cannot save them to data store");
            }
        }


        /// <summary>
        /// Reads every Filters row. Rows whose Key or Type text matches no enum description, or
        /// that fail otherwise, are logged and skipped.
        /// </summary>
        public List<TrackFilter> LoadFilters()
        {
            LogWriter.Debug("Loading Filters");
            var filtersToReturn = new List<TrackFilter>();

            string query = "select Inclusive, Key, Value, Type from Filters";

            DataTable rows = _databaseManager.GetDataTable(query);
            LogWriter.Debug("Rows to load [" + rows.Rows.Count + "]");

            foreach (DataRow row in rows.Rows)
            {
                try
                {
                    // Inclusive is stored as an integer, so Convert.ToBoolean maps 0 to false and
                    // any other value to true. Key and Type are stored as enum descriptions, the
                    // form SaveFilters writes with GetEnumDescription.
                    var trackFilter = new TrackFilter
                    {
                        Inclusive = Convert.ToBoolean(row["Inclusive"]),
                        Key = CommonHelper.GetValueFromEnumDescription<FilterKey>(DatabaseManager.SafeCastToString(row["Key"])),
                        Value = DatabaseManager.SafeCastToString(row["Value"]),
                        Type = CommonHelper.GetValueFromEnumDescription<FilterType>(DatabaseManager.SafeCastToString(row["Type"]))
                    };
                    filtersToReturn.Add(trackFilter);
                }
                catch (Exception e)
                {
                    // One bad row does not stop the rest from loading.
                    LogWriter.Error("Failed loading filter",e);
                }
            }

            return filtersToReturn;
        }

        /// <summary>
        /// Reads filters from the older storage, an XML list of DLL_Filter in the TrackFilters
        /// settings group, and converts each to a TrackFilter. The old group is not deleted.
        /// </summary>
        public List<TrackFilter> LegacyLoadFilters()
        {
            LogWriter.Debug("Loading Legacy Filters");

            var filtersToReturn = new List<TrackFilter>();

            string databaseFiltersString = _databaseManager.ExecuteScalar("select SettingsForGroup from ApplicationSettings where SettingsGroupName = 'TrackFilters';");
            if (!string.IsNullOrEmpty(databaseFiltersString))
            {
                LogWriter.Debug("Filters are present in data store");

                try
                {
                    LogWriter.Debug("Trying to de-serialize from XML");
                    // If one element fails, deserialization of the whole list fails, and the catch
                    // returns whatever was collected, which is nothing.
                    List<DLL_Filter> oldFormatFilters = SerializerHelper.DeserializeFromXml<List<DLL_Filter>>(databaseFiltersString);
                    foreach (var oldFormatFilter in oldFormatFilters)
                    {
                        filtersToReturn.Add(new TrackFilter(oldFormatFilter));
                    }

                    // Returns the converted filters in their stored order.
                    return filtersToReturn;
                }
                catch (Exception ex) { LogWriter.Warn(ErrorHandler.ExtractExceptionInfo(ex, "Failed de-serializing from binary")); }
            }

            LogWriter.Debug("No Filters present in data store, returning a default settings object");
            return filtersToReturn;
        }

        /// <summary>
        /// Replaces the whole Filters table in one transaction with the given list. An empty list
        /// leaves the table empty.
        /// </summary>
        public void SaveFilters(List<TrackFilter> oFiltersToSave)
        {
            LogWriter.Debug("Saving [" + oFiltersToSave.Count + "] Filters");
            _databaseManager.StartTransaction();
            // Every existing filter is deleted first, so the table ends up holding exactly the
            // filters passed in.
            _databaseManager.ExecuteNonQuery("delete from Filters;");
            _databaseManager.PrepareStatement("InsertFilters", "insert into Filters (Inclusive, Key, Value, Type) values (@INCLUSIVE, @KEY, @VALUE, @TYPE);");

            foreach (var filter in oFiltersToSave)
            {
                var data = new Dictionary<string, object>
                               {
                                    {"INCLUSIVE", filter.Inclusive},
                                    {"KEY", CommonHelper.GetEnumDescription(filter.Key)},
                                    {"VALUE", filter.Value},
                                    {"TYPE", CommonHelper.GetEnumDescription(filter.Type)}
                               };
                // Key and Type are written as their enum descriptions. Two identical filters in
                // the list would collide with the four-column primary key.
                _databaseManager.ExecutePreparedNonQuery("InsertFilters", data);
            }
            
            // Commit and clear happen only if no insert threw.
            _databaseManager.CommitTransaction();
            _databaseManager.ClearPreparedStatements(new[] { "InsertFilters" });
        }
        #endregion

        /// <summary>
        /// Disconnects the current manager. This class does not reconnect it afterwards.
        /// </summary>
        internal void Close()
        {
            _databaseManager.Disconnect();
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Rebuilds every history item with its artists from one joined query, folding consecutive
        /// rows with the same ID. Rows (7,T,a), (7,T,b), (9,U,c) give item 7 with artists [a, b]
        /// and item 9 with [c].
        /// </summary>
        internal List<TrackHistoryItem> GetItemsFromHistory()
        {
            LogWriter.Debug("Loading items from history..");
            var trackHistoryItemList = new List<TrackHistoryItem>();

            // An inner join, so a TrackHistory row with no TrackHistoryArtists rows is not
            // returned at all. Ordering by ID keeps each item's rows next to each other, which the
            // folding needs.
            DataTable resultTable = _databaseManager.GetDataTable("select trackhistory.id, title, dateadded, trackhistoryartists.Artist from trackhistory inner join trackhistoryartists on trackhistory.id = trackhistoryartists.id order by trackhistory.id asc");

            LogWriter.Debug("Rows to load [" + resultTable.Rows.Count + "]");

            long tracksLoaded = 0;

            //using datasets (offline mode) so no prepared statement available, have to do it slow and manual...
            TrackHistoryItem currentTrackHistoryItem = null;

            foreach (DataRow row in resultTable.Rows)
            {
                // Checked before each row. A cancelled sync throws and returns no partial list.
                if (BackgroundJobManager.StopIsPending() && SyncManager.SynchInProgress)
                {
                    throw new Core.SyncLogic.SyncException("Synch cancelled");
                }

                // A new item is built for every row, but it is kept only when its ID starts a new
                // group.
                var newTrackHistoryItem = new TrackHistoryItem(Convert.ToInt64(row["ID"]), DatabaseManager.SafeCastToString(row["Title"]),
                                                               Convert.ToDateTime(row["DateAdded"]));
                newTrackHistoryItem.Artists.Add(DatabaseManager.SafeCastToString(row["Artist"]));

                // Same ID as the item being built means an extra artist for it. The new object is
                // then discarded.
                if (currentTrackHistoryItem != null && currentTrackHistoryItem.Id == newTrackHistoryItem.Id)
                {
                    //Found additional artist
                    currentTrackHistoryItem.Artists.Add(DatabaseManager.SafeCastToString(row["Artist"]));
                    LogWriter.Debug("Updated Artist[" + newTrackHistoryItem.Artist + "] to history item ID[" + newTrackHistoryItem.Id + "]");
                }
                else
                {
                    // A new ID closes the previous item and adds it to the list before the new one
                    // takes its place.
                    if (currentTrackHistoryItem != null)
                    {
                        trackHistoryItemList.Add(currentTrackHistoryItem);
                        LogWriter.Debug("Loaded NEW history item ID[" + newTrackHistoryItem.Id +
                                              "] Title[" + newTrackHistoryItem.Title + "] Artists[" + newTrackHistoryItem.Artist + "]" +
                                              " DateAdded[" + newTrackHistoryItem.DateAdded + "]");
                    }

                    currentTrackHistoryItem = newTrackHistoryItem;
                }
                
                tracksLoaded++;

                // The percentage counts joined rows, not items. With 3 rows the values are 33, 67
                // and 100.
                if (ProgressUpdate != null)
                {
                    ProgressUpdate(this, null,
                                   Convert.ToInt32(tracksLoaded * (100.0 / resultTable.Rows.Count)));
                }
                if (ProgressMessage != null)
                {
                    ProgressMessage(this,
                                    "History: " + tracksLoaded +
                                    " of " + resultTable.Rows.Count);
                }
            }

            // The last item is never closed inside the loop, so it is added here.
            if (currentTrackHistoryItem != null)
            {
                trackHistoryItemList.Add(currentTrackHistoryItem);
            }

            return trackHistoryItemList;
        }

        ///<summary>
        ///  Resets the db to a native, default state
        ///</summary>
        public void Reset()
        {
            // All of the work is done by DatabaseManager.ClearDb.
            _databaseManager.ClearDb();
        }

        #endregion
    }
}
