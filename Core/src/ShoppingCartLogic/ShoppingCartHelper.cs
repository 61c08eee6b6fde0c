/*
 * Coordinates buying the shortlist at one store, holding all state in static fields: the
 * application logic, the chosen store's datasource and tracks, the current buy stage, captured
 * cookies and domain, and a per-store record of tracks already added. SetAppLogic must run first
 * and SetStore before StartBuyProcess. StartBuyProcess either opens a forwarding URL for stores
 * without cart support, or drives an embedded browser through the NavigateBrowser event; the host
 * reports each loaded page back through ProcessBrowserResponse, which advances the buy stage and
 * starts the background add-to-cart job. That job adds tracks through the browser or through the
 * shared ContentFetcher, records new additions, then shows the cart. GetStoreCartData and the
 * check methods supply the buy form with per-store rankings and warnings.
 */
using System;
using System.Collections.Generic;
using System.Web;
using APICommon.Common;
using Core.ActionTracking;
using Core.Analytics;
using log4net;
using System.Net;
using System.Reflection;
using System.Threading;


namespace Core.ShoppingCartLogic
{
    /// <summary>
    /// This class contains all the shopping cart functionality outside of the UI
    /// </summary>
    public static class ShoppingCartHelper
    {
        private static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Assigned only by SetAppLogic; nearly every member dereferences it, so SetAppLogic has to
        /// run before anything else here.
        /// </summary>
        private static ApplicationLogic _sollavanApp;

        /// <summary>
        /// One fetcher serves every out-of-browser request and supplies the cookies pushed to the
        /// browser in ViewCart; SetAppLogic, SetUserAgent and TreatRequest all configure this same
        /// instance.
        /// </summary>
        private static readonly ContentFetcher ContentFetcher = new ContentFetcher();

        /// <summary>
        /// Cookie string captured by SetCookiesAndDomain; it stays empty until a non-null value
        /// arrives and is re-parsed on every SendURLWithoutBrowser and GetCsrfToken call.
        /// </summary>
        private static string _cookies = "";

        private static string _domain = "";

        /// <summary>
        /// ProcessBrowserResponse switches on this value, so every path that navigates the browser
        /// sets it before navigating.
        /// </summary>
        private static BuyStage _buyStage;

        public delegate void NavigateBrowserEventHandler(string url, string postData, string customHeaders);

        public delegate void ModifyBrowserEventHandler(BrowserModifyType type, object data);

        public delegate void ShowMessageEventHandler(string message);

        /// <summary>
        /// Raised only from SendURLToBrowser; with no subscriber, navigation requests are dropped
        /// without error.
        /// </summary>
        public static event NavigateBrowserEventHandler NavigateBrowser;

        /// <summary>
        /// Raised from SendCookiesToBrowser with a List&lt;string&gt; of cookie strings as the data
        /// argument.
        /// </summary>
        public static event ModifyBrowserEventHandler ModifyBrowser;

        public static event ShowMessageEventHandler ShowMessage;

        /// <summary>
        /// _storeName, _datasource and _tracks are written together by SetStore and read by the buy
        /// flow and the background job.
        /// </summary>
        private static string _storeName;

        private static TrackDatasource _datasource;

        private static List<DLL_Track> _tracks;

        /// <summary>
        /// Ticks count 100 ns units, so dividing by 100000 yields 10 ms units; for example
        /// 638000000000000000 ticks gives "6380000000000", followed by 10 random characters. The
        /// value is computed once, when the type is initialised.
        /// </summary>
        public static string CartID = (DateTime.Now.Ticks/100000).ToString() + StringHelper.RandomString(10);

        /// <summary>
        /// Maps a store name to the tracks already recorded as added to that store's cart during
        /// this process, so repeated add jobs only record tracks that are new.
        /// </summary>
        private static Dictionary<string, List<DLL_Track>> _addedTracks = new Dictionary<string, List<DLL_Track>>();

        /// <summary>
        /// Base of the forwarding address; StartBuyProcess appends a URL-encoded query string to
        /// it.
        /// </summary>
        private const string ForwardToUrl = "http://www.store-forward.example/ForwardTo/?";

        internal static void SetAppLogic(ApplicationLogic appLogic)
        {
            _sollavanApp = appLogic;
            // Applies the application-wide user agent; a later SetUserAgent call replaces it.
            ContentFetcher.SetUserAgent(ApplicationLogic.UserAgentString);
        }

        public static bool PreferredFormatIsLossless
        {
            // Read from settings on every access, so a settings change takes effect on the next
            // call.
            get { return _sollavanApp.GetApplicationSettings().bPreferredFormatIsLossless; }
        }

        public static BuyStage BuyStage
        {
            get { return _buyStage; }
        }

        /// <summary>
        /// Sets the store name and tracks to be added/searched for
        /// </summary>
        public static void SetStore(string storeName, List<DLL_Track> tracks)
        {
            _storeName = storeName;
            _datasource = _sollavanApp.GetDatasourceManager().GetRegisteredDatasourceByName(_storeName);
            _tracks = tracks;
            // Throws when the name isn't registered; by then the store name, tracks and datasource
            // fields have all been overwritten already.
            if (_datasource == null)
            {
                throw new Exception("No datasource found for specified store [" + _storeName + "]");
            }
        }

