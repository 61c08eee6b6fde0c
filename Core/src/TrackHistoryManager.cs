/*
 * Wraps an IDataAccessManager to keep a listening history of tracks and logs each operation
 * through log4net. Most methods pass straight through to the data layer. The date getters turn an
 * empty history into DateTime.MinValue, removal first looks up a history id, and cleanup deletes
 * entries older than 180 days. GetListeningHistory joins the title rows with a queue of per-track
 * artist rows, so each history item carries its artist names. RawTrackHistoryArtist is the flat
 * artist row used for that join.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using APICommon.Common;
using Core.DataAccess;

namespace Core
{
    public class TrackHistoryManager
    {
        private readonly IDataAccessManager _oDataAccessManager;

        protected static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public TrackHistoryManager(IDataAccessManager setDataAccessManager)
        {
            _oDataAccessManager = setDataAccessManager;
            // The constructor queries the data layer for the count, so the data access object must
            // already be usable when it is passed in.
            LogWriter.Info("[" + _oDataAccessManager.GetTrackHistoryCount() + "] tracks in history");
            LogWriter.Debug("Days to retain history [" + 180 + "]");
        }

        #region public
        public int GetListenedTrackCount()
        {
            return _oDataAccessManager.GetTrackHistoryCount();
        }

        public DateTime GetOldestHistoryTrackDate()
        {
            var oldestHistoryItem = _oDataAccessManager.GetOldestHistoryTrack();

            // An empty history yields DateTime.MinValue rather than null, so callers must test for
            // that value.
            if (oldestHistoryItem == null)
            {
                return DateTime.MinValue;
            }

            return oldestHistoryItem.DateAdded;
        }

        public DateTime GetMostRecentHistoryTrackDate()
        {
            var mostRecentHistoryItem = _oDataAccessManager.GetMostRecentHistoryTrack();
            if (mostRecentHistoryItem == null)
            {
                return DateTime.MinValue;
            }

            return mostRecentHistoryItem.DateAdded;

        }

        public bool AddTrackToHistory(DLL_Track oTrackToAdd, DateTime timeListened)
        {
            var status = _oDataAccessManager.AddTrackToHistory(oTrackToAdd, timeListened);
            LogWriter.Debug("Added [" + status + "] track [" + oTrackToAdd.Title + "] [" + oTrackToAdd.Artist + "] to history");

            return status;
        }

        public bool AddTracksToHistory(List<DLL_Track> tracksToAdd, DateTime timeListened)
        {
            var status = _oDataAccessManager.AddTracksToHistory(tracksToAdd);
            LogWriter.Debug(string.Format("Added [{0}] trackCount[{1}] to history", status, tracksToAdd.Count));

            return status;
        }

        public bool AddTracksToHistory(List<TrackHistoryItem> tracksToAdd)
        {
            var tracksAdded = _oDataAccessManager.AddTracksToHistory(tracksToAdd);
            LogWriter.Debug("Added Count[" + tracksAdded + "] tracks to history");

            return true;
        }

        public bool RemoveTrackFromHistory(DLL_Track oTrackToRemove)
        {
            var iTrackHistoryId = _oDataAccessManager.GetTrackHistoryId(oTrackToRemove);

            // An id of -1 or lower means the track was not found, and nothing is removed.
            if (iTrackHistoryId > -1)
            {
                var result = _oDataAccessManager.RemoveTrackFromHistoryById(iTrackHistoryId);

                LogWriter.Debug("Removed [" + result + "] track [" + oTrackToRemove.Title + "] [" + oTrackToRemove.Artist + "] from history");

                return result;
            }

            return false;
        }

        /// <summary>
        /// Checks whether the track is in history or not
        /// </summary>
        public bool TrackInHistory(DLL_Track trackToCompare)
        {
            // A null track is reported as not in history without calling the data layer.
            if (trackToCompare != null)
            {
                LogWriter.Debug("Checking history for track [" + trackToCompare.Title + "] [" + trackToCompare.Artist + "]");

                if (_oDataAccessManager.TrackInHistory(trackToCompare))
                {
                    LogWriter.Info("Track [" + trackToCompare.Title + "] [" + trackToCompare.Artist + "] : In history");
                    return true;
                }

                LogWriter.Info("Track [" + trackToCompare.Title + "] [" + trackToCompare.Artist + "] : Not in history");
            }

            return false;
        }

        /// <summary>
        /// Clears all tracks older than x days from history
        /// </summary>
        public void CleanupTrackHistory()
        {
            // The cutoff is 180 days before the current local time, the same period the
            // constructor logs.
            _oDataAccessManager.CleanUpTrackHistory(DateTime.Now.AddDays(-180d));
        }

        /// <summary>
        /// Gets all tracks from history
        /// </summary>
        public List<TrackHistoryItem> GetListeningHistory()
        {
            LogWriter.Debug("Getting listening history");
            List<TrackHistoryItem> trackHistoryItems = _oDataAccessManager.LoadTrackHistoryTitles();
            LogWriter.Debug(String.Format("Got [{0}] track history items",trackHistoryItems.Count));

            Queue<RawTrackHistoryArtist> rawTrackHistoryArtists = _oDataAccessManager.LoadTrackHistoryArtists();
            LogWriter.Debug(String.Format("Got [{0}] flat track history artists", rawTrackHistoryArtists.Count));
            foreach (TrackHistoryItem item in trackHistoryItems)
            {
                // This merge only pairs rows correctly when titles and artist rows both come in
                // ascending id order. Artist rows are consumed up to the current item's id, and
                // rows matching no item are dropped. For example, items 1 and 3 with artist rows
                // 1, 1, 2, 3 give item 1 two artists, drop row 2, and give item 3 one artist.
                while (rawTrackHistoryArtists.Count > 0 && rawTrackHistoryArtists.Peek().ID <= item.Id)
                {
                    RawTrackHistoryArtist artist = rawTrackHistoryArtists.Dequeue();

                    // add all artists to this track
                    if (artist.ID.Equals(item.Id) && !String.IsNullOrEmpty(artist.Artist.Trim()))
                    {
                        // Artist names that are empty or only whitespace are skipped; a null
                        // Artist would throw when Trim is called.
                        item.Artists.Add(artist.Artist);
                    }
                }
            }
            LogWriter.Debug(String.Format("Returning [{0}] track history items", trackHistoryItems.Count));
            return trackHistoryItems;
        }

        public bool ClearTrackHistory()
        {
            return _oDataAccessManager.ClearTrackHistory();
        }
        #endregion
    }

    /// <summary>
    /// A flat row holding one artist name, keyed by the id of the history item it belongs to.
    /// </summary>
    public class RawTrackHistoryArtist
    {
        public long ID { get; set; }
        public string Artist { get; set; }
    }
}
