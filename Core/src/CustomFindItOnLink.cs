/*
 * Holds a labelled link made of a base URL and a query pattern. GetURL puts the artist and title
 * in place of __ARTIST__ and __TITLE__ in the pattern, encodes the result with
 * StringHelper.URLEncode and appends it to the base URL. The DLL_Track overload passes the track's
 * Artist and Title.
 */
using APICommon.Common;
using System;

namespace Core
{
    // Helper class to cache custom finditon link urls
    public class CustomFindItOnLink
    {
        private readonly string _label, _baseUrl, _queryPattern;

        public string Label
        {
            get { return _label; }
        }

        public CustomFindItOnLink(string label, string baseUrl, string queryPattern)
        {
            _label = label;
            _baseUrl = baseUrl;
            _queryPattern = queryPattern;
        }

        public string GetURL(string artist, string title)
        {
            return _baseUrl + StringHelper.URLEncode(_queryPattern.Replace("__ARTIST__", artist).Replace("__TITLE__", title));
        }

        public string GetURL(DLL_Track track)
        {
            return GetURL(track.Artist, track.Title);
        }
    }
}
