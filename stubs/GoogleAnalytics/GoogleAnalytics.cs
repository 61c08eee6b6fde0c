// Stand-in for Plugin.GoogleAnalytics: builds the tracker from its config; the tracker records hits in memory and sends nothing.
using Plugin.GoogleAnalytics.Abstractions;

namespace Plugin.GoogleAnalytics
{
    public class GoogleAnalytics
    {
        private static readonly GoogleAnalytics Instance = new GoogleAnalytics();

        public static GoogleAnalytics Current
        {
            get { return Instance; }
        }

        public TrackerConfig Config { get; private set; }
        public ITracker Tracker { get; private set; }

        private GoogleAnalytics()
        {
            Config = new TrackerConfig();
        }

        /// <summary>
        /// Builds the tracker from the config's values and records the start message as the
        /// session's first hit; there is no tracker before this.
        /// </summary>
        public void InitTracker()
        {
            Tracker = new Tracker();
            Tracker.TrackingId = Config.TrackingId;
            Tracker.AppId = Config.AppId;
            Tracker.AppName = Config.AppName;
            Tracker.AppVersion = Config.AppVersion;
            Tracker.AppInstallerId = Config.AppInstallerId;

            if (!string.IsNullOrEmpty(Config.StartMessage))
            {
                ((Tracker)Tracker).SendSessionStart(Config.StartMessage);
            }
        }
    }
}
