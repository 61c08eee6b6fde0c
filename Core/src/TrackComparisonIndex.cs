using System.Collections.Generic;
using System.Linq;
using APICommon.Common;
using APICommon.TrackComparison;

namespace Core
{
    /// <summary>
    /// Finds duplicate tracks by comparison key. A track whose artist string names several artists
    /// can also match through single-artist keys, which map to the key of the indexed track.
    /// </summary>
    public class TrackComparisonIndex
    {
        private readonly Dictionary<string, DLL_Track> _trackListIndex = new Dictionary<string, DLL_Track>();
        
        private readonly Dictionary<string, string> _multiArtistIndex = new Dictionary<string, string>();

        public bool TrackInIndex(DLL_Track track)
        {
            return GetTrackThatMatches(track) != null;
        }

        /// <summary>
        /// A lookup can change state. A multi-artist query that matches an indexed single-artist
        /// track records its other artists in the multi-artist index, so later lookups through them
        /// find the same track.
        /// </summary>
        public DLL_Track GetTrackThatMatches(DLL_Track track)
        {
            var key = TrackComparisonManager.BuildComparisonTrackKey(track);

            if (_trackListIndex.ContainsKey(key))
            {
                return _trackListIndex[key];
            }
            
            //if its a multiartist track, then cross index all available separate artists that are contained within this artist
            if (TrackComparisonManager.ArtistStringHasMultipleArtists(track.Artist))
            {
                var trackArtists = TrackComparisonManager.GetListOfArtistsFromString(track.Artist);

                foreach (var currentArtist in trackArtists)
                {
                    var singleKey = TrackComparisonManager.BuildComparisonTrackKeyWithSingleArtist(track, currentArtist);

                    if (_trackListIndex.ContainsKey(singleKey))
                    {
                        //if it is add any other artists to the multi artist index dictionary
                        foreach (var otherArtist in trackArtists)
                        {
                            if (otherArtist != currentArtist)
                            {
                                var multiSingleKey = TrackComparisonManager.BuildComparisonTrackKeyWithSingleArtist(track, otherArtist);
                                _multiArtistIndex[multiSingleKey] = singleKey;
                            }
                        }

                        return _trackListIndex[singleKey];
                    }

                    if (_multiArtistIndex.ContainsKey(singleKey))
                    {
                        //get the real track
                        return _trackListIndex[_multiArtistIndex[singleKey]];
                    }
                    
                }
            }
            //else if its a single artist then get any track that references it in the multi artist index
            else if (_multiArtistIndex.ContainsKey(key))
            {
                return _trackListIndex[_multiArtistIndex[key]];
            }

            return null;
        }

        public void AddTrackToIndex(DLL_Track track)
        {
            // Duplicates are ignored, so the first track added for a key stays the stored one.
            if (!TrackInIndex(track))
            {
                var key = TrackComparisonManager.BuildComparisonTrackKey(track);
                _trackListIndex.Add(key, track);

                //if it has multiple artists then add it to the multiartist list by cross referencing it to this track
                if (TrackComparisonManager.ArtistStringHasMultipleArtists(track.Artist))
                {
                    //split it out and add it to the index
                    var artists = TrackComparisonManager.GetListOfArtistsFromString(track.Artist);

                    foreach (var a in artists)
                    {
                        var singleKey = TrackComparisonManager.BuildComparisonTrackKeyWithSingleArtist(track, a);
                        _multiArtistIndex[singleKey] = key;
                    }
                }
            }
        }

        public void AddTracksToIndex(IEnumerable<DLL_Track> tracks)
        {
            foreach (var track in tracks)
            {
                AddTrackToIndex(track);
            }
        }

        /// <summary>
        /// Removal uses the track's own key. When the track was only found through the multi-artist
        /// index, that key may not be stored, and nothing is removed from the main index.
        /// </summary>
        public void RemoveTrackFromIndex(DLL_Track track)
        {
            if (TrackInIndex(track))
            {
                var indexKey = TrackComparisonManager.BuildComparisonTrackKey(track);
                _trackListIndex.Remove(indexKey);

                // Every single-artist alias that points to the removed key is dropped along with
                // it.
                var multiArtistKeys = _multiArtistIndex.Where(kvp => kvp.Value == indexKey).ToList();

                foreach (var kvp in multiArtistKeys)
                {
                    _multiArtistIndex.Remove(kvp.Key);
                }
            }
        }

        public void ClearIndex()
        {
            _trackListIndex.Clear();

            _multiArtistIndex.Clear();
        }
    }
}
