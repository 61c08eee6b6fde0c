/*
 * Music file kinds: track, stem, or all.
 */
namespace Core
{
    public enum MusicFileTypes
    {
        Track,
        Stem,
        All
    }
}
