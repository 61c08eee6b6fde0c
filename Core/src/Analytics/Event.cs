/*
 * Analytics event names for shortlist and cart additions, track plays, shutdown, and the start,
 * finish or cancel of music fetches and searches.
 */
namespace Core.Analytics
{
    public enum Event
    {
        AddToShortlist,
        AddToStoreCart,
        AddToSollavanCart,
        PlaylistTrackPlayed,
        ShortlistTrackPlayed,
        Shutdown,
        GetCancelled,
        GetChartPlaylist,
        GetFinished,
        GetLatest,
        GetLatestFollowed,
        GetMoreByArtist,
        GetMoreByPublishingLabel,
        GetPopular,
        GetStoreCharts,
        RecheckPrices,
        Search,
        SearchCancelled,
        SearchFinished
    }
}
