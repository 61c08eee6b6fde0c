/*
 * Builds and wires the application's core at startup and passes its activity on to the UI through
 * events and a few pass-through methods. The constructor copies size and day limits from the
 * environment settings into static fields, subscribes the caller's load handler, and then calls
 * Setup. Setup configures paths and logging, opens the SQLite store and loads settings, falling
 * back to defaults if loading fails. It then creates the managers that share that store, binds
 * their events to handlers here, and creates five timers, so later calls rely on everything Setup
 * built. Housekeeping refreshes the server profile, with light cleanup on the periodic path and
 * heavier cleanup at shutdown.
 */
using System;
using System.IO;
using System.Web;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Diagnostics;
using System.Collections.Generic;

using log4net;
using Mono.Data.Sqlite;
using HtmlAgilityPack;

using APICommon.Common;
using APICommon.Devices;
using APICommon.ActionTracking;
using Core.ActionTracking;
using Core.AutoSync;
using Core.SyncLogic;
using APICommon.ThirdPartyAPI.Spotify;
using Core.ThirdPartyAPI;
using Core.Authentication;
using APICommon.InAppMessaging;
using Core.InAppMessaging;
using APICommon.Login;
using Core.MediaPlayer;
using Core.Audio;
using Core.ShoppingCartLogic;

namespace Core
{
    public partial class ApplicationLogic
    {
        /// <summary>
        /// Shared display strings and limits that other code reads through the class name;
        /// OptimiseAppEveryNoOfDays is the day threshold used by the database optimisation check
        /// near the end of Setup.
        /// </summary>
        public const string DirectFromArtistLabel = "Direct from artist";
        public const string EmptyGenreLabel = "Unspecified";
        public const string FormatNotAvailableLabel = "Not in this format";
        public const string ZeroPriceLabel = "Free";
        public const string GetLatestNotSupportedLabel = "This source doesn't support getting new tracks by genre at this time although new track information can still be obtained with the \"Use When Searching\" or \"Use When Rechecking Prices\" options";
        public const string SkipAccountCreationMessage = "You can connect to Facebook using the Account menu at the top when you'd like to try out the account based features, they're all free.\n\nOr click Cancel to do it now.";
        public const string EmptyMediaURL = "\\\\empty media url.mp3";
        public const int OptimiseAppEveryNoOfDays = 30;
        public const int MaxFilters = 5000;
        public const int FailedApiLoginThrottleThresholdSeconds = 60;
        public const FilterType FollowIgnoreFilterType = FilterType.Equals;

        private const string SupportPageURL = "http://www.musicapp.example/Support";
        private const string PrivacyPolicyPageURL = "http://www.musicapp.example/assets/legal/privacy.txt";
        private const string TermsAndConditionsPageURL = "http://www.musicapp.example/assets/legal/terms.txt";
        private const string EULAPageURL = "http://www.musicapp.example/assets/legal/eula.txt";

        /// <summary>
        /// Filled once in Setup with three search links; each query template holds __ARTIST__ and
        /// __TITLE__ tokens for the track's artist and title.
        /// </summary>
        private readonly List<CustomFindItOnLink> _customFindItOnLinks = new List<CustomFindItOnLink>();

        /// <summary>
        /// These limits are static, so every instance shares them, and each new ApplicationLogic
        /// overwrites them from its own environment settings in the constructor.
        /// </summary>
        public static int MaxSearchResults;
        public static int MaxTracklistItems;
        public static int MinDiskSpaceAllowedInMB;
        public static int ExchangeRateStaleThesholdDays;
        public static int MaxGetLatestDays;
        public static int MinGetLatestDays;
        /// <summary>
        /// Only this class can assign the profile; outside callers can only read it.
        /// </summary>
        public SollavanAPI.ApplicationProfile RemoteAppProfile
        {
            get;
            private set;
        }

        public IEnvironmentSettings EnvironmentSettings
        {
            get { return _envSettings; }
        }

        private const bool AutoSyncRemoveFromPlaylistBy = true; // must match SollavanAPI.UpdatePlaylistTrackHistoryPreferences.RemoveFromPlaylistBy

        public event LoadEventHandler AppLoadEvent;
        public event TrackListClearedEventHandler TrackListClearedEvent;
        public event CleanupProgressEventHandler CleanupProgressEvent;

        public event JobFrameUpdateEventHandler JobFrameUpdateEvent;
        public event ShowMessageEventHandler ShowMessageEvent;
        public event ShowNotificationMessageEventHandler ShowNotificationMessageEvent;
        public event DownloadCompleteEventHandler DownloadCompleteEvent;
        public event DownloadProgressEventHandler DownloadProgressEvent;
        public event PlayNextTrackEventHandler PlayNextTrackEvent;
        public event TracksAddedToPlaylistEventHandler TracksAddedToPlaylistEvent;
        public event TracksUpdatedOnListEventHandler TracksUpdatedOnPlaylistEvent;
        public event TracksUpdatedOnListEventHandler TracksUpdatedOnShortlistEvent;
        public event TrackUpdateProgressEventHandler TrackUpdateProgressEvent;
        public event PlaylistChangedEventHandler PlaylistChangedEvent;

