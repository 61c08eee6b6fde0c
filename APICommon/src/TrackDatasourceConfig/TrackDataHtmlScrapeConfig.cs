/*
 * Holds the scrape settings for one page of tracks: where the tracks sit in the document, how to
 * reach the next page, and one TrackDataItemConfig for each standard track field, such as title,
 * artist, label, price and BPM. TrackDatasourceConfig holds two of these, one for the main listing
 * and one for drill-down pages, and both are serialized with the rest of that config.
 */
using System;
using System.Collections.Generic;

namespace APICommon.TrackDatasourceConfig
{
    [Serializable()]
    public class TrackDataHtmlScrapeConfig
    {
        //The path to the sub-element containing the tracks defined in the document
        public string RootTracksElementXPath { get; set; }

        public TrackDataItemConfig EmbeddedSourceData { get; set; }

        public TrackDataItemConfig RootTracksPath { get; set; }

        public TrackDataItemConfig VariousArtistsIdentifier { get; set; }

        //how to get to the next page URL for this page.
        public TrackDataItemConfig NextPageUrl { get; set; }


        //Standard track fields. 

        public TrackDataItemConfig Title { get; set; }
        public TrackDataItemConfig MixName { get; set; }
        public TrackDataItemConfig MoreInfoUrl { get; set; }
        public TrackDataItemConfig Artist { get; set; }
        public TrackDataItemConfig Remixer { get; set; }
        public TrackDataItemConfig PublishingLabel { get; set; }
        public TrackDataItemConfig Genres { get; set; }
        public TrackDataItemConfig ReleaseDate { get; set; }
        public TrackDataItemConfig CatalogueNumber { get; set; }
        public TrackDataItemConfig PreviewUrl { get; set; }
        public TrackDataItemConfig Price { get; set; }
        public TrackDataItemConfig CoverUrl { get; set; }
        public TrackDataItemConfig Bpm { get; set; }
        public TrackDataItemConfig FromReleaseTitle { get; set; }

        /// <summary>
        /// This stays null unless a config sets it, so code that reads the list must allow for
        /// that.
        /// </summary>
        public List<TrackDataItemConfig> StopMarkers { get; set; }
    }
}
