#region Using Directives

using APICommon.TrackDatasourceConfig;
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.IO;
using System.Json;
using System.Text;
using APICommon;

#endregion

namespace Core
{
    /// <summary>
    /// Processes Onlne Html Source
    /// </summary>
    public class TrackDatasourceHtmlFromJsonBlob : TrackDatasourceHtml
    {
        #region Fields

        /// <summary>
        /// Holds the album paths, including the paths that pull the JSON blob out of the page.
        /// </summary>
        protected readonly TrackDataAlbumScrapeConfig AlbumScrapeConfig;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Standard Constructor
        /// </summary>
        internal TrackDatasourceHtmlFromJsonBlob()
        {
        }

        /// <summary>
        /// Configured Constructor
        /// </summary>
        internal TrackDatasourceHtmlFromJsonBlob(TrackDatasourceConfig configuration)
            : base(configuration)
        {
            AlbumScrapeConfig = configuration.AlbumScrapeConfig;
        }

        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// Extracts Track Data from Response to a list of Tracks found
        /// </summary>
        /// <param name="sourceUrl">When the original request was issued</param>
        /// <param name="oResponseData">Response Data</param>
        /// <returns>List()</returns>
        public override TrackFetchResult ExtractTrackDataFromResponse(
            string sourceUrl,
            string oResponseData,
            bool ignoreGenre,
            bool isSearch)
        {
            // Stays null unless paging is reached, and it is also returned as-is after an
            // exception.
            string nextPageUrl = null;

            List<APICommon.Common.DLL_Track> albumTracks =
                   new List<APICommon.Common.DLL_Track>();

                int noOfRawTracks = 0;

            // The whole extraction is wrapped so that a failure still returns the tracks gathered
            // so far instead of throwing to the caller.
            try
            {
                // Load HTML Document
                HtmlAgilityPack.HtmlDocument oHTMLDocument =
                    new HtmlAgilityPack.HtmlDocument();

                oHTMLDocument.LoadHtml(oResponseData);

                LogWriter.Debug("HTML loaded");

                CurrentUrl = sourceUrl;

                bool olderTrackFound = false;

                LogWriter.Debug("Getting track items");

                TrackDataItemConfig lCfgAlbumsNextPageUrl = null;

                // Use this to store the json from Json blob within html document
                string sJsonBlob = null;

                // Search uses the search blob path when one is set; otherwise the normal blob path
                // is tried. With neither set, no blob is read.
                if (isSearch && AlbumScrapeConfig.SearchRootAlbumsJsonBlob != null)
                {
                    sJsonBlob = GetValueFromConfiguredPath(oHTMLDocument.DocumentNode,
                                AlbumScrapeConfig.SearchRootAlbumsJsonBlob,
                                "Blob");

                }
                else if (AlbumScrapeConfig.RootAlbumsJsonBlob != null)
                {
                    sJsonBlob = GetValueFromConfiguredPath(oHTMLDocument.DocumentNode,
                                AlbumScrapeConfig.RootAlbumsJsonBlob,
                                "Blob");
                }
                // Stays null when the page has no blob, so the JSON album lookup below is then
                // given null.
                JsonValue jsonValue = null;

                if (!String.IsNullOrEmpty(sJsonBlob))
                {
                    // JsonValue.Load throws on malformed blob text, and that exception goes to the
                    // outer catch.
                    jsonValue = JsonValue.Load(
                                new MemoryStream(Encoding.UTF8.GetBytes(sJsonBlob)));
                }
                else
                {
                    LogWriter.Debug("No Relevant Blob Data Extracted from HTML");
                }

                // Non-album sources are handed to the base class with the page itself.
                if (Configuration.IsAlbumBased)
                {

                    TrackDataItemConfig lCfgAlbumsArrayPath;
                    TrackDataItemConfig lCfgAlbumBasedTrackInfoUrl;

                    object lAlbumsArray = null;
                    int albumArrayLength = 0;

                    // If search occurring, if we have a specific search instruction for drill
                    // down content url on album search lets use that

                    if (isSearch && AlbumScrapeConfig.SearchRootAlbumsArrayPath != null)
                    {
                        lCfgAlbumsArrayPath = AlbumScrapeConfig.SearchRootAlbumsArrayPath;
                        lCfgAlbumBasedTrackInfoUrl = AlbumScrapeConfig.SearchAlbumBasedTrackInfoUrl;
                        lCfgAlbumsNextPageUrl = AlbumScrapeConfig.SearchRootAlbumsNextPageUrl;
                    }
                    else
                    {
                        lCfgAlbumsArrayPath = AlbumScrapeConfig.RootAlbumsArrayPath;
                        lCfgAlbumBasedTrackInfoUrl = AlbumScrapeConfig.AlbumBasedTrackInfoUrl;
                        lCfgAlbumsNextPageUrl = AlbumScrapeConfig.RootAlbumsNextPageUrl;

                    }

                    if (lCfgAlbumsArrayPath.DataType.Equals("json"))
                    {
                        // This uses the same array path as the data type check and the fragment
                        // config, following the search setting.
                        string sJsonResult = GetValueFromConfiguredPath(jsonValue, lCfgAlbumsArrayPath, "RootAlbums");

                        // A null or empty result becomes an empty stream, which Load rejects, so
                        // the exception goes to the outer catch.
                        lAlbumsArray =
                            JsonValue.Load(
                                new MemoryStream(Encoding.UTF8.GetBytes(sJsonResult ?? "")))
                                as JsonArray;

                        if (lAlbumsArray != null)
                            albumArrayLength = (lAlbumsArray as JsonArray).Count;
                    }
                    else
                    {
                        // Extract results from JsonBlob
                        if (isSearch && AlbumScrapeConfig.SearchRootAlbumsArrayPath != null)
                        {
                            // For HTML the album nodes are taken from the document itself, not
                            // from the blob.
                            lAlbumsArray =
                                oHTMLDocument.DocumentNode.SelectNodes(AlbumScrapeConfig.SearchRootAlbumsArrayPath.ElementPath);

                        }
                        else
                        {
                            lAlbumsArray =
                                oHTMLDocument.DocumentNode.SelectNodes(AlbumScrapeConfig.RootAlbumsArrayPath.ElementPath);
                        }

                        if (lAlbumsArray != null)
                            albumArrayLength = (lAlbumsArray as HtmlNodeCollection).Count;


                    }

                    if (lAlbumsArray != null)
                    {
                        LogWriter.Debug("Album items extracted [" + albumArrayLength + "]");

                        // Pass each to configured handler for extraction
                        // of each Track item
                        for (int i = 0; i < albumArrayLength; i++)
                        {
                            // The stop check happens before each album, so an album that has
                            // started is always finished.
                            if (BackgroundJobManager.StopIsPending())
                            {
                                LogWriter.Warn("Name[" + Name + "] Background job cancel is pending so cancelled extraction");
                                break;
                            }

                            string jsonFragment;
                            string itemLocation = "toplevel";

                            // Based on whether album is DataType of Album, we handle the
                            // album properties differently 
                            AlbumItemType = lCfgAlbumsArrayPath.DataType;

                            if (AlbumItemType.Equals("json"))
                            {
                                JsonValue albumItem = (lAlbumsArray as JsonArray)[i];

                                AlbumItem = albumItem;

                                jsonFragment = GetValueFromConfiguredPath(albumItem, lCfgAlbumBasedTrackInfoUrl,
                                    "AlbumBasedRootTracks");
                            }
                            else
                            {
                                HtmlNode albumItem = (lAlbumsArray as HtmlNodeCollection)[i];

                                // Because Common API code is not compatible with MONO
                                // We need to render the HTMLAgility fragment into a new HTML Document
                                // and return that as AlbumItemRewritten
                                AlbumItem = albumItem;

                                // Serialising the node and parsing it again gives
                                // AlbumItemRewritten a standalone document root that contains only
                                // this album.
                                string albumSerialized = albumItem.WriteTo();

                                HtmlAgilityPack.HtmlDocument oAlbumHTMLDocument =
                                    new HtmlAgilityPack.HtmlDocument();

                                oAlbumHTMLDocument.LoadHtml(albumSerialized);

                                AlbumItemRewritten = oAlbumHTMLDocument.DocumentNode;

                                // Primary JSON Fragment
                                jsonFragment = GetValueFromConfiguredPath(albumItem, lCfgAlbumBasedTrackInfoUrl,
                                        "AlbumBasedRootTracks");

                                // Drill-down is considered only for HTML albums, and only when the
                                // match source, the match value and the drill-down config are all
                                // set.
                                if (Configuration.DrillDownMatchSource != null
                                    && Configuration.DrillDownScrapeConfig != null
                                    && Configuration.DrillDownMatchValue != null)
                                {
                                    // See if we match configured drilldown fragment
                                    string drillDownFragment = GetValueFromConfiguredPath(albumItem,
                                        Configuration.DrillDownMatchSource,
                                        "DrillDownTest");
                                    
                                    // The match is exact and case-sensitive. A null lookup result
                                    // would throw here and end the whole page.
                                    if (drillDownFragment.Equals(Configuration.DrillDownMatchValue))
                                    {
                                        // Locatin corresponds to DrillDownScrapeConfig section in Json Config
                                        itemLocation = "drilldown";

                                    }
                                }
                            }

                            /////////////////////////////////////////////////////////

                            // If scrape url is "from response" we should use the content URL generated
                            // on this iteration of the loop rather than the source URL in order to get
                            // any complex appending of base URL or querystring.
                            string contentUrl = sourceUrl;

                            // if scrape URL is configured to use the PerRequestBaseURL we need use it as the
                            // the content URL
                            if (lCfgAlbumBasedTrackInfoUrl.GetsValueFromUrlRequest())
                            {
                                // Last PerRequestUrl on details page is the preview url
                                contentUrl = PerRequestUrl;
                            }

                            TrackFetchResult albumFetchResult = null;
                            // Drill-down albums are parsed with DrillDownScrapeConfig, and all
                            // other albums with HtmlScrapeConfig.
                            if (itemLocation.Equals("drilldown"))
                            {
                                albumFetchResult = ExtractTrackDataFromResponse(
                                  Configuration.DrillDownScrapeConfig, contentUrl, jsonFragment,
                                    ignoreGenre,  isSearch);
                            }
                            else
                            {
                                albumFetchResult =
                                ExtractTrackDataFromResponse(
                                Configuration.HtmlScrapeConfig,
                                 contentUrl,
                                    jsonFragment,
                                    ignoreGenre,
                                    isSearch);
                            }

                            albumTracks.AddRange(albumFetchResult.GetTracksFound());

                            olderTrackFound = albumFetchResult.OlderTrackFound();

                            noOfRawTracks += albumFetchResult.GetNoOfRawTracksFound();

                            // Stops at the first album that contains a track older than the
                            // threshold, so later albums on the page are skipped.
                            if (olderTrackFound)
                                break;

                        } // for (int i = 0; i < albumArrayLength; i++)
                    } // if (lAlbumsArray != null)

                    // Scrape out paging
                    if (lCfgAlbumsArrayPath.DataType.Equals("json"))
                    {
                        // The next page link is always read from the full HTML document, whatever
                        // the album data type.
                        nextPageUrl = GetValueFromConfiguredPath(oHTMLDocument.DocumentNode, lCfgAlbumsNextPageUrl, "NextPage");
                    }
                    else
                    {
                        // We need to harvest next page Url from full Html document here
                        nextPageUrl = GetValueFromConfiguredPath(oHTMLDocument.DocumentNode, lCfgAlbumsNextPageUrl, "NextPage");
                    }




                }
                else
                {
                    return base.ExtractTrackDataFromResponse(sourceUrl, oResponseData, ignoreGenre, isSearch);
                }


                // A search uses the configured search page limit in place of the listing limit.
                int lNoOfPagesToFetch = MaxPagesToFetchOnGetLatest;


                if (isSearch)
                {
                    lNoOfPagesToFetch = Configuration.MaxSearchPagesToFetch;
                }

                                // Deterime next page to fetch
                // By supplying olderTrackFound we stop paging to next page.
                nextPageUrl = BuildNextPageURL(sourceUrl, nextPageUrl, olderTrackFound, noOfRawTracks, lNoOfPagesToFetch);

            }
            catch (Exception exc)
            {
                LogWriter.Error(
                    APICommon.Common.ErrorHandler.ExtractExceptionInfo(
                        exc, string.Format("Source[{0}] Failed extracting trackdata from response", Name), false));
            }
            return new TrackFetchResult(albumTracks, nextPageUrl, noOfRawTracks);
        }
        #endregion
    }
}
