// Stand-in for the product's API (https://api.sollavan.example): accounts and login codes, installation profiles,
// popular and chart tracks, more-by options, AutoSync, devices, carts, reports, fixes and datasource configs.
// State lives in memory for the life of the process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using APICommon;
using APICommon.ActionTracking;
using APICommon.AutoSync;
using APICommon.Common;
using APICommon.Data;
using APICommon.Devices;
using APICommon.InAppMessaging;
using APICommon.Login;
using APICommon.TrackDatasourceConfig;
using SollavanAPI;
using Action = APICommon.ActionTracking.Action;

namespace StubServer
{
    public class ProductApi
    {
        private const int TracksPerPage = 50;
        private const int AutoSyncQueueLimit = 10000;

        private class Account
        {
            public int ProfileId;
            public string Email, LoginKey, Code;
            public DateTime CodeIssued;
            public bool Premium, ExtendedPermissions;
        }

        private class Installation
        {
            public string Id, Platform, Version;
            public int ProfileId = -1, TimesUsed;
            public DateTime LastUsed;
            public ApplicationProfile Profile;
            public readonly List<Action> Actions = new List<Action>();
            public readonly List<InAppMessage> Messages = new List<InAppMessage>();
        }

        private class QueuedAction
        {
            public int ProfileId;
            public string From;
            public Action Action;
            public readonly HashSet<string> ConsumedBy = new HashSet<string>();
        }

        private readonly Server _server;
        private readonly object _lock = new object();
        private readonly Random _random = new Random();
        private readonly List<Account> _accounts = new List<Account>();
        private readonly Dictionary<string, Installation> _installations = new Dictionary<string, Installation>();
        private readonly List<QueuedAction> _autoSync = new List<QueuedAction>();
        private readonly List<TrackDatasourceConfig> _configs = new List<TrackDatasourceConfig>();
        private readonly Dictionary<string, byte[]> _fixes = new Dictionary<string, byte[]>();
        public readonly List<AddToStoreViaWebsiteCartData> Carts = new List<AddToStoreViaWebsiteCartData>();
        public readonly List<byte[]> Reports = new List<byte[]>();
        private long _lastActionId;

        public ProductApi(Server server)
        {
            _server = server;
        }