        public static void SetUserAgent(string userAgent)
        {
            LogWriter.Debug("Setting UserAgent on ContentFetcher to [" + userAgent + "]");
            ContentFetcher.SetUserAgent(userAgent);
        }

        public static bool DoTrackChecks()
        {
            // A true result means every shortlist track is unusable, so the purchase is stopped;
            // the price recheck warning below is informational and never changes the result.
            if (CheckForIncompatibleShortlistTracks())
            {
                return true;
            }

            if (PricesShouldBeRechecked())
            {
                var datasources =
                    _sollavanApp.GetDatasourceManager().GetRegisteredDatasourcesWhichAreRecheckOnly(true);
                // Joins the labels as a readable list: one label gives "A", two give "A or B",
                // three give "A, B or C".
                string datasourceNames = "";
                for (int i = 0; i < datasources.Count; i++)
                {
                    if (datasourceNames.Length > 0)
                    {
                        if ((i == datasources.Count - 1) && (i > 0))
                        {
                            datasourceNames += " or ";
                        }
                        else
                        {
                            datasourceNames += ", ";
                        }
                    }
                    datasourceNames += datasources[i].GetLabel();
                }

                _sollavanApp.RaiseShowMessageEvent("Prices may need to be rechecked",
                                                      "None of the tracks in your Shortlist contain prices from " +
                                                      datasourceNames +
                                                      ". This could be because you may not have rechecked prices recently.\n\nIt may be worth rechecking prices from the Tracks menu before you purchase your Shortlist.",
                                                      MessageType.Information, MessageButtons.Ok);
            }

            return false;
        }

