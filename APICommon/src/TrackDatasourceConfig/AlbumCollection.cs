/*
 * Wraps any object as a read-only album collection whose count and items come from GetCount and
 * GetItem, and whose indexer throws NotSupportedException on assignment.
 */
using System;

namespace APICommon.TrackDatasourceConfig
{
    public partial class AlbumCollection : IAlbumCollection
    {
        object _collection;

        public AlbumCollection(object collection)
        {
            _collection = collection;
        }

        public bool HasAlbums
        {
            // The null check short-circuits, so GetCount is never reached when no collection was
            // given.
            get { return _collection != null && GetCount() > 0; }
        }

        public int Count
        {
            get { return GetCount(); }
        }

        public object this[int index]
        {
            get { return GetItem(index); }
            set { throw new NotSupportedException(); }
        }
    }
}
