using System;
using System.Collections.Generic;
using log4net;
using APICommon.Common;
using Newtonsoft.Json;

using System.Linq;
using Newtonsoft.Json.Linq;

namespace APICommon.TrackDatasourceConfig
{
    /// <summary>
    /// Full description of one store datasource, delivered from the central service as JSON and
    /// versioned by ConfigurationVersion.
    /// </summary>
    [Serializable()]
    public class TrackDatasourceConfig
    {
        //Datasource identifying fields
        public string Name { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }

        //The version of this configuration.
        public long ConfigurationVersion { get; set; }

        //The version of the datasource code that this config file requires.
        public string CodeVersionRequired { get; set; }
        //Get the minimum version of the client code to run this config.
        public Version GetCodeVersionRequired()
        {
            return new Version(CodeVersionRequired);
        }

        //A list of genres recognised by this source.
        public SerializableDictionary<string, string> AvailableGenres { get; set; }

        //Whether or not the datasource has a search URL.
        private bool _canSearch = true;
        public bool CanSearch
        {
            get { return _canSearch; }
            set { _canSearch = value; }
        }

        //Whether or not prices can be rechecked on the datasource.
        private bool _canRecheckPrices = true;
        public bool CanRecheckPrices
        {
            get { return _canRecheckPrices; }
            set { _canRecheckPrices = value; }
        }

        //Whether or not the datasource has a 'fresh' tracks URL.
        private bool _canGetLatest = true;
        public bool CanGetLatest
        {
            get { return _canGetLatest; }
            set { _canGetLatest = value; }
        }

        //Whether or not the datasource has a charts URL
        private bool _canGetCharts;
        public bool CanGetCharts
        {
            get { return _canGetCharts; }
            set { _canGetCharts = value; }
        }

        //Whether charts are paginated
        private bool _chartsArePaginated;

        public bool ChartsArePaginated
        {
            get { return _chartsArePaginated; }
            set { _chartsArePaginated = value; }
        }

        //Whether or not the datasource supports a shopping cart.
        private bool _canUseShoppingCart = true;
        public bool CanUseShoppingCart
        {
            get { return _canUseShoppingCart; }
            set { _canUseShoppingCart = value; }
        }

        private bool _findFriendly = true;
        public bool FindFriendly
        {
            get { return _findFriendly; }
            set { _findFriendly = value; }
        }

        //The maximum number of track search or 'fresh' tracks page fetches to carry out
        private int _maxSearchPagesToFetch = 15;
        public int MaxSearchPagesToFetch
        {
            get { return _maxSearchPagesToFetch; }
            set { _maxSearchPagesToFetch = value; }
        }

        /// <summary>
        /// Off by default, so fetching continues past older tracks until the page limit.
        /// </summary>
        private bool _stopWhenOlderTrackFound;

        public bool StopWhenOlderTrackFound
        {
            get { return _stopWhenOlderTrackFound; }
            set { _stopWhenOlderTrackFound = value; }
        }

        public bool StopWhenReleaseDateInFuture { get; set; }

        //The base URLs to request search and 'fresh' requests from on this datasource.
        public List<string> BaseDatasourceURLs { get; set; }

        /// <summary>
        /// Request-level alternative to BaseDatasourceURLs that also carries method and raw body.
        /// </summary>
        public List<TrackFetchRequest> BaseDatasourceFetchRequests { get; set; }

        //The base URLs to request Chart requests from on this datasource.
        public List<string> BaseChartURLs { get; set; }

        //If true, requests for data on this datasource are made using HTTP POST 
        public bool FetchIsPost { get; set; }

        //If true, this datasource is album/compilation based.
        public bool IsAlbumBased { get; set; }

        public string FetchUrlQueryParameters { get; set; }

        //A base search URL for running a search.
        public string BaseSearchURL { get; set; }

        //A base vote URL for sending a vote for a track.
        public string BaseVoteURL { get; set; }

        public string RecheckPricesFields { get; set; }

        public bool IgnoreGenreWhenSearching { get; set; }

        public bool FollowRequiredForExtraData { get; set; }

        public bool ContinueWhenNoRawTracksFound { get; set; }

        public bool GetGenreFromCurrent { get; set; }

        public bool ValidateGenres { get; set; }

        //If the source has a maximum preview length, it is specified here (in seconds)
        public int MaxPreviewSeconds { get; set; }

        //Preview domain when this differs from base URL domain
        public string PreviewDomain { get; set; }

        public string FallbackGenre { get; set; }

        //Cookies that always need to be sent on requests.
        public List<KeyValuePair<string, string>> FixedCookies { get; set; }

        public string UserAgent { get; set; }

        //whether or not distinct search requests should be made for each genre
        private bool _useDifferentURLsPerGenre = true;

        public bool UseDifferentURLsPerGenre
        {
            get { return _useDifferentURLsPerGenre; }
            set { _useDifferentURLsPerGenre = value; }
        }

