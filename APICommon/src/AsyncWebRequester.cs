/*
 * Sends an HTTP request without blocking, in two asynchronous steps: the body is written once the
 * request stream is ready, then the response is awaited. One HttpWebRequestCallbackState travels
 * through both steps as the AsyncState and gathers either the response stream or the exception. A
 * failure while writing the body reaches the callback from RequestStreamReady. Otherwise the
 * callback is reached from ResponseReady. The caller then reads the body with GetResponseText.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace APICommon
{
    /// <summary>
    /// What a request sent by AsyncWebRequester carries to its callback: the response stream, or the
    /// exception that ended it.
    /// </summary>
    public class HttpWebRequestCallbackState
    {
        public HttpWebRequest Request { get; private set; }
        public byte[] RequestData { get; private set; }
        public Action<HttpWebRequestCallbackState> ResponseCallback { get; private set; }
        public Stream ResponseStream { get; set; }
        public Exception Exception { get; set; }

        public HttpWebRequestCallbackState(HttpWebRequest request, byte[] requestData, Action<HttpWebRequestCallbackState> responseCallback)
        {
            Request = request;
            RequestData = requestData;
            ResponseCallback = responseCallback;
        }
    }

    /// <summary>
    /// Sends a request without blocking; the callback runs on a pool thread once the response or
    /// an error has arrived.
    /// </summary>
    public static class AsyncWebRequester
    {
        public static void SendRequestAsync(string url, string method, string contentType, byte[] data, Action<HttpWebRequestCallbackState> responseCallback)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.ContentType = contentType;
            // The length comes from the body, so data must not be null; an empty array sends a
            // zero-length body.
            request.ContentLength = data.Length;

            var state = new HttpWebRequestCallbackState(request, data, responseCallback);
            // Returns at once; an exception thrown here goes to the caller, not the callback.
            request.BeginGetRequestStream(RequestStreamReady, state);
        }

        private static void RequestStreamReady(IAsyncResult asyncResult)
        {
            var state = (HttpWebRequestCallbackState)asyncResult.AsyncState;
            try
            {
                using (Stream requestStream = state.Request.EndGetRequestStream(asyncResult))
                {
                    requestStream.Write(state.RequestData, 0, state.RequestData.Length);
                }
                // The body is written and its stream closed before the response is requested,
                // because the request must be complete first.
                state.Request.BeginGetResponse(ResponseReady, state);
            }
            catch (Exception exception)
            {
                state.Exception = exception;
                // ResponseStream stays null here, so the callback must check Exception first.
                state.ResponseCallback(state);
            }
        }

        private static void ResponseReady(IAsyncResult asyncResult)
        {
            var state = (HttpWebRequestCallbackState)asyncResult.AsyncState;
            try
            {
                // HttpWebRequest throws a WebException for error status codes, so these also end
                // up in Exception.
                state.ResponseStream = state.Request.EndGetResponse(asyncResult).GetResponseStream();
            }
            catch (Exception exception)
            {
                state.Exception = exception;
            }
            // Runs whether or not the response arrived, with ResponseStream or Exception set.
            state.ResponseCallback(state);
        }

        public static string GetResponseText(Stream responseStream)
        {
            // Disposing the reader closes the response stream, so call this once per response.
            using (var reader = new StreamReader(responseStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
