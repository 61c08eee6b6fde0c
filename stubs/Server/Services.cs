// Stand-ins for the other outside services: geo-IP, the exchange-rate feed, the update site, the chat service's
// REST API (sharing the SendBird stand-in's ChatStore), the Spotify Web API, the Facebook Graph API profile, the analytics collect endpoint, and the preview MP3s and cover images.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SendBird;

namespace StubServer
{
    public class Services
    {
        private const string SupportUserId = "sollavan-support";

        private readonly Server _server;
        private readonly object _lock = new object();
        private string _latestVersion;
        private byte[] _updatePackage;
        /// <summary>Spotify access token -> user id; user id -> its playlists (id -> name, track ids).</summary>
        private readonly Dictionary<string, string> _spotifyTokens = new Dictionary<string, string>();
        private readonly Dictionary<string, List<SpotifyPlaylist>> _spotifyPlaylists = new Dictionary<string, List<SpotifyPlaylist>>();
        /// <summary>Facebook access token -> the profile it reads: id, name, e-mail (null when not granted).</summary>
        private readonly Dictionary<string, string[]> _facebookTokens = new Dictionary<string, string[]>();

        private class SpotifyPlaylist
        {
            public string Id, Name, Description;
            public bool Public;
            public List<string> TrackIds = new List<string>();
        }

        public Services(Server server)
        {
            _server = server;
            _latestVersion = server.Catalogue.LatestVersion;
            ChatStore.ShareState(server.Root);
        }

        public void Register(Dictionary<string, Func<Request, bool>> hosts)
        {
            hosts["checkip.dyndns.org"] = CheckIp;
            hosts["api.ipinfodb.com"] = IpCountry;
            hosts["fxexchangerate.com"] = ExchangeRates;
            hosts["www.product-updates.example"] = Updates;
            hosts["api.sendbird.com"] = Chat;
            hosts["api.spotify.com"] = Spotify;
            hosts["graph.facebook.com"] = FacebookGraph;
            hosts["www.google-analytics.com"] = AnalyticsCollect;
        }

        /// <summary>Takes the analytics hits posted to /collect and answers as the collect endpoint does.</summary>
        private bool AnalyticsCollect(Request request)
        {
            // The real collect endpoint takes hits by GET as well as POST and answers with a tiny
            // GIF image. Here a GET falls through to the 404, and the GIF reply has an empty body.
            if (request.Method != "POST" || request.Path != "/collect")
            {
                return false;
            }

            request.Reply(200, "image/gif", new byte[0]);
            return true;
        }

        #region Media

        /// <summary>
        /// A real MP3 (MPEG-1 layer III, 32 kbit/s mono, silent frames) whose length follows the number in
        /// the file name: 20 to 39 seconds.
        /// </summary>
        public byte[] PreviewMp3(string path)
        {
            var seconds = 20 + Seed(path) % 20;
            const int frameLength = 104;
            var frames = seconds * 44100 / 1152;
            var mp3 = new byte[frames * frameLength];
            for (var i = 0; i < frames; i++)
            {
                mp3[i * frameLength] = 0xFF;
                mp3[i * frameLength + 1] = 0xFB;
                mp3[i * frameLength + 2] = 0x10;
                mp3[i * frameLength + 3] = 0xC4;
            }

            return mp3;
        }

        /// <summary>A small real JPEG in a colour that follows the number in the file name.</summary>
        public byte[] CoverJpeg(string path)
        {
            var seed = Seed(path);
            using (var bitmap = new Bitmap(60, 60))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var stream = new MemoryStream())
            {
                graphics.Clear(Color.FromArgb(40 + seed * 37 % 200, 40 + seed * 71 % 200, 40 + seed * 113 % 200));
                graphics.FillEllipse(Brushes.WhiteSmoke, 20, 20, 20, 20);
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }

        private static int Seed(string path)
        {
            var digits = new string(path.Where(char.IsDigit).ToArray());
            return digits.Length == 0 ? 0 : (int)(long.Parse(digits.Substring(Math.Max(0, digits.Length - 9))) % 1000);
        }

        #endregion

        #region Geo-IP, exchange rates, updates

        private bool CheckIp(Request request)
        {
            request.Reply(200, "text/html", "<html><head><title>Current IP Check</title></head><body>Current IP Address: " + request.Raw.RemoteEndPoint.Address + "</body></html>");
            return true;
        }