        public bool Handle(Request request)
        {
            _server.Log.WriteLine("Product API: {0} {1}", request.Method, request.Path);
            lock (_lock)
            {
                switch (request.Method + " " + request.Path)
                {
                    case "POST /TrackDatasourceConfig":
                        request.ReplyXml(NewConfigs(request.ReadXml<LocalTrackDatasourceConfigInfo>()));
                        return true;
                    case "PUT /ApplicationProfile":
                        request.ReplyXml(UpdateProfile(request.ReadXml<ApplicationProfile>()));
                        return true;
                    case "POST /GenerateLoginCode":
                        request.ReplyXml(GenerateLoginCode(request.ReadXml<SollavanGenerateLoginCodeFromEmailRequest>()));
                        return true;
                    case "POST /Login":
                        request.ReplyXml(Login(request.ReadXml<SollavanLoginData>()));
                        return true;
                    case "POST /PopularTracks":
                        var popular = request.ReadXml<GetPopularTracksRequest>();
                        request.ReplyXml(Page(PopularTracks(popular.Genres), popular.Offset));
                        return true;
                    case "POST /ChartTracks":
                        var chartTracks = request.ReadXml<GetChartTracksRequest>();
                        request.ReplyXml(Page(Charts(null).Where(c => chartTracks.Ids.Contains(c.Id)).SelectMany(c => c.Tracks).ToList(), chartTracks.Offset));
                        return true;
                    case "GET /ChartTracks":
                        var genres = request.Query["genres"];
                        request.ReplyXml(Charts(string.IsNullOrEmpty(genres) ? null : genres.Split(',')));
                        return true;
                    case "POST /MoreByOptions":
                        request.ReplyXml(MoreByOptions(request.ReadXml<GetUserTrackActionDataRequest>()));
                        return true;
                    case "POST /AutoSync":
                        request.ReplyXml(Push(request.ReadXml<SollavanAutoSyncPushData>()));
                        return true;
                    case "PUT /AutoSync":
                        request.ReplyXml(Pull(request.ReadXml<SollavanAutoSyncPullData>()));
                        return true;
                    case "DELETE /AutoSync":
                        request.ReplyXml(MarkConsumed(request.ReadXml<SollavanAutoSyncMarkConsumedData>()));
                        return true;
                    case "POST /Devices":
                        var devices = request.ReadXml<SollavanDevicesGetData>();
                        request.ReplyXml(_installations.Values.Where(i => i.ProfileId == devices.ProfileID).Select(i => new ProfileDevicesDataModel
                        {
                            AppInstanceID = i.Id, Platform = i.Platform, Version = i.Version, TimesUsed = i.TimesUsed, LastUsed = i.LastUsed
                        }).ToList());
                        return true;
                    case "DELETE /Devices":
                        var removal = request.ReadXml<SollavanDevicesRemoveData>();
                        Installation removed;
                        var found = _installations.TryGetValue(removal.ApplicationInstanceID ?? "", out removed) && removed.ProfileId == removal.ProfileID;
                        if (found)
                        {
                            removed.ProfileId = -1;
                        }

                        request.ReplyXml(found);
                        return true;
                    case "POST /CartData":
                        Carts.Add(request.ReadXml<AddToStoreViaWebsiteCartData>());
                        request.ReplyXml(new SendCrashReportResult { Successful = true, Message = "Cart received" });
                        return true;
                    case "POST /CrashReport":
                        Reports.Add(request.Body);
                        _server.Log.WriteLine("Product API: application report of {0} bytes stored", request.Body.Length);
                        request.ReplyXml(new SendCrashReportResult { Successful = request.Body.Length > 0, Message = request.Body.Length > 0 ? "Report received" : "Empty report" });
                        return true;
                    case "POST /ApplicationFix":
                        var code = request.ReadXml<ApplicationFixRequestData>().Code ?? "";
                        request.ReplyXml(_fixes.ContainsKey(code)
                            ? new GetApplicationFixResult { Successful = true, FixCode = 1, Data = ServerProductApiUrl("/ApplicationFix/" + Uri.EscapeDataString(code)) }
                            : new GetApplicationFixResult { Successful = false });
                        return true;
                }

                byte[] database;
                if (request.Method == "GET" && request.Path.StartsWith("/ApplicationFix/") && _fixes.TryGetValue(request.Path.Substring(16), out database))
                {
                    request.Reply(200, "application/octet-stream", database);
                    return true;
                }
            }

            return false;
        }

        private static string ServerProductApiUrl(string path)
        {
            return Server.ProductApiRoot + path;
        }

        #region Set up by a run

        public void SetAccountFlags(string email, bool premium, bool extendedPermissions)
        {
            lock (_lock)
            {
                var account = FindOrCreateAccount(email, null);
                account.Premium = premium;
                account.ExtendedPermissions = extendedPermissions;
            }
        }

        /// <summary>Each button is "text|target". The message goes out unread, with DateDisplayed left at its default.</summary>
        public void QueueInAppMessage(string installationId, string url, string[] buttons)
        {
            lock (_lock)
            {
                InstallationOf(installationId).Messages.Add(new InAppMessage
                {
                    MessageID = "stand-in-" + Guid.NewGuid().ToString("N"), MessageDate = DateTime.Now, MessageURL = url,
                    ActionButtons = (buttons ?? new string[0]).Select(b => b.Split(new[] { '|' }, 2)).Select(b => new InAppMessageActionButton(b[0], b.Length > 1 ? b[1] : "")).ToList()
                });
            }
        }

