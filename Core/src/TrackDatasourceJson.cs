/*
 * Reads one page of JSON track listings from a music store and turns it into DLL_Track objects
 * with per-format prices, following paths held in the datasource's HtmlScrapeConfig. The
 * constructor copies each configuration value onto the inherited datasource properties.
 * ExtractTrackDataFromResponse handles one fetched page per call: it parses the JSON, walks each
 * track item and drops items lacking a title, catalogue number, usable date or price. It returns
 * the kept tracks together with the next page URL. DownloadTrackCoverArt may first load a track's
 * more-info HTML page into _trackMoreInfoDocument, which GetValueFromMoreInfoHtmlNodeAttribute
 * reads, and GetAddTracksToCartURL builds the store's cart link.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Json;
using System.Text;
using APICommon;
using APICommon.Common;
using APICommon.TrackDatasourceConfig;
using APICommon.TrackComparison;
using HtmlAgilityPack;

namespace Core
{
    public class TrackDatasourceJson : TrackDatasource
    {
        /// <summary>
        /// Holds the paths for every track field, plus optional embedded-data, root-array,
        /// stop-marker and next-page paths; it is set only by the configuring constructor.
        /// </summary>
        protected readonly TrackDataHtmlScrapeConfig HTMLScrapeConfig;
        /// <summary>
        /// Root node of the current track's more-info page; it is cleared for each track item and
        /// filled only by CacheMoreInfoPageContent.
        /// </summary>
        protected HtmlNode _trackMoreInfoDocument;

        /// <summary>
        /// Leaves Configuration and HTMLScrapeConfig unset, so ExtractTrackDataFromResponse cannot
        /// run on an instance built this way.
        /// </summary>
        internal TrackDatasourceJson()
        {
        }

        /// <summary>
        /// Queries a datasource for track data
        /// </summary>
        /// <param name="configuration"></param>
        internal TrackDatasourceJson(APICommon.TrackDatasourceConfig.TrackDatasourceConfig configuration)
        {
            // Configuration settings
            Configuration = configuration;

            Genres = configuration.AvailableGenres;
            // Appends to the inherited URL list rather than replacing it.
            BaseDatasourceURLs.AddRange(configuration.BaseDatasourceURLs);
            BaseSearchURL = configuration.BaseSearchURL;
            IgnoreGenreWhenSearching = configuration.IgnoreGenreWhenSearching;
            BaseDatasourceDomain = configuration.BaseDatasourceDomain;
            SetNameLabelAndDescription(configuration.Name, configuration.Label, configuration.Description);
            RelaxPreviewMediaRestrictions = configuration.RelaxPreviewMediaRestrictions;
            DateFormat = configuration.DateFormat;
            TaxRate = configuration.TaxRate;
            LosslessWeighting = configuration.LosslessWeighting;
            LosslessChargeType = configuration.LosslessChargeType;
            CurrencyNeedsSettingOnSession = configuration.CurrencyNeedsSettingOnSession;
            CurrencyDefinitionType = configuration.CurrencyDefinitionType;
            CartRequiresLogin = configuration.CartRequiresLogin;
            CartLoggedInString = configuration.CartLoggedInString;
            CartIsMultiItemCapable = configuration.CartIsMultiItemCapable;
            CartLoginURL = configuration.CartLoginURL;
            ViewCartURL = configuration.ViewCartURL;
            AddToCartURL = configuration.AddToCartURL;
            AddToCartIsPost = configuration.AddToCartIsPost;
            CartPostContentType = configuration.CartPostContentType;
            AddToCartCustomHeaders = configuration.AddToCartCustomHeaders;
            AddToCartInBrowser = configuration.AddToCartInBrowser;
            AddToCartClientAccepts = configuration.AddToCartClientAccepts;
            AddToCartReferer = configuration.AddToCartReferer;
            SupressStampingViewCartURL = configuration.SupressStampingViewCartURL;
            AddToCartSuppressAffiliateTag = configuration.AddToCartSuppressAffiliateTag;
            HTMLScrapeConfig = configuration.HtmlScrapeConfig;
            AffiliateId = configuration.AffiliateId;
            AffiliateTag = configuration.AffiliateTag;
            UseAffiliateTag = configuration.UseAffiliateTag;
            FixedCurrencyCode = configuration.FixedCurrencyCode;
            UseDifferentURLsPerGenre = configuration.UseDifferentURLsPerGenre;
            CanSearch = configuration.CanSearch;
            CanRecheckPrices = configuration.CanRecheckPrices;
            CanGetLatest = configuration.CanGetLatest;
            CanUseShoppingCart = configuration.CanUseShoppingCart;
            FindFriendly = configuration.FindFriendly;
            MaxSearchPagesToFetch = configuration.MaxSearchPagesToFetch;
            UserAgent = configuration.UserAgent;

            // The fetcher's user agent is only changed when the configuration gives a non-empty
            // one.
            if (!String.IsNullOrEmpty(configuration.UserAgent))
            {
                ContentFetcher.SetUserAgent(configuration.UserAgent);
            }
        }

        /// <summary>
        /// Takes the raw body of one listing page and returns the usable tracks, the URL of the
        /// next page to fetch and the count of items examined. isSearch decides whether old tracks
        /// set the too-old flag and which page limit applies.
        /// </summary>
        public override TrackFetchResult ExtractTrackDataFromResponse(string sourceUrl, string responseData, bool ignoreGenre, bool isSearch)
        {
            LogWriter?.Debug($"ExtractTrackDataFromResponse SourceURL[{sourceUrl}] responseData.length[{responseData.Length}] ignoreGenre[{ignoreGenre}] isSearch[{isSearch}]");

            var relevantTracks = new List<DLL_Track>();
            var pageIsTooOld = false;
            var matchesOnPage = 0;
            var extractedSource = responseData;

            // When the JSON sits inside a larger response, the configured path pulls that text out
            // first; otherwise the whole body is parsed.
            if (HTMLScrapeConfig.EmbeddedSourceData != null)
            {
                LogWriter?.Debug("Extracting source from embedded data");
                extractedSource = GetValueFromConfiguredPath(responseData, HTMLScrapeConfig.EmbeddedSourceData, "Embedded Source Data");
            }

            LogWriter?.Debug("Loading JsonValue");

            JsonValue source;

            try
            {
                // A null extract is treated as empty text, which fails to parse and lands in the
                // fallback below.
                source = JsonValue.Load(new MemoryStream(Encoding.UTF8.GetBytes(extractedSource ?? "")));
            }
            catch (Exception e)
            {
                LogWriter?.Error(ErrorHandler.ExtractExceptionInfo(e, $"[{Name}] Failed loading json value from ResponseLength[{extractedSource.Length}] of URL[{sourceUrl}]"));
                // An empty object stands in for unparseable input, so the method carries on with
                // an empty document instead of throwing.
                source = JsonValue.Load(new MemoryStream(Encoding.UTF8.GetBytes("{}")));
            }

            JsonArray trackDataArray;

            if (HTMLScrapeConfig.RootTracksPath == null)
            {
                LogWriter?.Debug("Loading Track Items from root data");
                // The document root must itself be an array; an object root gives null and the
                // page yields no tracks.
                trackDataArray = source as JsonArray;
            }
            else
            {
                LogWriter?.Debug($"Loading Track Items from extracted path data JsonData[{source.JsonType}]");

                // The configured path returns the track list as JSON text, which is parsed again
                // below; a result that is not an array becomes null.
                var trackData = GetValueFromConfiguredPath(source, HTMLScrapeConfig.RootTracksPath, "RootTracks");
                LogWriter?.Debug("Got some track data");

                try
                {
                    trackDataArray = JsonValue.Load(new MemoryStream(Encoding.UTF8.GetBytes(trackData ?? ""))) as JsonArray;
                }
                catch (Exception e)
                {
                    LogWriter?.Error(ErrorHandler.ExtractExceptionInfo(e, $"[{Name}] Failed loading json value from trackData"));
                    // An empty object cast to JsonArray is null, so a bad track list also ends
                    // with no tracks.
                    trackDataArray = JsonValue.Load(new MemoryStream(Encoding.UTF8.GetBytes("{}"))) as JsonArray;
                }
            }

            pageIsTooOld = false;
            relevantTracks = new List<DLL_Track>();
            matchesOnPage = 0;

            // Clear the URLCache
            GetFromUrlCache.Clear();

            LogWriter?.Debug("Getting track items");
            if (trackDataArray != null)
            {
                LogWriter?.Debug("Track items extracted [" + trackDataArray.Count + "]");

                // loop through all the tracks
                for (var i = 0; i < trackDataArray.Count; i++)
                {
                    var trackData = trackDataArray[i];

                    // Stopping early still returns the tracks gathered so far and a computed next
                    // page URL.
                    if (BackgroundJobManager.StopIsPending())
                    {
                        break;
                    }

                    // Per-track caches are reset so values looked up for the previous item cannot
                    // leak into this one.
                    _trackMoreInfoDocument = null;
                    TrackDataCache.Clear();
                    // Counted before any skip, so matchesOnPage includes items later dropped for
                    // missing data or age; it is returned and passed to BuildNextPageURL.
                    matchesOnPage++; // this may not be the best place for this.

                    // STOP data extraction if one of the optional extraction markers match
                    if (HTMLScrapeConfig.StopMarkers != null && HTMLScrapeConfig.StopMarkers.Count > 0)
                    {
                        var foundToStop = false;

                        foreach (var stopMarker in HTMLScrapeConfig.StopMarkers)
                        {
                            // A stop marker matches when the value at its path equals its
                            // StopMatch text; that item is then skipped and the loop moves on to
                            // the next item.
                            if (GetValueFromConfiguredPath(trackData, stopMarker, "StopMarker")?.Equals(stopMarker.StopMatch) == true)
                            {
                                foundToStop = true;
                                break;
                            }
                        }

                        if (foundToStop)
                        {
                            continue;
                        }
                    }

                    // Read before the title check; an empty result gets one more read below before
                    // the item is dropped.
                    var catNumber = GetValueFromConfiguredPath(trackData, HTMLScrapeConfig.CatalogueNumber, "CatNumber");
                    var moreInfoURL = GetValueFromConfiguredPath(trackData, HTMLScrapeConfig.MoreInfoUrl, "MoreInfo");

                    // determine compilation
                    // sometimes an artist prifix is added before the various artists name
                    IsCompilation = false;
                    if (HTMLScrapeConfig.VariousArtistsIdentifier != null)
                    {
                        var variousArtistsCheck = GetValueFromConfiguredPath(trackData, HTMLScrapeConfig.VariousArtistsIdentifier, "VariousArtistsIdentifier") ?? "";
                        // The value is trimmed and lower-cased, so Various Artists, VARIOUS or v/a
                        // all mark the track as a compilation.
                        if ((variousArtistsCheck.Trim().ToLower().Equals("various artists")) || (variousArtistsCheck.Trim().ToLower().Equals("various")) || (variousArtistsCheck.Trim().ToLower().Equals("v/a")))
                        {
                            IsCompilation = true;
                        }
                    }
                    LogWriter?.Debug($"IsCompilation[{IsCompilation}]");

                    // build the Mix Name
                    var mixName = GetValueFromConfiguredPath(trackData, HTMLScrapeConfig.Title, "Title");
                    var mixNameprefix = GetValueFromConfiguredPath(trackData, HTMLScrapeConfig.MixName, "MixName");
                    // A mix name is wrapped in parentheses unless it already has them: title Track
                    // with mix Extended Mix gives Track (Extended Mix), and mix (Original Mix)
                    // gives Track (Original Mix).
                    if ((!String.IsNullOrEmpty(mixName)))
                    {
                        if (!String.IsNullOrEmpty(mixNameprefix))
                        {
                            mixName = mixName + " ";
                            if (!mixNameprefix.StartsWith("("))
                            {
                                mixName = mixName + "(";
                            }
                            mixName = mixName + mixNameprefix;
                            if (!mixNameprefix.EndsWith(")"))
                            {
                                mixName = mixName + ")";
                            }
                        }
                    }
                    else // no point continuing if there is no mixName
                    {
                        LogWriter?.Warn("[" + Name + "] Failed extracting Title");
                        // Items without a title are dropped before most other fields are read.
                        continue;
                    }

                    // build the Artist
                    var artist = GetValueFromConfiguredPath(trackData, HTMLScrapeConfig.Artist, "Artist");

                    if (String.IsNullOrEmpty(catNumber))
                    {
                        // The same path is read a second time; an item still without a catalogue
                        // number is dropped, since its prices and cart parameters are keyed by it.
                        catNumber = GetValueFromConfiguredPath(trackData, HTMLScrapeConfig.CatalogueNumber, "CatNumber");

                        if (String.IsNullOrEmpty(catNumber))
                        {
                            LogWriter?.Error("[" + Name + "] Failed extracting CatNumber on deferred attempt");
                            continue;
                        }
                    }

                    // build the remixer(s) if specified
                    var remixer = GetValueFromConfiguredPath(trackData, HTMLScrapeConfig.Remixer, "Remixer");

                    // build the publishing label
                    var publishingLabel = GetValueFromConfiguredPath(trackData, HTMLScrapeConfig.PublishingLabel, "Label");

                    // Get the source release title, e.g the EP or album
                    var fromReleaseTitle = GetValueFromConfiguredPath(trackData, HTMLScrapeConfig.FromReleaseTitle, "ReleaseTitle");

                    // build genre
                    string[] genres;
                    // Uses the genre currently being fetched, taken from the listing URL rather
                    // than from the item.
                    if (Configuration.GetGenreFromCurrent)
                    {
                        // Don't fetch a genre for the track from its page as the genre was set in the URL.
                        // This is much faster.
                        genres = new[] { GetCurrentGenre() };
                    }
                    else if (HTMLScrapeConfig.Genres.MultiValue)
                    {
                        // Multi-value genre paths return every match; single-value paths give a
                        // one-element array, which may hold null.
                        genres = GetValuesFromConfiguredPath(trackData, HTMLScrapeConfig.Genres, "Genre");
                    }
                    else
                    {
                        var singleGenre = GetValueFromConfiguredPath(trackData, HTMLScrapeConfig.Genres, "Genre");
                        genres = new[] { singleGenre };
                    }
                    // build release date
                    var trackReleaseDateString = GetValueFromConfiguredPath(trackData, HTMLScrapeConfig.ReleaseDate, "ReleaseDate");
                    var trackReleaseDate = StringHelper.ConvertStringToDate(trackReleaseDateString);

                    // An item whose date converts to DateTime.MinValue is treated as unparsed and
                    // dropped.
                    if (trackReleaseDate.Equals(DateTime.MinValue))
                    {
                        LogWriter?.Warn("[" + Name + "] Failed parsing extracted ReleaseDate [" + trackReleaseDateString + "] into DateTime object");
                        continue;
                    }

                    // Check if we've come to the end of the recent ones & we're doing a fetch latest.
                    // This assumes the tracks are in CHRONOLOGICAL (DATE DESCENDING) ORDER.
                    if (!isSearch && (trackReleaseDate.Date < TrackReleaseDateStartThreshold.Date))
                    {
                        // Only latest-track fetches set this, never searches; the item is skipped
                        // and the flag goes to BuildNextPageURL with the page's other results.
                        pageIsTooOld = true;

                        LogWriter?.Debug("Older track found, TrackRDate[" + trackReleaseDate.Date + "] FromDate[" + TrackReleaseDateStartThreshold.Date + "] Artist[" + artist + "], stopping data extraction for this track");

                        continue;
                    }

                    // build preview URL
                    var previewURL = GetValueFromConfiguredPath(trackData, HTMLScrapeConfig.PreviewUrl, "PreviewURL");

                    // build BPM
                    var bpm = 0; // future-proofing for other sites when BPM is not present on list view
                    // BPM stays 0 when no path is configured, the value is empty or it fails to
                    // parse, as with 128.5; a parse failure is logged and the track is kept.
                    if (HTMLScrapeConfig.Bpm != null)
                    {
                        try
                        {
                            var bpmString = GetValueFromConfiguredPath(trackData, HTMLScrapeConfig.Bpm, "BPM");
                            if (!string.IsNullOrEmpty(bpmString))
                            {
                                bpm = Int32.Parse(bpmString);
                            }
                        }
                        catch (Exception e)
                        {
                            LogWriter?.Error("[" + Name + "] " + ErrorHandler.ExtractExceptionInfo(e, "Failed extracting BPM"));
                        }
                    }

                    // build price
                    var rawPriceString = "";
                    PriceData priceData = null;

                    try
                    {
                        // An exception from either the lookup or the conversion is logged and
                        // leaves priceData null.
                        rawPriceString = GetValueFromConfiguredPath(trackData, HTMLScrapeConfig.Price, "Price");
                        priceData = ConvertRawPriceToCurrency(rawPriceString);
                    }
                    catch (Exception e)
                    {
                        LogWriter?.Error("[" + Name + "] " + ErrorHandler.ExtractExceptionInfo(e, "Failed extracting Price"));
                    }

                    // if no price is extracted, then crap-out on this track as it isn't available for purchase
                    if ((priceData == null) || (priceData.Price < 0))
                    {
                        // A missing or negative price means the item is not offered for sale, so
                        // no track is built for it.
                        if (priceData == null)
                        {
                            LogWriter?.Warn($"No price data extracted from RawPriceString[{rawPriceString}] Price[NULL]");
                        }
                        else
                        {
                            LogWriter?.Warn($"No price data extracted from RawPriceString[{rawPriceString}] Price[{priceData.Price}]");
                        }
                    }
                    else
                    {
                        // Create our PriceData (or datasets if being generated)
                        var priceDataSet = new List<PriceData>();
                        // Each configured format adds one price entry. MP3 256, WAV and AIFF all
                        // reuse the extracted price under the lossy key, while FLAC and lossless
                        // stems take the price from AddLosslessWeighting. Listing two of the lossy
                        // formats therefore adds two identical lossy entries.
                        if ((Configuration.AvailableFormats != null) && (Configuration.AvailableFormats.Count > 0))
                        {
                            foreach (var validMusicFormat in Configuration.AvailableFormats)
                            {
                                // if the source has a link from a track to an associated ogg or flac file, then this is added from CompareTracks() in TrackComparisonManager
                                if (validMusicFormat.Equals(ValidMusicFormat.MpThree256) ||
                                    validMusicFormat.Equals(ValidMusicFormat.Wav) ||
                                    validMusicFormat.Equals(ValidMusicFormat.Aiff))
                                {
                                    var lossyPriceData = new PriceData(priceData.Price, priceData.CurrencyIndicator, priceData.CurrencyCode, Configuration.LossyFormatKey, catNumber);

                                    priceDataSet.Add(lossyPriceData);
                                }

                                if (validMusicFormat.Equals(ValidMusicFormat.Flac))
                                {
                                    var losslessPriceData = new PriceData(AddLosslessWeighting(priceData.Price, priceData.CurrencyCode), priceData.CurrencyIndicator, priceData.CurrencyCode, Configuration.LosslessFormatKey, catNumber);

                                    priceDataSet.Add(losslessPriceData);
                                }

                                if (validMusicFormat.Equals(ValidMusicFormat.StemLossy))
                                {
                                    // Lossy stems keep the extracted price but use their own
                                    // format key.
                                    var lossyStemPriceData = new PriceData(priceData.Price, priceData.CurrencyIndicator, priceData.CurrencyCode, Configuration.LossyStemFormatKey, catNumber);

                                    priceDataSet.Add(lossyStemPriceData);
                                }

                                if (validMusicFormat.Equals(ValidMusicFormat.StemLossless))
                                {
                                    var losslessStemPriceData = new PriceData(AddLosslessWeighting(priceData.Price, priceData.CurrencyCode), priceData.CurrencyIndicator, priceData.CurrencyCode, Configuration.LosslessStemFormatKey, catNumber);

                                    priceDataSet.Add(losslessStemPriceData);
                                }
                            }
                        }
                        else
                        {
                            /*
                             * This is legacy code, really it only exists for Beatport support.
                             * Its probably a bad idea to run without setting AvailableFormats.
                             * */
                            var lossyPriceData = new PriceData(priceData.Price, priceData.CurrencyIndicator, priceData.CurrencyCode, Configuration.LossyFormatKey, catNumber);

                            // Without a format list every track gets exactly one lossy and one
                            // lossless price.
                            priceDataSet.Add(lossyPriceData);

                            var losslessPriceData = new PriceData(AddLosslessWeighting(priceData.Price, priceData.CurrencyCode), priceData.CurrencyIndicator, priceData.CurrencyCode, Configuration.LosslessFormatKey, catNumber);

                            priceDataSet.Add(losslessPriceData);
                        }

                        // The cover value may carry a FETCH: marker, which DownloadTrackCoverArt
                        // resolves later.
                        var coverURL = GetValueFromConfiguredPath(trackData, HTMLScrapeConfig.CoverUrl, "CoverUrl");

                        // The raw fields are normalised before prices, the source link and BPM are
                        // attached.
                        var track = TrackComparisonManager.TransformRawTrackToStandardFormat(new DLL_Track(mixName, artist, remixer, publishingLabel, genres, trackReleaseDate, previewURL, coverURL));
                        track.FromReleaseTitle = fromReleaseTitle;

                        foreach (var priceDataItem in priceDataSet)
                        {
                            // Prices and the more-info link are recorded under this datasource's
                            // Name.
                            track.AddPrice(Name, priceDataItem);
                        }
                        track.AddSource(Name, moreInfoURL);
                        track.Bpm = bpm;

                        // Tracks that fail IsEnoughTrackData are logged and left out of the
                        // result.
                        if (IsEnoughTrackData(track))
                        {
                            relevantTracks.Add(track);
                            LogWriter?.Debug("EXTRACTED " + track.DumpTrackData(true));
                        }
                        else
                        {
                            LogWriter?.Warn($"Insufficient extracted track data, Name[{Name}] SourceURL[{sourceUrl}] EXTRACTED: {track.DumpTrackData(true)}");
                        }
                    }
                }
            }
            else
            {
                LogWriter?.Debug("No Relevant Rows Extracted from HTML");
            }

            // Get the next page URL
            var nextPageUrl = GetValueFromConfiguredPath(source, HTMLScrapeConfig.NextPageUrl, "NextPage");

            // Searches use the configured search page limit; latest-track fetches use
            // MaxPagesToFetchOnGetLatest.
            var maxPagesToFetch = MaxPagesToFetchOnGetLatest;
            if (isSearch)
            {
                maxPagesToFetch = Configuration.MaxSearchPagesToFetch;
            }

            // pageIsTooOld and matchesOnPage are handed to BuildNextPageURL together with the page
            // limit to produce the next URL.
            var newNextPageUrl = BuildNextPageURL(sourceUrl, nextPageUrl, pageIsTooOld, matchesOnPage, maxPagesToFetch);

            return new TrackFetchResult(relevantTracks, newNextPageUrl, matchesOnPage);
        }

        /// <summary>
        /// Downloads and parses the page, keeping its root node in _trackMoreInfoDocument for later
        /// path lookups.
        /// </summary>
        private void CacheMoreInfoPageContent(string moreInfoUrl)
        {
            var moreInfoHtml = ContentFetcher.GetContent(moreInfoUrl);
            var tDoc = new HtmlDocument();
            tDoc.LoadHtml(moreInfoHtml);
            _trackMoreInfoDocument = tDoc.DocumentNode;
        }

        /// <summary>
        /// Reads from the cached more-info page, so it depends on CacheMoreInfoPageContent having
        /// run for the current track; otherwise the node is null.
        /// </summary>
        public string GetValueFromMoreInfoHtmlNodeAttribute(string xPath, string attributeName, string dataTypeName)
        {
            var value = GetValueFromHtmlNodeAttribute(_trackMoreInfoDocument, xPath, attributeName, dataTypeName);
            return value;
        }

        /// <summary>
        /// A cover value of FETCH: followed by the more-info URL means the cover has to be found on
        /// that page. The marker is stripped, the page is loaded, CoverUrl's PostScrapeAction path
        /// is evaluated on it, and the result overwrites track.CoverURL before the download.
        /// </summary>
        public override string DownloadTrackCoverArt(DLL_Track track, string targetPath)
        {
            // some sites have the cover only on the "more info" page, so FETCH is used to signal such
            if (track.CoverURL.Contains("FETCH:"))
            {
                // replace the signal with nothing so we have a valid moreInfo URL
                var moreInfoURL = track.CoverURL.Replace("FETCH:", "");

                // Build the html document out of the content
                CacheMoreInfoPageContent(moreInfoURL);
                track.CoverURL = GetValueFromConfiguredPath(_trackMoreInfoDocument, HTMLScrapeConfig.CoverUrl.PostScrapeAction, "CoverURLFetch");
            }

            return ContentFetcher.DownloadCoverArtFromURL(track.CoverURL, targetPath);
        }

        /// <summary>
        /// Generates the "Add tracks to the cart" URL for a source
        /// </summary>
        /// <param name="tracks"></param>
        /// <param name="lossless"></param>
        /// <returns></returns>
        internal override string GetAddTracksToCartURL(List<DLL_Track> tracks, bool lossless)
        {
            string addToCartURL;

            // Multi-item carts repeat every query parameter of the template once per track, with
            // an index. For example, a template with id=__CATNO__ and f=__FORMAT__ and two tracks
            // gives id[0]=A1&f[0]=X&id[1]=B2&f[1]=Y, each track supplying the catalogue number and
            // format of its first price.
            if (CartIsMultiItemCapable)
            {
                var urlStructure = Utils.GetStructureFromURL(AddToCartURL);
                NameValueCollection queryStrings = Utils.ParseQueryString(urlStructure.GetQueryString(), true);

                string formattedParamPair = "";

                for (int c = 0; c < tracks.Count; c++)
                {
                    foreach (string key in queryStrings.AllKeys)
                    {
                        string rawParam = queryStrings[key];
                        // Each track needs at least one price, as only Prices[0] is used.
                        rawParam = rawParam.Replace("__CATNO__", tracks[c].Prices[0].CatNumber);
                        rawParam = rawParam.Replace("__FORMAT__", tracks[c].Prices[0].Format);
                        if (!string.IsNullOrEmpty(formattedParamPair)) { formattedParamPair = formattedParamPair + "&"; }
                        formattedParamPair = formattedParamPair + key + "[" + c + "]=" + rawParam;
                    }
                }

                // The rebuilt query replaces the template's own query on the base URL.
                addToCartURL = urlStructure.GetBaseUrl() + "?" + formattedParamPair;
            }
            else
            {
                // Single-item carts return the template as it stands; no placeholders are filled
                // in here.
                addToCartURL = AddToCartURL;
            }

            // The affiliate tag is appended unless the configuration suppresses it.
            if (AddToCartSuppressAffiliateTag == false)
            {
                return AddAffiliateTag(addToCartURL);
            }
            else
            {
                return addToCartURL;
            }
        }
    }
}
