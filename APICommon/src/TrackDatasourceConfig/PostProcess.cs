/*
 * Describes one post-processing step for a scraped value as Type, Match and Value strings, plus an
 * optional nested item config for steps that fetch another page.
 */
using System;
using Newtonsoft.Json;

namespace APICommon.TrackDatasourceConfig
{
    [Serializable()]
    public class PostProcess
    {
        /// <summary>
        /// TrackDataItemConfig.GetsValueFromUrlRequest calls Equals on this, so it must not be null
        /// there, and only the exact, case-sensitive "get-from-url" counts as a URL fetch.
        /// </summary>
        public string Type { get; set; }

        public string Match { get; set; }

        public string Value { get; set; }

        //used for carrying out a 'get-from-url' config on a post-process value
        public TrackDataItemConfig ScrapeConfig { get; set; }

        public PostProcess()
        {
        }

        public PostProcess(string type, string match, string value)
        {
            Type  = type;
            Match = match;
            Value = value;
        }

        public PostProcess(string type, string match, string value, TrackDataItemConfig scrapeConfig)
        {
            Type         = type;
            Match        = match;
            Value        = value;
            ScrapeConfig = scrapeConfig;
        }
    }
}