        public event TrackRemovedFromPlaylistEventHandler TrackRemovedFromPlaylistEvent;
        public event TracksRemovedFromPlaylistEventHandler TracksRemovedFromPlaylistEvent;
        public event TrackRemovedFromShortlistEventHandler TrackRemovedFromShortlistEvent;
        public event TrackLikedEventHandler TrackLikedEvent;
        public event TrackUpdatedEventHandler TrackUpdatedEvent;

        public event PreloadProgressEventHandler PreloadProgressEvent;
        public event PreloadFinishedEventHandler PreloadFinishedEvent;

        public event SendAppReportFinishedEventHandler SendAppReportFinishedEvent;
        public event RecheckPricesProgressEventHandler RecheckPricesProgressEvent;
        public event SearchTracksProgressEventHandler SearchTracksProgressEvent;
        public event NotifyUserOfUpdateEventHandler NotifyUserOfUpdateEvent;
        public event ApplicationExitEventHandler ApplicationExitEvent;

        /// <summary>
        /// Static events are shared by all instances, so a subscriber added here stays attached for
        /// the life of the process unless it removes itself.
        /// </summary>
        public static event UpdateJobLabelEventHandler UpdateJobLabelEvent;

        /// <summary>
        /// These static events belong to this class and are separate from the AutoSyncManager
        /// events of the same names that Setup subscribes to.
        /// </summary>
        public static event AutoSyncManager.AutoSyncPollStartedEventHandler AutoSyncPollStarted;
        public static event AutoSyncManager.AutoSyncPollFinishedEventHandler AutoSyncPollFinished;

        public event UpdatePlaylistUIEventHandler UpdatePlaylistUIEvent;
        public event UpdateShortlistUIEventHandler UpdateShortlistUIEvent;
        public event RedrawPlaylistUIEventHandler RedrawPlaylistUIEvent;

        public event FacebookManager.OpenWebDialogEventHandler OpenWebDialogEvent;
        public event AccountConnectionStateChangedEventHandler AccountConnectionStateChanged;
        public event EmptyEventHandler ThirdPartyConnectionStateChanged;

        public event PreloadsChangedEventHandler PreloadsChangedEvent;
        public static event AutoSyncLocalQueueChangedEventHandler AutoSyncLocalQueueChanged;

        public event FixActionEventHandler FixActionEvent;

        public event EmptyEventHandler NewTrackStartedPlayingEvent;

        public event FetchFinishedEventHandler FetchFinishedEvent;

        public event GenerateLoginCodeFinishedEventHandler GenerateLoginCodeFinishedEvent;
        public event LoginWithEmailFinishedEventHandler LoginWithEmailFinishedEvent;
        public event EmptyEventHandler OpenGetStartedWithEmailEvent;

        /// <summary>
        /// Assigned during Setup from MakeUserAgentString; being static, the value from the most
        /// recently set up instance is the one every caller sees.
        /// </summary>
        public static string UserAgentString
        {
            get;
            private set;
        }

        public static string RefererString
        {
            get;
            private set;
        }

        /// <summary>
        /// Copied from the loaded or default settings during Setup, after the settings have been
        /// validated.
        /// </summary>
        public static string ApplicationInstanceId
        {
            get;
            private set;
        }

        public static string DetailedVersionInformation
        {
            get { return _detailedVersionInformation; }
        }

        // this is needed to identify operating system - *must* match the API's Platform enum in AppInterface.cs
        public static string PlatformIdentifier
        {
            get { return _platformIdentifier; }
        }

        /// <summary>
        /// Reads the static DataAccessManager flag, the same flag Housekeeping checks before it
        /// touches storage.
        /// </summary>
        public static bool DataAccessIsInitialised
        {
            get { return DataAccessManager.IsInitialised; }
        }

        private ConfigurationHelper _configHelper;
        private TrackHistoryManager _trackHistoryManager;
        private DatasourceManager _datasourceManager;
        private UpdateManager _updateManager;
        private FilterManager _filterManager;
        private TrackListManager _playlistManager;
        private TrackListManager _shortlistManager;
        private DLL_Settings _appSettings;
        private DataAccessManager _dataAccessManager;
        private StorageMigrator _storageMigrator;
        private FacebookManager _facebookManager;
        private SpotifyAPIManager _spotifyManager;
        private IAudioService _audioConverter;
        private IMediaPlayer _boundMediaPlayer;

        private bool _bufferingMessageShown = false;
        /// <summary>
        /// The list the user is working with and the file type filter applied to lists in view; the
        /// filter starts as All.
        /// </summary>
        private TrackListType _activeTracklist;
        private MusicFileTypes _musicFileTypeInView = MusicFileTypes.All;

        /// <summary>
        /// All five timers are created in Setup; only the housekeeping timer starts enabled there,
        /// and the auto sync timer is switched on or off by SetAutoSyncTimer.
        /// </summary>
        private System.Timers.Timer _fastListenTimer;
        private System.Timers.Timer _playNextTrackTimer;
        private System.Timers.Timer _replayCurrentTrackTimer;
        private System.Timers.Timer _autoSyncTimer;
        private System.Timers.Timer _housekeepingTimer;

