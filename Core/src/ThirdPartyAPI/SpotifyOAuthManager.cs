/*
 * Holds Spotify OAuth tokens in an AuthorisationState and reports whether they are present,
 * unexpired or refreshable. The authorisation URL carries the client id, the redirect URL, the
 * requested scopes and a random state value fixed per instance. Tokens are stored through
 * RegisterAccessTokens, and RefreshAccessToken exchanges the refresh token for a new access token
 * using a Basic auth header built in the constructor. Authenticated is not a plain read: when the
 * token has expired, it makes a refresh request that updates the held record.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using APICommon.ThirdPartyAPI;
using Core.WebClientWrapper;
using log4net;

namespace Core.ThirdPartyAPI {
	public class SpotifyOAuthManager : IAuthManager {
		private IWebClient _webClient;
		/// <summary>
		/// The scopes are already joined with %20 and go into the URL without further encoding.
		/// </summary>
		private readonly string _scope = "app-remote-control%20user-read-playback-state%20user-modify-playback-state%20playlist-read-private%20playlist-modify-private%20user-read-email";
		/// <summary>
		/// CreateState runs once per instance, so every authorisation URL from this manager carries
		/// the same state value.
		/// </summary>
		private readonly string _state = CreateState();
		private readonly string _base64EncodedBasicAuthHeader;

		private AuthorisationState _authState = new AuthorisationState();
		public bool Authorised => !String.IsNullOrEmpty(_authState.AuthorisationCode);
		public string AccessToken => _authState.AccessToken;
		public String RedirectURL => "https://www.app-host.example/Umbraco/Surface/OAuth/GetSpotify";

		public string State => _state;

		public string Base64EncodedBasicAuthHeader => _base64EncodedBasicAuthHeader;
		
		public AuthorisationState AuthState => _authState;
		
		public SpotifyOAuthManager(IWebClient webClient) {
			_webClient = webClient;
			_base64EncodedBasicAuthHeader = CommonOAuthUtils.EncodeBasicAuthenticationHeaderValue("SPOTIFY_CLIENT_ID", "SPOTIFY_CLIENT_SECRET");
		}

		/// <summary>
		/// Formats 16 random bytes as hex with the dashes removed, giving 32 lowercase hex
		/// characters.
		/// </summary>
		private static string CreateState() {
			var bytes = new byte[16];
			using (var rng = new RNGCryptoServiceProvider()) {
				rng.GetBytes(bytes);
			}
			return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
		}

		/// <summary>
		/// Keeps the given record itself rather than a copy, so later token updates here change the
		/// object the caller passed in.
		/// </summary>
		public void InitialiseState(AuthorisationState authState) {
			_authState = authState;
		}
		
		public void Clear() {
			_authState = new AuthorisationState();
		}

		public bool HasAccessToken => !String.IsNullOrEmpty(AccessToken);

		/// <summary>
		/// Expiry is compared with local time; a default record's Expires of DateTime.MinValue is
		/// never in the future, so a default record never counts as valid.
		/// </summary>
		public bool HasValidAccessToken => !String.IsNullOrEmpty(AccessToken) && _authState.Expires > DateTime.Now;

		public bool HasRefreshToken => !string.IsNullOrEmpty(_authState.RefreshToken);

		public bool Authenticated{
			get {
				if (HasValidAccessToken) return true;
				return HasRefreshToken && RefreshAccessToken();
			}
		}

		private void AddHeaders(List<KeyValuePair<string, string>> headers) {
			_webClient.Headers.Clear();
			foreach (var header in headers) {
				_webClient.Headers.Add(header.Key, header.Value);
			}
		}

		/// <summary>
		/// Expiry is relative to now: an expirySeconds of 3600 gives a time one hour after this
		/// call.
		/// </summary>
		private void SetTokenExpiry(double expirySeconds) {
			_authState.Expires = DateTime.Now.AddSeconds(expirySeconds);
		}

		public void RegisterAccessTokens(string accessToken, string refreshToken, int expiresIn) {
			_authState.AccessToken = accessToken;
			_authState.RefreshToken = refreshToken;
			SetTokenExpiry(expiresIn);
		}

		public string AuthorisationURL {
			get {
				var endpointRoot = "https://accounts.spotify.com/authorize";
				var queryParams = "client_id=SPOTIFY_CLIENT_ID&response_type=code&redirect_uri=" + Utils.URLEncode(RedirectURL) + "&scope=" + _scope + "&state=" + _state;
				return endpointRoot + "?" + queryParams;
			}
		}

		/// <summary>
		/// Sends the refresh token as a form body with Basic auth. The reply must hold an access
		/// token, a non-empty scope and a token type of exactly "Bearer". Only the access token and
		/// expiry are updated; the stored refresh token is kept. The result is HasValidAccessToken,
		/// so an expires_in of zero or less yields false even after the token is stored.
		/// </summary>
		public bool RefreshAccessToken() {
			if (HasRefreshToken) {
				var endpointRoot = "https://accounts.spotify.com/api/token";
				var queryParams = "grant_type=refresh_token&refresh_token=" + _authState.RefreshToken;
				AddHeaders(new List<KeyValuePair<string, string>> {
					new KeyValuePair<string, string>("Content-Type", "application/x-www-form-urlencoded"),
					new KeyValuePair<string, string>("Authorization", "Basic " + _base64EncodedBasicAuthHeader)
				});
				var response = _webClient.UploadString(endpointRoot, queryParams);
				var json = JSONHelper.ParseJson(response);

				if (json is { HasValues: true }) {
					var accessToken = (string)json["access_token"];
					var tokenType = (string)json["token_type"];
					var scope = (string)json["scope"];
					var expiresIn = (int)json["expires_in"];

					if (!String.IsNullOrEmpty(accessToken) && !String.IsNullOrEmpty(tokenType) && !String.IsNullOrEmpty(scope) && tokenType.Equals("Bearer")) {
						_authState.AccessToken = accessToken;
						SetTokenExpiry(expiresIn);
						return HasValidAccessToken;
					}
				}
			}
			return false;
		}
		private static readonly ILog LogWriter =
			LogManager.GetLogger(MethodBase.GetCurrentMethod()
			                               .DeclaringType);
		
	}
}
