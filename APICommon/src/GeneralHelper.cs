/*
 * Epoch conversions, relative-time text and an e-mail address check, all stateless.
 */
using System;
using System.Net.Mail;
using System.Text;

namespace APICommon
{
    /// <summary>
    /// Small conversions shared by the client: Base64, epoch times, "time since" text and e-mail
    /// address checks.
    /// </summary>
    public static class GeneralHelper
    {
        /// <summary>
        /// UTC, so EpochSecondsToDateTime and ConvertEpochMillisecondsToUtcDateTime return UTC
        /// times.
        /// </summary>
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static string Base64Encode(string plainText)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));
        }

        public static DateTime EpochSecondsToDateTime(long epochSeconds)
        {
            return Epoch.AddSeconds(epochSeconds);
        }

        public static DateTime ConvertEpochMillisecondsToUtcDateTime(long epochMilliseconds)
        {
            return Epoch.AddMilliseconds(epochMilliseconds);
        }

        public static long ConvertUtcDateTimeToEpochMilliseconds(DateTime utcDateTime)
        {
            // Kind is not checked, so a local time is subtracted as if it were UTC. Fractions of a
            // millisecond are truncated.
            return (long)(utcDateTime - Epoch).TotalMilliseconds;
        }

        /// <summary>
        /// How long ago a local time was, in its largest whole unit, for example "3 hours ago".
        /// </summary>
        public static string ConvertDateToTimeSinceString(DateTime localDateTime)
        {
            // A time in the future gives a negative span and falls into "just now".
            TimeSpan since = DateTime.Now - localDateTime;
            if (since.TotalMinutes < 1)
            {
                return "just now";
            }
            if (since.TotalHours < 1)
            {
                return PluralUnit((int)since.TotalMinutes, "minute");
            }
            if (since.TotalDays < 1)
            {
                return PluralUnit((int)since.TotalHours, "hour");
            }
            // Months count as 30 days and years as 365: 45 days gives "1 month ago", 364 days "12
            // months ago", 400 days "1 year ago".
            if (since.TotalDays < 30)
            {
                return PluralUnit((int)since.TotalDays, "day");
            }
            if (since.TotalDays < 365)
            {
                return PluralUnit((int)(since.TotalDays / 30), "month");
            }
            return PluralUnit((int)(since.TotalDays / 365), "year");
        }

        private static string PluralUnit(int count, string unit)
        {
            // 1 gives "1 hour ago", 2 gives "2 hours ago".
            return count + " " + unit + (count == 1 ? "" : "s") + " ago";
        }

        /// <summary>
        /// True for a single address of the form name@domain.tld with nothing around it.
        /// </summary>
        public static bool IsValidEmail(this string emailAddress)
        {
            if (string.IsNullOrWhiteSpace(emailAddress))
            {
                return false;
            }
            try
            {
                var address = new MailAddress(emailAddress);
                // MailAddress also accepts forms like a display name with the address in angle
                // brackets. Comparing Address to the input rejects those, and the dot test rejects
                // a bare host such as localhost.
                return address.Address == emailAddress && address.Host.Contains(".");
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
