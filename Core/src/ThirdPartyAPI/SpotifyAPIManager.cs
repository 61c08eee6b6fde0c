/*
 * Wraps the Spotify Web API for one user: it signs in through an injected auth manager, fetches
 * and caches the profile, searches tracks, and reads and edits playlists. Profile fields and the
 * token record live in a SpotifyState that the state manager loads in the constructor. SaveState
 * writes that state back after copying in the auth manager's current tokens. Every request goes
 * through the one shared web client, whose headers AddHeaders replaces before each call, so
 * overlapping calls on one instance would mix headers. Playlist writes count as successful when
 * the response carries a snapshot_id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using APICommon.Common;
using APICommon.ThirdPartyAPI;
using APICommon.ThirdPartyAPI.Spotify;
using APICommon.TrackComparison;
using Core.WebClientWrapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using log4net;

namespace Core.ThirdPartyAPI {
	public class SpotifyAPIManager : BaseAPIManager, IAPIManager, IThirdPartyAPILoginManager {
		private IAuthManager _authenticationManager;
		private IWebClient _webClient;
		private IStateManager<SpotifyState> _stateManager;
		private SpotifyState _state;
		/// <summary>
		/// Folder for the cached avatar; when it is null or empty, GetBasicUserData skips caching.
		/// </summary>
		private readonly string _tempFilePath;

		public string EndpointRoot => "https://api.spotify.com/v1";
		public string ApiName => "Spotify";
		/// <summary>
		/// These profile properties read straight from the state, so they are null until
		/// GetBasicUserData succeeds or a stored state supplies them.
		/// </summary>
		public string DisplayName => _state.DisplayName;
		public string Email => _state.Email;
		public string Id => _state.Id;
		public string Product => _state.Product;

		/// <summary>
		/// The getter can do network work. When connected but the stored avatar path is empty or
		/// its file is gone, it clears the path, makes sure the token is usable and refetches the
		/// profile, which re-caches the image if the profile has one. An empty path is reported as
		/// null.
		/// </summary>
		public string AvatarPath {
			get {
				if (IsConnected) {
					if (String.IsNullOrEmpty(_state.Avatar) || !File.Exists(_state.Avatar)) {
						_state.Avatar = null;
						if (RefreshAuthentication()) {
							GetBasicUserData();
							
						}
					}
				}
				return String.IsNullOrEmpty(_state.Avatar) ? null : _state.Avatar;
			}
		}

		/// <summary>
		/// Connected means both tokens are present and the profile holds a display name, id and
		/// email; expiry is not checked, so an expired but refreshable session still counts.
		/// </summary>
		public bool IsConnected => _authenticationManager.HasAccessToken && 
		                           _authenticationManager.HasRefreshToken && 
		                           !String.IsNullOrEmpty(DisplayName) && 
		                           !String.IsNullOrEmpty(Id) && 
		                           !String.IsNullOrEmpty(Email);

		public string AuthorisationURL {
			get { return _authenticationManager.AuthorisationURL; }
		}

		public string AuthorisationRedirectURL {
			get { return _authenticationManager.RedirectURL; }
		}

		/// <summary>
		/// Loads the persisted state first, then passes its token record to the auth manager, so
		/// tokens from an earlier session are available before any call.
		/// </summary>
		public SpotifyAPIManager(IAuthManager authManager, IStateManager<SpotifyState> stateManager, IWebClient webClient, string tempFilePath) {
			_authenticationManager = authManager;
			_stateManager = stateManager;
			_webClient = webClient;
			_tempFilePath = tempFilePath;
			_state = _stateManager.LoadState();
			_authenticationManager.InitialiseState(_state.AuthorisationState);
		}

		/// <summary>
		/// Replaces the profile with a blank state and clears the tokens, then persists that blank
		/// state, so a later load starts disconnected.
		/// </summary>
		public void Disconnect() {
			_state = new SpotifyState();
			_authenticationManager.Clear();
			SaveState();
		}

		/// <summary>
		/// Returns true without saving while the current token is still valid; only a successful
		/// refresh changes the tokens, so only then is the state saved.
		/// </summary>
		private bool RefreshAuthentication() {
			if (_authenticationManager.HasValidAccessToken) return true;
			if (_authenticationManager.HasRefreshToken && _authenticationManager.RefreshAccessToken()) {
				SaveState();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Tries, in order, an unexpired token, a refresh, and then the JSON passed in, which must
		/// have a non-empty AccessToken and RefreshToken and an integer Expires in seconds. Any
		/// parse or cast failure is swallowed and leaves the result unsuccessful. Even with tokens
		/// in hand, success also needs GetBasicUserData to fill the profile, and only then is the
		/// state saved.
		/// </summary>
		public AuthenticationResult SetupAuthentication(string authorisationRequestResult) {
			var result = new AuthenticationResult { Successful = false, ErrorCode = String.Empty };
			if (_authenticationManager.HasValidAccessToken) {
				result.Successful = true;
			} else {
				if (_authenticationManager.HasRefreshToken) {
					result.Successful = _authenticationManager.RefreshAccessToken();
				}
				if (!result.Successful) {
					try {
						var jObject = JObject.Parse(authorisationRequestResult);
						if (jObject.HasValues) {
							var accessToken = (string)jObject["AccessToken"];
							var refreshToken = (string)jObject["RefreshToken"];
							var expiresIn = (int)jObject["Expires"];
							if (!String.IsNullOrEmpty(accessToken) && !String.IsNullOrEmpty(refreshToken)) {
								_authenticationManager.RegisterAccessTokens(accessToken, refreshToken, expiresIn);
								result.Successful = true;
							}
						}
					} catch (Exception) {
					}
				}
			}
			
			if (result.Successful) {
				result.Successful = GetBasicUserData();
			}

			if (result.Successful) {
				SaveState();
			}
			return result;
		}

		/// <summary>
		/// Copies the auth manager's current token record into the state first, so refreshed or
		/// newly registered tokens are persisted along with the profile.
		/// </summary>
		private void SaveState() {
			_state.AuthorisationState = _authenticationManager.AuthState;
			_stateManager.SaveState(_state);
		}

		/// <summary>
		/// Clears before adding because the web client is shared: without this, a Content-Type
		/// header left from a playlist write would go out with the next plain read.
		/// </summary>
		private void AddHeaders(List<KeyValuePair<string, string>> headers) {
			_webClient.Headers.Clear();
			foreach (var header in headers) {
				_webClient.Headers.Add(header.Key, header.Value);
			}
		}

		/// <summary>
		/// Reads the current user's profile with the current access token, without checking or
		/// refreshing it. Display name, email and id must all be non-empty, or nothing is stored
		/// and false is returned; product may be null. The avatar is replaced only when a temp
		/// folder and an image URL are both present; otherwise the earlier value stays.
		/// </summary>
		public bool GetBasicUserData() {
			var endpoint = EndpointRoot + "/me";
			AddHeaders(new List<KeyValuePair<string, string>>() {
				new KeyValuePair<string, string>("Authorization", "Bearer " + _authenticationManager.AccessToken)
			});
			var response = _webClient.DownloadString(endpoint);
			if (!String.IsNullOrEmpty(response)) {
				var json = JSONHelper.ParseJson(response);
				if (json is { HasValues: true }) {
					var displayName = (string)json["display_name"];
					var email = (string)json["email"];
					var id = (string)json["id"];
					var product = (string)json["product"];
					String avatarURL = null;
					// An avatar parse failure is logged and leaves avatarURL null, which only
					// skips caching; the profile is still stored.
					try {
						avatarURL = (string)json.SelectToken("images[0].url");
					} catch (Exception e) {
						LogWriter.Error(APICommon.Common.ErrorHandler.ExtractExceptionInfo(e, "Failed parsing avatar URL from JSON", false));
					}
					if (!string.IsNullOrEmpty(displayName) && !String.IsNullOrEmpty(email) && !string.IsNullOrEmpty(id)) {
						_state.DisplayName = displayName;
						_state.Email = email;
						_state.Id = id;
						_state.Product = product;
						if (!String.IsNullOrEmpty(_tempFilePath) && !string.IsNullOrEmpty(avatarURL)) {
							// The cached file always has the same name in the temp folder, so each
							// fetch overwrites the previous avatar; if caching fails, CacheAvatar
							// returns null and the stored path is cleared.
							_state.Avatar = CacheAvatar(_webClient, avatarURL, Path.Combine(_tempFilePath, "spotifyAvatar.jpg"));
						}
						SaveState();
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the id of the first search result that TrackComparisonManager accepts for the
		/// given artist and title. It returns null when not authenticated, when nothing matches or
		/// when the response is empty. Results whose release date doesn't parse are dropped before
		/// comparison.
		/// </summary>
		public string GetTrackId(string artist, string title) {
			if (_authenticationManager.Authenticated) {
				var searchCriteria = new SearchCriteria(artist, title);
				// The query is built from the criteria object's Artist and Title rather than the
				// raw arguments, and it asks for track results only.
				var endpoint = EndpointRoot + "/search?q=" + Utils.URLEncode(searchCriteria.Artist + " " + searchCriteria.Title) + "&type=track";
				AddHeaders(new List<KeyValuePair<string, string>>() {
					new KeyValuePair<string, string>("Authorization", "Bearer " + _authenticationManager.AccessToken)
				});
				var response = _webClient.DownloadString(endpoint);
				if (!String.IsNullOrEmpty(response)) {
					var json = JSONHelper.ParseJson(response);
					if (json is { HasValues: true }) {
						var total = (int)json["tracks"]["total"];
						var items = json["tracks"]["items"];
						if (total > 0 && items != null) {
							foreach (var item in items) {
								var trackId = (string)item["id"];
								var track = CreateTrackFromResponseData(item);
								if (track != null && TrackComparisonManager.MatchesSearch(searchCriteria, track)) {
									return trackId;
								}
							}
						}
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Unlike GetTrackId, this does no authentication check, no refresh and no matching. Every
		/// result that converts into a track is returned in response order, and an empty response
		/// gives an empty list.
		/// </summary>
		public List<DLL_Track> SearchTracks(string artist, string title) {
			var endpoint = EndpointRoot + "/search";
			var queryParams = "q=" + Utils.URLEncode(artist + " " + title) + "&type=track";

			var searchCriteria = new SearchCriteria(artist, title);
			var results = new List<DLL_Track>();
				
			AddHeaders(new List<KeyValuePair<string, string>>() {
				new KeyValuePair<string, string>("Authorization", "Bearer " + _authenticationManager.AccessToken)
			});
			var response = _webClient.DownloadString(endpoint + "?" + queryParams);
			if (!String.IsNullOrEmpty(response)) {
				var json = JSONHelper.ParseJson(response);
				if (json is { HasValues: true }) {
					var total = (int)json["tracks"]["total"];
					var items = json["tracks"]["items"];
					if (total > 0 && items != null) {
						foreach (var item in items) {
							var trackId = (string)item["id"];
							var track = CreateTrackFromResponseData(item);
							if (track != null) {
								results.Add(track);
							}
						}
						
					}
				}
			}
			return results;
		}

		public List<DLL_Track> GetTracksFromIds(List<string> ids) {
			var endpoint = EndpointRoot + "/tracks";
			// The ids are joined with commas into one query parameter, so all tracks are requested
			// in a single call; items that fail conversion are dropped.
			var queryParams = "ids=" + StringHelper.StringListToString(ids, ",");
			
			
			AddHeaders(new List<KeyValuePair<string, string>>() {
				new KeyValuePair<string, string>("Authorization", "Bearer " + _authenticationManager.AccessToken)
			});
			var response = _webClient.DownloadString(endpoint + "?" + queryParams);
			var results = new List<DLL_Track>();
			if (!String.IsNullOrEmpty(response)) {
				var json = JSONHelper.ParseJson(response);
				if (json is { HasValues: true }) {
					var total = (int)json["tracks"]["total"];
					var items = json["tracks"]["items"];
					if (total > 0 && items != null) {
						foreach (var item in items) {
							var trackId = (string)item["id"];
							var track = CreateTrackFromResponseData(item);
							if (track != null) {
								results.Add(track);
							}
						}

					}
				}
			}
			return results;
		}

		/// <summary>
		/// Builds a DLL_Track only when the album release date parses with DateTime.TryParse;
		/// otherwise it returns null and callers skip the item. Artist names are joined with a
		/// comma separator, the genre is fixed, and the artwork falls back to an empty string when
		/// the album has no image. The Spotify web link becomes the source reference, and the track
		/// id is kept in the price entry.
		/// </summary>
		private DLL_Track CreateTrackFromResponseData(JToken item) {
			var id = (string)item["id"];
			var artistTokens = item["artists"];
			var artistList = new List<String>();
			foreach (var artistToken in artistTokens) {
				artistList.Add((string)artistToken["name"]);
			}
			
			var artists = StringHelper.StringListToString(artistList, ",");
			var title = (string)item["name"];
			var source = "Spotify";
			var genre = "Unspecified";
			if (DateTime.TryParse((string)item["album"]["release_date"], out var releaseDate)) {
				var previewURL = (string)item["preview_url"] + ".mp3";
				var artwork = (string)item.SelectToken("album.images[0].url") ?? "";
				var sourceReference = (string)item["external_urls"]["spotify"];
				var newTrack = new DLL_Track(title, artists, null, source, new string[] { genre }, releaseDate, previewURL, artwork);
				newTrack.AddSource("Spotify", sourceReference);
				newTrack.AddPrice(new DLL_TrackPrice("Spotify", "USD", 0.0, "ogg-320", id));
				return newTrack;
			}
			return null;
		}

		/// <summary>
		/// Reuses a playlist that GetPlaylistId finds by name, so repeated calls with the same name
		/// don't create duplicates; otherwise it creates the playlist and looks it up again to get
		/// its id. Returns null when not authenticated or when creation fails.
		/// </summary>
		public string CreateDistinctPlaylist(PlaylistModel settings) {
			if (_authenticationManager.Authenticated) {
				var playlistId = GetPlaylistId(settings.Name);
				if (!String.IsNullOrEmpty(playlistId)) {
					return playlistId;
				}

				if (CreatePlaylist(settings)) {
					return GetPlaylistId(settings.Name);
				}
			}

			return null;
		}

		/// <summary>
		/// Lists the playlists of the user whose id is in the state and returns the id of the first
		/// one whose name equals the given one exactly, case included, or null.
		/// </summary>
		public string GetPlaylistId(string name) {
			if (_authenticationManager.Authenticated) {
				var endpoint = EndpointRoot + "/users/" + _state.Id + "/playlists";
				AddHeaders(new List<KeyValuePair<string, string>>() {
					new KeyValuePair<string, string>("Authorization", "Bearer " + _authenticationManager.AccessToken)
				});
				var response = _webClient.DownloadString(endpoint);
				if (!String.IsNullOrEmpty(response)) {
					var json = JObject.Parse(response);
					if (json is { HasValues: true }) {
						// Playlists are matched by the name passed in, and only the page that this
						// single request returns is searched.
						var items = json.SelectTokens("$..items[*]");
						if (items != null) {
							foreach (var item in items) {
								var id = (string)item.SelectToken("id");
								if ((string)item.SelectToken("name") == name && !String.IsNullOrEmpty(id)) {
									return id;
								}
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Sends the PlaylistModel serialised as JSON to the user's playlists endpoint; success
		/// means the response carries a non-empty id. The new id isn't returned, which is why
		/// CreateDistinctPlaylist looks the playlist up again.
		/// </summary>
		public bool CreatePlaylist(PlaylistModel settings) {
			if (_authenticationManager.Authenticated) {
				var endpoint = EndpointRoot + "/users/" + _state.Id + "/playlists";
				AddHeaders(new List<KeyValuePair<string, string>>() {
					new KeyValuePair<string, string>("Authorization", "Bearer " + _authenticationManager.AccessToken),
					new KeyValuePair<string, string>("Content-Type", "application/json")
				});
				var settingsData = JsonConvert.SerializeObject(settings);
				var response = _webClient.UploadString(endpoint, settingsData);
				var json = JObject.Parse(response);
				return !String.IsNullOrEmpty((string)json.SelectToken("id"));
			}
			return false;
		}
		
		/// <summary>
		/// Track ids are turned into URIs: "abc" becomes "spotify:track:abc", while a value that is
		/// already a URI is kept as is. The body is a bare JSON array of these URIs.
		/// </summary>
		public bool AddTracksToPlaylist(string playlistId, IEnumerable<string> trackIds) {
			if (_authenticationManager.Authenticated) {
				var endpoint = EndpointRoot + "/playlists/" + playlistId + "/tracks";
				AddHeaders(new List<KeyValuePair<string, string>>() {
					new KeyValuePair<string, string>("Authorization", "Bearer " + _authenticationManager.AccessToken),
					new KeyValuePair<string, string>("Content-Type", "application/json")
				});
				var trackList = new List<string>();
				foreach (string trackId in trackIds) {
					if (!trackId.StartsWith("spotify:track:")) {
						trackList.Add("spotify:track:" + trackId);
						continue;
					}
					trackList.Add(trackId);
				}
				var settingsData = JsonConvert.SerializeObject(trackList);
				var response = _webClient.UploadString(endpoint, settingsData);
				if (!String.IsNullOrEmpty(response)) {
					var json = JObject.Parse(response);
					if (json is { HasValues: true }) {
						return !String.IsNullOrEmpty((string)json["snapshot_id"]);
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Uses the same URI handling as AddTracksToPlaylist, but wraps the array as {"uris":
		/// [...]} and sends it with PutString to replace the playlist's contents. An empty sequence
		/// leaves the playlist empty, which ClearPlaylist relies on.
		/// </summary>
		public bool ReplaceTracksOnPlaylist(string playlistId, IEnumerable<string> trackIds) {
			if (_authenticationManager.Authenticated) {
				var endpoint = EndpointRoot + "/playlists/" + playlistId + "/tracks";
				AddHeaders(new List<KeyValuePair<string, string>>() {
					new KeyValuePair<string, string>("Authorization", "Bearer " + _authenticationManager.AccessToken),
					new KeyValuePair<string, string>("Content-Type", "application/json")
				});
				var trackList = new List<string>();
				foreach (string trackId in trackIds) {
					if (!trackId.StartsWith("spotify:track:")) {
						trackList.Add("spotify:track:" + trackId);
						continue;
					}
					trackList.Add(trackId);
				}
				var settingsData = "{\"uris\" : " + JsonConvert.SerializeObject(trackList) + "}";
				var response = _webClient.PutString(endpoint, settingsData);
				if (!String.IsNullOrEmpty(response)) {
					var json = JObject.Parse(response);
					if (json is { HasValues: true }) {
						return !String.IsNullOrEmpty((string)json["snapshot_id"]);
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Builds the body by hand, with a comma before every entry but the first: ids "a" and
		/// "spotify:track:b" give { "tracks": [{ "uri": "spotify:track:a" },{ "uri":
		/// "spotify:track:b" }] }, which is sent with DeleteString.
		/// </summary>
		public bool RemoveTracksFromPlaylist(string playlistId, IEnumerable<string> trackIds) {
			if (_authenticationManager.Authenticated) {
				var endpoint = EndpointRoot + "/playlists/" + playlistId + "/tracks";
				AddHeaders(new List<KeyValuePair<string, string>>() {
					new KeyValuePair<string, string>("Authorization", "Bearer " + _authenticationManager.AccessToken),
					new KeyValuePair<string, string>("Content-Type", "application/json")
				});
				var trackList = String.Empty;
				foreach (string trackId in trackIds) {
					if (trackList != String.Empty) {
						trackList += ",";
					}

					// Bare ids are turned into track URIs, and no escaping is done.
					var trackUri = trackId.StartsWith("spotify:track:") ? trackId : "spotify:track:" + trackId;
					trackList += "{ \"uri\": \"" + trackUri + "\" }";
				}
				var settingsData = "{ \"tracks\": [" + trackList + "] }";
				var response = _webClient.DeleteString(endpoint, settingsData);
				if (!String.IsNullOrEmpty(response)) {
					var json = JObject.Parse(response);
					if (json is { HasValues: true }) {
						return !String.IsNullOrEmpty((string)json["snapshot_id"]);
					}
				}
			}
			return false;
		}
		
		public bool ClearPlaylist(string playlistId) {
			return ReplaceTracksOnPlaylist(playlistId, new List<string>());
		}

		/// <summary>
		/// Returns the ids of tracks in the playlist from a single request, skipping entries with
		/// no track id. It returns null, not an empty list, when not authenticated or when the
		/// response is empty or has no values, so callers must tell the two cases apart.
		/// </summary>
		public List<string> GetPlaylistTracks(string playlistId) {
			if (_authenticationManager.Authenticated) {
				var trackIds = new List<string>();
				var endpoint = EndpointRoot + "/playlists/" + playlistId + "/tracks";
				AddHeaders(new List<KeyValuePair<string, string>>() {
					new KeyValuePair<string, string>("Authorization", "Bearer " + _authenticationManager.AccessToken)
				});
				var response = _webClient.DownloadString(endpoint);
				if (!String.IsNullOrEmpty(response)) {
					var json = JObject.Parse(response);
					if (json is { HasValues: true }) {
						foreach (var item in json.SelectTokens("$..items[*]")) {
							string id = (string)item.SelectToken("track.id");
							if (!String.IsNullOrEmpty(id)) {
								trackIds.Add(id);
							}
						}
						return trackIds;
					}
				}
			}
			return null;
		}
	}
}
