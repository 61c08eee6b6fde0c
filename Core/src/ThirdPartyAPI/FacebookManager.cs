using System;
using System.IO;
using System.Web;
using Core.WebClientWrapper;
using Core.WebDialog;
using Newtonsoft.Json.Linq;

namespace Core.ThirdPartyAPI {
	/// <summary>
	/// Signs in to Facebook through a web dialog, reads the profile from the Graph API and keeps
	/// profile and token in a persisted FacebookState.
	/// </summary>
	public class FacebookManager : BaseAPIManager, IThirdPartyAPILoginManager {
		public delegate void OpenWebDialogEventHandler(WebDialogSpec webDialogSpec);
		public event OpenWebDialogEventHandler OpenWebDialogEvent;

		public delegate void AccessTokenExpiredEventHandler();
		public event AccessTokenExpiredEventHandler AccessTokenExpiredEvent;

		private const string AppId = "FACEBOOK_APP_ID";
		private const string GraphRoot = "https://graph.facebook.com";
		private const string LoginSuccessURL = "https://www.facebook.com/connect/login_success.html";
		private const string FanpageURL = "https://www.facebook.com/Sollavan";
		private const string ApplicationURL = "http://www.sollavan.example";

		private readonly DataAccessManager _dataAccessManager;
		private readonly string _applicationDataPath;
		private readonly IWebClient _webClient = new WebClientExImpl();
		private FacebookState _state;

		public string ApiName => "Facebook";
		public string DisplayName => _state.DisplayName;
		public string Email => _state.Email;
		public string Id => _state.Id;

		public string AvatarPath {
			get {
				// A missing avatar file triggers a fresh profile fetch, as for Spotify.
				if (IsConnected() && (String.IsNullOrEmpty(_state.Avatar) || !File.Exists(_state.Avatar))) {
					_state.Avatar = null;
					GetBasicUserData();
				}
				return String.IsNullOrEmpty(_state.Avatar) ? null : _state.Avatar;
			}
		}

		bool IThirdPartyAPILoginManager.IsConnected => IsConnected();

		public FacebookManager(DataAccessManager dataAccessManager, string applicationDataPath) {
			_dataAccessManager = dataAccessManager;
			_applicationDataPath = applicationDataPath;
			_state = _dataAccessManager.LoadFacebookState();
		}

		/// <summary>
		/// Connected needs a token that has not expired and a full profile. A stored token found
		/// expired raises AccessTokenExpiredEvent.
		/// </summary>
		public bool IsConnected() {
			if (String.IsNullOrEmpty(_state.AccessToken)) return false;
			if (_state.Expires <= DateTime.Now) {
				RaiseAccessTokenExpiredEvent();
				return false;
			}
			return !String.IsNullOrEmpty(DisplayName) && !String.IsNullOrEmpty(Id) && !String.IsNullOrEmpty(Email);
		}

		public string GetLoginUrl() {
			return "https://www.facebook.com/dialog/oauth?client_id=" + AppId + "&redirect_uri=" + Utils.URLEncode(LoginSuccessURL) + "&response_type=token&scope=email&display=popup";
		}

		public string GetLogoutUrl() {
			return "https://www.facebook.com/logout.php?next=" + Utils.URLEncode(LoginSuccessURL) + "&access_token=" + Utils.URLEncode(_state.AccessToken ?? String.Empty);
		}

		public string GetFanpageUrl() {
			return FanpageURL;
		}

		public string GetUsersEmailAddress() {
			return _state.Email;
		}

		/// <summary>
		/// Facebook sends the dialog back to the success page with user_denied when the user
		/// cancels.
		/// </summary>
		public bool URLIsFacebookCancelLoginUrl(string url) {
			return !String.IsNullOrEmpty(url) && url.StartsWith(LoginSuccessURL) && url.Contains("error_reason=user_denied");
		}

		/// <summary>
		/// responseData is the URL the dialog was sent back to; the token is in its fragment.
		/// </summary>
		public bool LoginIsLikely(string responseData) {
			return !String.IsNullOrEmpty(responseData) && responseData.StartsWith(LoginSuccessURL) && responseData.Contains("access_token=");
		}

