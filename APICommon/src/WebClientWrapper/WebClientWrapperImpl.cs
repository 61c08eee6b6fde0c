/*
 * Implements IWebClientWrapper on top of a single WebClientEx created in the constructor, so every
 * call shares its headers, cookies and pending one-shot settings. Upload and delete calls log
 * failures and return null, while DownloadString lets exceptions reach the caller.
 */
using System;
using System.Net;
using System.Reflection;
using log4net;

namespace APICommon.WebClientWrapper
{
    public class WebClientWrapperImpl : IWebClientWrapper
    {
        private WebClientEx _webClient;

        static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public WebHeaderCollection Headers
        {
            get { return _webClient.Headers; }
            set { _webClient.Headers = value; }
        }

        /// <summary>
        /// Adds to WebClient's own header collection, which persists across requests, unlike the
        /// custom headers WebClientEx clears after one use.
        /// </summary>
        public void AddHeader(string key, string value)
        {
            _webClient.Headers.Add(key, value);
        }

        public string ContentType
        {
            // The setter is write-only, and the value reaches only the next request because
            // WebClientEx clears it once applied.
            set { _webClient.SetContentType(value); }
        }

        public WebClientWrapperImpl()
        {
            _webClient = new WebClientEx();
        }

        public string UploadString(string address, string data)
        {
            try
            {
                string response = _webClient.UploadString(address, data);
                return response;
            }
            catch (Exception ex)
            {
                LogWriter.Error("Failed making webclient request [" + address + "]", ex);
            }
            return null;
        }

        public string DeleteString(string address, string data)
        {
            try
            {
                // Sends the body with the DELETE verb, using the UploadString overload that takes
                // the method name as its second argument.
                string response = _webClient.UploadString(address, "DELETE", data);
                return response;
            }
            catch (Exception ex)
            {
                LogWriter.Error("Failed making webclient request [" + address + "]", ex);
            }
            return null;
        }

        public string DownloadString(string address)
        {
            try
            {
                return _webClient.DownloadString(address);
            }
            catch
            {
                // Rethrows the same exception with its stack trace intact, so callers see the
                // original WebClient failure.
                throw;
            }
        }
    }
}
