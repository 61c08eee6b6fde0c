// Stand-in for Plugin.GoogleAnalytics.Abstractions: the tracker's config and a tracker that keeps its hits in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Plugin.GoogleAnalytics.Abstractions
{
    public class TrackerConfig
    {
        public string TrackingId { get; set; }
        public string AppId { get; set; }
        public string AppName { get; set; }
        public string AppVersion { get; set; }
        public string AppInstallerId { get; set; }
        public string StartMessage { get; set; }
    }

    public interface ITracker
    {
        string TrackingId { get; set; }
        string AppId { get; set; }
        string AppName { get; set; }
        string AppVersion { get; set; }
        string AppInstallerId { get; set; }
        string DataSource { get; set; }
        string UserAgentOverride { get; set; }
        string UserId { get; set; }

        /// <summary>Every hit given so far, as measurement-protocol parameters, oldest first.</summary>
        IList<IDictionary<string, string>> Hits { get; }

        void SendView(string screenName);
        void SendEvent(string category, string action, string label = null, long? value = null);
        void SendException(Exception exception, bool isFatal);
    }

    public class Tracker : ITracker
    {
        private readonly List<IDictionary<string, string>> _hits = new List<IDictionary<string, string>>();

        public string TrackingId { get; set; }
        public string AppId { get; set; }
        public string AppName { get; set; }
        public string AppVersion { get; set; }
        public string AppInstallerId { get; set; }
        public string DataSource { get; set; }
        public string UserAgentOverride { get; set; }
        public string UserId { get; set; }

        public IList<IDictionary<string, string>> Hits
        {
            get
            {
                lock (_hits)
                {
                    return _hits.ToList().AsReadOnly();
                }
            }
        }

        public void SendView(string screenName)
        {
            Record("screenview", new Dictionary<string, string> { { "cd", screenName } });
        }

        public void SendEvent(string category, string action, string label = null, long? value = null)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string> { { "ec", category }, { "ea", action } };
            if (label != null)
            {
                parameters.Add("el", label);
            }
            if (value.HasValue)
            {
                parameters.Add("ev", value.Value.ToString());
            }

            Record("event", parameters);
        }

        public void SendException(Exception exception, bool isFatal)
        {
            Record("exception", new Dictionary<string, string> { { "exd", exception.GetType().Name + ": " + exception.Message }, { "exf", isFatal ? "1" : "0" } });
        }

        internal void SendSessionStart(string screenName)
        {
            Record("screenview", new Dictionary<string, string> { { "cd", screenName }, { "sc", "start" } });
        }

        /// <summary>
        /// Hits are only appended to this in-memory list and nothing goes over the network, unlike
        /// the plugin's tracker, which sends each hit to Google Analytics.
        /// </summary>
        private void Record(string hitType, Dictionary<string, string> parameters)
        {
            Dictionary<string, string> hit = new Dictionary<string, string>
            {
                { "v", "1" },
                { "t", hitType },
                { "tid", TrackingId },
                { "an", AppName },
                { "aid", AppId },
                { "av", AppVersion },
                { "aiid", AppInstallerId },
                { "ds", DataSource },
                { "uid", UserId },
                { "ua", UserAgentOverride }
            };
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                hit[parameter.Key] = parameter.Value;
            }

            lock (_hits)
            {
                _hits.Add(hit);
            }
        }
    }
}
