using System;
using System.Collections.Generic;

namespace APICommon.Data
{
    /// <summary>
    /// Asks the server for the most popular tracks in the given genres, a page at a time.
    /// </summary>
    [Serializable]
    public class GetPopularTracksRequest
    {
        public List<string> Genres { get; set; }
        public int Offset { get; set; }
        public string AppInstanceID { get; set; }
    }

    /// <summary>
    /// Asks the server for the tracks of the given charts, a page at a time.
    /// </summary>
    [Serializable]
    public class GetChartTracksRequest
    {
        public List<string> Ids { get; set; }
        public int Offset { get; set; }
        public string AppInstanceID { get; set; }
    }

    /// <summary>
    /// Asks the server for shortlisting data of one kind (DataType) from one kind of source.
    /// </summary>
    [Serializable]
    public class GetUserTrackActionDataRequest
    {
        public string DataType { get; set; }
        public string SourceType { get; set; }
        public string AppInstanceID { get; set; }
    }
}
