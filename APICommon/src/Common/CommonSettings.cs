/*
 * Shared constants: retention periods in days, maximum track text lengths, temporary login code
 * lifetime in hours, and a support message for error text.
 */
namespace APICommon.Common
{
    public class CommonSettings
    {
        public const int DaysToRetainListeningHistory = 180;
        public const int DaysToRetainLastFetchTimes = 365;
        /// <summary>
        /// TrackDataBreaksConstraints uses literal limits equal to these values; keep them in step.
        /// </summary>
        public const int TrackDataMaxSize_Artist = 200;
        public const int TrackDataMaxSize_Title = 200;
        public const int TrackDataMaxSize_Remixer = 255;
        public const int TrackDataMaxSize_PublishingLabel = 255;
        public const int TrackDataMaxSize_PreviewURL = 255;
        public const int TrackDataMaxSize_CoverURL = 255;
        public const int TemporaryLoginCodeValidDurationHours = 2;
        public const string SupportMessage = "If this problem persists please generate a report in the help menu and send it to support.";
    }
}
