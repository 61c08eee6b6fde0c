/*
 * Runs the main window as the program builds it against an empty per-test data folder, and checks
 * what a first start and a returning user's session show. The constructor points XDG_DATA_HOME at
 * the new folder before any window exists. Each test keeps its window in _gui and pumps the
 * WinForms message queue through RunUntil until the background jobs it began have finished.
 * Dispose then strips that window's handlers from the static events of ApplicationLogic,
 * BackgroundJobManager and ChatManager, puts the variable back and builds a CoreFixture again for
 * the rest of the collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using APICommon.Common;
using Core;
using Core.InAppMessaging;
using Core.MediaPlayer;
using Core.ShoppingCartLogic;
using Sollavan;
using Xunit;

namespace Sollavan.Tests
{
    /// <summary>
    /// The main window as Program.Main builds it, on a fresh data folder (under Mono the application data folder
    /// follows XDG_DATA_HOME), so ApplicationLogic's setup runs inside, with the stand-in server behind it.
    /// </summary>
    [Collection("Core")]
    public class MainWindowTests : IClassFixture<StandInFixture>, IDisposable
    {
        /// <summary>
        /// A new GUID folder name per instance; xUnit makes one instance per test, so every test
        /// starts with no data at all.
        /// </summary>
        private readonly string _dataHome = Path.Combine(Path.GetTempPath(), "sollavan-test-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the value from before
        /// the test changed it; Dispose writes it back, null included.
        /// </summary>
        private readonly string _previousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public MainWindowTests()
        {
            // Set before any MainGUI is built, because the window's start creates its database
            // under the application data folder; the first test checks the file lands under this
            // folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
        }

        /// <summary>
        /// Set by each test as its window is made; Dispose compares every handler's target with it.
        /// </summary>
        private MainGUI _gui;

        /// <summary>
        /// The window's handlers stay on the program's static events, as in a process with one window; the other
        /// tests of the collection start without them.
        /// </summary>
        public void Dispose()
        {
            // Event backing fields are non-public static delegate fields on these three types;
            // each one is rewritten with the window's handlers taken out.
            foreach (var type in new[] { typeof(ApplicationLogic), typeof(BackgroundJobManager), typeof(ChatManager) })
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
            {
                // Null when the event has no handlers; otherwise the handlers whose target object
                // is not this window.
                var handlers = ((Delegate)field.GetValue(null))?.GetInvocationList().Where(h => h.Target != _gui);
                // Delegate.Combine over an empty array gives null, so an event whose only handler
                // was the window ends empty; for example, handlers [A, window] become A alone.
                field.SetValue(null, handlers == null ? null : Delegate.Combine(handlers.ToArray()));
            }
            // Restored before the CoreFixture is built, so its constructor runs under the
            // environment the test found.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _previousDataHome);
            new CoreFixture();
        }

        [Fact]
        public void MainWindowStartsWithItsTabsAndAnEmptyPlaylist()
        {
            // Assigning _gui inside the using statement lets Dispose find the window's handlers
            // even when an assertion throws.
            using (MainGUI gui = _gui = new MainGUI(false))
            {
                // Find with true searches nested controls as well, and Single fails the test
                // unless exactly one control has that name.
                TabControl tabs = (TabControl)gui.Controls.Find("TrackListTabs", true).Single();
                ListView playlist = (ListView)gui.Controls.Find("PlaylistTrackList", true).Single();

                Assert.Equal(new[] { "PlaylistTab", "ShortlistTab" }, tabs.TabPages.Cast<TabPage>().Select(tab => tab.Name));
                // StartsWith leaves room for any text the tab adds after the counts.
                Assert.StartsWith("Playlist (0/0)", tabs.TabPages["PlaylistTab"].Text);
                Assert.Equal("Shortlist (0)", tabs.TabPages["ShortlistTab"].Text);
                Assert.Empty(playlist.Items);
                // The database file is created in the program's own folder inside the test's data
                // home.
                Assert.True(File.Exists(Path.Combine(_dataHome, "ZENRIVEXSollavan", "sollavan.s3db")));
                // The jobs the start began report to this window; they end before it goes.
                RunUntil(() => !BackgroundJobManager.IsProcessing(false));
            }
        }

        /// <summary>
        /// Polls the condition and pumps the window's messages between tries, so work posted to the
        /// UI thread can run; fails after 30 seconds. A condition that is already true returns at
        /// once, without pumping.
        /// </summary>
        private static void RunUntil(Func<bool> done)
        {
            var end = DateTime.Now.AddSeconds(30);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// The Remote button hands the playing preview to the remote window at the same position, its Next moves
        /// on, and closing it hands back to the main window (ReturnFromRemoteGUI), as a returning user sees it.
        /// </summary>
        [Fact]
        public void RemoteWindowPlaysOnFromTheSamePositionAndHandsBack()
        {
            // EnvironmentSettings resolves through XDG_DATA_HOME, so this is the database the
            // window will open.
            var database = Path.Combine(new EnvironmentSettings().ApplicationDataPath, "sollavan.s3db");
            Directory.CreateDirectory(Path.GetDirectoryName(database));
            // Saved before the window exists, so its start reads a returning user at the current
            // code version with the streaming warning off.
            new DataAccessManager(database).SaveApplicationSettings(new DLL_Settings
            {
                bApplicationHasRunBefore = true, LastActiveVersion = ApplicationLogic.GetCodeVersion().ToString(), GeoLocationCountryCode = "GB", CurrencyCode = "GBP",
                bWarnOnStreamingPlayback = false
            });
            // Releases the connection the save left open before the window opens the same file.
            new DatabaseManager(database, "DataAccessManager" + database).Cleanup();

            using (MainGUI gui = _gui = new MainGUI(false))
            {
                // Shown so the window has a live handle and can be checked as still visible at the
                // end.
                gui.Show();
                var app = ShoppingCartHelper.GetApplicationController();
                // Start-up jobs finish before the request below, so the wait after it only covers
                // the new work.
                RunUntil(() => !BackgroundJobManager.IsProcessing(false));
                // More than two tracks are needed so that Next, in both windows, has a track to
                // move to.
                app.GetPopularTracks(new List<string> { "House" });
                RunUntil(() => !BackgroundJobManager.IsProcessing(false) && app.GetPlaylistArray().Count > 2);
                var main = app.GetPlaylistMediaPlayer();
                ((Button)gui.Controls.Find("NextButton", true).Single()).PerformClick();
                RunUntil(() => main.GetPlayState() == MediaPlayerPlayState.Playing);
                // The position the remote window receives must be at least this value.
                main.SetCurrentMediaPosition(12);
                var first = app.GetPlayingTrack().Title;

                // The remote window is modal: a timer on this thread plays the user inside it.
                RemoteGUI remote = null;
                // Written by the tick handler inside the remote window's modal loop and read by
                // the asserts after the click returns.
                double handedOver = 0, leftAt = 0;
                string titleHandedOver = null, nextTitle = null;
                // After this deadline the tick closes the remote window, so the modal call returns
                // and the asserts fail instead of hanging.
                var giveUp = DateTime.Now.AddSeconds(60);
                // A WinForms timer ticks on this thread, which keeps dispatching messages while
                // the modal loop runs.
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (sender, e) =>
                {
                    // Cached once found, so later ticks still reach the window after it has
                    // closed.
                    remote = remote ?? Application.OpenForms.OfType<RemoteGUI>().FirstOrDefault();
                    if (remote == null) return;
                    if (DateTime.Now > giveUp) remote.Close();
                    // Nothing is recorded until the remote player has actually started.
                    if (remote.MediaPlayer.GetPlayState() != MediaPlayerPlayState.Playing) return;
                    // On the first playing tick, record where and what the remote window took
                    // over, then press its Next.
                    if (titleHandedOver == null)
                    {
                        handedOver = remote.MediaPlayer.GetCurrentMediaPosition();
                        titleHandedOver = app.GetPlayingTrack().Title;
                        ((Button)remote.Controls.Find("NextButton", true).Single()).PerformClick();
                    }
                    else if (app.GetPlayingTrack().Title != first)
                    {
                        // Once the playing title differs from the one handed over, Next has taken
                        // effect: the tick records the new title and the remote position, then
                        // closes the window to hand back.
                        timer.Stop();
                        nextTitle = app.GetPlayingTrack().Title;
                        leftAt = remote.MediaPlayer.GetCurrentMediaPosition();
                        remote.Close();
                    }
                };
                // Started before the click, because the click does not return until the remote
                // window closes.
                timer.Start();
                ((Button)gui.Controls.Find("RemoteButton", true).Single()).PerformClick();
                // Also stops the timer when the deadline, not the handler, closed the window.
                timer.Stop();

                Assert.Equal(first, titleHandedOver);
                // A position of at least 12 shows the remote window resumed where the main window
                // was, not from the start.
                Assert.True(handedOver >= 12);
                Assert.NotNull(nextTitle);
                RunUntil(() => main.GetPlayState() == MediaPlayerPlayState.Playing);
                // The main window plays on through the same player object it had before the
                // hand-over.
                Assert.Same(main, app.GetPlaylistMediaPlayer());
                Assert.Equal(nextTitle, app.GetPlayingTrack().Title);
                // The main player continues from where the remote window left off, not from zero.
                Assert.True(main.GetCurrentMediaPosition() >= leftAt);
                Assert.NotEqual(MediaPlayerPlayState.Playing, remote.MediaPlayer.GetPlayState());
                Assert.True(gui.Visible);
                // Playback stops and background jobs drain before the using statement disposes the
                // window, so no job reports to a disposed window.
                app.StopPlaylistPlaying();
                RunUntil(() => !BackgroundJobManager.IsProcessing(false));
            }
            // Releases the database connection once the window is gone.
            new DatabaseManager(database, "DataAccessManager" + database).Cleanup();
        }
    }
}
