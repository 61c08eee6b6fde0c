/*
 * Drives the Get Music features end to end. Each test starts ApplicationLogic on the database
 * under the environment's data folder and picks stores and genres as the wizard would. It then
 * runs a job, waits for the background job to end, and compares the playlist with what the
 * StandInFixture server's catalogue holds. Start seeds country and currency only when the database
 * file is missing, so Restart (close, then Start again) reads back everything the first run saved.
 * Expected and Names turn both sides into sorted "artist - title" strings so they compare as
 * lists. Dispose releases the database and points CurrencyManager back at the collection fixture's
 * currency database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using APICommon;
using APICommon.Common;
using Core;
using Xunit;
using CurrencyManager = Core.CurrencyManager;

namespace Sollavan.Tests
{
    /// <summary>
    /// The Get Music jobs (configuration wizard, sources, Get Music, sorting and views, filters,
    /// who I follow) through ApplicationLogic as MainGUI creates it: Sollavan.EnvironmentSettings on a fresh
    /// data folder (XDG_DATA_HOME), the program's media player and audio service, and the stand-in server for
    /// the stores and the product API.
    /// </summary>
    [Collection("Core")]
    public class GetMusicJobTests : IClassFixture<StandInFixture>, IDisposable
    {
        /// <summary>
        /// Supplied by the "Core" collection, since the class itself declares only the
        /// StandInFixture; its Folder holds the iso.s3db that Dispose hands back to
        /// CurrencyManager.
        /// </summary>
        private readonly CoreFixture _core;
        private readonly StandInFixture _standIn;
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own JobFolder and
        /// disposes it in Dispose.
        /// </summary>
        private readonly JobFolder _folder = new JobFolder("getmusic");
        /// <summary>
        /// Filled by the handler Start attaches, in the order the app raises notifications; tests
        /// clear it to look at one job's messages.
        /// </summary>
        private readonly List<string> _notifications = new List<string>();
        /// <summary>
        /// Null until the first Start, so Shut does nothing for a test that never started the app.
        /// </summary>
        private string _database;

        public GetMusicJobTests(CoreFixture core, StandInFixture standIn)
        {
            _core = core;
            _standIn = standIn;
        }

        /// <summary>
        /// Runs after each test: the database is released before its folder goes, and
        /// CurrencyManager gets the fixture's currency database back in case the test set up
        /// another.
        /// </summary>
        public void Dispose()
        {
            Shut();
            _folder.Dispose();
            CurrencyManager.Setup(new DatabaseManager(Path.Combine(_core.Folder, "iso.s3db"), "CurrencyTests"));
        }

        /// <summary>Starts the program's logic on the data folder (a known country stored first, so no geo-IP lookup).</summary>
        private ApplicationLogic Start()
        {
            // Releases the database from an earlier Start in the same test, as Restart needs,
            // before a new ApplicationLogic opens the file.
            Shut();
            var environment = new EnvironmentSettings();
            _database = Path.Combine(environment.ApplicationDataPath, "sollavan.s3db");
            // Settings are seeded only when the file is missing, so a restart keeps what the first
            // run saved instead of overwriting it.
            if (!File.Exists(_database))
            {
                Directory.CreateDirectory(environment.ApplicationDataPath);
                new DataAccessManager(_database).SaveApplicationSettings(new DLL_Settings { GeoLocationCountryCode = "GB", CurrencyCode = "GBP" });
                // Cleans up the DatabaseManager under the same name Shut uses, after the settings
                // are written and before ApplicationLogic opens the file.
                new DatabaseManager(_database, "DataAccessManager" + _database).Cleanup();
            }
            ContentFetcher.SetProxy(null);
            // The first handler ignores its messages; these tests follow notifications through the
            // event below.
            var app = new ApplicationLogic((logic, message) => { }, environment, new WinMediaPlayer("WindowsMediaPlayer", 1), new WinAudioService(), false, true);
            app.ShowNotificationMessageEvent += (type, message) => _notifications.Add(message);
            return app;
        }

        /// <summary>Exits as Tracks > Exit does (no handler answers the prompts, which counts as yes) and starts again.</summary>
        private ApplicationLogic Restart(ApplicationLogic app)
        {
            // CloseApplication must report true; Start then cleans up and reopens the same file
            // without reseeding it.
            Assert.True(app.CloseApplication());
            return Start();
        }

        private void Shut()
        {
            if (_database != null) new DatabaseManager(_database, "DataAccessManager" + _database).Cleanup();
        }

        private static void WaitForJob()
        {
            // Waits at most two minutes for the job the last call queued and returns at once when
            // none is active. The Join result is not checked, so the assertions that follow show
            // whether the job finished.
            BackgroundJobManager.ActiveJob?.Join(TimeSpan.FromMinutes(2));
        }

        /// <summary>What the wizard saves for the sources and genres ticked and the quality chosen.</summary>
        private static void Choose(ApplicationLogic app, string[] sources, string[] genres, string quality = "lossy")
        {
            // Both choices are saved through the app, so they survive a Restart as the wizard's
            // would.
            app.SetPreferredDatasourceGenres(sources.ToList(), genres.ToList());
            app.SetPreferredMusicFormat(quality);
        }

        private List<string> Expected(string store, string genre, int days)
        {
            // Days of int.MaxValue keeps every age; the catalogue's FullTitle is the counterpart
            // of the program's Title used in Names.
            return _standIn.Server.Catalogue.StoreTracks(store, new[] { genre }, true).Where(t => t.Age <= days).Select(t => t.Artist + " - " + t.FullTitle).OrderBy(t => t).ToList();
        }

        private static List<string> Names(IEnumerable<DLL_Track> tracks)
        {
            // Sorted so the order in which tracks were fetched does not matter to the comparison.
            return tracks.Select(t => t.Artist + " - " + t.Title).OrderBy(t => t).ToList();
        }

        [Fact]
        public void WizardChoicesAreSavedAndShapeWhatGetLatestFetches()
        {
            var app = Start();
            // A fresh database reports no earlier run, even though Start already stored country
            // and currency in it.
            Assert.False(app.HasApplicationRunBefore());
            Choose(app, new[] { "Beatport" }, new[] { "Deep House" }, "lossless");

            app.GetLatestTracks(30);
            WaitForJob();

            Assert.Equal(Expected("Beatport", "Deep House", 30), Names(app.GetPlaylistArray()));
            // Every fetched track carries the one chosen genre and no other.
            Assert.All(app.GetPlaylistArray(), t => Assert.Equal(new[] { "Deep House" }, t.Genres));
            var restarted = Restart(app);
            // After the restart, the stored choice comes back as one store with its one genre, the
            // lossless preference, and that store alone as the search source.
            Assert.Equal(new[] { "Beatport" }, restarted.GetSelectedDatasourcesAndGenres().Keys);
            Assert.Equal(new[] { "Deep House" }, restarted.GetSelectedDatasourcesAndGenres()["Beatport"]);
            Assert.True(restarted.GetApplicationSettings().bPreferredFormatIsLossless);
            Assert.Equal(new[] { "Beatport" }, restarted.GetDatasourceLabelsForSearching());
        }

        /// <summary>Mono raises a wizard page's Enter on every click inside it; the page keeps what was ticked.</summary>
        [Fact]
        public void WizardPageKeepsTheUsersTicksWhenEnteredAgain()
        {
            var app = Start();
            Choose(app, new[] { "Beatport", "Bandcamp" }, new[] { "Deep House" });
            using (var wizard = new ConfigWizardGUI(app, false))
            {
                wizard.Show();
                var step1 = (TabPage)wizard.Controls.Find("Step1", true).Single();
                var sources = wizard.Controls.Find("DatasourcesList", true).Single().Controls.OfType<CheckBox>().ToList();
                // OnEnter is protected on Control, so it is reached by reflection to raise Enter
                // on the page.
                var enter = typeof(Control).GetMethod("OnEnter", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                enter.Invoke(step1, new object[] { EventArgs.Empty });
                // The list is looked up again after Enter because the page may have rebuilt its
                // check boxes; ticks are read from the boxes it now shows.
                sources = wizard.Controls.Find("DatasourcesList", true).Single().Controls.OfType<CheckBox>().ToList();
                // Each check box carries its store name in Tag; both chosen stores are ticked, in
                // list order.
                Assert.Equal(new[] { "Bandcamp", "Beatport" }, sources.Where(c => c.Checked).Select(c => (string)c.Tag));

                sources.Single(c => (string)c.Tag == "Bandcamp").Checked = false;
                // A tick the user removed must stay removed after the page is entered again, not
                // be reset from the saved choice.
                enter.Invoke(step1, new object[] { EventArgs.Empty });

                var after = wizard.Controls.Find("DatasourcesList", true).Single().Controls.OfType<CheckBox>().ToList();
                Assert.Equal(new[] { "Beatport" }, after.Where(c => c.Checked).Select(c => (string)c.Tag));
            }
        }

        /// <summary>
        /// The first-run wizard: skipping the account page, going back to it from the welcome page and on again still
        /// shows the sources to choose from.
        /// </summary>
        [Fact]
        public void WizardSourcesPageIsBuiltAfterGoingBackToTheAccountPage()
        {
            var app = Start();
            using (var wizard = new ConfigWizardGUI(app, true))
            {
                wizard.Show();
                var skip = (LinkLabel)wizard.Controls.Find("DontWantToSeeEverythingLinkLabel", true).Single();
                var clickLink = typeof(LinkLabel).GetMethod("OnLinkClicked", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                // Clicking the skip link opens modal dialogs. A Windows Forms timer still ticks
                // inside a modal loop, so every 50 ms it closes each open form other than the
                // wizard with OK, letting the blocked click return.
                var answer = new Timer { Interval = 50 };
                answer.Tick += (sender, e) =>
                {
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f != wizard).ToList()) box.DialogResult = DialogResult.OK;
                };
                answer.Start();
                // The link is clicked, Back is pressed, and the link is clicked again, so the
                // sources page is reached after going back to the account page.
                clickLink.Invoke(skip, new object[] { new LinkLabelLinkClickedEventArgs(skip.Links[0]) });
                ((Button)wizard.Controls.Find("backToCreateAccountButton", true).Single()).PerformClick();
                clickLink.Invoke(skip, new object[] { new LinkLabelLinkClickedEventArgs(skip.Links[0]) });
                // The timer stops before Next is clicked, so no dialog opened from here on gets an
                // answer.
                answer.Stop();
                ((Button)wizard.Controls.Find("NextTo1", true).Single()).PerformClick();
                var step1 = (TabPage)wizard.Controls.Find("Step1", true).Single();
                // Enter is raised by hand, as in the previous test, once the page has become the
                // selected tab.
                typeof(Control).GetMethod("OnEnter", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(step1, new object[] { EventArgs.Empty });

                Assert.Equal("Step1", ((TabControl)wizard.Controls.Find("WizardSteps", true).Single()).SelectedTab.Name);
                Assert.NotEmpty(wizard.Controls.Find("DatasourcesList", true).Single().Controls.OfType<CheckBox>());
            }
        }

        [Fact]
        public void SourcesTurnStoresAndGenresOnAndOffForGettingAndSearching()
        {
            var app = Start();
            Choose(app, new[] { "Beatport" }, new[] { "Deep House" });
            var settings = app.GetDatasourceSettings();
            var suppressed = app.GetSupressedGenresState();
            // Suppressing every genre of the first store takes that store out of fetching, even
            // though Choose picked one of its genres.
            foreach (var genre in suppressed["Beatport"].Keys.ToList()) suppressed["Beatport"][genre] = true;
            // Unsuppressing one genre of the second store makes that store and genre the only ones
            // fetched.
            suppressed["Bandcamp"]["Techno"] = false;
            // The search flag is kept apart from fetching: after the restart both stores are
            // search sources, while only the second is selected for getting music.
            settings["Bandcamp"]["UseWhenSearching"] = true;
            app.SetDatasourceUserSettings(settings, suppressed);

            app.GetLatestTracks(30);
            WaitForJob();

            Assert.Equal(Expected("Bandcamp", "Techno", 30), Names(app.GetPlaylistArray()));
            var restarted = Restart(app);
            Assert.Equal(new[] { "Bandcamp" }, restarted.GetSelectedDatasourcesAndGenres().Keys);
            Assert.Equal(new[] { "Bandcamp", "Beatport" }, restarted.GetDatasourceLabelsForSearching().OrderBy(l => l));
        }

        [Fact]
        public void GetLatestCountsDuplicatesAndFetchesSinceTheLastFetch()
        {
            var app = Start();
            Choose(app, new[] { "Beatport" }, new[] { "Deep House" });
            // With count N, the three fetches must raise "N new tracks found", then "0 new tracks
            // found, N duplicates", then "0 new tracks found"; for N = 12 the repeat reports "12
            // duplicates".
            var count = Expected("Beatport", "Deep House", 30).Count;

            app.GetLatestTracks(30);
            WaitForJob();
            app.GetLatestTracks(30);
            WaitForJob();
            // -1 is passed in place of a number of days; the test expects it to find nothing new
            // and report no duplicates.
            app.GetLatestTracks(-1);
            WaitForJob();

            Assert.Equal(new[] { count + " new tracks found", "0 new tracks found, " + count + " duplicates", "0 new tracks found" }, _notifications);
            // Duplicates are not added, so the playlist still holds N tracks.
            Assert.Equal(count, app.GetPlaylistArray().Count);
        }

        [Fact]
        public void AlreadyHeardAndFilteredOutTracksAreCountedAndLeftOff()
        {
            var app = Start();
            Choose(app, new[] { "Beatport" }, new[] { "Deep House" });
            app.GetLatestTracks(30);
            WaitForJob();
            var heard = app.GetPlaylistArray().Where(t => t.Artist == "Mara Lisk").ToList();
            // One artist's tracks go into the listening history, so the next fetch counts them as
            // already listened.
            app.GetTrackHistoryManager().AddTracksToHistory(heard, DateTime.Now);
            Assert.True(app.ClearPlaylist(false, false));
            // The playlist is emptied and an exclude filter on one label is added, so the second
            // fetch meets both kinds of skipped track.
            Assert.True(app.AddFilter(new TrackFilter(FilterKey.Label, "exclude", "Copper Leaf", FilterType.Equals)));
            _notifications.Clear();

            app.GetLatestTracks(30);
            WaitForJob();

            var copperLeaf = _standIn.Server.Catalogue.StoreTracks("Beatport", new[] { "Deep House" }, true).Count(t => t.Label == "Copper Leaf" && t.Age <= 30);
            // Each skipped track is subtracted once, which assumes no heard track is also on the
            // excluded label. For example, 20 catalogue tracks, 3 heard and 4 on the label give
            // "13 new tracks found, 3 already listened, 4 filtered out".
            var kept = Expected("Beatport", "Deep House", 30).Count - heard.Count - copperLeaf;
            Assert.Equal(new[] { kept + " new tracks found, " + heard.Count + " already listened, " + copperLeaf + " filtered out" }, _notifications);
            Assert.DoesNotContain(app.GetPlaylistArray(), t => t.Artist == "Mara Lisk" || t.PublishingLabel == "Copper Leaf");
        }

        [Fact]
        public void PopularNowAndDjChartsComeFromTheProductApi()
        {
            var app = Start();
            Choose(app, new[] { "Beatport" }, new[] { "House" });

            // The program's "Drum and Bass" is the catalogue's "Drum & Bass".
            app.GetPopularTracks(new List<string> { "Drum and Bass" });
            WaitForJob();
            var popular = app.GetPlaylistArray();
            // Each option's key is shown as "name - DJ", and its value is the chart's id, which is
            // looked up in the catalogue.
            var charts = app.GetDJChartOptions(new List<string> { "Drum and Bass" }).Cast<KeyValuePair<string, string>>().ToList();
            var chart = _standIn.Server.Catalogue.Charts.First(c => c.Id == charts[0].Value);
            app.GetTracksFromCharts(new List<string> { chart.Id });
            WaitForJob();

            Assert.NotEmpty(popular);
            // Every popular track carries the catalogue's genre spelling, not the spelling passed
            // in.
            Assert.All(popular, t => Assert.Contains("Drum & Bass", t.Genres));
            Assert.Equal(_standIn.Server.Catalogue.Charts.Where(c => c.Genre == "Drum & Bass").Select(c => c.Name + " - " + c.DJ).OrderBy(n => n), charts.Select(c => c.Key).OrderBy(n => n));
            var chartTracks = chart.TrackIds.Select(id => _standIn.Server.Catalogue.Track(id)).Select(t => t.Artist + " - " + t.FullTitle);
            // Assert.Subset checks that every chart track appears on the playlist; the playlist
            // may hold more.
            Assert.Subset(new HashSet<string>(Names(app.GetPlaylistArray())), new HashSet<string>(chartTracks));
        }

        [Fact]
        public void StoreChartsOfTheChosenStoresAndGenres()
        {
            var app = Start();
            // Two stores are chosen but charts are asked of one, so only its tracks, of any age,
            // must come back, each with that store as its single source.
            Choose(app, new[] { "Beatport", "Bleep" }, new[] { "Techno" });

            app.GetStoreCharts(new List<string> { "Beatport" });
            WaitForJob();

            Assert.Equal(Expected("Beatport", "Techno", int.MaxValue), Names(app.GetPlaylistArray()));
            Assert.All(app.GetPlaylistArray(), t => Assert.Equal("Beatport", t.Sources.Single().Source));
        }

        [Fact]
        public void SearchFindsAnArtistInEverySearchStoreAsOneTrackEach()
        {
            var app = Start();
            Choose(app, new[] { "Beatport", "Bandcamp" }, new[] { "House" });

            Assert.True(app.SearchForTracks(new SearchCriteria("Hollis Grey", "", "")));
            WaitForJob();

            var found = app.GetPlaylistArray();
            // Every catalogue track by the artist is expected once, whatever its genre, and each
            // lists both search stores as sources.
            Assert.Equal(_standIn.Server.Catalogue.Tracks.Where(t => t.Artist == "Hollis Grey").Select(t => t.Artist + " - " + t.FullTitle).OrderBy(t => t), Names(found));
            Assert.All(found, t => Assert.Equal(new[] { "Bandcamp", "Beatport" }, t.Sources.Select(s => s.Source).OrderBy(s => s)));
            Assert.Equal("Hollis Grey", app.LastSearch.Artist);
        }

        [Fact]
        public void SortOrdersThePlaylistByEachKeyBothWaysAndViewsPickTracksOrStems()
        {
            var app = Start();
            Choose(app, new[] { "Beatport", "Bandcamp" }, new[] { "Deep House", "Techno" });
            app.GetLatestTracks(30);
            WaitForJob();
            // Each key maps to the property it sorts by; values are compared as IComparable so
            // strings, dates and numbers share one check.
            var keys = new Dictionary<string, Func<DLL_Track, IComparable>>
            {
                { "Title", t => t.Title }, { "Artist", t => t.Artist }, { "PublishingLabel", t => t.PublishingLabel },
                { "ReleaseDate", t => t.ReleaseDate }, { "BPM", t => t.Bpm },
            };

            foreach (var order in new[] { "asc", "desc" })
            {
                // The direction is set before the keys are applied; each sort runs as a job, so
                // the test waits after every call.
                app.SortTracklistsByOrder(order);
                WaitForJob();
                foreach (var key in keys)
                {
                    app.SortTracklistsBy(key.Key);
                    WaitForJob();
                    var values = app.GetPlaylistArray().Select(key.Value).ToList();
                    // The order read back must equal the same values sorted in the chosen
                    // direction; ties cannot fail this, since equal values compare equal.
                    var sorted = order == "asc" ? values.OrderBy(v => v).ToList() : values.OrderByDescending(v => v).ToList();
                    Assert.Equal(sorted, values);
                }
            }

            var all = app.GetPlaylistArray().Count;
            // No stems were fetched, so the stem view is empty, and switching back to tracks
            // restores the full count.
            app.LoadViewOfTrackListData(MusicFileTypes.Stem);
            WaitForJob();
            Assert.Empty(app.GetPlaylistArray());
            app.LoadViewOfTrackListData(MusicFileTypes.Track);
            WaitForJob();
            Assert.Equal(all, app.GetPlaylistArray().Count);
        }

        [Fact]
        public void IgnoringTakesTracksOffThePlaylistAndTheFiltersDialogRebuildsWhatIsSaved()
        {
            var app = Start();
            Choose(app, new[] { "Beatport" }, new[] { "Deep House" });
            app.GetLatestTracks(30);
            WaitForJob();
            var artist = new TrackFilter(FilterKey.Artist, "exclude", "Tomas Vell", FilterType.Equals);
            var genre = new TrackFilter(FilterKey.Genre, "exclude", "Deep House", FilterType.Equals);
            var before = app.GetPlaylistArray();
            // TestFilter gives how many tracks the filter matches, so the playlist must shrink by
            // exactly that number.
            var shown = FilterManager.TestFilter(artist, before);

            Assert.True(app.AddFilterAndFilterPlaylist(artist));

            Assert.Equal(before.Count - shown, app.GetPlaylistArray().Count);
            Assert.DoesNotContain(app.GetPlaylistArray(), t => t.Artist == "Tomas Vell");
            // The genre filter matches every remaining track, so each still carries the chosen
            // genre.
            Assert.Equal(app.GetPlaylistArray().Count, FilterManager.TestFilter(genre, app.GetPlaylistArray()));
            var label = new TrackFilter(FilterKey.Label, "exclude", "Low Orbit", FilterType.Contains);
            // RebuildFilters replaces the saved filters with the given list, so after the restart
            // only the label filter remains and equals the one passed.
            app.RebuildFilters(new List<TrackFilter> { label });
            var restarted = Restart(app);
            Assert.Equal(new[] { "Low Orbit" }, restarted.GetFilters().Select(f => f.Value));
            Assert.True(restarted.GetFilters().Single().Equals(label));
        }

        [Fact]
        public void FollowedArtistsAndLabelsAreSavedIncludeFiltersThatLatestFromWhoIFollowUses()
        {
            var app = Start();
            Choose(app, new[] { "Beatport" }, new[] { "Deep House" });
            // A blank name is refused; a padded one is accepted, and the later match and unfollow
            // by the bare name show it was stored trimmed.
            Assert.False(app.FollowArtist("   "));
            Assert.True(app.FollowArtist(" Luma Sato "));
            Assert.True(app.FollowPublishingLabel("Low Orbit"));

            // Follows are kept as include filters, so the fetch keeps only tracks by the followed
            // artist or on the followed label.
            app.GetLatestFollowedTracks(30);
            WaitForJob();

            var expected = _standIn.Server.Catalogue.StoreTracks("Beatport", new[] { "Deep House" }, true).Where(t => t.Artist == "Luma Sato" || t.Label == "Low Orbit");
            Assert.Equal(expected.Select(t => t.Artist + " - " + t.FullTitle).OrderBy(t => t), Names(app.GetPlaylistArray()));
            // Unfollowing drops the artist but leaves the label, and every filter left is an
            // include filter.
            app.UnFollowArtist("Luma Sato");
            var restarted = Restart(app);
            Assert.Empty(restarted.GetFollowedArtists());
            Assert.Equal(new[] { "Low Orbit" }, restarted.GetFollowedPublishingLabels());
            Assert.All(restarted.GetFilters(), f => Assert.True(f.IsInclude()));
        }
    }
}
