using System;
using System.Collections.Generic;

namespace APICommon.Common
{
    /// <summary>
    /// A listened track as kept in the listening history: title and artists in history format.
    /// </summary>
    [Serializable]
    public class TrackHistoryItem
    {
        public const string ArtistSeparator = ", ";

        public long Id { get; set; }
        public string Title { get; set; }
        public DateTime DateAdded { get; set; }
        public List<string> Artists { get; set; }

        /// <summary>
        /// All artists in one string; TrackComparisonManager.GetListOfArtistsFromString splits it
        /// back.
        /// </summary>
        public string Artist
        {
            get { return string.Join(ArtistSeparator, Artists); }
        }

        public TrackHistoryItem()
        {
            Title = "";
            DateAdded = DateTime.Now;
            Artists = new List<string>();
        }

        public TrackHistoryItem(long id, string title, DateTime dateAdded)
            : this()
        {
            Id = id;
            Title = title;
            DateAdded = dateAdded;
        }
    }
}
