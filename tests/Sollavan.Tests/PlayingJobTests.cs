/*
 * Drives ApplicationLogic's playback, shortlist, pruning, preload, exit and migration jobs the way
 * MainGUI wires them, but with no window. The constructor moves the working folder to a temporary
 * one holding a copy of iso.s3db and installs MessageLoop as the thread's synchronization context.
 * Whatever the player and logic post is therefore queued, and runs only inside
 * MessageLoop.RunUntil on the test thread. Each test calls Start, which builds a JobEnvironment, a
 * player and the logic, joins their events and waits for the start-up jobs; most tests then add
 * the Tracks list and assert on the logic's lists, the recorded prompts and the files. Shut stops
 * playback and releases the player and database, after which Dispose restores the working folder,
 * context, proxy and CurrencyManager and deletes the folder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using APICommon.Common;
using Core;
using Core.MediaPlayer;
using Core.SyncLogic;
using Sollavan;
using Xunit;

namespace Sollavan.Tests
{
    /// <summary>
    /// The playing jobs (playing, offline, shortlist, pruning, exit, migration) through
    /// ApplicationLogic as MainGUI creates and joins it: Sollavan.EnvironmentSettings with its folders moved under a
    /// temporary one, a WinMediaPlayer whose Windows Media Player stand-in fetches the previews from the stand-in stores,
    /// and the window's message loop played by a queue this test thread runs.
    /// </summary>
    [Collection("Core")]
    public class PlayingJobTests : IClassFixture<StandInFixture>, IDisposable
    {
        /// <summary>
        /// Used only in Dispose, to point CurrencyManager back at the iso.s3db in the CoreFixture's
        /// folder.
        /// </summary>
        private readonly CoreFixture _core;
        /// <summary>
        /// One GUID folder per test holds the working folder, the data folder and the preload
        /// folder; Dispose deletes it recursively.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "sollavan-playing-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Installed as the synchronization context in the constructor, so the player's and logic's
        /// posts wait here until a RunUntil call drains them.
        /// </summary>
        private readonly MessageLoop _loop = new MessageLoop();
        /// <summary>
        /// Every prompt the logic raises, as "title: message", in order; tests look for the
        /// buffering, error and exit-confirmation texts.
        /// </summary>
        private readonly List<string> _messages = new List<string>();
        /// <summary>
        /// Captured by field initializers before the constructor installs the message loop and
        /// changes the folder, so Dispose can put both back.
        /// </summary>
        private readonly SynchronizationContext _previousContext = SynchronizationContext.Current;
        private readonly string _previousDirectory = Environment.CurrentDirectory;
        private JobEnvironment _environment;
        private WinMediaPlayer _player;
        private ApplicationLogic _logic;
        /// <summary>
        /// The reply to every prompt except "Feedback"; a test sets it to No to check that a
        /// declined confirmation leaves things as they were, then back to Yes.
        /// </summary>
        private MessageResult _answer = MessageResult.Yes;

        public PlayingJobTests(CoreFixture core, StandInFixture standIn)
        {
            _core = core;
            // CurrencyManager's copy of iso.s3db, named before any test set a data folder, is taken from and
            // refreshed into the working folder: a temporary one, so the shipped file stays as shipped.
            Directory.CreateDirectory(_folder);
            // The copy comes from the test output folder, and the working folder is switched only
            // after it exists.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "iso.s3db"), Path.Combine(_folder, "iso.s3db"));
            Environment.CurrentDirectory = _folder;
            ContentFetcher.SetProxy(null);
            // With AutoInstall off, creating a control no longer replaces the current context with
            // a WinForms one, so MessageLoop stays installed.
            System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
            SynchronizationContext.SetSynchronizationContext(_loop);
        }

        public void Dispose()
        {
            // Shut must run first, because it uses _player, _logic and the database path under the
            // folder deleted at the end.
            Shut();
            Environment.CurrentDirectory = _previousDirectory;
            SynchronizationContext.SetSynchronizationContext(_previousContext);
            System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = true;
            // Re-creates CurrencyManager on the core fixture's copy, since the copy in this test's
            // folder is about to be deleted.
            CurrencyManager.Setup(new DatabaseManager(Path.Combine(_core.Folder, "iso.s3db"), "CurrencyTests"));
            ContentFetcher.SetProxy(new WebProxy("http://127.0.0.1:9"));
            Directory.Delete(_folder, true);
        }

        /// <summary>As MainGUI's constructor: the player, the logic, the error and continuous-play joins, the play-next timer's listener.</summary>
        private ApplicationLogic Start(DLL_Settings settings = null)
        {
            // A new environment per Start, whose constructor creates the data folder under the
            // test folder.
            _environment = new JobEnvironment(_folder);
            if (settings != null)
            {
                // Saved before the logic exists, so its start reads these settings from the
                // database.
                new DataAccessManager(DatabasePath).SaveApplicationSettings(settings);
            }
            _player = new WinMediaPlayer("WindowsMediaPlayer", 1);
            _logic = new ApplicationLogic((logic, message) => { }, _environment, _player, new WinAudioService(), false, true);
            // Player errors reach the logic, which reports them as "Player Error" prompts through
            // ShowMessageEvent.
            _player.ErrorEvent += _logic.MediaPlayerErrorHandler;
            _logic.SetContinuousPlay(_player, true);
            // Records each prompt and answers "Feedback" with No and everything else with _answer.
            _logic.ShowMessageEvent += (title, message, type, buttons) =>
            {
                _messages.Add(title + ": " + message);
                return title == "Feedback" ? MessageResult.No : _answer;
            };
            // The play-next handler is posted to the loop rather than run where the event fires,
            // so the next track starts on the test thread during RunUntil. It turns the timer off
            // first, then plays on from whichever list is active.
            _logic.PlayNextTrackEvent += () => _loop.Post(state =>
            {
                _logic.EnablePlayNextTrackTimer(false);
                if (_logic.GetActiveTrackListType() == TrackListType.Playlist)
                    _logic.PlayNextPlaylistTrack();
                if (_logic.GetActiveTrackListType() == TrackListType.Shortlist)
                    _logic.PlayNextShortlistTrack();
            }, null);
            // As MainGUIShown: the lists load unless a storage migration runs first.
            if (!_logic.StorageMigrationRequired())
                _logic.LoadTrackListData();
            // Waits for the start-up loading jobs, so each test begins with the stored lists in
            // place.
            _loop.RunUntil(() => !BackgroundJobManager.IsProcessing(false));
            return _logic;
        }

        /// <summary>
        /// Valid only once _environment is set, by Start or directly, as the migration test does.
        /// </summary>
        private string DatabasePath => Path.Combine(_environment.ApplicationDataPath, "sollavan.s3db");

        private void Shut()
        {
            // Guarded and reset to null, so the explicit Shut in the exit test and the later
            // Dispose do not tear down twice.
            if (_logic != null)
            {
                _logic.StopPlaylistPlaying();
                ((IDisposable)_player.GetPlayerObject()).Dispose();
                new DatabaseManager(DatabasePath, "DataAccessManager" + DatabasePath).Cleanup();
                _logic = null;
            }
        }

        private static DLL_Track Track(string title, string artist, string label, int bpm, int id, params string[] genres)
        {
            // Genres default to House when none are given; every release date is two days before
            // today, so the age rule leaves all of these tracks in place.
            var track = new DLL_Track(title, artist, "", label, genres.Length == 0 ? new[] { "House" } : genres, DateTime.Today.AddDays(-2),
                "https://geo-samples.beatport.com/track/" + id + ".LOFI.mp3", "https://geo-media.beatport.com/image_size/500x500/" + id + ".jpg") { Bpm = bpm };
            // Each track gets one source and one price; the pruning test adds a second source to a
            // single track.
            track.AddSource("Beatport", "https://www.beatport.com/track/x/" + id);
            track.AddPrice(new DLL_TrackPrice("Beatport", "USD", 1.29, "320 MP3", title));
            return track;
        }

        /// <summary>
        /// A new list on every call, so tests can change tracks without touching each other. The
        /// first two tracks share an artist and a label, the third has that label with another
        /// artist and the Techno genre, and the fourth has another label, two genres and the second
        /// track's BPM of 118.
        /// </summary>
        private static List<DLL_Track> Tracks() => new List<DLL_Track>
        {
            Track("Low Tide (Original Mix)", "Nadia Kerr", "Harbour Sound", 122, 100001),
            Track("Paper Lantern (Extended Mix)", "Nadia Kerr", "Harbour Sound", 118, 100002),
            Track("Rain Check (Original Mix)", "Sol Navarro", "Harbour Sound", 130, 100043, "Techno"),
            Track("Glass Hours (Original Mix)", "Tomas Vell", "Low Orbit", 118, 100004, "Deep House", "House"),
        };

        /// <summary>
        /// Requires both the player's state and the logic's current track, so a title set before
        /// playback actually starts does not count.
        /// </summary>
        private bool Playing(string title) => _player.GetPlayState() == MediaPlayerPlayState.Playing && _logic.GetPlayingTrack()?.Title == title;

        /// <summary>
        /// Single fails the test unless exactly one playlist track has this title.
        /// </summary>
        private DLL_Track Listed(string title) => _logic.GetPlaylistArray().Single(t => t.Title == title);

        [Fact]
        public void PlaylistPreviewsPlayAdvanceAndAreMarkedListenedInTheHistory()
        {
            Start().AddOrUpdateTracksToPlaylist(Tracks(), false);

            // Next with nothing playing starts the first track, and its buffering prompt is
            // recorded.
            _logic.PlayNextPlaylistTrack();
            _loop.RunUntil(() => Playing("Low Tide (Original Mix)"));
            Assert.Contains(_messages, m => m.StartsWith("Buffering"));

            // Seeking to 0.3 before the end lets the preview finish, and continuous play then
            // moves to the second track and marks the first listened and in history.
            _player.SetCurrentMediaPosition(_player.GetDurationOfCurrentMedia() - 0.3);
            _loop.RunUntil(() => Playing("Paper Lantern (Extended Mix)"));
            Assert.True(Listed("Low Tide (Original Mix)").Listened);
            Assert.True(_logic.GetTrackHistoryManager().TrackInHistory(Listed("Low Tide (Original Mix)")));

            // Going back marks the track being left as listened too.
            _logic.PlayPreviousPlaylistTrack();
            _loop.RunUntil(() => Playing("Low Tide (Original Mix)"));
            Assert.True(Listed("Paper Lantern (Extended Mix)").Listened);

            _logic.SkipCurrentTrack(50);
            // The check allows 0.4 of the duration for a skip of 50, leaving room for the player's
            // own positioning.
            Assert.True(_player.GetCurrentMediaPosition() >= _player.GetDurationOfCurrentMedia() * 0.4);

            // The second track has the first one's artist, so the next-artist move skips it and
            // lands on the third.
            _logic.PlayNextArtistPlaylistTrack();
            _loop.RunUntil(() => Playing("Rain Check (Original Mix)"));

            // With the label ignored when skipping, the next-label move passes the remaining track
            // on the first label and adds an exclusive Label filter for it.
            _logic.GetApplicationSettings().IgnoreLabelWhenSkipping = true;
            _logic.PlayNextLabelPlaylistTrack();
            _loop.RunUntil(() => Playing("Glass Hours (Original Mix)"));
            Assert.Contains(_logic.GetFilters(), f => f.Key == FilterKey.Label && f.Value == "Harbour Sound" && !f.Inclusive);

            _logic.PlayFromPlaylistTrack(Listed("Paper Lantern (Extended Mix)"));
            _loop.RunUntil(() => Playing("Paper Lantern (Extended Mix)"));
        }

        [Fact]
        public void FastListenMovesOnAfterItsInterval()
        {
            Start().AddOrUpdateTracksToPlaylist(Tracks(), false);
            // With a fast-listen interval of 400, the first preview gives way to the second with
            // no seek, and is marked listened on the way.
            _logic.UpdateFastListenInterval(400);
            _logic.EnableFastListen(true);

            _logic.PlayNextPlaylistTrack();
            _loop.RunUntil(() => Playing("Low Tide (Original Mix)"));
            _loop.RunUntil(() => Playing("Paper Lantern (Extended Mix)"));
            Assert.True(Listed("Low Tide (Original Mix)").Listened);
        }

        [Fact]
        public void MissingPreviewIsReportedAndNotMarkedListened()
        {
            var tracks = Tracks();
            // An unknown extension in the URL makes the fetch fail, so the first track cannot
            // play.
            tracks[0].PreviewURL = "https://geo-samples.beatport.com/track/100001.gone";
            Start().AddOrUpdateTracksToPlaylist(tracks, false);

            _logic.PlayNextPlaylistTrack();
            _loop.RunUntil(() => _messages.Any(m => m.StartsWith("Player Error: Failed playing preview at https://geo-samples.beatport.com/track/100001.gone")));
            // After the error a second Next plays the following track, and the failed one is
            // neither marked listened nor added to history.
            _logic.PlayNextPlaylistTrack();
            _loop.RunUntil(() => Playing("Paper Lantern (Extended Mix)"));

            Assert.False(Listed("Low Tide (Original Mix)").Listened);
            Assert.False(_logic.GetTrackHistoryManager().TrackInHistory(Listed("Low Tide (Original Mix)")));
        }

        [Fact]
        public void ShortlistTakesLikedTracksAndGivesThemBack()
        {
            Start().AddOrUpdateTracksToPlaylist(Tracks(), false);
            var likedEvents = new List<string>();
            _logic.TrackLikedEvent += track => likedEvents.Add(track.Title);

            // Like returns true when it adds a track and false for a track already shortlisted;
            // the event fires only for the two additions.
            Assert.True(_logic.LikePlaylistTrack(Listed("Low Tide (Original Mix)"), true));
            Assert.True(_logic.LikePlaylistTrack(Listed("Rain Check (Original Mix)"), true));
            Assert.False(_logic.LikePlaylistTrack(Listed("Rain Check (Original Mix)"), true));
            Assert.Equal(new[] { "Low Tide (Original Mix)", "Rain Check (Original Mix)" }, _logic.GetShortlistArray().Select(t => t.Title));
            Assert.Equal(2, likedEvents.Count);

            // Declining the confirmation leaves both shortlisted tracks.
            _answer = MessageResult.No;
            _logic.RemoveTrackFromShortlist(_logic.GetShortlistArray()[0], false, true);
            Assert.Equal(2, _logic.GetShortlistTrackCount());

            _answer = MessageResult.Yes;
            _logic.RemoveTrackFromShortlist(_logic.GetShortlistArray()[0], false, true);
            Assert.Equal(new[] { "Rain Check (Original Mix)" }, _logic.GetShortlistArray().Select(t => t.Title));
            // The playlist still counts all four tracks once the shortlist has given one back.
            Assert.Equal(4, _logic.GetPlaylistTrackCount());
        }

        [Fact]
        public void PlaylistIsPrunedByEachRule()
        {
            var tracks = Tracks();
            // Adds a fifth track with only House at 135 BPM, and a sixth with BPM 0, Dub Techno
            // and a second source.
            tracks.Add(Track("Ferris (Original Mix)", "Rosa Melt", "Low Orbit", 135, 100005));
            tracks.Add(Track("Night Market (Original Mix)", "Kai Doran", "Night Bus Audio", 0, 100006, "Dub Techno"));
            tracks[5].AddSource("Juno Download", "https://www.junodownload.com/products/x/6");
            Start().AddOrUpdateTracksToPlaylist(tracks, false);

            // Tracks whose only genre is House go, while the fourth track, which lists House
            // beside Deep House, stays.
            _logic.RemoveTracksFromPlaylistByGenre("House", false);
            _loop.RunUntil(() => !BackgroundJobManager.IsProcessing(false));
            Assert.DoesNotContain(_logic.GetPlaylistArray(), t => t.Title.StartsWith("Low Tide") || t.Title.StartsWith("Ferris"));
            Assert.Contains(_logic.GetPlaylistArray(), t => t.Title.StartsWith("Glass Hours"));

            // Only the track with a second source survives removal by the shared source.
            _logic.RemoveTracksFromPlaylistBySource("Beatport", false);
            _loop.RunUntil(() => !BackgroundJobManager.IsProcessing(false));
            Assert.Equal(new[] { "Night Market (Original Mix)" }, _logic.GetPlaylistArray().Select(t => t.Title));

            // Re-adding the four tracks lets the BPM range rule run; 118 falls inside 111 to 120
            // and is removed, while BPM 0 is kept.
            _logic.AddOrUpdateTracksToPlaylist(Tracks(), false);
            _logic.RemoveTracksFromPlaylistByBpm("111 to 120 BPM", false);
            _loop.RunUntil(() => !BackgroundJobManager.IsProcessing(false));
            Assert.DoesNotContain(_logic.GetPlaylistArray(), t => t.Bpm >= 111 && t.Bpm <= 120);
            Assert.Contains(_logic.GetPlaylistArray(), t => t.Bpm == 0);

            // Declined, so the one remaining track by the first artist stays; the confirmed
            // removals by artist, label and age then leave only the sixth track, since none of
            // them is older than a week.
            _answer = MessageResult.No;
            _logic.RemoveTracksFromPlaylistByArtist("Nadia Kerr");
            Assert.Single(_logic.GetPlaylistArray(), t => t.Artist == "Nadia Kerr");
            _answer = MessageResult.Yes;
            _logic.RemoveTracksFromPlaylistByArtist("Nadia Kerr");
            _logic.RemoveTracksFromPlaylistByLabel("Harbour Sound");
            _logic.RemoveTracksFromPlaylistByAge("older than a week");
            Assert.Equal(new[] { "Night Market (Original Mix)" }, _logic.GetPlaylistArray().Select(t => t.Title));
        }

        [Fact]
        public void ListenedTracksAreClearedMarkedAndFoundInTheHistory()
        {
            Start().AddOrUpdateTracksToPlaylist(Tracks(), false);
            _logic.MarkPlaylistTrackAsListened(Listed("Low Tide (Original Mix)"), false, DateTime.Now);
            // True while there are listened tracks to clear, false when the second call finds
            // none; three of the four remain.
            Assert.True(_logic.ClearListenedPlaylistTracks());
            Assert.False(_logic.ClearListenedPlaylistTracks());
            Assert.Equal(3, _logic.GetPlaylistTrackCount());

            // Re-adding puts the cleared track back unlistened, giving four; the history search
            // then marks it listened again from the earlier listen.
            _logic.AddOrUpdateTracksToPlaylist(Tracks(), false);
            Assert.Equal(4, _logic.GetPlaylistUnlistenedTrackCount());
            _logic.FindPlaylistTracksInListeningHistory();
            _loop.RunUntil(() => !BackgroundJobManager.IsProcessing(false));
            Assert.True(Listed("Low Tide (Original Mix)").Listened);
            Assert.Equal(3, _logic.GetPlaylistUnlistenedTrackCount());

            // Marking it not listened also takes it out of the history.
            _logic.MarkPlaylistTrackAsNotListened(Listed("Low Tide (Original Mix)"), false);
            Assert.Equal(4, _logic.GetPlaylistUnlistenedTrackCount());
            Assert.False(_logic.GetTrackHistoryManager().TrackInHistory(Listed("Low Tide (Original Mix)")));

            Assert.True(_logic.MarkAllPlaylistListened(false));
            Assert.Equal(0, _logic.GetPlaylistUnlistenedTrackCount());

            _logic.LikePlaylistTrack(Listed("Rain Check (Original Mix)"), false);
            Assert.True(_logic.ClearShortlist(false));
            Assert.True(_logic.ClearPlaylist(false, true));
            _loop.RunUntil(() => !BackgroundJobManager.IsProcessing(false));
            Assert.Equal(0, _logic.GetPlaylistTrackCount());
            Assert.Equal(0, _logic.GetShortlistTrackCount());
        }

        [Fact]
        public void OfflinePreviewsAreLoadedPlayedFromTheFolderAndCleared()
        {
            Start().AddOrUpdateTracksToPlaylist(Tracks(), false);
            _logic.LikePlaylistTrack(Listed("Low Tide (Original Mix)"), false);
            _logic.LikePlaylistTrack(Listed("Rain Check (Original Mix)"), false);
            // Two liked tracks, neither with its preview on disk yet.
            Assert.Equal(2, _logic.GetShortlistNonPreloadedTracksCount());

            _logic.PreloadTracks(TrackListType.Shortlist);
            _loop.RunUntil(() => !BackgroundJobManager.IsProcessing(false));
            Assert.Equal(0, _logic.GetShortlistNonPreloadedTracksCount());
            var files = _logic.GetShortlistArray().Select(t => t.PreloadedPreviewURL).ToList();
            // Each preloaded preview is a file directly inside the environment's preload folder.
            Assert.All(files, file => Assert.Equal(_environment.PreloadDirectory, Path.GetDirectoryName(file)));
            Assert.All(files, file => Assert.True(File.Exists(file)));

            int buffered = 0;
            // No buffering event while the first shortlisted track starts shows it played from the
            // local file.
            _player.BufferingStartedEvent += () => buffered++;
            _logic.PlayNextShortlistTrack();
            _loop.RunUntil(() => Playing("Low Tide (Original Mix)"));
            Assert.Equal(0, buffered);

            // Clearing the preloads makes both tracks count as not preloaded again, and by the
            // time the application closes their files are gone.
            _logic.ClearAllPreloads();
            Assert.Equal(2, _logic.GetShortlistNonPreloadedTracksCount());
            Assert.True(_logic.CloseApplication());
            Assert.All(files, file => Assert.False(File.Exists(file)));
        }

        [Fact]
        public void ExitConfirmsThenDropsListenedTracksAndKeepsTheSettings()
        {
            Start().AddOrUpdateTracksToPlaylist(Tracks(), false);
            _logic.MarkPlaylistTrackAsListened(Listed("Low Tide (Original Mix)"), false, DateTime.Now);
            _logic.GetApplicationSettings().iFastPreviewSeconds = 23;
            // A file the logic never made sits in the preload folder, to check what closing does
            // with that folder.
            Directory.CreateDirectory(_environment.PreloadDirectory);
            string stray = Path.Combine(_environment.PreloadDirectory, "Nobody - Nothing.mp3");
            File.WriteAllText(stray, "");

            _answer = MessageResult.No;
            // A declined exit prompt returns false and leaves the stray file.
            Assert.False(_logic.CloseApplication());
            Assert.Contains(_messages, m => m == "Confirm: Are you sure you want to exit?");
            Assert.True(File.Exists(stray));

            _answer = MessageResult.Yes;
            Assert.True(_logic.CloseApplication());
            Assert.False(File.Exists(stray));
            // Shut releases the connection before the stored data is read back through a new
            // DataAccessManager.
            Shut();

            var stored = new DataAccessManager(DatabasePath);
            var settings = stored.LoadApplicationSettings();
            Assert.True(settings.bApplicationHasRunBefore);
            Assert.Equal(23, settings.iFastPreviewSeconds);
            // Three Playlist rows remain: closing dropped the listened track.
            Assert.Equal(3, Convert.ToInt32(stored.GetDatabaseManager().ExecuteScalar("select count(*) from Playlist", false)));
        }

        [Fact]
        public void OldDatFilesAreImportedAtStartAndRemoved()
        {
            // The environment is made without Start, so the old files are in place before the
            // logic first looks at the data folder.
            _environment = new JobEnvironment(_folder);
            string data = _environment.ApplicationDataPath;
            var tracks = Tracks();
            // The first three tracks go into TrackQueue.dat, keyed by artist followed by title.
            SerializerHelper.Serialize(Path.Combine(data, "TrackQueue.dat"), tracks.Take(3).ToDictionary(t => t.Artist + t.Title));
            // The Shortlist is in a database older than its DateTimeAdded and BPM columns.
            var old = new DataAccessManager(DatabasePath);
            old.AddTracksToList(tracks.Skip(3).ToList(), TrackListType.Shortlist);
            // The table is rebuilt from the listed columns through create-as-select, drop and
            // rename, leaving out DateTimeAdded and BPM.
            old.GetDatabaseManager().ExecuteNonQuery("create table OldShortlist as select ID, Title, Artist, Remixer, PublishingLabel, Genres, ReleaseDate, PreviewURL, PreloadedPreviewURL, CoverURL, Listened, Prices, Sources from Shortlist", true);
            old.GetDatabaseManager().ExecuteNonQuery("drop table Shortlist", true);
            old.GetDatabaseManager().ExecuteNonQuery("alter table OldShortlist rename to Shortlist", true);
            // Releases the connection so the logic opens the rebuilt database afresh.
            new DatabaseManager(DatabasePath, "DataAccessManager" + DatabasePath).Cleanup();
            SerializerHelper.Serialize(Path.Combine(data, "Filters.dat"), new List<TrackFilter> { new TrackFilter(FilterKey.Artist, "exclude", "Never Again", FilterType.Equals) });
            SerializerHelper.Serialize(Path.Combine(data, "Settings.dat"), new DLL_Settings { bApplicationHasRunBefore = true, iPlayerSkipPercent = 45, GeoLocationCountryCode = "GB", CurrencyCode = "GBP" });

            Start();
            // Start skips loading the lists while a migration is required, so the migration runs
            // here as its own background job.
            Assert.True(_logic.StorageMigrationRequired());
            _logic.StartBackgroundMigrateStorage();
            // Waits for both the jobs to end and the three queued tracks to reach the playlist.
            _loop.RunUntil(() => !BackgroundJobManager.IsProcessing(false) && _logic.GetPlaylistTrackCount() == 3);

            // Every .dat file is removed once imported.
            Assert.Empty(Directory.GetFiles(data, "*.dat"));
            Assert.Equal(new[] { "Glass Hours (Original Mix)" }, _logic.GetShortlistArray().Select(t => t.Title));
            Assert.Contains(_logic.GetFilters(), f => f.Value == "Never Again");
            Assert.Equal(45, _logic.GetApplicationSettings().iPlayerSkipPercent);
            Assert.False(_logic.StorageMigrationRequired());
        }

        /// <summary>Sollavan.EnvironmentSettings with the data, preload, cover-art, report and package folders under one temporary folder.</summary>
        private class JobEnvironment : IEnvironmentSettings
        {
            private readonly EnvironmentSettings _program = new EnvironmentSettings();
            private readonly string _folder;

            public JobEnvironment(string folder)
            {
                _folder = folder;
                // Created at once so tests can write databases and .dat files before Start.
                Directory.CreateDirectory(ApplicationDataPath);
            }

            /// <summary>
            /// The four folder paths are under the test folder; every other value comes from the
            /// program's EnvironmentSettings, except the disk-space minimum of 0 and an empty
            /// legacy cleanup list.
            /// </summary>
            public string ApplicationDataPath => Path.Combine(_folder, "data");
            public string PreloadDirectory => Path.Combine(_folder, "Preload");
            public string CoverArtDirectory => Path.Combine(_folder, "CoverArt");
            public string TempAppUpdateFilePath => Path.Combine(_folder, "Setup.exe");
            public string ApplicationReportPath => _folder;
            public string SynchPackageTempLocation => _folder;
            public string PlatformIdentifier => _program.PlatformIdentifier;
            public string LatestVersionUrl => _program.LatestVersionUrl;
            public string LatestPackageUrl => _program.LatestPackageUrl;
            public List<LockedAppSetting> LockedAppSettings => _program.LockedAppSettings;
            public string ApplicationInstallPath => _program.ApplicationInstallPath;
            public List<SyncTransferMethod> SyncTransferMethods => _program.SyncTransferMethods;
            public int MaxTracklistItems => _program.MaxTracklistItems;
            public int MaxSearchResults => _program.MaxSearchResults;
            public int MinDiskSpaceAllowedInMB => 0;
            public int ExchangeRateStaleThesholdDays => _program.ExchangeRateStaleThesholdDays;
            public int MaxGetLatestDays => _program.MaxGetLatestDays;
            public int MinGetLatestDays => _program.MinGetLatestDays;
            public int AutoSyncSendHistoryBatchAmount => _program.AutoSyncSendHistoryBatchAmount;
            public int AutoSyncMaxTracksInBatchAmount => _program.AutoSyncMaxTracksInBatchAmount;
            public int AutoSyncActionExpiryDays => _program.AutoSyncActionExpiryDays;
            public int AutoSyncPollIntervalSeconds => _program.AutoSyncPollIntervalSeconds;
            public int AutoSyncPollMaxActionsPerBatch => _program.AutoSyncPollMaxActionsPerBatch;
            public bool ConcurrentDatabaseCalls => _program.ConcurrentDatabaseCalls;
            public List<string> LegacyCleanupPaths { get; } = new List<string>();
            public bool OverrideOfflineContentRightsRestriction => _program.OverrideOfflineContentRightsRestriction;
        }

        /// <summary>The window's message loop: what the player posts, and its clock, run while the test thread waits.</summary>
        private class MessageLoop : SynchronizationContext
        {
            private readonly ConcurrentQueue<Action> _queue = new ConcurrentQueue<Action>();

            /// <summary>
            /// Only Post is overridden; Send keeps the base behaviour and runs the callback right
            /// away on the calling thread.
            /// </summary>
            public override void Post(SendOrPostCallback callback, object state) => _queue.Enqueue(() => callback(state));

            /// <summary>
            /// Checks the condition, runs every queued action, including any queued while draining,
            /// then pumps WinForms messages and sleeps 20 ms; fails once the limit passes, 20
            /// seconds by default.
            /// </summary>
            public void RunUntil(Func<bool> done, int seconds = 20)
            {
                var end = DateTime.Now.AddSeconds(seconds);
                while (!done())
                {
                    Assert.True(DateTime.Now < end, "timed out");
                    Action action;
                    while (_queue.TryDequeue(out action))
                        action();
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(20);
                }
            }
        }
    }
}
