/*
 * Groups item configs for album-based sources: where the album list and its next-page link sit in
 * a JSON document, for normal and search results, and where each album's track info comes from.
 */
using System;
using Newtonsoft.Json;

namespace APICommon.TrackDatasourceConfig
{
    [Serializable()]
    public class TrackDataAlbumScrapeConfig
    {
        public TrackDataItemConfig RootAlbumsJsonBlob { get; set; }
        public TrackDataItemConfig RootAlbumsArrayPath { get; set; }
        public TrackDataItemConfig RootAlbumsNextPageUrl { get; set; }

            public TrackDataItemConfig SearchRootAlbumsJsonBlob { get; set; }
            public TrackDataItemConfig SearchRootAlbumsArrayPath { get; set; }
            public TrackDataItemConfig SearchRootAlbumsNextPageUrl { get; set; }
            public TrackDataItemConfig AlbumBasedTrackInfoUrl { get; set; }
            public TrackDataItemConfig SearchAlbumBasedTrackInfoUrl { get; set; }
    }
}
