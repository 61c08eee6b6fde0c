/*
 * Per-key rate limiting: SetRate caps requests per minute for a key, RecordRequest logs requests,
 * WaitForRateLimit waits until allowed.
 */
using System;

namespace Core.WebClientWrapper
{
    public interface IRateLimitManager
    {
        void WaitForRateLimit(string key);
        void SetRate(string key, int maxRequestsPerMinute);
        void RecordRequest(string key);
        void RecordRequest(string key, DateTime requestTime);
        int GetCurrentRate(string key);
        bool RateLimitReached(string key);
    }
}
