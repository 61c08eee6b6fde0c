/*
 * Persistence contract for settings and listening history: last fetch times, suppressed genres,
 * datasource settings, per-name datasource configs and track filters each have a Load and Save
 * pair, and history items can be counted, added, looked up, removed, cleaned up by date and
 * cleared.
 */
using System;
using System.Collections.Generic;
using APICommon.Common;
using APICommon.TrackDatasourceConfig;

namespace Core.DataAccess
{
    public interface IDataAccessManager
    {
        SerializableDictionary<string, DateTime> LoadLastFetchTimes();
        /// <summary>
        /// Suppressed genres and datasource settings share one shape: an outer string key mapping
        /// to inner string-to-bool flags.
        /// </summary>
        SerializableDictionary<string, SerializableDictionary<string, bool>> LoadSupressedGenres();
        SerializableDictionary<string, SerializableDictionary<string, bool>> LoadDatasourceSettings();

        void SaveLastFetchTimes(SerializableDictionary<string, DateTime> oLastFetchTimesToSave);
        void SaveSupressedGenres(SerializableDictionary<string, SerializableDictionary<string, bool>> oSupressedGenresToSave);
        void SaveDatasourceSettings(SerializableDictionary<string, SerializableDictionary<string, bool>> datasourceSettings);

        TrackDatasourceConfig LoadTrackDatasourceConfig(string name);
        void SaveTrackDatasourceConfig(TrackDatasourceConfig config);

        List<TrackFilter> LoadFilters();
        void SaveFilters(List<TrackFilter> oFiltersToSave);
        
        ///////////
        // HISTORY
        ///////////
        int GetTrackHistoryCount();
        TrackHistoryItem GetOldestHistoryTrack();
        TrackHistoryItem GetMostRecentHistoryTrack();
        bool AddTrackToHistory(DLL_Track trackToAdd, DateTime timeListened);
        /// <summary>
        /// The two overloads differ in return type: the TrackHistoryItem list returns a long, the
        /// DLL_Track list a bool.
        /// </summary>
        long AddTracksToHistory(List<TrackHistoryItem> tracksToAdd);
        bool AddTracksToHistory(List<DLL_Track> tracksToAdd);
        /// <summary>
        /// The int id returned here is the kind RemoveTrackFromHistoryById takes.
        /// </summary>
        int GetTrackHistoryId(DLL_Track trackToFind);
        bool RemoveTrackFromHistoryById(int trackHistoryId);
        bool TrackInHistory(DLL_Track trackToFind);
        bool CleanUpTrackHistory(DateTime beforeDate);
        List<TrackHistoryItem> LoadTrackHistoryTitles();
        Queue<RawTrackHistoryArtist> LoadTrackHistoryArtists();
        bool ClearTrackHistory();
    }
}
