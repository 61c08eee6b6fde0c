using System;
using System.Collections.Generic;
using System.Linq;
using APICommon.Common;
using Core;
using Core.TrackDatasourceConfiguration;
using Core.WebClientWrapper;
using StubServer;
using Xunit;

namespace Sollavan.Tests
{
    /// <summary>
    /// Each TrackDatasource class of the default list against the stand-in's store pages, driven through
    /// DatasourceManager: the tracks and prices that come out are the catalogue's.
    /// </summary>
    [Collection("Core")]
    public class DatasourceStandInTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// Static so that the static AssertCatalogueTracks can read it. Each test instance sets it
        /// again from the fixture.
        /// </summary>
        private static Catalogue Catalogue;
        private readonly DataAccessManager _dataAccessManager;

        public DatasourceStandInTests(CoreFixture fixture, StandInFixture standIn)
        {
            Catalogue = standIn.Server.Catalogue;
            _dataAccessManager = fixture.NewDataAccessManager();
            // The config factory is pointed at this test's new data store before any default
            // datasource is read from it.
            TrackDatasourceConfigFactory.Initialise(_dataAccessManager);
        }

        /// <summary>A manager over the default datasource of that name, with only the genre of the catalogue's first track on.</summary>
        private DatasourceManager ManagerFor(string name, out TrackDatasource datasource)
        {
            datasource = TrackDatasourceConfigFactory.GetDefaultTrackDatasourceConfigs().Single(d => d.GetName() == name);
            var manager = new DatasourceManager(new List<TrackDatasource> { datasource }, _dataAccessManager, new DLL_Settings(), new RateLimitManager());
            var wanted = Catalogue.StoreGenre(name, Catalogue.Tracks[0]);
            var suppressed = new SerializableDictionary<string, bool>();
            foreach (var genre in datasource.GetAllGenres().Keys)
            {
                // Each genre is suppressed except the store's genre for the first catalogue track.
                // With the genres A, B and C and B wanted, A and C map to true and B maps to
                // false.
                suppressed[genre] = genre != wanted;
            }

            manager.SetDatasourceUserSettings(new DatasourceUserSettings
            {
                SuppressedGenres = new SerializableDictionary<string, SerializableDictionary<string, bool>> { { name, suppressed } }
            });
            return manager;
        }

        private static void AssertCatalogueTracks(string name, IEnumerable<CatalogueTrack> expected, List<DLL_Track> tracks)
        {
            Assert.Equal(expected.Select(t => t.Artist + " - " + t.FullTitle).OrderBy(t => t), tracks.Select(t => t.Artist + " - " + t.Title).OrderBy(t => t));
            foreach (var track in tracks)
            {
                var listed = Catalogue.Tracks.Single(t => t.Artist == track.Artist && t.FullTitle == track.Title);
                var release = Catalogue.Tracks.Where(t => t.Release == listed.Release).ToList();
                // Bandcamp shows the release's price, which the datasource shares among its tracks.
                var price = name == "Bandcamp" ? release.Sum(t => t.Price) / release.Count : listed.Price;
                Assert.Equal((double)price, track.Prices[0].Price, 2);
                Assert.NotEmpty(track.Prices[0].CatNumber);
            }
        }

        [Theory]
        [InlineData("Bandcamp")]
        [InlineData("Beatport")]
        [InlineData("Boomkat")]
        [InlineData("JunoDownload")]
        [InlineData("Traxsource")]
        [InlineData("What People Play")]
        [InlineData("WhatPeoplePlayStems")]
        public void LatestPagesGiveTheCatalogueTracks(string name)
        {
            TrackDatasource datasource;
            var manager = ManagerFor(name, out datasource);
            var tracks = new List<DLL_Track>();
            manager.ResetAllCursors();
            // Chunks of up to 10 tracks are fetched until the manager reports that none are left.
            // ResetAllCursors above starts every cursor from the first page.
            while (manager.ChunksToFetch())
            {
                tracks.AddRange(manager.GetNextChunk(FilterMode.Exclude, 10));
            }

            // The expected tracks are the catalogue's tracks for this store in the genres left
            // active.
            AssertCatalogueTracks(name, Catalogue.StoreTracks(name, datasource.GetActiveGenres(), true), tracks);
        }

        [Fact]
        public void SearchOnlySourceGivesTheArtistsTracks()
        {
            TrackDatasource datasource;
            var manager = ManagerFor("iTunes", out datasource);
            var artist = Catalogue.Tracks[0].Artist;

            // iTunes is used here only for searching. The search is by artist alone, so every
            // catalogue track by that artist is expected.
            var tracks = manager.GetRegisteredDatasourcesForSearching().Single().SearchTrackData(new SearchCriteria(artist, ""));

            AssertCatalogueTracks("iTunes", Catalogue.Tracks.Where(t => t.Artist == artist), tracks);
        }

        [Fact]
        public void PriceRecheckOnlySourceFindsTheTrack()
        {
            TrackDatasource datasource;
            var manager = ManagerFor("AmazonMp3", out datasource);
            var listed = Catalogue.Tracks[4];
            // The wanted track is built from the catalogue entry. The price recheck must find that
            // same entry, with its price and catalogue number.
            var wanted = new DLL_Track(listed.FullTitle, listed.Artist, "", listed.Label, new[] { listed.Genre }, listed.Released, "", "");

            var found = manager.GetRegisteredDatasourcesForRecheckingPrices(true).Single().SearchRecheckPricesTrackData(wanted, false);

            AssertCatalogueTracks("AmazonMp3", new[] { listed }, new List<DLL_Track> { found });
        }
    }
}
