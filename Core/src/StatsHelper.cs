/*
 * Collects statistics for display from the ApplicationLogic registered through SetAppLogic:
 * listening-history counts and dates, the last auto-sync time, and per-datasource last fetch times
 * with readable labels. The history getters return 0 or DateTime.MinValue when no application is
 * set, but GetLastAutoSyncTime dereferences it, so SetAppLogic must come first.
 * GetLastFetchTimesData also clears fetch times older than the retention limit as a side effect.
 */
using System;
using System.Collections.Generic;

using log4net;
using log4net.Config;
using System.Reflection;
using Core;

namespace Core
{
    public static class StatsHelper
    {
        static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static ApplicationLogic _sollavanApp;

        private static Dictionary<string, string> _availableGenreData;

        internal static void SetAppLogic(ApplicationLogic appLogic)
        {
            _sollavanApp = appLogic;
        }

        /// <summary>
        /// Compares calendar dates only, so a time late yesterday gives "1 days" even if it was
        /// under 24 hours ago; a future date gives a negative count.
        /// </summary>
        public static string GetFriendlyAgeString(DateTime date)
        {
            // Amount in days:-
            int dateDiffInDays = Convert.ToInt32((DateTime.Now.Date - date.Date).TotalDays);

            return dateDiffInDays.ToString() + " days";
        }

        public static ListeningHistoryStatData GetListenHistoryData()
        {
            return new ListeningHistoryStatData(GetListenedTrackCount(), GetOldestHistoryTrackDate(), GetMostRecentHistoryTrackDate());
        }

        private static int GetListenedTrackCount()
        {
            if (_sollavanApp == null) return 0;

            return _sollavanApp.GetTrackHistoryManager().GetListenedTrackCount();
        }

        private static DateTime GetOldestHistoryTrackDate()
        {
            if (_sollavanApp == null) return DateTime.MinValue;

            return _sollavanApp.GetTrackHistoryManager().GetOldestHistoryTrackDate();
        }

        private static DateTime GetMostRecentHistoryTrackDate()
        {
            if (_sollavanApp == null) return DateTime.MinValue;

            return _sollavanApp.GetTrackHistoryManager().GetMostRecentHistoryTrackDate();
        }

        public static DateTime GetLastAutoSyncTime()
        {
            return _sollavanApp.GetApplicationSettings().LastAutoSync;
        }

        private static void ClearAllLastFetchTimes()
        {
            _sollavanApp.GetDatasourceManager().ClearLastFetchTimes();
        }

        private static void ClearLastFetchTime(string key)
        {
            _sollavanApp.GetDatasourceManager().ClearLastFetchTime(key);
        }

        /// <summary>
        /// Builds the list of last fetch times, newest first, and skips keys that produce an empty
        /// label. Entries older than CommonSettings.DaysToRetainLastFetchTimes are left out; their
        /// keys are gathered and cleared through the datasource manager after the loop ends.
        /// Without an application the result is an empty list.
        /// </summary>
        public static List<LastFetchTimeStatData> GetLastFetchTimesData()
        {
            List<LastFetchTimeStatData> lastFetchTimes = new List<LastFetchTimeStatData>();

            if (_sollavanApp != null)
            {
                _availableGenreData = _sollavanApp.GetAvailableGenreDataForAllDatasources();

                List<string> expiredKeys = new List<string>();
                foreach (KeyValuePair<string, DateTime> apiKeyAndLastSearchDate in _sollavanApp.GetDataSourceLastFetchTimes())
                {
                    // Fractional days elapsed since the fetch: 36 hours gives 1.5.
                    double daysOverMax = (DateTime.Now - apiKeyAndLastSearchDate.Value).TotalDays;
                    if (daysOverMax > APICommon.Common.CommonSettings.DaysToRetainLastFetchTimes)
                    {
                        expiredKeys.Add(apiKeyAndLastSearchDate.Key);
                        continue;
                    }
                    string friendlyKey = MassageLastFetchKey(apiKeyAndLastSearchDate.Key);

                    if (friendlyKey.Length > 0)
                    {
                        LastFetchTimeStatData lastFetchItem = new LastFetchTimeStatData(apiKeyAndLastSearchDate.Key, friendlyKey, apiKeyAndLastSearchDate.Value);
                        if (!lastFetchTimes.Contains(lastFetchItem))
                        {
                            lastFetchTimes.Add(lastFetchItem);
                        }
                    }
                }

                foreach (string key in expiredKeys)
                {
                    ClearLastFetchTime(key);
                }
            }

            // Descending order on last fetch date
            lastFetchTimes.Sort(
                delegate(LastFetchTimeStatData food1, LastFetchTimeStatData food2)
                {
                    return food2.LastFetchDate.CompareTo(food1.LastFetchDate);
                }
            );

            return lastFetchTimes;
        }

