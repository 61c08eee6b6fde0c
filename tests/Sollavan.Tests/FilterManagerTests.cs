/*
 * Runs FilterManager over three fixed tracks to show how the filter mode decides which added
 * filters apply. Each test adds two filters, one marked "exclude" and one "include", then filters
 * in one mode. The tracks share an artist and a label in pairs, so a single filter can match two
 * tracks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using APICommon.Common;
using Core;
using Xunit;

namespace Sollavan.Tests
{
    [Collection("Core")]
    public class FilterManagerTests
    {
        private readonly FilterManager _filterManager;

        private readonly List<DLL_Track> _tracks = new List<DLL_Track>
        {
            new DLL_Track("Night Drive", "Dusk Runner", "", "Tide Records", new[] { "House" }, DateTime.Today, "https://x.example/1.mp3", ""),
            new DLL_Track("Grey", "Cold Harbour", "", "Pier Music", new[] { "Techno" }, DateTime.Today, "https://x.example/2.mp3", ""),
            new DLL_Track("Low Sun", "Cold Harbour", "", "Tide Records", new[] { "House" }, DateTime.Today, "https://x.example/3.mp3", "")
        };

        public FilterManagerTests(CoreFixture fixture)
        {
            _filterManager = new FilterManager(fixture.NewDataAccessManager());
        }

        [Fact]
        public void ExcludeFilterDropsMatchingTracks()
        {
            // The lower-case artist value still matches both tracks by that artist. The test
            // expects the include filter on the other label not to keep "Grey" when filtering in
            // Exclude mode.
            _filterManager.AddFilter(new TrackFilter(FilterKey.Artist, "exclude", "cold harbour", FilterType.Equals), false);
            _filterManager.AddFilter(new TrackFilter(FilterKey.Label, "include", "Pier Music", FilterType.Equals), false);

            var kept = _filterManager.FilterTracks(_tracks, FilterMode.Exclude, false);

            Assert.Equal(new[] { "Night Drive" }, kept.Select(t => t.Title));
        }

        [Fact]
        public void IncludeFiltersKeepOnlyFollowedTracks()
        {
            // In Include mode, the label Contains filter keeps both tracks whose label holds
            // "Tide". The test expects "Night Drive" to stay even though an exclude filter names
            // its artist.
            _filterManager.AddFilter(new TrackFilter(FilterKey.Label, "include", "Tide", FilterType.Contains), false);
            _filterManager.AddFilter(new TrackFilter(FilterKey.Artist, "exclude", "Dusk Runner", FilterType.Equals), false);

            var kept = _filterManager.FilterTracks(_tracks, FilterMode.Include, false);

            Assert.Equal(new[] { "Night Drive", "Low Sun" }, kept.Select(t => t.Title));
        }
    }
}