        private bool IpCountry(Request request)
        {
            var ip = request.Query["ip"] ?? "";
            var country = _server.Catalogue.Country(ip);
            request.Reply(200, "text/xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<Response><statusCode>" + (country == null ? "ERROR" : "OK") + "</statusCode><statusMessage>"
                                           + (country == null ? "Invalid IP address." : "") + "</statusMessage><ipAddress>" + WebUtility.HtmlEncode(ip) + "</ipAddress><countryCode>"
                                           + (country == null ? "-" : country[0]) + "</countryCode><countryName>" + (country == null ? "-" : country[1]) + "</countryName></Response>");
            return true;
        }

        /// <summary>The rates of every currency the catalogue knows against the base currency the host names.</summary>
        private bool ExchangeRates(Request request)
        {
            var baseCode = request.Host.Split('.')[0].ToUpperInvariant();
            var rates = _server.Catalogue.UsdRates;
            if (request.Path != "/rss.xml" || !rates.ContainsKey(baseCode))
            {
                return false;
            }

            var items = string.Concat(rates.Where(r => r.Key != baseCode).Select(r =>
                "<item><title>" + baseCode + "/" + r.Key + " (" + r.Key + ")</title><description>1 " + baseCode + " = "
                + (r.Value / rates[baseCode]).ToString("0.####", CultureInfo.InvariantCulture) + " " + r.Key + "</description><pubDate>"
                + DateTime.UtcNow.ToString("r") + "</pubDate></item>"));
            request.Reply(200, "application/rss+xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<rss version=\"2.0\"><channel><title>" + baseCode + " exchange rates</title>" + items + "</channel></rss>");
            return true;
        }

        private bool Updates(Request request)
        {
            lock (_lock)
            {
                if (request.Path == "/software/windows/latest.txt")
                {
                    request.Reply(200, "text/plain", _latestVersion);
                    return true;
                }

                if (request.Path == "/software/windows/full/Sollavan.exe" && _updatePackage != null)
                {
                    request.Reply(200, "application/octet-stream", _updatePackage);
                    return true;
                }
            }

            return false;
        }

        /// <summary>Publishes a newer version with its package file.</summary>
        public void PublishUpdate(string version, byte[] package)
        {
            lock (_lock)
            {
                _latestVersion = version;
                _updatePackage = package;
            }
        }

        #endregion

        #region Chat REST API (https://api.sendbird.com/v3)

        private bool Chat(Request request)
        {
            if (request.Raw.Headers["Api-Token"] == null)
            {
                return ChatError(request, 401, "Invalid API Token.", 400401);
            }

            var parts = request.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2 || parts[0] != "v3")
            {
                return false;
            }

            if (request.Method == "POST" && parts.Length == 2 && parts[1] == "users")
            {
                var body = JObject.Parse(request.BodyText());
                var created = ChatStore.CreateUser((string)body["user_id"], (string)body["nickname"]);
                return created == null ? ChatError(request, 400, "\"user_id\" violates a unique constraint.", 400202) : ChatReply(request, UserJson(created));
            }

            if (request.Method == "GET" && parts.Length == 3 && parts[1] == "users")
            {
                var user = ChatStore.GetUser(Uri.UnescapeDataString(parts[2]));
                return user == null ? ChatError(request, 400, "\"User\" not found.", 400201) : ChatReply(request, UserJson(user));
            }

            if (request.Method == "GET" && (parts.Length == 4 && parts[1] == "users" && parts[3] == "my_group_channels" || parts.Length == 2 && parts[1] == "group_channels"))
            {
                var userId = parts.Length == 4 ? Uri.UnescapeDataString(parts[2]) : null;
                return ChatReply(request, new
                {
                    channels = ChatStore.GetChannels(userId).Select(c => new
                    {
                        channel_url = c.Url,
                        name = c.Name,
                        unread_message_count = userId == null ? 0 : ChatStore.GetUnreadMessageCount(c.Url, userId),
                        member_count = c.MemberCount
                    })
                });
            }

            return false;
        }

        private static object UserJson(User user)
        {
            return new { user_id = user.UserId, nickname = user.Nickname, profile_url = "", is_online = user.ConnectionStatus == User.UserConnectionStatus.Online, last_seen_at = user.LastSeenAt };
        }

