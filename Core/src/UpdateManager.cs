/*
 * Compares a remote version string with the running assembly's version and starts a downloaded
 * installer when asked. The constructor reads the installer path and the version and package URLs
 * from the environment settings. UpdateIsAvailable fetches the version text through a
 * ContentFetcher and compares it in AvailableVersionIsUpgrade. PrepareUpdate can replace the
 * installer path before InstallUpdate starts it, so whichever path was set last is the one run.
 */
using System;
using System.Reflection;
using System.Text;
using APICommon.Common;
using log4net;

namespace Core
{
    public class UpdateManager
    {
        protected ConfigurationHelper ConfigHelper;
        private readonly ContentFetcher _contentFetcher;
        private readonly ErrorHandler _errorHandler;
        private readonly Version _currentVersion;
        /// <summary>
        /// Static, so each new UpdateManager overwrites it with its own settings' package URL for
        /// all callers.
        /// </summary>
        public static string PackageUrl;
        /// <summary>
        /// Set only after a version fetch succeeds; a failed fetch leaves it unchanged.
        /// </summary>
        private bool _versionChecked;
        public string UpdateTargetFileSystemPath;
        private readonly IEnvironmentSettings _envSettings;
        protected static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public UpdateManager(ConfigurationHelper setConfigurationHelper, IEnvironmentSettings envSettings)
        {
            this.ConfigHelper = setConfigurationHelper;
            this._envSettings = envSettings;
            this.UpdateTargetFileSystemPath = this._envSettings.TempAppUpdateFilePath;
            PackageUrl = this._envSettings.LatestPackageUrl;
            _contentFetcher = new ContentFetcher(ConfigurationHelper.sConfigurationPath, false, Encoding.UTF8);
            _contentFetcher.SetWarnOnConnectError(false);
            _errorHandler = new ErrorHandler(LogWriter);
            // The running assembly's version is the baseline that the fetched version must exceed.
            _currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
            LogWriter.Debug("UpdateManager initialised");
            LogWriter.Debug("Current version [" + _currentVersion + "]");
        }
        public bool IsVersionChecked()
        {
            return _versionChecked;
        }
        /// <summary>
        /// Returns null when the installer process was started, and a message for the user when
        /// starting it threw; it does not wait for the installer to finish.
        /// </summary>
        public string InstallUpdate()
        {
            try
            {
                LogWriter.Debug("Starting update process from file [" + UpdateTargetFileSystemPath + "]");
                System.Diagnostics.Process.Start(UpdateTargetFileSystemPath);
            }
            catch (Exception ex)
            {
				LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex, String.Format("Failed executing the installer [{0}]", UpdateTargetFileSystemPath), false));
                return String.Format("Failed executing the update installer, you can try running it manually from:\n{0}", UpdateTargetFileSystemPath);
            }
            return null;
        }
        public bool UpdateIsAvailable()
        {
            string content;
            try
            {
                LogWriter.Debug("Getting latest version information from [" + _envSettings.LatestVersionUrl + "]..");

                content = _contentFetcher.GetContent(_envSettings.LatestVersionUrl);
                LogWriter.Debug("Data[" + content + "]");

                this._versionChecked = true;
            }
            catch (ContentFetchException e)
            {
                // Logged here, then rethrown so the caller decides how to report the failure;
                // other exception types are not caught here.
                _errorHandler.CaptureExceptionInfo(e, "Latest version query failed");
                throw;
            }
            if(AvailableVersionIsUpgrade(_currentVersion, content))
            {
                LogWriter.Debug("Update IS available");
                return true;
            }
            LogWriter.Debug("No update available");
            return false;
        }
        private static bool AvailableVersionIsUpgrade(Version currentVersion, string availableVersionString)
        {
            currentVersion = Utils.EnsureVersionIsComplete(currentVersion);
            LogWriter.Debug(String.Format("Current Version[{0}]", currentVersion));
            Version availableVersion = Utils.EnsureVersionIsComplete(StringHelper.ConvertVersionString(availableVersionString));
            LogWriter.Debug(String.Format("Available Version[{0}]", availableVersion));
            bool result = availableVersion != null && availableVersion.CompareTo(currentVersion) > 0;
            LogWriter.Debug(String.Format("AvailableIsUpgrade[{0}]", result));
            return result;
        }
        public bool IsUpdateSaveLocationValid(string targetFilePath)
        {
            LogWriter.Debug("Checking update location is valid [" + targetFilePath + "]..");
            // Only checks that the path is absolute, so C:\Temp\setup.exe passes and setup.exe
            // fails; whether the folder exists is not checked.
            if (!System.IO.Path.IsPathRooted(targetFilePath))
            {
                LogWriter.Debug("Path NOT rooted");
                return false;
            }
            LogWriter.Debug("IS valid");
            return true;
        }
        public void PrepareUpdate(string targetFilesystemPath)
        {
            // Must be called before InstallUpdate to run a file other than the one named in the
            // environment settings.
            UpdateTargetFileSystemPath = targetFilesystemPath;
        }
    }
}
