using System;

namespace APICommon.Common
{
    /// <summary>
    /// Entry of the legacy TrackHistory.dat listening history; it holds no title or artist, so
    /// that history is discarded on migration.
    /// </summary>
    [Serializable]
    public class DLL_ListenedTrack
    {
    }
}
