using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Xml.Serialization;
using APICommon.ActionTracking;
using APICommon.Common;
using APICommon.Data;
using APICommon.Devices;
using SollavanAPI;
using Action = APICommon.ActionTracking.Action;

namespace APICommon
{
    public class ApiUtils
    {
        /// <summary>
        /// REST Service root endpoint URL
        /// </summary>
        private static string _restServiceRootUrl = "https://api.sollavan.example";

        /// <summary>
        /// Minimum epoch time that is allowed in Application Instance ID
        /// </summary>
        public static DateTime MinimumAllowedDateTime = new DateTime(1970, 11, 13);

        /// <summary>
        /// Character to use for padding the data in Application Instance ID
        /// </summary>
        private const char PaddingCharacter = ' ';

        /// <summary>
        /// Encryption key to use when creating/stripping Application Instance ID
        /// </summary>
        private const string EncryptionKey = "PLACEHOLDER_KEY_24_CHARS";

        /// <summary>
        /// Number of tracks to return during a get request to the server
        /// </summary>
        public static int TracksToReturnDuringGet = 50;

        /// <summary>
        /// Log writer for this class
        /// </summary>
        private static readonly log4net.ILog LogWriter = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static string RestServiceRootUrl
        {
            get { return _restServiceRootUrl; }
        }

        public static string RestServiceAppProfileUrl
        {
            get { return RestServiceRootUrl + "/ApplicationProfile"; }
        }

        public static string RestServiceSendAppReportUrl
        {
            get { return RestServiceRootUrl + "/CrashReport"; }
        }

        public static string RestServiceSendCartDataUrl
        {
            get { return RestServiceRootUrl + "/CartData"; }
        }

        public static string RestServiceGetPopularTracksUrl
        {
            get { return RestServiceRootUrl + "/PopularTracks"; }
        }

        public static string RestServiceGetChartTracksUrl
        {
            get { return RestServiceRootUrl + "/ChartTracks"; }
        }

        public static string RestServiceGetMoreByOptionsUrl
        {
            get { return RestServiceRootUrl + "/MoreByOptions"; }
        }

        public static string RestServiceApplicationFixUrl
        {
            get { return RestServiceRootUrl + "/ApplicationFix"; }
        }

        public static string RestServiceDevicesUrl
        {
            get { return RestServiceRootUrl + "/Devices"; }
        }

        #region External Service Urls

        /// <summary>
        /// Root endpoint for Google Analytics web service
        /// </summary>
        private const string GaServiceRootUrl = "http://www.google-analytics.com/collect";

        /// <summary>
        /// Google Analytics tracking ID
        /// </summary>
        private const string GaTrackingId = "YOUR_GA_TRACKING_ID";

        #endregion

        /// <summary>
        /// Maximum number of tracks to fetch when getting DJ chart data
        /// </summary>
        public const int MaxDJChartsToFetch = 100;

        /// <summary>
        /// Number of seconds for the request timeout
        /// </summary>
        private const int RequestTimeoutSeconds = 30;

        /// <summary>
        /// Instance of WebProxy for the web request proxy settings to use
        /// </summary>
        private static WebProxy _webProxy;

        /// <summary>
        /// Raised when the get account devices request has ended
        /// </summary>
        public static event ApiGetAccountDevicesEndedEventHandler GetAccountDevicesEndedEvent;

        /// <summary>
        /// Delegate for the get account devices event
        /// </summary>
        /// <param name="devices">Account devices retrieved from server</param>
        /// <param name="responseCode"></param>
        public delegate void ApiGetAccountDevicesEndedEventHandler(int responseCode, List<ProfileDevicesDataModel> devices);

        /// <summary>
        /// Set end point URL for rest service requests
        /// </summary>
        /// <param name="restServerRootUrl"></param>
        public static void SetEndPoint(string restServerRootUrl)
        {
            _restServiceRootUrl = restServerRootUrl;
        }

        /// <summary>
        /// Root URL of the stand-in that takes the requests meant for outside hosts, null for the hosts themselves
        /// </summary>
        public static string StandInRootUrl { get; private set; }

        /// <summary>
        /// The product API's own root, kept while a stand-in takes its requests
        /// </summary>
        private static string _productApiRootUrl;

        /// <summary>
        /// From now on send the requests for outside hosts, the product API's included, to the stand-in at the given
        /// root: scheme://host/path?query goes to root/host/path?query. Null or empty sends them to the hosts.
        /// </summary>
        /// <param name="standInRootUrl"></param>
        public static void SetStandInRoot(string standInRootUrl)
        {
            _productApiRootUrl = _productApiRootUrl ?? RestServiceRootUrl;
            StandInRootUrl = string.IsNullOrEmpty(standInRootUrl) ? null : standInRootUrl.TrimEnd('/');
            SetEndPoint(StandInUrl(_productApiRootUrl));
        }

        /// <summary>
        /// The URL a request for the given URL is sent to: under the stand-in root when one is set
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string StandInUrl(string url)
        {
            Uri uri;
            if (StandInRootUrl == null || url.StartsWith(StandInRootUrl) || !Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.IsFile)
            {
                return url;
            }

            return StandInRootUrl + "/" + url.Substring(url.IndexOf("://", StringComparison.Ordinal) + 3);
        }

        public static Uri StandInUri(Uri uri)
        {
            return uri.IsAbsoluteUri ? new Uri(StandInUrl(uri.OriginalString)) : uri;
        }

