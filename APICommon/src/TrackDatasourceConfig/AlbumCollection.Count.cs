using System.Json;
using HtmlAgilityPack;

namespace APICommon.TrackDatasourceConfig
{
    /// <summary>
    /// Reads the albums from a JSON array or from the HTML nodes that an album path selected; any
    /// other source, or none, holds no albums.
    /// </summary>
    public partial class AlbumCollection
    {
        private int GetCount()
        {
            var jsonAlbums = _collection as JsonArray;
            if (jsonAlbums != null)
            {
                return jsonAlbums.Count;
            }

            var htmlAlbums = _collection as HtmlNodeCollection;
            if (htmlAlbums != null)
            {
                return htmlAlbums.Count;
            }

            return 0;
        }

        private object GetItem(int index)
        {
            var jsonAlbums = _collection as JsonArray;
            if (jsonAlbums != null)
            {
                return jsonAlbums[index];
            }

            return ((HtmlNodeCollection)_collection)[index];
        }
    }
}
