using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using APICommon.Common;

namespace APICommon.TrackComparison
{
    /// <summary>
    /// Decides when tracks from different stores, searches and the listening history are the same
    /// recording. Titles compare without case, accents, punctuation or an "(Original Mix)" tag;
    /// artist strings compare as sets of single artists, split at ",", "&amp;", ";", "feat.",
    /// "ft.", "featuring" and "vs.".
    /// </summary>
    public static class TrackComparisonManager
    {
        private const string KeySeparator = "|";
        private const string KeyArtistSeparator = "+";

        private static readonly Regex ArtistSeparator = new Regex(@"\s*(?:[,&;]|\b(?:feat|ft|featuring|vs|versus)\b\.?)\s*", RegexOptions.IgnoreCase);
        private static readonly Regex OriginalMixTag = new Regex(@"\s*[\(\[]\s*original(?:\s+mix)?\s*[\)\]]", RegexOptions.IgnoreCase);
        private static readonly Regex Whitespace = new Regex(@"\s+");
        private static readonly string[] TitleInfoStarts = { "(", "[", " - " };

        /// <summary>
        /// Decodes HTML entities and collapses whitespace in the text fields of a track just
        /// extracted from a store; a missing field becomes "". Returns the same track.
        /// </summary>
        public static DLL_Track TransformRawTrackToStandardFormat(DLL_Track track)
        {
            track.Title = CleanText(track.Title);
            track.Artist = CleanText(track.Artist);
            track.Remixer = CleanText(track.Remixer);
            track.PublishingLabel = CleanText(track.PublishingLabel);
            track.Genres = track.Genres.Select(CleanText).ToList();
            return track;
        }

        /// <summary>
        /// Strict: same title and the same set of artists. Loose: same title and at least one
        /// artist in common.
        /// </summary>
        public static bool CompareTracks(DLL_Track track, DLL_Track otherTrack, bool loose)
        {
            return TitleComparisonForm(track.Title).Equals(TitleComparisonForm(otherTrack.Title))
                   && CompareArtists(track.Artist, otherTrack.Artist, loose);
        }

        /// <summary>
        /// Strict: both strings name the same set of artists, in any order. Loose: they share at
        /// least one artist.
        /// </summary>
        public static bool CompareArtists(string artist, string otherArtist, bool loose)
        {
            List<string> artists = ArtistComparisonForms(artist);
            List<string> otherArtists = ArtistComparisonForms(otherArtist);
            return loose ? artists.Intersect(otherArtists).Any() : artists.SequenceEqual(otherArtists);
        }

        /// <summary>
        /// A loose search matches as SearchCriteria.LooseMatches does. Otherwise every criterion
        /// given must hold: an artist of the track, the track's title, and the label contained in
        /// the track's label, compared as tracks are.
        /// </summary>
        public static bool MatchesSearch(SearchCriteria searchCriteria, DLL_Track track)
        {
            if (searchCriteria.IsLoose)
            {
                return searchCriteria.LooseMatches(track);
            }
            if (!string.IsNullOrEmpty(searchCriteria.Artist) && !CompareArtists(searchCriteria.Artist, track.Artist, true))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(searchCriteria.Title) && !TitleComparisonForm(searchCriteria.Title).Equals(TitleComparisonForm(track.Title)))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(searchCriteria.Label) && !ComparisonForm(track.PublishingLabel).Contains(ComparisonForm(searchCriteria.Label)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Key shared by all tracks that CompareTracks strictly matches.
        /// </summary>
        public static string BuildComparisonTrackKey(DLL_Track track)
        {
            return TitleComparisonForm(track.Title) + KeySeparator + string.Join(KeyArtistSeparator, ArtistComparisonForms(track.Artist));
        }

        /// <summary>
        /// Key of the track as if the given artist alone had made it; for a single-artist track it
        /// equals BuildComparisonTrackKey.
        /// </summary>
        public static string BuildComparisonTrackKeyWithSingleArtist(DLL_Track track, string artist)
        {
            return TitleComparisonForm(track.Title) + KeySeparator + ComparisonForm(artist);
        }

        public static bool ArtistStringHasMultipleArtists(string artist)
        {
            return GetListOfArtistsFromString(artist).Count > 1;
        }

        /// <summary>
        /// The single artists named in an artist string, trimmed, in order; empty names are
        /// dropped. "A feat. B &amp; C" gives A, B and C.
        /// </summary>
        public static List<string> GetListOfArtistsFromString(string artist)
        {
            var artists = new List<string>();
            if (string.IsNullOrEmpty(artist))
            {
                return artists;
            }
            foreach (string part in ArtistSeparator.Split(artist))
            {
                string singleArtist = part.Trim();
                if (singleArtist.Length > 0)
                {
                    artists.Add(singleArtist);
                }
            }
            return artists;
        }

        public static TrackHistoryItem CreateTrackHistoryItem(DLL_Track track)
        {
            return CreateTrackHistoryItem(track, DateTime.Now);
        }

        public static TrackHistoryItem CreateTrackHistoryItem(DLL_Track track, DateTime timeListened)
        {
            var trackHistoryItem = new TrackHistoryItem
            {
                Title = TransformStandardTitleToHistoryFormat(track.Title),
                DateAdded = timeListened
            };
            trackHistoryItem.Artists.AddRange(TransformStandardArtistToHistoryFormat(track.Artist));
            return trackHistoryItem;
        }

        /// <summary>
        /// The title as the history keeps it: without an "(Original Mix)" tag, so the same
        /// recording listed with or without it is found.
        /// </summary>
        public static string TransformStandardTitleToHistoryFormat(string title)
        {
            return CleanText(OriginalMixTag.Replace(title ?? "", ""));
        }

        /// <summary>
        /// The single artists of the artist string, one history artist each.
        /// </summary>
        public static string[] TransformStandardArtistToHistoryFormat(string artist)
        {
            return GetListOfArtistsFromString(artist).ToArray();
        }

        /// <summary>
        /// The title without its mix or version information, cut at the first "(", "[" or " - ";
        /// a title with none comes back unchanged.
        /// </summary>
        public static string TransformTitleToAlternativeSearchTitle(string title)
        {
            int cut = -1;
            foreach (string infoStart in TitleInfoStarts)
            {
                int index = title.IndexOf(infoStart, StringComparison.Ordinal);
                if (index > 0 && (cut < 0 || index < cut))
                {
                    cut = index;
                }
            }
            return cut > 0 ? title.Substring(0, cut).Trim() : title;
        }

        private static string CleanText(string text)
        {
            return text == null ? "" : Whitespace.Replace(WebUtility.HtmlDecode(text), " ").Trim();
        }

        /// <summary>
        /// Lower-case letters and digits only, accents removed.
        /// </summary>
        private static string ComparisonForm(string text)
        {
            var comparisonForm = new StringBuilder();
            foreach (char character in CleanText(text).Normalize(NormalizationForm.FormD).ToLowerInvariant())
            {
                if (char.IsLetterOrDigit(character))
                {
                    comparisonForm.Append(character);
                }
            }
            return comparisonForm.ToString();
        }

        private static string TitleComparisonForm(string title)
        {
            return ComparisonForm(OriginalMixTag.Replace(title ?? "", ""));
        }

        private static List<string> ArtistComparisonForms(string artist)
        {
            return GetListOfArtistsFromString(artist).Select(ComparisonForm).Where(a => a.Length > 0)
                .Distinct().OrderBy(a => a, StringComparer.Ordinal).ToList();
        }
    }
}