        public void AddDatasourceConfig(string xml)
        {
            lock (_lock)
            {
                var config = ApiUtils.DeserializeFromXml<TrackDatasourceConfig>(xml);
                _configs.RemoveAll(c => c.Name == config.Name);
                _configs.Add(config);
            }
        }

        public void AddFix(string code, byte[] database)
        {
            lock (_lock)
            {
                _fixes[code] = database;
            }
        }

        #endregion

        private List<TrackDatasourceConfig> NewConfigs(LocalTrackDatasourceConfigInfo local)
        {
            var version = local.GetApplicationVersion();
            return _configs.Where(c =>
            {
                long held;
                var newer = local.ConfigVersions == null || !local.ConfigVersions.TryGetValue(c.Name, out held) || c.ConfigurationVersion > held;
                return newer && (string.IsNullOrEmpty(c.CodeVersionRequired) || c.GetCodeVersionRequired() <= version);
            }).ToList();
        }

        private OperationResponse UpdateProfile(ApplicationProfile profile)
        {
            var installation = InstallationOf(profile.ApplicationInstanceId);
            installation.TimesUsed++;
            installation.LastUsed = DateTime.Now;
            installation.Platform = profile.Platform;
            installation.Version = profile.Version;
            profile.NoOfTimesUsed = installation.TimesUsed;
            installation.Profile = profile;
            if (profile.Actions != null)
            {
                installation.Actions.AddRange(profile.Actions);
            }

            var piggyback = new ProfileUpdatePiggybackResponse
            {
                RemoteAppProfile = profile,
                InAppMessages = installation.Messages.ToList()
            };
            installation.Messages.Clear();
            _server.Log.WriteLine("Product API: profile of [{0}] updated, used {1} times, {2} actions, {3} messages handed out",
                installation.Id, installation.TimesUsed, profile.Actions == null ? 0 : profile.Actions.Count, piggyback.InAppMessages.Count);
            return new OperationResponse(true, ApiUtils.SerializeToXml(piggyback), OperationResponseError.NoError);
        }