        //The base domain of the datasource
        public string BaseDatasourceDomain { get; set; }

        public bool RelaxPreviewMediaRestrictions { get; set; }

        public bool TimeSensitivePreviews { get; set; }

        //Format of the date field of the source
        public string DateFormat { get; set; }

        /// <summary>
        /// Applied only to prices whose currency appears in CurrencyCodesForTaxRate.
        /// </summary>
        public double TaxRate { get; set; }

        public List<string> CurrencyCodesForTaxRate { get; set; }

        /// <summary>
        /// Used together with LosslessChargeType to derive a lossless price from the lossy one.
        /// </summary>
        public double LosslessWeighting { get; set; }

        public LosslessChargeType LosslessChargeType { get; set; }

        //source's format key for lossy media
        public string LossyFormatKey { get; set; }

        //source's format key for lossless media
        public string LosslessFormatKey { get; set; }

        public string LossyStemFormatKey { get; set; }

        public string LosslessStemFormatKey { get; set; }

        //A list of valid formats available for this source
        public List<ValidMusicFormat> AvailableFormats { get; set; }

        public bool CurrencyNeedsSettingOnSession { get; set; }

        /// <summary>
        /// Decides whether the currency is fixed, using FixedCurrencyCode, or found some other way.
        /// </summary>
        public CurrencyDefinitionTypes CurrencyDefinitionType { get; set; }

        public string FixedCurrencyCode { get; set; }

        //Whether or not the datasource enforces the need to log in before adding an item to the cart.
        public bool CartRequiresLogin { get; set; }

        public bool CartIsMultiItemCapable { get; set; }

        //The cart login URL
        public string CartLoginURL { get; set; }

        //The URL to view the cart on the remote source
        public string ViewCartURL { get; set; }

        //The URL to use to add a track to the cart.
        public string AddToCartURL { get; set; }

        //If true, cart add request is using POST.
        public bool AddToCartIsPost { get; set; }

        public string ChartTitle { get; set; }

        public string CartPostContentType { get; set; }

        /// <summary>
        /// Header lines sent with add-to-cart requests, alongside the referer and accepts values
        /// below.
        /// </summary>
        public List<string> AddToCartCustomHeaders { get; set; }

        //Maximum pages of charts results to fetch
        private int _maxPagesToFetchOnCharts = 1;

        public int MaxPagesToFetchOnCharts
        {
            get { return _maxPagesToFetchOnCharts; }
            set { _maxPagesToFetchOnCharts = value; }
        }

        private bool _supressStampingViewCartURL;

        public bool SupressStampingViewCartURL
        {
            get { return _supressStampingViewCartURL; }
            set { _supressStampingViewCartURL = value; }
        }

        private bool _addToCartSuppressAffiliateTag;

        public bool AddToCartSuppressAffiliateTag
        {
            get { return _addToCartSuppressAffiliateTag; }
            set { _addToCartSuppressAffiliateTag = value; }
        }

        /// <summary>
        /// Text expected on a page to show the cart session is logged in.
        /// </summary>
        private string _cartLoggedInString;

        public string CartLoggedInString
        {
            get { return _cartLoggedInString; }
            set { _cartLoggedInString = value; }
        }

        private string _addToCartReferer;

        public string AddToCartReferer
        {
            get { return _addToCartReferer; }
            set { _addToCartReferer = value; }
        }

        private string _addToCartClientAccepts;

        public string AddToCartClientAccepts
        {
            get { return _addToCartClientAccepts; }
            set { _addToCartClientAccepts = value; }
        }

        public bool AddToCartInBrowser { get; set; }

        public string AffiliateId { get; set; }

        public string AffiliateTag { get; set; }

        public bool UseAffiliateTag { get; set; }

        public TrackDataItemConfig DrillDownMatchSource { get; set; }

        public string DrillDownMatchValue { get; set; }
        
        public bool CanUseAuthentication { get; set; }

        public bool AuthenticationRequired { get; set; }

        public string AuthenticationURL { get; set; }

        public string AuthenticationSuccessCriteria { get; set; }

        public List<SerializableKeyValuePair<string, string>> AuthenticationParameters { get; set; }

        public List<SerializableKeyValuePair<string, string>> AuthenticationHeaders { get; set; }

        public string AuthenticationCredentialsWalletKey { get; set; }

        public bool HasOfflineContentRights { get; set; }

        /// <summary>
        /// Zero is the default when the config omits it.
        /// </summary>
        public int RequestRateLimitPerMinute { get; set; }

        /// <summary>
        /// Track scraping; the drill-down config handles detail pages, and the album config is used
        /// for album-based stores.
        /// </summary>
        public TrackDataHtmlScrapeConfig HtmlScrapeConfig { get; set; }

        public TrackDataHtmlScrapeConfig DrillDownScrapeConfig { get; set; }

        public TrackDataAlbumScrapeConfig AlbumScrapeConfig { get; set;}
    }
}
