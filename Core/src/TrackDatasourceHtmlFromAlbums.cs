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
    /// Processes Html based on the Album based track info
    /// </summary>
    public class TrackDatasourceHtmlFromAlbums : TrackDatasourceHtml
    {
        #region Fields

        protected readonly TrackDataAlbumScrapeConfig AlbumScrapeConfig;

        #endregion Fields

        #region Constructors
        /// <summary>
        /// Standard Constructor
        /// </summary>
        internal TrackDatasourceHtmlFromAlbums() 
        {
        }

        /// <summary>
        /// Configured Constructor
        /// </summary>
        internal TrackDatasourceHtmlFromAlbums(TrackDatasourceConfig configuration)
            : base(configuration)
        {
            AlbumScrapeConfig = configuration.AlbumScrapeConfig;
        }

        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// Extracts Dance Track Data from Response where there is more
        /// than one album nested within the main response and track data is 
        /// extracted one album at a time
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
            // Stays null unless the album branch reads one, and it is also returned as-is if
            // anything throws before BuildNextPageURL runs.
            string nextPageUrl = null;

            List<APICommon.Common.DLL_Track> albumTracks =
                   new List<APICommon.Common.DLL_Track>();

                // Counts every raw item that the per-album extractions report, including ones they
                // filtered out, so paging can tell an empty page from a page that was fully
                // filtered.
                int noOfRawTracks = 0;

            try
            {
                LogWriter.Debug("Loading JsonValue");

                // Starts as an empty array so it always holds a JsonValue,
                // even when the response is HTML and never parsed as JSON.
                JsonValue oJsonData = new JsonArray(new JsonValue[0]);

                // Holds the parsed page when the album array path is configured as HTML.
                HtmlAgilityPack.HtmlDocument oHTMLDocument = new HtmlAgilityPack.HtmlDocument();

                CurrentUrl = sourceUrl;

                bool olderTrackFound = false;

                LogWriter.Debug("Getting album items");

                TrackDataItemConfig lCfgAlbumsNextPageUrl;

                // Only album-based sources go through this override; every other source is handed
                // unchanged to the base HTML extractor.
                if (Configuration.IsAlbumBased)
                {
                    IAlbumCollection albumItemsCollection;
                    TrackDataItemConfig lCfgAlbumsArrayPath;
                    TrackDataItemConfig lCfgAlbumBasedTrackInfoUrl;

                    // Search uses its own album paths only when a search array path is configured;
                    // otherwise all three settings fall back to the normal listing paths together.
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

                    string albumItemsJsonString = string.Empty;

                    // Determine whether this is json or HTML and create
                    // an IAlbumCollection implementation to provide a common
                    // interface for processing
                    if (lCfgAlbumsArrayPath.DataType.Equals("json"))
                    {
                        try
                        {
                            // A null response is loaded as an empty string, so it goes to the
                            // catch below instead of failing in GetBytes.
                            oJsonData =
                                JsonValue.Load(
                                    new MemoryStream(Encoding.UTF8.GetBytes(oResponseData ?? "")));
                        }
                        catch (Exception e)
                        {
                            // oResponseData.Length throws here when the response is null, and that
                            // exception is then caught by the outer handler.
                            LogWriter.Error(
                                APICommon.Common.ErrorHandler.ExtractExceptionInfo(
                                    e,
                                    string.Format("[{0}] Failed loading json value from ResponseLength[{1}] of URL[{2}]",
                                        Name,
                                        oResponseData.Length,
                                        sourceUrl),
                                    false));
                            // On a parse failure an empty object is used instead, so the path
                            // lookups below just come back empty and the page yields no albums.
                            oJsonData =
                                JsonValue.Load(
                                    new MemoryStream(Encoding.UTF8.GetBytes("{}")));
                        }

                        albumItemsJsonString = GetValueFromConfiguredPath(oJsonData, lCfgAlbumsArrayPath, "RootTracks");

                        if (!String.IsNullOrEmpty(albumItemsJsonString))
                        {
                            // The configured path gives back the album list as JSON text, so it is
                            // parsed again, and the "as" cast gives null when the text is not an
                            // array.
                            albumItemsCollection =
                            new AlbumCollection(
                                JsonValue.Load(
                                    new MemoryStream(Encoding.UTF8.GetBytes(albumItemsJsonString ?? "")))
                                    as JsonArray);
                        }
                        else
                        {
                            LogWriter.Error("Name[" + Name + "] Failed loading json value from albumItemsJsonString" );

                            // "{}" is an object, so the "as JsonArray" cast gives null and the
                            // collection is built with no albums.
                            albumItemsCollection =
                                new AlbumCollection(
                                    JsonValue.Load(
                                        new MemoryStream(Encoding.UTF8.GetBytes("{}")))
                                        as JsonArray);
                        }
                    }
                    else
                    {
                        // Load HTML Document
                        oHTMLDocument =
                            new HtmlAgilityPack.HtmlDocument();

                        oHTMLDocument.LoadHtml(oResponseData);

                        // SelectNodes returns null when nothing matches, and that case is left to
                        // the collection's HasAlbums check.
                        albumItemsCollection =
                            new AlbumCollection(oHTMLDocument.DocumentNode.SelectNodes(lCfgAlbumsArrayPath.ElementPath));
                    }

                    if (albumItemsCollection != null && albumItemsCollection.HasAlbums)
                    {
                        LogWriter.Debug(string.Format("Album items extracted [{0}]", albumItemsCollection.Count));

                        // Pass each to configured handler for extraction of each Track item
                        for (int i = 0; i < albumItemsCollection.Count; i++)
                        {
                            object albumItem = albumItemsCollection[i];

                            // Set before each per-album extraction so the shared extraction code
                            // can read fields from the current album as well as from the fragment.
                            AlbumItem = albumItem;
                            AlbumItemRewritten = AlbumItem;

                            string jsonFragment;

                            if (lCfgAlbumsArrayPath.DataType.Equals("json"))
                            {
                                // The fragment is either the album's track data or a URL to it,
                                // depending on configuration, and it is passed on as the response
                                // data for the nested extraction.
                                jsonFragment = GetValueFromConfiguredPath((albumItem as JsonValue), lCfgAlbumBasedTrackInfoUrl, "AlbumBasedRootTracks");
                            }
                            else
                            {
                                jsonFragment = GetValueFromConfiguredPath((albumItem as HtmlNode), lCfgAlbumBasedTrackInfoUrl, "AlbumBasedRootTracks");
                            }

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

                            // This overload takes an explicit scrape config and runs once per
                            // album, so every album is parsed with the same HtmlScrapeConfig.
                            TrackFetchResult albumFetchResult =
                                ExtractTrackDataFromResponse(
                                Configuration.HtmlScrapeConfig,
                                    contentUrl,
                                    jsonFragment,
                                    ignoreGenre,
                                    isSearch);

                            albumTracks.AddRange(albumFetchResult.GetTracksFound());

                                // Only the last album's flag is kept, but the loop breaks as soon
                                // as it becomes true, so a true value is never overwritten.
                                olderTrackFound = albumFetchResult.OlderTrackFound();

                                noOfRawTracks += albumFetchResult.GetNoOfRawTracksFound();

                                if (olderTrackFound)
                                    break;

                        } // for (int i = 0; i < albumItemsCollection.Count; i++)
                    } // if (albumItemsCollection != null)


                    // Scrape out paging
                    if (lCfgAlbumsArrayPath.DataType.Equals("json"))
                    {
                        // JSON sources read the next page from oJsonData, HTML sources from the
                        // loaded HTML document.
                        nextPageUrl = GetValueFromConfiguredPath((JsonValue)oJsonData, lCfgAlbumsNextPageUrl, "NextPage");
                    }
                    else
                    {
                        nextPageUrl = GetValueFromConfiguredPath(oHTMLDocument.DocumentNode, lCfgAlbumsNextPageUrl, "NextPage");
                    }


                }
                else
                {
                   return base.ExtractTrackDataFromResponse(sourceUrl, oResponseData, ignoreGenre, isSearch);
                }

                // Listing runs are limited by MaxPagesToFetchOnGetLatest, and searches by the
                // configured search page limit.
                int lNoOfPagesToFetch = MaxPagesToFetchOnGetLatest;


                if (isSearch)
                {
                    lNoOfPagesToFetch= Configuration.MaxSearchPagesToFetch;
                }


                // Deterime next page to fetch
                // By supplying olderTrackFound we stop paging to next page.
                nextPageUrl = BuildNextPageURL(sourceUrl, nextPageUrl, olderTrackFound, noOfRawTracks, lNoOfPagesToFetch);
            }
            catch (Exception exc)
            {
                LogWriter.Error(
                    APICommon.Common.ErrorHandler.ExtractExceptionInfo(
                        exc, string.Format("Source[{0}] Failed extracting album data from response", Name), false));
            }
            // Tracks gathered before an exception are still returned, together with whatever next
            // page URL was set by then.
            return new TrackFetchResult(albumTracks, nextPageUrl, noOfRawTracks);
        }
        #endregion
    }
}
