/*
 * Checks that registered track datasources turn saved store pages into tracks, and that
 * DatasourceManager walks every genre chunk of each source in turn. The constructor gets a new
 * DataAccessManager from CoreFixture and hands it to TrackDatasourceConfigFactory. Registered can
 * only look up the default configurations after that call. WithSavedPages edits one of those
 * configurations, saves it through the same manager and looks the source up again, so the returned
 * source reads pages from the fixture folder instead of the web. The two extraction tests need no
 * saving; the cursor test builds a manager over two redirected sources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using APICommon.Common;
using APICommon.TrackDatasourceConfig;
using Core;
using Core.TrackDatasourceConfiguration;
using Core.WebClientWrapper;
using Xunit;

namespace Sollavan.Tests
{
    /// <summary>
    /// Classes in the "Core" collection share CoreFixture, and xUnit never runs them in parallel.
    /// This matters because the factory is initialised through a static call that every test here
    /// repeats.
    /// </summary>
    [Collection("Core")]
    public class DatasourceTests
    {
        /// <summary>
        /// Holds two track items in the markup the HTML source scrapes. Only the first is checked
        /// field by field; the second only adds to the count of two. Its cover link ends in
        /// -30.jpg, and the test expects it rewritten to the -300 size.
        /// </summary>
        private const string SoundeoPage =
            "<html><body>" +
            "<div class='trackitem'><a href='/track/dusk-runner-night-drive-123/'></a><a href='/track/dusk-runner-night-drive-123/'><img src='https://cdn.soundeo.com/covers/123-30.jpg'></a>" +
            "<div class='info'><strong><a href='/track/dusk-runner-night-drive-123/'>Dusk Runner - Night Drive (Original Mix)</a></strong>" +
            "<span><i>from</i> <a>Night EP</a> <a>Tide Records</a> <a>House</a> <i>on</i> 2024-05-01</span></div>" +
            "<button data-track-id='123' data-track-url='https://cdn.soundeo.com/previews/123.mp3'></button></div>" +
            "<div class='trackitem'><a href='/track/cold-harbour-grey-456/'></a><a href='/track/cold-harbour-grey-456/'><img src='https://cdn.soundeo.com/covers/456-30.jpg'></a>" +
            "<div class='info'><strong><a href='/track/cold-harbour-grey-456/'>Cold Harbour - Grey</a></strong>" +
            "<span><i>from</i> <a>Grey</a> <a>Pier Music</a> <a>Techno</a> <i>on</i> 2024-04-30</span></div>" +
            "<button data-track-id='456' data-track-url='https://cdn.soundeo.com/previews/456.mp3'></button></div>" +
            "</body></html>";

        private readonly CoreFixture _fixture;
        private readonly DataAccessManager _dataAccessManager;

        public DatasourceTests(CoreFixture fixture)
        {
            _fixture = fixture;
            // xUnit builds a new instance for each test, so every test starts with its own
            // DataAccessManager.
            _dataAccessManager = fixture.NewDataAccessManager();
            // Has to run before Registered, which reads the factory's default configurations.
            TrackDatasourceConfigFactory.Initialise(_dataAccessManager);
        }

        /// <summary>
        /// Builds a page whose script assigns window.Playables an object holding one array named
        /// arrayName with one track. "tracks" feeds the main source and "stems" feeds the stems
        /// source in the cursor test. The release date is written as yyyy-MM-dd, and the cursor
        /// test relies on it to keep today's tracks and lose one from 30 days back.
        /// </summary>
        private static string BeatportPage(string arrayName, string title, DateTime released)
        {
            return "<html><script>window.Playables = {\"" + arrayName + "\":[{\"id\":9001,\"name\":\"" + title + "\",\"mix\":\"Extended Mix\",\"slug\":\"night-drive\"," +
                   "\"artists\":[{\"name\":\"Dusk Runner\"}],\"remixers\":[],\"label\":{\"name\":\"Tide Records\"},\"genres\":[{\"name\":\"House\"}],\"sub_genres\":[]," +
                   "\"date\":{\"published\":\"" + released.ToString("yyyy-MM-dd") + "\"},\"preview\":{\"mp3\":{\"url\":\"https://geo-samples.beatport.com/track/9001.LOFI.mp3\"}}," +
                   "\"price\":{\"display\":\"£1.29\"},\"images\":{\"large\":{\"url\":\"https://geo-media.beatport.com/image/9001.jpg\"}},\"bpm\":124,\"release\":{\"name\":\"Night EP\"}}]};</script></html>";
        }

        private static TrackDatasource Registered(string name)
        {
            // Single throws on a missing or repeated name. Because the lookup runs again on each
            // call, it returns whatever configuration was saved last.
            return TrackDatasourceConfigFactory.GetDefaultTrackDatasourceConfigs().Single(d => d.GetName() == name);
        }

        [Fact]
        public void HtmlStorePageGivesTracks()
        {
            var result = Registered("Soundeo").ExtractTrackDataFromResponse("https://soundeo.com/list/tracks?genreFilter=5", SoundeoPage, false, false);

            Assert.Equal(2, result.NoOfTracksFound());
            var track = result.GetTracksFound()[0];
            Assert.Equal("Dusk Runner", track.Artist);
            Assert.StartsWith("Night Drive", track.Title);
            Assert.Equal("Tide Records", track.PublishingLabel);
            Assert.Equal(new[] { "House" }, track.Genres.ToArray());
            Assert.Equal(new DateTime(2024, 5, 1), track.ReleaseDate.Date);
            Assert.Equal("https://cdn.soundeo.com/previews/123.mp3", track.PreviewURL);
            Assert.Equal("https://cdn.soundeo.com/covers/123-300.jpg", track.CoverURL);
            Assert.StartsWith("https://soundeo.com/track/dusk-runner-night-drive-123/", track.Sources[0].URL);
            Assert.Equal("123", track.Prices[0].CatNumber);
            Assert.Equal(0.5, track.Prices[0].Price);
            Assert.Equal("USD", track.Prices[0].Currency);
        }

        [Fact]
        public void JsonStorePageGivesTracksWithBothFormats()
        {
            var result = Registered("Beatport").ExtractTrackDataFromResponse("https://www.beatport.com/genre/house/5/tracks?per-page=150",
                BeatportPage("tracks", "Night Drive", new DateTime(2024, 5, 1)), false, false);

            var track = Assert.Single(result.GetTracksFound());
            Assert.Equal("Dusk Runner", track.Artist);
            Assert.StartsWith("Night Drive", track.Title);
            Assert.Equal(124, track.Bpm);
            Assert.Equal("https://www.beatport.com/track/night-drive/9001", track.Sources[0].URL);
            // A single display price gives two formats: MP3 at the shown amount and WAV at 0.75
            // more, so 1.29 becomes 2.04. Both are compared to 3 decimal places.
            var mp3 = track.Prices.Single(p => p.Format == "320 MP3");
            var wav = track.Prices.Single(p => p.Format == "WAV");
            Assert.Equal("GBP", mp3.Currency);
            Assert.Equal(1.29, mp3.Price, 3);
            Assert.Equal(1.29 + 0.75, wav.Price, 3);
            // The next page of a per-page=150 listing is expected to ask for page=2.
            Assert.Contains("page=2", result.GetNextPageUrl());
        }

        /// <summary>
        /// Points a registered source at saved pages, the way a configuration update from the
        /// service would, and gives it the genres asked for.
        /// </summary>
        private TrackDatasource WithSavedPages(string name, Dictionary<string, string> genrePages)
        {
            var configuration = Registered(name).Configuration;
            // The version is raised before saving, so the saved configuration differs from the
            // registered default.
            configuration.ConfigurationVersion++;
            configuration.AvailableGenres = new SerializableDictionary<string, string>();
            foreach (var genrePage in genrePages)
            {
                // The display name maps to its lower-case form, which replaces __GenreValue__ in
                // the base URL. For example, "House" on the first source reads the file
                // "Beatport-house.html".
                configuration.AvailableGenres.Add(genrePage.Key, genrePage.Key.ToLower());
                _fixture.WriteFile(name + "-" + genrePage.Key.ToLower() + ".html", genrePage.Value);
            }
            // The file URI of the fixture folder, so each genre loads from the file written just
            // above.
            configuration.BaseDatasourceURLs = new List<string> { new Uri(_fixture.Folder).AbsoluteUri + "/" + name + "-__GenreValue__.html" };
            // With no next-page link, each genre yields one page. The test's total of three chunks
            // depends on that.
            configuration.HtmlScrapeConfig.NextPageUrl = null;
            _dataAccessManager.SaveTrackDatasourceConfig(configuration);
            // Looked up again so the caller gets the source built from the configuration just
            // saved.
            return Registered(name);
        }

        [Fact]
        public void GetLatestCursorWalksEveryChunkOfEachSource()
        {
            var today = DateTime.Today;
            // Two genres on one source: House dated today and Techno dated 30 days back.
            var beatport = WithSavedPages("Beatport", new Dictionary<string, string>
            {
                { "House", BeatportPage("tracks", "House Today", today) },
                { "Techno", BeatportPage("tracks", "Techno Last Month", today.AddDays(-30)) }
            });
            var stems = WithSavedPages("BeatportStems", new Dictionary<string, string> { { "House", BeatportPage("stems", "Stem Today", today) } });
            var manager = new DatasourceManager(new List<TrackDatasource> { beatport, stems }, _dataAccessManager, new DLL_Settings(), new RateLimitManager());

            // Three chunks: two genres on the first source plus one on the stems source.
            Assert.Equal(3, manager.GetTotalDataChunks());
            var walked = new List<string>();
            // Resetting first makes the walk start at the first genre of the first source.
            manager.ResetAllCursors();
            while (manager.ChunksToFetch())
            {
                var tracks = manager.GetNextChunk(FilterMode.Exclude, -1);
                // Records the source name with the titles fetched, so the expected list pins both
                // the order of the walk and each chunk's contents.
                walked.Add(manager.GetCurrentDatasourceName() + ":" + string.Join(",", tracks.Select(t => t.Title)));
            }

            // Sources are walked in list order and genres in the order they were added. Each title
            // gains the page's mix in brackets. The Techno chunk comes back empty because its only
            // track is 30 days old, which leaves "Beatport:" with no titles.
            Assert.Equal(new[] { "Beatport:House Today (Extended Mix)", "Beatport:", "BeatportStems:Stem Today (Extended Mix)" }, walked);
            // One fetch time is kept per chunk, keyed with the filter mode name, so three keys
            // start with "Exclude".
            Assert.Equal(3, manager.GetLastFetchTimes().Keys.Count(k => k.StartsWith("Exclude")));
        }
    }
}