        /// <summary>
        /// Send Google Analytics event data
        /// Refer to: https://developers.google.com/analytics/devguides/collection/protocol/v1/reference
        /// </summary>
        /// <param name="appInstanceId">Device ID that will be MD5 hashed and used as our client ID</param>
        /// <param name="category">Category of the event</param>
        /// <param name="action">Action of the event</param>
        /// <param name="label">Label of the event</param>
        /// <param name="value">Value of the event</param>
        /// <returns></returns>
        public static bool SendGoogleAnalyticsEvent(string appInstanceId, string category, string action, string label, int? value = null)
        {
            LogWriter.Debug(string.Format("Sending Google Analytics Event Category[{0}] Action[{1}] Label[{2}] Value[{3}]", category, action, label, value));

            try
            {
                string clientId = Guid.Empty.ToString();

                if (!string.IsNullOrEmpty(appInstanceId))
                {
                    MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                    var hash = md5.ComputeHash(Encoding.Default.GetBytes(appInstanceId));

                    clientId = new Guid(hash).ToString();
                }

                var parameters = new Dictionary<string, string>
                {
                    {"v", "1"},
                    {"tid", GaTrackingId},
                    {"cid", clientId},
                    {"t", "event"},
                    {"ec", category},
                    {"ea", action}
                };

                if (!string.IsNullOrEmpty(label))
                {
                    parameters.Add("el", label);
                }

                if (value != null)
                {
                    parameters.Add("ev", value.ToString());
                }

                var result = SendGoogleAnalyticsRestRequest(GaServiceRootUrl, "POST", parameters);

                LogWriter.Debug(string.Format("Response [{0}]", result));
                return result;
            }
            catch (Exception exception)
            {
                LogWriter.Error(ErrorHandling.ExtractExceptionInfo(exception, "Failed sending Google Analytics Event"));
            }

            return false;
        }

        /// <summary>
        /// Strip unnecessary data from the given action so it's smaller when sent over the network for syncing
        /// </summary>
        /// <param name="action">Action to strip data from</param>
        public static void StripUnnecessaryDataFromTrackObjectInAction(Action action)
        {
            if (action.Code.Equals(ActionCode.SyncMarkListened) || action.Code.Equals(ActionCode.SyncRemoveFromPlaylist) || action.Code.Equals(ActionCode.SyncRemoveFromShortlist))
            {
                action.Data = StripUnnecessaryDataFromTrack((DLL_Track)action.Data);
            }

            if (action.Code.Equals(ActionCode.SyncMultiListened))
            {
                var tracks = (List<DLL_Track>)action.Data;
                var tracksStripped = new List<DLL_Track>();

                foreach (var track in tracks)
                {
                    tracksStripped.Add(StripUnnecessaryDataFromTrack(track));
                }

                action.Data = tracksStripped;
            }
        }

        /// <summary>
        /// Strip unnecessary data from the given track so it's smaller when sent over the network for syncing
        /// </summary>
        /// <param name="track">Track to strip data from</param>
        /// <returns></returns>
        public static DLL_Track StripUnnecessaryDataFromTrack(DLL_Track track)
        {
            var trackClone = ObjectCopier.Clone(track);

            trackClone.CoverURL = "";
            trackClone.Genres = new List<string>();
            trackClone.PreloadedPreviewURL = "";
            trackClone.PreviewURL = "";
            trackClone.Prices = new List<DLL_TrackPrice>();
            trackClone.Sources = new List<DLL_TrackSource>();

            return trackClone;
        }

        /// <summary>
        /// Deserialize the given string into an OperationResponse object
        /// </summary>
        /// <param name="stringByteData">String data to be deserialized</param>
        /// <returns></returns>
        private static OperationResponse DeserializeOperationResponseFromString(string stringByteData)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(OperationResponse));

