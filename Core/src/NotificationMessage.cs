/*
 * Notification kinds: general, track added to shortlist, playlist tracks skipped.
 */
namespace Core
{
    public enum NotificationMessage
    {
        General,
        TrackAddedToShortlist,
        PlaylistTracksSkipped
    }
}