        private GenerateLoginCodeFromEmailResponse GenerateLoginCode(SollavanGenerateLoginCodeFromEmailRequest request)
        {
            if (string.IsNullOrEmpty(request.Email) || !Regex.IsMatch(request.Email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
            {
                return GenerateLoginCodeFromEmailResponse.Failed;
            }

            var installation = InstallationOf(request.ApplicationInstanceID);
            var tiedTo = _accounts.FirstOrDefault(a => a.ProfileId == installation.ProfileId);
            if (tiedTo != null && !string.Equals(tiedTo.Email, request.Email, StringComparison.OrdinalIgnoreCase))
            {
                return GenerateLoginCodeFromEmailResponse.ExistingDifferentEmail;
            }

            var isNew = FindAccount(request.Email) == null;
            var account = FindOrCreateAccount(request.Email, null);
            account.Code = _random.Next(100000, 1000000).ToString();
            account.CodeIssued = DateTime.Now;
            _server.Log.WriteLine("E-mail to {0}: your temporary Sollavan login code is {1}", account.Email, account.Code);
            return isNew ? GenerateLoginCodeFromEmailResponse.New : GenerateLoginCodeFromEmailResponse.ExistingSameEmail;
        }

        private SollavanLoginResponse Login(SollavanLoginData login)
        {
            var installation = InstallationOf(login.ApplicationInstanceID);
            Account account = null;
            switch (login.LoginType)
            {
                case "Email&TempCode":
                    account = FindAccount(login.Email);
                    if (account != null && (account.Code == null || account.Code != login.TempLoginCode
                                            || DateTime.Now - account.CodeIssued > TimeSpan.FromHours(CommonSettings.TemporaryLoginCodeValidDurationHours)))
                    {
                        account = null;
                    }

                    break;
                case "Email":
                    account = FindAccount(login.Email);
                    if (account != null && installation.ProfileId != account.ProfileId)
                    {
                        account = null;
                    }

                    break;
                default:
                    if (!string.IsNullOrEmpty(login.LoginType) && !string.IsNullOrEmpty(login.LoginID))
                    {
                        account = FindOrCreateAccount(login.Email, login.LoginType + ":" + login.LoginID);
                    }

                    break;
            }

            _server.Log.WriteLine("Product API: login [{0}] of [{1}] {2}", login.LoginType, login.Email ?? login.LoginID, account == null ? "refused" : "accepted");
            if (account == null)
            {
                return new SollavanLoginResponse { ProfileID = -1, Success = false };
            }

            installation.ProfileId = account.ProfileId;
            return new SollavanLoginResponse
            {
                ProfileID = account.ProfileId,
                Success = true,
                Premium = account.Premium,
                ExtendedPermissions = account.ExtendedPermissions,
                DisplayName = string.IsNullOrEmpty(login.Name) ? (account.Email ?? "").Split('@')[0] : login.Name,
                EmailAddress = account.Email
            };
        }

        private Account FindAccount(string email)
        {
            return _accounts.FirstOrDefault(a => a.Email != null && string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        private Account FindOrCreateAccount(string email, string loginKey)
        {
            var account = loginKey != null ? _accounts.FirstOrDefault(a => a.LoginKey == loginKey) : FindAccount(email);
            if (account == null)
            {
                account = new Account { ProfileId = _accounts.Count + 1, Email = email, LoginKey = loginKey };
                _accounts.Add(account);
            }

            return account;
        }

        private Installation InstallationOf(string id)
        {
            Installation installation;
            if (!_installations.TryGetValue(id ?? "", out installation))
            {
                installation = new Installation { Id = id ?? "" };
                _installations[installation.Id] = installation;
            }

            return installation;
        }

        #region Tracks

        /// <summary>The catalogue's tracks in the genres asked for (all for none), most shortlisted first.</summary>
        private List<DLL_Track> PopularTracks(List<string> genres)
        {
            var shortlisted = Shortlisted().GroupBy(t => t.Artist + "\n" + t.Title).ToDictionary(g => g.Key, g => g.Count());
            return _server.Catalogue.Tracks
                .Where(t => genres == null || genres.Count == 0 || genres.Any(g => SameGenre(g, t.Genre)))
                .Select(ToTrack)
                .OrderByDescending(t => shortlisted.ContainsKey(t.Artist + "\n" + t.Title) ? shortlisted[t.Artist + "\n" + t.Title] : 0)
                .ThenByDescending(t => t.ReleaseDate)
                .ToList();
        }

        private List<DJChart> Charts(IEnumerable<string> genres)
        {
            return _server.Catalogue.Charts
                .Where(c => genres == null || genres.Any(g => SameGenre(g, c.Genre)))
                .Select(c =>
                {
                    var chart = new DJChart(c.Id, c.Name, c.DJ, DateTime.Today.AddDays(-c.Age), new List<string> { c.Genre });
                    chart.AddTracks(c.TrackIds.Select(_server.Catalogue.Track).Where(t => t != null).Select(ToTrack).ToList());
                    return chart;
                }).ToList();
        }

        /// <summary>Letters only, with "&amp;" read as "and": "Drum and Bass" is "Drum &amp; Bass".</summary>
        private static bool SameGenre(string a, string b)
        {
            Func<string, string> key = g => Regex.Replace((g ?? "").Replace("&", "and"), "[^A-Za-z]", "");
            return key(a).Equals(key(b), StringComparison.OrdinalIgnoreCase);
        }

        private static GetTracksResponse Page(List<DLL_Track> tracks, int offset)
        {
            return new GetTracksResponse
            {
                Tracks = tracks.Skip(Math.Max(0, offset)).Take(TracksPerPage).ToList(),
                TotalTracks = tracks.Count,
                Offset = offset
            };
        }

        /// <summary>A catalogue track as the product's server hands it out: with the store it was charted from.</summary>
        private DLL_Track ToTrack(CatalogueTrack t)
        {
            var track = Stores.ToTrack(t, "Beatport", _server.Stores.TrackUrl("Beatport", t), _server.Stores.PreviewUrl("Beatport", t), _server.Stores.CoverUrl("Beatport", t));
            track.AddPrice(new DLL_TrackPrice("Beatport", "USD", (double)t.Price, "320 MP3", t.Id.ToString()));
            return track;
        }

        /// <summary>The tracks the installations have shortlisted (with the date) or bought, as their actions say.</summary>
        private IEnumerable<DLL_Track> Shortlisted()
        {
            return _installations.Values.SelectMany(i => i.Actions).Where(a => a.Code == ActionCode.AddToShortlist).Select(a => a.Data).OfType<DLL_Track>();
        }

        private List<UserShortlistedTrackActionData> MoreByOptions(GetUserTrackActionDataRequest request)
        {
            var purchased = string.Equals(request.SourceType, "purchased", StringComparison.OrdinalIgnoreCase);
            var options = new List<UserShortlistedTrackActionData>();
            foreach (var action in InstallationOf(request.AppInstanceID).Actions)
            {
                var tracks = new List<DLL_Track>();
                if (!purchased && action.Code == ActionCode.AddToShortlist && action.Data is DLL_Track)
                {
                    tracks.Add((DLL_Track)action.Data);
                }
                else if (purchased && action.Code == ActionCode.AddToStoreCart && action.Data is AddToStoreCartData)
                {
                    tracks.AddRange(((AddToStoreCartData)action.Data).Tracks);
                }
                else if (purchased && action.Code == ActionCode.AddToSollavanCart && action.Data is List<DLL_Track>)
                {
                    tracks.AddRange((List<DLL_Track>)action.Data);
                }

                options.AddRange(tracks
                    .Where(t => !string.IsNullOrEmpty(request.DataType == "PublishingLabel" ? t.PublishingLabel : t.Artist))
                    .Select(t => new UserShortlistedTrackActionData { DateShortlisted = action.Date, ShortlistedTrack = t }));
            }

            return options;
        }

        #endregion

        #region AutoSync

        private SollavanAutoSyncPushResponse Push(SollavanAutoSyncPushData push)
        {
            var response = new SollavanAutoSyncPushResponse { ResultCode = AutoSyncPushResultCode.Success, PushedActionIds = new List<long>() };
            foreach (var action in push.Actions ?? new List<Action>())
            {
                if (_autoSync.Count(q => q.ProfileId == push.ProfileID && q.ConsumedBy.Count == 0) >= AutoSyncQueueLimit)
                {
                    response.ResultCode = AutoSyncPushResultCode.QueueFull;
                    break;
                }

                var localId = action.ID;
                action.ID = ++_lastActionId;
                _autoSync.Add(new QueuedAction { ProfileId = push.ProfileID, From = push.ApplicationInstanceID, Action = action });
                response.PushedActionIds.Add(localId);
            }

            _server.Log.WriteLine("Product API: AutoSync push of {0} actions for profile {1}", response.PushedActionIds.Count, push.ProfileID);
            return response;
        }

        private List<Action> Pull(SollavanAutoSyncPullData pull)
        {
            return _autoSync.Where(q => q.ProfileId == pull.ProfileID && q.From != pull.ApplicationInstanceID && !q.ConsumedBy.Contains(pull.ApplicationInstanceID))
                .Select(q => q.Action).ToList();
        }

        private bool MarkConsumed(SollavanAutoSyncMarkConsumedData consumed)
        {
            var marked = false;
            foreach (var queued in _autoSync.Where(q => q.ProfileId == consumed.ProfileID && consumed.ActionIds.Contains(q.Action.ID)))
            {
                marked |= queued.ConsumedBy.Add(consumed.ApplicationInstanceID);
            }

            return marked;
        }

        #endregion
    }
}
