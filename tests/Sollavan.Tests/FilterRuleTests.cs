/*
 * Checks TrackFilter.ShouldExclude, where true means the track is dropped, for the three ways
 * filters are built. The three-argument constructor builds an ignore rule. The constructor with
 * true builds a follow rule that drops everything else. The DLL_Filter constructor converts a
 * legacy string-based filter. Track varies only artist, label and genres, so each assertion turns
 * on the field under test.
 */
using System;
using APICommon.Common;
using Xunit;

namespace Sollavan.Tests
{
    /// <summary>
    /// The rules by which the Ignore menu, the Filters dialog and Who I Follow drop tracks.
    /// </summary>
    public class FilterRuleTests
    {
        private static DLL_Track Track(string artist, string label, params string[] genres)
        {
            return new DLL_Track("Night Drive", artist, "", label, genres, DateTime.Today, "", "");
        }

        [Fact]
        public void ExcludeFilterDropsOnlyMatchingTracksIgnoringCase()
        {
            // Contains matches part of the label regardless of case, so "drumcode" matches
            // "Drumcode Ltd" and drops that track.
            var ignoreLabel = new TrackFilter(FilterKey.Label, "drumcode", FilterType.Contains);

            Assert.True(ignoreLabel.ShouldExclude(Track("Adam Beyer", "Drumcode Ltd")));
            Assert.False(ignoreLabel.ShouldExclude(Track("Adam Beyer", "Truesoul")));
        }

        [Fact]
        public void FollowFilterDropsEveryOtherArtist()
        {
            // A follow rule keeps only artists equal to the value, ignoring case. An artist credit
            // that joins the followed name with another is not equal and is dropped.
            var follow = new TrackFilter(FilterKey.Artist, true, "Adam Beyer", FilterType.Equals);

            Assert.False(follow.ShouldExclude(Track("adam beyer", "Drumcode")));
            Assert.True(follow.ShouldExclude(Track("Adam Beyer & Bart Skils", "Drumcode")));
        }

        [Fact]
        public void GenreIsOnlyNeedsEveryGenreContainsNeedsOne()
        {
            // With IsOnly, a track is dropped only when the value is its sole genre. With
            // Contains, one genre holding the text is enough: "house" matches "Deep House" in the
            // mixed track.
            var onlyTechno = new TrackFilter(FilterKey.Genre, "Techno", FilterType.IsOnly);
            var anyHouse = new TrackFilter(FilterKey.Genre, "house", FilterType.Contains);
            var mixed = Track("Adam Beyer", "Drumcode", "Techno", "Deep House");

            Assert.True(onlyTechno.ShouldExclude(Track("Adam Beyer", "Drumcode", "Techno")));
            Assert.False(onlyTechno.ShouldExclude(mixed));
            Assert.True(anyHouse.ShouldExclude(mixed));
        }

        [Fact]
        public void LegacyFilterConvertsToTheSameRule()
        {
            // The strings "artist" and "is only" convert to FilterKey.Artist and
            // FilterType.IsOnly, and both objects drop any other artist.
            var legacy = new DLL_Filter("artist", "include", "Adam Beyer", "is only");
            var converted = new TrackFilter(legacy);
            var other = Track("Bart Skils", "Drumcode");

            Assert.Equal(FilterKey.Artist, converted.Key);
            Assert.Equal(FilterType.IsOnly, converted.Type);
            Assert.True(legacy.ShouldExclude(other));
            Assert.True(converted.ShouldExclude(other));
            Assert.False(converted.ShouldExclude(Track("Adam Beyer", "Drumcode")));
        }
    }
}
