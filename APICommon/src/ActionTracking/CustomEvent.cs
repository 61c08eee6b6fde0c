/*
 * Names the client events recorded via ActionCustomEvent. That class stores the member name, so
 * renaming a member changes the stored text.
 */
namespace APICommon.ActionTracking
{
    public enum CustomEvent
    {
        RecheckPrices = 0,
        GetLatest = 1,
        GetLatestFollowed = 2,
        GetPopular = 3,
        GetStoreCharts = 4,
        GetChartPlaylist = 5,
        GetMoreByArtist = 6,
        GetMoreByLabel = 7,
        GetFinished = 8,
        GetCancelled = 9,
        Search = 10,
        SearchFinished = 11,
        SearchCancelled = 12,
        Startup = 13,
        Shutdown = 14,
        PlaylistTracksListened = 15
    }
}
