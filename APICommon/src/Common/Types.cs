/*
 * Holds serialisable data types shared across the application: result carriers, a generic
 * key/value pair with settable properties, shortlist records and summaries, per-datasource fetch
 * times and user settings, the application settings with their defaults, and a DJ chart with its
 * track list. Most members are public fields or auto-properties with little logic.
 * UserShortlistedActionSummary keeps the latest date it is given, DLL_Settings clamps one value in
 * ValidateSettings, and DJChart appends to a track list that only its full constructor creates.
 */
using System;
using System.Collections.Generic;
using HtmlAgilityPack;
using System.Xml.Serialization;
using log4net;

namespace APICommon.Common
{    
    /// <summary>
    /// Data is typed as Object, so callers cast it themselves; Successful and FixCode are plain
    /// fields with no checks.
    /// </summary>
    [Serializable()]
    public class GetApplicationFixResult
    {
        public bool Successful;
        public int FixCode;
        public Object Data;
    }

    /// <summary>
    /// Separates pushed tracks into newly added and updated lists; neither list is created here, so
    /// both are null until assigned.
    /// </summary>
    public class PushTracksToListResult
    {
        public List<DLL_Track> TracksAdded { get; set; }
        public List<DLL_Track> TracksUpdated { get; set; }
    }

    [Serializable()]
    public class SerializableKeyValuePair<K, V>
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances before it
        /// sets Key and Value.
        /// </summary>
        public SerializableKeyValuePair() { }

        /*
        * 
        * For JSON:
        * 
        * Using KeyValuePair will serialize into Key: Value, bad as Json serializer does
        * not accept this format.
        * */

        public SerializableKeyValuePair(K key, V value)
        {
            Key = key;
            Value = value;
        }

        /// <summary>Gets or sets the key.</summary>
        public K Key { get; set; }

