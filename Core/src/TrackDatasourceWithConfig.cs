/*
 * Copies a TrackDatasourceConfig into the inherited datasource settings, so that config-built
 * subclasses have their URLs, cart and affiliate options, currency handling, search flags and page
 * limits set before any fetch. The parameterless constructor leaves all of these unset.
 */
#region Using Directives

using System;

using APICommon.TrackDatasourceConfig;
#endregion

namespace Core
{
    /// <summary>
    /// Main Track Datasource Class
    /// Instantiates the track datasource using the Configuration JSon
    ///	passed.
    /// </summary>
    public abstract class TrackDatasourceWithConfig : TrackDatasource
    {
        #region Constructors

        /// <summary>
        /// Standard constructor
        /// </summary>
        internal TrackDatasourceWithConfig()
        {
        }

        /// <summary>
        /// Construtor based on JSon data
        /// </summary>
        internal TrackDatasourceWithConfig(TrackDatasourceConfig configuration)
        {
            // Kept whole so that subclasses can read sections not copied here, such as
            // AlbumScrapeConfig and HtmlScrapeConfig.
            Configuration = configuration;

            Genres = configuration.AvailableGenres;

            // AddRange appends to any URLs already in the list rather than replacing them, and
            // throws if the configured list is null.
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

            // This is the template that cart builders fill in, either by replacing "__CATNO__" or
            // by appending a JSON query.
            AddToCartURL = configuration.AddToCartURL;
            AddToCartIsPost = configuration.AddToCartIsPost;
            CartPostContentType = configuration.CartPostContentType;
            AddToCartCustomHeaders = configuration.AddToCartCustomHeaders;
            AddToCartInBrowser = configuration.AddToCartInBrowser;
            AddToCartClientAccepts = configuration.AddToCartClientAccepts;
            AddToCartReferer = configuration.AddToCartReferer;

            SupressStampingViewCartURL = configuration.SupressStampingViewCartURL;
            AddToCartSuppressAffiliateTag = configuration.AddToCartSuppressAffiliateTag;
            AffiliateId = configuration.AffiliateId;
            AffiliateTag = configuration.AffiliateTag;
            UseAffiliateTag = configuration.UseAffiliateTag;

            FixedCurrencyCode = configuration.FixedCurrencyCode;
            UseDifferentURLsPerGenre = configuration.UseDifferentURLsPerGenre;
            CanSearch = configuration.CanSearch;
            CanRecheckPrices = configuration.CanRecheckPrices;
            CanGetLatest = configuration.CanGetLatest;
            FindFriendly = configuration.FindFriendly;

            MaxSearchPagesToFetch = configuration.MaxSearchPagesToFetch;
            UserAgent = configuration.UserAgent;

            FollowRequiredForExtraData = configuration.FollowRequiredForExtraData;

            // The user agent is only pushed to ContentFetcher when one is configured; otherwise
            // whatever agent it already has is left in place.
            if (!String.IsNullOrEmpty(configuration.UserAgent))
                ContentFetcher.SetUserAgent(configuration.UserAgent);

        }
        #endregion Constructors
    }
}