        private static string MassageLastFetchKey(string rawKey)
        {
            string friendlyName = rawKey.Replace("Include", ""); // Filter out old style "include/" and "exclude/" prefixes
            friendlyName = friendlyName.Replace("Exclude", "");

            friendlyName = friendlyName.Replace("http://", "");
            friendlyName = friendlyName.Replace("https://", "");

            string[] subtractable = { "www.", "api." };
            foreach (string s in subtractable)
            {
                if (friendlyName.StartsWith(s)) friendlyName = friendlyName.Substring(s.Length);
            }

            // Grab the hostname
            int pathIndex = friendlyName.IndexOf('/');
            if (pathIndex > -1)
            {
                string path = friendlyName.Substring(pathIndex);
                
                friendlyName = friendlyName.Substring(0, pathIndex);

                // The datasource is found by the stripped host, while the genre is searched for in
                // the untouched raw key.
                TrackDatasource associatedLinkSourceDatasource = _sollavanApp.GetDatasourceManager().GetRegisteredDatasourceByDomain(friendlyName);
                if (associatedLinkSourceDatasource != null)
                {
                    string genreName = associatedLinkSourceDatasource.GetGenreNameFromValueContainedInString(rawKey);
                    if (!String.IsNullOrEmpty(genreName))
                    {
                        friendlyName = friendlyName + " (" + genreName + ")";
                    }

                    if (associatedLinkSourceDatasource.GetName().Equals("What People Play") && rawKey.Contains("/stems/"))
                    {
                        friendlyName += " (Stems)";
                    }
                }
            }

            return friendlyName;
        }

    }

    /// <summary>
    /// Immutable snapshot returned by GetListenHistoryData; its dates are DateTime.MinValue when no
    /// application is set.
    /// </summary>
    public class ListeningHistoryStatData
    {
        public readonly int ListeningTrackCount;
        public readonly DateTime OldestTrack;
        public readonly DateTime MostRecentTrack;

        public ListeningHistoryStatData(int listeningTrackCount, DateTime oldestTrack, DateTime mostRecentTrack)
        {
            ListeningTrackCount = listeningTrackCount;
            OldestTrack = oldestTrack;
            MostRecentTrack = mostRecentTrack;
        }
    }

    /// <summary>
    /// One row of GetLastFetchTimesData: the raw key as stored, its readable label and the fetch
    /// time.
    /// </summary>
    public class LastFetchTimeStatData
    {
        private readonly string _rawKey;
        private readonly string _friendlyKey;
        private readonly DateTime _lastFetchDate;

        public string RawKey
        {
            get { return _rawKey; }
        }

        public string FriendlyKey
        {
            get { return _friendlyKey; }
        }

        public DateTime LastFetchDate
        {
            get { return _lastFetchDate; }
        }

        public LastFetchTimeStatData(string rawKey, string friendlyKey, DateTime lastFetchDate)
        {
            _rawKey = rawKey;
            _friendlyKey = friendlyKey;
            _lastFetchDate = lastFetchDate;
        }
    }
}
