/*
 * Kinds of automatic sync action; each of the 16 names matches one SaveSync method in
 * ActionManager, such as MultiMarkListened for SaveSyncMultiMarkListenedAction.
 */
namespace Core.AutoSync
{
    public enum AutoSyncAction
    {
        AddMultipleToPlaylist,
        UpdateMultipleToPlaylist,
        UpdateMultipleToShortlist,
        AddToShortlist,
        RemoveFromPlaylist,
        RemoveFromShortlist,
        RemoveMultipleFromPlaylist,
        RemoveMultipleFromShortlist,
        MarkListened,
        MarkNotListened,
        AddHistory,
        ChangeSources,
        LastFetchTimesChanged,
        CustomEvent,
        MultiMarkListened,
        UpdateFilters
    }
}
