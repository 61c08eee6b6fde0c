/*
 * Highlight or unhighlight a track list item.
 */
namespace Core
{
    public enum UpdateTracklistItemType
    {
        Highlight,
        Unhighlight
    }
}