        private bool _fastListenModeEnabled;
        private bool _installUpdateOnExit;
        private double _foregroundJobProgress;
        private double _foregoundJobProgressBarStep;
        private bool _trackFailedToPlay;
        private bool _debugModeEnabled;
        /// <summary>
        /// DateTime.MinValue means no failed API login has been recorded yet.
        /// </summary>
        private DateTime _lastApiLoginFailTime = DateTime.MinValue;
        private bool _skippingCurrentTrack; // pass this through trackplaying so that play history can know why the track didn't start

        /// <summary>
        /// 5 * 60 = 300 seconds, which Setup multiplies by 1000 to get a 300000 ms housekeeping
        /// interval.
        /// </summary>
        private const int HousekeepingPollIntervalSeconds = 5 * 60; // every 5 minutes

        /// <summary>
        /// Source labels whose authentication error has already been shown, so each source's
        /// message appears at most once until the list is cleared.
        /// </summary>
        private List<string> _authenticationErrorsShown = new List<string>();

        /// <summary>
        /// Settings for a private, non-collaborative playlist used for previewing tracks on the
        /// streaming service.
        /// </summary>
        private APICommon.ThirdPartyAPI.Spotify.PlaylistModel SpotifyPreviewPlaylistSettings = new APICommon.ThirdPartyAPI.Spotify.PlaylistModel()
            {
                Name = "Sollavan",
                Description = "Playlist for previewing tracks found with the Sollavan app",
                IsCollaborative = false,
                IsPublic = false
            };

        private IEnvironmentSettings _envSettings;

        /// <summary>
        /// Returns a new empty criteria object rather than reading settings when _appSettings has
        /// not yet been loaded.
        /// </summary>
        public APICommon.Common.SearchCriteria LastSearch
        {
            get
            {
                // we can't backload this in the constructor for location because the environment later gets fed in (by the mediaplayer binding)
                if(_appSettings != null)
                {
                    return _appSettings.LastSearch;
                }
                else
                {
                    return new APICommon.Common.SearchCriteria();
                }
            }
        }

        /// <summary>
        /// The static limits are copied before Setup so the managers built there see this
        /// environment's values, and the load handler is attached first so it receives every
        /// progress message Setup fires.
        /// </summary>
        public ApplicationLogic(LoadEventHandler loadEventHandler, IEnvironmentSettings environmentSettings, IMediaPlayer mediaPlayer, IAudioService audioConverter, bool debugMode = false, bool supressAnalytics = false)
        {
            MaxSearchResults = environmentSettings.MaxSearchResults;
            MaxTracklistItems = environmentSettings.MaxTracklistItems;
            MinDiskSpaceAllowedInMB = environmentSettings.MinDiskSpaceAllowedInMB;
            ExchangeRateStaleThesholdDays = environmentSettings.ExchangeRateStaleThesholdDays;
            MaxGetLatestDays = environmentSettings.MaxGetLatestDays;
            MinGetLatestDays = environmentSettings.MinGetLatestDays;

            AppLoadEvent += loadEventHandler;

            Setup(environmentSettings, mediaPlayer, audioConverter, debugMode, supressAnalytics);
        }

