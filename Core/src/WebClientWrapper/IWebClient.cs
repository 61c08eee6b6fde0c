/*
 * String-based HTTP calls behind an interface: upload, download, delete and put of text, plus
 * downloading to a file, with shared headers.
 */
using System.Net;

namespace Core.WebClientWrapper
{
    public interface IWebClient
    {
        WebHeaderCollection Headers { get; set; }
        string UploadString(string address, string data);
        string DownloadString(string address);
        string DeleteString(string address, string data);
        string PutString(string address, string data);
        void DownloadFile(string address, string filePath);
    }
}
