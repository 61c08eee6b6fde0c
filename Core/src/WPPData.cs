/*
 * Holds the release JSON read by ResolveExtendedTrackData, with field names mirroring the keys it
 * reads.
 */
using System.Collections.Generic;

namespace Core
{
    public class WPPData 
    {
        /// <summary>
        /// Initialised so that an empty release still yields an empty list.
        /// </summary>
        public List<WPPReleaseTrack> releaselist = new List<WPPReleaseTrack>();
    }

    public class WPPReleaseTrack
    {
        public string track_id;
        public string name;
        public string title;
        public string price;
        public string path;
        public int bpm;
    }
}