        /// <summary>
        /// The order of steps matters: configuration paths must be set before the log and database
        /// paths are built from ConfigurationHelper.sConfigurationPath, and the data access manager
        /// must exist before the managers and static helpers that are given it.
        /// </summary>
        private void Setup(IEnvironmentSettings environmentSettings, IMediaPlayer mediaPlayer, IAudioService audioConverter, bool debugMode, bool supressAnalytics)
        {
            FireAppLoadEvent("Loading configuration..");

            // These static paths are used throughout the rest of Setup, including for the logs
            // folder and the database file location.
            ConfigurationHelper.SetConfigurationPath(environmentSettings.ApplicationDataPath);
            ConfigurationHelper.SetApplicationInstallPath(environmentSettings.ApplicationInstallPath);
            ConfigurationHelper.SetApplicationReportLocation(environmentSettings.ApplicationReportPath);

            _envSettings = environmentSettings;
            // Computed once here and exposed through the static PlatformIdentifier property.
            _platformIdentifier = BuildPlatformIdentifier();

            // needed for stats
            StatsHelper.SetAppLogic(this);
            
            // needed by sync and shopping helpers
            SyncHelper.SetAppLogic(this, environmentSettings);
            // Both helpers are handed this instance early, before the managers they may call into
            // are created.
            ShoppingCartHelper.SetAppLogic(this);

            // update logging location
            if (environmentSettings.ApplicationInstallPath != null)
            {
                string logXmlFile = Path.Combine(environmentSettings.ApplicationInstallPath, "core.logging.xml");
                log4net.GlobalContext.Properties["LoggingPath"] = Path.Combine(ConfigurationHelper.sConfigurationPath, "logs");
                log4net.Config.XmlConfigurator.ConfigureAndWatch(new FileInfo(logXmlFile));
            }

            LogWriter.Info("Starting Sollavan");
            LogWriter.Info(String.Format("Version [{0}]", GetCodeVersion()));

            // Debugging is only switched on here; a false flag leaves the current debug state
            // unchanged.
            if (debugMode)
            {
                SetDebugging(true);
            }

            // Clean up
            if (File.Exists(_envSettings.TempAppUpdateFilePath))
            {
                LogWriter.Debug("Deleting patch file");
                try
                {
                    File.Delete(_envSettings.TempAppUpdateFilePath);
                }
                catch (Exception ex)
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex, "Failed to remove old patch file [" + _envSettings.TempAppUpdateFilePath + "]"));
                }
            }

            _boundMediaPlayer = mediaPlayer;
            _audioConverter = audioConverter;


            CurrencyManager.Setup(null);

            LogWriter.Debug("Setting up configuration helper");
            _configHelper = new ConfigurationHelper();

            LogWriter.Debug("Setting up data access manager");
            // The SQLite database lives in the configuration folder, so the configuration path
            // must already be set.
            _dataAccessManager = new DataAccessManager(Path.Combine(ConfigurationHelper.sConfigurationPath, "sollavan.s3db"));

            LogWriter.Debug("Setting up facebook manager");
            _facebookManager = new FacebookManager(_dataAccessManager, _envSettings.ApplicationDataPath);

            // setup spotify ...
            _spotifyManager = new SpotifyAPIManager(new SpotifyOAuthManager(new Core.WebClientWrapper.WebClientExImpl()),
                                                    new SpotifyStateManager(_dataAccessManager),
                                                    new Core.WebClientWrapper.WebClientExImpl(), _envSettings.ApplicationDataPath);

            LogWriter.Debug("Setting locked application settings");
            // Locked settings are applied before the application settings are loaded and
            // validated.
            LockedAppSettingManager.SetLockedSettings(environmentSettings.LockedAppSettings);

            LogWriter.Debug("Loading application settings");
            // A corrupt database is reset and defaults are used; any other SQLite error or other
            // exception also gives defaults but leaves the database as it is, so _appSettings is
            // never null after this block.
            try
            {
                _appSettings = _dataAccessManager.LoadApplicationSettings();
            }
            catch(SqliteException ex)
            {
                if(ex.ErrorCode.Equals(SQLiteErrorCode.Corrupt))
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex, "SQLite Database is corrupt, resetting database"));
                    _dataAccessManager.ResetToNewDatabase();
                    _appSettings = new DLL_Settings(); // setup reasonable defaults 
                }
                else
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex, "Problem with SQLite database, failed loading application settings"));
                    _appSettings = new DLL_Settings(); // setup reasonable defaults 
                }
            }
            catch(Exception ex)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex, "Failed loading application settings"));
                _appSettings = new DLL_Settings(); // setup reasonable defaults 
            }

            LogWriter.Debug("Validating application settings");
            // Validation runs on both loaded and default settings.
            _appSettings.ValidateSettings();


            LogWriter.Debug("Setting up managers");
            
            // These static managers must receive the data access manager before anything later in
            // Setup uses them.
            ActionManager.SetDataAccessManager(_dataAccessManager);
            InAppMessageManager.SetupManager(this, _dataAccessManager);
            AutoSyncManager.Initialise(this, environmentSettings);

            TrackDatasourceConfiguration.TrackDatasourceConfigFactory.Initialise(_dataAccessManager);
            CredentialsManager.Initialise(_dataAccessManager);

            // setup the proxy
            SetupProxy();

            FireAppLoadEvent("Setting geo location and currency..");

            LogWriter.Debug("Setting up geo location");
            // The country is resolved only when none is stored and then saved; if the lookup
            // returns null the value stays null, the currency step below is skipped, and the
            // lookup is tried again on the next start.
            if(_appSettings.GeoLocationCountryCode == null)
            {
                LogWriter.Debug("No Geo Location set, trying to resolve current location");
                string countryCode = CurrencyManager.ResolveGeoLocation();
                LogWriter.Info("Geo Location Resolved to [" + countryCode + "]");

                _appSettings.GeoLocationCountryCode = countryCode;
                SaveApplicationSettings();
            }
            else
            {
                LogWriter.Info("Geo Location [" + _appSettings.GeoLocationCountryCode + "]");
            }

            LogWriter.Debug("Setting up currency");
            // Currency is derived only when none is set and a country is known, for example a
            // stored country code with no currency gets the currency resolved from that code;
            // otherwise the current value, which may be null, is just logged.
            if(_appSettings.CurrencyCode == null && _appSettings.GeoLocationCountryCode != null)
            {
                LogWriter.Debug("No currency set, setting currency based on geo location");
                string currency = CurrencyManager.ResolveGeoLocationToCurrency(_appSettings.GeoLocationCountryCode);
                LogWriter.Info("Currency Code Resolved to [" + currency + "]");

                _appSettings.CurrencyCode = currency;
                SaveApplicationSettings();
            }
            else
            {
                LogWriter.Info("Currency Code [" + _appSettings.CurrencyCode + "]");
            }

            FireAppLoadEvent("Refreshing exchange rates..");

            LogWriter.Info("Refreshing exchange rates");
            // Exchange rates are refreshed on every start, after the currency has been settled.
            RefreshExchangeRates();
            LogWriter.Debug("Refreshed exchange rates");

            UserAgentString = MakeUserAgentString();
            RefererString = MakeRefererString();
            ApplicationInstanceId = _appSettings.ApplicationInstanceId;
            // Analytics starts only when not suppressed; the code version is formatted as a
            // four-part version string.
            if (!supressAnalytics)
            {
                var codeVersion = GetCodeVersion().ToString(4);
                LogWriter.Info(string.Format("Setting up analytics [{0}] [{1}] [{2}] [{3}] [{4}]", codeVersion, _appSettings.ApplicationInstanceId, _appSettings.ProfileId, _envSettings.PlatformIdentifier, System.Environment.OSVersion.VersionString));
                Core.Analytics.AppClient.Initialise(codeVersion, _appSettings.ApplicationInstanceId, _appSettings.ProfileId, _envSettings.PlatformIdentifier,
                                                System.Environment.OSVersion.VersionString);

            }
            // The startup action is recorded whether or not analytics is suppressed.
            ActionManager.SaveCustomEventAction(CustomEvent.Startup);

            // One rate limit manager is shared by the datasource manager and both tracklist
            // managers, so their requests count against the same limits.
            var rateLimitManager = new Core.WebClientWrapper.RateLimitManager();
            var datasourceConfigList =TrackDatasourceConfiguration.TrackDatasourceConfigFactory.CreateDatasourceList(_appSettings, GetCodeVersion());
            
            LogWriter.Debug("Setting up more managers");
            _datasourceManager = new DatasourceManager(datasourceConfigList, _dataAccessManager, _appSettings, rateLimitManager);
            LogWriter.Debug("Setup datasource manager completed");

            _trackHistoryManager = new TrackHistoryManager(_dataAccessManager);

            // The playlist manager gets the track history manager; the shortlist manager gets null
            // in that slot, so only the playlist is tied to play history.
            _playlistManager = new TrackListManager(_configHelper, mediaPlayer, audioConverter, _trackHistoryManager, _configHelper.GetPlaylistStoragePath(),
                                                    TrackListType.Playlist, _datasourceManager, _dataAccessManager, _envSettings.PreloadDirectory, rateLimitManager);
            _shortlistManager = new TrackListManager(_configHelper, mediaPlayer, audioConverter, null, _configHelper.GetShortlistStoragePath(),
                                                    TrackListType.Shortlist, _datasourceManager, _dataAccessManager, _envSettings.PreloadDirectory, rateLimitManager);
            _filterManager = new FilterManager(_dataAccessManager);
            _updateManager = new UpdateManager(_configHelper, _envSettings);
            // The storage migrator takes every manager built above, so it has to be created last.
            _storageMigrator = new StorageMigrator(_configHelper, _dataAccessManager, _trackHistoryManager, _playlistManager,
                                                    _shortlistManager, _datasourceManager);

            LogWriter.Debug("Manager objects setup");

            SetupGeoLocation();

            LogWriter.Debug("Setting up event bindings");
            // setup event handlers
            _dataAccessManager.TracksLoadedToTracklistEvent += TracksLoadedToTrackList;
            _dataAccessManager.ShowMessageEvent += RaiseShowMessageEvent;

            _storageMigrator.MigrationProgressEvent += MigrateStorageProgressUpdate;

            _boundMediaPlayer.BufferingStartedEvent += MediaPlayerBufferingStartedHandler;
            _boundMediaPlayer.BufferingFinishedEvent += MediaPlayerBufferingFinishedHandler;

            // auto sync events
            AutoSyncManager.AutoSyncPollStarted += HandleAutoSyncPollStartedEvent;
            AutoSyncManager.AutoSyncPollFinished += HandleAutoSyncPollFinishedEvent;
            AutoSyncManager.AutoSyncPollError += HandleAutoSyncPollErrorEvent;
            AutoSyncManager.LocalQueueChanged += HandleAutoSyncLocalQueueChanged;
            AutoSyncManager.FullResyncStarted += HandleAutoSyncFullResyncStarted;
            AutoSyncManager.CollectFullSyncDataFinished += HandleAutoSyncCollectFullSyncDataFinished;

            _facebookManager.OpenWebDialogEvent += RaiseOpenWebDialogEvent;
            _facebookManager.AccessTokenExpiredEvent += HandleFacebookAccessTokenExpiredEvent;

            _playlistManager.NotificationMessageEvent += RaiseShowNotificationMessageEvent;

            FixManager.FixActionEvent += RaiseFixActionEvent;

            APICommon.ApiUtils.GetAccountDevicesEndedEvent += HandleGetAccountDevicesEndedEvent;

            _datasourceManager.AuthenticationError += HandleDatasourceManager_AuthenticationError;

            _playlistManager.NewTrackStartedPlayingEvent += HandleNewTrackStartedPlayingEvent;
            LogWriter.Debug("Event bindings setup");


            // setup timers
            _fastListenTimer = new System.Timers.Timer((1000 * _appSettings.iFastPreviewSeconds));
            _fastListenTimer.Elapsed += FastListenTimerTick;
            _fastListenTimer.Enabled = false;

            // A 100 ms timer that starts disabled.
            _playNextTrackTimer = new System.Timers.Timer((100));
            _playNextTrackTimer.Elapsed += PlayNextTrackTimerTick;
            _playNextTrackTimer.Enabled = false;

            // this is used by fast listen when replay current track option is on
            _replayCurrentTrackTimer = new System.Timers.Timer(100);
            _replayCurrentTrackTimer.Elapsed += ReplayCurrentTrackTimerTick;
            _replayCurrentTrackTimer.Enabled = false;

            // auto sync timer
            _autoSyncTimer = new System.Timers.Timer((1000 * environmentSettings.AutoSyncPollIntervalSeconds));
            _autoSyncTimer.Elapsed += AutoSyncTimerElapsed;
            _autoSyncTimer.Enabled = false;

            // busybox timer
            _housekeepingTimer = new System.Timers.Timer((1000 * HousekeepingPollIntervalSeconds));
            _housekeepingTimer.Elapsed += HousekeepingTimerElapsed;
            _housekeepingTimer.Enabled = true;

            RecalculatePlaylistSkipBuffer();

            LogWriter.Debug("Timers and buffer setup");

            //setup the find it on links
            _customFindItOnLinks.Add(new CustomFindItOnLink("SoundCloud", "http://soundcloud.com/search?q=", "__ARTIST__ __TITLE__"));
            _customFindItOnLinks.Add(new CustomFindItOnLink("YouTube", "http://www.youtube.com/results?filters=video&lclk=video&search_query=", "__ARTIST__ __TITLE__"));
            _customFindItOnLinks.Add(new CustomFindItOnLink("Google","https://www.google.co.uk/#q=", "__ARTIST__ __TITLE__"));


            //cleanup routines
            LogWriter.Debug("Cleaning up");
            ActionManager.CleanDeadActions(); // fire and forget

            // this will check if it should do it or not by itself
            AutoSyncManager.Cleanup();

            // TimeSpan.Days counts whole days only, so 29 days and 23 hours gives 29 and no
            // optimisation, while 30 days triggers it; the new date is set only on the settings
            // object in memory.
            if (((TimeSpan)(DateTime.Now - _appSettings.AppLastOptimised)).Days >= OptimiseAppEveryNoOfDays)
            {
                FireAppLoadEvent("Optimising..");

                LogWriter.Info("Optimising..");
                _dataAccessManager.OptimiseDatabase();
                _appSettings.AppLastOptimised = DateTime.Now;

                LogWriter.Debug("Finished optimising");
            }

            FireAppLoadEvent("Checking sources..");

            LogWriter.Debug("Checking sources");
            // Startup passes 0 here, while Housekeeping passes 1 to the same method.
            UpdateApplicationProfileAndFetchServerData(0);

            LogWriter.Debug("Checking api");
            DoSollavanLoginUsingAnyThirdPartyAPI();

            LogWriter.Debug("Checking support messages");
            // A chat user id is filled in only when none is stored and the chat service already
            // knows this instance id.
            if (string.IsNullOrEmpty(_appSettings.ChatUserId) && InAppMessaging.ChatManager.DoesUserExist(ApplicationInstanceId))
            {
                _appSettings.ChatUserId = InAppMessaging.ChatManager.GetSafeUserId(ApplicationInstanceId);
            }

            // Auto sync polling starts only if IsAutoSyncActive reports true; the timer was
            // created disabled.
            SetAutoSyncTimer(IsAutoSyncActive());
            CollectAndExposeDetailedVersionInformation();

            // Preloads are checked last, after the tracklist managers and their storage paths have
            // been set up.
            ValidatePreloads();

            LogWriter.Info("Setup complete");
        }

        public int GetNoOfTracksFromCursorByCurrentArtist()
        {
            return _playlistManager.GetNoOfTracksFromCursorByCurrentArtist();
        }

        #region Raise events

        /// <summary>
        /// Relays the playlist manager's new-track notification to this class's own subscribers.
        /// </summary>
        void HandleNewTrackStartedPlayingEvent()
        {
            RaiseNewTrackStartedPlayingEvent();
        }

        /// <summary>
        /// Each Raise method checks for subscribers and then calls them on the current thread, so a
        /// slow UI handler delays the code that raised the event.
        /// </summary>
        void RaiseNewTrackStartedPlayingEvent()
        {
            if (NewTrackStartedPlayingEvent != null)
            {
                NewTrackStartedPlayingEvent();
            }
        }
      
        void RaiseFetchFinishedEvent(bool tracksWereAdded)
        {
            if (FetchFinishedEvent != null)
            {
                FetchFinishedEvent(tracksWereAdded);
            }
        }

        void RaiseTrackLikedEvent(DLL_Track track)
        {
            if (TrackLikedEvent != null)
            {
                TrackLikedEvent(track);
            }
        }

        void RaiseTrackUpdatedEvent(DLL_Track track, TrackListType list)
        {
            if (TrackUpdatedEvent != null)
            {
                TrackUpdatedEvent(track, list);
            }
        }

        void RaiseTracklistClearedEvent(TrackListType type)
        {
            if (TrackListClearedEvent != null)
            {
                // Passes this instance as the sender, unlike most other events here.
                TrackListClearedEvent(this, type);
            }
        }

        internal void RaiseTracksAddedToPlaylistEvent(List<DLL_Track> tracksAdded)
        {
            if (TracksAddedToPlaylistEvent != null)
            {
                TracksAddedToPlaylistEvent(tracksAdded);
            }
        }

        void RaiseTracksRemovedFromPlaylistEvent(List<DLL_Track> tracksRemoved)
        {
            if (TracksRemovedFromPlaylistEvent != null)
            {
                TracksRemovedFromPlaylistEvent(tracksRemoved);
            }
        }

        void RaiseTracksUpdatedOnPlaylistEvent(List<DLL_Track> tracksUpdated)
        {
            if (TracksUpdatedOnPlaylistEvent != null)
            {
                TracksUpdatedOnPlaylistEvent(tracksUpdated);
            }
        }

        void RaiseTracksUpdatedOnShortlistEvent(List<DLL_Track> tracksUpdated)
        {
            if (TracksUpdatedOnShortlistEvent != null)
            {
                TracksUpdatedOnShortlistEvent(tracksUpdated);
            }
        }

        internal void RaiseUpdatePlaylistUIEvent()
        {
            if (UpdatePlaylistUIEvent != null)
            {
                UpdatePlaylistUIEvent();
            }
        }

        internal void RaiseUpdateShortlistUIEvent()
        {
            if (UpdateShortlistUIEvent != null)
            {
                UpdateShortlistUIEvent();
            }
        }

        /// <summary>
        /// Shown when an action needs every track on the lists but the file type filter is hiding
        /// some of them.
        /// </summary>
        public void RaiseTracksAreInViewMessage()
        {
            RaiseShowMessageEvent("Tracks in view", "Not all tracks are being shown on the lists, please switch to showing all types before doing this.", MessageType.Exclamation, MessageButtons.Ok);
        }
        #endregion

        public bool HasExtendedPermissions()
        {
            return SollavanApiLoginManager.HasExtendedPermissions;
        }

        /// <summary>
        /// Only the first authentication error for a given source label produces a message; later
        /// errors for that source stay silent until the shown list is cleared.
        /// </summary>
        void HandleDatasourceManager_AuthenticationError(string sourceLabel)
        {
            if (DatasourceAuthenticationErrorShouldBeShown(sourceLabel))
            {
                RaiseShowMessageEvent("Source Authentication Error", "Failed authenticating with " + sourceLabel + ", please check your connection or the credentials in your settings", MessageType.Error, MessageButtons.Ok);
            }
        }

        /// <summary>
        /// Checks and records in one step: the first call for "SourceA" adds it and returns true,
        /// and a second call returns false.
        /// </summary>
        private bool DatasourceAuthenticationErrorShouldBeShown(string sourceLabel)
        {
            if(_authenticationErrorsShown.Contains(sourceLabel) == false)
            {
                _authenticationErrorsShown.Add(sourceLabel);
                return true;
            }

            return false;
        }

        private void ClearDatasourceAuthenticationErrorShownList()
        {
            _authenticationErrorsShown.Clear();
        }
     

        /// <summary>
        /// Once the full sync data has been collected, the sync itself is run straight away.
        /// </summary>
        void HandleAutoSyncCollectFullSyncDataFinished()
        {
            DoAutoSync();
        }

        // ripped this bit out so that the forms can just display credentials as they are without needing a login object attached
        public PublicCredentialModel GetManagedCredentialsData(string walletKey)
        {
            var credentials = CredentialsManager.GetCredentials(walletKey);           
            var wallet = CredentialsManager.GetWalletInfo(walletKey);

            if (wallet != null)
            {
                string username = string.Empty;
                if (credentials != null && credentials.HasCredentials())
                    username = credentials.Username;

                return new PublicCredentialModel(walletKey, wallet, username);
            }
            
            return null;
        }

        /// <summary>
        /// Nothing is stored if any of the three values is null or empty, so credentials can't be
        /// cleared through this method; RemoveManagedCredentials handles removal.
        /// </summary>
        public void UpdateManagedCredentials(string walletKey, string username, string password)
        {
            if (string.IsNullOrEmpty(walletKey) == false && string.IsNullOrEmpty(username) == false && string.IsNullOrEmpty(password) == false)
            {
                CredentialsManager.UpdateCredentials(walletKey, username, password);
            }
        }

        public void RemoveManagedCredentials(string walletKey)
        {
            if (string.IsNullOrEmpty(walletKey) == false)
            {
                CredentialsManager.RemoveCredentials(walletKey);
            }
        }

        // device management
        public event GetAccountDevicesEndedEventHandler GetAccountDevicesEndedEvent;

        /// <summary>
        /// Devices are sorted newest first by LastUsed, changing the list in place, and only when
        /// someone is subscribed; with no subscriber the result is dropped.
        /// </summary>
        void HandleGetAccountDevicesEndedEvent(int code, List<ProfileDevicesDataModel> devices)
        {
            if (GetAccountDevicesEndedEvent != null)
            {
                devices.Sort(delegate(ProfileDevicesDataModel c1, ProfileDevicesDataModel c2)
                {
                    return c2.LastUsed.CompareTo(c1.LastUsed);
                });

                GetAccountDevicesEndedEvent(code, devices);
            }
        }

        /// <summary>
        /// Nothing is requested unless connected; the results arrive later through
        /// HandleGetAccountDevicesEndedEvent.
        /// </summary>
        public void GetAccountDevices()
        {
            if(IsConnectedToSollavanAPI(false))
            {
                APICommon.ApiUtils.GetAccountDevicesData(_appSettings.ProfileId, _appSettings.ApplicationInstanceId);
            }
        }

        /// <summary>
        /// Returns false both when not connected and when the API removal fails, so callers can't
        /// tell the two apart.
        /// </summary>
        public bool RemoveDeviceFromAccount(string appInstanceId)
        {
            // can't remove the device if we're not online
            if(IsConnectedToSollavanAPI(true))
            {
                if (APICommon.ApiUtils.RemoveDeviceFromAccount(_appSettings.ProfileId, appInstanceId))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Refuses an empty code or a request made while a background job is running; true means
        /// the fix job was started, not that the fix succeeded.
        /// </summary>
        public bool ApplyFix(string code)
        {
            if(!string.IsNullOrEmpty(code) && !BackgroundJobManager.IsProcessing())
            {
                BackgroundJobManager.StartJob(() =>
                    {
                        FixManager.PerformApplyFix(code, this);
                    }, "PerformApplyFix", "Applying fix..", true);

                return true;
            }

            return false;
        }

        void RaiseFixActionEvent(FixActionCode code, string message)
        {
            if(FixActionEvent != null) FixActionEvent(code, message);
        }

        /// <summary>
        /// The request is ignored without any message while a background job is running; the search
        /// uses the artist alone.
        /// </summary>
        public void GetMoreByArtist(string artist)
        {
            if (!BackgroundJobManager.IsProcessing())
            {
                Core.Analytics.AppClient.SendEvent(Core.Analytics.Event.GetMoreByArtist);
                DoSearchForTracks(new SearchCriteria(artist, null, false), false);
            }
        }

        /// <summary>
        /// Like GetMoreByArtist, it is ignored while a job runs; here the search uses the
        /// publishing label only.
        /// </summary>
        public void GetMoreByPublishingLabel(string publishingLabel)
        {
            if (!BackgroundJobManager.IsProcessing())
            {
                Core.Analytics.AppClient.SendEvent(Core.Analytics.Event.GetMoreByPublishingLabel);
                DoSearchForTracks(new SearchCriteria(null, null, publishingLabel, false), false);
            }
        }

        /// <summary>
        /// Does nothing until data access is initialised; calledFromShutdown adds the shutdown
        /// analytics event and chooses heavier preload and cover art cleanup than the periodic run.
        /// Track history and legacy paths are cleaned up on both paths.
        /// </summary>
        public void Housekeeping(bool calledFromShutdown = false)
        {
            LogWriter.Warn($"Housekeeping() calledFromShutdown[{calledFromShutdown}]");
            if(DataAccessManager.IsInitialised)
            {
                if(calledFromShutdown)
                {
                    Core.Analytics.AppClient.SendEvent(Core.Analytics.Event.Shutdown);
                }

                // Passes 1 to the same refresh that startup calls with 0, on both the periodic and
                // the shutdown path.
                UpdateApplicationProfileAndFetchServerData(1);

                // old low impact housekeeping for periodic tasks
                if (!calledFromShutdown)
                {
                    // clean up preloads (at startup only remove non-keeper preloads),
                    // don't cleanup cover art at this time - because cover art may be needed for preloads
                    // which we're about to keep ie. current & next
                    CleanupPreloads(0, -1);

                    // and don't cleanup cover art!  - see previous comment!
                    CleanupCoverArt(0, -1);
                }
                else
                {
                    // more intensive clean up routines only on shutdown

                    // clean up preloads (remove 70% of non-keeper preloads)
                    CleanupPreloads(70, 20);

                    // clean up cover art (remove 10% of non-keeper preloads)
                    CleanupCoverArt(10, 90);
                }

                // housekeeping for play history cull based on setting
                _trackHistoryManager.CleanupTrackHistory();

                // clean up evidence of legacy preload/cover art paths
                CleanupLegacyPaths();
            }
        }
    }
}
