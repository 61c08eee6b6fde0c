/*
 * Static helpers that the rest of the core calls directly: query-string and cookie parsing,
 * price-format and date-format checks, file and folder probing, an MP3 header check, and the
 * building of a zipped problem report. Apart from the read-only extension list and the logger, no
 * state is shared between the methods. The directory, MP3 and report methods log a failure and
 * return false or null rather than throwing. CreateApplicationReport is the one multi-step path:
 * it builds the report text, then streams that text and each log file into a zip through AddToZip,
 * and returns a path that SendApplicationReport can hand to the API.
 */
namespace Core
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Text;
    using System.Threading;

    using APICommon;
    using APICommon.Common;

    using ICSharpCode.SharpZipLib.Zip;

    using log4net;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// File, url, version and report helpers shared across the core.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// The logger is named after the declaring type found by reflection, so its entries appear
        /// under Utils.
        /// </summary>
        private static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// This is the order in which FindCoverArtFileUsingDifferentExtentions probes the disk, so
        /// a .jpg wins over a .png with the same base name.
        /// </summary>
        private static readonly string[] CoverArtExtensions = { "jpg", "jpeg", "png", "gif", "bmp" };

        public static URLStructure GetStructureFromURL(string url)
        {
            return new URLStructure(url);
        }

        /// <summary>
        /// Splits "a=1&amp;b=2" into its pairs, decoding keys and values when urlDecode is set.
        /// </summary>
        public static NameValueCollection ParseQueryString(string queryString, bool urlDecode)
        {
            var collection = new NameValueCollection();
            // A leading '?' is dropped and empty segments are skipped, so "?a=1&&b" yields the
            // pairs a="1" and b="". A repeated key is appended to the same NameValueCollection
            // entry, where GetValues returns every value, rather than replacing it.
            foreach (var pair in (queryString ?? "").TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Only the first '=' splits a pair, so "t=a=b" gives the key "t" and the value
                // "a=b".
                var separator = pair.IndexOf('=');
                var key = separator >= 0 ? pair.Substring(0, separator) : pair;
                var value = separator >= 0 ? pair.Substring(separator + 1) : "";
                collection.Add(urlDecode ? StringHelper.URLDecode(key) : key, urlDecode ? StringHelper.URLDecode(value) : value);
            }
            return collection;
        }

        public static string URLEncode(string value)
        {
            return StringHelper.URLEncode(value);
        }

        public static string RandomString(int length)
        {
            return StringHelper.RandomString(length);
        }

        /// <summary>
        /// Whether a price's format is the lossless or lossy kind asked for. Stem formats
        /// ("stem-lossless", "stem-lossy") count only when includeStems is set.
        /// </summary>
        public static bool TrackFormatMatches(string format, bool lossless, bool includeStems = false)
        {
            // A null format is treated as empty. An empty format matches none of the lossless
            // markers, so it counts as lossy.
            var lowerFormat = (format ?? "").ToLower();
            // Example: "stem-lossless" returns false unless includeStems is set, and with it set
            // it is judged lossless like any other format.
            if (lowerFormat.StartsWith("stem-") && !includeStems)
            {
                return false;
            }
            // Lossless is decided by substring, so "WAV", "aiff-24" and "flac" all count. Any
            // other format, such as "mp3", counts as lossy.
            var formatIsLossless = lowerFormat.Contains("lossless") || lowerFormat.Contains("wav") || lowerFormat.Contains("aiff") || lowerFormat.Contains("flac");
            return formatIsLossless == lossless;
        }

        public static void AddGenresToTrack(DLL_Track track, List<string> genres)
        {
            foreach (var genre in genres)
            {
                // The check runs against the track's list as it grows, so a name repeated in
                // genres in a different case is added only once, keeping the first spelling.
                if (!track.Genres.Any(g => string.Equals(g, genre, StringComparison.OrdinalIgnoreCase)))
                {
                    track.Genres.Add(genre);
                }
            }
        }

        /// <summary>
        /// The date format of a day, month and year joined by the separator, from where the
        /// four-digit year stands and which part can't be a month. Null when it can't be told.
        /// </summary>
        public static string GetFormatFromDateString(string dateString, string separator)
        {
            // Example with "/": "2020/05/06" is year-first; "25/12/2020" gives dd/MM/yyyy because
            // 25 can't be a month; "12/25/2020" gives MM/dd/yyyy; "05/06/2020" is ambiguous and
            // gives null.
            var parts = (dateString ?? "").Split(new[] { separator }, StringSplitOptions.None);
            int first, second;
            // All three parts must be present and numeric before any position is trusted.
            // Otherwise null is returned.
            if (parts.Length != 3 || !parts.All(StringHelper.StringIsNumber))
            {
                return null;
            }
            if (parts[0].Length == 4)
            {
                return "yyyy" + separator + "MM" + separator + "dd";
            }
            // For the non-year-first layouts, the year must be the last part and have four digits.
            if (parts[2].Length != 4 || !int.TryParse(parts[0], out first) || !int.TryParse(parts[1], out second))
            {
                return null;
            }
            if (first > 12)
            {
                return "dd" + separator + "MM" + separator + "yyyy";
            }
            if (second > 12)
            {
                return "MM" + separator + "dd" + separator + "yyyy";
            }
            return null;
        }

        public static List<Cookie> CreateCookieListFromString(string cookies)
        {
            var cookieList = new List<Cookie>();
            // Cookies are split on ';' and each name and value is trimmed. "a=1; b=2" gives two
            // cookies, and a segment with an empty name such as "=x" is skipped.
            foreach (var cookieString in (cookies ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var separator = cookieString.IndexOf('=');
                var name = (separator >= 0 ? cookieString.Substring(0, separator) : cookieString).Trim();
                if (name.Length > 0)
                {
                    // A segment without '=' becomes a cookie with an empty value.
                    cookieList.Add(new Cookie(name, separator >= 0 ? cookieString.Substring(separator + 1).Trim() : ""));
                }
            }
            return cookieList;
        }

        public static string SafeDumpObjectToString(object objectToDump)
        {
            if (objectToDump == null)
            {
                return "NULL";
            }
            try
            {
                // If JSON serialisation throws, for example on a self-referencing object, the
                // object's ToString result is used instead, so a dump never fails for a non-null
                // object.
                return JsonConvert.SerializeObject(objectToDump);
            }
            catch (Exception)
            {
                return objectToDump.ToString();
            }
        }

        public static T EnumFromString<T>(string value)
        {
            // Matching ignores case and surrounding spaces, so " playlist " parses to the member
            // Playlist. The value must be non-null, and a name that matches no member makes
            // Enum.Parse throw.
            return (T)Enum.Parse(typeof(T), value.Trim(), true);
        }

        /// <summary>
        /// Fills a missing build or revision with 0, so "1.2" compares equal to "1.2.0.0". Null
        /// stays null.
        /// </summary>
        public static Version EnsureVersionIsComplete(Version version)
        {
            if (version == null)
            {
                return null;
            }
            return new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
        }

        /// <summary>
        /// Creates the directory when it is missing; false when it can't be created.
        /// </summary>
        public static bool EnsureDirectoryExists(string directory)
        {
            try
            {
                // CreateDirectory also creates any missing parent directories. If the directory
                // already exists it does nothing, so the method returns true.
                Directory.CreateDirectory(directory);
                return true;
            }
            catch (Exception e)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Failed creating directory [" + directory + "]", false));
                return false;
            }
        }

        public static string FindCoverArtFileUsingDifferentExtentions(string coverFilepathWithoutExtension)
        {
            // Each extension is tried in turn and the first existing file wins. If none exists,
            // FirstOrDefault returns null.
            return CoverArtExtensions.Select(ext => coverFilepathWithoutExtension + "." + ext).FirstOrDefault(File.Exists);
        }

        public static string GetJustNameFromFilepath(string filepath)
        {
            // LastIndexOfAny returns -1 when there is no separator, so the whole string is
            // returned. Both slash kinds count: "C:\a/b.mp3" gives "b.mp3".
            return filepath.Substring(filepath.LastIndexOfAny(new[] { '\\', '/' }) + 1);
        }

        public static long CalculateFolderSize(string folder)
        {
            // Files in every subfolder are counted. A missing folder gives 0 rather than an
            // exception.
            return Directory.Exists(folder)
                ? new DirectoryInfo(folder).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length)
                : 0;
        }

        public static double ConvertBytesToMegabytes(long bytes)
        {
            // Binary megabytes: 1,048,576 bytes gives 1.0.
            return bytes / 1024.0 / 1024.0;
        }

        public static string GetRandomTempFilePath(string extension)
        {
            // The "N" format gives 32 hex digits with no hyphens. Only a path is built; no file is
            // created.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "." + extension);
        }

        /// <summary>
        /// Waits, for up to ten seconds, until the file can be opened for exclusive use. False when
        /// it never can.
        /// </summary>
        public static bool WaitForFile(string filepath)
        {
            // There are 100 attempts 100 ms apart, so the wait lasts about ten seconds. Opening
            // with FileShare.None succeeds only when no other handle is open on the file.
            for (var attempt = 0; attempt < 100; attempt++)
            {
                try
                {
                    using (new FileStream(filepath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    {
                        return true;
                    }
                }
                catch (IOException)
                {
                    Thread.Sleep(100);
                }
            }
            return false;
        }

        /// <summary>
        /// True when the file holds an MPEG audio frame header within its first 4 KB of audio
        /// (after any ID3v2 tag).
        /// </summary>
        public static bool FileIsValidMp3(string filepath)
        {
            try
            {
                if (!File.Exists(filepath))
                {
                    return false;
                }

                using (var stream = File.OpenRead(filepath))
                {
                    var tagHeader = new byte[10];
                    // A file shorter than the 10-byte ID3v2 header can't hold a frame and is
                    // rejected.
                    if (stream.Read(tagHeader, 0, 10) < 10)
                    {
                        return false;
                    }

                    long audioStart = 0;
                    if (tagHeader[0] == 'I' && tagHeader[1] == 'D' && tagHeader[2] == '3')
                    {
                        // The ID3v2 tag size is stored in four bytes using 7 bits each, and the
                        // 10-byte header is added on top. Example: size bytes 00 00 02 01 give (2
                        // << 7) | 1 = 257, so the audio starts at byte 267.
                        audioStart = 10 + ((tagHeader[6] & 0x7f) << 21 | (tagHeader[7] & 0x7f) << 14 | (tagHeader[8] & 0x7f) << 7 | (tagHeader[9] & 0x7f));
                        // Flag bit 0x10 marks an ID3v2.4 footer, which adds another 10 bytes
                        // before the audio.
                        if ((tagHeader[5] & 0x10) != 0)
                        {
                            audioStart += 10;
                        }
                    }

                    stream.Seek(audioStart, SeekOrigin.Begin);
                    var buffer = new byte[4096];
                    var read = stream.Read(buffer, 0, buffer.Length);
                    // The bound keeps buffer[i + 2] inside the bytes actually read, so a short
                    // read is not scanned past its end.
                    for (var i = 0; i + 3 < read; i++)
                    {
                        // A frame header starts with 11 set sync bits (0xFF, then the top three
                        // bits of the next byte). The remaining tests reject the reserved version,
                        // layer, bitrate and sample-rate codes, so random 0xFF bytes seldom pass.
                        if (buffer[i] == 0xFF && (buffer[i + 1] & 0xE0) == 0xE0
                            && ((buffer[i + 1] >> 3) & 0x03) != 1      // MPEG version not reserved
                            && ((buffer[i + 1] >> 1) & 0x03) != 0      // layer not reserved
                            && ((buffer[i + 2] >> 4) & 0x0F) != 0x0F   // bitrate index valid
                            && ((buffer[i + 2] >> 2) & 0x03) != 3)     // sample rate not reserved
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any read error is logged as a warning and the file is reported as not valid.
                LogWriter.Warn(ErrorHandler.ExtractExceptionInfo(e, "Failed checking mp3 [" + filepath + "]", false));
            }
            return false;
        }

        /// <summary>
        /// The preload file of a track: "Artist - Title.mp3" made safe, in the preload directory.
        /// The same track always gives the same path, so a preload can be found again.
        /// </summary>
        public static string MakeUniqueSafePreloadPreviewFilepath(string preloadRoot, DLL_Track track)
        {
            // The path is built from the track alone, with no counter or random part. That is why
            // a later call for the same track finds the same file.
            return Path.Combine(preloadRoot, StringHelper.MakeCoverArtFilename(track) + ".mp3");
        }

        /// <summary>
        /// Writes a zip in the application report location holding a description of the problem
        /// (e-mail address, description, exception, versions, settings without passwords) and the
        /// log files. Returns its path, or null when it couldn't be written.
        /// </summary>
        public static string CreateApplicationReport(Exception exception, string reportName, string emailAddress, string description, DLL_Settings settings)
        {
            try
            {
                // The name is the report name, then a 14-digit local timestamp, then .zip, so
                // reports made in different seconds don't overwrite each other.
                var reportPath = Path.Combine(ConfigurationHelper.ApplicationReportLocation,
                    reportName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ".zip");

                var report = new StringBuilder();
                report.AppendLine("Date: " + DateTime.Now.ToString("u", CultureInfo.InvariantCulture));
                report.AppendLine("EmailAddress: " + emailAddress);
                report.AppendLine("Description: " + description);
                report.AppendLine("Version: " + ApplicationLogic.GetCodeVersion());
                report.AppendLine("OS: " + Environment.OSVersion);
                report.AppendLine("CLR: " + Environment.Version);
                if (exception != null)
                {
                    report.AppendLine("Exception: " + ErrorHandler.ExtractExceptionInfo(exception, false));
                }
                if (settings != null)
                {
                    // Settings are serialised to JSON, and each top-level property whose name
                    // contains "Password" in any case is removed. ToList takes a copy first
                    // because removing properties while enumerating Properties() would change the
                    // sequence being walked.
                    var settingsJson = JObject.FromObject(settings);
                    foreach (var property in settingsJson.Properties().Where(p => p.Name.IndexOf("Password", StringComparison.OrdinalIgnoreCase) >= 0).ToList())
                    {
                        property.Remove();
                    }
                    report.AppendLine("Settings: " + settingsJson.ToString(Formatting.Indented));
                }

                // Report.txt is written first, then one "logs/" entry per file. The using block
                // finishes the zip before the path is returned.
                using (var zipStream = new ZipOutputStream(File.Create(reportPath)))
                {
                    AddToZip(zipStream, "Report.txt", Encoding.UTF8.GetBytes(report.ToString()));

                    var logDirectory = Path.Combine(ConfigurationHelper.sConfigurationPath, "logs");
                    if (Directory.Exists(logDirectory))
                    {
                        // Only files directly inside the logs folder are included; subfolders are
                        // not searched.
                        foreach (var logFile in Directory.GetFiles(logDirectory))
                        {
                            // The share flags let the open logs keep being written or rolled while
                            // they are copied. Each file is read fully into memory because
                            // AddToZip needs the complete byte count up front.
                            using (var logStream = new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                            using (var logData = new MemoryStream())
                            {
                                logStream.CopyTo(logData);
                                AddToZip(zipStream, "logs/" + Path.GetFileName(logFile), logData.ToArray());
                            }
                        }
                    }
                }

                return reportPath;
            }
            catch (Exception e)
            {
                // Any failure, from building the text to writing the zip, is logged and turned
                // into a null path.
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Failed creating application report", false));
                return null;
            }
        }

        private static void AddToZip(ZipOutputStream zipStream, string entryName, byte[] data)
        {
            // The entry's size is set before its data is written. PutNextEntry, Write and
            // CloseEntry must run in this order for each entry, or the data lands in the wrong
            // entry.
            zipStream.PutNextEntry(new ZipEntry(entryName) { DateTime = DateTime.Now, Size = data.Length });
            zipStream.Write(data, 0, data.Length);
            zipStream.CloseEntry();
        }

        public static SendCrashReportResult SendApplicationReport(string reportPath)
        {
            // Both senders hand straight over to ApiUtils, which does the network call and builds
            // the result.
            return ApiUtils.SendApplicationCrashReport(reportPath);
        }

        public static GetApplicationFixResult SendApplicationFixRequest(string code)
        {
            return ApiUtils.SendGetApplicationFixRequest(new ApplicationFixRequestData { Code = code });
        }
    }
}
