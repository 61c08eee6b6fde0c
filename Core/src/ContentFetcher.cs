/*
 * Fetches web content over HTTP GET and POST through one shared WebClientEx, can keep responses in
 * a DataCache, and also downloads files such as cover art. The DataCache key is the URL for a GET
 * and the URL plus the request body for a POST. The constructors choose the cache, the encoding or
 * the login settings, and they copy the static proxy onto the client. Authenticate or
 * StartAuthenticatedSession posts the login form on that same client, so its cookie container is
 * shared with later GetContent and PostContent calls. Those calls record LastURL, which the
 * parameterless cookie getters read, and they set or clear ConnectErrorRaised; failures reach
 * callers as ContentFetchException carrying the URL.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;

using log4net;
using log4net.Config;

using APICommon;
using APICommon.Common;

namespace Core
{
    public class ContentFetcher
    {
        /// <summary>
        /// This one client serves every request of the instance, so its cookies, headers, proxy and
        /// encoding carry over from one call to the next.
        /// </summary>
        readonly WebClientEx _webClient = new WebClientEx(LogWriter);

        /// <summary>
        /// Stays null when no application path is given, which turns caching off even when UseCache
        /// is true.
        /// </summary>
        readonly DataCache _dataCache = null;

        bool _warnOnConnectError = true;

        string _loginURL = null;

        NameValueCollection _specialLoginParams = null;

        /// <summary>
        /// When true, GetContent and PostContent look up results in _dataCache and store new ones
        /// there; the overloads with bOverrideCacheSetting swap this value for a single call.
        /// </summary>
        public bool UseCache = true;

        const int DefaultCacheLifetime = 100; // hours

        public bool IsDownloading { get; private set; }

        /// <summary>
        /// Shared by all instances; each constructor copies it onto its own client, so SetProxy
        /// only affects fetchers created after the call.
        /// </summary>
        private static WebProxy _webProxy = null;

        /// <summary>
        /// In milliseconds and used as the request timeout in IsURLValid, so 24000 gives 24
        /// seconds.
        /// </summary>
        internal const int ConnectionTimeout = 24000;

        /// <summary>
        /// Set by each GetContent and PostContent call before it sends; GetCookiesStringList() with
        /// no argument uses it to pick which cookies to list.
        /// </summary>
        public string LastURL = null;

        /// <summary>
        /// True after a request failed to connect and false after a successful one; GetContent
        /// leaves it unchanged when the server answers with a 500 error.
        /// </summary>
        public bool ConnectErrorRaised = false;

        /// <summary>
        /// Caching is only possible when sAppPath is non-null, because only then is the DataCache
        /// created with the 100-hour lifetime.
        /// </summary>
        public ContentFetcher(string sAppPath, bool sNewUseCache)
        {
			if (sAppPath != null)
			{
				_dataCache = new DataCache(sAppPath, ContentFetcher.DefaultCacheLifetime);
			}

			UseCache = sNewUseCache;

			LogWriter.Debug("Initialising content fetcher AppPath[" + sAppPath + "] UseCache[" + UseCache + "]");

            // Set to wait for (seems to be required for Amazon):-
            // HTTP/1.X SHOULD use the "100 (Continue)" status optimistically. Clients SHOULD NOT wait indefinitely for a
            // 100 (Continue) response, and SHOULD continue without waiting for the 100 response if it is not received 
            // within a reasonable time period (recommended 1-3 seconds).
            ServicePointManager.Expect100Continue = true;

            // Lastfm sometimes use SSL so make sure we are at the minimum compatibility
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
				
			if (_webProxy != null)
			{
				_webClient.Proxy = _webProxy;
			}
		}

		/// <summary>
		/// Without an application path there is no cache, and UseCache is forced off.
		/// </summary>
		public ContentFetcher() 
        {
            UseCache = false;

            LogWriter.Debug("Initialising content fetcher UseCache[false]");

            // Set to wait for (seems to be required for Amazon):-
            // HTTP/1.X SHOULD use the "100 (Continue)" status optimistically. Clients SHOULD NOT wait indefinitely for a
            // 100 (Continue) response, and SHOULD continue without waiting for the 100 response if it is not received 
            // within a reasonable time period (recommended 1-3 seconds).
            ServicePointManager.Expect100Continue = true;

            // Lastfm sometimes use SSL so make sure we are at the minimum compatibility
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            if (_webProxy != null)
            {
				_webClient.Proxy = _webProxy;
			}
		}

		/// <summary>
		/// Same as the (path, useCache) constructor, but also sets the client's encoding, which
		/// DownloadString and UploadString use to decode replies; the UTF-8 decoding of
		/// UploadValues replies ignores it.
		/// </summary>
		public ContentFetcher(string sAppPath, bool sNewUseCache, Encoding setEncoding)
		{
			if (sAppPath != null)
			{
				_dataCache = new DataCache(sAppPath, ContentFetcher.DefaultCacheLifetime);
			}

			UseCache = sNewUseCache;

			_webClient.Encoding = setEncoding;

			LogWriter.Debug("Initialising content fetcher AppPath[" + sAppPath + "] UseCache[" + UseCache + "]");

			// Set to wait for (seems to be required for Amazon):-
			// HTTP/1.X SHOULD use the "100 (Continue)" status optimistically. Clients SHOULD NOT wait indefinitely for a
			// 100 (Continue) response, and SHOULD continue without waiting for the 100 response if it is not received 
			// within a reasonable time period (recommended 1-3 seconds).
			ServicePointManager.Expect100Continue = true;

			// Lastfm sometimes use SSL so make sure we are at the minimum compatibility
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

			if (_webProxy != null)
			{
				_webClient.Proxy = _webProxy;
			}
		}

		/// <summary>
		/// Stores the login settings only, and nothing is sent until StartAuthenticatedSession
		/// runs. Unlike the other constructors it leaves ServicePointManager untouched and keeps
		/// UseCache at its default of true.
		/// </summary>
		public ContentFetcher(string sNewLoginURL, NameValueCollection oNewSpecialParameters, string sAppPath) {

			if (sAppPath != null)
			{
				_dataCache = new DataCache(sAppPath, ContentFetcher.DefaultCacheLifetime);
			}
			
			_loginURL = sNewLoginURL;
			
			_specialLoginParams = oNewSpecialParameters;
            
			LogWriter.Debug("Initialising content fetcher LoginURL[" + _loginURL + "] AppPath[" + sAppPath + "] UseCache[" + UseCache + "]");

			if (_webProxy != null)
            {
				_webClient.Proxy = _webProxy;
			}
		}

		/// <summary>
		/// Replaces any stored login URL and parameters and posts them at once, returning the
		/// response body, or an empty string on failure.
		/// </summary>
		public string Authenticate(string authenticationURL, NameValueCollection authenticationParameters)
		{
			_loginURL = authenticationURL;
			_specialLoginParams = authenticationParameters;

			return StartAuthenticatedSession();
		}

		/// <summary>
		/// Forgets the login settings so that StartAuthenticatedSession does nothing; cookies
		/// already received stay in the client's container.
		/// </summary>
		public void ClearAuthentication()
		{
			_loginURL = null;
			_specialLoginParams = null;
		}

		public static void SetProxy(WebProxy proxy)
		{
			_webProxy = proxy;
		}

		public void AddCookie(Cookie cookie)
		{
			_webClient.CookieContainer.Add(cookie);
		}

		public CookieContainer GetCookieContainer()
		{
			return _webClient.CookieContainer;
		}

		public string GetCookiesString()
		{
			// Joins "name=value" pairs with "; ", the form of a Cookie request header; cookies a=1
			// and b=2 give "a=1; b=2".
			return String.Join("; ", GetCookiesStringList().ToArray());
		}

		public string GetCookiesString(string uri)
		{
			return String.Join("; ", GetCookiesStringList(uri).ToArray());
		}

		public List<string> GetCookiesStringList(string uri)
		{
			List<string> cookieNamesValues = new List<string>();
			// A null URI, such as LastURL before any request, yields an empty list; a malformed
			// one throws from the Uri constructor.
			if (uri != null)
			{
				CookieCollection cookieCollection = this.GetCookieContainer().GetCookies(new Uri(uri));
				
				foreach (Cookie c in cookieCollection)
				{
					cookieNamesValues.Add(c.Name + "=" + c.Value);
				}
			}
			
			return cookieNamesValues;
		}

		public List<string> GetCookiesStringList()
		{
			return GetCookiesStringList(LastURL);
		}

		/// <summary>
		/// host must be an absolute URI string, because it is parsed with new Uri.
		/// </summary>
		public void ClearCookies(string host)
		{
			CookieCollection cookieCollection = _webClient.CookieContainer.GetCookies(new Uri(host));

			// Clear out existing cookies
			foreach (Cookie c in cookieCollection)
			{
				// Cookies are expired in place rather than removed; setting Expires to yesterday
				// and marking them Expired makes the container stop returning them.
				c.Expires = DateTime.Now.Subtract(TimeSpan.FromDays(1));
				c.Expired = true;
			}
		}

		public void SetWarnOnConnectError(bool warnOnError)
		{
			_warnOnConnectError = warnOnError;
		}

		/// <summary>
		/// Reports whether a request to url completes: any exception, including those GetResponse
		/// throws for error status codes and network failures, maps to false. The Uri is built
		/// before the try, so a malformed url throws instead of returning false.
		/// </summary>
		public static bool IsURLValid(string url, bool useHeadRequest)
		{
			WebRequest webRequest = WebRequest.Create(ApiUtils.StandInUri(new Uri(url)));
			webRequest.Timeout = ConnectionTimeout;

			// HEAD asks for the headers only, so no body is transferred; GET fetches the full
			// resource.
			if (useHeadRequest)
			{
				webRequest.Method = "HEAD";
			}
			else
			{
				webRequest.Method = "GET";
			}

			try
			{
				// Close releases the connection; the response content is never read.
				webRequest.GetResponse().Close();

				return true;
			}
			catch (Exception Ex)
			{
				return false;
			}
		}

		void ShowNotConnectedMessage()
		{
		}

		/// <summary>
		/// Posts the stored login parameters as a form to _loginURL on the shared client and
		/// returns the reply decoded as UTF-8. It returns an empty string when no login is
		/// configured or the post fails. Every exception is caught here, logged and reported only
		/// through ConnectErrorRaised.
		/// </summary>
		public string StartAuthenticatedSession()
		{
			string sResult = String.Empty;
			
			// Both must be set; if either is missing, the method returns the empty string without
			// sending anything.
			if (_loginURL != null && _specialLoginParams != null)
			{
				using (_webClient)
				{
					LogWriter.Debug("Authenticating at [" + _loginURL + "]");

					try
					{
						byte[] loginResponse = _webClient.UploadValues(_loginURL, _specialLoginParams);
						if (loginResponse != null)
						{
							sResult = Encoding.UTF8.GetString(loginResponse);

							if (LogWriter.IsDebugEnabled)
							{
								LogWriter.Debug("Response " + StringHelper.LargeStringDebugSnippet("", sResult));
							}

							ConnectErrorRaised = false;
						}

						LogWriter.Debug("Finished trying to start authenticated session");
					}
					catch (Exception Ex)
					{
						LogWriter.Error("Start authenticated session failed, Exception[" + ErrorHandling.ExtractExceptionInfo(Ex) + "]");

						ShowNotConnectedMessage();

						ConnectErrorRaised = true;
					}
				}
			}

			return sResult;
		}

		/// <summary>
		/// Runs GetContent with UseCache temporarily set to bOverrideCacheSetting, then puts back
		/// the previous value.
		/// </summary>
		public string GetContent(string sContentURL, bool bOverrideCacheSetting)
		{
			bool bOriginalCacheSetting = this.UseCache;

			this.UseCache = bOverrideCacheSetting;

			string sResult = GetContent(sContentURL);

			this.UseCache = bOriginalCacheSetting;

			return sResult;
		}

        /// <summary>
        /// Returns the body of a GET for sContentURL, taken from the cache when allowed and
        /// present, otherwise downloaded and then cached. IsDownloading stays true for the whole
        /// call and is cleared in the finally block. WebException and UriFormatException become
        /// ContentFetchException, and other exceptions pass through unchanged.
        /// </summary>
        public string GetContent(string sContentURL)
        {
            IsDownloading = true;

            using (_webClient)
            {
                try
                {
                    LogWriter.Debug("Getting content from [" + sContentURL + "]..");

                    // Used only for the log: resolves which proxy, if any, this URL would go
                    // through.
                    if (_webClient.Proxy != null)
                    {
                        Uri proxyUri = _webClient.Proxy.GetProxy(new Uri(sContentURL));
                        LogWriter.Debug("Using proxy URI[" + (proxyUri == null ? "" : proxyUri.ToString()) + "]");
                    }

                    string sResult = null;

                    // Starts true and is cleared on a cache miss, so only freshly downloaded
                    // content is written back to the cache.
                    bool bIsCached = true;

                    LastURL = sContentURL;

                    if (UseCache && _dataCache != null)
                    {
                        LogWriter.Debug("Attempting to get it from cache");
                        sResult = _dataCache.GetCachedData(sContentURL);
                    }

                    if (sResult == null)
                    {
                        bIsCached = false;

                        LogWriter.Debug("Not in the cache (or cache expired) so fetching it");

                        int waitCount = 0;
                        // Waits through up to 30 one-second sleeps for an earlier operation on the
                        // shared client to finish, then goes ahead even if it is still busy.
                        while (_webClient.IsBusy && waitCount < 30)
                        {
                            waitCount++;
                            LogWriter.Warn("Webclient is busy [" + waitCount + "], sleeping for 1 second");
                            System.Threading.Thread.Sleep(1000);
                        }

                        bool successfullyFetched = false;
                        waitCount = 0;
                        // Retries only on NotSupportedException, which WebClient raises while
                        // another operation is in progress. It makes up to 30 attempts about a
                        // second apart, so roughly 30 seconds pass before it gives up. Any other
                        // exception leaves the loop at once.
                        while (!successfullyFetched && waitCount < 30)
                        {
                            try
                            {
                                LogWriter.Debug("Getting content using DownloadString from URL[" + sContentURL + "]");

                                sResult = _webClient.DownloadString(sContentURL);

                                LogWriter.Debug("Completed Cookies[" + StringHelper.DumpCookieContainerToString(_webClient.CookieContainer, Utils.GetStructureFromURL(sContentURL).GetDocrootUrl()) + "]");

                                ConnectErrorRaised = false;
                                successfullyFetched = true;
                            }
                            catch (NotSupportedException nse)
                            {
                                // Bizarelly after all the above checks somehow we might still get a concurrency related problem
                                LogWriter.Warn("Concurrency Exception Raised, waiting to try again");
                                System.Threading.Thread.Sleep(1000);
                                waitCount++;
                            }
                        }

                        if (!successfullyFetched)
                        {
                            // This ContentFetchException is not caught by the handlers below, so
                            // it reaches the caller directly.
                            throw new ContentFetchException("Fetched failed due to WebClient concurrency problems", sContentURL);
                        }
                    }

                    if (UseCache)
                    {
                        if (!bIsCached)
                        {
                            if (_dataCache != null)
                            {
                                _dataCache.PutCachedData(sContentURL, sResult);
                            }
                        }
                    }

                    return sResult;
                }
                catch (WebException wex)
                {
                    LogWriter.Error(wex.ExtractExceptionInfo("Failed getting content from URL[" + sContentURL + "]", false));

                    // A 500 reply means the server was reached, so it does not count as a
                    // connection error; the exception is still rethrown as ContentFetchException.
                    if (!wex.Message.Contains("(500) Internal Server Error"))
                    {
                        ShowNotConnectedMessage();

                        ConnectErrorRaised = true;
                    }

                    throw new ContentFetchException(wex.Message, sContentURL);
                }
                catch (UriFormatException UFex)
                {
                    LogWriter.Error("EXCEPTION RAISED [" + UFex.Message + "]");

                    throw new ContentFetchException(UFex.Message, sContentURL);
                }
                finally
                {
                    IsDownloading = false;
                }
            }
        }

        /// <summary>
        /// Applies the same temporary UseCache swap as GetContent(string, bool), here for form
        /// posts.
        /// </summary>
        public string PostContent(string sContentURL, NameValueCollection oParameters, bool bOverrideCacheSetting)
        {
            bool bOriginalCacheSetting = this.UseCache;

            this.UseCache = bOverrideCacheSetting;

            string sResult = PostContent(sContentURL, oParameters);

            this.UseCache = bOriginalCacheSetting;

            return sResult;
        }
		
		public void SetUserAgent(string userAgent)
		{
			_webClient.SetUserAgent(userAgent);
		}
		
		public void SetContentType(string contentType)
		{
			_webClient.SetContentType(contentType);
		}
		
		public void SetClientAccepts(string accepts)
		{
			_webClient.SetClientAccepts(accepts);
		}
		
		public void SetReferer(string referer)
		{
			_webClient.SetReferer(referer);
		}
		
		public void SetConnection(string connection)
		{
			_webClient.SetConnection(connection);
		}
		
		public void AddCustomHeader(string header, string headerValue)
		{
			_webClient.AddCustomHeader(header, headerValue);
		}
		/// <summary>
		/// Header names are matched case-insensitively: Accept and Content-Type go to their
		/// dedicated setters, and any other name is added as a custom header with its original
		/// casing. A null key throws.
		/// </summary>
		public void AddHeaders(List<SerializableKeyValuePair<string,string>> headers)
		{
			foreach (var newHeader in headers)
			{
				switch (newHeader.Key.ToLower())
				{
					case "accept": SetClientAccepts(newHeader.Value); break;
					case "content-type": SetContentType(newHeader.Value); break;
					default: AddCustomHeader(newHeader.Key, newHeader.Value); break;
				}
			}
		}
		
		/// <summary>
		/// Turns a URL's query parameters into form fields and posts them to the URL without its
		/// query; a URL ending in ?a=1&amp;b=2 posts the fields a=1 and b=2 to the base URL.
		/// </summary>
		public string PostContentAsParameters(string sContentURL)
		{
			URLStructure urlStructure = Utils.GetStructureFromURL(sContentURL);

			var oParameters = new NameValueCollection();

			foreach (KeyValuePair<string, string> param in urlStructure.Parameters)
			{
				oParameters.Add(param.Key, param.Value);
			}

			return PostContent(urlStructure.GetBaseUrl(), oParameters);
		}

		/// <summary>
		/// Posts the URL's query string as the raw request body instead of as separate form fields.
		/// </summary>
		public string PostContentAsString(string sContentURL)
		{
			URLStructure urlStructure = new URLStructure(sContentURL);
			
			return PostContent(urlStructure.GetBaseUrl(), urlStructure.GetQueryString());
		}
		
		/// <summary>
		/// Posts data as a raw body with UploadString and decodes the reply with the client's
		/// encoding. Results are cached under the URL, "?" and the body, so posting "q=1" to a URL
		/// gives the key URL?q=1. Only WebException is translated, and unlike GetContent it sets
		/// ConnectErrorRaised even for a 500 reply.
		/// </summary>
		public string PostContent(string sContentURL, string data)
		{
			using (_webClient)
			{
				try
				{
					LogWriter.Debug("Posting for content from [" + sContentURL + "]..");

					string sResult = null;

					bool bIsCached = true;
					
					LastURL = sContentURL;

					if (UseCache && _dataCache != null)
					{
						LogWriter.Debug("Attempting to get it from cache");
						sResult = _dataCache.GetCachedData(sContentURL + "?" + data);
					}
                                        
                    if (sResult == null)
                    {
                        bIsCached = false;

                        if (LogWriter.IsDebugEnabled)
                        {
                            LogWriter.Debug("Not in the cache (or cache expired) so fetching it");
                            LogWriter.Debug("Getting content using UploadString from URL[" + sContentURL + "] Data[" + data + "]");
                        }

						sResult = _webClient.UploadString(sContentURL, "POST", data);
						
						LogWriter.Debug("Completed Cookies[" + StringHelper.DumpCookieContainerToString(_webClient.CookieContainer, Utils.GetStructureFromURL(sContentURL).GetDocrootUrl()) + "]");

						ConnectErrorRaised = false;
					}

					if (UseCache)
					{
						if (!bIsCached)
						{
							if (_dataCache != null)
							{
								_dataCache.PutCachedData(sContentURL + "?" + data, sResult);
							}
						}
					}

					return sResult;
				}
				catch (WebException wex)
				{
					ShowNotConnectedMessage();

					ConnectErrorRaised = true;

					throw new ContentFetchException(wex.Message, sContentURL);
				}
			}
		}

		/// <summary>
		/// Posts oParameters as a form with UploadValues and decodes the reply as UTF-8. The cache
		/// key is the URL, "?" and StringHelper's dump of the parameters, so the same URL with
		/// different values is cached separately.
		/// </summary>
		public string PostContent(string sContentURL, NameValueCollection oParameters)
        {
            using (_webClient)
            {
                try
                {
                    LogWriter.Debug("Posting for content from [" + sContentURL + "]..");

                    string sResult = null;

                    bool bIsCached = true;

					LastURL = sContentURL;

                    if (UseCache && _dataCache != null)
                    {
                        LogWriter.Debug("Attempting to get it from cache");
                        sResult = _dataCache.GetCachedData(sContentURL + "?" + StringHelper.DumpNameValueCollectionToString(oParameters));
                    }

                    if (sResult == null)
                    {
                        bIsCached = false;

                        if (LogWriter.IsDebugEnabled)
                        {
                            LogWriter.Debug("Not in the cache (or cache expired) so fetching it");
                            LogWriter.Debug("Getting content using UploadValues from URL[" + sContentURL + "] Parameters[" + StringHelper.DumpNameValueCollectionToString(oParameters) + "]");
                        }

                        byte[] loginResponse = _webClient.UploadValues(sContentURL, oParameters);

                        LogWriter.Debug("Completed Cookies[" + StringHelper.DumpCookieContainerToString(_webClient.CookieContainer, Utils.GetStructureFromURL(sContentURL).GetDocrootUrl()) + "]");

                        sResult = Encoding.UTF8.GetString(loginResponse);

                        ConnectErrorRaised = false;
                    }

                    if (UseCache)
                    {
                        if (!bIsCached)
                        {
                            if (_dataCache != null)
                            {
                                _dataCache.PutCachedData(sContentURL + "?" + StringHelper.DumpNameValueCollectionToString(oParameters), sResult);
                            }
                        }
                    }

                    return sResult;
                }
                catch (WebException wex)
                {
                    ShowNotConnectedMessage();

                    ConnectErrorRaised = true;

                    throw new ContentFetchException(wex.Message, sContentURL);
                }
            }
        }

        /// <summary>
        /// Downloads to a file with a new WebClient, so this instance's proxy, cookies and headers
        /// do not apply. Returns false for a null or empty argument or for any failure; failures
        /// are logged, not thrown.
        /// </summary>
        public static bool DownloadFile(string sRemoteURL, string sLocalFilePath)
        {
            if (!String.IsNullOrEmpty(sRemoteURL) && !String.IsNullOrEmpty(sLocalFilePath))
            {
                LogWriter.Debug("Downloading [" + sRemoteURL + "] to [" + sLocalFilePath + "]");
                
                try
                {
                    System.Net.WebClient c = new System.Net.WebClient();

                    // Windows Media Player 11.0.5721.5145
                    c.Headers["User-Agent"] = "Windows-Media-Player 11.0.5721.5145";

                    c.DownloadFile(ApiUtils.StandInUrl(sRemoteURL), sLocalFilePath);

                    return true;
                }
                catch (Exception ex)
                {
                    LogWriter.Error(ex.ExtractExceptionInfo("Download [" + sRemoteURL + "] FAILED"));
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Downloads cover art next to targetPath, adds an extension taken from the URL, and
        /// returns the full file path, or null on any failure. URLs that need a session are first
        /// rewritten by DatasourceManager. For example, targetPath C:\art\42 and a URL whose
        /// extension is png give C:\art\42.png; when no extension is found the file gets .jpg.
        /// </summary>
        public static string DownloadCoverArtFromURL(string url, string targetPath)
        {
            try
            {
                string fetchURL;
                if (DatasourceManager.UrlNeedsSession(url))
                {
                    LogWriter.Debug("CoverURL needs session [" + url + "]");
                    fetchURL = DatasourceManager.GetSessionPreviewUrl(url);
                    LogWriter.Debug("CoverURL with session [" + fetchURL + "]");
                }
                else
                {
                    fetchURL = url;
                }

                string fileExt = StringHelper.GetFileExtentionFromURL(fetchURL);
                if (fileExt.Equals(""))
                {
                    fileExt = "jpg";    // Shrug
                }

                string target = targetPath + "." + fileExt;

                LogWriter.Debug("Downloading to [" + target + "]");
                
                bool result = DownloadFile(fetchURL, target);

                if (result)
                {
                    return target;
                }

                return null;
            }
            catch (Exception ex)
            {
                LogWriter.Debug(ex.ExtractExceptionInfo("Failed downloading [" + url + "]"));
                return null;
            }
        }

        /// <summary>
        /// Declared last, but as a static field it is initialised before any instance field, so
        /// _webClient can use it.
        /// </summary>
        protected static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }

    /// <summary>
    /// Carries the URL being requested along with the failure message, so callers can report which
    /// address failed.
    /// </summary>
    public class ContentFetchException : Exception
    {
		public ContentFetchException() : base()
        {
        }

        public ContentFetchException(string message, string url) : base(message)
        {
            URL = url;
        }

        public string URL { get; set; }
	}
}