                using (var memoryStream = new MemoryStream(StringToUtf8ByteArray(stringByteData)))
                {
                    return (OperationResponse)serializer.Deserialize(memoryStream);
                }
            }
            catch (Exception)
            {
                return new OperationResponse(false, "Failed extracting operation response", OperationResponseError.ExtractError);
            }
        }

        /// <summary>
        /// Generate a UUID for the current app installation
        /// </summary>
        /// <returns></returns>
        public static string GenerateApplicationInstanceIdFromEntity(ApplicationInstanceEntity instanceEntity)
        {
            string preEncrypt = PadString(instanceEntity.Platform, 50) + PadString(instanceEntity.Version, 20) + PadString(instanceEntity.RandomString, 10);

            var dateTimeInSecondsFromEpoch = (int) (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            
            return Encrypt(preEncrypt + PadString(dateTimeInSecondsFromEpoch.ToString(CultureInfo.InvariantCulture), 10), EncryptionKey);
        }

        /// <summary>
        /// Generate a random unique UUID
        /// </summary>
        /// <returns></returns>
        public static string GenerateUniqueApplicationInstanceId()
        {
            return Guid.NewGuid().ToString("D");
        }

        /// <summary>
        /// Validate the given application instance ID
        /// </summary>
        /// <param name="applicationInstanceId"></param>
        /// <returns></returns>
        public static bool ApplicationInstanceIdIsValid(string applicationInstanceId)
        {
            LogWriter.Debug("Checking ApplicationInstanceId is valid [" + applicationInstanceId + "]");

            // First, check to see if the application id is a valid UUID and if so then we know it's a valid id
            Guid parsedGuid;

            if (Guid.TryParse(applicationInstanceId, out parsedGuid))
            {
                LogWriter.Debug("Valid UUID");
                return true;
            }

            LogWriter.Debug("Not a valid UUID");

            ApplicationInstanceEntity instanceEntity = GetEntityFromApplicationInstanceId(applicationInstanceId);

            if (instanceEntity.Platform.Equals(""))
            {
                LogWriter.Debug("Platform[" + instanceEntity.Platform + "] NOT VALID");
                return false;
            }

            var minimumAllowedVersionNumber = new Version("1.0.0.0");
            var instanceVersionNumber       = new Version(instanceEntity.Version);

            if (instanceVersionNumber < minimumAllowedVersionNumber)
            {
                LogWriter.Debug("Version[" + instanceVersionNumber + "] NOT VALID");
                return false;
            }

            var minAllowedTime = (int)(new DateTime(2013, 07, 01) - new DateTime(1970, 1, 1)).TotalSeconds;
            var maxAllowedTime = (int)(DateTime.UtcNow.AddDays(1) - new DateTime(1970, 1, 1)).TotalSeconds;

            if ((instanceEntity.Epoch < minAllowedTime) || (instanceEntity.Epoch > maxAllowedTime))
            {
                LogWriter.Debug(string.Format("Epoch[{0}] NOT VALID Outside Range Min[{1}] Max[{2}]", instanceEntity.Epoch, minAllowedTime, maxAllowedTime));
                return false;
            }

            LogWriter.Debug("ApplicationInstanceId is valid");
            return true;
        }

        /// <summary>
        /// Set the proxy to use for all web requests
        /// </summary>
        /// <param name="proxy"></param>
        public static void SetProxy(WebProxy proxy)
        {
            _webProxy = proxy;
        }

        /// <summary>
        /// Send application profile update
        /// </summary>
        /// <param name="applicationInstanceId"></param>
        /// <param name="platform"></param>
        /// <param name="version"></param>
        /// <param name="geoLocationCode"></param>
        /// <param name="actions"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static OperationResponse SendApplicationProfileUpdate(string applicationInstanceId, string platform, Version version, string geoLocationCode, List<Action> actions, int context)
        {
            var dataToSend = SerializerHelper.SerializeToByteArray(new ApplicationProfile(applicationInstanceId, platform, version, geoLocationCode, actions, context));

            LogWriter.Debug("Sending [" + Encoding.UTF8.GetString(dataToSend) + "]");

            try
            {
                var request = (HttpWebRequest) WebRequest.Create(StandInUrl(RestServiceAppProfileUrl));
                request.Method = "PUT";
                request.ContentType = "text/xml";
                request.ContentLength = dataToSend.Length;
                request.Timeout = 30 * 1000;

                if (_webProxy != null)
                {
                    request.Proxy = _webProxy;
                }

                using (var stream = request.GetRequestStream())
                {
                    stream.Write(dataToSend, 0, dataToSend.Length);

                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        string stringByteData = "";

                       var body = response.GetResponseStream();

                        if (body != null)
                        {
                            stringByteData = new StreamReader(body, Encoding.UTF8).ReadToEnd();
                        }

                        return DeserializeOperationResponseFromString(stringByteData);
                    }
                }
            }
            catch (WebException webException)
            {
                LogWriter.Debug(ErrorHandling.ExtractExceptionInfo(webException, "Failed sending rest request"));
                
                return new OperationResponse(false, ErrorHandler.ExtractExceptionInfo(webException, "Server Error:"), OperationResponseError.ServerError);
            }
            catch (Exception exception)
            {
                LogWriter.Error(ErrorHandling.ExtractExceptionInfo(exception, "Failed sending application profile data"));

                return new OperationResponse(false, ErrorHandler.ExtractExceptionInfo(exception, "Server Error:"), OperationResponseError.ServerError);
            }
        }

        /// <summary>
        /// Get an application instance entity from the given application instance id
        /// </summary>
        /// <param name="applicationInstanceId"></param>
        /// <returns></returns>
        private static ApplicationInstanceEntity GetEntityFromApplicationInstanceId(string applicationInstanceId)
        {
            LogWriter.Debug("Extracting ApplicationInstanceEntity from ApplicationInstanceId");

            if (!string.IsNullOrEmpty(applicationInstanceId))
            {
                LogWriter.Debug("EncryptedApplicationInstanceId[" + applicationInstanceId + "]");

                var decryptedAppInstanceId = Decrypt(applicationInstanceId, EncryptionKey);

                LogWriter.Debug("DecryptedApplicationInstanceId[" + decryptedAppInstanceId + "]");

                var creationPlatform = "";

                if (decryptedAppInstanceId.Length >= 50)
                {
                    creationPlatform = RemovePadding(decryptedAppInstanceId.Substring(0, 50));

                    LogWriter.Debug("Creation Platform[" + creationPlatform + "]");
                }

                var creationVersion = "";

                if (decryptedAppInstanceId.Length >= 70)
                {
                    creationVersion = RemovePadding(decryptedAppInstanceId.Substring(50, 20));

                    LogWriter.Debug("Creation Version[" + creationVersion + "]");
                }

                var randomString = "";

                if (decryptedAppInstanceId.Length >= 80)
                {
                    randomString = RemovePadding(decryptedAppInstanceId.Substring(70, 10));
                    LogWriter.Debug("RandomString[" + randomString + "]");
                }

                int epochAsint;

                try
                {
                    string epochAsString = decryptedAppInstanceId.Substring(80, 10);
                    epochAsint = int.Parse(RemovePadding(epochAsString));
                }
                catch (Exception)
                {
                    epochAsint = 0;
                }

                if (LogWriter.IsDebugEnabled )
                {
                    DateTime dt = GeneralHelper.EpochSecondsToDateTime(epochAsint);
                    LogWriter.Debug("Creation EpochTime[" + epochAsint.ToString() + "] WhichIs[" + dt.ToLongDateString() + " " + dt.ToShortTimeString() + "]");
                }

                return new ApplicationInstanceEntity(applicationInstanceId, creationPlatform, creationVersion, randomString, epochAsint);
            }

            // If the ID was empty then return an empty entity
            LogWriter.Debug("EncryptedApplicationInstanceId[!NULL or EMPTY!], returning empty entity");
            return new ApplicationInstanceEntity(applicationInstanceId, "", "", "", 0);
        }

        /// <summary>
        /// Pad a string after validation with the padding char on the left to a certain length
        /// </summary>
        /// <param name="stringToPad"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        private static string PadString(string stringToPad, int maxLength)
        {
            while (stringToPad.Length < maxLength)
            {
                stringToPad = PaddingCharacter + stringToPad;
            }

            return stringToPad;
        }

        /// <summary>
        /// Remove padding character from the left of the given string
        /// </summary>
        /// <param name="stringToRemovePadding"></param>
        /// <returns></returns>
        private static string RemovePadding(string stringToRemovePadding)
        {
            while (stringToRemovePadding.Length > 0 && stringToRemovePadding.Substring(0, 1).Equals(PaddingCharacter.ToString(CultureInfo.InvariantCulture)))
            {
                stringToRemovePadding = stringToRemovePadding.Substring(1, stringToRemovePadding.Length - 1);
            }

            return stringToRemovePadding;
        }

        /// <summary>
        /// Encrypt the input using the given key
        /// </summary>
        /// <param name="input"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private static string Encrypt(string input, string key)
        {
            byte[] inputBytes = Encoding.UTF8.GetBytes(input);

            // Setup the TripleDES cryptography service provider
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider
            {
                Key = Encoding.UTF8.GetBytes(key),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            var cTransform = tdes.CreateEncryptor();
            var resultArray = cTransform.TransformFinalBlock(inputBytes, 0, inputBytes.Length);
            tdes.Clear();

            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        /// <summary>
        /// Decrypt the input using the given key
        /// </summary>
        /// <param name="input"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private static string Decrypt(string input, string key)
        {
            try
            {
                byte[] inputBytes = Convert.FromBase64String(input);

                // Setup the TripleDES cryptography service provider
                TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider
                {
                    Key = Encoding.UTF8.GetBytes(key),
                    Mode = CipherMode.ECB,
                    Padding = PaddingMode.PKCS7
                };

                var cTransform = tdes.CreateDecryptor();
                var resultArray = cTransform.TransformFinalBlock(inputBytes, 0, inputBytes.Length);
                tdes.Clear();

                return Encoding.UTF8.GetString(resultArray);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Convert the given string into a byte array using Utf8
        /// </summary>
        /// <param name="stringToConvert"></param>
        /// <returns></returns>
        private static byte[] StringToUtf8ByteArray(string stringToConvert)
        {
            return Encoding.UTF8.GetBytes(stringToConvert);
        }

        /// <summary>
        /// Serialize the given object to XML
        /// </summary>
        /// <param name="value"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static string SerializeToXml<T>( T value )
        {
            string output;

            if (value != null)
            {
                LogWriter.Debug("Serializing object [" + value.GetType() + "] to XML");

                var stringWriter = new StringWriter();
                var serializer = new XmlSerializer(typeof(T));

                try
                {
                    serializer.Serialize(stringWriter, value);
                    output = stringWriter.ToString();
                }
                catch (Exception exception)
                {
                    LogWriter.Error("Failed serializing object [" + exception.Message + "]");
                    output = null;
                }
            }
            else
            {
                LogWriter.Warn("Attempt to serialize null object to XML");

                return null;
            }

            return output;
        }

        /// <summary>
        /// Deserialize the given XML string into an object of the given type
        /// </summary>
        /// <param name="xml"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T DeserializeFromXml<T>(string xml)
        {
            LogWriter.Debug("Deserializing XML [" + xml + "] to object [" + typeof(T) + "]");

            var serializer = new XmlSerializer(typeof(T));

            try
            {
                var stringReader = new StringReader(xml);

                return (T) serializer.Deserialize(stringReader);
            }
            catch (Exception exception)
            {
                LogWriter.Error("Failed deserializing object [" + exception.Message + "]");
                throw;
            }
        }

        #region Send REST Requests

        /// <summary>
        /// Handle an asynchronous response received
        /// </summary>
        /// <param name="responseCode">Response code of the request</param>
        /// <param name="response">Response text that was returned</param>
        private static void HandleResponseEndedEvent(int responseCode, string response)
        {
            if (GetAccountDevicesEndedEvent != null)
            {
                List<ProfileDevicesDataModel> devices = new List<ProfileDevicesDataModel>();

                if (responseCode == 200)
                {
                    devices = DeserializeFromXml<List<ProfileDevicesDataModel>>(response);
                }

                GetAccountDevicesEndedEvent(responseCode, devices);
            }
        }

        /// <summary>
        /// Send a rest request to the given endpoint using the given HTTP method and data object - compress will also compress the data using GZip if set
        /// </summary>
        /// <param name="endpointUrl"></param>
        /// <param name="method"></param>
        /// <param name="data"></param>
        /// <param name="compress"></param>
        /// <param name="async"></param>
        /// <typeparam name="TInput"></typeparam>
        /// <typeparam name="TOutput"></typeparam>
        /// <returns></returns>
        public static TOutput SendRestRequest<TInput, TOutput>(string endpointUrl, string method, object data, bool compress = false, bool async = false)
        {
            LogWriter.Debug(string.Format("Sending RestRequest (no timeout specified) Endpoint[{0}] Method[{1}] Compressed[{2}] DataObject[{3}] Async[{4}]", endpointUrl, method, compress, data.ToString(), async));

            var result = SendRestRequest<TInput, TOutput>(endpointUrl, method, data, compress, async, RequestTimeoutSeconds);

            LogWriter.Debug("Sending RestRequest (no timeout specified) Result[" + result + "]");

            return result;
        }

        /// <summary>
        /// Send a rest request to the given endpoint using the given HTTP method and data object - compress will also compress the data using GZip if set - timeout for the request must be specified
        /// </summary>
        /// <param name="endpointUrl"></param>
        /// <param name="method"></param>
        /// <param name="data"></param>
        /// <param name="compress"></param>
        /// <param name="async"></param>
        /// <param name="timeoutSeconds"></param>
        /// <typeparam name="TInput"></typeparam>
        /// <typeparam name="TOutput"></typeparam>
        /// <returns></returns>
        public static TOutput SendRestRequest<TInput, TOutput>(string endpointUrl, string method, object data, bool compress, bool async, int timeoutSeconds)
        {
            LogWriter.Debug(string.Format("Sending Rest Request Endpoint[{0}] Method[{1}] Compressed[{2}] DataObject[{3}] Async[{4}] TimeoutSeconds[{5}]", endpointUrl, method, compress, data.ToString(), async, timeoutSeconds));

            byte[] dataBytes;

            if (compress)
            {
                dataBytes = CompressionHelper.Zip(SerializerHelper.SerializeToXml((TInput) data));
            }
            else
            {
                dataBytes = SerializerHelper.SerializeObjectToByteArray(data);
            }

            LogWriter.Debug(string.Format("Sending Rest Request DataByteLength[{0}]", dataBytes.Length));

            if (async)
            {
                // Send off the request using an asynchronous web request - NOTE: The result will be the default value since the actual response comes in an event
                AsyncWebRequester.SendRequestAsync(StandInUrl(endpointUrl), method, "text/xml", dataBytes, delegate(HttpWebRequestCallbackState callbackState)
                {
                    if (callbackState.Exception != null)
                    {
                        LogWriter.Error(ErrorHandling.ExtractExceptionInfo(callbackState.Exception, "Error on asymc request callback"));
                        HandleResponseEndedEvent(0, callbackState.Exception.Message);

                        return;
                    }

                    HandleResponseEndedEvent(200, AsyncWebRequester.GetResponseText(callbackState.ResponseStream));
                });

                return default(TOutput);
            }

            try
            {
                LogWriter.Debug("Constructing web request");

                var request = (HttpWebRequest)WebRequest.Create(StandInUrl(endpointUrl));
                request.Method = method;
                request.ContentType = "text/xml";
                request.ContentLength = dataBytes.Length;
                request.Timeout = timeoutSeconds * 1000;

                if (_webProxy != null)
                {
                    request.Proxy = _webProxy;
                }

                LogWriter.Debug("Writing request stream into request");

                using (Stream stream = request.GetRequestStream())
                {
                    LogWriter.Debug(string.Format("Writing [{0}] bytes into stream CanWrite[{1}]", dataBytes.Length, stream.CanWrite));

                    stream.Write(dataBytes, 0, dataBytes.Length);

                    LogWriter.Debug("Getting response from stream");
                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        LogWriter.Debug(string.Format("Rest Response Code[{0}]", response.StatusCode));

                        string stringByteData = "";

                        var bodyStream = response.GetResponseStream();

                        if (bodyStream != null)
                        {
                            stringByteData = new StreamReader(bodyStream, Encoding.UTF8).ReadToEnd();
                            LogWriter.Debug("Rest Response Data[" + stringByteData + "]");
                        }

                        return DeserializeFromXml<TOutput>(stringByteData);
                    }
                }
            }
            catch (WebException webException)
            {
                LogWriter.Debug( "WebException raised: Failed sending rest request", webException );

                throw;
            }
            catch (Exception exception)
            {
                LogWriter.Error("Exception raised: Failed sending rest request" , exception);

                throw;
            }
        }

        /// <summary>
        /// Send a rest request to the given endpoint using the GET method and the return the result
        /// </summary>
        /// <param name="endpointUrl"></param>
        /// <typeparam name="TOutput"></typeparam>
        /// <returns></returns>
        public static TOutput SendGetRestRequest<TOutput>(string endpointUrl)
        {
            LogWriter.Debug("Sending GET Rest Request for Object to Endpoint[" + endpointUrl + "]");

            try
            {
                var response = SendGetRestRequest(endpointUrl);

                LogWriter.Debug("Rest Response Data[" + response + "]");

                return DeserializeFromXml<TOutput>(response);
            }
            catch (WebException webException)
            {
                LogWriter.Debug(ErrorHandling.ExtractExceptionInfo(webException, "Failed sending rest request"));

                throw;
            }
            catch (Exception exception)
            {
                LogWriter.Error(ErrorHandling.ExtractExceptionInfo(exception, "Failed sending rest request"));

                throw;
            }
        }

        /// <summary>
        /// Send a rest request to the given endpoint using the given HTTP method and return the result as the given type
        /// </summary>
        /// <param name="endpointUrl"></param>
        /// <param name="method"></param>
        /// <param name="data"></param>
        /// <typeparam name="TOutput"></typeparam>
        /// <returns></returns>
        public static TOutput SendRestRequest<TOutput>(string endpointUrl, string method, byte[] data)
        {
            LogWriter.Debug("Sending Rest Request for Object to Endpoint[" + endpointUrl + "] Method[" + method + "] DataByteLength[" + data.Length + "]");

            try
            {
                var response = SendRestRequest(endpointUrl, method, data);

                LogWriter.Debug("Rest Response Data[" + response + "]");

                return DeserializeFromXml<TOutput>(response);
            }
            catch (WebException webException)
            {
                LogWriter.Debug(ErrorHandling.ExtractExceptionInfo(webException, "Failed sending rest request"));

                throw;
            }
            catch (Exception exception)
            {
                LogWriter.Error(ErrorHandling.ExtractExceptionInfo(exception, "Failed sending rest request"));

                throw;
            }
        }

        /// <summary>
        /// Send a raw rest request to the given endpoint using the given method, data and content type
        /// </summary>
        /// <param name="endpointUrl"></param>
        /// <param name="method"></param>
        /// <param name="data"></param>
        /// <param name="contentType"></param>
        /// <param name="headers"></param>
        /// <returns></returns>
        public static RestResponse SendRestRequest(string endpointUrl, string method, byte[] data, string contentType, Dictionary<string, string> headers)
        {
            LogWriter.Debug("Sending Raw Rest Request Endpoint[" + endpointUrl + "] Method[" + method + "] DataByteLength[" + data.Length + "]");

            try
            {
                var request            = (HttpWebRequest) WebRequest.Create(StandInUrl(endpointUrl));
                request.Method         = method;
                request.ContentType    = contentType;
                request.ContentLength  = data.Length;
                request.KeepAlive      = false;
                request.Timeout        = 30 * 1000;

                foreach (string header in headers.Keys)
                {
                    request.Headers.Add(header, headers[header]);
                }

                if (_webProxy != null)
                {
                    request.Proxy = _webProxy;
                }

                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);

                    using (var response = (HttpWebResponse) request.GetResponse())
                    {
                        LogWriter.Debug("Rest Response Code[" + response.StatusCode + "]");

                        string stringByteData = "";

                        var bodyStream = response.GetResponseStream();

                        if (bodyStream != null)
                        {
                            stringByteData = new StreamReader(bodyStream, Encoding.UTF8).ReadToEnd();
                            LogWriter.Debug("Rest Response Data[" + stringByteData + "]");
                        }

                        
                        var restResponse = new RestResponse();
                        restResponse.asString = stringByteData;
                        restResponse.statusCode = response.StatusCode;

                        response.Close();

                        return restResponse;
                    }
                }
            }
            catch (WebException webException)
            {
                LogWriter.Debug(ErrorHandling.ExtractExceptionInfo(webException, "Failed sending rest request"));

                throw;
            }
            catch (Exception exception)
            {
                LogWriter.Error(ErrorHandling.ExtractExceptionInfo(exception, "Failed sending rest request"));

                throw;
            }
        }

        /// <summary>
        /// Send a raw rest request to the given endpoint using the given method, data and content type
        /// </summary>
        /// <param name="endpointUrl"></param>
        /// <param name="method"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private static string SendRestRequest(string endpointUrl, string method, byte[] data)
        {
            LogWriter.Debug("Sending Raw Rest Request Endpoint[" + endpointUrl + "] Method[" + method + "] DataByteLength[" + data.Length + "]");

            try
            {
                var request = (HttpWebRequest) WebRequest.Create(StandInUrl(endpointUrl));
                request.Method = method;
                request.ContentType = "text/xml";
                request.ContentLength = data.Length;
                request.KeepAlive = false;
                request.Timeout = 30 * 1000;

                if (_webProxy != null)
                {
                    request.Proxy = _webProxy;
                }

                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);

                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        LogWriter.Debug("Rest Response Code[" + response.StatusCode + "]");

                        string stringByteData = "";

                        var bodyStream = response.GetResponseStream();

                        if (bodyStream != null)
                        {
                            stringByteData = new StreamReader(bodyStream, Encoding.UTF8).ReadToEnd();
                            LogWriter.Debug("Rest Response Data[" + stringByteData + "]");
                        }

                        response.Close();

                        return stringByteData;
                    }
                }
            }
            catch (WebException webException)
            {
                LogWriter.Debug(ErrorHandling.ExtractExceptionInfo(webException, "Failed sending rest request"));

                throw;
            }
            catch (Exception exception)
            {
                LogWriter.Error(ErrorHandling.ExtractExceptionInfo(exception, "Failed sending rest request"));

                throw;
            }
        }

        /// <summary>
        /// Send a raw get rest request to the given endpoint using the given method, data and content type
        /// </summary>
        /// <param name="endpointUrl"></param>
        /// <param name="body"></param>
        /// <param name="contentType"></param>
        /// <param name="headers"></param>
        /// <returns></returns>
        public static RestResponse SendGetRestRequest(string endpointUrl, string body, string contentType, Dictionary<string, string> headers)
        {
            LogWriter.Debug("Sending Raw Get Rest Request Endpoint[" + endpointUrl + "]");

            try
            {
                var request            = (HttpWebRequest) WebRequest.Create(StandInUrl(endpointUrl));
                request.Method         = "GET";
                request.ContentType    = contentType;
                request.KeepAlive      = false;
                request.Timeout        = 30 * 1000;

                foreach (string header in headers.Keys)
                {
                    request.Headers.Add(header, headers[header]);
                }

                if (_webProxy != null)
                {
                    request.Proxy = _webProxy;
                }

                using (var response = (HttpWebResponse) request.GetResponse())
                {
                    LogWriter.Debug("Rest Response Code[" + response.StatusCode + "]");

                    string stringByteData = "";

                    var bodyStream = response.GetResponseStream();

                    if (bodyStream != null)
                    {
                        stringByteData = new StreamReader(bodyStream, Encoding.UTF8).ReadToEnd();
                    }
                    
                    var restResponse = new RestResponse();
                    restResponse.asString = stringByteData;
                    restResponse.statusCode = response.StatusCode;

                    response.Close();
                    LogWriter.Debug( string.Format("Rest Response statusCode[{0}] asString[{1}]", restResponse.statusCode, restResponse.asString ));

                    return restResponse;
                }
            }
            catch (WebException webException)
            {
                LogWriter.Debug(ErrorHandling.ExtractExceptionInfo(webException, "Failed sending rest request"));

                throw;
            }
            catch (Exception exception)
            {
                LogWriter.Error(ErrorHandling.ExtractExceptionInfo(exception, "Failed sending rest request"));

                throw;
            }
        }

        /// <summary>
        /// Send a raw rest request to the given endpoint using the GET method and return the result
        /// </summary>
        /// <param name="endpointUrl"></param>
        /// <returns></returns>
        private static string SendGetRestRequest(string endpointUrl)
        {
            LogWriter.Debug("Sending Raw Get Rest Request Endpoint[" + endpointUrl + "]");

            try
            {
                var request = (HttpWebRequest) WebRequest.Create(StandInUrl(endpointUrl));
                request.Method = "GET";
                request.KeepAlive = false;
                request.Timeout = 30 * 1000;

                if (_webProxy != null)
                {
                    request.Proxy = _webProxy;
                }

                using (var response = (HttpWebResponse) request.GetResponse())
                {
                    LogWriter.Debug("Rest Response Code[" + response.StatusCode + "]");

                    string stringByteData = "";

                    var bodyStream = response.GetResponseStream();

                    if (bodyStream != null)
                    {
                        stringByteData = new StreamReader(bodyStream, Encoding.UTF8).ReadToEnd();
                        LogWriter.Debug("Rest Response Data[" + stringByteData + "]");
                    }

                    response.Close();

                    return stringByteData;
                }
            }
            catch (WebException webException)
            {
                LogWriter.Debug(ErrorHandling.ExtractExceptionInfo(webException, "Failed sending rest request"));

                throw;
            }
            catch (Exception exception)
            {
                LogWriter.Error(ErrorHandling.ExtractExceptionInfo(exception, "Failed sending rest request"));

                throw;
            }
        }

        /// <summary>
        /// Send a rest request to the given endpoint using the given HTTP method and data object
        /// </summary>
        /// <param name="endpointUrl"></param>
        /// <param name="method"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private static bool SendGoogleAnalyticsRestRequest(string endpointUrl, string method, Dictionary<string, string> parameters)
        {
            LogWriter.Debug("Sending Google Analytics Rest Request Endpoint[" + endpointUrl + "] Method[" + method + "] ParameterCount[" + parameters.Count + "]");

            var formUrlEncodedData = parameters.Aggregate("", (data, next) => string.Format("{0}&{1}={2}", data, next.Key, HttpUtility.UrlEncode(next.Value))).TrimEnd('&');

            byte[] dataBytes = Encoding.UTF8.GetBytes(formUrlEncodedData);

            try
            {
                var request = (HttpWebRequest)WebRequest.Create(StandInUrl(endpointUrl));
                request.Method = method;
                request.ContentLength = dataBytes.Length;
                request.KeepAlive = false;
                request.Timeout = 30 * 1000;

                if (_webProxy != null)
                {
                    request.Proxy = _webProxy;
                }

                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(dataBytes, 0, dataBytes.Length);

                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        LogWriter.Debug("Rest Response Code[" + response.StatusCode + "]");

                        var result = response.StatusCode == HttpStatusCode.OK;

                        response.Close();

                        return result;
                    }
                }
            }
            catch (WebException webException)
            {
                LogWriter.Debug(ErrorHandling.ExtractExceptionInfo(webException, "Failed sending rest request"));

                throw;
            }
            catch (Exception exception)
            {
                LogWriter.Error(ErrorHandling.ExtractExceptionInfo(exception, "Failed sending rest request"));

                throw;
            }
        }

        #endregion

        /// <summary>
        /// Retrieve application fix information from the server
        /// </summary>
        /// <param name="applicationFixRequestData"></param>
        /// <returns></returns>
        public static GetApplicationFixResult SendGetApplicationFixRequest(ApplicationFixRequestData applicationFixRequestData)
        {
            try
            {
                return SendRestRequest<ApplicationFixRequestData, GetApplicationFixResult>(RestServiceApplicationFixUrl, "POST", applicationFixRequestData, true, false);
            }
            catch (Exception exception)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(exception, string.Format("Failed sending application fix request URL[{0}] Code[{1}]", RestServiceApplicationFixUrl, applicationFixRequestData.Code), false));
            }

            return new GetApplicationFixResult { Successful = false};
        }

        /// <summary>
        /// Send an application crash report to the server
        /// </summary>
        /// <param name="pathToAppReport"></param>
        /// <returns></returns>
        public static SendCrashReportResult SendApplicationCrashReport(string pathToAppReport)
        {
            // Set the crash data byte array as the content of the rest request
            return SendRestRequest<SendCrashReportResult>(RestServiceSendAppReportUrl, "POST", File.ReadAllBytes(pathToAppReport));
        }

        /// <summary>
        /// Retrieve popular tracks from the server
        /// </summary>
        /// <param name="genres"></param>
        /// <param name="offset"></param>
        /// <param name="appInstanceId"></param>
        /// <returns></returns>
        public static GetTracksResponse GetPopularTracks(List<string> genres, int offset, string appInstanceId)
        {
            var request = new GetPopularTracksRequest
            {
                Genres          = genres, 
                Offset          = offset, 
                AppInstanceID   = appInstanceId
            };

            return SendRestRequest<GetPopularTracksRequest, GetTracksResponse>(RestServiceGetPopularTracksUrl, "POST", request, true, false);
        }

        /// <summary>
        /// Retrieve chart tracks from the server
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="offset"></param>
        /// <param name="appInstanceId"></param>
        /// <returns></returns>
        public static GetTracksResponse GetChartTracks(List<string> ids, int offset, string appInstanceId)
        {
            var request = new GetChartTracksRequest
            {
                Ids             = ids, 
                Offset          = offset, 
                AppInstanceID   = appInstanceId
            };

            return SendRestRequest<GetChartTracksRequest, GetTracksResponse>(RestServiceGetChartTracksUrl, "POST", request, true,  false);
        }

        /// <summary>
        /// Send application cart data to the server over HTTP
        /// </summary>
        /// <param name="addToStoreViaWebsiteCartData"></param>
        public static SendCrashReportResult SendCartData(AddToStoreViaWebsiteCartData addToStoreViaWebsiteCartData)
        {
            return SendRestRequest<AddToStoreViaWebsiteCartData, SendCrashReportResult>(RestServiceSendCartDataUrl, "POST", addToStoreViaWebsiteCartData, true, false);
        }

        /// <summary>
        /// Get user tracks data
        /// </summary>
        /// <param name="dataType"></param>
        /// <param name="sourceType"></param>
        /// <param name="appInstanceId"></param>
        /// <returns></returns>
        public static List<UserShortlistedTrackActionData> GetUserTrackActionData(string dataType, string sourceType, string appInstanceId)
        {
            try
            {
                var request = new GetUserTrackActionDataRequest
                {
                    DataType        = dataType,
                    SourceType      = sourceType,
                    AppInstanceID   = appInstanceId
                };

                return SendRestRequest<GetUserTrackActionDataRequest, List<UserShortlistedTrackActionData>>(RestServiceGetMoreByOptionsUrl, "POST", request, true, false);
            }
            catch (Exception exception)
            {
                LogWriter.Error(ErrorHandling.ExtractExceptionInfo(exception, string.Format("Failed getting More By Options for Type[{0}]", dataType)));
            }

            return new List<UserShortlistedTrackActionData>();
        }

        /// <summary>
        /// Retrieve DJ chart data from the server
        /// </summary>
        /// <param name="genres"></param>
        /// <returns></returns>
        public static List<DJChart> GetDJChartData(List<string> genres)
        {
            try
            {
                var url = new URLStructure(RestServiceGetChartTracksUrl);

                if (genres.Count > 0)
                {
                    url.Parameters.Add("genres", string.Join(",", genres));
                }

                return SendGetRestRequest<List<DJChart>>(url.GetUrl());
            }
            catch (Exception exception)
            {
                LogWriter.Error(ErrorHandling.ExtractExceptionInfo(exception, "Failed getting DJ chart data"));
            }

            return new List<DJChart>();
        }

        /// <summary>
        /// Get account devices data and receive the result asynchronously
        /// </summary>
        /// <param name="profileId"></param>
        /// <param name="appInstanceId"></param>
        /// <returns></returns>
        public static void GetAccountDevicesData(long profileId, string appInstanceId)
        {
            try
            {
                var request = new SollavanDevicesGetData
                {
                    ProfileID = profileId,
                    ApplicationInstanceID = appInstanceId
                };

                SendRestRequest<SollavanDevicesGetData, List<ProfileDevicesDataModel>>(RestServiceDevicesUrl, "POST", request, true, true);
            }
            catch (Exception exception)
            {
                LogWriter.Error(ErrorHandling.ExtractExceptionInfo(exception, "Failed getting account devices data"));
            }
        }

        /// <summary>
        /// Remove a device from an account
        /// </summary>
        /// <param name="profileId"></param>
        /// <param name="appInstanceId"></param>
        /// <returns></returns>
        public static bool RemoveDeviceFromAccount(long profileId, string appInstanceId)
        {
            try
            {
                var request = new SollavanDevicesRemoveData
                {
                    ProfileID = profileId,
                    ApplicationInstanceID = appInstanceId
                };

                return SendRestRequest<SollavanDevicesRemoveData, bool>(RestServiceDevicesUrl, "DELETE", request, true, false);
            }
            catch (Exception exception)
            {
                LogWriter.Error(ErrorHandling.ExtractExceptionInfo(exception, "Failed removing device from account"));
            }

            return false;
        }
    }
}
