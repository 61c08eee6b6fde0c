/*
 * Keeps one static Session per source key for the life of the process and creates it on the first
 * request for that key. Each call returns that Session's Key, which fetches or renews the key as
 * needed.
 */
using System.Collections.Generic;
using System.Reflection;
using log4net;

namespace Core
{
    public class SessionManager
    {
        public const string SessionKeyMarker = "__SESSION-KEY__";

        protected static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly Dictionary<string, Session> ManagedSessions = new Dictionary<string, Session>();

        public static string GetSessionKey(string sourceKey)
        {
            if (ManagedSessions.ContainsKey(sourceKey))
            {
                return ManagedSessions[sourceKey].Key;
            }
            ManagedSessions.Add(sourceKey, new Session());
            return ManagedSessions[sourceKey].Key;
        }
    }
}
