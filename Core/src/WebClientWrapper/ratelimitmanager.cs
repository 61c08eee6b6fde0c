/*
 * Enforces per-key request limits over a sliding one-minute window. SetRate registers a key's
 * maximum and starts an empty request history, RecordRequest appends timestamps for registered
 * keys, and RateLimitReached prunes entries older than a minute before comparing the count with
 * the maximum. WaitForRateLimit blocks the calling thread, polling every 100 ms, until the key is
 * under its limit or a background stop is pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;

namespace Core.WebClientWrapper
{
    public class RateLimitManager : IRateLimitManager
    {
        protected static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly Dictionary<string, int> _maximumRates = new Dictionary<string, int>();
        private readonly Dictionary<string, List<DateTime>> _requests = new Dictionary<string, List<DateTime>>();

        public void WaitForRateLimit(string key)
        {
            while (RateLimitReached(key))
            {
                // Leaving the loop on a pending stop lets the caller proceed while the limit is
                // still reached.
                if (BackgroundJobManager.StopIsPending()) break;

                System.Threading.Thread.Sleep(100);
            }
        }

        public void SetRate(string key, int maxRequestsPerMinute)
        {
            // Calling again for the same key replaces the limit and discards its recorded
            // requests.
            _maximumRates[key] = maxRequestsPerMinute;
            _requests[key] = new List<DateTime>();

            LogWriter.Info(string.Format("Rate Limit [{0}] requests per minute set for [{1}]", maxRequestsPerMinute, key));
        }

        public void RecordRequest(string key)
        {
            RecordRequest(key, DateTime.Now);
        }

        public void RecordRequest(string key, DateTime requestTime)
        {
            // Requests for keys never passed to SetRate are ignored, so those keys are never
            // limited.
            if (_requests.ContainsKey(key))
            {
                _requests[key].Add(requestTime);

                LogWriter.Debug(string.Format("Request recorded DateTime[{0}] for [{1}]", requestTime, key));
            }
        }

        public int GetCurrentRate(string key)
        {
            var currentRate = 0;

            // Reading the rate also deletes expired timestamps, so this getter changes state;
            // times use local DateTime.Now.
            if (_requests.ContainsKey(key))
            {
                // First remove requests older than 1 minute
                _requests[key].RemoveAll(request => request < DateTime.Now.AddMinutes(-1));

                // Count between now and last minute.
                currentRate = _requests[key].Count();
            }

            return currentRate;
        }

        public bool RateLimitReached(string key)
        {
            // A maximum of zero or less disables the limit. Example: with a maximum of 60 and 60
            // requests in the last minute this returns true; once the oldest request is over a
            // minute old, the count drops to 59 and it returns false.
            return _maximumRates.ContainsKey(key) &&
                _requests.ContainsKey(key) &&
                _maximumRates[key] > 0 &&
                GetCurrentRate(key) >= _maximumRates[key];
        }
    }
}
