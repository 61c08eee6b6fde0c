/*
 * Static helpers shared across the API code. They format elapsed time, byte counts and XML
 * snippets for display, look up enum members by Description attribute, and check forward-target
 * hosts against an allowlist. They also encode and decode text forms of genre, price and source
 * lists. Each list encoding pairs a ToString method with a StringToList method that must use the
 * same separators and %...% placeholders: separator characters in field text are escaped on write
 * and restored on read. TrackDataBreaksConstraints checks track text lengths against limits equal
 * to those in CommonSettings.
 */
using System;
using System.Collections.Generic;
using SollavanAPI;
using System.ComponentModel;
using APICommon.Common;
using System.Globalization;
using System.Reflection;
namespace APICommon.Common
{
    public static class CommonHelper
    {
        /// <summary>
        /// Hosts accepted by IsValidForwardTargetDomain; each entry also admits any subdomain of
        /// itself, so a bare domain covers its www and other prefixes.
        /// </summary>
        private static readonly List<string> ValidTargetDomains = new List<string>()
            {"www.amazon.com","www.djtunes.com","itunes.apple.com","www.trackitdown.net",
             "www.traxsource.com","www.whatpeopleplay.com","pro.beatport.com",
             "www.beatport.com","www.junodownload.com","soundeo.com","www.dubseed.com",
             "soundcloud.com", "www.youtube.com", "www.google.co.uk", "bandcamp.com", "boomkat.com"};
        /// <summary>
        /// startTime becomes a DateTimeOffset (zero offset if its Kind is UTC, local offset
        /// otherwise) before subtracting, and only the Minutes, Seconds and Milliseconds components
        /// of the difference are printed.
        /// </summary>
        public static string FriendlyElapsedTime(DateTime startTime)
        {
            TimeSpan runningTime = DateTimeOffset.Now.Subtract(startTime);
            return string.Format("{0} minutes {1} seconds {2} milliseconds", runningTime.Minutes,
                runningTime.Seconds, runningTime.Milliseconds);
        }
        /// <summary>
        /// Null and empty both yield string.Empty; any other string, whitespace included, comes
        /// back unchanged.
        /// </summary>
        public static string EmptyIfNull(string value)
        {
            if (!string.IsNullOrEmpty(value))
                return value;
            return string.Empty;
        }
        /// <summary>
        /// Indexed by the power of 1024; a long tops out just under 8 EB, so the index chosen below
        /// never passes 6.
        /// </summary>
        private static readonly String[] SizeSuffixes = { "bytes", "KB", "MB", "GB", "TB", "PB", "EB" };
        /// <summary>
        /// Picks the largest power of 1024 not above the value, divides by it and formats with
        /// decimalPlaces digits in the current culture; for example 1536 gives mag 1 and 1536/1024
        /// = 1.5, printed as "1.5 KB".
        /// </summary>
        public static string FriendlyDataSize(long value, int decimalPlaces = 1)
        {
            if (decimalPlaces < 0) { throw new ArgumentOutOfRangeException("decimalPlaces"); }
            if (value < 0) { return "-" + FriendlyDataSize(-value, decimalPlaces); }
            // Handled apart because Math.Log of zero is negative infinity.
            if (value == 0) { return string.Format("{0:n" + decimalPlaces + "} bytes", 0); }
            int mag = (int)Math.Log(value, 1024);
            decimal adjustedSize = (decimal)value / (1L << (mag * 10));
            // Rolls over to the next unit when rounding would print four digits: 1000 bytes gives
            // mag 0 and 1000, which becomes 1000/1024 ≈ 0.977 and prints as "1.0 KB" with one
            // decimal place.
            if (Math.Round(adjustedSize, decimalPlaces) >= 1000)
            {
                mag += 1;
                adjustedSize /= 1024;
            }
            return string.Format("{0:n" + decimalPlaces + "} {1}",
                adjustedSize,
                SizeSuffixes[mag]);
        }
        /// <summary>
        /// Puts separator only between elements: {"a","b","c"} with "," gives "a,b,c", and an empty
        /// array gives an empty string.
        /// </summary>
        public static string StringArrayToString(string[] stringList, string separator)
        {
            string returnValue = "";
            for (int i = 0; i < stringList.Length; ++i)
            {
                if (i > 0)
                    returnValue += separator;
                returnValue += stringList[i];
            }
            return returnValue;
        }
        /// <summary>
        /// Input longer than maxLength is cut to maxLength characters plus "..." and reported with
        /// its full length; shorter input is shown whole. With the default 50, an 80-character
        /// string gives " XMLLength[80] XMLSnippet[first 50 chars...] ". Both forms carry leading
        /// and trailing spaces so they can be spliced into a log line.
        /// </summary>
        public static string FriendlyXMLSnippet(string xml, int maxLength = 50)
        {
            string xmlSnippet = xml;
            if (xml.Length > maxLength)
            {
                xmlSnippet = xml.Substring(0, maxLength) + "...";
                return string.Format(" XMLLength[{0}] XMLSnippet[{1}] ", xml.Length, xmlSnippet);
            }
            else
                return " XML[" + xml + "] ";
        }
        /// <summary>
        /// Scans the enum's public fields: a field with a DescriptionAttribute matches only by its
        /// exact description, and a field without one matches by its name. Comparison is ordinal
        /// and case-sensitive. A non-enum T throws InvalidOperationException, and no match throws
        /// ArgumentException.
        /// </summary>
        public static T GetValueFromEnumDescription<T>(string description)
        {
            var type = typeof(T);
            if (!type.IsEnum) { throw new InvalidOperationException(); }
            foreach (var field in type.GetFields())
            {
                var attribute = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
                if (attribute != null)
                {
                    if (attribute.Description == description)
                        return (T)field.GetValue(null);
                }
                else if (field.Name == description)
                    return (T)field.GetValue(null);
            }
            throw new ArgumentException("Not found.", "description");
        }
        /// <summary>
        /// Reverse of GetValueFromEnumDescription: returns the member's description text, or its
        /// name when it has none; value must be a defined member because the field is looked up by
        /// value.ToString().
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            var fieldInfo = value.GetType().GetField(value.ToString());
            var attributes = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return (attributes.Length > 0) ? attributes[0].Description : value.ToString();
        }
        /// <summary>
        /// A host passes if it equals a listed domain or ends with "." plus one, ignoring case. The
        /// leading dot matters: for a listed domain d, "shop.d" passes but "xd" does not.
        /// </summary>
        public static bool IsValidForwardTargetDomain(Uri uri)
        {
            bool isValid = ValidTargetDomains.Contains(uri.Host);
            foreach (string domain in ValidTargetDomains)
            {
                if (string.Equals(uri.Host, domain, StringComparison.OrdinalIgnoreCase)
                    || uri.Host.EndsWith("." + domain, StringComparison.OrdinalIgnoreCase))
                {
                    isValid = true;
                    break;
                }
            }
            return isValid;
        }
        /// <summary>
        /// Keeps ids of zero or more in their original order in a new list; negative ids are
        /// dropped and the input list is not changed.
        /// </summary>
        public static List<long> RemoveGhostActionIds(List<long> actionIds)
        {
            List<long> nonGhostActionIds = new List<long>();
            foreach (long actionId in actionIds)
            {
                if (actionId >= 0)
                {
                    nonGhostActionIds.Add(actionId);
                }
            }
            return nonGhostActionIds;
        }
        /// <summary>
        /// A code is valid when it has six or more characters; code must not be null.
        /// </summary>
        public static bool ApplicationFixCodeValid(string code)
        {
            return code.Length > 5;
        }
        /// <summary>
        /// Each list format escapes its own separators inside field text as %...% placeholders, and
        /// the matching StringToList method turns them back.
        /// </summary>
        private const char GenresListSeparator = ',';
        public const char PricesListPairSeparator = ',';
        public const char PricesListKeyValueSeparator = '|';
        private const char SourcesListPairSeparator = ',';
        private const char SourcesListKeyValueSeparator = '|';
        /// <summary>
        /// Joins non-null genres with commas after replacing any comma inside a genre with %GLSEP%,
        /// so ["Deep, House", null, "Techno"] gives "Deep%GLSEP% House,Techno". A null list gives
        /// an empty string.
        /// </summary>
        public static string GenresListToString(List<string> genresList)
        {
            string genresListString = "";
            if (genresList != null)
            {
                for (int i = 0; i < genresList.Count; i++)
                {
                    if (genresList[i] != null)
                    {
                        if (!string.IsNullOrEmpty(genresListString))
                            genresListString += GenresListSeparator;
                        genresListString += genresList[i].Replace(
                            GenresListSeparator.ToString(CultureInfo.InvariantCulture), "%GLSEP%");
                    }
                }
            }
            return genresListString;
        }
        /// <summary>
        /// Splits on commas and restores %GLSEP%, so "Deep%GLSEP% House,Techno" yields "Deep,
        /// House" and "Techno"; null or empty input gives an empty list rather than one empty
        /// genre.
        /// </summary>
        public static List<string> GenresStringToList(string genresString)
        {
            if (genresString == null || genresString.Equals(""))
                return new List<string>();
            List<string> genresList = new List<string>();
            string[] genres = genresString.Split(GenresListSeparator);
            foreach (string genre in genres)
            {
                genresList.Add(genre.Replace(
                        "%GLSEP%", GenresListSeparator.ToString(CultureInfo.InvariantCulture)));
            }
            return genresList;
        }
        /// <summary>
        /// Writes each price as Source|Currency|Price|Format|CatNumber, with entries joined by
        /// commas. Source and Price have separator characters replaced by %PLPSEP% and %PLKVSEP%,
        /// and Price uses the invariant culture so it always has a decimal point. Example: 1.49 USD
        /// from source S, format F, catalogue C gives "S|USD|1.49|F|C".
        /// </summary>
        public static string PricesListToString(List<DLL_TrackPrice> pricesList)
        {
            string pricesListString = "";
            for (int i = 0; i < pricesList.Count; i++)
            {
                if (i > 0)
                    pricesListString += PricesListPairSeparator;
                pricesListString +=
                    pricesList[i].Source.Replace(PricesListPairSeparator.ToString(CultureInfo.InvariantCulture), "%PLPSEP%")
                    .Replace(PricesListKeyValueSeparator.ToString(CultureInfo.InvariantCulture), "%PLKVSEP%")
                    + PricesListKeyValueSeparator
                    + pricesList[i].Currency
                    + PricesListKeyValueSeparator
                    + pricesList[i].Price
                        .ToString(CultureInfo.InvariantCulture).Replace(PricesListPairSeparator.ToString(CultureInfo.InvariantCulture), "%PLPSEP%")
                    .Replace(PricesListKeyValueSeparator.ToString(CultureInfo.InvariantCulture), "%PLKVSEP%")
                    + PricesListKeyValueSeparator
                    + pricesList[i].Format
                    + PricesListKeyValueSeparator
                    + pricesList[i].CatNumber;
            }
            return pricesListString;
        }
        /// <summary>
        /// Splits on commas, then each entry on "|", restoring placeholders in every field and
        /// parsing the price with the invariant culture. Five-field entries use the five-argument
        /// constructor; any other field count uses the first three fields only, so each entry needs
        /// at least three parts. Null or empty input gives an empty list.
        /// </summary>
        public static List<DLL_TrackPrice> PricesStringToList(string pricesString)
        {
            List<DLL_TrackPrice> pricesList = new List<DLL_TrackPrice>();
            if (pricesString == null || pricesString.Equals(""))
                return pricesList;
            var checkList = new List<string>(
                pricesString.Split(PricesListPairSeparator));
            foreach (string pricePair in checkList)
            {
                var parts = pricePair.Split(PricesListKeyValueSeparator);
                if (parts.Length == 5)
                {
                    pricesList.Add(new DLL_TrackPrice(
                        parts[0].Replace(
                        "%PLPSEP%", PricesListPairSeparator.ToString(CultureInfo.InvariantCulture)).Replace(
                        "%PLKVSEP%", PricesListKeyValueSeparator.ToString(CultureInfo.InvariantCulture)),
                        parts[1].Replace(
                        "%PLPSEP%", PricesListPairSeparator.ToString(CultureInfo.InvariantCulture)).Replace(
                        "%PLKVSEP%", PricesListKeyValueSeparator.ToString(CultureInfo.InvariantCulture)),
                        double.Parse(parts[2].Replace(
                        "%PLPSEP%", PricesListPairSeparator.ToString(CultureInfo.InvariantCulture)).Replace(
                        "%PLKVSEP%", PricesListKeyValueSeparator.ToString(CultureInfo.InvariantCulture)),
                        CultureInfo.InvariantCulture), parts[3].Replace(
                        "%PLPSEP%", PricesListPairSeparator.ToString(CultureInfo.InvariantCulture)).Replace(
                        "%PLKVSEP%", PricesListKeyValueSeparator.ToString(CultureInfo.InvariantCulture)),
                        parts[4].Replace(
                        "%PLPSEP%", PricesListPairSeparator.ToString(CultureInfo.InvariantCulture)).Replace(
                        "%PLKVSEP%", PricesListKeyValueSeparator.ToString(CultureInfo.InvariantCulture))));
                }
                else
                {
                    pricesList.Add(new DLL_TrackPrice(
                        parts[0].Replace(
                        "%PLPSEP%", PricesListPairSeparator.ToString(CultureInfo.InvariantCulture)).Replace(
                        "%PLKVSEP%", PricesListKeyValueSeparator.ToString(CultureInfo.InvariantCulture)),
                        parts[1].Replace(
                        "%PLPSEP%", PricesListPairSeparator.ToString(CultureInfo.InvariantCulture)).Replace(
                        "%PLKVSEP%", PricesListKeyValueSeparator.ToString(CultureInfo.InvariantCulture)),
                        double.Parse(parts[2].Replace(
                        "%PLPSEP%", PricesListPairSeparator.ToString(CultureInfo.InvariantCulture)).Replace(
                        "%PLKVSEP%", PricesListKeyValueSeparator.ToString(CultureInfo.InvariantCulture)),
                        CultureInfo.InvariantCulture)));
                }
            }
            return pricesList;
        }
        /// <summary>
        /// Writes each source as Source|URL with entries joined by commas, escaping "," to %SLPSEP%
        /// and "|" to %SLVPSEP% in both fields so URLs containing commas survive the round trip.
        /// </summary>
        public static string SourcesListToString(List<DLL_TrackSource> sourcesList)
        {
            string sourcesListString = "";
            for (int i = 0; i < sourcesList.Count; i++)
            {
                if (i > 0)
                    sourcesListString += SourcesListPairSeparator;
                sourcesListString +=
                    sourcesList[i].Source
                    .Replace(SourcesListPairSeparator.ToString(CultureInfo.InvariantCulture), "%SLPSEP%")
                    .Replace(SourcesListKeyValueSeparator.ToString(CultureInfo.InvariantCulture), "%SLVPSEP%")
                    + SourcesListKeyValueSeparator
                    + sourcesList[i].URL
                    .Replace(SourcesListPairSeparator.ToString(CultureInfo.InvariantCulture), "%SLPSEP%")
                    .Replace(SourcesListKeyValueSeparator.ToString(CultureInfo.InvariantCulture), "%SLVPSEP%");
            }
            return sourcesListString;
        }
        /// <summary>
        /// Each comma-separated entry must split into at least two "|" parts; only the first two
        /// are used, after their placeholders are restored.
        /// </summary>
        public static List<DLL_TrackSource> SourcesStringToList(string sourcesString)
        {
            List<DLL_TrackSource> sourcesList = new List<DLL_TrackSource>();
            if (string.IsNullOrEmpty(sourcesString))
            {
                return sourcesList;
            }
            var checkList = new List<string>(
                sourcesString.Split(SourcesListPairSeparator));
            foreach (string sourcesPair in checkList)
            {
                var parts = sourcesPair.Split(SourcesListKeyValueSeparator);
                sourcesList.Add(new DLL_TrackSource(
                    parts[0].Replace(
                    "%SLPSEP%", SourcesListPairSeparator.ToString(CultureInfo.InvariantCulture)).Replace(
                    "%SLVPSEP%", SourcesListKeyValueSeparator.ToString(CultureInfo.InvariantCulture)),
                    parts[1].Replace(
                    "%SLPSEP%", SourcesListPairSeparator.ToString(CultureInfo.InvariantCulture)).Replace(
                    "%SLVPSEP%", SourcesListKeyValueSeparator.ToString(CultureInfo.InvariantCulture))));
            }
            return sourcesList;
        }
        /// <summary>
        /// True when any non-empty text field exceeds its limit (200 for Artist and Title, 255 for
        /// the rest); null or empty fields always pass. The limits equal the TrackDataMaxSize
        /// constants in CommonSettings, so changing one needs the other.
        /// </summary>
        public static bool TrackDataBreaksConstraints(DLL_Track track)
        {
            if (!string.IsNullOrEmpty(track.Artist) && track.Artist.Length > 200)
                return true;
            if (!string.IsNullOrEmpty(track.Title) && track.Title.Length > 200)
                return true;
            if (!string.IsNullOrEmpty(track.Remixer) && track.Remixer.Length > 255)
                return true;
            if (!string.IsNullOrEmpty(track.PublishingLabel) && track.PublishingLabel.Length > 255)
                return true;
            if (!string.IsNullOrEmpty(track.PreviewURL) && track.PreviewURL.Length > 255)
                return true;
            if (!string.IsNullOrEmpty(track.CoverURL) && track.CoverURL.Length > 255)
                return true;
            return false;
        }
    }
}
