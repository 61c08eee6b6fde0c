using System.Reflection;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using APICommon;
using APICommon.Common;
using APICommon.Devices;
using APICommon.Login;
using APICommon.ThirdPartyAPI;
using Core;
using Core.WebDialog;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Sollavan.Tests
{
    /// <summary>
    /// ApplicationLogic as MainGUI creates it (EnvironmentSettings, the player and audio service), on a data folder of
    /// its own (XDG_DATA_HOME), with the messages it would show answered Yes and kept, and the web dialogs it opens kept.
    /// A new one stands for a new start of the program: the API login of an earlier one is forgotten.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        /// <summary>
        /// Kept so that Dispose can restore the variable for the tests that run after this one.
        /// </summary>
        private readonly string _previousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        public string DataHome { get; }
        public ApplicationLogic Logic { get; }
        public List<string> Messages { get; } = new List<string>();
        public List<WebDialogSpec> Dialogs { get; } = new List<WebDialogSpec>();

        public AppSession(string dataHome = null)
        {
            // A random folder name gives each session an empty data folder unless a caller passes
            // the folder in.
            DataHome = dataHome ?? Path.Combine(Path.GetTempPath(), "sollavan-job13-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
            // The path is never opened. DatabaseManager shares one connection per manager name, so
            // this only reaches the "DataAccessManager" connection that an earlier session or
            // fixture left open and closes it, and ApplicationLogic then opens its own store.
            var shared = new DatabaseManager(Path.Combine(DataHome, "unused.s3db"), "DataAccessManager");
            if (shared.DatabaseConnection != null)
            {
                shared.Cleanup();
            }
            // Clearing the static login flag and the proxy set by CoreFixture makes this session
            // behave like a new start of the program, and its requests go out directly rather than
            // to the closed port.
            SollavanApiLoginManager.IsLoggedIn = false;
            ContentFetcher.SetProxy(null);
            Logic = new ApplicationLogic((l, m) => { }, new EnvironmentSettings(), new WinMediaPlayer("WindowsMediaPlayer", 1), new WinAudioService());
            // Every message is answered Yes so that no job waits on a user. The text is stored as
            // "title: message", which is the form the tests assert on. The lock is there because
            // jobs raise the event from their own threads.
            Logic.ShowMessageEvent += (title, message, type, buttons) =>
            {
                lock (Messages) Messages.Add(title + ": " + message);
                return MessageResult.Yes;
            };
            Logic.OpenWebDialogEvent += Dialogs.Add;
        }

        /// <summary>Runs the call and waits until the background job it starts is over.</summary>
        public void RunJob(Action start)
        {
            start();
            // Polls every 100 ms for at most 300 rounds, which is about 30 seconds, and then
            // asserts that the job has finished rather than hanging the test.
            for (var i = 0; i < 300 && BackgroundJobManager.IsProcessing(false); i++) Thread.Sleep(100);
            Assert.False(BackgroundJobManager.IsProcessing(false));
        }

        /// <summary>Get Started with Email: the code the stand-in "e-mails" logs the program in.</summary>
        public bool LogInWithEmail(StandInFixture standIn, string email)
        {
            var loggedIn = false;
            // The handler stays subscribed. loggedIn ends up holding the result of the last login
            // that finished, which is the second job below.
            Logic.LoginWithEmailFinishedEvent += r => loggedIn = r;
            RunJob(() => Assert.True(Logic.GenerateLoginCodeFromEmailAddress(email)));
            RunJob(() => Assert.True(Logic.LoginWithEmailAddress(email, standIn.LastLoginCode(email))));
            return loggedIn;
        }

        public void Dispose()
        {
            // Turning AutoSync off stops its polling from running against a folder and a login
            // that the next test no longer uses.
            if (Logic.IsAutoSyncActive())
            {
                Logic.ToggleAutoSyncState();
            }
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _previousDataHome);
            SollavanApiLoginManager.IsLoggedIn = false;
        }
    }

    public static class StandInFixtureExtensions
    {
        public static string LastLoginCode(this StandInFixture standIn, string email)
        {
            // The e-mail address is escaped so that its dots match literally. Last() picks the
            // newest code sent to that address, and it throws if the console holds none.
            return Regex.Matches(standIn.Console.ToString(), Regex.Escape(email) + @": your temporary Sollavan login code is (\d+)").Cast<Match>().Last().Groups[1].Value;
        }
    }

    /// <summary>The account jobs: e-mail account, Facebook, Spotify and its Shortlist preview, devices, store credentials, AutoSync.</summary>
    [Collection("Core")]
    public class AccountJobTests : IClassFixture<StandInFixture>, IDisposable
    {
        /// <summary>
        /// The JSON goes in as the format argument, not in the format string, so its braces are not
        /// read as format items.
        /// </summary>
        private const string SpotifyPayloadPage = "<html><body><div id=\"payload\">{0}</div></body></html>";
        private readonly StandInFixture _standIn;

        /// <summary>
        /// The CoreFixture parameter makes xUnit create the collection's fixture before this class
        /// runs.
        /// </summary>
        public AccountJobTests(CoreFixture core, StandInFixture standIn)
        {
            _standIn = standIn;
        }

        /// <summary>Puts back what the program's start changed in Core's static state, for the other tests of the collection.</summary>
        public void Dispose()
        {
            // A new CoreFixture sets the proxy, the data store and the currency rates again,
            // undoing what ApplicationLogic's start changed.
            new CoreFixture();
        }

        private static string Email()
        {
            return "listener-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@listeners.example";
        }

        private string SpotifyPayload(AppSession app, string token)
        {
            var spec = app.Logic.GetWebDialogSpec(WebDialogActions.SpotifyLogin);
            // The page only counts as the result when it arrives at the redirect_uri of the
            // program's own Spotify login URL, so that URI is read back from the dialog spec.
            var redirect = HttpUtility.ParseQueryString(new Uri(spec.URL).Query)["redirect_uri"];
            // The URL and the page are joined with "\n" so that both travel as one string.
            // ConnectSpotify and the other callers split them again into element 0, the URL, and
            // element 1, the page.
            return redirect + "\n" + string.Format(SpotifyPayloadPage, "{\"AccessToken\":\"" + token + "\",\"RefreshToken\":\"refresh-" + token + "\",\"Expires\":3600}");
        }

        private AuthorisationProcessResult ConnectSpotify(AppSession app, string token)
        {
            var payload = SpotifyPayload(app, token).Split('\n');
            return app.Logic.ProcessSpotifyAuthorisationResult(payload[0], payload[1]);
        }

        [Fact]
        public void EmailLoginCodeLogsInAndTheAccountShows()
        {
            var email = Email();
            using (var app = new AppSession())
            {
                Assert.True(app.LogInWithEmail(_standIn, email));
                Assert.Equal(email, app.Logic.GetUserProfileEmailAddress());
                Assert.Equal(email.Split('@')[0], app.Logic.GetUserProfileFriendlyName());
                Assert.True(app.Logic.IsConnectedToEmailAccount(false));
            }
        }

        [Fact]
        public void WrongEmailCodeIsRefusedAndLoginsWaitAMinuteAfterIt()
        {
            var email = Email();
            using (var app = new AppSession())
            {
                var results = new List<bool>();
                app.Logic.LoginWithEmailFinishedEvent += results.Add;
                // The code is requested straight from the login manager, outside any job, so the
                // first job below is the wrong-code login itself.
                Assert.Equal(GenerateLoginCodeFromEmailResponse.New, SollavanApiLoginManager.GenerateLoginCodeFromEmail(email, app.Logic.GetAppInstanceID()));
                var code = _standIn.LastLoginCode(email);
                // The wrong code is chosen to differ from the real one: if the real code is
                // 111111, then 222222 is sent.
                app.RunJob(() => app.Logic.LoginWithEmailAddress(email, code == "111111" ? "222222" : "111111"));
                // The number of login requests is taken after the refused attempt. The assertion
                // below then shows that the correct code, sent within the minute, was refused
                // without another POST /Login.
                var loginsAsked = Regex.Matches(_standIn.Console.ToString(), "POST /Login").Count;
                app.RunJob(() => app.Logic.LoginWithEmailAddress(email, code));

                Assert.Equal(new[] { false, false }, results);
                Assert.Equal(loginsAsked, Regex.Matches(_standIn.Console.ToString(), "POST /Login").Count);
                Assert.False(app.Logic.IsConnectedToEmailAccount(false));
            }
        }

        [Fact]
        public void InvalidEmailIsRefusedBeforeAnythingIsSent()
        {
            using (var app = new AppSession())
            {
                var asked = Regex.Matches(_standIn.Console.ToString(), "GenerateLoginCode").Count;
                Assert.False(app.Logic.GenerateLoginCodeFromEmailAddress("listener@nowhere"));
                Assert.False(app.Logic.LoginWithEmailAddress("listener@listeners.example", " "));
                Assert.Equal(asked, Regex.Matches(_standIn.Console.ToString(), "GenerateLoginCode").Count);
            }
        }

        [Fact]
        public void FacebookLoginResultConnectsSharesAndDisconnects()
        {
            var token = "fb-" + Guid.NewGuid().ToString("N");
            _standIn.Server.Services.AddFacebookToken(token, "10" + token.GetHashCode(), "Maya Facebook", "maya.fb@listeners.example");
            using (var app = new AppSession())
            {
                Assert.Contains("facebook.com/dialog/oauth", app.Logic.GetWebDialogSpec(WebDialogActions.FacebookLogin).URL);
                // The argument is the address the Facebook login dialog ends on, and the token
                // travels in its fragment.
                Assert.True(app.Logic.LoginToFacebook("https://www.facebook.com/connect/login_success.html#access_token=" + token + "&expires_in=5183999"));

                Assert.True(app.Logic.IsConnectedToFacebook(false));
                Assert.True(SollavanApiLoginManager.IsLoggedIn);
                Assert.Equal("Maya Facebook", app.Logic.GetUserProfileFriendlyName());
                Assert.Equal(token, app.Logic.GetDataAccessManager().LoadFacebookState().AccessToken);
                Assert.Contains("Facebook connected: Sollavan has been connected to your Facebook account", app.Messages);

                var track = new DLL_Track("Low Tide", "Nadia Kerr", null, "Beatport", new[] { "House" }, DateTime.Today, "", "");
                track.AddSource("Beatport", "https://www.beatport.com/track/low-tide/1");
                app.Logic.ShareTrackOnFacebook(track);
                app.Logic.ShareApplicationOnFacebook();
                // The two share dialogs appear in call order, so Dialogs[0] belongs to the track
                // and its URL carries the track's Beatport link URL-encoded.
                Assert.Equal(2, app.Dialogs.Count);
                Assert.All(app.Dialogs, d => Assert.Equal(WebDialogActions.FacebookShare, d.Action));
                Assert.Contains(HttpUtility.UrlEncode("https://www.beatport.com/track/low-tide/1"), app.Dialogs[0].URL, StringComparison.OrdinalIgnoreCase);

                app.Logic.DisconnectFromFacebook();
                Assert.Equal(WebDialogActions.FacebookLogout, app.Dialogs.Last().Action);
                // Disconnecting opens a logout dialog, and feeding that dialog's URL back in is
                // what completes the disconnect.
                Assert.True(app.Logic.PerformFacebookDisconnect(app.Dialogs.Last().URL));
                Assert.False(app.Logic.IsConnectedToFacebook(false));
                Assert.Contains("Facebook disconnect: Sollavan has been disconnected from your Facebook account", app.Messages);
            }
        }

        [Fact]
        public void FacebookLoginWithoutEmailOrWithABadTokenIsRolledBack()
        {
            var token = "fb-" + Guid.NewGuid().ToString("N");
            // This account has a null e-mail address, so the first login is refused for lacking
            // one.
            _standIn.Server.Services.AddFacebookToken(token, "20" + token.GetHashCode(), "No Mail", null);
            using (var app = new AppSession())
            {
                Assert.False(app.Logic.LoginToFacebook("https://www.facebook.com/connect/login_success.html#access_token=" + token + "&expires_in=3600"));
                Assert.False(app.Logic.LoginToFacebook("https://www.facebook.com/connect/login_success.html#access_token=revoked&expires_in=3600"));
                Assert.False(app.Logic.LoginToFacebook("https://www.facebook.com/connect/login_success.html?error_reason=user_denied"));

                Assert.False(app.Logic.IsConnectedToFacebook(false));
                Assert.False(SollavanApiLoginManager.IsLoggedIn);
                Assert.Equal(3, app.Messages.Count);
                Assert.StartsWith("Login failed: Facebook login failed.\nEmail address is required", app.Messages[0]);
                Assert.StartsWith("Facebook access expired", app.Messages[1]);
                Assert.Equal("Login failed: Facebook login failed.\nPlease try again.", app.Messages[2]);
            }
        }

        [Fact]
        public void SpotifyAuthorisationConnectsThroughMeAndDisconnectClearsIt()
        {
            var user = "spot" + Guid.NewGuid().ToString("N").Substring(0, 6);
            _standIn.Server.Services.AddSpotifyToken("token-" + user, user);
            using (var app = new AppSession())
            {
                var result = ConnectSpotify(app, "token-" + user);

                Assert.True(result.Processed && result.Authorised);
                Assert.True(app.Logic.IsConnectedToSpotify(false));
                Assert.True(SollavanApiLoginManager.IsLoggedIn);
                Assert.Equal(user, app.Logic.GetUserProfileFriendlyName());
                Assert.Contains("login [Spotify] of [" + user + "@spotify.stand-in.example] accepted", _standIn.Console.ToString());

                app.Logic.DisconnectFromSpotify();
                Assert.False(app.Logic.IsConnectedToSpotify(false));
                Assert.Contains("Spotify disconnect: Sollavan has been disconnected from your Spotify account", app.Messages);
            }
        }

        [Fact]
        public void SpotifyPagesOtherThanTheRedirectAreIgnoredAndAnUnknownTokenFails()
        {
            using (var app = new AppSession())
            {
                var payload = SpotifyPayload(app, "token-nobody").Split('\n');
                // A page loaded from any other address is not processed, even when it carries the
                // payload.
                Assert.False(app.Logic.ProcessSpotifyAuthorisationResult("https://accounts.spotify.com/authorize", payload[1]).Processed);
                // The redirect address with a page that has no payload is not processed either.
                // Only the combination below counts.
                Assert.False(app.Logic.ProcessSpotifyAuthorisationResult(payload[0], "<html><body>Sorry</body></html>").Processed);

                // An unknown token is processed but not authorised, and it produces exactly one
                // message.
                var result = app.Logic.ProcessSpotifyAuthorisationResult(payload[0], payload[1]);
                Assert.True(result.Processed);
                Assert.False(result.Authorised);
                Assert.False(app.Logic.IsConnectedToSpotify(false));
                Assert.Equal("Connection failed: Spotify connection failed.\nPlease try again.", app.Messages.Single());
            }
        }

        [Fact]
        public void ShortlistIsPutOnTheSollavanPlaylistInSpotify()
        {
            var user = "spot" + Guid.NewGuid().ToString("N").Substring(0, 6);
            _standIn.Server.Services.AddSpotifyToken("token-" + user, user);
            using (var app = new AppSession())
            {
                Assert.True(ConnectSpotify(app, "token-" + user).Authorised);
                app.RunJob(() => app.Logic.GetPopularTracks(new List<string> { "Techno" }));
                // Four tracks are taken. Two are liked before the first preview and two after it,
                // to show that the second preview adds to the existing playlist.
                var liked = app.Logic.GetPlaylistArray().Take(4).ToList();
                liked.Take(2).ToList().ForEach(t => Assert.True(app.Logic.LikePlaylistTrack(t, false)));
                app.RunJob(app.Logic.PreviewShortlistInSpotify);
                // Tracks shortlisted later are added to the playlist; those already on it stay.
                liked.Skip(2).ToList().ForEach(t => Assert.True(app.Logic.LikePlaylistTrack(t, false)));
                app.RunJob(app.Logic.PreviewShortlistInSpotify);

                var playlists = SpotifyGet("/users/" + user + "/playlists", user)["items"];
                // Single() proves that the second preview reused the "Sollavan" playlist rather
                // than creating a second one.
                Assert.Equal("Sollavan", (string)playlists.Single()["name"]);
                var onPlaylist = SpotifyGet("/playlists/" + playlists[0]["id"] + "/tracks", user)["items"].Select(i => (string)i["track"]["id"]);
                var expected = liked.Select(t => _standIn.Server.Catalogue.Tracks.Single(c => c.Artist == t.Artist && c.FullTitle == t.Title))
                    .Where(c => _standIn.Server.Catalogue.Search("Spotify", c.Artist + " " + c.FullTitle).Contains(c)).Select(c => "4sv" + c.Id.ToString("D19"));
                // Without at least one expected id, the equality check below would pass on two
                // empty lists.
                Assert.NotEmpty(expected);
                // Both sides are sorted because the order of the playlist is not part of the
                // check.
                Assert.Equal(expected.OrderBy(i => i), onPlaylist.OrderBy(i => i));
            }
        }

        private JObject SpotifyGet(string path, string user)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.Authorization] = "Bearer token-" + user;
                return JObject.Parse(client.DownloadString(_standIn.Server.Root + "/api.spotify.com/v1" + path));
            }
        }

        [Fact]
        public void ProfileDevicesAreListedAndOneIsRemoved()
        {
            var email = Email();
            // Earlier tests' programs stay subscribed to ApiUtils' static devices event, and one that is gone would stop its
            // invocation before this program's handler: the program itself has only one.
            typeof(ApiUtils).GetField("GetAccountDevicesEndedEvent", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            using (var app = new AppSession())
            {
                var devices = new BlockingQueue();
                app.Logic.GetAccountDevicesEndedEvent += (code, list) => devices.Add(code, list);
                Assert.True(app.LogInWithEmail(_standIn, email));
                // A second installation is logged in to the same account directly through the
                // login manager, so the account ends up with two devices.
                var other = ApiUtils.GenerateUniqueApplicationInstanceId();
                SollavanApiLoginManager.GenerateLoginCodeFromEmail(email, other);
                SollavanApiLoginManager.LoginWithEmailAndTempLoginCode(email, _standIn.LastLoginCode(email), other, -1);

                app.Logic.GetAccountDevices();
                // Take(200) waits up to 20 seconds for the event and requires the code 200. The
                // ids are compared sorted because the order of the list is not fixed.
                Assert.Equal(new[] { app.Logic.GetAppInstanceID(), other }.OrderBy(i => i), devices.Take(200).Select(d => d.AppInstanceID).OrderBy(i => i));
                Assert.True(app.Logic.RemoveDeviceFromAccount(other));
                // Gone from the account: a second removal is refused.
                Assert.False(app.Logic.RemoveDeviceFromAccount(other));
            }
        }

        private class BlockingQueue
        {
            private readonly System.Collections.Concurrent.BlockingCollection<Tuple<int, List<ProfileDevicesDataModel>>> _answers = new System.Collections.Concurrent.BlockingCollection<Tuple<int, List<ProfileDevicesDataModel>>>();
            /// <summary>
            /// The handler may run on a job's thread, so answers pass through a BlockingCollection
            /// to the test's thread.
            /// </summary>
            public void Add(int code, List<ProfileDevicesDataModel> devices) => _answers.Add(Tuple.Create(code, devices));

            public List<ProfileDevicesDataModel> Take(int expectedCode, string which = "")
            {
                Tuple<int, List<ProfileDevicesDataModel>> answer;
                // TryTake gives up after 20 seconds. The optional text names which answer was
                // missing in the failure message.
                Assert.True(_answers.TryTake(out answer, 20000), which);
                Assert.Equal(expectedCode, answer.Item1);
                return answer.Item2;
            }
        }

        [Fact]
        public void DevicesNeedAnAccount()
        {
            using (var app = new AppSession())
            {
                var answered = false;
                // The session is not logged in. Neither call below should reach the server, and no
                // answer should arrive within the 500 ms wait.
                app.Logic.GetAccountDevicesEndedEvent += (code, list) => answered = true;
                app.Logic.GetAccountDevices();
                Assert.False(app.Logic.RemoveDeviceFromAccount(ApiUtils.GenerateUniqueApplicationInstanceId()));
                Thread.Sleep(500);
                Assert.False(answered);
            }
        }

        [Fact]
        public void SoundeoCredentialsAreStoredEncryptedUsedForItsLoginAndRemoved()
        {
            _standIn.Server.Stores.AddSoundeoAccount("maya-soundeo", "pw-Secret-13");
            using (var app = new AppSession())
            {
                Assert.Empty(app.Logic.GetManagedCredentialsData("SoundeoWeb").Username);
                app.Logic.UpdateManagedCredentials("SoundeoWeb", "maya-soundeo", "pw-Secret-13");
                Assert.Equal("maya-soundeo", app.Logic.GetManagedCredentialsData("SoundeoWeb").Username);
                // The raw database file is read as text. The password must not appear there in
                // plain form.
                Assert.DoesNotContain("pw-Secret-13", File.ReadAllText(Path.Combine(app.DataHome, "ZENRIVEXSollavan", "sollavan.s3db")));

                var soundeo = app.Logic.GetDatasourceManager().GetRegisteredDatasourceByName("Soundeo");
                Assert.NotEmpty(soundeo.GetTracksFromURL("https://soundeo.com/search?q=Nadia+Kerr&availableFilter=1", true, true).GetTracksFound());
                Assert.Contains("Soundeo: login of [maya-soundeo] accepted", _standIn.Console.ToString());

                app.Logic.RemoveManagedCredentials("SoundeoWeb");
                Assert.Empty(app.Logic.GetManagedCredentialsData("SoundeoWeb").Username);
            }
        }

        [Fact]
        public void ShortlistFollowAndIgnoreArriveOnTheOtherInstallation()
        {
            var email = Email();
            DLL_Track liked;
            using (var first = new AppSession())
            {
                Assert.True(first.LogInWithEmail(_standIn, email));
                // The AutoSync toggle's question is answered No here, as opposed to the Yes that
                // AppSession gives to shown messages.
                Assert.True(first.Logic.ToggleAutoSyncState(MessageResult.No));
                first.RunJob(() => first.Logic.GetPopularTracks(new List<string> { "House" }));
                liked = first.Logic.GetPlaylistArray().First();
                Assert.True(first.Logic.LikePlaylistTrack(liked, true));
                Assert.True(first.Logic.FollowArtist("Sol Navarro"));
                first.Logic.AddFilterAndFilterPlaylist(new TrackFilter(FilterKey.Label, "exclude", "Low Orbit", FilterType.Equals));
                SyncNow(first);
                // After the sync nothing local is left to upload, so the second installation can
                // see all three changes.
                Assert.False(first.Logic.AutoSyncLocalChangesExist());
            }

            // The new session has a new data folder and its login is cleared. The liked track, the
            // followed artist and the filter can therefore only arrive through AutoSync.
            using (var second = new AppSession())
            {
                Assert.True(second.LogInWithEmail(_standIn, email));
                Assert.False(SollavanApiLoginManager.IsPremium);
                Assert.True(second.Logic.ToggleAutoSyncState(MessageResult.No));
                SyncNow(second);

                Assert.Equal(new[] { liked.Artist + " - " + liked.Title }, second.Logic.GetShortlistArray().Select(t => t.Artist + " - " + t.Title));
                Assert.Equal(new[] { "Sol Navarro" }, second.Logic.GetFollowedArtists());
                Assert.Single(second.Logic.GetFilters(), f => f.Key == FilterKey.Label && f.Value == "Low Orbit");
            }
        }

        private static void SyncNow(AppSession app)
        {
            var finished = new ManualResetEventSlim();
            AutoSyncPollFinishedHandler handler = () => finished.Set();
            // handler.Invoke is a method group, so it converts to the delegate type of the static
            // event. The same conversion is removed in the finally block, so no handler stays on
            // the static event for later tests.
            ApplicationLogic.AutoSyncPollFinished += handler.Invoke;
            try
            {
                // Waits up to 10 seconds for a poll that is already running. Resetting the event
                // afterwards keeps that poll's finish from being taken for this one.
                for (var i = 0; i < 100 && app.Logic.AutoSyncPollInProgress(); i++) Thread.Sleep(100);
                finished.Reset();
                app.Logic.DoAutoSync();
                Assert.True(finished.Wait(20000));
            }
            finally
            {
                ApplicationLogic.AutoSyncPollFinished -= handler.Invoke;
            }
        }

        private delegate void AutoSyncPollFinishedHandler();

        [Fact]
        public void AutoSyncNeedsAnAccount()
        {
            using (var app = new AppSession())
            {
                Assert.False(app.Logic.ToggleAutoSyncState(MessageResult.No));
                // Without a login the toggle fails and shows exactly one message, which asks for
                // an account.
                Assert.StartsWith("Account Required for AutoSync", app.Messages.Single());
            }
        }
    }
}
