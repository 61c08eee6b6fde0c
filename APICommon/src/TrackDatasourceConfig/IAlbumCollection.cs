/*
 * Describes a counted, indexable album collection that exposes its items as untyped objects.
 */
using APICommon.Common;

namespace APICommon.TrackDatasourceConfig
{
    public interface IAlbumCollection
    {
        bool HasAlbums { get; }
        int Count { get; }
        object this[int index] { get; set; }
    }
}
