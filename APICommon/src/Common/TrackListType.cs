/*
 * Defines the kinds of track list, with None at zero.
 */
namespace APICommon.Common
{
    public enum TrackListType
    {
        None = 0,
        Playlist = 1,
        Shortlist = 2
    }
}
