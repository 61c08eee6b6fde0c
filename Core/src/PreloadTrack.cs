/*
 * Pairs a track with the track list types it is tied to.
 */
using System.Collections.Generic;
using APICommon.Common;

namespace Core
{
    public class PreloadTrack
    {
        public DLL_Track Track;
        public List<TrackListType> TrackListTypes;
    }
}
