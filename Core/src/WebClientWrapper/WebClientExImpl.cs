/*
 * Adapts WebClientEx to the IWebClient interface, catching exceptions from GET, POST, PUT, DELETE
 * and file downloads instead of passing them on. Each call logs the failed address and returns the
 * body of the error response when the exception is a WebException carrying one, otherwise null.
 * DownloadFile logs the same way but returns nothing. The error body is read from the response
 * stream and decoded as ASCII.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using log4net;

namespace Core.WebClientWrapper
{
    public class WebClientExImpl : IWebClient
    {
        private WebClientEx _webClient;
        public WebClientExImpl()
        {
            _webClient = new WebClientEx();
        }

        /// <summary>
        /// Passes straight through to the wrapped client's header collection.
        /// </summary>
        public WebHeaderCollection Headers { get => _webClient.Headers; set => _webClient.Headers = value; }

        public string UploadString(string address, string data)
        {
            try
            {
                return _webClient.UploadString(address, data);
            }
            catch (Exception ex)
            {
                LogWriter.Error("Failed POST Address[" + address + "] Data[" + data + "]");
                // When the error response has a body, the return value alone does not distinguish
                // a failed request from a successful one; null means no response body was
                // available.
                return ResponseBodyFromException(ex);
            }
        }

        /// <summary>
        /// Non-WebException errors, and WebExceptions with no response such as connection failures,
        /// leave the body null and the status code empty; both cases are still logged with the
        /// exception.
        /// </summary>
        private string ResponseBodyFromException(Exception exception)
        {
            string responseBody = null;
            string statusCode = string.Empty;

            if (exception is WebException)
            {
                // The response is cast to HttpWebResponse so that its status code can be read.
                var response = (HttpWebResponse)((WebException)exception).Response;
                if (response != null)
                {
                    responseBody = GetResponseFromError(response);
                    statusCode = response.StatusCode.ToString();
                }
            }

            LogWriter.Error("StatusCode[" + statusCode + "] ResponseBody[" + responseBody + "]", exception);
            return responseBody;
        }

        private string GetResponseFromError(HttpWebResponse response)
        {
            string responseText = string.Empty;
            if (response != null && response != null)
            {
                try
                {
                    Stream dataStream = response.GetResponseStream();

                    // Reads in 4096-byte chunks until Read returns 0 at end of stream; ASCII
                    // decoding turns any byte above 127 into a question mark.
                    var bytes = new byte[4096];
                    int bytesRead;
                    while ((bytesRead = dataStream.Read(bytes, 0, bytes.Length)) > 0)
                    {
                        responseText += Encoding.ASCII.GetString(bytes, 0, bytesRead);
                    }
                }
                catch (Exception ex)
                {
                    // On a read error, the text gathered so far is kept and returned.
                    LogWriter.Error("Couldn't get response body from response", ex);
                }
            }

            return responseText;
        }

        public string DownloadString(string address)
        {
            try
            {
                return _webClient.DownloadString(address);
            }
            catch (Exception ex)
            {
                LogWriter.Error("Failed GET Address[" + address + "]");
                return ResponseBodyFromException(ex);
            }
        }

        public string DeleteString(string address, string data)
        {
            try
            {
                // UploadString with an explicit method name sends the data as the body of a DELETE
                // request.
                return _webClient.UploadString(address, "DELETE", data);
            }
            catch (Exception ex)
            {
                LogWriter.Error("Failed DELETE Address[" + address + "]");
                return ResponseBodyFromException(ex);
            }
        }

        public string PutString(string address, string data)
        {
            try
            {
                return _webClient.UploadString(address, "PUT", data);
            }
            catch (Exception ex)
            {
                LogWriter.Error("Failed PUT Address[" + address + "]");
                return ResponseBodyFromException(ex);
            }
        }

        /// <summary>
        /// Failures are only logged; the caller gets no result and cannot tell from this call
        /// whether the file was written.
        /// </summary>
        public void DownloadFile(string address, string filePath)
        {
            try
            {
                _webClient.DownloadFile(address, filePath);
            }
            catch (Exception ex)
            {
                LogWriter.Error("Failed GET File Address[" + address + "]");
                ResponseBodyFromException(ex);
            }
        }

        /// <summary>
        /// GetCurrentMethod runs inside the static initializer here, so DeclaringType resolves to
        /// this class, which names the logger.
        /// </summary>
        private static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
