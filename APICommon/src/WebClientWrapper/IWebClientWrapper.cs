using System.Net;

namespace APICommon.WebClientWrapper
{
    /// <summary>
    /// Basically wraps an WebClient, doing all the field we use. 
    /// It's a facility in order to extract the web client from a Debug Convert (manual convert) to
    /// a production convert (the normal WebClient object).
    /// </summary>
    public interface IWebClientWrapper
    {
        /// <summary>
        /// Only the WebClient members used are exposed, so a test double has to implement just
        /// these.
        /// </summary>
        WebHeaderCollection Headers { get; set; }
        string ContentType { set; }
        void AddHeader(string key, string value); 
        string UploadString(string address, string data);
        string DownloadString(string address);
    }
}
