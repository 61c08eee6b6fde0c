/*
 * Extends WebClient so caller-set headers are applied when each request is built, and requests and
 * responses are logged at debug level. Callers first set values through the Set methods and
 * AddCustomHeader; GetWebRequest then applies them when WebClient creates the request. The user
 * agent and connection setting persist across requests, but content type, accept, referer and
 * custom headers are cleared once applied. Those must be set again before each request that needs
 * them.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using log4net;

namespace APICommon.WebClientWrapper
{
    public class WebClientEx : WebClient
    {
        /// <summary>
        /// This logger is static and shared by every instance, so the ILog constructor replaces it
        /// for all WebClientEx objects, not only the new one.
        /// </summary>
        protected static ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Each constructor creates a new container; its setter is private, so callers can use the
        /// container but not replace it.
        /// </summary>
        public CookieContainer CookieContainer { get; private set; }

        /// <summary>
        /// Keys use the default case-sensitive comparer, so header names that differ only in case
        /// are kept as separate entries.
        /// </summary>
        private readonly Dictionary<string, string> _customHeaders = new Dictionary<string, string>();

        private string _userAgent;
        private string _contentType;
        private string _clientAccepts;
        private string _referer;
        private string _connection;

        public WebClientEx() : base()
        {
            CookieContainer = new CookieContainer();
        }

        public WebClientEx(ILog logWriter) : base()
        {
            CookieContainer = new CookieContainer();
            // This assignment changes the shared static logger for all instances.
            LogWriter       = logWriter;
        }

        public void SetUserAgent(string userAgent)
        {
            _userAgent = userAgent;

            LogWriter.Debug("WebClient: Set UserAgent[" + _userAgent + "]");
        }

        public void SetContentType(string contentType)
        {
            _contentType = contentType;

            LogWriter.Debug("WebClient: Set ContentType[" + _contentType + "]");
        }

        public void SetClientAccepts(string accepts)
        {
            _clientAccepts = accepts;

            LogWriter.Debug("WebClient: Set Accepts[" + _clientAccepts + "]");
        }

        public void SetReferer(string referer)
        {
            _referer = referer;

            LogWriter.Debug("WebClient: Set Referrer[" + _referer + "]");
        }

        public void SetConnection(string connection)
        {
            _connection = connection;

            LogWriter.Debug("WebClient: Set Connection[" + _connection + "]");
        }

        public void AddCustomHeader(string header, string value)
        {
            // Removing the old entry first lets a repeated name replace its earlier value instead
            // of making Dictionary.Add throw.
            if (_customHeaders.ContainsKey(header))
            {
                _customHeaders.Remove(header);
            }

            _customHeaders.Add(header, value);

            LogWriter.Debug("WebClient: Added CustomHeader Name[" + header + "] Value[" + value + "]");
        }

        /// <summary>
        /// Returns the response unchanged; status, cookies, headers and status description are only
        /// read, and then logged, when debug logging is on and the response is HTTP.
        /// </summary>
        protected override WebResponse GetWebResponse(WebRequest request)
        {
            LogWriter.Debug("GetHttpWebResponse for RequestUri[" + request.RequestUri + "]");

            // Base throws for HTTP error statuses, so in that case nothing beyond the URI is
            // logged here.
            WebResponse response = base.GetWebResponse(request);

            if (LogWriter.IsDebugEnabled)
            {
                HttpWebResponse webResponse = response as HttpWebResponse;
                if (webResponse != null)
                {
                    LogWriter.Debug(string.Format("ResponseCode[{0}]", webResponse.StatusCode));

                    for (int i = 0; i < webResponse.Cookies.Count; i++)
                    {
                        Cookie cookie = webResponse.Cookies[i];
                        LogWriter.Debug(string.Format("Cookie Name[{0}] Value[{1}]", cookie.Name, cookie.Value));
                    }

                    LogWriter.Debug(string.Format("Headers[{0}]", webResponse.Headers));

                    LogWriter.Debug(string.Format("StatusDescription[{0}]", webResponse.StatusDescription));
                }
            }

            return response;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            LogWriter.Debug("GetHttpWebRequest from URI[" + address + "]");

            WebRequest webRequest = base.GetWebRequest(ApiUtils.StandInUri(address));

            HttpWebRequest httpWebRequest = webRequest as HttpWebRequest;
            if (httpWebRequest != null)
            {
                // Null or empty values are skipped, leaving the framework default in place.
                if (!string.IsNullOrEmpty(_userAgent))
                {
                    httpWebRequest.UserAgent = _userAgent;
                    LogWriter.Debug("UserAgent[" + httpWebRequest.UserAgent + "]");
                }

                if (!string.IsNullOrEmpty(_connection))
                {
                    // Compared after ToLower, so "Keep-Alive" gives true, while any other value,
                    // such as "close", turns KeepAlive off.
                    httpWebRequest.KeepAlive = _connection.ToLower().Equals("keep-alive");
                    LogWriter.Debug("KeepAlive[" + httpWebRequest.KeepAlive + "]");
                }

                if (!string.IsNullOrEmpty(_contentType))
                {
                    httpWebRequest.ContentType = _contentType;
                    LogWriter.Debug("ContentType[" + httpWebRequest.ContentType + "]");
                    // Cleared after use, so a content type applies to one request only and the
                    // next one goes without it unless set again.
                    _contentType = null;
                }
                else
                {
                    LogWriter.Debug("No ContentType");
                }

                if (!string.IsNullOrEmpty(_clientAccepts))
                {
                    httpWebRequest.Accept = _clientAccepts;
                    LogWriter.Debug("Accept[" + httpWebRequest.Accept + "]");
                    // Accept is likewise cleared and lasts for one request only.
                    _clientAccepts = null;
                }
                else
                {
                    LogWriter.Debug("No Accept");
                }
                
                if (!string.IsNullOrEmpty(_referer))
                {
                    httpWebRequest.Referer = _referer;
                    LogWriter.Debug("Referer[" + httpWebRequest.Referer + "]");
                    // Referer is likewise cleared and lasts for one request only.
                    _referer = null;
                }
                else
                {
                    LogWriter.Debug("No Referer");
                }

                if (_customHeaders.Count > 0)
                {
                    foreach (KeyValuePair<string, string> pair in _customHeaders)
                    {
                        // Headers.Add appends a value when the name already exists instead of
                        // replacing it, and it throws for header names that HttpWebRequest
                        // restricts, such as User-Agent.
                        httpWebRequest.Headers.Add(pair.Key, pair.Value);
                    }

                    // Emptying the dictionary makes custom headers last for one request as well.
                    _customHeaders.Clear();

                    // This logs the count of every header on the request, not only the custom
                    // ones.
                    LogWriter.Debug("CustomHeaders Count[" + httpWebRequest.Headers.Count + "]");
                }

                if (LogWriter.IsDebugEnabled)
                {
                    for (int i = 0; i < webRequest.Headers.Count; i++)
                    {
                        string headerKey   = webRequest.Headers.GetKey(i);
                        string[] allValues = webRequest.Headers.GetValues(headerKey);

                        if (allValues != null && allValues.Length > 0)
                        {
                            foreach (string headerValue in allValues)
                            {
                                LogWriter.Debug(string.Format("Header Key[{0}] Value[{1}]", headerKey, headerValue));
                            }
                        }
                    }
                }
            }
            else
            {
                // Non-HTTP requests get none of the settings above, and the one-shot values stay
                // pending for the next request.
                LogWriter.Error("Couldn't cast WebRequest to HttpWebRequest");
            }
            return webRequest;
        }
    }
}
