using APICommon.ActionTracking;
using APICommon.Common;

namespace APICommon.Common
{
    /// <summary>
    /// Criteria for finding a track. Empty or null fields are ignored by both Matches and
    /// LooseMatches.
    /// </summary>
    [System.Serializable]
    public class SearchCriteria
    {
        public string Artist;
        public string Title;
        public string Label;
        public bool IsLoose;

        ///<summary>
        /// blank constructor that sets the search criteria as empty.
        /// these properties should be set on the class instance after construction
        ///<summary>
        public SearchCriteria()
        {
            this.Artist = "";
            this.Title = "";
            this.Label = "";
        }

        ///<summary>
        /// Search track by Artist and Title only (default mode is strict searching)
        ///<summary>
        public SearchCriteria(string artist,string title)
        {
            this.Artist  = artist;
            this.Title = title;
        }

        ///<summary>
        /// Search track by Artist and Title only
        ///<summary>
        public SearchCriteria(string artist, string title, bool loose)
        {
            this.Artist = artist;
            this.Title = title;
            this.IsLoose = loose;
        }

        ///<summary>
        /// Search track by Artist, Title and Label
        ///<summary>
        public SearchCriteria(string artist,string title, string label)
        {
            this.Artist = artist;
            this.Title = title;
            this.Label = label;
        }

        ///<summary>
        /// Search track by Artist, Title and Label
        ///<summary>
        public SearchCriteria(string artist,string title, string label, bool loose)
        {
            this.Artist = artist;
            this.Title = title;
            this.Label = label;
            this.IsLoose = loose;
        }

        /// <summary>
        /// This is an OR search: the first non-empty criterion that hits returns true. Artist and
        /// Title are each checked against both the track's artist and its title, without regard to
        /// case. With no criteria set, it returns false.
        /// </summary>
        public bool LooseMatches(DLL_Track trackToTest)
        {
            // Throws if the track's Artist or Title is null, and the same holds for
            // PublishingLabel when Label is set.
            var testingTrackArtist = trackToTest.Artist.ToLower();
            var testingTrackTitle = trackToTest.Title.ToLower();

            if (!string.IsNullOrEmpty(Artist))
            {
                if (testingTrackArtist.Contains(Artist.ToLower()) 
                    || testingTrackTitle.Contains(Artist.ToLower()))
                {
                    return true;
                }
            }

            if (!string.IsNullOrEmpty(Title))
            {
                if (testingTrackArtist.Contains(Title.ToLower()) 
                    || testingTrackTitle.Contains(Title.ToLower())) {
                    return true;
                }
            }

            if (!string.IsNullOrEmpty(Label))
            {
                if (trackToTest.PublishingLabel.ToLower().Contains(Label.ToLower()))
                {
                    return true;
                } 
            }

            return false;
        }

        /// <summary>
        /// This is an AND search: artist and title must be exact matches without regard to case,
        /// while label only needs to be contained. With no criteria set, every track matches.
        /// </summary>
        public bool Matches(DLL_Track trackToTest)
        {
            var testingTrackArtist = trackToTest.Artist.ToLower();
            var testingTrackTitle = trackToTest.Title.ToLower();

            if (!string.IsNullOrEmpty(Artist))
            {
                if (!testingTrackArtist.Equals(Artist.ToLower())) return false; // if the single test track artist value don't match the search, return false
            }

            if (!string.IsNullOrEmpty(Title))
            {
                if (!testingTrackTitle.Equals(Title.ToLower())) return false; // if the single test track title value don't match the search, return false
            }

            if (!string.IsNullOrEmpty(Label))
            {
                if (trackToTest.PublishingLabel.ToLower().Contains(Label.ToLower()) == false) return false; // if the labels are not an ignore case match, then this is not the track we're searching for
            }

            return true;
        }
    }
}
