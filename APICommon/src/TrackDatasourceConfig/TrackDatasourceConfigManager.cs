/*
 * Exchanges datasource configurations with the REST service. The local side describes itself with
 * LocalTrackDatasourceConfigInfo, which holds an instance ID, an application version and a version
 * number per key. GetNewTrackDatasourceConfigurations posts that object to the
 * TrackDatasourceConfig endpoint and gets back a list of configurations. GetCartForwardURL makes
 * no request and only builds a shop link from a store name and catalogue numbers.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using APICommon.Common;
using log4net;
using Newtonsoft.Json;

namespace APICommon.TrackDatasourceConfig
{
    [Serializable()]
    public class LocalTrackDatasourceConfigInfo
    {
        public string ApplicationInstanceID { get; set; }
        public string ApplicationVersion { get; set; }
        public SerializableDictionary<string, long> ConfigVersions { get; set; }

        public Version GetApplicationVersion()
        {
            return new Version(ApplicationVersion);
        }
    }

    public static class TrackDatasourceConfigManager
    {
        private static string TrackDatasourceConfigEndpoint
        {
            // The URL is rebuilt on every read, so it always follows the current
            // ApiUtils.RestServiceRootUrl.
            get { return ApiUtils.RestServiceRootUrl + "/TrackDatasourceConfig"; }
        }
        private static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static List<TrackDatasourceConfig> GetNewTrackDatasourceConfigurations(LocalTrackDatasourceConfigInfo localConfigInfo)
        {
            LogWriter.Debug("Fetching new datasource configurations from API");

            List<TrackDatasourceConfig> configs = new List<TrackDatasourceConfig>();

            try
            {
                // Any exception is logged and swallowed, so callers get an empty list and can't
                // tell a failure from having no new configurations.
                configs = ApiUtils.SendRestRequest<LocalTrackDatasourceConfigInfo, List<TrackDatasourceConfig>>(TrackDatasourceConfigEndpoint, "POST", localConfigInfo, false, false);
            }
            catch (Exception ex)
            {
                LogWriter.Error("Error fetching new datasource configurations from API", ex);
            }

            LogWriter.Debug(string.Format("Returning [{0}] new configurations from API", configs.Count));

            return configs;
        }

        /**
         * retrieves the forward url for carts that can't be added to via the API
         */
        public static string GetCartForwardURL(string storeName, string catalogueNumbersString)
        {
            if (!string.IsNullOrEmpty(storeName))
            {
                // Removes every "store:" occurrence, so "store:Dubseed" becomes "Dubseed".
                storeName = storeName.Replace("store:", "");
            }
            else
            {
                LogWriter.Warn("Empty storeName in GetCartForwardURL Request");
                return null;
            }

            List<string> catalogueNumbers = new List<string>();
            if (!string.IsNullOrEmpty(catalogueNumbersString))
            {
                // Numbers are separated by '&', so "A1&B2" gives ["A1", "B2"], and only the first
                // one is used below.
                catalogueNumbers.AddRange(catalogueNumbersString.Split('&'));
            }
            else
            {
                LogWriter.Warn("Empty catalogueNumbersString in GetCartForwardURL Request");
            }

            if (catalogueNumbers.Count > 0)
            {
                // Only this store name, matched case-sensitively, yields a link; any other store
                // returns null, as do empty catalogue numbers.
                if (storeName.Equals("Dubseed"))
                {
                    return "https://www.dubseed.com/project/" + catalogueNumbers[0];
                }
            }

            return null;
        }
    }
}
