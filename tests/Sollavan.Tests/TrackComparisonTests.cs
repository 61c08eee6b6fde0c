/*
 * Checks TrackComparisonManager's rules for normalising and matching tracks. Every test builds its
 * tracks through Track, which runs the raw-to-standard transform, and then compares keys, artist
 * lists, search matches or history items. Because of that, the expectations describe standardised
 * tracks rather than raw store data.
 */
using System;
using System.Collections.Generic;
using APICommon.Common;
using APICommon.TrackComparison;
using Xunit;

namespace Sollavan.Tests
{
    /// <summary>
    /// The rules that duplicate detection (TrackComparisonIndex), price rechecks, Spotify lookups
    /// and the listening history rest on.
    /// </summary>
    public class TrackComparisonTests
    {
        private static DLL_Track Track(string title, string artist)
        {
            // Only the title and artist vary between tracks; the label, genre, date and empty URLs
            // are the same everywhere.
            return TrackComparisonManager.TransformRawTrackToStandardFormat(
                new DLL_Track(title, artist, "", "Label", new[] { "House" }, DateTime.Today, "", ""));
        }

        [Fact]
        public void RawTrackIsDecodedAndTrimmed()
        {
            // HTML entities are decoded, runs of whitespace collapse to a single space, and both
            // ends are trimmed.
            var track = Track("  Blue&amp;Green   (Original  Mix) ", "Jos&eacute; ");

            Assert.Equal("Blue&Green (Original Mix)", track.Title);
            Assert.Equal("José", track.Artist);
        }

        [Fact]
        public void SameRecordingFromTwoStoresHasOneKey()
        {
            var beatport = Track("Night Drive (Original Mix)", "Adam Beyer & Bart Skils");
            var itunes = Track("night drive", "Bart Skils, Adam Beyer");
            // The first two differ in case, in a trailing (Original Mix), and in artist order and
            // separator ('&' against ','), yet build one key; a (Dub Mix) title builds a different
            // one.
            var remix = Track("Night Drive (Dub Mix)", "Adam Beyer & Bart Skils");

            Assert.Equal(TrackComparisonManager.BuildComparisonTrackKey(beatport), TrackComparisonManager.BuildComparisonTrackKey(itunes));
            Assert.NotEqual(TrackComparisonManager.BuildComparisonTrackKey(beatport), TrackComparisonManager.BuildComparisonTrackKey(remix));
        }

        [Fact]
        public void EachArtistOfACollaborationKeysLikeTheirSoloTrack()
        {
            // 'feat.' splits the string into two artists, just as '&' and ',' do.
            var collaboration = Track("Night Drive", "Adam Beyer feat. Bart Skils");

            Assert.True(TrackComparisonManager.ArtistStringHasMultipleArtists(collaboration.Artist));
            Assert.Equal(new List<string> { "Adam Beyer", "Bart Skils" }, TrackComparisonManager.GetListOfArtistsFromString(collaboration.Artist));
            // Keying the collaboration with a single named artist gives the same key as that
            // artist's solo track.
            Assert.Equal(TrackComparisonManager.BuildComparisonTrackKey(Track("Night Drive", "Bart Skils")),
                TrackComparisonManager.BuildComparisonTrackKeyWithSingleArtist(collaboration, "Bart Skils"));
        }

        [Fact]
        public void LooseComparisonNeedsOneSharedArtistStrictNeedsAll()
        {
            var shortlisted = Track("Night Drive", "Adam Beyer & Bart Skils");
            var storeResult = Track("Night Drive (Original Mix)", "Adam Beyer");

            // With the third argument true, one shared artist is enough; false requires the full
            // artist set. A different title fails even in the loose mode.
            Assert.True(TrackComparisonManager.CompareTracks(storeResult, shortlisted, true));
            Assert.False(TrackComparisonManager.CompareTracks(storeResult, shortlisted, false));
            Assert.False(TrackComparisonManager.CompareTracks(Track("Day Drive", "Adam Beyer"), shortlisted, true));
        }

        [Fact]
        public void SearchMatchesByOneArtistAndWholeTitle()
        {
            var spotifyResult = Track("Night Drive", "Bart Skils,Adam Beyer");

            // The search title carrying (Original Mix) still matches the bare result title, and
            // the searched artist is one of the result's two. A partial title does not match.
            Assert.True(TrackComparisonManager.MatchesSearch(new SearchCriteria("Adam Beyer", "Night Drive (Original Mix)"), spotifyResult));
            Assert.False(TrackComparisonManager.MatchesSearch(new SearchCriteria("Adam Beyer", "Night"), spotifyResult));
        }

        [Fact]
        public void HistoryItemHoldsTitleAndEachArtistAndSplitsBack()
        {
            var listened = new DateTime(2024, 5, 1, 20, 0, 0);
            // 'vs.' is treated as another artist separator.
            var item = TrackComparisonManager.CreateTrackHistoryItem(Track("Night Drive (Original Mix)", "Adam Beyer vs. Bart Skils"), listened);

            // The history title drops the mix suffix, as TransformStandardTitleToHistoryFormat
            // also does below.
            Assert.Equal("Night Drive", item.Title);
            Assert.Equal(new List<string> { "Adam Beyer", "Bart Skils" }, item.Artists);
            Assert.Equal(listened, item.DateAdded);
            // The joined Artist string splits back into the same list of artists.
            Assert.Equal(item.Artists, TrackComparisonManager.GetListOfArtistsFromString(item.Artist));
            Assert.Equal(item.Title, TrackComparisonManager.TransformStandardTitleToHistoryFormat("Night Drive"));
        }

        [Fact]
        public void AlternativeSearchTitleDropsMixInformation()
        {
            // A mix suffix in parentheses is removed, and a title without one passes through
            // unchanged.
            Assert.Equal("Night Drive", TrackComparisonManager.TransformTitleToAlternativeSearchTitle("Night Drive (Dub Mix)"));
            Assert.Equal("Night Drive", TrackComparisonManager.TransformTitleToAlternativeSearchTitle("Night Drive"));
        }
    }
}