        private static bool ChatReply(Request request, object value)
        {
            request.Reply(200, "application/json; charset=utf8", JsonConvert.SerializeObject(value));
            return true;
        }

        private static bool ChatError(Request request, int status, string message, int code)
        {
            request.Reply(status, "application/json; charset=utf8", JsonConvert.SerializeObject(new { error = true, message, code }));
            return true;
        }

        /// <summary>Posts a reply as support into the user's conversation, opening one when the user has none.</summary>
        public void PostSupportReply(string userId, string message)
        {
            if (ChatStore.GetUser(SupportUserId) == null)
            {
                ChatStore.CreateUser(SupportUserId, "Sollavan Support");
            }

            var channel = ChatStore.GetChannels(userId).FirstOrDefault() ?? ChatStore.CreateChannel(new[] { userId, SupportUserId }, true, "Sollavan Support", null, null);
            if (channel.Members.All(m => m.UserId != SupportUserId))
            {
                channel = ChatStore.CreateChannel(new[] { userId, SupportUserId }, true, "Sollavan Support", null, null);
            }

            ChatStore.PostMessage(channel.Url, SupportUserId, message);
            _server.Log.WriteLine("Chat: support replied to [{0}]", userId);
        }

        #endregion

        #region Facebook Graph API (https://graph.facebook.com)

        /// <summary>Lets the access token read the profile of the Facebook user given (e-mail null: not granted).</summary>
        public void AddFacebookToken(string token, string id, string name, string email)
        {
            lock (_lock)
            {
                _facebookTokens[token] = new[] { id, name, email };
            }
        }