        /// <summary>Gets or sets the value.</summary>
        public V Value { get; set; }
    }

    [Serializable]
    public class UserShortlistedTrackActionData
    {
        public DateTime DateShortlisted;
        public DLL_Track ShortlistedTrack;
    }

    /// <summary>
    /// Groups tracks under a key along with the latest date seen for that group.
    /// </summary>
    [Serializable]
    public class UserShortlistedActionSummary
    {
        public DateTime MostRecent;
        public string Key;
        public List<DLL_Track> Tracks;

        /// <summary>
        /// Reads Tracks directly, so Tracks must be assigned before Count is used.
        /// </summary>
        public int Count
        {
            get { return Tracks.Count; }
        }

        /// <summary>
        /// Only moves MostRecent forward: an earlier or equal date leaves it unchanged, and a later
        /// one replaces it. Because the field starts at DateTime.MinValue, the first call with any
        /// real date sets it.
        /// </summary>
        public void UpdateMostRecent(DateTime date)
        {
            if(date > MostRecent)
            {
                MostRecent = date;
            }
        }
    }

    [Serializable]
    public class DatasourceFetchData
    {
        /// <summary>
        /// Created on construction, so it can be read and filled straight away; each string key
        /// maps to one DateTime.
        /// </summary>
        public SerializableDictionary<string, DateTime> LastFetchData = new SerializableDictionary<string, DateTime>();
    }

    [Serializable]
    public class DLL_Settings
    {
        #region serializable settings

        public bool bApplicationHasRunBefore = false;

        /// <summary>
        /// Default fast preview of 10 seconds and skip percentages of 30; of these, only
        /// iPlayerSkipPercent gets a lower bound, in ValidateSettings.
        /// </summary>
        public int iFastPreviewSeconds = 10;
        public int iFastPreviewSkipPercent = 30;
        public int iPlayerSkipPercent = 30;

        public bool bMediaPlayerSkipTracksBySameArtist = false;
        public bool bMediaPlayerSkipMixesOfSameTrack = false;

        /// <summary>
        /// With DateTime.MinValue as the default here and below, any real timestamp compares as
        /// later.
        /// </summary>
        public DateTime AppLastOptimised = DateTime.MinValue;

        /// <summary>
        /// Sort field and order are stored as text, defaulting to "DateTimeAdded" and "asc".
        /// </summary>
        public string sSortKey = "DateTimeAdded";
        public string sSortOrder = "asc";

        public bool bWarnOnStreamingPlayback = true;
        public bool bShowMessageOnPlaybackErrors = true;
        public bool bPreferredFormatIsLossless = true;
        public bool DontStreamPlayback = false;

        public string ProxyAddress = "";
        public string ProxyUsername = "";
        public string ProxyPassword = "";
        public bool bAutoPreloadAfterGetLatest = false;
        public int batchPreloadAmount = 0;
        public bool UseProxy = false;
        public bool ExcludeTracksOnCompilations = false;

        /// <summary>
        /// Two days, because this TimeSpan constructor takes days, hours, minutes and seconds.
        /// </summary>
        public TimeSpan DefaultFetchTimespan = new TimeSpan(2, 0, 0, 0);

        public bool DeleteOriginalFileAfterConversion = false;
        public bool RemoveFileFromShortlistAfterTagging = false;
        public string MoveFileLocationAfterTagging = "";

        public string ApplicationInstanceId = "";
     
        public int ProfileId = -1;

        public bool AutoSyncActive = false;
        public string LastNetworkSynchTarget = "";
        public DateTime LastAutoSync = DateTime.MinValue;
        public DateTime FeedbackGiven = DateTime.MinValue;

        /// <summary>
        /// These auto-properties have no initialisers, so the strings stay null and the bools false
        /// until set.
        /// </summary>
        public string PreviousVersion { get; set; }
        public string LastActiveVersion { get; set; }

        public string GeoLocationCountryCode { get; set; }
        public string CurrencyCode { get; set; }
        public string DisplayName { get; set; }
        public string EmailAddress { get; set; }
        public string AvatarPath { get; set; }
        public string EmailLoginTempCode { get; set; }
        
        public bool IgnoreArtistWhenSkipping { get; set; }
        public bool IgnoreLabelWhenSkipping { get; set; }
        public bool VoteForUnavailableTracks;

        public string ChatUserId { get; set; }

        /// <summary>
        /// Starts with a fresh SearchCriteria, so a new settings object has a search to read.
        /// </summary>
        public SearchCriteria LastSearch = new SearchCriteria();
        #endregion

        #region constructors

        /// <summary>
        /// Field initialisers run before any constructor body, so this constructor and the
        /// overloads below keep every default they do not assign.
        /// </summary>
        public DLL_Settings()
        {
        }

        public DLL_Settings(bool bApplicationHasRunBefore,
            int iFastPreviewSeconds,
            int iFastPreviewSkipPercent,
            int iPlayerSkipPercent)
        {
            this.bApplicationHasRunBefore = bApplicationHasRunBefore;
            this.iFastPreviewSeconds = iFastPreviewSeconds;
            this.iFastPreviewSkipPercent = iFastPreviewSkipPercent;
            this.iPlayerSkipPercent = iPlayerSkipPercent;
        }

        public DLL_Settings(bool bApplicationHasRunBefore,
            int iFastPreviewSeconds,
            int iFastPreviewSkipPercent,
            int iPlayerSkipPercent,
            bool bMediaPlayerSkipTracksBySameArtist,
            bool bMediaPlayerSkipMixesOfSameTrack)
        {
            this.bApplicationHasRunBefore = bApplicationHasRunBefore;
            this.iFastPreviewSeconds = iFastPreviewSeconds;
            this.iFastPreviewSkipPercent = iFastPreviewSkipPercent;
            this.iPlayerSkipPercent = iPlayerSkipPercent;
            this.bMediaPlayerSkipTracksBySameArtist = bMediaPlayerSkipTracksBySameArtist;
            this.bMediaPlayerSkipMixesOfSameTrack = bMediaPlayerSkipMixesOfSameTrack;
        }

        public DLL_Settings(
            bool bApplicationHasRunBefore,
            int iFastPreviewSeconds,
            int iFastPreviewSkipPercent,
            int iPlayerSkipPercent,
            bool bMediaPlayerSkipTracksBySameArtist,
            bool bMediaPlayerSkipMixesOfSameTrack,
            bool dontStreamPlayback)
        {
            this.bApplicationHasRunBefore = bApplicationHasRunBefore;
            this.iFastPreviewSeconds = iFastPreviewSeconds;
            this.iFastPreviewSkipPercent = iFastPreviewSkipPercent;
            this.iPlayerSkipPercent = iPlayerSkipPercent;
            this.bMediaPlayerSkipTracksBySameArtist = bMediaPlayerSkipTracksBySameArtist;
            this.bMediaPlayerSkipMixesOfSameTrack = bMediaPlayerSkipMixesOfSameTrack;
            DontStreamPlayback = dontStreamPlayback;
        }
        #endregion

        /// <summary>
        /// Raises iPlayerSkipPercent to 10 when it is lower: 5 becomes 10 and 30 stays 30. There is
        /// no upper bound, and no other field is checked.
        /// </summary>
        public void ValidateSettings()
        {
            if(iPlayerSkipPercent < 10)
            {
                iPlayerSkipPercent = 10;
            }
        }
    }

    [Serializable]
    public class DatasourceUserSettings
    {
        /// <summary>
        /// Both nested dictionaries start as null and must be assigned before use.
        /// </summary>
        public SerializableDictionary<string, SerializableDictionary<string, bool>> SuppressedGenres;
        public SerializableDictionary<string, SerializableDictionary<string, bool>> DatasourceSettings;
    }

    [Serializable()]
    public class DJChart
    {
        public string Id;
        public string Name;
        public string DJ;
        public List<string> Genres;
        public DateTime Date;
        public List<DLL_Track> Tracks;

        /// <summary>
        /// Leaves Tracks null, so AddTrack and AddTracks need Tracks set first; the other
        /// constructor creates it.
        /// </summary>
        public DJChart()
        {
        }

        public DJChart(string id, string name, string dj, DateTime date, List<string> genres)
        {
            Id = id;
            Name = name;
            DJ = dj;
            // Stores the caller's list reference, so later changes to that list show up in the
            // chart.
            Genres = genres;
            Date = date;
            Tracks = new List<DLL_Track>();
        }

        /// <summary>
        /// Appends in order without removing duplicates; passing a null list makes AddRange throw.
        /// </summary>
        public void AddTracks(List<DLL_Track> tracks)
        {
            Tracks.AddRange(tracks);
        }

        public void AddTrack(DLL_Track track)
        {
            Tracks.Add(track);
        }


    }
}
