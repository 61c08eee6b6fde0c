/*
 * Holds one page of tracks returned by a datasource fetch, with the URL of the next page and a raw
 * count of items seen. Each constructor sets the fields once. The four-argument form also records
 * whether an older track was found; otherwise that flag stays false. Callers read the result
 * through getters and use IsAnotherPageToFetch to decide whether to follow GetNextPageUrl.
 */
using System.Collections.Generic;
using APICommon.Common;

namespace Core
{

    /// <summary>
    /// Object to return track fetch results
    /// </summary>
    public class TrackFetchResult
    {
        private readonly string _nextPageUrl;

        private readonly int _rawTracksFound;
        private readonly bool _olderTrackFound;

        private readonly List<DLL_Track> _tracksFound = new List<DLL_Track>();


        /// <summary>
        /// Track fetch results that were returned by the datasource
        /// </summary>
        public TrackFetchResult(List<DLL_Track> setTracksFound, string setNextPageUrl, int noOfRawTracksFound)
        {
            _tracksFound = setTracksFound;
            _nextPageUrl = setNextPageUrl;
            // The raw count is never below the number of kept tracks: 5 tracks with
            // noOfRawTracksFound 3 give 5, while 2 tracks with 8 give 8. setTracksFound must not
            // be null, because Count is read here.
            _rawTracksFound = _tracksFound.Count > noOfRawTracksFound ? _tracksFound.Count : noOfRawTracksFound;
        }

        public TrackFetchResult(List<DLL_Track> setTracksFound, string setNextPageUrl, int noOfRawTracksFound, bool olderTrackFound)
        {
            _tracksFound = setTracksFound;
            _nextPageUrl = setNextPageUrl;
            _olderTrackFound = olderTrackFound;
            _rawTracksFound = _tracksFound.Count > noOfRawTracksFound ? _tracksFound.Count : noOfRawTracksFound;
        }

        public List<DLL_Track> GetTracksFound()
        {
            return _tracksFound;
        }

        public bool OlderTrackFound()
        {
            return _olderTrackFound;
        }

        public bool IsAnotherPageToFetch()
        {
            // Both a null URL and an empty URL mean there is no further page.
            if (_nextPageUrl != null && !_nextPageUrl.Equals(""))
                return true;

            return false;
        }

        public string GetNextPageUrl()
        {
            return _nextPageUrl;
        }

        public int NoOfTracksFound()
        {
            return _tracksFound.Count;
        }

        /// <summary>
        /// Returns the highest value of track found or raw track found
        /// </summary>
        public int GetNoOfRawTracksFound()
        {
            return _rawTracksFound;
        }
    }
}
