/*
 * Player error kinds shared across platforms: unknown or source not found.
 */
namespace Core
{
    public enum MediaPlayerCommonError
    {
        Unknown,
        SourceNotFound
    }
}
