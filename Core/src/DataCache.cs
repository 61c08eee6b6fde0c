/*
 * Caches downloaded text on disk, keyed by a SHA-1 hash of the URL, and serves it back only while
 * the file's last write time plus the lifetime is still ahead of the current time. PutCachedData
 * creates the folder on demand and GetCachedData reads from it. Both log and swallow I/O failures,
 * so a failed read looks like a cache miss and a failed write leaves no entry.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using log4net;

namespace Core
{
    /// <summary>
    /// On-disk cache of fetched text, one file per URL under the "cache" folder of the application
    /// path. An entry is good for lifetimeHours after it was written.
    /// </summary>
    public class DataCache
    {
        protected static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string _cachePath;
        private readonly int _lifetimeHours;

        public DataCache(string appPath, int lifetimeHours)
        {
            _cachePath = Path.Combine(appPath, "cache");
            _lifetimeHours = lifetimeHours;
        }

        public string GetCachedData(string url)
        {
            var cacheFile = GetCacheFilePath(url);
            try
            {
                // Freshness is measured from the file's last write: with a 24 hour lifetime, a
                // file written at 10:00 is served until just before 10:00 the next day, and
                // rewriting it restarts the clock.
                if (File.Exists(cacheFile) && File.GetLastWriteTime(cacheFile).AddHours(_lifetimeHours) > DateTime.Now)
                {
                    return File.ReadAllText(cacheFile, Encoding.UTF8);
                }
            }
            catch (Exception e)
            {
                LogWriter.Warn("Failed reading cached data for URL[" + url + "] " + e.Message);
            }

            return null;
        }

        public void PutCachedData(string url, string data)
        {
            try
            {
                Directory.CreateDirectory(_cachePath);
                // A null value is stored as an empty file, so a later read returns "" rather than
                // null.
                File.WriteAllText(GetCacheFilePath(url), data ?? "", Encoding.UTF8);
            }
            catch (Exception e)
            {
                LogWriter.Warn("Failed caching data for URL[" + url + "] " + e.Message);
            }
        }

        private string GetCacheFilePath(string url)
        {
            using (var sha1 = SHA1.Create())
            {
                var hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(url ?? ""));
                // The 20-byte hash becomes 40 upper-case hex digits, so any URL maps to a
                // fixed-length file name with no path characters in it; a null URL hashes the same
                // as an empty one.
                return Path.Combine(_cachePath, BitConverter.ToString(hash).Replace("-", "") + ".cache");
            }
        }
    }
}
