/*
 * Keeps process-wide login state in static fields and talks to the REST login service. Each login
 * method builds a login payload with CanHandleExtendedResponse set and logs it. It then POSTs the
 * payload to the Login endpoint through ApiUtils.SendRestRequest. When the returned ProfileID is
 * zero or more, it sets IsLoggedIn and copies the premium and extended-permission flags from the
 * reply. Any exception is logged and turned into a response with Success false and ProfileID -1,
 * leaving flags from an earlier success unchanged. GenerateLoginCodeFromEmail only requests a code
 * and changes no login state; the text constants are the messages shown around these steps.
 */
using System;
using System.Reflection;
using log4net;
using Newtonsoft.Json;
using APICommon.Common;
using APICommon.Models;
namespace APICommon.Login
{
    public static class SollavanApiLoginManager
    {
        /// <summary>
        /// One logger for the class, named after its declaring type.
        /// </summary>
        private static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public const string InstructionsText = "Create or login to your account by entering your email address and temporary login code.";
        public static readonly string ProblemWithRequestText = "There was a problem trying to generate a login code, please check your internet connection. If this problem persists please generate a report in the help menu and send it to support.";
        /// <summary>
        /// static readonly rather than const because joining a string with the int lifetime is not
        /// a constant expression; with the current setting the text ends "valid for 2 hours".
        /// </summary>
        public static readonly string CodeRequestExistingAccountSuccessText = "We just sent you a temporary login code, please check your inbox.\nThe code will be valid for " + CommonSettings.TemporaryLoginCodeValidDurationHours + " hours";
        public static readonly string CodeRequestNewAccountSuccessText = "We just sent you a temporary login code for your new account, please check your inbox.\nThe code will be valid for " + CommonSettings.TemporaryLoginCodeValidDurationHours + " hours";
        public const string RequestingCodeText = "Requesting login code...";
        public const string LoggingIn = "Logging in...";
        public const string InvalidEmailAddressText = "Invalid email address";
        public const string InvalidEmailAddressOrCodeText = "Invalid email address or login code";
        public static readonly string LoginFailed = "Login failed, either the email address or the temporary login code was invalid.";
        public const string ProblemMakingRequestText = "There was a problem trying to request a login code, if there is a job already running then please stop it first. If this problem persists please generate a report in the help menu and send it to support.";
        public const string ProblemStartingLoginText = "There was a problem trying to login, if there is a job already running then please stop it first. If this problem persists please generate a report in the help menu and send it to support.";
        public const string CodeRequestAccountExistsWithDifferentEmailText = "This device is already tied to an account with a different email address, please use that email address to login.";
        /// <summary>
        /// Rebuilt on every read from ApiUtils.RestServiceRootUrl, so a changed root URL takes
        /// effect on the next request.
        /// </summary>
        private static string LoginEndpoint 
        { 
            get { return ApiUtils.RestServiceRootUrl + "/Login"; }
        }
        private static string GenerateLoginCodeEndpoint
        {
            get { return ApiUtils.RestServiceRootUrl + "/GenerateLoginCode"; }
        }
        private static bool _isLoggedIn;
        /// <summary>
        /// Every read writes a debug log line. The setter is public, unlike those of IsPremium and
        /// HasExtendedPermissions, which change only inside the login methods.
        /// </summary>
        public static bool IsLoggedIn
        {
            get
            {
                LogWriter.Debug("Checking whether logged in to SollavanAPI LoggedIn[" + _isLoggedIn + "]");
                return _isLoggedIn;
            }
            set { _isLoggedIn = value; }
        }
        /// <summary>
        /// Both permission flags stay false until a login reply with a ProfileID of zero or more
        /// sets them.
        /// </summary>
        private static bool _isPremium;
        public static bool IsPremium
        {
            get { return _isPremium; }
            private set { _isPremium = value; }
        }
        private static bool _hasExtendedPermissions;
        public static bool HasExtendedPermissions
        {
            get { return _hasExtendedPermissions; }
            private set { _hasExtendedPermissions = value; }
        }
        /// <summary>
        /// userId is sent as LoginID and username as Name; loginType is passed through unchanged.
        /// </summary>
        public static SollavanLoginResponse LoginWithThirdPartyAPI(string loginType, string userId, string username, string email, string appInstanceId, int profileId)
        {
            try
            {
                LogWriter.Debug("Logging into SollavanAPI using " + loginType);
                SollavanLoginData loginData = new SollavanLoginData()
                {
                    ApplicationInstanceID = appInstanceId,
                    LoginType = loginType,
                    LoginID = userId,
                    ProfileID = profileId,
                    Name = username,
                    Email = email,
                    CanHandleExtendedResponse = true
                };
                LogWriter.Debug(loginData.Dump());
                // A null reply makes the ProfileID read below throw, and the catch turns that into
                // the failure response.
                SollavanLoginResponse response =
                    ApiUtils.SendRestRequest<SollavanLoginData, SollavanLoginResponse>(LoginEndpoint, "POST", loginData);
                LogWriter.Debug("ProfileID returned from SollavanAPI [" + response.ProfileID + "]");
                // Any ProfileID of zero or more counts as logged in; the reply's Success flag is
                // not read here.
                if (response.ProfileID > -1)
                {
                    LogWriter.Debug("Set as Logged In");
                    IsLoggedIn = true;
                    _isPremium = response.Premium;
                    _hasExtendedPermissions = response.ExtendedPermissions;
                }
                // The reply is returned even when ProfileID is negative, so callers can inspect
                // it.
                return response;
            }
            catch (Exception e)
            {
                LogWriter.Error(ErrorHandling.ExtractExceptionInfo(e));
            }
            // Reached only after an exception; ProfileID -1 fails the logged-in test above, and
            // the static flags keep their earlier values.
            return new SollavanLoginResponse() { Success = false, ProfileID = -1 };
        }
        /// <summary>
        /// Same flow as LoginWithThirdPartyAPI, but with the fixed login type "Email&amp;TempCode"
        /// and the code in TempLoginCode; LoginID and Name stay null.
        /// </summary>
        public static SollavanLoginResponse LoginWithEmailAndTempLoginCode(string email, string tempCode, string appInstanceId, int profileId)
        {
            try
            {
                LogWriter.Debug("Logging into SollavanAPI using email and temp code");
                SollavanLoginData loginData = new SollavanLoginData()
                {
                    ApplicationInstanceID = appInstanceId,
                    LoginType = "Email&TempCode",
                    ProfileID = profileId,
                    Email = email,
                    TempLoginCode = tempCode,
                    CanHandleExtendedResponse = true
                };
                // Dump leaves out TempLoginCode, so the code is not written to the debug log.
                LogWriter.Debug(loginData.Dump());
                SollavanLoginResponse response =
                    ApiUtils.SendRestRequest<SollavanLoginData, SollavanLoginResponse>(LoginEndpoint, "POST", loginData);
                LogWriter.Debug("ProfileID returned from SollavanAPI [" + response.ProfileID + "]");
                if (response.ProfileID > -1)
                {
                    LogWriter.Debug("Set as Logged In");
                    IsLoggedIn = true;
                    _isPremium = response.Premium;
                    _hasExtendedPermissions = response.ExtendedPermissions;
                }
                return response;
            }
            catch (Exception e)
            {
                LogWriter.Error(ErrorHandling.ExtractExceptionInfo(e));
            }
            return new SollavanLoginResponse() { Success = false, ProfileID = -1 };
        }
        /// <summary>
        /// Same flow with login type "Email", sending only the email address, instance ID and
        /// profile ID.
        /// </summary>
        public static SollavanLoginResponse LoginWithEmail(string email, string appInstanceId, int profileId)
        {
            try
            {
                LogWriter.Debug("Logging into SollavanAPI using email");
                SollavanLoginData loginData = new SollavanLoginData()
                {
                    ApplicationInstanceID = appInstanceId,
                    LoginType = "Email",
                    ProfileID = profileId,
                    Email = email,
                    CanHandleExtendedResponse = true
                };
                LogWriter.Debug(loginData.Dump());
                SollavanLoginResponse response =
                    ApiUtils.SendRestRequest<SollavanLoginData, SollavanLoginResponse>(LoginEndpoint, "POST", loginData);
                LogWriter.Debug("ProfileID returned from SollavanAPI [" + response.ProfileID + "]");
                if (response.ProfileID > -1)
                {
                    LogWriter.Debug("Set as Logged In");
                    IsLoggedIn = true;
                    _isPremium = response.Premium;
                    _hasExtendedPermissions = response.ExtendedPermissions;
                }
                return response;
            }
            catch (Exception e)
            {
                LogWriter.Error(ErrorHandling.ExtractExceptionInfo(e));
            }
            return new SollavanLoginResponse() { Success = false, ProfileID = -1 };
        }
        /// <summary>
        /// Posts the email and instance ID to the GenerateLoginCode endpoint, with an extra true
        /// argument to SendRestRequest that the login calls do not pass. Any exception yields
        /// GenerateLoginCodeFromEmailResponse.Failed.
        /// </summary>
        public static GenerateLoginCodeFromEmailResponse GenerateLoginCodeFromEmail(string email, string appInstanceId)
        {
            try
            {
                LogWriter.Debug("Generate login code from email" + email + " appInstanceId[" + appInstanceId + "]");
                SollavanGenerateLoginCodeFromEmailRequest request =
                    new SollavanGenerateLoginCodeFromEmailRequest()
                    {
                        ApplicationInstanceID = appInstanceId,
                        Email = email
                    };
                LogWriter.Debug(request.Dump());
                GenerateLoginCodeFromEmailResponse response =
                    ApiUtils.SendRestRequest<SollavanGenerateLoginCodeFromEmailRequest, GenerateLoginCodeFromEmailResponse>
                    (GenerateLoginCodeEndpoint, "POST", request, true);
                LogWriter.Debug(string.Format("Response from SollavanAPI [{0}]", response));
                return response;
            }
            catch (Exception e)
            {
                LogWriter.Error(ErrorHandling.ExtractExceptionInfo(e));
            }
            return GenerateLoginCodeFromEmailResponse.Failed;
        }
    }
    /// <summary>
    /// Payload POSTed to the Login endpoint; which fields are filled depends on the login method
    /// that builds it.
    /// </summary>
    [Serializable]
    public class SollavanLoginData
    {
        public string LoginType { get; set; }
        public string LoginID { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string ApplicationInstanceID { get; set; }
        public int ProfileID { get; set; }
        public string TempLoginCode { get; set; }
        public bool CanHandleExtendedResponse { get; set; }
        /// <summary>
        /// One-line summary for debug logs covering each property except TempLoginCode.
        /// </summary>
        public string Dump()
        {
            return string.Format("LoginType[{0}], LoginID[{1}], Name[{2}], Email[{3}], ApplicationInstanceID[{4}], ProfileID[{5}], CanHandleExtendedResponse[{6}]"
                ,LoginType, LoginID, Name, Email, ApplicationInstanceID, ProfileID, CanHandleExtendedResponse);
        }
    }
    /// <summary>
    /// Reply from the Login endpoint. The login methods treat a ProfileID of zero or more as
    /// success, and Success false with ProfileID -1 is the value they build locally on failure.
    /// </summary>
    [Serializable]
    public class SollavanLoginResponse
    {
        public int ProfileID { get; set; }
        public bool Premium { get; set; }
        public bool ExtendedPermissions { get; set; }
        public bool Success { get; set; }
        public string DisplayName { get; set; }
        public string EmailAddress { get; set; }
        public String Dump()
        {
            return string.Format("ProfileID[{0}], Premium[{1}] ExtendedPermissions[{2}], DisplayName[{3}] Email[{4}], Success[{5}]",
                ProfileID, Premium, ExtendedPermissions, DisplayName, EmailAddress, Success);
        }
    }
    /// <summary>
    /// Payload for the GenerateLoginCode endpoint; Dump renders both fields for the debug log.
    /// </summary>
    [Serializable]
    public class SollavanGenerateLoginCodeFromEmailRequest
    {
        public string Email { get; set; }
        public string ApplicationInstanceID { get; set; }
        public String Dump()
        {
            return "Email[" + Email + "], ApplicationInstanceID[" + ApplicationInstanceID + "]";
        }
    }
}