        private static bool PricesShouldBeRechecked()
        {
            // Returns true only when the shortlist is non-empty, at least one recheck-only
            // datasource exists, at least one shortlist track has no price from any of them, and
            // the last recheck is more than 7 days old.
            var shortlistTracks = _sollavanApp.GetShortlistArray();
            if (shortlistTracks.Count > 0)
            {
                var recheckOnlyDatasources =
                    _sollavanApp.GetDatasourceManager().GetRegisteredDatasourcesWhichAreRecheckOnly(true);
                if (recheckOnlyDatasources.Count > 0)
                {
                    int tracksWithoutPrices = 0;
                    foreach (var track in shortlistTracks)
                    {
                        bool hasRecheckablePrice = false;
                        foreach (var dsource in recheckOnlyDatasources)
                        {
                            foreach (DLL_TrackPrice price in track.Prices)
                            {
                                if (price.Source.Equals(dsource.GetName()))
                                {
                                    hasRecheckablePrice = true;
                                    // This break leaves only the price loop; the datasource loop
                                    // keeps running, but the flag can't be reset to false.
                                    break;
                                }
                            }
                        }
                        if (!hasRecheckablePrice)
                        {
                            tracksWithoutPrices++;
                        }
                    }
                    var lastCheckTime = ActionManager.GetLastRecheckPricesAction();
                    // Example: with the last recheck 10 days ago, lastCheckTime plus 7 days is 3
                    // days in the past, so the warning fires; with a recheck 2 days ago it
                    // doesn't.
                    if ((tracksWithoutPrices > 0) && (lastCheckTime.AddDays(7) < DateTime.Now))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static ApplicationLogic GetApplicationController()
        {
            return _sollavanApp;
        }

        private static bool CheckForIncompatibleShortlistTracks()
        {
            // A track counts as incompatible when no buy-capable store holds a price for it in the
            // preferred format.
            var incompatibleTracks = new List<DLL_Track>();
            foreach (var shortlistTrack in _sollavanApp.GetShortlistArray())
            {
                if (GetStoresWhichCanSellTrack(shortlistTrack).Count == 0)
                {
                    incompatibleTracks.Add(shortlistTrack);
                }
            }

            if (incompatibleTracks.Count > 0)
            {
                // With lossless preferred, a format-specific message replaces the generic one. It
                // only fires for tracks that have exactly one source, when that source's
                // datasource lacks lossless support.
                if (_sollavanApp.GetApplicationSettings().bPreferredFormatIsLossless)
                {
                    var haveNonLosslessTracks = false;

                    foreach (var lossyTrack in incompatibleTracks)
                    {
                        if (lossyTrack.Sources.Count == 1)
                        {
                            if (!_sollavanApp.GetDatasourceManager().GetRegisteredDatasourceByName(lossyTrack.Sources[0].Source).SupportsLosslessFormat())
                            {
                                haveNonLosslessTracks = true;
                            }
                        }
                    }

                    if (haveNonLosslessTracks)
                    {
                        _sollavanApp.RaiseShowMessageEvent("Track formats", "Some of the tracks are not available in lossless format.\n\nTo add these tracks to the shopping cart switch off \"Display Prices For Lossless Format\" in the General Settings.",
                                            MessageType.Information, MessageButtons.Ok);
                        // After the format message, this returns true only when every shortlist
                        // track is incompatible, and the generic messages below are skipped.
                        return (incompatibleTracks.Count == _sollavanApp.GetShortlistArray().Count);    
                    }

                }
                // All tracks incompatible stops the purchase; a partial set only shows a warning
                // and returns false, so buying continues with the rest.
                if (incompatibleTracks.Count == _sollavanApp.GetShortlistArray().Count)
                {
                    _sollavanApp.RaiseShowMessageEvent("Tracks incompatible", "The tracks on your shortlist are not compatible with the Shopping Cart feature.\n\nThis is usually because of a missing format, catalogue number or source. Try a Recheck Prices from the Tracks menu or upgrade to the latest version of Sollavan.", MessageType.Information, MessageButtons.Ok);
                    return true;    
                }
                else
                {
                    // Example: 5 shortlist tracks with 2 incompatible show "2 of the tracks ...
                    // are not compatible" and return false; exactly 1 uses the singular wording.
                    if (incompatibleTracks.Count == 1)
                    {
                        _sollavanApp.RaiseShowMessageEvent("Tracks incompatible", incompatibleTracks.Count.ToString() + " of the tracks on your shortlist is not compatible with the Shopping Cart feature.\n\nThis is usually because of a missing format, catalogue number or source. Try a Recheck Prices from the Tracks menu or upgrade to the latest version of Sollavan.", MessageType.Information, MessageButtons.Ok);
                    }
                    else
                    {
                        _sollavanApp.RaiseShowMessageEvent("Tracks incompatible", incompatibleTracks.Count.ToString() + " of the tracks on your shortlist are not compatible with the Shopping Cart feature.\n\nThis is usually because of a missing format, catalogue number or source. Try a Recheck Prices from the Tracks menu or upgrade to the latest version of Sollavan.", MessageType.Information, MessageButtons.Ok);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Starts the purchase at the selected store, either through the store cart or by forwarding to the store
        /// </summary>
        public static void StartBuyProcess()
        {
            // Cart-capable stores take one of two routes. A login URL loads in the browser and
            // progress continues in ProcessBrowserResponse. Without a login URL, the add job
            // starts at once.
            if (_datasource.CanUseShoppingCart)
            {
                var loginUrl = _datasource.GetCartLoginURL();
                if (!string.IsNullOrEmpty(loginUrl))
                {
                    // The stage is set before navigating so the page-load callback finds the right
                    // stage. Stores without login go straight to WaitingForCookies, so their first
                    // loaded page starts adding tracks.
                    SetBuyStage(BuyStage.Loading);
                    SendMessageToUI("Loading store..");
                    if (!_datasource.CartRequiresLogin)
                    {
                        SetBuyStage(BuyStage.WaitingForCookies);
                    }
                    SendURLToBrowser(loginUrl, null, null);
                }
                else
                {
                    AddTracksToStoreCart();
                }
                return;
            }

            // Stores without cart support get one or more forwarding URLs opened in the user's
            // external browser.
            SetBuyStage(BuyStage.NotCapable);
            var appSettings = _sollavanApp.GetApplicationSettings();
            var catNumberLists = new List<string>();
            // A multi-item store receives all catalogue numbers joined by "&" in one URL;
            // otherwise each number opens its own window. For example, numbers X1 and X2 give one
            // URL with catnumbers X1&X2, or two separate URLs.
            if (_datasource.CartIsMultiItemCapable)
            {
                catNumberLists.Add(string.Join("&", _datasource.GetAddTracksToCartCatNumberList(_tracks, appSettings.bPreferredFormatIsLossless)));
            }
            else
            {
                catNumberLists.AddRange(_datasource.GetAddTracksToCartCatNumberList(_tracks, appSettings.bPreferredFormatIsLossless));
            }

            foreach (var catNumbers in catNumberLists)
            {
                // Every parameter is URL-encoded, so an "&" inside the joined catalogue numbers
                // stays within the catnumbers value instead of splitting the query.
                NetworkHelper.OpenURLInBrowser(ForwardToUrl +
                                               string.Format("targetUrl={0}&catnumbers={1}&appId={2}",
                                                             HttpUtility.UrlEncode("store:" + _datasource.GetName()),
                                                             HttpUtility.UrlEncode(catNumbers),
                                                             HttpUtility.UrlEncode(appSettings.ApplicationInstanceId)));
            }
        }

        /// <summary>
        /// Join the store cart data - available for write in to the frmBuy
        /// </summary>
        public static List<StoreCartData> GetStoreCartData()
        {
            // Builds one entry per buy-capable store and keeps the list ordered by average price
            // as each entry is inserted.
            var datasources = new List<StoreCartData>();

            //Keep a list of all the tracks added so we can record it as an action
            var addedTracksList = new List<DLL_Track>();

            foreach (var pair in GetAllBuyCapableDatasourceNamesLabels())
            {
                // "Cheapest" tracks are shortlist tracks whose overall cheapest accurate price
                // comes from this store. "Available" tracks are those this store prices in the
                // preferred format with a catalogue number.
                var cheapestTracksFromNamedDatasource = GetCheapestTracksFromNamedDatasource(pair.Key);
                var storeData = new StoreCartData(_sollavanApp.GetDatasourceManager().GetRegisteredDatasourceByName(pair.Key), 
															cheapestTracksFromNamedDatasource,
															GetAvailableTracksFromNamedDatasource(pair.Key)
														);
                addedTracksList.AddRange(cheapestTracksFromNamedDatasource);

                // insert this into the results list 
                int index = datasources.Count;
                // A new entry goes before the first existing entry whose average is 0 or higher
                // than its own. For example, existing averages [3.0, 5.0, 0] plus a new 4.0 give
                // [3.0, 4.0, 5.0, 0].
                for (int i = 0; i < datasources.Count; i++)
                {
                    if (datasources[i].AveragePrice.Equals(0) || (datasources[i].AveragePrice > storeData.AveragePrice))
                    {
                        index = i;
                        break;
                    }
                }
                datasources.Insert(index, storeData);
            }
            // Each call records the combined cheapest-track lists as an action and sends their
            // count as an analytics event.
            ActionManager.SaveAddToSollavanCartAction(addedTracksList);
            AppClient.SendEventWithValue(Event.AddToSollavanCart, addedTracksList.Count);

            return datasources;
        }


        public static void ProcessBrowserResponse(string documentText, bool documentValid)
        {
            LogWriter.Debug("Processing Browser Response, DocumentValid[" + documentValid + "]");
            if (documentValid)
            {
                LogWriter.Debug("BuyStage[" + BuyStage + "]");
                // Only Loading, Login and WaitingForCookies react to a page. Pages loaded in any
                // other stage, including those from the add job's own browser navigation, fall
                // through and change nothing.
                switch (BuyStage)
                {
                    case BuyStage.Loading:
                        {
                            // In Loading with no login required nothing happens, because
                            // StartBuyProcess already moved those stores to WaitingForCookies.
                            if (_datasource.CartRequiresLogin)
                            {
                                LogWriter.Debug("Cart requires login");
                                if (CheckIfLoggedIn(documentText))
                                {
                                    SendMessageToUI("Logged in");
                                    SetBuyStage(BuyStage.LoggedIn);
                                    AddTracksToStoreCart();
                                }
                                else
                                {
                                    // Not logged in yet: the flow waits in Login and checks each
                                    // later page until the marker shows a logged-in state.
                                    SetBuyStage(BuyStage.Login);
                                    SendMessageToUI("Please log in");
                                }
                            }
                            break;
                        }
                    case BuyStage.Login:
                        {
                            LogWriter.Debug("@ BuyStage.Login");
                            // Without a configured marker, the Login stage can never advance; it
                            // only logs a warning.
                            if (!string.IsNullOrEmpty(_datasource.CartLoggedInString))
                            {
                                if (CheckIfLoggedIn(documentText))
                                {
                                    SendMessageToUI("Logged in");
                                    SetBuyStage(BuyStage.LoggedIn);
                                    AddTracksToStoreCart();
                                }
                                else
                                {
                                    // A failed check leaves the stage at Login, so the next page
                                    // the user loads is checked again.
                                    SendMessageToUI("Login failed?");
                                }
                            }
                            else
                            {
                                LogWriter.Warn("No CartLoggedInString to check for login");
                            }
                            break;
                        }
                    case BuyStage.WaitingForCookies:
                        {
                            LogWriter.Debug("@ BuyStage.WaitingForCookies");
                            // Moving to GotCookies before starting the job makes later page loads
                            // fall through the switch, so the job is started once.
                            SetBuyStage(BuyStage.GotCookies);    
                            AddTracksToStoreCart();
                            break;
                        }
                }
            }
            else
            {
                // An invalid document leaves the stage unchanged; only a message is shown.
                SendMessageToUI("Store failed to load");
            }
        }

        private static bool CheckIfLoggedIn(string documentText)
        {
            if (!string.IsNullOrEmpty(_datasource.CartLoggedInString))
            {
                var loggedInString = _datasource.CartLoggedInString;
                var notLoggedIn = false;
                // A "!NOT!" prefix inverts the marker so it describes the logged-out page. For
                // example, "!NOT!Sign in" means logged in when "Sign in" is absent, while a plain
                // "My account" means logged in when it is present.
                if (loggedInString.StartsWith("!NOT!"))
                {
                    notLoggedIn = true;
                    loggedInString = loggedInString.Replace("!NOT!", "");
                }
                LogWriter.Debug(string.Format("Looking for Login Pattern[{0}] in document text", loggedInString));
                bool found;
                if (documentText.Contains(loggedInString))
                {
                    LogWriter.Debug("Login Pattern Found");
                    found = true;

                }
                else
                {
                    LogWriter.Debug("Login Pattern Not Found");
                    found = false;

                }
                if (notLoggedIn && !found)
                {
                    return true;
                }
                if (!notLoggedIn & found)
                {
                    return true;
                }
            }
            else
            {
                LogWriter.Debug("Null Login Pattern to check logged in state");
            }
            // An empty marker, or a result that doesn't match the expected presence, yields false.
            return false;
        }

        public static void SetCookiesAndDomain(string cookies, string domain)
        {
            // A null cookie string leaves both the stored cookies and the stored domain unchanged;
            // the passed domain is only logged.
            if (cookies != null)
            {
                LogWriter.Debug("Setting Cookies and Domain on internal helper class Cookies[" + cookies + "] Domain[" +
                                domain + "]");
                _cookies = cookies;
                _domain = domain;
            }
            else
            {
                LogWriter.Debug("Setting Cookies and Domain on internal helper class Cookies[NULL] Domain[" + domain +
                                "]");
            }
        }

        public static bool StoreCanSellTrack(string storeName, DLL_Track track)
        {
            foreach (var price in track.Prices)
            {
                // The first price from the named source in the preferred format settles it; prices
                // are matched on the exact source name.
                if (price.Source.Equals(storeName) && Utils.TrackFormatMatches(price.Format, _sollavanApp.GetApplicationSettings().bPreferredFormatIsLossless, true))
                {
                    return true;
                }
            }
            return false;
        }

        public static Dictionary<string, string> GetStoresWhichCanSellTrack(DLL_Track track)
        {
            // Keys are datasource names and values their labels; only datasources that can
            // purchase are tested.
            var storesWhichCanSellTrack = new Dictionary<string, string>();
            foreach (var pair in GetAllBuyCapableDatasourceNamesLabels())
            {
                if (StoreCanSellTrack(pair.Key, track))
                {
                    storesWhichCanSellTrack.Add(pair.Key, pair.Value);
                }
            }
            return storesWhichCanSellTrack;
        }

        /// <summary>
        /// Joins up some data required to display the item in the teaser
        /// </summary>
        public static CartItemTeaserData GetCartItemTeaserData(DLL_Track track, string datasourceName)
        {
            var appSettings = _sollavanApp.GetApplicationSettings();

            var orderedPricesForSource = new List<KeyValuePair<DLL_TrackPrice, double>>();
            
            foreach (var pricePair in _sollavanApp.GetDatasourceManager().GetOrderedAccuratePricesForTrack(track,
                                                                                    appSettings.bPreferredFormatIsLossless,
                                                                                    appSettings.CurrencyCode))
            {
                // Drops prices of 999999 or more, prices in a non-matching format, and prices
                // without a catalogue number, while keeping the manager's ordering.
                if (pricePair.Value < 999999 && (Utils.TrackFormatMatches(pricePair.Key.Format,
                                                    appSettings.bPreferredFormatIsLossless, true)) &&
                                                    !string.IsNullOrEmpty(pricePair.Key.CatNumber))
                {
                    orderedPricesForSource.Add(pricePair);
                }
            }

            // The stem flag looks only at the given datasource's prices; the first stem-lossy or
            // stem-lossless price found sets it.
            bool isStem = false;
            foreach (DLL_TrackPrice price in track.Prices)
            {
                if (price.Source.Equals(datasourceName))
                {
                    if (price.Format.Equals("stem-lossy") || price.Format.Equals("stem-lossless"))
                    {
                        isStem = true;
                        break;
                    }

                }
            }

            return new CartItemTeaserData(track, orderedPricesForSource,
                                          CurrencyManager.GetCurrencySymbol(appSettings.CurrencyCode), isStem);
        }

        /// <summary>
        /// Sends a background job to add the shortlist to the shopping cart
        /// </summary>
        public static void AddTracksToStoreCart()
        {
            // Only one background job runs at a time; if one is already processing, this call does
            // nothing.
            if (!BackgroundJobManager.IsProcessing(true))
            {
                BackgroundJobManager.StartJob(new ThreadStart(DoAddTracksToStoreCart), "");
            }
        }

        public static void ViewCart()
        {
            // Cookies collected by out-of-browser requests are pushed into the browser before the
            // cart page loads, so the browser sees the session the fetcher used.
            var cookies = ContentFetcher.GetCookiesStringList();
            var cartURL = _datasource.GetViewCartURL();

            LogWriter.Debug("Viewing Cart URL[" + cartURL + "] Cookies[" + StringHelper.StringListToString(cookies, ",") + "]");

            SendCookiesToBrowser(cookies);

            SendURLToBrowser(cartURL, null, null);
        }

        public static string GetViewCartURL()
        {
            return _datasource.GetViewCartURL();
        }

        public static string BuildStoreHeaderContent(string storeName, List<DLL_Track> tracks)
        {
            // An unknown store gives an empty string and no tracks gives the label alone;
            // otherwise the result reads like "Label - average price $1.50".
            var datasource = _sollavanApp.GetDatasourceManager().GetRegisteredDatasourceByName(storeName);
            if (datasource != null)
            {
                var text = datasource.GetLabel();
                if (tracks.Count > 0)
                {
                    text += " - average price " + GetAverageAccuratePriceString(datasource, tracks);
                }
                return text;
            }
            return "";
        }

        public static void RemoveTracksFromShortlist(List<DLL_Track> tracks)
        {
            foreach (var track in tracks)
            {
                _sollavanApp.DoRemoveTrackFromShortlist(track, true);
            }
        }

        private static string GetAverageAccuratePriceString(TrackDatasource datasource, ICollection<DLL_Track> tracks)
        {
            var avPrice = GetAverageAccuratePrice(datasource, tracks);

            // Positive averages get the currency symbol and two decimals (2.5 becomes "2.50");
            // exactly 0 shows "Free", which includes the case where no track had a usable price;
            // negatives give "".
            if (avPrice > 0)
            {
                return CurrencyManager.GetCurrencySymbol(_sollavanApp.GetApplicationSettings().CurrencyCode) +
                       string.Format("{0:N2}", avPrice);
            }
            if (avPrice.Equals(0))
            {
                return "Free";
            }
            return "";
        }
        internal static double GetAverageAccuratePrice(TrackDatasource datasource, ICollection<DLL_Track> tracks)
        {
            double accuratePriceTotal = 0;
            foreach (DLL_Track track in tracks)
            {
                // The base price is null when the store has no matching price, and it is passed to
                // BuildAccuratePrice as is.
                var basePriceFromNamedStore = GetBasePriceFromNamedStore(datasource.GetName(), track);
                var accuratePrice = datasource.BuildAccuratePrice(basePriceFromNamedStore,
                                          _sollavanApp.GetApplicationSettings().bPreferredFormatIsLossless,
                                          _sollavanApp.GetApplicationSettings().CurrencyCode);
                // Prices of 999999 or more are left out of the total but still count in the
                // divisor. For example, 1.00, 2.00 and one excluded track give 3.00 / 3 = 1.00.
                if (accuratePrice < 999999)
                {
                    accuratePriceTotal += accuratePrice;
                }
            }

            // A zero total returns 0 directly, which also prevents dividing by zero for an empty
            // collection.
            if (accuratePriceTotal > 0)
            {
                return accuratePriceTotal/tracks.Count;
            }
            return 0;
        }

        private static DLL_TrackPrice GetBasePriceFromNamedStore(string storeName, DLL_Track track)
        {
            foreach (DLL_TrackPrice price in track.Prices)
            {
                // Uses the same source and format test as StoreCartData's availability checks,
                // returning the first match or null.
                if (price.Source.Equals(storeName) && Utils.TrackFormatMatches(price.Format, _sollavanApp.GetApplicationSettings().bPreferredFormatIsLossless, true))
                {
                    return price;
                }
            }
            return null;
        }

        /// <summary>
        /// Stamps the URL with our request Id
        /// </summary>
        private static string StampUrl(string url)
        {
            var uriStruct = Utils.GetStructureFromURL(url);
            // Adds or replaces the ReqId parameter with 20 random characters, so each navigation
            // carries a distinct URL.
            uriStruct.UpdateParameter("ReqId", Utils.RandomString(20));
            return uriStruct.GetUrl();
        }

        private static void SendMessageToUI(string message)
        {
            if (ShowMessage != null)
            {
                ShowMessage(message);
            }
        }

        private static void SetBuyStage(BuyStage stage)
        {
            _buyStage = stage;
            LogWriter.Debug("Set BuyStage to [" + stage + "]");
        }

        private static IEnumerable<KeyValuePair<string, string>> GetAllBuyCapableDatasourceNamesLabels()
        {
            // Pairs keep the order returned by GetAllDatasources.
            var datasources = new List<KeyValuePair<string, string>>();
            foreach (var datasource in _sollavanApp.GetAllDatasources())
            {
                if (datasource.CanPurchase())
                {
                    datasources.Add(new KeyValuePair<string, string>(datasource.GetName(), datasource.GetLabel()));
                }
            }
            return datasources;
        }

        private static List<DLL_Track> GetCheapestTracksFromNamedDatasource(string name)
        {
            var cheapestTracks = new List<DLL_Track>();
            // Preferences are read once, before the loop, so all tracks are judged against the
            // same settings.
            bool preferLossless = _sollavanApp.GetApplicationSettings().bPreferredFormatIsLossless;
            string currency = _sollavanApp.GetApplicationSettings().CurrencyCode;

            foreach (var track in _sollavanApp.GetShortlistArray())
            {
                var cheapestPrice = _sollavanApp.GetDatasourceManager().GetCheapestAccuratePrice(track, preferLossless,
                                                                                                    currency, true);
                // A track is counted only when its single cheapest price names this store and
                // carries a catalogue number.
                if ((cheapestPrice != null) && cheapestPrice.Source.Equals(name) && !string.IsNullOrEmpty(cheapestPrice.CatNumber))
                {
                    cheapestTracks.Add(track);
                }
            }
            return cheapestTracks;
        }

        private static List<DLL_Track> GetAvailableTracksFromNamedDatasource(string name)
        {
            var tracks = new List<DLL_Track>();
            bool preferLossless = _sollavanApp.GetApplicationSettings().bPreferredFormatIsLossless;
            
            foreach (var track in _sollavanApp.GetShortlistArray())
            {
                foreach (var price in track.Prices)
                {
                    if (price.Source.Equals(name) &&
                        Utils.TrackFormatMatches(price.Format, preferLossless, true) && !string.IsNullOrEmpty(price.CatNumber))
                    {
                        tracks.Add(track);
                        // The break adds each track at most once, even when the store has several
                        // matching prices.
                        break;
                    }
                }
            }
            return tracks;
        }

        /// <summary>
        /// Sends the browser to the URL - this is so we can login, get cookies or add items to cart
        /// </summary>
        private static void SendURLToBrowser(string url, string postData, string customHeaders)
        {
            // Without a subscriber nothing happens at all, including the header setup in
            // TreatRequest.
            if (NavigateBrowser != null)
            {
                // TreatRequest configures the shared ContentFetcher here too; the browser itself
                // receives headers only through the customHeaders argument.
                TreatRequest();
                // The suppression flag applies to every URL sent through here, not only the
                // view-cart URL.
                if (!_datasource.SupressStampingViewCartURL)
                {
                    url = StampUrl(url);
                }
                NavigateBrowser(url, postData, customHeaders);
            }
        }

        private static void SendCookiesToBrowser(List<string> cookieStringList)
        {
            if (ModifyBrowser != null)
            {
                // An empty cookie list raises no event.
                if (cookieStringList.Count > 0)
                {
                    LogWriter.Debug("Sending ModifyCookiesEvent to browser [" + StringHelper.StringListToString(cookieStringList, ";") + "]");
                    ModifyBrowser(BrowserModifyType.Cookies, cookieStringList);
                }
                else
                {
                    LogWriter.Debug("No cookies to send to browser");
                }
            }
        }

        public static string GetCsrfToken()
        {
            // Parses the stored cookie string and returns the value of the first "_csrf_token"
            // cookie, or null if none is present.
            var cList = Utils.CreateCookieListFromString(_cookies);
            foreach (var cookie in cList)
            {
                if (cookie.Name.Equals("_csrf_token"))
                {
                    return cookie.Value;
                }
            }
            return null;
        }

        private static void TreatRequest()
        {
            if (_datasource.AddToCartCustomHeaders != null)
            {
                foreach (var header in _datasource.AddToCartCustomHeaders)
                {
                    // Entries must contain exactly one colon: "X-Mode:fast" is added, while
                    // "X-Time:12:30" or an entry with no colon is skipped. Values aren't trimmed,
                    // so "X-A: b" adds " b".
                    var split = header.Split(':');
                    if (split.Length == 2)
                    {
                        var name = split[0];
                        var val = split[1];
                        ContentFetcher.AddCustomHeader(name, val);
                        LogWriter.Debug(string.Format("Added CustomHeader Key[{0}] Value[{1}]", name, val));
                    }
                }
            }
            // Referer, content type and accepted types are applied only when the datasource
            // configures a non-empty value.
            if (!string.IsNullOrEmpty(_datasource.AddToCartReferer))
            {
                ContentFetcher.SetReferer(_datasource.AddToCartReferer);
                LogWriter.Debug(string.Format("Added Referer[{0}]", _datasource.AddToCartReferer));
            }
            if (!string.IsNullOrEmpty(_datasource.CartPostContentType))
            {
                ContentFetcher.SetContentType(_datasource.CartPostContentType);
                LogWriter.Debug(string.Format("Added ContentType[{0}]", _datasource.CartPostContentType));
            }
            if (!string.IsNullOrEmpty(_datasource.AddToCartClientAccepts))
            {
                ContentFetcher.SetClientAccepts(_datasource.AddToCartClientAccepts);
                LogWriter.Debug(string.Format("Added ClientAccepts[{0}]", _datasource.AddToCartClientAccepts));
            }
        }

        private static void SendURLWithoutBrowser(string url)
        {
            LogWriter.Debug("Sending URL using WebClient URL[" + url + "]");

            // Every cookie's domain is overwritten with the stored domain before it is handed to
            // the fetcher.
            var cList = Utils.CreateCookieListFromString(_cookies);

            foreach (var cookie in cList)
            {
                cookie.Domain = _domain;
                LogWriter.Debug("Adding Cookie to WebClient " + StringHelper.DumpCookieToString(cookie));
                ContentFetcher.AddCookie(cookie);
                if (cookie.Name.Equals("_csrf_token"))
                {
                    // The "_csrf_token" cookie value is also sent as the X-CSRFToken header.
                    ContentFetcher.AddCustomHeader("X-CSRFToken", cookie.Value);
                    LogWriter.Debug(string.Format("Added X-CSRFToken[{0}]", cookie.Value));
                }
            }

            TreatRequest();

            try
            {
                // For POST, the URL's query string becomes the request body and is posted to the
                // URL without its query.
                if (_datasource.AddToCartIsPost)
                {
                    LogWriter.Debug("Adding to cart [POST] URL[" + url + "]");
                    ContentFetcher.SetConnection("keep-alive");
                    URLStructure uriStruct = new URLStructure(url);
                    var content = uriStruct.GetQueryString();
                    ContentFetcher.PostContent(uriStruct.GetBaseUrl(), content);
                    LogWriter.Debug("Got Response Cookies[" + ContentFetcher.GetCookiesString() + "]");
                }
                else
                {
                    LogWriter.Debug("Adding to cart [GET] URL[" + url + "]");
                    ContentFetcher.GetContent(url);
                    LogWriter.Debug("Got Response Cookies[" + ContentFetcher.GetCookiesString() + "]");
                }
            }
            catch (Exception exc)
            {
                // Failures are logged and swallowed, so the caller continues and later reports the
                // tracks as added.
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(exc, "Failed adding to cart [" + url + "]", false));
            }
        }

        private static void DoAddTracksToStoreCart()
        {
            // Runs on the background job thread started by AddTracksToStoreCart.
            LogWriter.Debug(string.Format("Adding [{0}] tracks to store cart", _tracks.Count));
            
            SetBuyStage(BuyStage.AddingTracks);

            if (_datasource.CartIsMultiItemCapable)
            {
                // A multi-item cart takes every track in one request.
                var url = _datasource.GetAddTracksToCartURL(_tracks, _sollavanApp.GetApplicationSettings().bPreferredFormatIsLossless);

                LogWriter.Debug(string.Format("MultiItemCapableCart AddToCartURL[{0}]", url));

                string postData = null;
                // For POST in the browser, the query string is also passed as post data while the
                // URL keeps its query.
                if (_datasource.AddToCartIsPost)
                {
                    URLStructure uriStruct = new URLStructure(url);
                    postData = uriStruct.GetQueryString();
                }
                if (_datasource.AddToCartInBrowser)
                {
                    // Custom headers go to the browser as one string joined by CRLF.
                    SendURLToBrowser(url, postData, StringHelper.StringListToString(_datasource.AddToCartCustomHeaders, "\r\n"));
                }
                else
                {
                    SendURLWithoutBrowser(url);
                    SendMessageToUI("Tracks added, complete your purchase here or in your browser");
                }
            }

            if (!_datasource.CartIsMultiItemCapable)
            {
                LogWriter.Debug("Cart NOT MultiItemCapable");
                foreach (var track in _tracks)
                {
                    LogWriter.Debug(string.Format("Adding Track[{0}:{1}] to cart", track.Artist, track.Title));
                    // A null URL skips the request for that track, but the 500 ms pause still
                    // applies.
                    var url = _datasource.GetAddTrackToCartURL(track, _sollavanApp.GetApplicationSettings().bPreferredFormatIsLossless);
                    if (url != null)
                    {
                        SendMessageToUI("Adding " + track.Title);
                        if (_datasource.AddToCartInBrowser)
                        {
                            string postData = null;
                            if (_datasource.AddToCartIsPost)
                            {
                                URLStructure uriStruct = new URLStructure(url);
                                postData = uriStruct.GetQueryString();
                            }
                            LogWriter.Debug(string.Format("Sending Inside Browser URL[{0}]", url));
                            SendURLToBrowser(url, postData, StringHelper.StringListToString(_datasource.AddToCartCustomHeaders, "\r\n"));
                        }
                        else
                        {
                            LogWriter.Debug(string.Format("Sending Outside Browser URL[{0}]", url));
                            SendURLWithoutBrowser(url);
                        }
                    }

                    // Each track pauses 500 ms, so 10 tracks take at least 5 seconds.
                    Thread.Sleep(500);
                }
                SendMessageToUI("Tracks added, complete your purchase here or in your browser");
            }
            var addedTracks = new List<DLL_Track>();
            foreach (var track in _tracks)
            {
                // Creates the store's entry on first use, so the lookup below and the AddRange at
                // the end always find a list.
                if (!_addedTracks.ContainsKey(_storeName))
                {
                    _addedTracks.Add(_storeName, new List<DLL_Track>());
                }
                // Only tracks not already recorded for this store are saved as actions and counted
                // in the analytics event.
                if (!_addedTracks[_storeName].Contains(track))
                {
                    addedTracks.Add(track);
                }
            }
            if (addedTracks.Count > 0)
            {
                ActionManager.SaveAddToStoreCartActions(_storeName, addedTracks);
                AppClient.SendEventWithValue(Event.AddToStoreCart, _storeName, addedTracks.Count);
                _addedTracks[_storeName].AddRange(addedTracks);
            }

            // After the stage reaches TracksAdded, ViewCart pushes cookies and the cart URL to the
            // browser, then the job cleans itself up.
            SetBuyStage(BuyStage.TracksAdded);

            ViewCart();

            BackgroundJobManager.CleanupJob();
        }
    }
}
