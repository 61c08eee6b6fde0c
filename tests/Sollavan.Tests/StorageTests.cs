/*
 * Checks that the database layer keeps playlist, shortlist, filters, settings and listening
 * history across a reopen, and when history is copied into a second file. Each test gets its own
 * temporary folder. OpenDatabase releases the previous connection before opening the same file
 * with a new DataAccessManager, so what the test reads comes from the file, not the earlier
 * instance. LoadList gathers a list through the load event, and Dispose releases the last
 * connection before deleting the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using APICommon.Common;
using Core;
using Xunit;

namespace Sollavan.Tests
{
    /// <summary>
    /// DatabaseManager keeps one open connection per database for the whole process; each test
    /// closes it when reopening its database and when it finishes.
    /// </summary>
    [Collection("Core")]
    public class StorageTests : IDisposable
    {
        /// <summary>
        /// A GUID folder per test instance, deleted recursively in Dispose.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "sollavan-storage-" + Guid.NewGuid().ToString("N"));
        private DataAccessManager _dataAccessManager;

        public StorageTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // Only the connection last opened through OpenDatabase is released here; the copy
            // database in the history test is released in its own finally.
            _dataAccessManager?.GetDatabaseManager().Cleanup();
            Directory.Delete(_folder, true);
        }

        private string DatabasePath => Path.Combine(_folder, "sollavan.s3db");

        /// <summary>Opens the test's database file afresh, as a new start of the program does.</summary>
        private DataAccessManager OpenDatabase()
        {
            // The previous connection is released first, so the reopen reads what was written
            // instead of keeping the earlier connection.
            _dataAccessManager?.GetDatabaseManager().Cleanup();
            _dataAccessManager = new DataAccessManager(DatabasePath);
            return _dataAccessManager;
        }

        private static DLL_Track Track(string title, string artist)
        {
            // A fixed release date and one price from the same source that the first test reads
            // back.
            var track = new DLL_Track(title, artist, "", "Some Label", new[] { "House" }, new DateTime(2020, 5, 1), "http://previews.example/" + title + ".mp3", "http://covers.example/" + title + ".jpg");
            track.AddSource("Beatport", "http://store.example/" + title);
            track.AddPrice(new DLL_TrackPrice("Beatport", "USD", 1.49, "mp3-320", title));
            return track;
        }

        private static List<DLL_Track> LoadList(DataAccessManager dataAccessManager, TrackListType list)
        {
            var loaded = new List<DLL_Track>();
            // Tracks arrive through TracksLoadedToTracklistEvent rather than a return value; the
            // handler keeps only the requested list's tracks and is removed afterwards, so later
            // loads do not add to this list.
            DataAccessManager.TracksLoadedToTracklistEventHandler handler = (tracks, type) => { if (type == list) loaded.AddRange(tracks); };
            dataAccessManager.TracksLoadedToTracklistEvent += handler;
            // Loaded sorted by Title ascending, which is why Alpha comes back before Beta though
            // Beta was added first.
            Assert.True(dataAccessManager.LoadTrackList(list, "Title", "asc"));
            dataAccessManager.TracksLoadedToTracklistEvent -= handler;
            return loaded;
        }

        [Fact]
        public void NewDatabaseKeepsPlaylistShortlistFiltersAndSettings()
        {
            var dataAccessManager = OpenDatabase();
            Assert.True(File.Exists(DatabasePath));

            Assert.True(dataAccessManager.AddTracksToList(new List<DLL_Track> { Track("Beta", "Artist B"), Track("Alpha", "Artist A") }, TrackListType.Playlist));
            Assert.True(dataAccessManager.AddTrackToList(Track("Gamma", "Artist C"), TrackListType.Shortlist));
            dataAccessManager.SaveFilters(new List<TrackFilter> { new TrackFilter(FilterKey.Artist, "Artist X", FilterType.Equals) { Inclusive = true } });
            var settings = dataAccessManager.LoadApplicationSettings();
            // The settings round trip covers a number and two strings, all read back after the
            // reopen.
            settings.ProfileId = 42;
            settings.DisplayName = "Tester";
            settings.sSortKey = "Artist";
            dataAccessManager.SaveApplicationSettings(settings);

            var reopened = OpenDatabase();

            var playlist = LoadList(reopened, TrackListType.Playlist);
            Assert.Equal(new[] { "Alpha", "Beta" }, playlist.Select(t => t.Title));
            Assert.Equal("Artist A", playlist[0].Artist);
            Assert.Equal("Beatport", playlist[0].Prices.Single().Source);
            Assert.Equal("Gamma", LoadList(reopened, TrackListType.Shortlist).Single().Title);

            var filter = reopened.LoadFilters().Single();
            Assert.Equal(FilterKey.Artist, filter.Key);
            Assert.Equal("Artist X", filter.Value);
            Assert.True(filter.Inclusive);

            var loadedSettings = reopened.LoadApplicationSettings();
            Assert.Equal(42, loadedSettings.ProfileId);
            Assert.Equal("Tester", loadedSettings.DisplayName);
            Assert.Equal("Artist", loadedSettings.sSortKey);
        }

        [Fact]
        public void ListeningHistoryIsCopiedIntoAnotherDatabaseAndKeepsGrowing()
        {
            var source = OpenDatabase();
            Assert.True(source.AddTracksToHistory(new List<DLL_Track> { Track("Alpha", "Artist A & Artist B"), Track("Beta", "Artist C") }));
            var history = source.GetItemsFromHistory();
            Assert.Equal(2, history.Count);

            var copy = new DataAccessManager(Path.Combine(_folder, "copy.s3db"));
            try
            {
                // History items copied from the first database keep their order, and new tracks
                // added afterwards follow them, giving three.
                Assert.True(copy.AddHistoryItemsToHistory(history));
                Assert.True(copy.AddTracksToHistory(new List<DLL_Track> { Track("Gamma", "Artist D") }));
                var copied = copy.GetItemsFromHistory();
                Assert.Equal(3, copied.Count);
                Assert.Equal(history.Select(h => h.Title + "|" + h.Artist), copied.Take(2).Select(h => h.Title + "|" + h.Artist));
                // A track whose artist is only Artist B is still found against the stored "Artist
                // A & Artist B".
                Assert.True(copy.TrackInHistory(Track("Alpha", "Artist B")));
            }
            finally
            {
                // Released in finally so the folder can be deleted even when an assertion fails.
                copy.GetDatabaseManager().Cleanup();
            }
        }
    }
}
