namespace Core
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;

    using APICommon.Common;

    /// <summary>
    /// String building, parsing and formatting helpers shared by the datasources, lists and GUI.
    /// </summary>
    public static class StringHelper
    {
        private const int DebugSnippetLength = 200;

        private static readonly Random Randomiser = new Random();

        private static readonly char[] InvalidFilenameChars =
            Path.GetInvalidFileNameChars().Union(new[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' }).ToArray();

        public static string StringListToString(IEnumerable<string> stringList, string separator)
        {
            return stringList == null ? "" : string.Join(separator, stringList);
        }

        public static bool AnyStringMatchesInArrays(string[] first, string[] second)
        {
            return first.Any(a => second.Any(b => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase)));
        }

        public static bool StringIsNumber(string value)
        {
            return !string.IsNullOrEmpty(value) && value.All(char.IsDigit);
        }

        public static bool StringNotEmpty(string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        public static string SafeDumpString(string value)
        {
            return value ?? "NULL";
        }

        public static string RandomString(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            var builder = new StringBuilder(length);
            lock (Randomiser)
            {
                for (var i = 0; i < length; i++)
                {
                    builder.Append(chars[Randomiser.Next(chars.Length)]);
                }
            }
            return builder.ToString();
        }

        public static string URLEncode(string value)
        {
            return value != null ? Uri.EscapeDataString(value) : null;
        }

        public static string URLDecode(string value)
        {
            return value != null ? Uri.UnescapeDataString(value.Replace("+", " ")) : null;
        }

        public static string DecodeHTMLEntities(string value)
        {
            return WebUtility.HtmlDecode(value);
        }

        /// <summary>
        /// Upper-cases the first letter of every word, for example "deep house" gives "Deep House".
        /// The other letters are lower-cased unless lowerCaseRest is false, which keeps "DJ" as it is.
        /// </summary>
        public static string Capitalise(string value, bool lowerCaseRest = true)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var chars = (lowerCaseRest ? value.ToLower() : value).ToCharArray();
            for (var i = 0; i < chars.Length; i++)
            {
                if (i == 0 || char.IsWhiteSpace(chars[i - 1]) || chars[i - 1] == '-' || chars[i - 1] == '(')
                {
                    chars[i] = char.ToUpper(chars[i]);
                }
            }
            return new string(chars);
        }

        public static string TruncateString(string value, int maxLength)
        {
            return value != null && value.Length > maxLength ? value.Substring(0, maxLength) : value;
        }

        public static string MakePlural(int count, string noun)
        {
            return count + " " + noun + (count == 1 ? "" : "s");
        }

        /// <summary>
        /// Returns the first capture group of the first match, or the whole match when the pattern
        /// has no group; null when nothing matches.
        /// </summary>
        public static string ExtractFromStringUsingRegex(string source, string pattern)
        {
            if (source == null)
            {
                return null;
            }

            var match = Regex.Match(source, pattern, RegexOptions.Singleline);
            if (!match.Success)
            {
                return null;
            }
            return match.Groups.Count > 1 ? match.Groups[1].Value : match.Value;
        }

        /// <summary>
        /// Keeps the digits of the source, and any character listed in charactersToKeep.
        /// </summary>
        public static string ExtractNumbersFromString(string source, string charactersToKeep)
        {
            return new string((source ?? "").Where(c => char.IsDigit(c) || (charactersToKeep ?? "").IndexOf(c) >= 0).ToArray());
        }

        public static string LargeStringDebugSnippet(string label, string value)
        {
            if (value == null)
            {
                return label + "[NULL]";
            }
            if (value.Length > DebugSnippetLength)
            {
                return string.Format("{0}Length[{1}] Snippet[{2}...]", label, value.Length, value.Substring(0, DebugSnippetLength));
            }
            return label + "[" + value + "]";
        }

        public static string DumpCookieToString(Cookie cookie)
        {
            return string.Format("Name[{0}] Value[{1}] Domain[{2}] Path[{3}] Expires[{4}]", cookie.Name, cookie.Value, cookie.Domain, cookie.Path, cookie.Expires);
        }

        public static string DumpCookieContainerToString(CookieContainer cookieContainer, string url)
        {
            return string.Join("; ", cookieContainer.GetCookies(new Uri(url)).Cast<Cookie>().Select(c => c.Name + "=" + c.Value));
        }

        public static string DumpNameValueCollectionToString(NameValueCollection collection)
        {
            return string.Join(", ", collection.AllKeys.Select(key => key + "=" + collection[key]));
        }

        public static string EnsureUrlHasHttpProtocol(string url)
        {
            if (string.IsNullOrEmpty(url) || url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                return url;
            }
            return "http://" + url;
        }

        /// <summary>
        /// Appends the query parameters ("a=1&amp;b=2") to the url, after "?" or "&amp;" as the url
        /// needs. Empty parameters leave the url as it is.
        /// </summary>
        public static string AddQueryParametersToUrl(string url, string queryParameters)
        {
            if (string.IsNullOrEmpty(queryParameters))
            {
                return url;
            }
            return url + (url.Contains("?") ? "&" : "?") + queryParameters.TrimStart('?', '&');
        }

        /// <summary>
        /// The extension of the url's path, without the dot or the query, for example "jpg"; "" when
        /// the path has none.
        /// </summary>
        public static string GetFileExtentionFromURL(string url)
        {
            var path = (url ?? "").Split('?', '#')[0];
            var lastSegment = path.Substring(path.LastIndexOf('/') + 1);
            var dot = lastSegment.LastIndexOf('.');
            return dot >= 0 ? lastSegment.Substring(dot + 1) : "";
        }

        /// <summary>
        /// A preview must be an MP3; an empty url holds no media to reject.
        /// </summary>
        public static bool MediaIsValidPreview(string previewUrl)
        {
            return string.IsNullOrEmpty(previewUrl) || GetFileExtentionFromURL(previewUrl).Equals("mp3", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Removes bracketed mix names such as "(Original Mix)" or "[Dub Mix]" from a title.
        /// </summary>
        public static string RemoveMixFromTrackName(string title)
        {
            return Regex.Replace(title ?? "", @"\s*[\(\[][^\(\)\[\]]*mix[^\(\)\[\]]*[\)\]]", "", RegexOptions.IgnoreCase);
        }

        public static string RemoveOriginalMixSuffixFromTrackTitle(string title)
        {
            return Regex.Replace(title ?? "", @"\s*(\(original mix\)|\[original mix\]|- original mix)\s*$", "", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// DateTime.MinValue when the text can't be read as a date.
        /// </summary>
        public static DateTime ConvertStringToDate(string dateString)
        {
            DateTime result;
            if (DateTime.TryParse((dateString ?? "").Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out result) ||
                DateTime.TryParse((dateString ?? "").Trim(), CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out result))
            {
                return result;
            }
            return DateTime.MinValue;
        }

        public static DateTime ConvertStringToDateUsingFormat(string dateString, string format)
        {
            DateTime result;
            return DateTime.TryParseExact((dateString ?? "").Trim(), format, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out result)
                ? result
                : DateTime.MinValue;
        }

        /// <summary>
        /// Null when the text is not a version such as "1.2" or "1.2.3.4".
        /// </summary>
        public static Version ConvertVersionString(string versionString)
        {
            Version version;
            return Version.TryParse((versionString ?? "").Trim(), out version) ? version : null;
        }

        public static string LoadFileIntoString(string filePath)
        {
            return File.ReadAllText(filePath);
        }

        /// <summary>
        /// "C:\data\sollavan.s3db" gives "C:\data\sollavan_20150131235959123.s3db".
        /// </summary>
        public static string AppendTimeStampToFileName(string filePath)
        {
            return Path.Combine(Path.GetDirectoryName(filePath) ?? "",
                Path.GetFileNameWithoutExtension(filePath) + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) + Path.GetExtension(filePath));
        }

        /// <summary>
        /// Replaces the characters a file name can't hold in the last part of the path.
        /// </summary>
        public static string MakeFilepathSafe(string filePath)
        {
            var directory = Path.GetDirectoryName(filePath);
            var fileName = MakeFilenameSafe(Path.GetFileName(filePath));
            return string.IsNullOrEmpty(directory) ? fileName : Path.Combine(directory, fileName);
        }

        private static string MakeFilenameSafe(string fileName)
        {
            return new string(fileName.Select(c => InvalidFilenameChars.Contains(c) ? '_' : c).ToArray());
        }

        /// <summary>
        /// The identity of a track in the lists: its artist and title.
        /// </summary>
        public static string GetTrackID(DLL_Track track)
        {
            return track.Artist + " - " + track.Title;
        }

        /// <summary>
        /// The cover art file name of a track, without extension, for example "Artist - Title".
        /// </summary>
        public static string MakeCoverArtFilename(DLL_Track track)
        {
            return MakeFilenameSafe(TruncateString(GetTrackID(track), 150));
        }

        /// <summary>
        /// "Track" when the track has a price for a whole track, "Stem" when it has a stem price,
        /// both joined by ", " when it has both.
        /// </summary>
        public static string BuildTrackFormatFlagString(DLL_Track track)
        {
            var flags = new List<string>();
            if (track.Prices.Any(p => p.Format == null || !p.Format.StartsWith("stem-", StringComparison.OrdinalIgnoreCase)))
            {
                flags.Add("track");
            }
            if (track.Prices.Any(p => p.Format != null && p.Format.StartsWith("stem-", StringComparison.OrdinalIgnoreCase)))
            {
                flags.Add("stem");
            }
            return string.Join(", ", flags);
        }

        /// <summary>
        /// Reads the legacy price list, pairs of Source|Price joined by ',' and without a currency,
        /// for example "SourceA|1.99,SourceB|2.49".
        /// </summary>
        public static List<DLL_LegacyTrackPrice> LegacyPricesStringToList(string pricesString)
        {
            var pricesList = new List<DLL_LegacyTrackPrice>();
            if (string.IsNullOrEmpty(pricesString))
            {
                return pricesList;
            }

            foreach (var pricePair in pricesString.Split(CommonHelper.PricesListPairSeparator))
            {
                var parts = pricePair.Split(CommonHelper.PricesListKeyValueSeparator);
                pricesList.Add(new DLL_LegacyTrackPrice(
                    UnescapePriceValue(parts[0]),
                    double.Parse(UnescapePriceValue(parts[1]), CultureInfo.InvariantCulture)));
            }
            return pricesList;
        }

        private static string UnescapePriceValue(string value)
        {
            return value.Replace("%PLPSEP%", CommonHelper.PricesListPairSeparator.ToString())
                        .Replace("%PLKVSEP%", CommonHelper.PricesListKeyValueSeparator.ToString());
        }

        /// <summary>
        /// Splits a shop's price text into its amount and the currency sign or code around it:
        /// "£1.49" gives 1.49 and "£", "1,49 €" gives 1.49 and "€", "USD 0.99" gives 0.99 and "USD".
        /// A text with no amount gives a price of -1.
        /// </summary>
        public static PriceData ParsePriceDataFromString(string rawPrice)
        {
            var text = DecodeHTMLEntities(rawPrice ?? "").Trim();
            var amountMatch = Regex.Match(text, @"\d[\d.,]*");
            var indicator = Regex.Replace(amountMatch.Success ? text.Remove(amountMatch.Index, amountMatch.Length) : text, @"[\s\d.,\-]", "");

            var price = -1.0;
            if (amountMatch.Success)
            {
                var amount = amountMatch.Value.TrimEnd('.', ',');
                var lastSeparator = amount.LastIndexOfAny(new[] { '.', ',' });
                // The last separator is the decimal point unless exactly three digits follow it,
                // as they do after a separator that groups thousands.
                if (lastSeparator >= 0 && amount.Length - lastSeparator - 1 != 3)
                {
                    amount = amount.Substring(0, lastSeparator).Replace(".", "").Replace(",", "") + "." + amount.Substring(lastSeparator + 1);
                }
                else
                {
                    amount = amount.Replace(".", "").Replace(",", "");
                }
                price = double.Parse(amount, CultureInfo.InvariantCulture);
            }

            return new PriceData(price, indicator, null, null, null);
        }
    }
}
