using Core;
using Core.SyncLogic;
using System.Collections.Generic;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Sollavan
{
    /// <summary>
    /// Fixed Windows settings. Every value is a constant or is resolved once by a field initializer
    /// when an instance is built, so changes to the environment after construction are not seen.
    /// </summary>
    public class EnvironmentSettings : IEnvironmentSettings
    {
        //COSMETIC GENERAL SETTINGS
        private const string _platformIdentifier = "WIN";
        private const string _latestVersionUrl = "http://www.product-updates.example/software/windows/latest.txt";
        private const string _latestPackageUrl = "http://www.product-updates.example/software/windows/full/Sollavan.exe";

        //Because we want apps to share a database we fix these values
        private const string TechnicalApplicationIdentifier = "ZENRIVEXSollavan";
        private const string FriendlyApplicationIdentifier = "Sollavan";

        private const int _maxTracklistItems = 30000;
        private const int _maxSearchResults = 10000;
        private const int _minDiskSpaceAllowedInMB = 500;
        private const int _exchangeRateStaleThesholdDays = 60; // number of days that a stored exchange rate is considered valid (to ensure rate is updated regularly)
        /// <summary>
        /// Together with the minimum below, this gives an allowed range of 1 to 90 days inclusive.
        /// </summary>
        private const int _maxGetLatestDays = 90;
        private const int _minGetLatestDays = 1;

        /// <summary>
        /// The name is fixed, so each update download goes to the same temp file and replaces the
        /// previous one.
        /// </summary>
        private readonly string _tempAppUpdateFilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Setup.exe");
        private readonly string _coverArtDirectory = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "CoverArtCache");
        /// <summary>
        /// Only builds the path; this class does not create the directory.
        /// </summary>
        private readonly string _preloadDirectory = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Sollavan", "Preload");

        /// <summary>
        /// The same list instance is returned on every get, so any caller that edits it changes it
        /// for every other user of this object.
        /// </summary>
        private readonly List<LockedAppSetting> _lockedAppSettings = new List<LockedAppSetting>();
        /// <summary>
        /// Changing the technical identifier moves this folder, and data already stored under the
        /// old folder is no longer found.
        /// </summary>
        private readonly string _applicationDataPath = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), TechnicalApplicationIdentifier);
        /// <summary>
        /// Taken from the location of the executing assembly, so it follows wherever the binaries
        /// are run from.
        /// </summary>
        private readonly string _applicationInstallPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        private readonly string _applicationReportPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        private readonly string _synchPackageTempLocation = System.IO.Path.GetTempPath();

        //Automatic Syncing
        private const bool _overrideOfflineContentRightsRestriction = true;
        private const int _sendHistoryBatchAmount = 500;
        private const int _maxTracksInBatchAmount = 250; // number of tracks that will be synced in one command
        private const int _actionExpiryDays = 60;        // after this number of days a command will not get retried anymore
        private const int _autoSyncPollIntervalSeconds = 60; // interval in seconds between checks for commands in the server
        /// <summary>
        /// At most 50 actions are taken per poll, with one poll every 60 seconds.
        /// </summary>
        private const int _autoSyncPollMaxActionsPerBatch = 50;
        private const bool _concurrentDatabaseCalls = true;
        /// <summary>
        /// The same instance is returned on every get, so a caller's edits affect everyone; the
        /// order is Network first, then Filesystem.
        /// </summary>
        private readonly List<SyncTransferMethod> _syncTransferMethods = new List<SyncTransferMethod>() { SyncTransferMethod.Network, SyncTransferMethod.Filesystem };
       

        public bool OverrideOfflineContentRightsRestriction
        {
            get { return _overrideOfflineContentRightsRestriction; }
        }
        public bool ConcurrentDatabaseCalls
        {
            get { return _concurrentDatabaseCalls; }
        }
        public string CoverArtDirectory
        {
            get { return _coverArtDirectory; }
        }
        public string PreloadDirectory
        {
            get { return _preloadDirectory; }
        }
        public List<LockedAppSetting> LockedAppSettings
        {
            get { return _lockedAppSettings; }
        }
        public string PlatformIdentifier
        {
            get { return _platformIdentifier; }
        }
        public string LatestVersionUrl
        {
            get { return _latestVersionUrl; }
        }
        public string LatestPackageUrl
        {
            get { return _latestPackageUrl; }
        }
        public string TempAppUpdateFilePath
        {
            get { return _tempAppUpdateFilePath; }
        }
        public string ApplicationDataPath
        {
            get { return _applicationDataPath; }
        }
        public string ApplicationInstallPath
        {
            get { return _applicationInstallPath; }
        }
        public string ApplicationReportPath
        {
            get { return _applicationReportPath; }
        }
        public string SynchPackageTempLocation
        {
            get { return _synchPackageTempLocation; }
        }

        public List<SyncTransferMethod> SyncTransferMethods
        {
            get { return _syncTransferMethods; }
        }
        public int MaxTracklistItems
        {
            get { return _maxTracklistItems; }
        }
        public int MaxSearchResults
        {
            get { return _maxSearchResults; }
        }
        public int MinDiskSpaceAllowedInMB
        {
            get { return _minDiskSpaceAllowedInMB; }
        }
        public int ExchangeRateStaleThesholdDays
        {
            get { return _exchangeRateStaleThesholdDays; }
        }
        public int MaxGetLatestDays
        {
            get { return _maxGetLatestDays; }
        }
        public int MinGetLatestDays
        {
            get { return _minGetLatestDays; }
        }
        public int AutoSyncSendHistoryBatchAmount
        {
            get { return _sendHistoryBatchAmount; }
        }
        public int AutoSyncMaxTracksInBatchAmount
        {
            get { return _maxTracksInBatchAmount; }
        }
        public int AutoSyncActionExpiryDays
        {
            get { return _actionExpiryDays; }
        }
        public int AutoSyncPollIntervalSeconds
        {
            get { return _autoSyncPollIntervalSeconds; }
        }
        public int AutoSyncPollMaxActionsPerBatch
        {
            get { return _autoSyncPollMaxActionsPerBatch; }
        }

        private List<string> _legacyCleanupPaths;
        public List<string> LegacyCleanupPaths 
        {
            get { return _legacyCleanupPaths; }
        }

        public EnvironmentSettings()
        {
        }
    }
}