        private bool FacebookGraph(Request request)
        {
            // The real Graph API also serves versioned paths such as /v2.8/me. Here only the bare
            // /me matches, and a versioned path gets the 404.
            if (request.Path != "/me")
            {
                return false;
            }

            string[] profile;
            lock (_lock)
            {
                if (!_facebookTokens.TryGetValue(request.Query["access_token"] ?? "", out profile))
                {
                    request.Reply(400, "application/json; charset=utf-8", JsonConvert.SerializeObject(new { error = new { message = "Invalid OAuth access token.", type = "OAuthException", code = 190 } }));
                    return true;
                }
            }

            request.Reply(200, "application/json; charset=utf-8", JsonConvert.SerializeObject(new
            {
                id = profile[0], name = profile[1], email = profile[2],
                picture = new { data = new { url = "https://i.scdn.co/image/" + profile[0] + ".jpg" } }
            }, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            return true;
        }

        #endregion

        #region Spotify Web API (https://api.spotify.com/v1)

        /// <summary>Lets the access token act for the Spotify user (created with the given id when new).</summary>
        public void AddSpotifyToken(string token, string userId)
        {
            lock (_lock)
            {
                _spotifyTokens[token] = userId;
                if (!_spotifyPlaylists.ContainsKey(userId))
                {
                    _spotifyPlaylists[userId] = new List<SpotifyPlaylist>();
                }
            }
        }

        private bool Spotify(Request request)
        {
            var parts = request.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2 || parts[0] != "v1")
            {
                return false;
            }

            string userId;
            var authorization = request.Raw.Headers["Authorization"] ?? "";
            lock (_lock)
            {
                if (!authorization.StartsWith("Bearer ") || !_spotifyTokens.TryGetValue(authorization.Substring(7), out userId))
                {
                    return SpotifyReply(request, 401, new { error = new { status = 401, message = "Invalid access token" } });
                }

                var route = request.Method + " /" + string.Join("/", parts.Skip(1).Select((p, i) => i % 2 == 1 && parts[1] != "search" ? "{}" : p));
                switch (route)
                {
                    // The product level is fixed at premium and the e-mail is made up from the
                    // user id, whereas the real /me reports the account's own values.
                    case "GET /me":
                        return SpotifyReply(request, 200, new
                        {
                            id = userId, display_name = userId, email = userId + "@spotify.stand-in.example", product = "premium",
                            images = new[] { new { url = "https://i.scdn.co/image/" + Math.Abs(userId.GetHashCode()) + ".jpg" } }
                        });
                    case "GET /search":
                        var found = _server.Catalogue.Search("Spotify", request.Query["q"]);
                        return SpotifyReply(request, 200, new { tracks = new { total = found.Count, items = found.Select(SpotifyTrack) } });
                    // The real endpoint returns tracks as a plain array in the order of the ids,
                    // with null for unknown ids. Here tracks is an object with total and items,
                    // unknown ids are dropped, and the tracks come in catalogue order.
                    case "GET /tracks":
                        var ids = (request.Query["ids"] ?? "").Split(',');
                        var byId = _server.Catalogue.Tracks.Where(t => ids.Contains(SpotifyId(t))).ToList();
                        return SpotifyReply(request, 200, new { tracks = new { total = byId.Count, items = byId.Select(SpotifyTrack) } });
                    // The user id in the path is ignored: the token's own playlists are returned
                    // whichever user is named, unlike the real API, which lists the named user's
                    // playlists.
                    case "GET /users/{}/playlists":
                        return SpotifyReply(request, 200, new { items = _spotifyPlaylists[userId].Select(p => new { id = p.Id, name = p.Name, tracks = new { total = p.TrackIds.Count } }) });
                    // The path's user id is ignored and the playlist always goes to the token's
                    // user, whereas the real API refuses to create a playlist for another user.
                    case "POST /users/{}/playlists":
                        var settings = JObject.Parse(request.BodyText());
                        var playlist = new SpotifyPlaylist
                        {
                            Id = Guid.NewGuid().ToString("N").Substring(0, 22), Name = (string)settings["name"] ?? (string)settings["Name"],
                            Description = (string)settings["description"] ?? (string)settings["Description"], Public = ((bool?)settings["public"] ?? (bool?)settings["Public"]) ?? false
                        };
                        _spotifyPlaylists[userId].Add(playlist);
                        return SpotifyReply(request, 201, new { id = playlist.Id, name = playlist.Name, description = playlist.Description, @public = playlist.Public });
                }

                // Only playlists the token's user created here can be found. A playlist of another
                // user gives 404, though the real API lets any token read a public playlist's
                // tracks.
                var owned = parts.Length == 4 && parts[1] == "playlists" && parts[3] == "tracks" ? _spotifyPlaylists[userId].FirstOrDefault(p => p.Id == parts[2]) : null;
                if (owned == null)
                {
                    return SpotifyReply(request, 404, new { error = new { status = 404, message = "Not found." } });
                }

                switch (request.Method)
                {
                    case "GET":
                        return SpotifyReply(request, 200, new { items = owned.TrackIds.Select(id => new { track = new { id } }), total = owned.TrackIds.Count });
                    case "POST":
                        owned.TrackIds.AddRange(JArray.Parse(request.BodyText()).Select(u => ((string)u).Replace("spotify:track:", "")));
                        break;
                    case "PUT":
                        owned.TrackIds = ((JArray)JObject.Parse(request.BodyText())["uris"]).Select(u => ((string)u).Replace("spotify:track:", "")).ToList();
                        break;
                    case "DELETE":
                        var removed = ((JArray)JObject.Parse(request.BodyText())["tracks"]).Select(t => ((string)t["uri"]).Replace("spotify:track:", "")).ToList();
                        owned.TrackIds.RemoveAll(removed.Contains);
                        break;
                    default:
                        return false;
                }

                return SpotifyReply(request, 200, new { snapshot_id = Guid.NewGuid().ToString("N") });
            }
        }

        private static string SpotifyId(CatalogueTrack t)
        {
            return "4sv" + t.Id.ToString("D19");
        }

        private static object SpotifyTrack(CatalogueTrack t)
        {
            return new
            {
                id = SpotifyId(t),
                name = t.FullTitle,
                artists = new[] { new { name = t.Artist } },
                album = new { name = t.Release, release_date = t.Released.ToString("yyyy-MM-dd"), images = new[] { new { url = "https://i.scdn.co/image/" + t.Id + ".jpg" } } },
                preview_url = "https://p.scdn.co/mp3-preview/" + t.Id,
                external_urls = new { spotify = "https://open.spotify.com/track/" + SpotifyId(t) },
                uri = "spotify:track:" + SpotifyId(t)
            };
        }

        private static bool SpotifyReply(Request request, int status, object value)
        {
            request.Reply(status, "application/json; charset=utf-8", JsonConvert.SerializeObject(value));
            return true;
        }

        #endregion
    }
}
