/*
 * Extends WebClient so that each HTTP request carries a shared cookie jar, a 24-second timeout, a
 * user agent and optional headers, and so that requests and responses are logged at debug level.
 * Callers set the content type, accept, referer, connection and custom headers through the setter
 * methods before a call. GetWebRequest copies these onto the next HttpWebRequest and then clears
 * them, so they apply to one request only, while the user agent and cookies persist across
 * requests. GetWebResponse only logs the response and returns it unchanged.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using log4net;

namespace Core
{
    public class WebClientEx : WebClient
    {
        /// <summary>
        /// Static and not readonly, so the constructor that takes a logger replaces it for every
        /// WebClientEx instance, not just the new one.
        /// </summary>
        protected static ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private string _userAgent;
        private string _contentType;
        private string _clientAccepts;
        private string _referer;
        private string _connection;
        private readonly Dictionary<string, string> _customHeaders = new Dictionary<string, string>();
        /// <summary>
        /// One container per client is given to every HTTP request, so cookies set by one response
        /// are sent with later requests to matching addresses.
        /// </summary>
        public CookieContainer CookieContainer { get; private set; }
        public WebClientEx()
        {
            this.CookieContainer = new CookieContainer();
        }
        public WebClientEx(ILog logWriter)
        {
            this.CookieContainer = new CookieContainer();
            LogWriter = logWriter;
        }
        public void SetUserAgent(string userAgent)
        {
            this._userAgent = userAgent;
            LogWriter.Debug("WebClient: Set UserAgent["+this._userAgent+"]");
        }
        public void SetContentType(string contentType)
        {
            this._contentType = contentType;
            LogWriter.Debug("WebClient: Set ContentType[" + this._contentType + "]");
        }
        public void SetClientAccepts(string accepts)
        {
            this._clientAccepts = accepts;
            LogWriter.Debug("WebClient: Set Accepts[" + this._clientAccepts + "]");
        }
        public void SetReferer(string referer)
        {
            this._referer = referer;
            LogWriter.Debug("WebClient: Set Referrer[" + this._referer + "]");
        }
        public void SetConnection(string connection)
        {
            this._connection = connection;
            LogWriter.Debug("WebClient: Set Connection[" + this._connection + "]");
        }
        /// <summary>
        /// Setting the same header name again replaces the earlier value instead of making
        /// Dictionary.Add throw; names that differ only in letter case are kept as separate
        /// entries.
        /// </summary>
        public void AddCustomHeader(string header,string value)
        {
            if (_customHeaders.ContainsKey(header))
            {
                _customHeaders.Remove(header);
            }
            _customHeaders.Add(header, value);
            LogWriter.Debug("WebClient: Added CustomHeader Name["+header+"] Value["+value+"]");
        }
        protected override WebResponse GetWebResponse(WebRequest request)
        {
            LogWriter.Debug("GetHttpWebResponse for RequestUri[" + request.RequestUri + "]");
            var webResponse = base.GetWebResponse(request);
            // Everything below is logging only: cookie values are masked and Set-Cookie headers
            // are skipped, so cookie contents stay out of the log.
            if (LogWriter.IsDebugEnabled)
            {
                var httpResponse = webResponse as HttpWebResponse;
                if (httpResponse != null)
                {
                    LogWriter.Debug(String.Format("ResponseCode[{0}]",httpResponse.StatusCode));
                    for(int i=0;i<httpResponse.Cookies.Count;i++)
                    {
                        var cookie = httpResponse.Cookies[i];
                        LogWriter.Debug(String.Format("Cookie Name[{0}] Value[{1}]", cookie.Name, "***"));
                    }
                    foreach (string key in httpResponse.Headers.AllKeys)
                    {
                        if (!String.Equals(key, "Set-Cookie", StringComparison.OrdinalIgnoreCase))
                            LogWriter.Debug(String.Format("Header Key[{0}] Value[{1}]", key, httpResponse.Headers[key]));
                    }
                    LogWriter.Debug(String.Format("StatusDescription[{0}]", httpResponse.StatusDescription));
                }
            }
            return webResponse;
        }
        protected override WebRequest GetWebRequest(Uri address)
        {
            LogWriter.Debug("GetHttpWebRequest from URI[" + address + "]");
            var webRequest = base.GetWebRequest(APICommon.ApiUtils.StandInUri(address));
            var httpWebRequest = webRequest as HttpWebRequest;
            // The settings below apply only to HTTP requests. For any other WebRequest type they
            // are skipped, an error is logged, and the pending one-shot values stay set for a
            // later request.
            if (httpWebRequest != null)
            {
                // Timeout is in milliseconds, so 24000 is 24 seconds.
                webRequest.Timeout = 24000;
                LogWriter.Debug("Timeout[" + webRequest.Timeout + "]");
                httpWebRequest.CookieContainer = this.CookieContainer; 
                if (LogWriter.IsDebugEnabled)
                {
                    // Lists the cookies held for the address passed in, with their values masked.
                    for (int i = 0; i < httpWebRequest.CookieContainer.GetCookies(address).Count; i++)
                    {
                        var cookie = httpWebRequest.CookieContainer.GetCookies(address)[i];
                        LogWriter.Debug("CookieContainer Name[" + cookie.Name + "] Value[***]");
                    }
                }
                // Unlike the other settings, the user agent is never cleared, and a null one falls
                // back to this fixed browser string on every request.
                httpWebRequest.UserAgent = this._userAgent ?? "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:46.0) Gecko/20100101 Firefox/46.0";
                LogWriter.Debug("UserAgent[" + httpWebRequest.UserAgent + "]");
                if (!String.IsNullOrEmpty(_contentType))
                {
                    httpWebRequest.ContentType = this._contentType;
                    LogWriter.Debug("ContentType[" + httpWebRequest.ContentType + "]");
                    // Clearing after use makes the content type apply to this request only; the
                    // same holds for accept, referer, connection and custom headers below.
                    _contentType = null;
                }
                else
                {
                    LogWriter.Debug("No ContentType");
                }
                if (!String.IsNullOrEmpty(_clientAccepts))
                {
                    httpWebRequest.Accept = this._clientAccepts;
                    LogWriter.Debug("Accept[" + httpWebRequest.Accept + "]");
                    _clientAccepts = null;
                }
                else
                {
                    LogWriter.Debug("No Accept");
                }
                if (!String.IsNullOrEmpty(_referer))
                {
                    httpWebRequest.Referer = this._referer;
                    LogWriter.Debug("Referer[" + httpWebRequest.Referer + "]");
                    _referer = null;
                }
                else
                {
                    LogWriter.Debug("No Referer");
                }
                if (!String.IsNullOrEmpty(_connection))
                {
                    // Any non-empty value other than keep-alive, in any letter case, turns
                    // KeepAlive off; for example, close does.
                    httpWebRequest.KeepAlive = _connection.ToLower().Equals("keep-alive");
                    LogWriter.Debug("KeepAlive[" + httpWebRequest.KeepAlive + "]");
                    _connection = null;
                    try
                    {
                        var servicePoint = httpWebRequest.ServicePoint;
                        // Writes a non-public ServicePoint property through reflection. If the
                        // property is absent or the write throws, only a warning is logged and the
                        // request goes on.
                        var prop = servicePoint.GetType().GetProperty("HttpBehaviour", BindingFlags.NonPublic | BindingFlags.Instance);
                        prop.SetValue(servicePoint, (byte)0, null);
                        LogWriter.Debug("Set KeepAlive HttpBehaviour BindingFlags");
                    }
                    catch (Exception ex)
                    {
                        LogWriter.Warn(APICommon.ErrorHandling.ExtractExceptionInfo(ex, "Failed setting KeepAlive HttpBehaviour BindingFlags"));
                    }
                }
                else
                {
                    LogWriter.Debug("No KeepAlive");
                }
                if (_customHeaders.Count > 0)
                {
                    foreach(KeyValuePair<string,string> kvp in _customHeaders)
                    {
                        // Headers.Add throws for names that HttpWebRequest reserves for its own
                        // properties; such an exception reaches the caller, and the pending
                        // headers are then not cleared.
                        httpWebRequest.Headers.Add(kvp.Key, kvp.Value);
                    }
                    _customHeaders.Clear();
                    // The count logged is of all request headers, not only the custom ones.
                    LogWriter.Debug("CustomHeaders Count[" + httpWebRequest.Headers.Count + "]");
                }
                if (LogWriter.IsDebugEnabled)
                {
                    for (int i = 0; i < webRequest.Headers.Count; i++)
                    {
                        string key = webRequest.Headers.GetKey(i);
                        string[] values = webRequest.Headers.GetValues(key);
                        if (values != null)
                        {
                            foreach (string value in values)
                            {
                                LogWriter.Debug(String.Format("Header Key[{0}] Value[{1}]", key, value));
                            }
                        }
                    }
                }
            }
            else
            {
                LogWriter.Error("Couldn't cast WebRequest to HttpWebRequest");
            }
            return webRequest;
        }
    }
}
