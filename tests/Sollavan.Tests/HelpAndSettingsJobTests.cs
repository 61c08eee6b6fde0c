/*
 * Drives the Help and Settings features through ApplicationLogic against a fresh data folder and
 * the local server held in _standIn. Start closes any open database, clears the proxy, builds a
 * new ApplicationLogic and saves its settings, so a second Start acts as a restart that reads back
 * what was saved. ControlPost queues in-app messages, fix databases and update versions on that
 * server before the program asks for them. WaitForJob and WaitFor bound the wait for background
 * jobs and events. Dispose undoes the process-wide proxy and server-root changes so later tests in
 * the "Core" collection start clean.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using APICommon;
using APICommon.ActionTracking;
using APICommon.Common;
using Core;
using Core.InAppMessaging;
using Core.WebDialog;
using log4net;
using Xunit;
using Action = APICommon.ActionTracking.Action;

namespace Sollavan.Tests
{
    /// <summary>
    /// The Help and Settings jobs (general and network settings, chat, in-app messages, apply fix,
    /// what's new, updates, app report, web dialogs, web pages, debug mode) through
    /// ApplicationLogic as MainGUI creates it: Sollavan.EnvironmentSettings on a fresh data folder
    /// (XDG_DATA_HOME), the program's media player and audio service, and
    /// the stand-in server for the product API, the update site and the chat service.
    /// </summary>
    [Collection("Core")]
    public class HelpAndSettingsJobTests : IClassFixture<StandInFixture>, IDisposable
    {
        private readonly StandInFixture _standIn;
        private readonly JobFolder _folder = new JobFolder("helpsettings");
        /// <summary>
        /// Set by Start and null before the first Start, so Shut does nothing until a database
        /// exists.
        /// </summary>
        private string _database;

        public HelpAndSettingsJobTests(CoreFixture core, StandInFixture standIn)
        {
            _standIn = standIn;
        }

        public void Dispose()
        {
            // Shut runs first so the database is cleaned up before the folder is disposed.
            Shut();
            _folder.Dispose();
            // Resets the proxy and points ApiUtils back at the server root, undoing the proxy
            // test's SetStandInRoot(null) for later tests.
            ApiUtils.SetProxy(null);
            ApiUtils.SetStandInRoot(_standIn.Server.Root);
        }

        /// <summary>Starts the program's logic on the data folder, as MainGUI's constructor does; the settings are saved, as MainGUIShown's what's-new check does.</summary>
        private ApplicationLogic Start(bool debug = false)
        {
            // Closes the previous instance's database first, since the new instance opens the same
            // file.
            Shut();
            var environment = new EnvironmentSettings();
            _database = Path.Combine(environment.ApplicationDataPath, "sollavan.s3db");
            // Clears a proxy left by an earlier instance before the constructor makes its first
            // requests.
            ContentFetcher.SetProxy(null);
            var app = new ApplicationLogic((logic, message) => { }, environment, new WinMediaPlayer("WindowsMediaPlayer", 1), new WinAudioService(), debug, true);
            app.SaveApplicationSettings();
            return app;
        }

        private void Shut()
        {
            // Builds a manager keyed by the database path and cleans up only when it has a
            // connection.
            var manager = _database == null ? null : new DatabaseManager(_database, "DataAccessManager" + _database);
            if (manager != null && manager.DatabaseConnection != null)
            {
                manager.Cleanup();
            }
        }

        private static void WaitForJob()
        {
            // Waits up to one minute for the current background job; with no active job it returns
            // at once.
            BackgroundJobManager.ActiveJob?.Join(TimeSpan.FromMinutes(1));
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls up to 100 times at 100 ms, about 10 seconds. It returns quietly on timeout and
            // leaves the following assertion to fail.
            for (var i = 0; i < 100 && !condition(); i++) Thread.Sleep(100);
        }

        private string ControlPost(string what, byte[] body)
        {
            using (var client = new WebClient())
            {
                // A null body is sent as an empty upload.
                return Encoding.UTF8.GetString(client.UploadData(_standIn.Server.Root + "/standin.local/" + what, body ?? new byte[0]));
            }
        }

        [Fact]
        public void GeneralSettingsAreSavedAndAppliedAfterARestart()
        {
            var app = Start();
            var settings = app.GetApplicationSettings();
            settings.iFastPreviewSeconds = 17;
            settings.bMediaPlayerSkipTracksBySameArtist = true;
            settings.CurrencyCode = "EUR";
            settings.MoveFileLocationAfterTagging = "/music/tagged";
            app.SetPreferredMusicFormat("lossy");
            app.UpdateFastListenInterval(app.GetFastListenSkipDelay() * 1000);
            app.RecalculatePlaylistSkipBuffer();
            app.SetupGeoLocation();
            app.RefreshExchangeRates();

            // A restart reads the saved file, so each value below must have been saved and not
            // just held in memory.
            var saved = Start().GetApplicationSettings();
            Assert.Equal(17, saved.iFastPreviewSeconds);
            Assert.True(saved.bMediaPlayerSkipTracksBySameArtist);
            // "lossy" is expected to clear the lossless preference.
            Assert.False(saved.bPreferredFormatIsLossless);
            Assert.Equal("EUR", saved.CurrencyCode);
            Assert.Equal("/music/tagged", saved.MoveFileLocationAfterTagging);
            // After RefreshExchangeRates, converting 10 GBP to EUR should no longer give 10.
            Assert.NotEqual(10, CurrencyManager.ConvertPriceToCurrency(10, "GBP", "EUR"));
        }

        [Fact]
        public void TheProxySettingSendsTheProgramsRequestsThroughTheProxy()
        {
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            var requests = new List<string>();
            var serving = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        using (var client = proxy.AcceptTcpClient())
                        using (var stream = client.GetStream())
                        {
                            var reader = new StreamReader(stream, Encoding.ASCII);
                            var head = new StringBuilder();
                            // Reads header lines up to the blank line that ends the request head;
                            // no body is read.
                            for (var line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine()) head.AppendLine(line);
                            lock (requests) requests.Add(head.ToString());
                            var reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: 7\r\nConnection: close\r\n\r\n1.0.0.0");
                            stream.Write(reply, 0, reply.Length);
                        }
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true };
            serving.Start();
            try
            {
                var app = Start();
                var settings = app.GetApplicationSettings();
                var address = "127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port;
                settings.UseProxy = true;
                settings.ProxyAddress = address;
                settings.ProxyUsername = "proxyuser";
                settings.ProxyPassword = "secret";
                app.SaveApplicationSettings();
                app.SetupProxy();
                Assert.Equal("http://" + address, app.GetApplicationSettings().ProxyAddress);
                // With the root cleared, the request goes to its real host name and has to pass
                // through the proxy to be counted.
                ApiUtils.SetStandInRoot(null);
                ApiUtils.SendGetRestRequest("http://www.product-updates.example/software/windows/latest.txt", "", "text/plain", new Dictionary<string, string>());

                // The root is restored only while the restarted instance starts up, then cleared
                // again for the update check. The second request therefore proves the restart
                // loaded the saved proxy.
                ApiUtils.SetStandInRoot(_standIn.Server.Root);
                app = Start();
                ApiUtils.SetStandInRoot(null);
                Assert.False(app.CheckForUpdates());

                lock (requests)
                {
                    Assert.Equal(2, requests.Count);
                    Assert.All(requests, r => Assert.StartsWith("GET http://www.product-updates.example/software/windows/latest.txt", r));
                }
            }
            finally
            {
                proxy.Stop();
            }
        }

        [Fact]
        public void ChatShowsForAnExistingChatUserSendsWithinTheLimitsAndLoadsTheSupportReply()
        {
            var app = Start();
            Assert.True(string.IsNullOrEmpty(app.GetChatUserID()));
            Assert.True(ChatManager.CreateUser(ApplicationLogic.ApplicationInstanceId));
            // The user created above has to survive a restart and be derived from the instance id.
            var userId = Start().GetChatUserID();
            Assert.Equal(ChatManager.GetSafeUserId(ApplicationLogic.ApplicationInstanceId), userId);
            // Posted before connecting, so this reply can only arrive through the message history.
            _standIn.Server.Services.PostSupportReply(userId, "Hello from support");

            var history = new List<ChatMessage>();
            ChatManager.MessageHistoryRequestFinishedEventHandler onHistory = messages => { lock (history) history.AddRange(messages); };
            // Binding to the user's own channel on connect lets the later reply arrive as a live
            // message.
            ChatManager.ChatClientConnectionFinishedEventHandler onConnected = (user, other) => ChatManager.BindToMyChannel();
            var received = new List<string>();
            ChatManager.MessageReceivedEventHandler onReceived = message => { lock (received) received.Add(message.MessageContent); };
            // Handlers are attached before Init so no event fired during connection is missed.
            ChatManager.MessageHistoryRequestFinishedEvent += onHistory;
            ChatManager.ChatClientConnectionFinishedEvent += onConnected;
            ChatManager.MessageReceivedEvent += onReceived;
            ChatManager.Init(userId);
            try
            {
                WaitFor(() => ChatManager.Connected);
                Assert.True(ChatManager.RequestMessageHistory());
                WaitFor(() => { lock (history) return history.Count > 0; });
                lock (history) Assert.Contains(history, m => m.MessageContent == "Hello from support");

                // Whitespace only and 1001 characters are both refused. Four messages in a row are
                // accepted and the fifth is refused.
                Assert.False(ChatManager.SendMessage("   "));
                Assert.False(ChatManager.SendMessage(new string('x', 1001)));
                Assert.All(Enumerable.Range(1, 4), i => Assert.True(ChatManager.SendMessage("Message " + i)));
                Assert.False(ChatManager.SendMessage("One too many"));

                // A reply while connected arrives at once.
                _standIn.Server.Services.PostSupportReply(userId, "How can we help?");
                WaitFor(() => { lock (received) return received.Contains("How can we help?"); });
                lock (received) Assert.Contains("How can we help?", received);
            }
            finally
            {
                // The events are static, so the handlers are removed to keep them from firing in
                // later tests.
                ChatManager.MessageHistoryRequestFinishedEvent -= onHistory;
                ChatManager.ChatClientConnectionFinishedEvent -= onConnected;
                ChatManager.MessageReceivedEvent -= onReceived;
                ChatManager.Cleanup();
                // The send limits are kept for the process; later chat tests start without these sends.
                ((List<DateTime>)typeof(ChatManager).GetField("MessageSendTimes", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            }
        }

        [Fact]
        public void AQueuedInAppMessageArrivesAtStartAndReadingItIsRecorded()
        {
            Start();
            var instance = ApplicationLogic.ApplicationInstanceId;
            // Queues two messages for this instance. The first carries one button given as text
            // and target joined by '|'.
            ControlPost("inappmessage?instance=" + instance + "&url=" + Uri.EscapeDataString("http://www.sollavan.example/InAppMessaging/Promo.html")
                        + "&button=" + Uri.EscapeDataString("See the Podcast|www.sollavan.example/Podcast"), null);
            ControlPost("inappmessage?instance=" + instance + "&url=" + Uri.EscapeDataString("http://www.sollavan.example/InAppMessaging/News.html"), null);

            // The restart picks up the queued messages, and the first one queued is shown first.
            var app = Start();
            var message = app.GetInAppMessage();
            Assert.Equal("http://www.sollavan.example/InAppMessaging/Promo.html", message.MessageURL);
            app.MarkInAppMessageActionTaken(message, message.ActionButtons.Single().Text);

            // Exactly one fresh InAppMessageRead action is expected, recording the message id and
            // the pressed button's text.
            var read = (ActionInAppMessageRead)Assert.Single(new DataAccessManager(_database).GetActions(ActionCode.InAppMessageRead, ActionStatus.Fresh));
            Assert.Equal(message.MessageID, ((APICommon.InAppMessaging.InAppMessage)read.Data).MessageID);
            Assert.Equal("See the Podcast", read.ActionTaken);

            // Reading one message leaves the other queued for the next start.
            var restarted = Start();
            var next = restarted.GetInAppMessage();
            Assert.Equal("http://www.sollavan.example/InAppMessaging/News.html", next.MessageURL);
            restarted.MarkInAppMessageRead(next);
        }

        [Fact]
        public void AFixCodeReplacesADatabaseThatFailedToInitialise()
        {
            // Starts once to create a working database, closes it and keeps its bytes as the
            // replacement.
            Start();
            Shut();
            var fixDatabase = File.ReadAllBytes(_database);
            // 4096 '#' bytes overwrite the file so the next start cannot open it as a database.
            File.WriteAllBytes(_database, Encoding.ASCII.GetBytes(new string('#', 4096)));
            // Registers the saved good database under this code on the server.
            ControlPost("fix?code=FIX-123456", fixDatabase);
            // As in a process that starts on this file: no data store has been initialised yet.
            typeof(DataAccessManager).GetProperty("IsInitialised", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);

            var app = Start();
            Assert.False(ApplicationLogic.DataAccessIsInitialised);
            // "FIX12" is expected to fail the local code format check.
            Assert.False(CommonHelper.ApplicationFixCodeValid("FIX12"));
            var progress = new List<string>();
            app.FixActionEvent += (code, message) => { lock (progress) progress.Add(message.Trim()); };

            // ApplyFix returns true for an unknown code too; its outcome shows only in the
            // progress messages, and the file stays corrupt.
            Assert.True(app.ApplyFix("FIX-UNKNOWN"));
            WaitForJob();
            lock (progress) Assert.Contains("Fix not available.", progress);
            Assert.NotEqual(fixDatabase, File.ReadAllBytes(_database));

            // The known code downloads the saved database and writes it over the corrupt file byte
            // for byte.
            Assert.True(app.ApplyFix("FIX-123456"));
            WaitForJob();
            lock (progress) Assert.Contains("Database replaced, please restart Sollavan.", progress);
            Assert.Equal(fixDatabase, File.ReadAllBytes(_database));
        }

        [Fact]
        public void WhatsNewShowsOnceAfterAVersionChangeAndAlwaysAsReleaseNotes()
        {
            var app = Start();
            // A first run shows no what's-new text.
            Assert.Equal("", app.GetWhatsNewText(false, true));
            var settings = app.GetApplicationSettings();
            settings.bApplicationHasRunBefore = true;
            settings.LastActiveVersion = "1.0.0.0";

            var whatsNew = app.GetWhatsNewText(true, true);
            Assert.Contains("What's new", whatsNew, StringComparison.OrdinalIgnoreCase);
            Assert.Equal("1.0.0.0", app.GetApplicationSettings().PreviousVersion);
            Assert.Equal("", app.GetWhatsNewText(true, true));
            Assert.Equal(whatsNew, app.GetWhatsNewText(true, false));
        }

        [Fact]
        public void ANewerVersionIsAnnouncedAndItsPackageDownloadedToTheTempFolder()
        {
            var package = Encoding.ASCII.GetBytes("MZ stand-in installer");
            ControlPost("update?version=99.0.0.0", package);
            try
            {
                var app = Start();
                var announced = false;
                byte[] saved = null;
                var downloaded = new ManualResetEventSlim();
                app.NotifyUserOfUpdateEvent += () => announced = true;
                // Read at once: the temp folder is shared, and a program starting elsewhere deletes an old package.
                app.DownloadCompleteEvent += () => { saved = File.ReadAllBytes(new EnvironmentSettings().TempAppUpdateFilePath); downloaded.Set(); };

                Assert.True(app.CheckForUpdates());
                Assert.True(announced);
                // Waits up to 30 seconds for the download event; the saved bytes must equal the
                // posted package.
                Assert.True(downloaded.Wait(TimeSpan.FromSeconds(30)));
                Assert.Equal(package, saved);
                BackgroundJobManager.FinishJob();
            }
            finally
            {
                ControlPost("update?version=1.0.0.0", null);
            }
        }

        [Fact]
        public void AnAppReportIsSentToTheProductApiAndItsFileRemoved()
        {
            var app = Start();
            var reportsBefore = _standIn.Server.ProductApi.Reports.Count;
            // A malformed address is refused, and so is the 9-character description. The
            // 20-character one is accepted, so the length limit lies between those two.
            Assert.False(app.SufficientApplicationReportContextInfo("not-an-address", "The playlist stopped loading"));
            Assert.False(app.SufficientApplicationReportContextInfo("dj@listener.example", "too short"));
            Assert.True(app.SufficientApplicationReportContextInfo("dj@listener.example", "The playlist stopped"));

            var result = app.SendApplicationReport("dj@listener.example", "The playlist stopped loading");

            Assert.True(result.Successful);
            Assert.Equal(reportsBefore + 1, _standIn.Server.ProductApi.Reports.Count);
            // The report is a zip holding Report.txt, which has to name the running code version.
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(new MemoryStream(_standIn.Server.ProductApi.Reports.Last())))
            using (var report = new StreamReader(zip.GetInputStream(zip.GetEntry("Report.txt"))))
                Assert.Contains("Version: " + ApplicationLogic.GetCodeVersion(), report.ReadToEnd());
            // No report file may be left in the report folder after sending.
            Assert.Empty(Directory.GetFiles(new EnvironmentSettings().ApplicationReportPath, "ThApplicationReport*"));
        }

        [Fact]
        public void FeedbackAndNewsletterOpenTheirWebDialogsForThisInstallation()
        {
            var app = Start();
            var specs = new List<WebDialogSpec>();
            // Each WebDialogSpec raised is collected in the order the dialogs are opened.
            app.OpenWebDialogEvent += specs.Add;

            app.OpenSendFeedbackDialog();
            app.OpenNewsletterSignupDialog();

            Assert.Equal(new[] { WebDialogActions.SendFeedback, WebDialogActions.NewsletterSignup }, specs.Select(s => s.Action).ToArray());
            Assert.Equal("http://www.sollavan.example/GetFeedback", specs[0].URL);
            Assert.Equal("http://www.sollavan.example/NewsletterSignup", specs[1].URL);
            // Both dialogs post this installation's instance id.
            Assert.All(specs, s => Assert.Equal("AppInstanceID=" + ApplicationLogic.ApplicationInstanceId, s.PostData));
            // Opening the dialog sends no feedback, so none counts as recent.
            Assert.False(app.FeedbackSentRecently());
        }

        [Fact]
        public void WebPagesAndSeeItOnAndFindItOnLinksAreBuiltForTheTrack()
        {
            var app = Start();
            var track = new DLL_Track("Low Tide (Original Mix)", "Nadia Kerr", "", "Harbour Sound", new[] { "House" }, DateTime.Today, "http://previews.example/1.mp3", "");
            track.AddSource("Beatport", "https://www.beatport.com/track/low-tide/100001");

            Assert.StartsWith("https://www.beatport.com/track/low-tide/100001", app.BuildSeeItOnURL(track.Sources[0]));
            // The search query is the artist, a space and the title, URL-encoded with %20 for
            // spaces and %28/%29 for the brackets.
            Assert.Equal("http://soundcloud.com/search?q=Nadia%20Kerr%20Low%20Tide%20%28Original%20Mix%29", app.GetCustomFindItOnLinks()[0].GetURL(track));
            Assert.Contains(app.GetFindFriendlyDatasources(), d => d.BuildFindItOnURL(track).Contains("Low%20Tide"));
            // Each page link only has to be a well-formed absolute URI.
            Assert.All(new[] { app.GetSupportPageUrl(), app.GetPrivacyPolicyPageUrl(), app.GetTermsAndConditionsPageUrl() }, url => Assert.True(Uri.IsWellFormedUriString(url, UriKind.Absolute)));
        }

        [Fact]
        public void DebugModeFromTheStartArgumentAndTheMenuSwitchesTheLogLevel()
        {
            var app = Start(debug: true);
            Assert.True(app.DebuggingModeEnabled());
            // The debug start argument sets every log4net repository to DEBUG.
            Assert.All(LogManager.GetAllRepositories(), r => Assert.Equal("DEBUG", r.Threshold.Name));

            // Toggling off is expected to lower every repository to INFO and disable debug output
            // on this class's logger.
            app.SetDebugging(!app.DebuggingModeEnabled());

            Assert.False(app.DebuggingModeEnabled());
            Assert.All(LogManager.GetAllRepositories(), r => Assert.Equal("INFO", r.Threshold.Name));
            Assert.False(LogManager.GetLogger(typeof(ApplicationLogic)).IsDebugEnabled);
        }

        [Fact]
        public void CancelStopsARunningJobBeforeItFetches()
        {
            var app = Start();

            app.GetLatestTracks(90);
            // Marked to stop straight after the job starts, so the test expects it to end before
            // any track reaches the playlist.
            BackgroundJobManager.MarkToStop();
            WaitForJob();

            Assert.False(BackgroundJobManager.IsProcessing());
            Assert.Empty(app.GetPlaylistArray());
        }
    }
}
