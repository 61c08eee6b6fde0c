/*
 * Wraps the Google Analytics plugin's shared tracker for app telemetry. Initialise fills in the
 * tracker config, starts the tracker, then sets its data source and user id. The _initialised flag
 * it sets gates every send, so screen views and events sent before Initialise are silently
 * dropped. Every event goes under one fixed category, and Event and Screen values are sent as
 * their ToString text. Unhandled exceptions are always logged but reach the tracker only after
 * initialisation.
 */
using Plugin.GoogleAnalytics;

namespace Core.Analytics
{
    public static class AppClient
    {
        #region Fields
        private static readonly log4net.ILog LogWriter = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set only by Initialise and never reset. While false, ViewScreen, SendEvent and both
        /// SendEventWithValue overloads return without sending, and ReportUnhandledException only
        /// logs.
        /// </summary>
        private static bool _initialised = false;
        private const string TrackingId = "UA-00000000-0";
        private const string AppId = "SollavanApp";
        private const string AppName = "Sollavan";
        /// <summary>
        /// Category passed with every event this class sends; the Event value becomes the action.
        /// </summary>
        private const string DefaultEventCategory = "App";
        #endregion

        #region Methods
        /// <summary>
        /// Config properties are assigned before InitTracker is called, and DataSource and UserId
        /// are set on the Tracker it exposes afterwards.
        /// </summary>
        public static void Initialise(string appVersion, string appInstanceId, int profileId, string platform, string operatingSystem)
        {
            LogWriter.Debug("Initialising");

            GoogleAnalytics.Current.Config.TrackingId = TrackingId;
            GoogleAnalytics.Current.Config.AppId = AppId;
            GoogleAnalytics.Current.Config.AppName = AppName;
            GoogleAnalytics.Current.Config.AppVersion = appVersion;
            GoogleAnalytics.Current.Config.AppInstallerId = appInstanceId;
            GoogleAnalytics.Current.Config.StartMessage = "Startup";

            GoogleAnalytics.Current.InitTracker();

            GoogleAnalytics.Current.Tracker.DataSource = "app";

            // A profileId of -1 or lower leaves UserId unset; for example 42 sets UserId to "42",
            // while -1 sets nothing.
            if (profileId > -1)
            {
                GoogleAnalytics.Current.Tracker.UserId = profileId.ToString();
            }

            // The flag is set only after the tracker has been created, so send methods called
            // earlier do nothing.
            _initialised = true;

            Plugin.GoogleAnalytics.Abstractions.ITracker tracker = GoogleAnalytics.Current.Tracker;

            // Values are read back from the tracker rather than from the constants, so the log
            // shows what the tracker actually holds.
            LogWriter.Warn("Initialised: TrackingId[" + tracker.TrackingId + "] AppId[" + tracker.AppId + "] AppName[" + tracker.AppName + "] AppVersion[" + tracker.AppVersion + "] AppInstallerId[" + tracker.AppInstallerId + "] Datasource[" + tracker.DataSource + "] UserAgentOverride[" +tracker.UserAgentOverride + "] UserId[" + tracker.UserId + "]");
        }

        public static void ViewScreen(Screen screenViewed)
        {
            if (!_initialised) return;

            // The name sent is the enum member's text, so a Screen value named Home is sent as
            // "Home".
            string screenName = screenViewed.ToString();

            LogWriter.Debug("View screen [" + screenName + "]");

            GoogleAnalytics.Current.Tracker.SendView(screenName);
        }

        public static void SendEvent(Event action, string label = null)
        {
            if (!_initialised) return;
            // A null or empty label picks the SendEvent overload with no label argument.
            if (!string.IsNullOrEmpty(label))
            {
                LogWriter.Debug(string.Format("Send event Category[{0}] Action[{1}] Label[{2}]", DefaultEventCategory, action, label));
                GoogleAnalytics.Current.Tracker.SendEvent(DefaultEventCategory, action.ToString(), label);
            }
            else
            {
                LogWriter.Debug(string.Format("Send event Category[{0}] Action[{1}]", DefaultEventCategory, action));
                GoogleAnalytics.Current.Tracker.SendEvent(DefaultEventCategory, action.ToString());
            }
        }

        public static void SendEventWithValue(Event action, string label, int value)
        {
            if (!_initialised) return;

            LogWriter.Debug(string.Format("Send event Category[{0}] Action[{1}] Label[{2}] Value[{3}]", DefaultEventCategory, action, label, value));
            GoogleAnalytics.Current.Tracker.SendEvent(DefaultEventCategory, action.ToString(), label, value);
        }

        /// <summary>
        /// Sends a valued event with no label: null is passed as the label, while the log line
        /// shows NULL-LABEL in its place.
        /// </summary>
        public static void SendEventWithValue(Event action, int value)
        {
            if (!_initialised) return;

            LogWriter.Debug(string.Format("Send event Category[{0}] Action[{1}] Label[NULL-LABEL] Value[{2}]", DefaultEventCategory, action, value));
            GoogleAnalytics.Current.Tracker.SendEvent(DefaultEventCategory, action.ToString(), null, value);
        }

        /// <summary>
        /// The exception is logged at warn level even before Initialise, but it is passed to
        /// SendException, with the flag argument true, only once initialised.
        /// </summary>
        public static void ReportUnhandledException(System.Exception exception)
        {
            LogWriter.Warn(string.Format("ReportUnhandledException initialised[{0}] exception[{1}]", _initialised, exception.Message), exception);

            if (_initialised)
            {
                GoogleAnalytics.Current.Tracker.SendException(exception, true);
            }
        }
        #endregion
    }
}
