/*
 * Keeps one session key and renews it once the key has gone 600 seconds without being read.
 * Reading Key first checks SessionIsAlive and fetches a new key from a web page if the session has
 * lapsed. It stamps the access time only when a key exists. A failed fetch returns null and leaves
 * the timestamp unchanged, so the next read tries again.
 */
using System;
using System.Reflection;
using log4net;

namespace Core
{
    public class Session
    {
        protected static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const int SessionLifetimeInSeconds = 600;

        private string _key;

        private DateTime _lastAccessed;

        public string Key
        {
            get
            {
                if (!SessionIsAlive())
                {
                    LogWriter.Debug("Session no longer active");
                    _key = GetFreshSessionKey();
                }

                if (_key != null)
                {
                    _lastAccessed = DateTime.Now;
                }

                LogWriter.Debug("Returning session id ["+StringHelper.SafeDumpString(_key)+"]");
                return _key;
            }
        }

        public DateTime LastAccessed
        {
            get { return _lastAccessed; }
        }

        public bool SessionIsAlive()
        {
            // A new Session has DateTime.MinValue as its last access, so its first read always
            // fetches a key. A key read at 12:00:00 counts as alive up to and including 12:10:00.
            DateTime expiresAt = _lastAccessed.AddSeconds(SessionLifetimeInSeconds);
            return expiresAt >= DateTime.Now;
        }

        private string GetFreshSessionKey()
        {
            LogWriter.Debug("Getting fresh session key");

            ContentFetcher contentFetcher = new ContentFetcher();

            string pageContent = contentFetcher.GetContent("http://www.dance-tunes.com/");
            if (pageContent != null && !pageContent.Equals(""))
            {
                // The key is the text between a start marker and an end marker, and 14 is the
                // length of the start marker. A missing marker or an empty key gives null.
                int pos = pageContent.IndexOf("3E%3Csessie%3E", StringComparison.Ordinal);
                if (pos > -1)
                {
                    string remainder = pageContent.Substring(pos + 14);
                    int lastPos = remainder.IndexOf("%3C%2Fsessie%3E", StringComparison.Ordinal);
                    if (lastPos > -1)
                    {
                        string key = remainder.Substring(0, lastPos);
                        if (!key.Equals(""))
                        {
                            LogWriter.Debug("Got fresh session id [" + key + "]");
                            return key;
                        }
                    }
                }
            }
            return null;
        }
    }
}
