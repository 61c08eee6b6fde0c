/*
 * Thin wrappers over Newtonsoft.Json that turn JSON text into a flat string dictionary, a JObject
 * or a typed object. The iTunes parser logs failures and returns an empty result, while the
 * generic parser logs and rethrows.
 */
namespace Core
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    using APICommon.Common;

    using log4net;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public static class JSONHelper
    {
        private static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static Dictionary<string, string> JSONToDictionary(string jsonString)
        {
            var returnDict = new Dictionary<string, string>();

            // Input whose top level is not a JSON object makes JObject.Parse throw, and nothing
            // here catches it.
            JObject jsonDict = JObject.Parse(jsonString);
            foreach (var item in jsonDict)
            {
                // Only top-level properties are copied; nested objects and arrays become their
                // JSON text through ToString.
                returnDict.Add(item.Key, item.Value.ToString());
            }

            return returnDict;
        }

        public static JObject ParseJson(string jsonString)
        {
            return JObject.Parse(jsonString);
        }

        public static AppleiTunesFetchResult ParseITunesJSON(string jsonString)
        {
            try
            {
                var parsedObj = JsonConvert.DeserializeObject<AppleiTunesFetchResult>(jsonString);
                
                return parsedObj;
            }
            catch (Exception e)
            {
                // After logging, the error is not passed on; callers get a new empty
                // AppleiTunesFetchResult instead.
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Exception raised while trying to parse JSON iTunes data"));
            }

            return new AppleiTunesFetchResult();
        }

        public static T ParseAndCastJson<T>(string jsonString)
        {
            try
            {
                var parsedObj = JsonConvert.DeserializeObject<T>(jsonString);

                return parsedObj;
            }
            catch (Exception e)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Exception raised while trying to parse and cast JSON data"));
                // Rethrows after logging and keeps the original stack trace, so callers must
                // handle parse failures.
                throw;
            }
        }
    }
}
