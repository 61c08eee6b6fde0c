using System.Json;
using HtmlAgilityPack;

namespace APICommon.TrackDatasourceConfig
{
    public partial class AlbumCollection
    {
        private int GetCount()
        {
            var htmlNodes = _collection as HtmlNodeCollection;
            if (htmlNodes != null)
            {
                return htmlNodes.Count;
            }

            var jsonArray = _collection as JsonArray;
            return jsonArray != null ? jsonArray.Count : 0;
        }

        private object GetItem(int index)
        {
            var htmlNodes = _collection as HtmlNodeCollection;
            if (htmlNodes != null)
            {
                return htmlNodes[index];
            }

            return ((JsonArray)_collection)[index];
        }
    }
}