		/// <summary>
		/// The token and the profile must both be read, or the login is cleared again.
		/// </summary>
		public FacebookLoginResult PerformLogin(string responseData) {
			var result = new FacebookLoginResult { LoginSuccessful = false, ErrorCode = String.Empty };
			var fragmentStart = responseData.IndexOf('#');
			var parameters = HttpUtility.ParseQueryString(fragmentStart > -1 ? responseData.Substring(fragmentStart + 1) : new Uri(responseData).Query);
			var accessToken = parameters["access_token"];
			int expiresIn;
			if (!String.IsNullOrEmpty(accessToken) && Int32.TryParse(parameters["expires_in"], out expiresIn)) {
				_state.AccessToken = accessToken;
				_state.Expires = DateTime.Now.AddSeconds(expiresIn);
				result.ErrorCode = GetBasicUserData() ?? String.Empty;
				result.LoginSuccessful = result.ErrorCode == String.Empty;
			} else {
				result.ErrorCode = "MissingAccessToken";
			}

			if (!result.LoginSuccessful) {
				ClearLogin();
			}
			return result;
		}

		public void ClearLogin() {
			_state = new FacebookState();
		}

		public void SaveState() {
			_dataAccessManager.SaveFacebookState(_state);
		}

		/// <summary>
		/// Stores the profile when id, name and email are all present and returns null, otherwise
		/// returns an error code. An expired or revoked token (Graph error 190) raises
		/// AccessTokenExpiredEvent.
		/// </summary>
		private string GetBasicUserData() {
			_webClient.Headers.Clear();
			var response = _webClient.DownloadString(GraphRoot + "/me?fields=id,name,email,picture.type(large)&access_token=" + Utils.URLEncode(_state.AccessToken));
			if (String.IsNullOrEmpty(response)) return "NoResponse";

			JObject json;
			try {
				json = JSONHelper.ParseJson(response);
			} catch (Exception e) {
				LogWriter.Error(APICommon.ErrorHandling.ExtractExceptionInfo(e, "Failed parsing Facebook profile JSON"));
				return "InvalidResponse";
			}

			if (json["error"] != null) {
				if ((int?)json["error"]["code"] == 190) {
					RaiseAccessTokenExpiredEvent();
				}
				return "GraphError";
			}

			var id = (string)json["id"];
			var displayName = (string)json["name"];
			var email = (string)json["email"];
			if (String.IsNullOrEmpty(id) || String.IsNullOrEmpty(displayName)) return "MissingProfile";
			if (String.IsNullOrEmpty(email)) return "MissingEmail";

			_state.Id = id;
			_state.DisplayName = displayName;
			_state.Email = email;
			var avatarURL = (string)json.SelectToken("picture.data.url");
			if (!String.IsNullOrEmpty(_applicationDataPath) && !String.IsNullOrEmpty(avatarURL)) {
				_state.Avatar = CacheAvatar(_webClient, avatarURL, Path.Combine(_applicationDataPath, "facebookAvatar.jpg"));
			}
			SaveState();
			return null;
		}

		private string GetShareDialogUrl(string href, string quote) {
			var url = "https://www.facebook.com/dialog/share?app_id=" + AppId + "&display=popup&href=" + Utils.URLEncode(href) + "&redirect_uri=" + Utils.URLEncode(LoginSuccessURL);
			return String.IsNullOrEmpty(quote) ? url : url + "&quote=" + Utils.URLEncode(quote);
		}

		public WebDialogSpec GetFacebookShareApplicationWebDialog() {
			return new WebDialogSpec() { URL = GetShareDialogUrl(ApplicationURL, null),
			                             Action = WebDialogActions.FacebookShare,
			                             Title = "Share Sollavan on Facebook" };
		}

		public void ShareTrackWithDialog(string title, string url) {
			RaiseOpenWebDialogEvent(new WebDialogSpec() { URL = GetShareDialogUrl(url, title),
			                                              Action = WebDialogActions.FacebookShare,
			                                              Title = "Share " + title + " on Facebook" });
		}

		public void ShareSollavanWithDialog() {
			RaiseOpenWebDialogEvent(GetFacebookShareApplicationWebDialog());
		}

		private void RaiseOpenWebDialogEvent(WebDialogSpec webDialogSpec) {
			if (OpenWebDialogEvent != null) { OpenWebDialogEvent(webDialogSpec); }
		}

		private void RaiseAccessTokenExpiredEvent() {
			if (AccessTokenExpiredEvent != null) { AccessTokenExpiredEvent(); }
		}
	}
}
