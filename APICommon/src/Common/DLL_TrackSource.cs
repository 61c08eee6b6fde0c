using System;

namespace APICommon.Common
{
    /// <summary>
    /// The page of a track at one store (Source is the datasource name).
    /// </summary>
    [Serializable]
    public class DLL_TrackSource
    {
        public string Source { get; set; }
        public string URL { get; set; }

        public DLL_TrackSource()
            : this("", "")
        {
        }

        public DLL_TrackSource(string source, string url)
        {
            Source = source;
            URL = url;
        }
    }
}
