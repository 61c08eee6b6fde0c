/*
 * Defines the codes that identify each kind of tracked action, plus the status a stored action can
 * have. ActionTrackingHelper switches on the code to choose a payload type, and it maps only codes
 * 0 to 4.
 */
namespace APICommon.ActionTracking
{
    /// <summary>
    /// Every value is explicit, so a new member needs its own unused number rather than a
    /// reordering.
    /// </summary>
    public enum ActionCode
    {
        AddToShortlist = 0,
        AddToSollavanCart = 1,
        AddToStoreCart = 2,
        InAppMessageRead = 3,
        CustomEvent = 4,
        SyncUpdateFilters = 5,
        SyncAddMultipleToPlaylist = 6,
        SyncUpdateMultipleToPlaylist = 7,
        SyncUpdateMultipleToShortlist = 8,
        SyncAddToShortlist = 9,
        SyncRemoveFromPlaylist = 10,
        SyncRemoveMultipleFromPlaylist = 11,
        SyncRemoveFromShortlist = 12,
        SyncRemoveMultipleFromShortlist = 13,
        SyncMarkListened = 14,
        SyncMarkNotListened = 15,
        SyncAddHistory = 16,
        SyncChangeSources = 17,
        SyncCustomEvent = 18,
        SyncFullResync = 19,
        SyncLastFetchTimesChanged = 20,
        SyncMultiListened = 21,
        RemoveFromShortlist = 22,
        MarkListened = 23,
        ShortlistToBuy = 24
    }

    /// <summary>
    /// Status is set on each action and on RemoteAction.
    /// </summary>
    public enum ActionStatus
    {
        Fresh = 0,
        Consumed = 1,
        Expired = 2
    }
}
