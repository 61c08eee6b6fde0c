/*
 * Base class for music-store datasources that are driven by configuration. Subclasses implement
 * ExtractTrackDataFromResponse, and this class fetches pages, builds the per-genre endpoint lists,
 * follows pagination, runs searches and price rechecks, and turns configured extraction rules into
 * field values. Initialise builds DatasourceEndpoints and DatasourceFetchRequests from the
 * unsuppressed genres. ChunksToFetch and GetTrackDataChunk then step through them with
 * ChunkCursor, and GenreMoreURL and GenreMoreRawBody carry a continuation page from one call to
 * the next. Each extracted value passes from the HtmlNode or JsonValue overload of
 * GetValueFromConfiguredPath into the string overload, which can fetch further URLs during
 * post-processing and stores every result in TrackDataCache so later rules can read earlier ones.
 * Prices go through AddLosslessWeighting, AddTax and currency conversion in BuildAccuratePrice.
 */
using APICommon.Common;
using APICommon.TrackComparison;
using APICommon.TrackDatasourceConfig;
using Core.Authentication;
using HtmlAgilityPack;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Json;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Core
{
    /// <summary>
    /// Paging cursors, caches and per-track fields all live on the instance. Interleaving two fetch
    /// or extraction sequences on one instance would therefore mix their state.
    /// </summary>
    public abstract class TrackDatasource
    {
        /// <summary>
        /// One fetcher serves every request from this instance, so cookies added in
        /// GetTrackDataChunk and any session set up by authentication apply to later requests.
        /// PerformGetFromURL and PerformGetFromMoreInfoURL create a separate fetcher only while
        /// this one reports IsDownloading.
        /// </summary>
        protected ContentFetcher ContentFetcher = new ContentFetcher(ConfigurationHelper.sConfigurationPath, false, Encoding.UTF8);

        /// <summary>
        /// Continuation for the current chunk. When non-empty, GetTrackDataChunk fetches this URL
        /// instead of the chunk's base URL and clears it first, and GenreHasMore reports true.
        /// GenreMoreRawBody does the same for a POST body.
        /// </summary>
        internal string GenreMoreURL = "";
        internal string GenreMoreRawBody = "";

        /// <summary>
        /// Set by PerformGetFromURL and PerformGetFromMoreInfoURL to the last secondary URL fetched
        /// and its domain. The "PerRequestURL" config type and EnsureURLIsCompleteFromPerRequest
        /// read them, so they hold whatever the most recent secondary fetch left behind.
        /// </summary>
        internal string PerRequestDomain = "";
        internal string PerRequestUrl = "";

        /// <summary>
        /// Read by the "CurrentURL" config type and by EnsureURLIsCompleteFromCurrentURL. This
        /// class never assigns it, so it must hold the page being parsed before extraction runs.
        /// </summary>
        internal string CurrentUrl = "";

        /// <summary>
        /// CurrentTrackNumber is one-based: PerformPostProcessing derives the zero-based token by
        /// subtracting one. Both numbers are substituted into post-processing match, value and
        /// source strings.
        /// </summary>
        internal int CurrentTrackNumber;
        internal int TracksThisBatch;

        /// <summary>
        /// Read only by the "if-various-artists" post-processing step. When this is false, that
        /// step ends the step list.
        /// </summary>
        internal bool IsCompilation;

        /// <summary>
        /// Raw HTML that the "scrape-html" step parses again. It uses the context source when the
        /// step's match is "context" and the page source otherwise. Every HtmlNode extraction
        /// overwrites the context source.
        /// </summary>
        internal string CurrentRawPageSource;
        internal string CurrentRawContextSource;
        /// <summary>
        /// Cast to HtmlNode when a config sets UseParentAlbumItemSource or
        /// UseRewrittenParentAlbumItemSource. If it holds anything else, the cast throws inside the
        /// try and the extraction logs the error and returns "".
        /// </summary>
        internal object AlbumItem;
        internal object AlbumItemRewritten;

        /// <summary>
        /// Supplies the more-info URL for "get-from-moreinfourl": the URL of this track's source
        /// whose name equals this datasource's Name.
        /// </summary>
        internal DLL_Track ActivePreviewTrack;

        internal string AlbumItemType = "";

        /// <summary>
        /// Values keyed by dataTypeName, written by the string overload of
        /// GetValueFromConfiguredPath. A later extraction with the same key overwrites the earlier
        /// value, and the "OtherValue" type and the othervalue steps read from here.
        /// </summary>
        protected Dictionary<string, string> TrackDataCache = new Dictionary<string, string>();
        /// <summary>
        /// Page bodies keyed by URL for "get-from-url". Only a non-empty body is reused, and
        /// nothing in this class clears the map.
        /// </summary>
        protected Dictionary<string, string> GetFromUrlCache = new Dictionary<string, string>();

        /// <summary>
        /// Set to true when a fetch throws or the fetcher reports a connect error. This class only
        /// sets it and never resets it.
        /// </summary>
        public bool ErrorsEncountered;

        /// <summary>
        /// The static initializer resolves the declaring type to TrackDatasource itself, so every
        /// subclass logs through this one logger.
        /// </summary>
        protected static readonly ILog LogWriter =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public TrackDatasourceConfig Configuration;

        /// <summary>
        /// Capability flags. SetUseWhenSearching and SetUseWhenRecheckingPrices AND them with the
        /// user's preference, so a preference cannot turn on an operation the source cannot do.
        /// </summary>
        public bool CanSearch = true;
        public bool CanRecheckPrices = true;
        public bool CanGetLatest = true;
        public bool CanUseShoppingCart = true;
        public bool FindFriendly = true;

        public bool UseAffiliateTag;

        /// <summary>
        /// Decides how a lossless price is derived in AddLosslessWeighting and BuildAccuratePrice.
        /// Unavailable makes SupportsLosslessFormat false and forces the 999999 sentinel price.
        /// </summary>
        protected LosslessChargeType LosslessChargeType;
        protected string[] DatasourceEndpoints;
        protected TrackFetchRequest[] DatasourceFetchRequests;
        protected bool FollowRequiredForExtraData;
        protected bool IgnoreGenreWhenSearching;
        protected DateTime TrackReleaseDateStartThreshold;
        /// <summary>
        /// Index of the current chunk. DatasourceEndpoints, DatasourceFetchRequests and
        /// ActiveGenres are all read at this index. GetTrackDataChunk advances it once a chunk has
        /// no further page.
        /// </summary>
        protected int ChunkCursor;
        /// <summary>
        /// Upper bound on result pages per search in SearchTrackData and
        /// SearchRecheckPricesTrackData. It counts pages fetched, including failed ones.
        /// </summary>
        protected int MaxSearchPagesToFetch = 15;
        /// <summary>
        /// When true, SetCurrencyOnSession runs before the first chunk of a fetch and before every
        /// search.
        /// </summary>
        protected bool CurrencyNeedsSettingOnSession;
        /// <summary>
        /// Selects which code GetCurrencyCode returns: the fixed code, the user's code, or one
        /// resolved from GeoLocationCountryCode.
        /// </summary>
        protected CurrencyDefinitionTypes CurrencyDefinitionType;

        protected string FixedCurrencyCode;
        protected string UserDefinedCurrencyCode;
        protected string GeoLocationCountryCode;
        protected string DefaultCurrencyCode;
        /// <summary>
        /// When true, IsEnoughTrackData skips the check that the preview URL points at valid
        /// preview media.
        /// </summary>
        protected bool RelaxPreviewMediaRestrictions;

        protected string ViewCartURL;
        /// <summary>
        /// AddToCartURL may contain __CATNO__ and __FORMAT__, which GetAddTrackToCartURL fills from
        /// the track's price entry and the lossless flag.
        /// </summary>
        internal string AddToCartURL;
        internal bool AddToCartIsPost;
        internal bool AddToCartSuppressAffiliateTag;
        internal List<string> AddToCartCustomHeaders;
        internal string AddToCartClientAccepts;
        protected string CartLoginURL;
        internal bool CartRequiresLogin;
        internal string CartLoggedInString;
        internal bool CartIsMultiItemCapable;
        internal bool AddToCartInBrowser;
        internal bool SupressStampingViewCartURL;

        /// <summary>
        /// AddAffiliateTag uses AffiliateTag as the query parameter name and AffiliateId as its
        /// value.
        /// </summary>
        public string AffiliateTag = "";
        public string AffiliateId = "";

        protected List<string> BaseDatasourceURLs = new List<string>();
        protected string Name = "SET ME";
        protected string Label = "SET ME";
        protected string Description = "";
        /// <summary>
        /// Genres maps a display key to the site-specific value placed into URLs. SupressedGenres
        /// maps a key to true to hide that genre. A key mapped to false, or missing, stays active.
        /// </summary>
        protected Dictionary<string, string> Genres = new Dictionary<string, string>();
        protected Dictionary<string, bool> SupressedGenres = new Dictionary<string, bool>();
        protected List<string> ActiveGenres = new List<string>();
        protected bool UseWhenSearching = true;
        protected bool UseWhenRecheckingPrices = true;
        protected string BaseSearchURL = "";
        internal string BaseDatasourceDomain = "";
        protected string UserAgent = ApplicationLogic.UserAgentString;
        /// <summary>
        /// Selects between one endpoint per genre per base URL and one endpoint per base URL
        /// carrying all genre values joined by commas. See Initialise.
        /// </summary>
        protected bool UseDifferentURLsPerGenre = true;
        /// <summary>
        /// Cap on the JSON "page" value that BuildNextPageRequest writes into a POST body.
        /// </summary>
        protected int MaxPagesToFetchOnGetLatest = 200;
        protected bool PreferredFormatIsLossless;
        protected bool StopWhenOlderTrackFound;
        /// <summary>
        /// Percentage, not a fraction: 20 turns a price of 10 into 12 in AddTax.
        /// </summary>
        public double TaxRate = 20;
        /// <summary>
        /// Returned by the default GetLosslessWeighting, whatever the currency or base price.
        /// </summary>
        public double LosslessWeighting = 1;

        /// <summary>
        /// .NET date format used for the __FromDate__ and __ToDate__ tokens in GetTrackDataChunk.
        /// When it is empty, the tokens are left in the URL.
        /// </summary>
        public string DateFormat = "";
        /// <summary>
        /// When true, IsEnoughTrackData rejects a track that has no preview URL.
        /// </summary>
        protected bool PreviewUrlRequired = true;

        protected NameValueCollection FixedSearchParameters = new NameValueCollection();

        internal string AddToCartReferer = ApplicationLogic.RefererString;

        internal string CartPostContentType = "application/x-www-form-urlencoded; charset=UTF-8";

        /// <summary>
        /// Raised with the datasource Label when authentication fails, either because it is
        /// required or because credentials were supplied.
        /// </summary>
        internal delegate void AuthenticationErrorEventHandler(string sourceLabel);
        internal event AuthenticationErrorEventHandler AuthenticationError;

        protected TrackDatasource()
        {
            // Field initializers have already run when the constructor body starts, so UserAgent
            // already holds ApplicationLogic.UserAgentString. A subclass that assigns UserAgent
            // later in its own constructor does not reach this call.
            if (!string.IsNullOrEmpty(UserAgent))
            {
                ContentFetcher.SetUserAgent(UserAgent);
            }
        }

        /// <summary>
        /// Turns a raw response into tracks and paging information. After a failed fetch it
        /// receives "&lt;error /&gt;" as the page source, so implementations must cope with that
        /// body.
        /// </summary>
        public abstract TrackFetchResult ExtractTrackDataFromResponse(string sourceUrl, string oResponseData, bool ignoreGenre, bool isSearch);

        /// <summary>
        /// Fills genre tokens in a URL or request body. For example, with genre value "12|house",
        /// __SplitGenreValue1__ becomes "12" and __SplitGenreValue2__ becomes "house". A null
        /// argument leaves its token in place. Initialise passes null key and value when all genres
        /// share one URL, so only __GenreString__ is filled then.
        /// </summary>
        private string ParseGenreValuesIntoUrlString(string rawGenreKey, string rawGenreValue, string genreString, string sourceString)
        {
            var sparseUrl = sourceString; 

            if (genreString != null)
            {
                if (sparseUrl.Contains("__GenreString__"))
                {
                    sparseUrl = sparseUrl.Replace("__GenreString__", genreString);
                }
            }

            if (rawGenreKey != null)
            {
                if (sparseUrl.Contains("__GenreKey__"))
                {
                    sparseUrl = sparseUrl.Replace("__GenreKey__", rawGenreKey);
                }
            }

            if (rawGenreValue != null)
            {
                if (sparseUrl.Contains("__GenreValue__"))
                {
                    sparseUrl = sparseUrl.Replace("__GenreValue__", rawGenreValue);
                }
            }

            if (rawGenreValue != null)
            {
                if (sparseUrl.Contains("__SplitGenreValue"))
                {
                    // The split tokens are filled only when the value has enough parts. A value
                    // with no "|" fills __SplitGenreValue1__ with the whole value and leaves
                    // __SplitGenreValue2__ unchanged.
                    var rawGenreValueParts = rawGenreValue.Split('|');

                    if (sparseUrl.Contains("__SplitGenreValue1__"))
                    {
                        if (rawGenreValueParts.Length >= 1)
                        {
                            sparseUrl = sparseUrl.Replace("__SplitGenreValue1__", rawGenreValueParts[0]);
                        }
                    }

                    if (sparseUrl.Contains("__SplitGenreValue2__"))
                    {
                        if (rawGenreValueParts.Length >= 2)
                        {
                            sparseUrl = sparseUrl.Replace("__SplitGenreValue2__", rawGenreValueParts[1]);
                        }
                    }
                }
            }

            return sparseUrl;
        }

        /// <summary>
        /// The "__SplitGenreValue" prefix without a number or closing underscores matches both
        /// split tokens.
        /// </summary>
        private bool StringContainsToken(string stringToTest)
        {
            return stringToTest.Contains("__GenreString__") || 
                   stringToTest.Contains("__GenreKey__") ||
                   stringToTest.Contains("__GenreValue__") || 
                   stringToTest.Contains("__SplitGenreValue");
        }

        /// <summary>
        /// Builds one chart URL per unsuppressed genre key. When several BaseChartURLs exist, the
        /// first URL that yields an entry for a genre wins, and later chart URLs for the same key
        /// are dropped.
        /// </summary>
        internal Dictionary<string, string> GetChartURLs()
        {
            var returnChartUrls = new Dictionary<string, string>();

            foreach (var chartUrl in Configuration.BaseChartURLs)
            {
                foreach (var genre in GetUnsupressedGenres())
                {
                    var sparseUrl = ParseGenreValuesIntoUrlString(genre.Key, genre.Value, genre.Value, chartUrl);
                    if (!returnChartUrls.ContainsKey(genre.Key))
                    {
                        returnChartUrls.Add(genre.Key, sparseUrl);
                    }
                }
            }

            return returnChartUrls;
        }

        /// <summary>
        /// Fetches one genre's chart and follows its pages. It continues only while charts are
        /// paginated, a next-page URL exists, no stop is pending, and fewer than
        /// MaxPagesToFetchOnCharts pages have been fetched. Tracks from all pages are concatenated.
        /// </summary>
        internal List<DLL_Track> GetChartTracks(string genre, string url)
        {
            var returnTracks = new List<DLL_Track>();

            try
            {
                var pageNumber = 0;
                while (!string.IsNullOrEmpty(url))
                {
                    var suffix = "";
                    if (pageNumber > 0)
                    {
                        // The counter is zero-based, so the second fetch is labelled "page 2".
                        suffix = ", page " + (pageNumber + 1);
                    }

                    ApplicationLogic.RaiseUpdateJobLabelEvent(
                        $"Getting store charts for {genre} from {Name}{suffix}..");
                    var results = GetTracksFromURL(url, false, true);

                    if (results != null)
                    {
                        if (results.GetTracksFound().Count > 0)
                        {
                            returnTracks.AddRange(results.GetTracksFound());
                        }
                    }

                    pageNumber++;

                    if (results != null)
                    {
                        if (Configuration.ChartsArePaginated &&
                            !string.IsNullOrEmpty(results.GetNextPageUrl()) &&
                            !BackgroundJobManager.StopIsPending() &&
                            pageNumber < Configuration.MaxPagesToFetchOnCharts)
                        {
                            url = results.GetNextPageUrl();
                        }
                        else
                        {
                            url = null;
                        }
                    }
                    else
                    {
                        url = null;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception ends paging, and the tracks gathered from earlier pages are still
                // returned.
                LogWriter.Error($"[{Name}] URL[{url}] {ErrorHandler.ExtractExceptionInfo(e)}");
            }

            return returnTracks;
        }

        /// <summary>
        /// Matches the requested genres to known genre keys ignoring case and returns the keys in
        /// their stored spelling. Unknown names are dropped, and a name requested twice appears
        /// twice.
        /// </summary>
        internal string[] ValidateGenres(string[] genres)
        {
            var returnGenres = new List<string>();

            if (genres != null)
            {
                foreach (var testGenre in genres)
                {
                    foreach (var knownGenreKey in Genres.Keys)
                    {
                        if (knownGenreKey.ToLower().Equals(testGenre.ToLower()))
                        {
                            returnGenres.Add(knownGenreKey);
                            break;
                        }
                    }
                }
            }

            return returnGenres.ToArray();
        }

        /// <summary>
        /// Lists every genre that is not suppressed with true, using the same test as
        /// GetUnsupressedGenres. It returns only keys and logs nothing.
        /// </summary>
        public List<string> GetActiveGenres()
        {
            var retGenres = new List<string>();
            foreach (var checkGenreKvp in Genres)
            {
                if (!SupressedGenres.ContainsKey(checkGenreKvp.Key) ||
                    (SupressedGenres.ContainsKey(checkGenreKvp.Key) &&
                     !SupressedGenres[checkGenreKvp.Key]))
                {
                    retGenres.Add(checkGenreKvp.Key);
                }
            }

            return retGenres;
        }

        public string GetValueFromConfiguredPath(HtmlNode htmlNode, TrackDataItemConfig config, string dataTypeName)
        {
            LogWriter.Debug($"GetValueFromConfiguredPath:HtmlNode dataTypeName[{dataTypeName}]");
            var returnValue = "";
            // Captured before any source switch below, so the "scrape-html" step with "context"
            // sees the node the caller passed rather than the album item.
            CurrentRawContextSource = htmlNode.WriteContentTo();

            if (config != null)
            {
                try
                {
                    // The switches are applied in order, so the full-document switch wins. It
                    // takes the owner document of whichever node the parent-item switches
                    // selected.
                    if (config.UseParentAlbumItemSource)
                    {
                        htmlNode = (HtmlNode)AlbumItem;
                    }

                    if (config.UseRewrittenParentAlbumItemSource)
                    {
                        htmlNode = (HtmlNode)AlbumItemRewritten;
                    }

                    if (config.UseFullDocumentSource)
                    {
                        htmlNode = htmlNode.OwnerDocument.DocumentNode;
                    }

                    // Types are checked with separate ifs rather than else-if. An unknown type, or
                    // one handled only by the string overload such as "FixedValue", leaves the
                    // value "" at this point.
                    if (config.Type.Equals("RawSource"))
                    {
                        returnValue = htmlNode.WriteContentTo();
                    }

                    if (config.Type.Equals("Node"))
                    {
                        returnValue = config.MultiValue
                            ? GetValuesFromHtmlNode(htmlNode, config.ElementPath, dataTypeName)
                            : GetValueFromHtmlNode(htmlNode, config.ElementPath, dataTypeName);
                    }

                    if (config.Type.Equals("Attribute"))
                    {
                        returnValue = GetValueFromHtmlNodeAttribute(htmlNode, config.ElementPath,
                            config.AttributeName, dataTypeName);
                    }

                    // ElementPath holds comma-separated XPaths whose values fill the Mask
                    // positions. For example, paths "a,b" with Mask "{1} - {0}" give "B - A", and
                    // without a Mask the values are concatenated.
                    if (config.Type.Equals("MultiPath"))
                    {
                        var arrContent = new List<string>();
                        var paths = config.ElementPath.Split(',');

                        foreach (var path in paths)
                        {
                            arrContent.Add(GetValueFromHtmlNode(htmlNode, path, dataTypeName));
                        }

                        returnValue = !string.IsNullOrEmpty(config.Mask) ? string.Format(config.Mask, arrContent.ToArray()) : string.Join("", arrContent);
                    }
                    else
                    {
                        // For single-value types the Mask wraps the value only when something was
                        // found. An empty value stays empty, so FallbackValue can still apply
                        // later.
                        if (!string.IsNullOrEmpty(config.Mask) && !string.IsNullOrEmpty(returnValue))
                        {
                            returnValue = string.Format(config.Mask, returnValue);
                        }
                    }

                    // Hands the raw value to the string overload for overrides, post-processing
                    // and caching. If an exception is thrown before this call, the cache is not
                    // updated for this dataTypeName.
                    returnValue = GetValueFromConfiguredPath(returnValue, config, dataTypeName);
                }
                catch (ContentFetchException cfe)
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(cfe, cfe.URL, true));
                }
                catch (Exception e)
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e));
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Returns several values for one field. With MultiValueInput, ElementPath is split into
        /// separate paths, each path is resolved on a clone of the config, and each result is split
        /// again. Otherwise the single result is split. The separator string is a set of
        /// characters: "; " splits on both ";" and a space.
        /// </summary>
        public string[] GetValuesFromConfiguredPath(JsonValue jsonData, TrackDataItemConfig config, string dataTypeName)
        {
            if (!string.IsNullOrEmpty(config.MultiValueSeparator))
            {
                if (config.MultiValueInput)
                {
                    var concatedValues = new List<string>();
                    var seperateine = config.MultiValueSeparator;

                    var possibleValues = config.ElementPath.Split(seperateine.ToCharArray());
                    foreach (var possibleValue in possibleValues)
                    {
                        // The config is cloned so that changing ElementPath does not alter the
                        // shared config. Every clone uses the same dataTypeName, so TrackDataCache
                        // ends up holding the last path's value.
                        var thisConfig = ObjectCopier.Clone(config);
                        thisConfig.ElementPath = possibleValue;
                        var thisValue = GetValueFromConfiguredPath(jsonData, thisConfig, dataTypeName);
                        // This branch drops empty entries, while the single-path branch below
                        // keeps them.
                        concatedValues.AddRange(thisValue.Split(seperateine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries));
                    }

                    return concatedValues.ToArray();
                }

                return GetValueFromConfiguredPath(jsonData, config, dataTypeName).Split(config.MultiValueSeparator.ToCharArray());
            }

            // Reached only when MultiValueSeparator is empty. Callers must set it before using
            // this method.
            throw new Exception("Missing MultiValueSeparator to use in conversion");
        }

        public string GetValueFromConfiguredPath(JsonValue jsonData, TrackDataItemConfig config, string dataTypeName)
        {
            LogWriter.Debug($"GetValueFromConfiguredPath:JsonValue dataTypeName[{dataTypeName}]");
            var returnValue = "";

            if (config != null)
            {
                try
                {
                    // "RootNode" reads a top-level key, "RootNodeArray" joins one field from each
                    // object in a top-level array, and "Path" walks a dotted path. As in the HTML
                    // overload, each type is tested with its own if.
                    if (config.Type.Equals("RootNode"))
                    {
                        LogWriter.Debug("RootNode");
                        returnValue = GetValueFromJsonRootNode(jsonData, config.ElementPath, dataTypeName);
                    }

                    if (config.Type.Equals("RootNodeArray"))
                    {
                        LogWriter.Debug("RootNodeArray");
                        returnValue = GetValueFromJsonRootNodeArray(jsonData, config.ElementPath, config.AttributeName,
                            config.MultiValueSeparator, dataTypeName);
                    }

                    if (config.Type.Equals("Path"))
                    {
                        LogWriter.Debug("Path");
                        returnValue = GetValueFromJsonPath(jsonData, config.ElementPath, dataTypeName);
                    }

                    // Same as the HTML MultiPath: comma-separated dotted paths fill Mask
                    // positions, or are concatenated without a Mask.
                    if (config.Type.Equals("MultiPath"))
                    {
                        LogWriter.Debug("MultiPath");
                        var arrContent = new List<string>();
                        var paths = config.ElementPath.Split(',');
                        foreach (var path in paths)
                        {
                            arrContent.Add(GetValueFromJsonPath(jsonData, path, dataTypeName));
                        }

                        returnValue = !string.IsNullOrEmpty(config.Mask) ? string.Format(config.Mask, arrContent.ToArray()) : string.Join("", arrContent);
                    }
                    else
                    {
                        // Unlike the HTML overload, the Mask is applied even when the value is
                        // empty. A Mask with fixed text therefore produces that text for a type
                        // that found nothing.
                        if (!string.IsNullOrEmpty(config.Mask))
                        {
                            LogWriter.Debug("NOT MultiPath with a Mask");
                            returnValue = string.Format(config.Mask, returnValue);
                        }
                    }

                    LogWriter.Debug("Process the rest");
                    // Every JSON value also passes through the string overload, so post-processing
                    // and caching behave the same for JSON and HTML.
                    returnValue = GetValueFromConfiguredPath(returnValue, config, dataTypeName);
                }
                catch (ContentFetchException cfe)
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(cfe, cfe.URL, true));
                }
                catch (Exception e)
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Failed getting value from JSON data in configured path"));
                    LogWriter.Error($"Type[{config.Type}] ElementPath[{config.ElementPath}] dataTypeName[{dataTypeName}] AttributeName[{config.AttributeName}] MultiValueSeparator[{config.MultiValueSeparator}] Mask[{config.Mask}]");
                }
            }

            LogWriter.Debug($"Return [{returnValue}]");
            return returnValue;
        }

        /// <summary>
        /// Last stage for every extracted value. The order is: type override, prefix and suffix,
        /// name swap, entity decoding, post-processing, URL completion, affiliate tag, trim,
        /// fallback. Moving a step changes what the later ones see. For example, the prefix is in
        /// place before any post-processing runs.
        /// </summary>
        internal string GetValueFromConfiguredPath(string returnValue, TrackDataItemConfig config, string dataTypeName)
        {
            // Also called directly with an already-extracted string. It writes TrackDataCache even
            // when config is null.
            LogWriter.Debug($"GetValueFromConfiguredPath:string dataTypeName[{dataTypeName}]");

            if (config != null)
            {
                try
                {
                    // These four types discard the incoming value. FixedValue uses AttributeName
                    // as the literal, and OtherValue uses AttributeName as the TrackDataCache key
                    // of an earlier field.
                    if (config.Type.Equals("FixedValue"))
                    {
                        returnValue = GetValueFromFixedValue(config.AttributeName);
                    }

                    if (config.Type.Equals("OtherValue"))
                    {
                        returnValue = GetValueFromOtherValue(config.AttributeName);
                    }

                    if (config.Type.Equals("CurrentURL"))
                    {
                        returnValue = CurrentUrl;
                    }

                    if (config.Type.Equals("PerRequestURL"))
                    {
                        returnValue = PerRequestUrl;
                    }

                    if (!string.IsNullOrEmpty(config.Prefix))
                    {
                        returnValue = config.Prefix + returnValue;
                    }

                    if (!string.IsNullOrEmpty(config.Suffix))
                    {
                        returnValue = returnValue + config.Suffix;
                    }

                    // Runs after prefix and suffix are added, so a Prefix containing a comma would
                    // take part in the name swap.
                    if (config.SwitchCommaSeparatedNameParts)
                    {
                        returnValue = SwitchNameParts(returnValue);
                    }

                    if (config.DecodeHtmlEntities)
                    {
                        returnValue = StringHelper.DecodeHTMLEntities(returnValue);
                    }

                    if (config.PostProcessing != null && config.PostProcessing.Count > 0)
                    {
                        returnValue = PerformPostProcessing(returnValue, config.PostProcessing);
                    }

                    // The three completion flags are applied in sequence. Each one checks whether
                    // the value already starts with its own base, so enabling more than one can
                    // add two different bases.
                    if (config.CompleteAsUrl)
                    {
                        returnValue = EnsureURLIsComplete(returnValue);
                    }

                    if (config.CompleteAsPerRequestUrl)
                    {
                        returnValue = EnsureURLIsCompleteFromPerRequest(returnValue);
                    }

                    if (config.CompleteAsCurrentPageUrl)
                    {
                        returnValue = EnsureURLIsCompleteFromCurrentURL(returnValue);
                    }

                    if (config.AddAffiliateTag)
                    {
                        returnValue = AddAffiliateTag(returnValue);
                    }

                    // Trimming comes before the fallback check, so a value of only spaces counts
                    // as empty and gets FallbackValue.
                    returnValue = returnValue.Trim();

                    if (!string.IsNullOrEmpty(config.FallbackValue) && string.IsNullOrEmpty(returnValue))
                    {
                        returnValue = config.FallbackValue;
                    }

                }
                catch (ContentFetchException cfe)
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(cfe, cfe.URL, true));
                }
                catch (Exception e)
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e));
                }
            }

            // Stored even after a caught exception, with the value as it stood when the exception
            // was thrown. OtherValue lookups and othervalue steps later in the same track read it
            // from here.
            if (!TrackDataCache.ContainsKey(dataTypeName))
            {
                TrackDataCache.Add(dataTypeName, returnValue);
            }
            else
            {
                TrackDataCache[dataTypeName] = returnValue;
            }

            return returnValue;
        }

        /// <summary>
        /// Runs configured steps in list order, each step working on the previous step's output.
        /// Before each step, the track-number tokens are replaced in the step's match, its value
        /// and the source itself. For example, with CurrentTrackNumber 5, __ZEROBASEDTRACKNUMBER__
        /// becomes "4". Unknown step types are logged and skipped.
        /// </summary>
        protected string PerformPostProcessing(string source, List<PostProcess> processes)
        {
            var stopProcessing = false;

            foreach (var process in processes)
            {
                var zeroBasedTrackNumber = CurrentTrackNumber - 1;

                var matchValue = process.Match.Replace("__ZEROBASEDTRACKNUMBER__", zeroBasedTrackNumber.ToString(CultureInfo.InvariantCulture));
                matchValue = matchValue.Replace("__TRACKNUMBER__", CurrentTrackNumber.ToString(CultureInfo.InvariantCulture));
                matchValue = matchValue.Replace("__BATCHTRACKCOUNT__", TracksThisBatch.ToString(CultureInfo.InvariantCulture));

                var replaceValue = process.Value.Replace("__ZEROBASEDTRACKNUMBER__", zeroBasedTrackNumber.ToString(CultureInfo.InvariantCulture));
                replaceValue = replaceValue.Replace("__TRACKNUMBER__", CurrentTrackNumber.ToString(CultureInfo.InvariantCulture));
                replaceValue = replaceValue.Replace("__BATCHTRACKCOUNT__", TracksThisBatch.ToString(CultureInfo.InvariantCulture));

                // The source's own tokens are replaced on every iteration. A token brought in by
                // an earlier step, such as text from "add-string", is therefore resolved before
                // the next step.
                source = source.Replace("__ZEROBASEDTRACKNUMBER__", zeroBasedTrackNumber.ToString(CultureInfo.InvariantCulture));
                source = source.Replace("__TRACKNUMBER__", CurrentTrackNumber.ToString(CultureInfo.InvariantCulture));
                source = source.Replace("__BATCHTRACKCOUNT__", TracksThisBatch.ToString(CultureInfo.InvariantCulture));

                // The step type is lower-cased, but string arguments such as "include", "context"
                // and "if-not-empty" are compared exactly.
                switch (process.Type.ToLower())
                {
                    // The token replacement above is the whole effect of these steps.
                    case "parse-tokens":
                    case "resolve-mask":
                        break;
                    case "capitalise":
                        source = StringHelper.Capitalise(source);
                        break;
                    case "remove-parameters-from-url":
                        var urlStructure = new URLStructure(source);
                        source = urlStructure.GetBaseUrl();
                        break;
                    case "replace":
                        source = source.Replace(matchValue, replaceValue);
                        break;
                    // For example, "takebefore" on "abc-def" with match "-" gives "abc", and with
                    // value "include" gives "abc-". When the match is not found, the source is
                    // unchanged. The "last" variant searches from the end.
                    case "takebefore":
                        var idx = source.IndexOf(matchValue, StringComparison.Ordinal);
                        if (idx > -1)
                        {
                            var include = idx;
                            if (!string.IsNullOrEmpty(replaceValue))
                            {
                                if (replaceValue.Equals("include"))
                                {
                                    include += matchValue.Length;
                                }
                            }

                            source = source.Substring(0, include);
                        }

                        break;
                    case "takebeforelast":
                        var idxLast = source.LastIndexOf(matchValue, StringComparison.Ordinal);
                        if (idxLast > -1)
                        {
                            var include = idxLast;
                            if (!string.IsNullOrEmpty(replaceValue))
                            {
                                if (replaceValue.Equals("include"))
                                {
                                    include += matchValue.Length;
                                }
                            }

                            source = source.Substring(0, include);
                        }

                        break;
                    // For example, "takeafter" on "abc-def" with match "-" gives "def", and with
                    // value "include" gives "-def". When the match is not found, the source is
                    // unchanged.
                    case "takeafter":
                        var idx2 = source.IndexOf(matchValue, StringComparison.Ordinal);
                        if (idx2 > -1)
                        {
                            var take = idx2 + matchValue.Length;
                            if (!string.IsNullOrEmpty(replaceValue))
                            {
                                if (replaceValue.Equals("include"))
                                {
                                    take -= matchValue.Length;
                                }
                            }

                            source = source.Substring(take);
                        }

                        break;
                    case "takeafterlast":
                        var idxLast2 = source.LastIndexOf(matchValue, StringComparison.Ordinal);
                        if (idxLast2 > -1)
                        {
                            var take = idxLast2 + matchValue.Length;
                            if (!string.IsNullOrEmpty(replaceValue))
                            {
                                if (replaceValue.Equals("include"))
                                {
                                    take -= matchValue.Length;
                                }
                            }

                            source = source.Substring(take);
                        }

                        break;
                    case "convert-timespan":
                        source = PerformTimespanConversion(matchValue, replaceValue, source);
                        break;
                    // Treats the current value as a URL to fetch. The match names the parse mode
                    // and the value holds the path or regex. An empty current value yields "".
                    case "get-from-url":
                        source = PerformGetFromURL(matchValue, replaceValue, source, process.ScrapeConfig);
                        break;
                    case "get-from-moreinfourl":
                        source = PerformGetFromMoreInfoURL(matchValue, replaceValue, source, process.ScrapeConfig);
                        break;
                    case "math":
                        source = PerformMathsConversion(matchValue, replaceValue, source);
                        break;
                    case "decode-url":
                        source = PerformDecodeUrl(source);
                        break;
                    case "parse-json":
                        source = PerformParseJson(source, matchValue);
                        break;
                    case "add-prefix":
                        // With value "if-not-empty", an empty source stays empty instead of
                        // becoming just the prefix or suffix.
                        if (replaceValue.Equals("if-not-empty") && string.IsNullOrEmpty(source)) { break; }
                        source = matchValue + source;
                        break;
                    case "add-suffix":
                        if (replaceValue.Equals("if-not-empty") && string.IsNullOrEmpty(source)) { break; }
                        source = source + matchValue;
                        break;
                    // When the release is not a compilation, the remaining steps are skipped and
                    // the value so far is returned. Steps placed after this one therefore apply
                    // only to compilations.
                    case "if-various-artists":
                        if (!IsCompilation)
                        {
                            stopProcessing = true;
                        }

                        break;
                    case "get-from-othervalue":
                        // Replaces the value with an earlier field from TrackDataCache, which is
                        // "" if that field has not been extracted yet. The "add-" form appends it
                        // instead.
                        source = GetValueFromOtherValue(matchValue);
                        break;
                    case "add-from-othervalue":
                        source = source + GetValueFromOtherValue(matchValue);
                        break;
                    case "add-string":
                        source = source + matchValue;
                        break;
                    // Parses the stored page or context HTML again and runs a nested config
                    // against it. Its result is cached under the key "PostProcessScrapeHtml".
                    case "scrape-html":
                        var ourDoc = new HtmlDocument();
                        ourDoc.LoadHtml(matchValue.Equals("context") ? CurrentRawContextSource : CurrentRawPageSource);
                        source = GetValueFromConfiguredPath(ourDoc.DocumentNode, process.ScrapeConfig, "PostProcessScrapeHtml");
                        break;
                    case "complete-as-url":
                        source = EnsureURLIsComplete(source);
                        break;
                    case "take-just-numbers":
                        // The match is passed to StringHelper.ExtractNumbersFromString as its
                        // second argument.
                        source = StringHelper.ExtractNumbersFromString(source, matchValue);
                        break;
                    default:
                        LogWriter.Error($"Unknown PostProcessingType[{process.Type}]");
                        break;
                }

                if (stopProcessing)
                {
                    break;
                }
            }

            return source;
        }

        protected string PerformDecodeUrl(string sourceToDecode)
        {
            return StringHelper.URLDecode(sourceToDecode);
        }

        /// <summary>
        /// Turns a relative age into an absolute date. For example, "3 weeks" with output
        /// "now-backwards-to-date" gives the current local time minus 21 days, formatted with the
        /// invariant culture. Any other output format returns "".
        /// </summary>
        protected string PerformTimespanConversion(string inputFormat, string outputFormat, string sourceToConvert)
        {
            LogWriter.Debug($"Converting InputFormat[{inputFormat}] OutputFormat[{outputFormat}] SourceToConvert[{sourceToConvert}]");

            var returnValue = "";
            TimeSpan toAdd;
            switch (inputFormat.ToLower())
            {
                case "seconds":
                    // int.Parse throws on text that is not a number. The exception escapes to the
                    // catch in GetValueFromConfiguredPath, which logs it.
                    toAdd = new TimeSpan(0, 0, 0, int.Parse(sourceToConvert));
                    break;
                case "int-then-unit":
                    // Expects exactly a number and a unit separated by one space, for example "2
                    // months". Anything else is logged and returns "".
                    var parts = sourceToConvert.ToLower().Split(' ');
                    if (parts.Length == 2)
                    {
                        var valueString = parts[0];
                        var timeSpanUnit = parts[1];

                        int value;
                        if (int.TryParse(valueString, out value))
                        {
                            switch (timeSpanUnit)
                            {
                                case "days":
                                    toAdd = new TimeSpan(value, 0, 0, 0);
                                    break;
                                case "weeks":
                                    toAdd = new TimeSpan(value * 7, 0, 0, 0);
                                    break;
                                case "months":
                                    // A month is counted as 31 days, so "2 months" subtracts 62
                                    // days.
                                    toAdd = new TimeSpan(value * 31, 0, 0, 0);
                                    break;
                                default:
                                    LogWriter.Error($"Unknown source timespan unit[{timeSpanUnit}] in TimeSpan Conversion");
                                    return returnValue;
                            }
                        }
                        else
                        {
                            LogWriter.Error($"Failed parsing [int-then-unit] INT out of ValueString[{valueString}]");
                            return returnValue;
                        }
                    }
                    else
                    {
                        LogWriter.Error($"Failed parsing [int-then-unit] values out of Source[{sourceToConvert}]");
                        return returnValue;
                    }

                    break;
                default:
                    LogWriter.Error($"Unknown PostProcessingConversion InputFormat[{inputFormat}]");
                    return returnValue;
            }

            switch (outputFormat.ToLower())
            {
                case "now-backwards-to-date":
                    var now = DateTime.Now;
                    now = now.Subtract(toAdd);
                    returnValue = now.ToString(CultureInfo.InvariantCulture);
                    break;
            }

            LogWriter.Debug($"ConversionResult[{returnValue}]");
            return returnValue;
        }

        /// <summary>
        /// "divide" parses both sides as decimals: "10" divided by "4" gives "2.5".
        /// "currency-divide" keeps the currency indicator and divides only the numeric price, and
        /// returns "" when the parsed price is zero or negative.
        /// </summary>
        protected string PerformMathsConversion(string functionToPerform, string valueString, string sourceToConvert)
        {
            LogWriter.Debug($"Maths Conversion Function[{functionToPerform}] SourceToConvert[{sourceToConvert}]");

            var returnValue = "";
            switch (functionToPerform.ToLower())
            {
                case "divide":
                    // decimal.Parse uses the current culture and throws on text that does not
                    // parse. The exception is caught and logged by the GetValueFromConfiguredPath
                    // overload that called the step.
                    var result = decimal.Parse(sourceToConvert) / decimal.Parse(valueString);
                    returnValue = result.ToString(CultureInfo.InvariantCulture);
                    break;
                case "currency-divide":
                    var rawCurrency = ConvertRawPriceToCurrency(sourceToConvert);
                    if (rawCurrency != null)
                    {
                        if (rawCurrency.Price > 0)
                        {
                            var result2 = rawCurrency.Price / double.Parse(valueString);
                            returnValue = rawCurrency.CurrencyIndicator + result2.ToString(CultureInfo.InvariantCulture);
                        }
                    }

                    break;
                default:
                    LogWriter.Error($"Unknown PostProcessingMaths functionToPerform[{functionToPerform}]");
                    return returnValue;
            }

            LogWriter.Debug($"ConversionResult[{returnValue}]");
            return returnValue;
        }

        /// <summary>
        /// A path containing a dot is walked with GetValueFromJsonPath, and a bare name is read as
        /// a root key. Text that is not valid JSON is logged and yields "".
        /// </summary>
        protected string PerformParseJson(string sourceData, string dataElementPath)
        {
            var ourData = sourceData ?? "";
            var stream = new MemoryStream(Encoding.UTF8.GetBytes(ourData));

            try
            {
                var jsonData = JsonValue.Load(stream);
                if (dataElementPath.Contains("."))
                {
                    return GetValueFromJsonPath(jsonData, dataElementPath, "ParseJson" + dataElementPath);
                }

                return GetValueFromJsonRootNode(jsonData, dataElementPath, "ParseJson" + dataElementPath);
            }
            catch (Exception e)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, $"Failed parsing from JSON string [{sourceData}] path [{dataElementPath}]"));
                return "";
            }
        }

        protected string PerformGetFromURL(string inputFormat, string dataElementPath, string sourceURL, TrackDataItemConfig scrapeConfig)
        {
            if (!string.IsNullOrEmpty(sourceURL))
            {
                LogWriter.Debug($"GettingFromURL InputFormat[{inputFormat}] dataElementPath[{dataElementPath}] SourceUL[{sourceURL}]");

                string pageSource;
                // An empty cached body is fetched again instead of reused.
                if (GetFromUrlCache.ContainsKey(sourceURL) && !string.IsNullOrEmpty(GetFromUrlCache[sourceURL]))
                {
                    pageSource = GetFromUrlCache[sourceURL];
                }
                else
                {
                    // While the shared fetcher is busy, a new ContentFetcher created with no
                    // arguments is used. It does not share the shared fetcher's cookies or user
                    // agent.
                    if (ContentFetcher.IsDownloading)
                    {
                        var myTempContentFetcher = new ContentFetcher();
                        pageSource = myTempContentFetcher.GetContent(sourceURL);
                    }
                    else
                    {
                        pageSource = ContentFetcher.GetContent(sourceURL);
                    }

                    GetFromUrlCache[sourceURL] = pageSource;
                }

                // Recorded before parsing, so a nested config run by "parse-html" can use the
                // "PerRequestURL" type and per-request URL completion against this URL.
                PerRequestUrl = sourceURL;
                var urlDetails = new URLStructure(sourceURL);
                PerRequestDomain = urlDetails.GetDomainUrl();
                
                var returnValue = "";

                // "parse-json" takes a dotted path or a root key. "parse-html" runs the step's
                // nested config. "parse-string" applies a regex and returns the whole body when
                // the regex yields null. "raw-response" returns the body unchanged. An unknown
                // mode returns "".
                switch (inputFormat.ToLower())
                {
                    case "parse-json":
                        var stream = new MemoryStream(Encoding.UTF8.GetBytes(pageSource ?? ""));
                        var jsonData = JsonValue.Load(stream);
                        if (dataElementPath.Contains("."))
                        {
                            returnValue = GetValueFromJsonPath(jsonData, dataElementPath, "GetFromURL" + sourceURL);
                        }
                        else
                        {
                            returnValue = GetValueFromJsonRootNode(jsonData, dataElementPath, "GetFromURL" + sourceURL);
                        }

                        break;
                    case "parse-html":
                        var doc = new HtmlDocument();
                        doc.LoadHtml(pageSource);
                        returnValue = GetValueFromConfiguredPath(doc.DocumentNode, scrapeConfig, "GetFromURL" + sourceURL);
                        break;
                    case "parse-string":
                        returnValue = StringHelper.ExtractFromStringUsingRegex(pageSource, dataElementPath) ?? pageSource;
                        break;
                    case "raw-response":
                        returnValue = pageSource;
                        break;
                    default:
                        LogWriter.Error($"Unknown PostProcessingGetFromURL InputFormat[{inputFormat}]");
                        break;
                }

                LogWriter.Debug($"GetFromURL Result Length[{returnValue.Length}]");
                return returnValue;
            }

            return "";
        }

        /// <summary>
        /// Fetches the more-info page of ActivePreviewTrack for this datasource instead of the
        /// current value. sourceURL appears only in the log line. Unlike PerformGetFromURL, the
        /// body is not cached. It returns "" when there is no preview track or no matching source
        /// URL.
        /// </summary>
        protected string PerformGetFromMoreInfoURL(string inputFormat, string dataElementPath, string sourceURL, TrackDataItemConfig scrapeConfig)
        {
            var moreInfoUrl = string.Empty;
            if (ActivePreviewTrack != null)
            {
                var source = ActivePreviewTrack.GetSourceForSourceName(Name);
                if (source != null)
                {
                    moreInfoUrl = source.URL;
                }
            }

            if (!string.IsNullOrEmpty(moreInfoUrl))
            {
                LogWriter.Debug($"GettingFromURL InputFormat[{inputFormat}] dataElementPath[{dataElementPath}] SourceURL[{sourceURL}]  MoreInfoURL[{moreInfoUrl}]");

                string pageSource;
                if (ContentFetcher.IsDownloading)
                {
                    var myTempContentFetcher = new ContentFetcher();
                    pageSource = myTempContentFetcher.GetContent(moreInfoUrl);
                }
                else
                {
                    pageSource = ContentFetcher.GetContent(moreInfoUrl);
                }

                PerRequestUrl = moreInfoUrl;
                var urlDetails = new URLStructure(moreInfoUrl);
                PerRequestDomain = urlDetails.GetDomainUrl();

                var returnValue = "";

                switch (inputFormat.ToLower())
                {
                    case "replace-params-in-source":
                        returnValue = StringHelper.ExtractFromStringUsingRegex(pageSource, dataElementPath) ?? pageSource;
                        break;
                    default:
                        LogWriter.Error($"Unknown PostProcessingGetFromMoreInfoURL InputFormat[{inputFormat}]");
                        break;
                }

                LogWriter.Debug($"GetFromMoreInfoURL Result Length[{returnValue.Length}]");
                return returnValue;
            }

            return "";
        }

        /// <summary>
        /// Swaps "Last, First" into "First Last": for example, "Beta, Alpha" becomes "Alpha Beta"
        /// after trimming the space left by the split. A name with more than one comma is returned
        /// unchanged.
        /// </summary>
        protected string SwitchNameParts(string name)
        {
            if (name.IndexOf(",", StringComparison.Ordinal) > -1)
            {
                LogWriter.Debug($"Switching name parts in [{name}]");

                var nameParts = name.Split(',');
                if (nameParts.Length == 2)
                {
                    name = (nameParts.Last() + " " + nameParts.First()).Trim();
                    LogWriter.Debug($"Switched name parts to [{name}]");
                }
            }

            return name;
        }

        /// <summary>
        /// Missing keys and empty cached values both return "". Callers cannot tell a field that
        /// was never extracted from one that came out empty.
        /// </summary>
        public string GetValueFromOtherValue(string otherValueKey)
        {
            if (TrackDataCache.ContainsKey(otherValueKey))
            {
                if (!string.IsNullOrEmpty(TrackDataCache[otherValueKey]))
                {
                    return TrackDataCache[otherValueKey];
                }
            }

            return "";
        }

        public string GetValueFromFixedValue(string fixedValue)
        {
            return fixedValue;
        }

        /// <summary>
        /// Reads one top-level key and strips JSON quoting. A missing key, or a value that cannot
        /// be indexed by name, returns "" with an error logged.
        /// </summary>
        public string GetValueFromJsonRootNode(JsonValue jsonData, string nodeName, string dataTypeName)
        {
            try
            {
                if (jsonData[nodeName] != null)
                {
                    return CleanJsonValue(jsonData[nodeName].ToString());
                }
            }
            catch (Exception e)
            {
                LogWriter.Error($"[{Name}] {ErrorHandler.ExtractExceptionInfo(e, $"Failed extracting value for [{dataTypeName}] from JsonRootNode[{nodeName}]")}");
            }

            return "";
        }

        /// <summary>
        /// JsonValue.ToString gives a string value in JSON form, quotes included. This removes one
        /// leading and one trailing quote and unescapes "\/". For example, "a\/b" in quotes becomes
        /// a/b. Numbers and objects pass through with only the slash unescaped.
        /// </summary>
        private static string CleanJsonValue(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                value = value.Replace(@"\/", "/");
                value = value.Trim();

                if (value.StartsWith("\""))
                {
                    value = value.Substring(1);
                }

                if (value.EndsWith("\""))
                {
                    value = value.Substring(0, value.Length - 1);
                }

                return value;
            }

            return value;
        }

        /// <summary>
        /// Joins one field from every object in a top-level array. For example, objects with name
        /// "X" and "Y" and separator ", " give "X, Y". Empty values are skipped. An element that is
        /// not a JSON object makes the cast throw, which is logged and returns "".
        /// </summary>
        public string GetValueFromJsonRootNodeArray(JsonValue jsonData, string arrayName, string dataName, string separator, string dataTypeName)
        {
            LogWriter.Debug($"GetValueFromJsonRootNodeArray arrayName[{arrayName}] dataName[{dataName}] separator[{separator}] dataTypeName[{dataTypeName}]");

            try
            {
                if (jsonData.ContainsKey(arrayName) && jsonData[arrayName] != null)
                {
                    var valStrings = new List<string>();
                    foreach (JsonObject jsonObject in jsonData[arrayName])
                    {
                        if (jsonObject[dataName] != null)
                        {
                            if (!string.IsNullOrEmpty(CleanJsonValue(jsonObject[dataName].ToString())))
                            {
                                valStrings.Add(CleanJsonValue(jsonObject[dataName].ToString()));
                            }
                        }
                    }

                    return string.Join(separator, valStrings);
                }
            }
            catch (Exception e)
            {
                LogWriter.Error($"[{Name}] Failed extracting values for [{dataTypeName}] from JsonRootNodeArray[{arrayName}]", e);
            }

            return "";
        }

        /// <summary>
        /// Walks a dotted path in which a segment can be a key, a bare index, or a key with an
        /// index. For example, "data.items[2].title" reads key data, then element 2 of items, then
        /// title. It returns the cleaned text of wherever the walk ends.
        /// </summary>
        public string GetValueFromJsonPath(JsonValue jsonData, string path, string dataTypeName)
        {
            var thisObject = jsonData;

            try
            {
                var pathElements = path.Split('.');
                foreach (var pathElement in pathElements)
                {
                    var foundIndex = -1;
                    string possibleArrayKey = null;

                    if (pathElement.Contains("["))
                    {
                        var arrayParts = pathElement.Split('[');
                        possibleArrayKey = arrayParts[0];
                        // If the index text does not parse, foundIndex becomes 0 and the first
                        // element is used.
                        int.TryParse(arrayParts[1].Replace("]", ""), out foundIndex);
                    }
                    else
                    {
                        int localFoundIndex;
                        if (int.TryParse(pathElement, out localFoundIndex))
                        {
                            foundIndex = localFoundIndex;
                        }
                    }

                    if (foundIndex > -1)
                    {
                        if (!string.IsNullOrEmpty(possibleArrayKey))
                        {
                            if (thisObject != null && thisObject.ContainsKey(possibleArrayKey))
                            {
                                thisObject = thisObject[possibleArrayKey][foundIndex];
                            }
                        }
                        else
                        {
                            if (thisObject != null)
                            {
                                thisObject = thisObject[foundIndex];
                            }
                        }
                    }
                    else
                    {
                        // A key that is absent is not an error. The walk stays on the current
                        // object and carries on with the next segment.
                        if (thisObject != null && thisObject.ContainsKey(pathElement))
                        {
                            thisObject = thisObject[pathElement];
                        }
                    }
                }

                var valueToReturn = "";
                if (thisObject != null)
                {
                    valueToReturn = CleanJsonValue(thisObject.ToString());
                }

                return valueToReturn;
            }
            catch (Exception e)
            {
                LogWriter.Error($"[{Name}] Failed extracting NodeValue for [{dataTypeName}] from Path[{path}]", e);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the inner text of every matching node that has text, joined with commas. These
        /// texts are not entity-decoded. If no node has text, it falls back to the decoded text of
        /// the first match, which is then empty.
        /// </summary>
        public string GetValuesFromHtmlNode(HtmlNode htmlNode, string xPath, string dataTypeName)
        {
            try
            {
                if (htmlNode.SelectNodes(xPath) != null)
                {
                    var nodeValues = new List<string>();
                    foreach (var node in htmlNode.SelectNodes(xPath))
                    {
                        if (!string.IsNullOrEmpty(node.InnerText))
                        {
                            nodeValues.Add(node.InnerText);
                        }
                    }

                    if (nodeValues.Count > 0)
                    {
                        return string.Join(",", nodeValues.ToArray());
                    }
                }

                if (htmlNode.SelectSingleNode(xPath) != null)
                {
                    return StringHelper.DecodeHTMLEntities(htmlNode.SelectSingleNode(xPath).InnerText);
                }
            }
            catch (Exception e)
            {
                LogWriter.Error(
                        $"[{Name}] {ErrorHandler.ExtractExceptionInfo(e, $"Failed extracting NodeValue for [{dataTypeName}] from XPath[{xPath}]")}");
            }

            return "";
        }

        /// <summary>
        /// Returns the entity-decoded inner text of the first node matching the XPath, or "" when
        /// nothing matches or the XPath is invalid.
        /// </summary>
        public string GetValueFromHtmlNode(HtmlNode htmlNode, string xPath, string dataTypeName)
        {
            try
            {
                if (htmlNode.SelectSingleNode(xPath) != null)
                {
                    return StringHelper.DecodeHTMLEntities(htmlNode.SelectSingleNode(xPath).InnerText);
                }
            }
            catch (Exception e)
            {
                LogWriter.Error(
                        $"[{Name}] {ErrorHandler.ExtractExceptionInfo(e, $"Failed extracting NodeValue for [{dataTypeName}] from XPath[{xPath}]")}");
            }

            return "";
        }

        /// <summary>
        /// AttributeName can list alternatives separated by "|", for example "data-src|src". They
        /// are tried in order on the first matching node, and the first non-empty value is
        /// returned, entity-decoded.
        /// </summary>
        public string GetValueFromHtmlNodeAttribute(HtmlNode htmlNode, string xPath, string attributeName, string dataTypeName)
        {
            var possibleAttributes = new List<string>();
            if (attributeName.IndexOf("|", StringComparison.Ordinal) > -1)
            {
                possibleAttributes = attributeName.Split('|').ToList();
            }
            else
            {
                possibleAttributes.Add(attributeName);
            }

            try
            {
                if (htmlNode.SelectSingleNode(xPath) != null)
                {
                    foreach (var possibleAttribute in possibleAttributes)
                    {
                        var nodeValue = htmlNode.SelectSingleNode(xPath).Attributes[possibleAttribute];
                        if (nodeValue != null)
                        {
                            if (!string.IsNullOrEmpty(nodeValue.Value))
                            {
                                return StringHelper.DecodeHTMLEntities(nodeValue.Value);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogWriter.Error(
                        $"[{Name}] {ErrorHandler.ExtractExceptionInfo(e, $"Failed extracting AttributeValue for [{dataTypeName}] from XPath[{xPath}] AttName[{attributeName}]")}");
            }

            return "";
        }

        public string GetViewCartURL()
        {
            return AddAffiliateTag(ViewCartURL);
        }

        public string GetCartLoginURL()
        {
            return AddAffiliateTag(CartLoginURL);
        }

        /// <summary>
        /// Sets or replaces the query parameter named by AffiliateTag with AffiliateId. It applies
        /// only when tagging is enabled and a tag is set, and returns the URL unchanged otherwise.
        /// </summary>
        public string AddAffiliateTag(string url)
        {
            if (url != null && UseAffiliateTag && !string.IsNullOrEmpty(AffiliateTag))
            {
                var urlDetails = Utils.GetStructureFromURL(url);
                urlDetails.UpdateParameter(AffiliateTag, AffiliateId);
                return urlDetails.GetUrl();
            }

            return url;
        }

        /// <summary>
        /// True when both cart URLs are configured, or whenever CanUseShoppingCart is set, which is
        /// true by default.
        /// </summary>
        public bool CanPurchase()
        {
            return (!string.IsNullOrEmpty(ViewCartURL) && !string.IsNullOrEmpty(AddToCartURL)) || CanUseShoppingCart;
        }

        /// <summary>
        /// Uses the last price entry whose source is this datasource, whatever its format. It
        /// returns null when there is no such entry or the entry has no catalogue number, so
        /// callers must handle null.
        /// </summary>
        internal virtual string GetAddTrackToCartURL(DLL_Track track, bool lossless)
        {
            DLL_TrackPrice trackSourcePriceData = null;
            foreach (var priceData in track.Prices)
            {
                if (priceData.Source.Equals(Name))
                {
                    trackSourcePriceData = priceData;
                }
            }

            if (trackSourcePriceData != null && !string.IsNullOrEmpty(trackSourcePriceData.CatNumber))
            {
                var freshUrl = AddToCartURL.Replace("__CATNO__", trackSourcePriceData.CatNumber);
                freshUrl = ReplaceFormatToken(freshUrl, lossless);
                if (AddToCartSuppressAffiliateTag)
                {
                    return freshUrl;
                }

                return AddAffiliateTag(freshUrl);
            }

            return null;
        }

        /// <summary>
        /// Cart URLs receive "wav" or "mp3". ParseTokensIntoURL fills the same token with "wav" or
        /// "mp3_192" for fetch URLs.
        /// </summary>
        internal virtual string ReplaceFormatToken(string url, bool lossless)
        {
            return url.Replace("__FORMAT__", lossless ? "wav" : "mp3");
        }

        /// <summary>
        /// For each track, keeps the catalogue number of the last price entry from this datasource
        /// whose format matches the requested quality. Tracks with no such entry are left out, so
        /// the list can be shorter than the input.
        /// </summary>
        internal virtual List<string> GetAddTracksToCartCatNumberList(List<DLL_Track> tracks, bool lossless)
        {
            var catNos = new List<string>();

            foreach (var track in tracks)
            {
                DLL_TrackPrice trackSourcePriceData = null;
                foreach (var priceData in track.Prices)
                {
                    if (priceData.Source.Equals(Name) && Utils.TrackFormatMatches(priceData.Format, lossless, true))
                    {
                        trackSourcePriceData = priceData;
                    }
                }

                if (trackSourcePriceData != null)
                {
                    catNos.Add(trackSourcePriceData.CatNumber);
                }
            }

            return catNos;
        }

        /// <summary>
        /// The base class builds no multi-track cart URL. A subclass that supports multi-item carts
        /// overrides this.
        /// </summary>
        internal virtual string GetAddTracksToCartURL(List<DLL_Track> tracks, bool lossless)
        {
            return null;
        }

        public bool SupportsLosslessFormat()
        {
            return !LosslessChargeType.Equals(LosslessChargeType.Unavailable);
        }

        /// <summary>
        /// Returns null once the cursor passes the end. The genre lines up with the current
        /// endpoint only when each active genre contributed exactly one endpoint in Initialise.
        /// </summary>
        public string GetCurrentGenre()
        {
            if (ChunkCursor < ActiveGenres.Count)
            {
                return ActiveGenres[ChunkCursor];
            }

            return null;
        }

        public void SetUseWhenSearching(bool useWhenSearching)
        {
            UseWhenSearching = CanSearch & useWhenSearching;
        }

        public bool UseForSearching()
        {
            return CanSearch && UseWhenSearching;
        }

        public void SetUseWhenRecheckingPrices(bool useWhenRecheckingPrices)
        {
            UseWhenRecheckingPrices = CanRecheckPrices & useWhenRecheckingPrices;
        }

        public bool UseForRecheckingPrices()
        {
            return CanRecheckPrices && UseWhenRecheckingPrices;
        }

        public void SetSupressedGenres(Dictionary<string, bool> setSupressedGenres)
        {
            // Keeps the caller's dictionary object, so later changes made through that reference
            // show up here. Endpoints change only on the next Initialise.
            SupressedGenres = setSupressedGenres;

            LogWriter.Debug(SupressedGenres.Count + "/" + Genres.Count + " supressed genres set");
        }

        public bool FollowRequired()
        {
            return FollowRequiredForExtraData;
        }

        public string GetName()
        {
            return Name;
        }

        /// <summary>
        /// Prefixes BaseDatasourceDomain unless the value already starts with it. For example,
        /// domain D and "/track/1" give D followed by "/track/1". An empty value or an empty domain
        /// returns the input unchanged.
        /// </summary>
        public string EnsureURLIsComplete(string sURL)
        {
            /*
             * To avoid missing http://s etc
             */
            if (!string.IsNullOrEmpty(sURL) && !BaseDatasourceDomain.Equals("") && !sURL.StartsWith(BaseDatasourceDomain))
            {
                return BaseDatasourceDomain + sURL;
            }

            return sURL;
        }

        /// <summary>
        /// Same rule as EnsureURLIsComplete, using the domain of the last URL fetched by a
        /// post-processing step.
        /// </summary>
        public string EnsureURLIsCompleteFromPerRequest(string sURL)
        {
            /*
             * To avoid missing http://s etc
             */
            if (!string.IsNullOrEmpty(sURL) && !string.IsNullOrEmpty(PerRequestDomain) && !sURL.StartsWith(PerRequestDomain))
            {
                return PerRequestDomain + sURL;
            }

            return sURL;
        }

        /// <summary>
        /// Prefixes the base URL derived from CurrentUrl by URLStructure.GetBaseUrl, unless the
        /// value already starts with the full CurrentUrl.
        /// </summary>
        public string EnsureURLIsCompleteFromCurrentURL(string sURL)
        {
            /*
             * To avoid missing http://s etc
             */
            if (!string.IsNullOrEmpty(sURL) && !string.IsNullOrEmpty(CurrentUrl) && !sURL.StartsWith(CurrentUrl))
            {
                var currentUrlObject = new URLStructure(CurrentUrl);
                return currentUrlObject.GetBaseUrl() + sURL;
            }

            return sURL;
        }

        /// <summary>
        /// Rebuilds the endpoint list, the fetch-request list and ActiveGenres from the current
        /// genres and suppressions, and clears any continuation URL. It must run before chunked
        /// fetching and again after the suppressed genres change. ChunkCursor is not reset here.
        /// </summary>
        public void Initialise()
        {
            var urls = new List<string>();
            var requests = new List<TrackFetchRequest>();

            ActiveGenres.Clear();
            var unsupressedGenres = GetUnsupressedGenres();

            foreach (var genre in unsupressedGenres)
            {
                // In per-genre mode, every base URL and every configured fetch request is expanded
                // once for each genre. With two genres and one base URL, that gives two endpoints.
                if (UseDifferentURLsPerGenre)
                {
                    foreach (var baseDataSourceUrl in BaseDatasourceURLs)
                    {
                        var sparseUrl = ParseGenreValuesIntoUrlString(genre.Key, genre.Value, genre.Value, baseDataSourceUrl);

                        urls.Add(sparseUrl);
                        LogWriter.Debug($"Added datasource URL for genre [{genre}]");
                    }

                    if ((Configuration != null) && (Configuration.BaseDatasourceFetchRequests != null) && (Configuration.BaseDatasourceFetchRequests.Count > 0))
                    {
                        foreach (var requestToRegister in Configuration.BaseDatasourceFetchRequests)
                        {
                            // Each request is cloned so the shared configuration keeps its tokens
                            // and can be expanded for the next genre.
                            var newRequest = ObjectCopier.Clone(requestToRegister);
                            newRequest.URL = ParseGenreValuesIntoUrlString(genre.Key, genre.Value, genre.Value, newRequest.URL);

                            if (!string.IsNullOrEmpty(requestToRegister.RawBody))
                            {
                                newRequest.RawBody = ParseGenreValuesIntoUrlString(genre.Key, genre.Value, genre.Value, requestToRegister.RawBody);
                            }

                            requests.Add(newRequest);
                            LogWriter.Debug($"Added FetchRequest for genre [{genre}]");
                        }
                    }
                }

                ActiveGenres.Add(genre.Key);
            }

            // In shared mode, the values of all active genres are joined with commas into
            // __GenreString__, and key and value tokens stay unfilled. For example, values "house"
            // and "techno" give "house,techno".
            if (!UseDifferentURLsPerGenre)
            {
                foreach (var baseUrl in BaseDatasourceURLs)
                {
                    var thisUrl = baseUrl;
                    if (StringContainsToken(thisUrl))
                    {
                        var thisGenre = StringHelper.StringListToString(unsupressedGenres.Values.ToList(), ",");
                        LogWriter.Debug($"Adding GenreFilterString[{thisGenre}] to Base URL[{thisUrl}]");
                        thisUrl = ParseGenreValuesIntoUrlString(null, null, thisGenre, thisUrl);
                    }

                    urls.Add(thisUrl);
                    LogWriter.Debug($"Not using different URLs per genre so added base datasource URL[{thisUrl}]");
                }

                if ((Configuration != null) && (Configuration.BaseDatasourceFetchRequests != null) && (Configuration.BaseDatasourceFetchRequests.Count > 0))
                {
                    foreach (var requestToRegister in Configuration.BaseDatasourceFetchRequests)
                    {
                        var thisRequest = ObjectCopier.Clone(requestToRegister);

                        if (StringContainsToken(thisRequest.URL))
                        {
                            var thisGenre = StringHelper.StringListToString(unsupressedGenres.Values.ToList(), ",");
                            LogWriter.Debug($"Adding GenreFilterString[{thisGenre}] to BaseRequest URL[{requestToRegister.URL}]");
                            thisRequest.URL = ParseGenreValuesIntoUrlString(null, null, thisGenre, thisRequest.URL);
                        }

                        if (!string.IsNullOrEmpty(thisRequest.RawBody) && StringContainsToken(thisRequest.RawBody))
                        {
                            var thisGenre = StringHelper.StringListToString(unsupressedGenres.Values.ToList(), ",");
                            LogWriter.Debug($"Adding GenreFilterString[{thisGenre}] to BaseRequest RawBody[{requestToRegister.RawBody}]");
                            thisRequest.RawBody = ParseGenreValuesIntoUrlString(null, null, thisGenre, thisRequest.RawBody);
                        }

                        requests.Add(thisRequest);
                        LogWriter.Debug($"Not using different URLs per genre so added base datasource request URL[{thisRequest.URL}] RawBody[{thisRequest.RawBody}]");
                    }
                }
            }

            // DatasourceFetchRequests can be empty while endpoints exist. GetTrackDataChunk then
            // builds a GET request from the endpoint.
            SetDatasourceUrls(urls.ToArray());
            SetDatasourceFetchRequests(requests.ToArray());
            GenreMoreURL = "";
        }

        public Dictionary<string, bool> GetSupressedGenres()
        {
            return SupressedGenres;
        }

        public Dictionary<string, string> GetAllGenres()
        {
            return Genres;
        }

        /// <summary>
        /// Returns a new dictionary each call, holding genres that are not suppressed with true, so
        /// callers can change it without touching Genres.
        /// </summary>
        public Dictionary<string, string> GetUnsupressedGenres()
        {
            var returnGenres = new Dictionary<string, string>();

            foreach (var allGenresKvp in Genres)
            {
                if (!SupressedGenres.ContainsKey(allGenresKvp.Key) ||
                    (SupressedGenres.ContainsKey(allGenresKvp.Key) && !SupressedGenres[allGenresKvp.Key]))
                {
                    returnGenres.Add(allGenresKvp.Key, allGenresKvp.Value);
                }
            }

            LogWriter.Debug(returnGenres.Count + "/" + Genres.Count + " unsupressed genres returned");
            return returnGenres;
        }

        public bool GenreHasMore()
        {
            if (!string.IsNullOrEmpty(GenreMoreURL))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gives up the remaining pages of the current chunk and moves to the next one. It always
        /// returns true.
        /// </summary>
        public bool CancelFetchingFromCurrentGenre()
        {
            GenreMoreURL = null;
            ChunkCursor++;
            return true;
        }

        public string GetLabel()
        {
            return Label;
        }

        public string GetDescription()
        {
            return Description;
        }

        public void SetNameLabelAndDescription(string sNewName, string sNewLabel, string sNewDescription)
        {
            Name = sNewName;
            Label = sNewLabel;
            Description = sNewDescription;
        }

        public void SetDatasourceUrls(string[] newDatasourceUrls)
        {
            DatasourceEndpoints = newDatasourceUrls;
        }

        public void SetDatasourceFetchRequests(TrackFetchRequest[] newDatasourceFetchRequests)
        {
            DatasourceFetchRequests = newDatasourceFetchRequests;
        }

        /// <summary>
        /// Copies the existing endpoints into a new array. DatasourceEndpoints must already be set,
        /// for example by Initialise, because AddRange throws on null.
        /// </summary>
        public void AddDatasourceUrl(string datasourceUrl)
        {
            var newList = new List<string>();
            newList.AddRange(DatasourceEndpoints);
            newList.Add(datasourceUrl);

            SetDatasourceUrls(newList.ToArray());
        }

        public void ResetCursor()
        {
            ChunkCursor = 0;
            GenreMoreURL = "";
        }

        public string[] DatasourceURLs()
        {
            return DatasourceEndpoints;
        }

        /// <summary>
        /// Returns false and logs every missing piece when title, artist, currency, price, preview
        /// URL or more-info URL is missing or invalid. The local flag is true when something is
        /// missing. The names of the missing fields are concatenated without separators, for
        /// example "ArtistPreviewURL".
        /// </summary>
        protected bool IsEnoughTrackData(string title, string artist, DLL_TrackPrice priceData, string previewURL, string moreInfoURL)
        {
            // The mix suffix is removed before the check, so a title that is only a mix name
            // counts as empty.
            var titleString = StringHelper.RemoveMixFromTrackName(title).Trim();
            var enough = false;
            var lackingOn = "";

            if (titleString.Equals(""))
            {
                enough = true;
                lackingOn += "Title";
            }

            if (string.IsNullOrEmpty(artist))
            {
                enough = true;
                lackingOn += "Artist";
            }

            if (string.IsNullOrEmpty(priceData.Currency))
            {
                enough = true;
                lackingOn += "Currency";
            }

            // A price of zero passes, so free tracks are accepted. Only negative prices are
            // rejected.
            if (priceData.Price < 0)
            {
                enough = true;
                lackingOn += "Price";
            }

            if (PreviewUrlRequired && string.IsNullOrEmpty(previewURL))
            {
                enough = true;
                lackingOn += "PreviewURL";
            }

            // The media check is skipped when the preview restrictions are relaxed or when
            // FollowRequired reports that extra data is needed. Otherwise an empty preview URL
            // also fails this check.
            if (!RelaxPreviewMediaRestrictions && !FollowRequired() && !StringHelper.MediaIsValidPreview(previewURL))
            {
                enough = true;
                lackingOn += "InvalidMediaInPreviewURL";
            }

            if (string.IsNullOrEmpty(moreInfoURL))
            {
                enough = true;
                lackingOn += "MoreInfoURL";
            }

            if (enough)
            {
                LogWriter.Warn($"Critical data missing [{GetName()}][{lackingOn}]");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns null to stop paging when the configuration stops on older tracks and one was
        /// found, or when the page had no raw tracks. Otherwise it delegates to the three-argument
        /// overload when a next-page hint exists.
        /// </summary>
        protected string BuildNextPageURL(string sourceUrl, string nextPageUrl, bool olderTrackFound, int noOfRawTracksFound, int maxPagesToFetch)
        {
            if (Configuration.StopWhenOlderTrackFound & olderTrackFound)
            {
                return null;
            }

            if (noOfRawTracksFound <= 0)
            {
                return null;
            }

            if (noOfRawTracksFound > 0 && !string.IsNullOrEmpty(nextPageUrl))
            {
                return BuildNextPageURL(sourceUrl, nextPageUrl, maxPagesToFetch);
            }

            return null;
        }

        /// <summary>
        /// Turns a next-page hint into a URL. "currentpage:" hints rewrite the current URL,
        /// "currentrequest:" hints pass through for BuildNextPageRequest, and anything else is
        /// treated as a real URL and gets FetchUrlQueryParameters appended.
        /// </summary>
        protected string BuildNextPageURL(string sourceUrl, string nextPageUrl, int maxPagesToFetch)
        {
            if (nextPageUrl.StartsWith("currentpage:parameterWithValue="))
            {
                // For example, with "currentpage:parameterWithValue=offset|50": the text after the
                // last "=" and before the last "|" gives param "offset", and the text after the
                // bar gives 50. That 50 is then written as the parameter's new value instead of
                // being added to the current one.
                var from = nextPageUrl.LastIndexOf("=", StringComparison.Ordinal) + 1;
                var to = nextPageUrl.LastIndexOf("|", StringComparison.Ordinal) + 1;
                var param = nextPageUrl.Substring(from, to - from - 1);
                int step;
                if (int.TryParse(nextPageUrl.Substring(to, nextPageUrl.Length - to), out step))
                {
                    return BuildNextPageURLUsingParameter(sourceUrl, param, maxPagesToFetch, step);
                }

                return null;
            }

            if (nextPageUrl.StartsWith("currentpage:parameter="))
            {
                // Takes the parameter name after the last "=" and increments that parameter's
                // current value by one.
                var param = nextPageUrl.Substring(nextPageUrl.LastIndexOf("=", StringComparison.Ordinal) + 1,
                    nextPageUrl.Length - (nextPageUrl.LastIndexOf("=", StringComparison.Ordinal) + 1));
                return BuildNextPageURLUsingParameter(sourceUrl, param, maxPagesToFetch);
            }

            if (nextPageUrl.StartsWith("currentpage:pattern="))
            {
                var param = nextPageUrl.Substring(nextPageUrl.IndexOf("=", StringComparison.Ordinal) + 1,
                    nextPageUrl.Length - (nextPageUrl.IndexOf("=", StringComparison.Ordinal) + 1));
                return BuildNextPageURLUsingPattern(sourceUrl, param, maxPagesToFetch);
            }

            if (nextPageUrl.StartsWith("currentrequest:"))
            {
                return nextPageUrl;
            }

            var returnValue = StringHelper.AddQueryParametersToUrl(nextPageUrl, Configuration.FetchUrlQueryParameters);

            LogWriter.Debug($"Extracted NextPageURL [{returnValue}]");

            return returnValue;
        }

        /// <summary>
        /// Writes nextPage into the named query parameter, or the current page plus one when
        /// nextPage is -1. A maxPage of 0 means no limit. Otherwise a URL is built while the
        /// current page is at most maxPage: with maxPage 3, page 3 still yields page 4 and page 4
        /// yields null.
        /// </summary>
        protected string BuildNextPageURLUsingParameter(string url, string parameterName, int maxPage, int nextPage = -1)
        {
            string sNewURL = null;

            var urlDetails = Utils.GetStructureFromURL(url);
            var currentPage = urlDetails.GetCurrentPaginationPage(parameterName);
            if (nextPage == -1)
            {
                nextPage = currentPage + 1;
            }

            if (maxPage == 0 ||
                currentPage <= maxPage)
            {
                urlDetails.UpdateParameter(parameterName, nextPage.ToString(CultureInfo.InvariantCulture));
                sNewURL = urlDetails.GetUrl();
                LogWriter.Debug($"Built NextPageURL [{sNewURL}]");
            }

            return sNewURL;
        }

        /// <summary>
        /// __PAGENUMBER__ in the pattern becomes a digit group. For example, "/page/__PAGENUMBER__"
        /// matched against a URL ending "/page/3" finds 3 and rewrites it to "/page/4". The pattern
        /// is used as a regex, so other regex characters in it keep their regex meaning.
        /// </summary>
        protected string BuildNextPageURLUsingPattern(string url, string pattern, int maxPage)
        {
            string sNewURL = null;
            var concealedPage =
                pattern.Replace("__PAGENUMBER__", @"(\d+)");

            var currentPage = -1;
            var re = new Regex(concealedPage, RegexOptions.IgnoreCase);
            var currentMatches = re.Match(url);
            // Group 0 always exists, so the test passes even without a match. In that case the
            // last group has no captures, currentPage stays -1, and Regex.Replace finds nothing to
            // replace, so the URL comes back unchanged.
            if (currentMatches.Groups.Count > 0)
            {
                var numberMatches = currentMatches.Groups[currentMatches.Groups.Count - 1].Captures;
                if (numberMatches.Count > 0)
                {
                    currentPage = int.Parse(numberMatches[0].ToString());
                }
            }

            if (maxPage == 0 ||
                currentPage <= maxPage)
            {
                currentPage++;
                sNewURL = re.Replace(url,
                    pattern.Replace("__PAGENUMBER__", currentPage.ToString(CultureInfo.InvariantCulture)));
                LogWriter.Debug($"Built NextPageURL [{sNewURL}]");
            }

            return sNewURL;
        }


        /// <summary>
        /// Rejects tracks that break CommonHelper's constraints, then validates using only the
        /// first price entry and the first source's URL. A track with no price entries is rejected.
        /// </summary>
        protected bool IsEnoughTrackData(DLL_Track track)
        {
            if (CommonHelper.TrackDataBreaksConstraints(track))
            {
                LogWriter.Warn($"[{Name}] Track breaks data constraints [{track.DumpTrackData(true)}]");
                return false;
            }

            return track.Prices.Count > 0 && IsEnoughTrackData(track.Title, track.Artist, track.Prices[0], track.PreviewURL,
                       track.Sources[0].URL);
        }

        /// <summary>
        /// Returns null once every endpoint has been used. DatasourceEndpoints must already be set,
        /// for example by Initialise.
        /// </summary>
        public string GetCurrentChunkFetchURL()
        {
            if (ChunkCursor < DatasourceEndpoints.Length)
            {
                return DatasourceEndpoints[ChunkCursor];
            }

            return null;
        }

        /// <summary>
        /// RecheckPricesFields limits which fields take part in the search. A field whose name does
        /// not occur in that string is nulled. For example, "artist" alone drops the title, and the
        /// title token is then filled with an empty string.
        /// </summary>
        public string BuildTrackSearchURL(DLL_Track oTrackToFind, int page, bool useVoteUrl)
        {
            var artist = oTrackToFind.Artist;
            var title = oTrackToFind.Title;

            if (Configuration != null)
            {
                if (!string.IsNullOrEmpty(Configuration.RecheckPricesFields))
                {
                    if (!Configuration.RecheckPricesFields.Contains("artist"))
                    {
                        artist = null;
                    }

                    if (!Configuration.RecheckPricesFields.Contains("title"))
                    {
                        title = null;
                    }
                }
            }

            var sc = new SearchCriteria(artist, title);
            return BuildTrackSearchURL(sc, page, useVoteUrl);
        }

        /// <summary>
        /// Fetches one page of the current chunk. It picks the chunk's request, applies any
        /// continuation URL or body, fills format and date tokens, adds fixed cookies and runs
        /// PreSessionActions. Then it fetches, and either stores the next page as the continuation
        /// or advances ChunkCursor. Callers loop while ChunksToFetch is true.
        /// </summary>
        public List<DLL_Track> GetTrackDataChunk(DateTime dtFromDate, DateTime dtToDate)
        {
            LogWriter.Debug("GetTrackDataChunk()");

            TrackFetchRequest requestToRegister;
            // Configured fetch requests take priority over plain endpoints. Both are indexed by
            // the same ChunkCursor, so ChunksToFetch must be true before calling.
            if (DatasourceFetchRequests != null && DatasourceFetchRequests.Length > 0)
            {
                requestToRegister = DatasourceFetchRequests[ChunkCursor];
            }
            else
            {
                requestToRegister = new TrackFetchRequest
                {
                    URL = ObjectCopier.Clone(DatasourceEndpoints[ChunkCursor]), Method = "GET", RawBody = string.Empty
                };
            }

            requestToRegister.URL = ParseTokensIntoURL(requestToRegister.URL);
            requestToRegister.RawBody = ParseTokensIntoURL(requestToRegister.RawBody);

            var continueFetching = true;
            TrackFetchResult results = null;

            try
            {
                // A stored continuation replaces the chunk's base URL and body. It is cleared here
                // so that a failure does not repeat the same page forever.
                if (!string.IsNullOrEmpty(GenreMoreURL))
                {
                    requestToRegister.URL = GenreMoreURL;
                    GenreMoreURL = "";
                }

                if (!string.IsNullOrEmpty(GenreMoreRawBody))
                {
                    requestToRegister.RawBody = GenreMoreRawBody;
                    GenreMoreRawBody = "";
                }

                // Dates are substituted only in the URL, not in a POST body. DateFormat is applied
                // with the current culture.
                if (!string.IsNullOrEmpty(DateFormat))
                {
                    requestToRegister.URL = requestToRegister.URL.Replace("__FromDate__",
                        dtFromDate.ToString(DateFormat));
                    requestToRegister.URL =
                        requestToRegister.URL.Replace("__ToDate__", dtToDate.ToString(DateFormat));
                }

                // Subclasses can compare release dates against this threshold while extracting,
                // for example to report an older track to BuildNextPageURL.
                TrackReleaseDateStartThreshold = dtFromDate;

                if (Configuration != null)
                {
                    if (Configuration.FixedCookies != null)
                    {
                        if (Configuration.FixedCookies.Count > 0)
                        {
                            // Cookies go into the shared fetcher's container, so they are sent
                            // with this fetch and every later one. A cookie that fails to add is
                            // logged and the rest are still added.
                            var currentJar = ContentFetcher.GetCookieContainer();

                            foreach (var keyValuePair in Configuration.FixedCookies)
                            {
                                var cookieName = keyValuePair.Key;
                                var cookieValue = HttpUtility.UrlEncode(keyValuePair.Value);
                                // Configuration.BaseDatasourceDomain must be an absolute URI, or
                                // new Uri throws. That exception is caught by the outer block1
                                // handler and skips any remaining cookies and PreSessionActions.
                                var cookieDomain = new Uri(Configuration.BaseDatasourceDomain).Host;

                                try
                                {
                                    currentJar.Add(
                                        new Cookie(cookieName, cookieValue, "/", cookieDomain));
                                }
                                catch (Exception e)
                                {
                                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(
                                        e,
                                        $"Failed adding fixed cookie Name[{cookieName}] Value[{cookieValue}] Path[{"/"}] Domain[{cookieDomain}]"));
                                }
                            }
                        }
                    }
                }

                PreSessionActions();
            }
            catch (Exception e)
            {
                LogWriter.Error($"[{GetName()}] URL[{requestToRegister.URL}] Failed in block1: " + ErrorHandler.ExtractExceptionInfo(e));
            }

            // Currency is set only on the first chunk of a fetch. If setting it throws,
            // ChunkCursor jumps to the total so that ChunksToFetch returns false and the whole
            // fetch ends.
            if (CurrencyNeedsSettingOnSession && (ChunkCursor < 1))
            {
                try
                {
                    SetCurrencyOnSession();
                    continueFetching = true;
                }
                catch (Exception)
                {
                    continueFetching = false;
                }
            }
            else
            {
                continueFetching = true;
            }

            if (continueFetching)
            {
                try
                {
                    results = GetTracksFromURL(requestToRegister, false, false);
                    LogWriter.Info($"Tracks Found [{results.NoOfTracksFound()}]");
                }
                catch (Exception e)
                {
                    LogWriter.Error($"[{GetName()}] URL[{requestToRegister.URL}] Failed in block2: " + ErrorHandler.ExtractExceptionInfo(e));
                }

                try
                {
                    if (results != null)
                    {
                        // A page that promises more but has no raw tracks is logged and treated as
                        // the end of the chunk, because the next branch requires at least one raw
                        // track.
                        if (results.IsAnotherPageToFetch() && results.GetNoOfRawTracksFound() == 0)
                        {
                            LogWriter.Error(
                                $"[{GetName()}] Another page to fetch yet there were no tracks found on this page, next page is [{results.GetNextPageUrl()}]");
                        }

                        if (results.IsAnotherPageToFetch() && results.GetNoOfRawTracksFound() > 0)
                        {
                            // "currentrequest:" hints re-post the same request with a changed JSON
                            // body. Any other hint is a URL, completed against
                            // BaseDatasourceDomain and fetched on the next call.
                            if (results.GetNextPageUrl().StartsWith("currentrequest:"))
                            {
                                BuildNextPageRequest(requestToRegister, results.GetNextPageUrl());
                            }
                            else
                            {
                                GenreMoreURL = EnsureURLIsComplete(results.GetNextPageUrl());
                            }
                        }
                        else
                        {
                            // No further page means this chunk is finished, so the cursor moves to
                            // the next endpoint or request.
                            GenreMoreURL = "";
                            ChunkCursor++;
                        }
                    }
                    else
                    {
                        GenreMoreURL = "";
                        ChunkCursor++;
                    }
                }
                catch (Exception e)
                {
                    LogWriter.Error($"[{GetName()}] URL[{requestToRegister.URL}] Failed in block3: " + ErrorHandler.ExtractExceptionInfo(e));
                }
            }
            else
            {
                GenreMoreURL = "";
                ChunkCursor = GetTotalDataChunks();
            }

            // A failed fetch returns an empty list instead of null, so callers can keep looping on
            // ChunksToFetch.
            if (results == null)
            {
                return new List<DLL_Track>();
            }

            return results.GetTracksFound();
        }

        /// <summary>
        /// Handles only hints ending ":rawbodyAsJson=page". It adds one to the integer "page" in
        /// the JSON body until MaxPagesToFetchOnGetLatest is reached, and stores the body and URL
        /// as the continuation. A body that is not JSON makes Parse throw outside the try, and
        /// GetTrackDataChunk's block3 handler catches it.
        /// </summary>
        private void BuildNextPageRequest(TrackFetchRequest currentFetchRequest, string nextPageUrl)
        {
            if (nextPageUrl.EndsWith(":rawbodyAsJson=page"))
            {
                var currentBodyData = JsonValue.Parse(currentFetchRequest.RawBody);
                try
                {
                    var parsedValue = (int)currentBodyData["page"];

                    if (parsedValue < MaxPagesToFetchOnGetLatest)
                    {
                        currentBodyData["page"] = parsedValue + 1;
                    }

                    GenreMoreRawBody = currentBodyData.ToString();
                    GenreMoreURL = currentFetchRequest.URL;
                }
                catch (Exception e)
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Failed extracting page from json RawBody request"));
                }
            }
        }

        /// <summary>
        /// Builds a comparable price: base price, then lossless weighting when lossless is
        /// requested and the entry has no explicit format, then tax, then conversion to the target
        /// currency. For example, 1.00 with Surcharge weighting 1 gives 2.00, and 20% tax gives
        /// 2.40. A null entry or an unavailable lossless price returns 999999 so that it sorts
        /// last.
        /// </summary>
        public double BuildAccuratePrice(DLL_TrackPrice trackPrice, bool lossless, string targetCurrency)
        {
            LogWriter.Debug($"BuildAccuratePrice() : Lossless[{lossless}]");

            if (trackPrice == null)
            {
                return 999999;
            }

            var returnValue = trackPrice.Price;

            LogWriter.Debug($"BasePrice[{returnValue}]");

            if (lossless && string.IsNullOrEmpty(trackPrice.Format))
            {
                if (!LosslessChargeType.Equals(LosslessChargeType.Unavailable))
                {
                    returnValue = AddLosslessWeighting(returnValue, trackPrice.Currency);
                }
                else
                {
                    return 999999;
                }
            }

            var addedTax = AddTax(returnValue, trackPrice.Currency);

            // Tax is added in the source currency before conversion, so whether tax applies
            // depends on the source currency code.
            if (!trackPrice.Currency.Equals(targetCurrency))
            {
                addedTax = CurrencyManager.ConvertPriceToCurrency(
                    addedTax,
                    trackPrice.Currency,
                    targetCurrency);
            }

            return addedTax;
        }

        /// <summary>
        /// Formats "Source,&lt;symbol&gt;&lt;price&gt;" with two decimals, or "Source, Free" when
        /// the computed price is zero or less.
        /// </summary>
        public string BuildAccuratePriceString(DLL_TrackPrice trackPrice, bool lossless, string targetCurrency)
        {
            var price = BuildAccuratePrice(trackPrice, lossless, targetCurrency);

            return trackPrice.Source + "," + (price > 0 ? CurrencyManager.GetCurrencySymbol(targetCurrency) + price.ToString("F2") : " Free");
        }

        /// <summary>
        /// Returns null for any definition type not listed. The dynamic type depends on
        /// SetGeoLocation having been called first.
        /// </summary>
        public string GetCurrencyCode()
        {
            switch (CurrencyDefinitionType)
            {
                case CurrencyDefinitionTypes.Fixed:
                    return FixedCurrencyCode;
                case CurrencyDefinitionTypes.UserDefined:
                    return UserDefinedCurrencyCode;
                case CurrencyDefinitionTypes.Dynamic:
                    return CurrencyCodeFromGeoLocation(GeoLocationCountryCode);
            }

            return null;
        }

        public void SetGeoLocation(string geoLocationCountryCode)
        {
            GeoLocationCountryCode = geoLocationCountryCode;
        }

        /// <summary>
        /// Adds taxRate percent. For example, 10 at 20 gives 10 + 2 = 12. A rate of zero or less
        /// leaves the price unchanged.
        /// </summary>
        public double AddTax(double price, string currencyCode)
        {
            var taxRate = GetTaxRate(currencyCode);
            if (taxRate > 0)
            {
                var taxToAdd = price * (taxRate / 100);
                LogWriter.Debug($"TaxToAdd[{taxToAdd}]");
                var thePriceAccurate = price + taxToAdd;
                LogWriter.Debug($"AccuratePrice[{thePriceAccurate}]");
                return thePriceAccurate;
            }

            return price;
        }

        /// <summary>
        /// With the default weighting of 1: Surcharge turns 1.00 into 2.00, and Absolute
        /// makes the price 1.00 whatever the base price was. None leaves the price unchanged.
        /// </summary>
        public double AddLosslessWeighting(double price, string currencyCode)
        {
            if (!LosslessChargeType.Equals(LosslessChargeType.None))
            {
                var addPrice = GetLosslessWeighting(currencyCode, price);

                if (LosslessChargeType.Equals(LosslessChargeType.Surcharge))
                {
                    price = price + addPrice;
                }

                if (LosslessChargeType.Equals(LosslessChargeType.Absolute))
                {
                    price = addPrice;
                }

                if (LosslessChargeType.Equals(LosslessChargeType.Unavailable))
                {
                    price = 999999;
                }

                LogWriter.Debug($"WithLosslessWeighting[{price}]");
            }

            return price;
        }

        /// <summary>
        /// Returns the keys of all genres whose site values occur in the string, joined by ", ", or
        /// null when none match. For most sources this is a case-insensitive substring test, so
        /// value "house" also matches inside "deep-house".
        /// </summary>
        internal virtual string GetGenreNameFromValueContainedInString(string stringToInspect)
        {
            var genreNames = new List<string>();

            var allGenres = GetAllGenres();
            foreach (var genreKvp in allGenres)
            {
                // For the one source whose Name equals the string compared here, the "Exclude" and
                // "Include" markers are removed, the text is parsed as a URL, and the
                // comma-separated genreFilter parameter is compared exactly with each genre value.
                if (Name == "Soundeo")
                {
                    var urlToDig = stringToInspect.Replace("Exclude", "").Replace("Include", "");
                    var urlStructure = new URLStructure(urlToDig);
                    var genreFilter = urlStructure.Parameters["genreFilter"];
                    var dirtyGenres = genreFilter.Split(',');
                    foreach (var dirtyGenre in dirtyGenres)
                    {
                        if (dirtyGenre.Equals(genreKvp.Value))
                        {
                            genreNames.Add(genreKvp.Key);
                        }
                    }
                }
                else
                {
                    if (stringToInspect.ToLower().IndexOf(genreKvp.Value.ToLower(), StringComparison.Ordinal) > -1)
                    {
                        genreNames.Add(genreKvp.Key);
                    }
                }
            }

            if (genreNames.Count > 0)
            {
                return string.Join(", ", genreNames);
            }

            return null;
        }

        /// <summary>
        /// Fills __FORMAT__ in fetch URLs and bodies with "wav" when lossless is preferred and
        /// "mp3_192" otherwise. Callers must not pass null, because Replace is called on the
        /// argument.
        /// </summary>
        public virtual string ParseTokensIntoURL(string url)
        {
            var parsedFormatToken = "mp3_192";
            if (PreferredFormatIsLossless)
            {
                parsedFormatToken = "wav";
            }

            return url.Replace("__FORMAT__", parsedFormatToken);
        }

        private void RaiseAuthenticationError(string sourceName)
        {
            if (AuthenticationError != null)
            {
                AuthenticationError(sourceName);
            }
        }

        /// <summary>
        /// Fetches one request and hands the body to ExtractTrackDataFromResponse. Authentication
        /// runs before every fetch when it is configured. Any exception during authentication or
        /// fetching, including the one thrown for required authentication, is caught here.
        /// Extraction then receives "&lt;error /&gt;", and ErrorsEncountered is set.
        /// </summary>
        public virtual TrackFetchResult GetTracksFromURL(TrackFetchRequest request, bool ignoreGenre, bool isSearch)
        {
            LogWriter.Info($"Getting [{Name}] track data from URL[{request.URL}] Method[{request.Method}] RawBody[{request.RawBody}]");
            string pageSource;

            try
            {
                if (Configuration != null && Configuration.CanUseAuthentication && !string.IsNullOrEmpty(Configuration.AuthenticationURL))
                {
                    var authenticated = false;

                    CredentialsModel credentials = null;
                    if (!string.IsNullOrEmpty(Configuration.AuthenticationCredentialsWalletKey))
                    {
                        credentials = CredentialsManager.GetCredentials(Configuration.AuthenticationCredentialsWalletKey);
                    }

                    // Authentication is attempted only with non-empty credentials from the wallet
                    // key. Without credentials, authenticated stays false.
                    if (credentials != null && credentials.HasCredentials())
                    {
                        authenticated = Authentication.AuthenticationManager.Authenticate(ContentFetcher,
                            Configuration.AuthenticationURL,
                            Configuration.AuthenticationHeaders,
                            Configuration.AuthenticationParameters,
                            credentials,
                            Configuration.AuthenticationSuccessCriteria);
                    }

                    if (!authenticated)
                    {
                        // The event fires when authentication was required, or when credentials
                        // existed but failed. A source with optional authentication and no stored
                        // credentials stays silent and fetches anonymously.
                        if (Configuration.AuthenticationRequired || (credentials != null && credentials.HasCredentials()))
                        {
                            LogWriter.Warn($"[{Name}] URL[{Configuration.AuthenticationURL}] Authentication failed");
                            RaiseAuthenticationError(Label);
                        }
                        
                        if (Configuration.AuthenticationRequired)
                        {
                            throw new ContentFetchException("Required authentication failed", Configuration.AuthenticationURL);
                        }
                    }
                }

                // A POST with a body is used only when the request says POST and has a body.
                // Otherwise FetchIsPost sends the URL as form parameters. Everything else is a
                // GET. All three branches need Configuration, so a source without it always uses
                // GET.
                if (Configuration != null && request.Method.Equals("POST") && !string.IsNullOrEmpty(request.RawBody))
                {
                    pageSource = ContentFetcher.PostContent(request.URL, request.RawBody);
                }
                else if (Configuration != null && Configuration.FetchIsPost)
                {
                    pageSource = ContentFetcher.PostContentAsParameters(request.URL);
                }
                else
                {
                    pageSource = ContentFetcher.GetContent(request.URL);
                }
            }
            catch (ContentFetchException e)
            {
                LogWriter.Error($"[{Name}] URL[{request.URL}] " + ErrorHandler.ExtractExceptionInfo(e));
                ErrorsEncountered = true;
                pageSource = "<error />";
            }
            catch (Exception e)
            {
                LogWriter.Error($"[{Name}] URL[{request.URL}] " + ErrorHandler.ExtractExceptionInfo(e));
                ErrorsEncountered = true;
                pageSource = "<error />";
            }

            // A connect error reported by the fetcher marks the run as failed even when no
            // exception reached this method.
            if (ContentFetcher.ConnectErrorRaised)
            {
                ErrorsEncountered = true;
            }
            
            LogWriter.Debug("About to extract track data from response");
            var retVal = ExtractTrackDataFromResponse(request.URL, pageSource, ignoreGenre, isSearch);
            LogWriter.Info($"Extracted TrackCount[{retVal.NoOfTracksFound()}] RawTrackCount[{retVal.GetNoOfRawTracksFound()}]");
            return retVal;
        }

        /// <summary>
        /// Wraps a plain URL as a GET request with an empty body. Searches and chart fetches use
        /// this path.
        /// </summary>
        public virtual TrackFetchResult GetTracksFromURL(string sourceUrl, bool ignoreGenre, bool isSearch)
        {
            LogWriter.Info($"Getting [{Name}] track data from [{sourceUrl}]");

            var newRequest = new TrackFetchRequest
            {
                URL = sourceUrl,
                Method = "GET",
                RawBody = string.Empty
            };

            return GetTracksFromURL(newRequest, ignoreGenre, isSearch);
        }

        /// <summary>
        /// The "find it on" link is the first page of a search for the track, built with the normal
        /// search URL rather than the vote URL.
        /// </summary>
        public virtual string BuildFindItOnURL(DLL_Track trackToFind)
        {
            return BuildTrackSearchURL(trackToFind, 1, false);
        }

        public virtual string BuildSeeItOnURL(string url)
        {
            return AddAffiliateTag(url);
        }

        /// <summary>
        /// Fills __TITLE__, __ARTIST__, __LABEL__ and __LOOSETERM__ in BaseSearchURL, or in
        /// BaseVoteURL when requested and configured, and adds the affiliate tag. __TITLE__ is
        /// always replaced, even with an empty string. The artist and label tokens are replaced
        /// only when those criteria are set. It returns "" when no search URL is configured.
        /// </summary>
        public virtual string BuildTrackSearchURL(SearchCriteria searchCriteria, int page, bool useVoteUrl)
        {
            var title = "";
            if (!string.IsNullOrEmpty(searchCriteria.Title))
            {
                title = searchCriteria.Title;
                StringHelper.RemoveOriginalMixSuffixFromTrackTitle(title);
            }

            if (!string.IsNullOrEmpty(BaseSearchURL))
            {
                var ourUrl = BaseSearchURL;
                if (Configuration != null && !string.IsNullOrEmpty(Configuration.BaseVoteURL) && useVoteUrl)
                {
                    ourUrl = Configuration.BaseVoteURL;
                }

                ourUrl = ourUrl.Replace("__TITLE__", StringHelper.URLEncode(title)).Trim();

                if (!string.IsNullOrEmpty(searchCriteria.Artist))
                {
                    ourUrl = ourUrl.Replace("__ARTIST__", StringHelper.URLEncode(searchCriteria.Artist)).Trim();
                }

                if (!string.IsNullOrEmpty(searchCriteria.Label))
                {
                    ourUrl = ourUrl.Replace("__LABEL__", StringHelper.URLEncode(searchCriteria.Label)).Trim();
                }

                // The loose term joins the parts that are present with single spaces. For example,
                // title "Song" and artist "Band" give "Song Band" before URL encoding.
                var looseTerm = "";
                if (!string.IsNullOrEmpty(title))
                {
                    looseTerm = looseTerm + title;
                }

                if (!string.IsNullOrEmpty(searchCriteria.Artist))
                {
                    if (looseTerm.Length > 0)
                    {
                        looseTerm = looseTerm + " ";
                    }

                    looseTerm = looseTerm + searchCriteria.Artist;
                }

                if (!string.IsNullOrEmpty(searchCriteria.Label))
                {
                    if (looseTerm.Length > 0)
                    {
                        looseTerm = looseTerm + " ";
                    }

                    looseTerm = looseTerm + searchCriteria.Label;
                }

                ourUrl = ourUrl.Replace("__LOOSETERM__", StringHelper.URLEncode(looseTerm)).Trim();

                return AddAffiliateTag(ourUrl);
            }

            return "";
        }

        public virtual string DownloadTrackCoverArt(DLL_Track track, string targetPath)
        {
            return ContentFetcher.DownloadCoverArtFromURL(track.CoverURL, targetPath);
        }

        /// <summary>
        /// When CurrencyCodesForTaxRate has entries, only those currencies are taxed and all others
        /// get 0. With no list, or an empty one, every currency gets TaxRate.
        /// </summary>
        public virtual double GetTaxRate(string currencyCode)
        {
            if (Configuration != null)
            {
                if (Configuration.CurrencyCodesForTaxRate != null)
                {
                    if (Configuration.CurrencyCodesForTaxRate.Count > 0)
                    {
                        if (!Configuration.CurrencyCodesForTaxRate.Contains(currencyCode))
                        {
                            return 0;
                        }

                        return TaxRate;
                    }
                }
            }

            return TaxRate;
        }

        public virtual double GetLosslessWeighting(string currencyCode, double basePrice)
        {
            /*
             * Defaults to base
             */
            return LosslessWeighting;
        }

        /// <summary>
        /// The base implementation resolves nothing and reports success. It returns true without
        /// changing the track.
        /// </summary>
        public virtual bool ResolveExtendedTrackData(DLL_Track oTrackToResolve)
        {
            /*
             * Best practice is to overload this function where necessary
             */
            return true;
        }

        /// <summary>
        /// Both session hooks do nothing in the base class. Searches call them before the first
        /// page, and chunked fetches call them before each page.
        /// </summary>
        public virtual void SetCurrencyOnSession()
        {
        }

        public virtual void PreSessionActions()
        {
        }

        public virtual string CurrencyCodeFromGeoLocation(string geoLocationCountryCode)
        {
            return CurrencyManager.ResolveGeoLocationToCurrency(geoLocationCountryCode);
        }

        /// <summary>
        /// The chunk count comes from the endpoint list, even when fetch requests are used. It is 0
        /// when the source cannot fetch latest tracks.
        /// </summary>
        public virtual int GetTotalDataChunks()
        {
            if (!CanGetLatest)
            {
                return 0;
            }

            return DatasourceEndpoints.Length;
        }

        /// <summary>
        /// Also requires at least one unsuppressed genre, so suppressing every genre stops chunked
        /// fetching even if endpoints are left over.
        /// </summary>
        public virtual bool ChunksToFetch()
        {
            LogWriter.Debug($"ChunkCursor[{ChunkCursor}] TotalChunks[{GetTotalDataChunks()}]");
            if ((ChunkCursor < GetTotalDataChunks()) &&
                (GetUnsupressedGenres().Count > 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Searches page by page for a track that TrackComparisonManager considers the same, and
        /// returns the first match or null. It stops at the page limit, when a stop is pending, or
        /// when a page reports no further page.
        /// </summary>
        public virtual DLL_Track SearchRecheckPricesTrackData(DLL_Track trackToFind, bool useVoteUrl)
        {
            var more = true;
            var pageThis = 0;
            var url = BuildTrackSearchURL(trackToFind, 1, useVoteUrl);

            PreSessionActions();

            if (CurrencyNeedsSettingOnSession)
            {
                SetCurrencyOnSession();
            }

            LogWriter.Debug($"Searching trackdata for Title[{trackToFind.Title}] Artist[{trackToFind.Artist}] from [{url}]..");
            while (more && (!BackgroundJobManager.StopIsPending() && pageThis < MaxSearchPagesToFetch))
            {
                TrackFetchResult results;

                try
                {
                    results = GetTracksFromURL(url, IgnoreGenreWhenSearching, true);
                }
                catch (ContentFetchException cfe)
                {
                    LogWriter.Error(
                        ErrorHandler.ExtractExceptionInfo(
                            cfe, $"{GetName()} Failed extracting tracks from URL during Search"));
                    // A ContentFetchException is logged and rethrown, ending the recheck.
                    // SearchTrackData logs the same exception and continues.
                    throw;
                }

                if (results != null)
                {
                    more = results.IsAnotherPageToFetch();
                    url = results.GetNextPageUrl();
                }

                pageThis++;

                if (results != null)
                {
                    LogWriter.Debug($"Page {pageThis} - {results.GetTracksFound().Count} tracks found on page");
                    foreach (var track in results.GetTracksFound())
                    {
                        if (TrackComparisonManager.CompareTracks(track, trackToFind, true))
                        {
                            LogWriter.Info(
                                $"Track matched Title[{track.Title}] Artist[{track.Artist}] PriceData[{track.Prices[0].Currency}][{track.Prices[0].Price}]");
                            return track;
                        }
                    }
                }

                LogWriter.Info("No tracks matched this page");
            }

            LogWriter.Info("No tracks matched at all");
            return null;
        }

        /// <summary>
        /// Collects every track on each search page that the criteria loosely match, across up to
        /// MaxSearchPagesToFetch pages.
        /// </summary>
        public virtual List<DLL_Track> SearchTrackData(SearchCriteria searchCriteria)
        {
            var returnTracks = new List<DLL_Track>();

            var more = true;
            var pageThis = 0;
            var url = BuildTrackSearchURL(searchCriteria, 1, false);

            PreSessionActions();

            if (CurrencyNeedsSettingOnSession)
            {
                SetCurrencyOnSession();
            }

            LogWriter.Debug($"Searching trackdata from [{url}]..");
            while (more && (!BackgroundJobManager.StopIsPending() && (pageThis < MaxSearchPagesToFetch)))
            {
                TrackFetchResult results = null;

                try
                {
                    results = GetTracksFromURL(url, IgnoreGenreWhenSearching, true);
                }
                catch (ContentFetchException cfe)
                {
                    LogWriter.Error(
                        ErrorHandler.ExtractExceptionInfo(
                            cfe, $"{GetName()} Failed extracting tracks from URL during Search"));
                }

                // After a caught failure, results stays null, so more and url keep their old
                // values and the same URL is requested again on the next iteration, until the page
                // limit ends the loop.
                if (results != null)
                {
                    more = results.IsAnotherPageToFetch();
                    url = results.GetNextPageUrl();
                }

                pageThis++;

                if (results != null)
                {
                    LogWriter.Debug($"Page {pageThis} - {results.GetTracksFound().Count} tracks found on page");
                    foreach (var track in results.GetTracksFound())
                    {
                        if (searchCriteria.LooseMatches(track))
                        {
                            returnTracks.Add(track);
                        }
                    }
                }
            }

            LogWriter.Info($"[{returnTracks.Count}] tracks matched");

            return returnTracks;
        }

        /// <summary>
        /// Parses a price string, derives the currency code from its symbol, and falls back to this
        /// source's configured currency code when no symbol is found or the symbol maps to no code.
        /// </summary>
        public virtual PriceData ConvertRawPriceToCurrency(string rawPrice)
        {
            LogWriter.Debug($"Converting PriceString[{rawPrice}]..");
            var returnData = StringHelper.ParsePriceDataFromString(rawPrice);

            if (!string.IsNullOrEmpty(returnData.CurrencyIndicator))
            {
                returnData.CurrencyCode = CurrencyManager.GetCurrencyCodeFromSymbol(returnData.CurrencyIndicator);
            }

            if (string.IsNullOrEmpty(returnData.CurrencyCode))
            {
                returnData.CurrencyCode = GetCurrencyCode();
            }

            LogWriter.Debug(
                $"Extracted Price[{returnData.Price}] CurrencyIndicator[{returnData.CurrencyIndicator}] CurrencyCode[{returnData.CurrencyCode}]");

            return returnData;
        }

        /// <summary>
        /// Expands one scraped price into one entry per format. Without configured formats, it
        /// makes two entries: the raw price under LossyFormatKey and the price after
        /// AddLosslessWeighting under LosslessFormatKey. With configured formats, each listed
        /// format adds one entry under its own configured key. Some entries carry the raw price and
        /// others the weighted price.
        /// </summary>
        public virtual List<PriceData> CreateFormats(PriceData rawPriceData, string catNumber)
        {
            var returnFormats = new List<PriceData>();

            if (Configuration.AvailableFormats != null && Configuration.AvailableFormats.Count > 0)
            {
                foreach (var format in Configuration.AvailableFormats)
                {
                    if (format.Equals(ValidMusicFormat.Wav) ||
                        format.Equals(ValidMusicFormat.Aiff) ||
                        format.Equals(ValidMusicFormat.Flac))
                    {
                        var newPriceData = new PriceData(rawPriceData.Price, rawPriceData.CurrencyIndicator, rawPriceData.CurrencyCode, Configuration.LossyFormatKey, catNumber);
                        returnFormats.Add(newPriceData);
                    }

                    if (format.Equals(ValidMusicFormat.MpThree256))
                    {
                        var newPriceData = new PriceData(AddLosslessWeighting(rawPriceData.Price, rawPriceData.CurrencyCode), rawPriceData.CurrencyIndicator, rawPriceData.CurrencyCode, Configuration.LosslessFormatKey, catNumber);
                        returnFormats.Add(newPriceData);
                    }

                    if (format.Equals(ValidMusicFormat.StemLossless))
                    {
                        var newPriceData = new PriceData(rawPriceData.Price, rawPriceData.CurrencyIndicator, rawPriceData.CurrencyCode, Configuration.LossyStemFormatKey, catNumber);
                        returnFormats.Add(newPriceData);
                    }

                    if (format.Equals(ValidMusicFormat.StemLossy))
                    {
                        var newPriceData = new PriceData(AddLosslessWeighting(rawPriceData.Price, rawPriceData.CurrencyCode), rawPriceData.CurrencyIndicator, rawPriceData.CurrencyCode, Configuration.LosslessStemFormatKey, catNumber);
                        returnFormats.Add(newPriceData);
                    }
                }
            }
            else
            {
                var newPriceData = new PriceData(rawPriceData.Price, rawPriceData.CurrencyIndicator, rawPriceData.CurrencyCode, Configuration.LossyFormatKey, catNumber);
                returnFormats.Add(newPriceData);

                var newPriceData2 = new PriceData(AddLosslessWeighting(rawPriceData.Price, rawPriceData.CurrencyCode), rawPriceData.CurrencyIndicator, rawPriceData.CurrencyCode, Configuration.LosslessFormatKey, catNumber);
                returnFormats.Add(newPriceData2);
            }

            return returnFormats;
        }
    }
}
