/*
 * Static helpers for machine and network tasks: free space on a path's drive, opening URLs through
 * the shell, building the store cart URL, reading the public IP address from a text response and
 * resolving an IP address to a country code through the ipinfodb XML API. One static
 * ContentFetcher serves every HTTP read. URLs whose host lies outside the shop's domain are
 * reported as an analytics event before opening. Most methods log or silently swallow exceptions,
 * but the country lookup lets them reach the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Xml.Linq;
using APICommon;
using APICommon.Common;
using log4net;
using Exception = System.Exception;

namespace Core
{
    public class NetworkHelper
    {
        protected static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly ContentFetcher ContentFetcher = new ContentFetcher(null, false, Encoding.UTF8);
        private const string IpInfoDbApiKey = "YOUR_IPINFODB_API_KEY";

        public const string WebsiteGatewayPage = "http://www.music-shop.example/ForwardTo";
        public const string WebsiteStoreCartPage = "http://www.music-shop.example/BuyTracks";

        /// <summary>
        /// Returns disk available disk space on the folder path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static long GetDiskSpaceFromPathInMB(string path)
        {
            //Convert from Bytes to Megabytes
            return GetDiskSpaceFromPathInBytes(path) / (1024L * 1024L);
        }

        /// <summary>
        /// Returns disk available disk space on the folder path
        /// </summary>
        /// <param name="path"></param>
        /// <returns>Disk space left on drive</returns>
        private static long GetDiskSpaceFromPathInBytes(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                try
                {
                    var drive = new DriveInfo(Path.GetPathRoot(path));
                    // AvailableFreeSpace counts space usable by the current user;
                    // GetDiskSpaceFromPathInMB divides it by 1,048,576 with truncation, so
                    // 1,572,864 bytes become 1 MB.
                    return drive.AvailableFreeSpace;
                }
                catch (Exception ex)
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex, "Failed getting diskspace from path [" + path + "]", false));
                }
            }

            // Returned for a null or empty path and for any failure, such as a relative path whose
            // root is empty, so 0 does not by itself mean a full disk.
            return 0;
        }

        public static void OpenURLInBrowser(string url)
        {
            if (!string.IsNullOrWhiteSpace(url))
            {
                try
                {
                    LogWriter.Debug("Opening URL[" + url + "] in default browser");
                    // Process.Start hands the URL to the default handler; any failure is
                    // swallowed, so callers get no sign that nothing opened.
                    Process.Start(url);
                }
                catch (Exception ex)
                {
                }
            }
        }

        public static void OpenURLInBrowser(string url, string appInstanceId)
        {
            if (!string.IsNullOrWhiteSpace(url))
            {
                try
                {
                    LogWriter.Debug("Request to open URL[" + url + "] in default browser");

                    // A relative or malformed URL throws UriFormatException here, which is
                    // swallowed, so nothing is opened.
                    var uri = new Uri(url);
                    // Substring test on the host: any host containing the shop domain skips the
                    // event; others send the action "ForwardTo " plus the host, with the full URL.
                    if (!uri.Host.Contains("music-shop.example"))
                    {
                        var eventAction = string.Format("ForwardTo {0}", uri.Host);
                        if (!ApiUtils.SendGoogleAnalyticsEvent(appInstanceId, eventAction, uri.OriginalString, appInstanceId))
                        {
                            // A failed event is only warned about; the URL is still opened.
                            LogWriter.Warn("Failed recording Google Analytics Event");
                        }
                    }

                    OpenURLInBrowser(url);
                }
                catch (Exception ex)
                {
                }
            }
        }

        public static void OpenStoreCartUrlInBrowser(string appInstanceId, string cartId, string storeKey,
                                                     bool preferredFormatIsLossless)
        {
            try
            {
                LogWriter.Debug(string.Format("Request to open Store Cart Page cartID[{0}] storeKey[{1}] in default browser", cartId, storeKey));
                // Each query value is URL-encoded and the lossless flag comes from bool.ToString
                // as "True" or "False"; the single-argument overload is used, so no analytics
                // event is sent.
                OpenURLInBrowser(WebsiteStoreCartPage +
                                 "?cartId=" + (HttpUtility.UrlEncode(cartId)) +
                                 "&storeKey=" + (HttpUtility.UrlEncode(storeKey)) +
                                 "&appId=" + (HttpUtility.UrlEncode(appInstanceId)) +
                                 "&lossless=" + (preferredFormatIsLossless).ToString());
            }
            catch (Exception exception)
            {
            }
        }

        public static string GetExternalIpAddress()
        {
            var whatIsMyIp = ContentFetcher.GetContent("http://checkip.dyndns.org");

            if (whatIsMyIp != null && !whatIsMyIp.Equals(""))
            {
                // For a response like "<body>Current IP Address: N.N.N.N</body>", the second part
                // is " N.N.N.N</body>"; Substring(1) drops the space and splitting on '<' leaves
                // "N.N.N.N".
                string[] strings = whatIsMyIp.Split(':');

                if (strings.Length >= 2)
                {
                    string[] whatIsMyAddress = strings[1].Substring(1).Split('<');

                    if (whatIsMyAddress.Length >= 1)
                    {
                        return whatIsMyAddress[0];
                    }
                }
            }

            // Null means the fetch returned nothing or the text had no ':'.
            return null;
        }

        public static string ResolveIpAddressToCountryCode(string externalIpAddress)
        {
            GeoLocationInfo geoLocationInfo = GetGeoLocationDataFromIpAddress(externalIpAddress);
            // No catch here: a null or unparsable response or a missing Response element surfaces
            // as an exception, and a missing countryCode element gives null.
            return geoLocationInfo.CountryCode;
        }

        private static GeoLocationInfo GetGeoLocationDataFromIpAddress(string externalIpAddress)
        {
            // The key is appended before string.Format runs, so it must not contain braces; {0} is
            // then replaced by the IP address.
            var apiResponse = "http://api.ipinfodb.com/v3/ip-country/?ip={0}&format=xml&key=" + IpInfoDbApiKey;
            apiResponse = string.Format(apiResponse, externalIpAddress);

            // The explicit string cast on XElement yields null for a missing element, and First
            // throws if no Response element exists.
            return XDocument.Parse(ContentFetcher.GetContent(apiResponse))
                            .Descendants("Response")
                            .Select(x => new GeoLocationInfo
                                   {
                                       StatusCode = (string)x.Element("statusCode"),
                                       StatusMessage = (string)x.Element("statusMessage"),
                                       IpAddress = (string)x.Element("ipAddress"),
                                       CountryCode = (string)x.Element("countryCode"),
                                       CountryName = (string)x.Element("countryName")
                                   })
                            .First();
        }

        public static string GetContentFromURL(string url)
        {
            return ContentFetcher.GetContent(url);
        }
    }
}
