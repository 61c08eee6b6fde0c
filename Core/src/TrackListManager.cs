/*
 * Manages one in-memory track list of a given list type, backed by storage through the data-access
 * manager. It keeps a 1-based play cursor, drives the media player, and records listened, removed
 * and filtered tracks in storage, history and auto-sync. The list and its comparison index are
 * changed together so that lookups by matching properties stay consistent with the list.
 * Preloading downloads each track's preview into a local folder, optionally trims it to a middle
 * snippet, and stores the resulting path on the track. Callers are expected to load or set the
 * list before playing, and to call SetActive so that cursor resets also unload the player's media.
 */
using APICommon.Common;
using Core.AutoSync;
using Core.MediaPlayer;
using Core.WebClientWrapper;
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using Core.Audio;

namespace Core
{
    public partial class TrackListManager
    {
        /// <summary>
        /// One logger shared by every instance, named after the declaring type.
        /// </summary>
        protected static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly ConfigurationHelper _confHelper;
        private readonly TrackHistoryManager _trackHistoryManager;
        private IMediaPlayer _mediaPlayer;
        private readonly DatasourceManager _datasourceManager;
        private readonly DataAccessManager _dataAccessManager;
        private readonly IRateLimitManager _rateLimitManager;
        private IAudioService _audioService;
        /// <summary>
        /// Read and written only through the skip-buffer accessors; DecrementTrackSkipBufferCount
        /// lowers it but never below zero.
        /// </summary>
        private int _trackSkipBufferCount;
        public bool TrackSkipBufferValid;
        /// <summary>
        /// The cursor is 1-based: 0 means no track is selected, and position n refers to
        /// _trackList[n - 1]. GetTrackAtPosition and GetPlayingTrack rely on this offset.
        /// </summary>
        private int _trackListCursor;
        public int AverageNormalPreviewSeconds = 120;
        /// <summary>
        /// Filled once in the constructor from the configuration helper, using the storage path,
        /// and handed out unchanged by GetLegacyTrackList.
        /// </summary>
        private readonly Dictionary<string, DLL_Track> _legacyTrackList = new Dictionary<string, DLL_Track>();
        private List<DLL_Track> _trackList = new List<DLL_Track>();
        /// <summary>
        /// Mirrors _trackList for property-based matching. Every add or remove on the list is
        /// paired with an index update, and SetTrackList rebuilds the index from scratch.
        /// </summary>
        private readonly TrackComparisonIndex _trackListIndex = new TrackComparisonIndex();
        /// <summary>
        /// Holds 1-based cursor positions of rows whose display needs refreshing;
        /// GetTrackListItemsToRedraw drains it.
        /// </summary>
        private readonly List<int> _trackListRedrawBuffer = new List<int>();
        private readonly string _storagePath;
        private readonly string _preloadRoot;
        private readonly TrackListType _listType;
        private DLL_Track _lastListenedTrack;
        private DLL_Track _lastPlayedTrack;
        /// <summary>
        /// Only while this is true does ResetCursor unload the player's media, so an inactive list
        /// does not interrupt playback owned by another list.
        /// </summary>
        private bool _isActive;
        private bool _isLoaded;
        /// <summary>
        /// Remembers the last streaming choice so that the parameterless PlayFromCursor can replay
        /// with the same setting.
        /// </summary>
        private bool _dontStream;

        public TrackListManager(ConfigurationHelper setConfigurationHelper, IMediaPlayer setPlayer,
            IAudioService audioService,
            TrackHistoryManager setTrackHistoryManager, string setStoragePath,
            TrackListType setListType,
            DatasourceManager setDatasourceManager, DataAccessManager setDataAccessManager, string preloadRoot,
            IRateLimitManager rateLimitManager)
        {
            _confHelper = setConfigurationHelper;
            _mediaPlayer = setPlayer;
            _audioService = audioService;
            _trackHistoryManager = setTrackHistoryManager;
            _datasourceManager = setDatasourceManager;
            _dataAccessManager = setDataAccessManager;
            _rateLimitManager = rateLimitManager;
            _listType = setListType;
            _storagePath = setStoragePath;
            _preloadRoot = preloadRoot;
            // The static PreloadRoot is shared by all instances, so the most recently constructed
            // manager decides its value.
            PreloadRoot = _preloadRoot;
            // The legacy list is read from the storage path at construction, so the configuration
            // helper must already be usable at this point.
            _legacyTrackList = _confHelper.LoadLegacyTrackList(_storagePath);
        }

        /// <summary>
        /// Static, so every instance and any static caller sees the same preload folder.
        /// </summary>
        public static string PreloadRoot { get; private set; }

        /// <summary>
        /// False while a load is in progress. If the data-access call throws, the flag stays false.
        /// </summary>
        public bool IsLoaded { get { return _isLoaded; } }

        public event ProgressEventHandler ProgressUpdate;

        public delegate void ProgressEventHandler(TrackListManager l, string message, int percentComplete);

        public event NotificationMessageEventHandler NotificationMessageEvent;

        public delegate void NotificationMessageEventHandler(NotificationMessage messageType, string message);

        public event EmptyDataEventHandler NewTrackStartedPlayingEvent;

        public delegate void EmptyDataEventHandler();

        internal void RaiseNotificationMessageEvent(NotificationMessage messageType, string message)
        {
            // Takes no action when nobody has subscribed.
            if (NotificationMessageEvent != null)
            {
                NotificationMessageEvent(messageType, message);
            }
        }

        internal void RaiseNewTrackStartedPlayingEvent()
        {
            if (NewTrackStartedPlayingEvent != null)
            {
                NewTrackStartedPlayingEvent();
            }
        }

        internal void SetActive()
        {
            _isActive = true;
        }

        internal void SetInactive()
        {
            _isActive = false;
        }

        /// <summary>
        /// Clears IsLoaded, delegates the load for this list type and sort to the data-access
        /// manager, and passes on its result for whether any tracks were found.
        /// </summary>
        public bool LoadTrackList(string sortKey, string sortOrder)
        {
            _isLoaded = false;
            var foundTracks = _dataAccessManager.LoadTrackList(_listType, sortKey, sortOrder);            
            _isLoaded = true;

            return foundTracks;
        }

        /// <summary>
        /// Same as the other overload but narrowed to the given file types; no found flag is
        /// returned.
        /// </summary>
        public void LoadTrackList(string sortKey, string sortOrder, MusicFileTypes typesToLoad)
        {
            _isLoaded = false;
            _dataAccessManager.LoadTrackList(_listType, sortKey, sortOrder, typesToLoad);
            _isLoaded = true;
        }


        public int GetTrackSkipBufferCount()
        {
            return _trackSkipBufferCount;
        }

        public void SetTrackSkipBufferCount(int iNewCount)
        {
            _trackSkipBufferCount = iNewCount;
        }

        /// <summary>
        /// Acts only while the player reports Playing. The jump is a percentage of the track's
        /// duration, for example duration 200 s and iSkipPercent 25 gives 200 × 0.25 = 50 s
        /// forward. Division by 100.0 keeps the percentage fractional rather than integer.
        /// </summary>
        public void SkipPlayingTrack(int iSkipPercent)
        {
            if (_mediaPlayer.GetPlayState().Equals(MediaPlayerPlayState.Playing))
            {
                var iDuration = 0.0;
                try
                {
                    // If the duration cannot be read, it stays 0 and the skip amount below becomes
                    // 0.
                    iDuration = _mediaPlayer.GetDurationOfCurrentMedia();
                }
                catch (Exception e)
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Couldnt get duration of current media", false));
                }
                double currentPosition = 0;
                try
                {
                    // Used only in the debug log; the skip itself is relative to where playback
                    // is.
                    currentPosition = _mediaPlayer.GetCurrentMediaPosition();
                }
                catch (Exception e)
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Couldnt get cursor position of current media", false));
                }
                var iSkipAmount = 0.0;
                if (iDuration > 0)
                {
                    iSkipAmount = iDuration * (iSkipPercent / 100.0);
                }

                LogWriter.Debug("Skipping current track forward by [" + iSkipAmount +
                                "] seconds, CurrentPosition[" + currentPosition + "] MediaDuration[" + iDuration + "]");
                try
                {
                    // A failure here is logged and swallowed, so the caller is not told whether
                    // the skip happened.
                    _mediaPlayer.SkipForwardBySeconds(iSkipAmount);
                }
                catch (Exception e)
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Failed skipping forward [" + iSkipAmount + "] seconds in track", false));
                }
            }
        }

        public IMediaPlayer GetPlayer()
        {
            return _mediaPlayer;
        }

        public void SetPlayer(IMediaPlayer setPlayer)
        {
            _mediaPlayer = setPlayer;
        }

        public Dictionary<string, DLL_Track> GetLegacyTrackList()
        {
            return _legacyTrackList;
        }

        /// <summary>
        /// Returns the live list, not a copy, so changes made by callers also affect the cursor and
        /// the index.
        /// </summary>
        public List<DLL_Track> GetTrackList()
        {
            return _trackList;
        }

        public List<DLL_Track> GetUnlistenedTracks()
        {
            var unlistenedTracks = new List<DLL_Track>();
            foreach (var track in _trackList)
            {
                if (!track.Listened)
                {
                    unlistenedTracks.Add(track);
                }
            }
            return unlistenedTracks;
        }

        /// <summary>
        /// Replaces the list reference and rebuilds the index from the new list. The cursor is left
        /// untouched, so callers may need to reset it.
        /// </summary>
        public void SetTrackList(List<DLL_Track> newTrackList)
        {
            _trackList = newTrackList;
            _trackListIndex.ClearIndex();
            _trackListIndex.AddTracksToIndex(newTrackList);
        }

        /// <summary>
        /// Iterates a snapshot array so that the loop itself cannot fail with a modified-collection
        /// error; null entries are skipped.
        /// </summary>
        public List<DLL_Track> GetNonPreloadedTracks()
        {
            var nonPreloadedTracks = new List<DLL_Track>();
            var trackList = GetTrackList();
            if (trackList != null && trackList.Count > 0)
            {
                foreach (var track in trackList.ToArray())
                {
                    if (track != null && !track.IsPreloaded())
                    {
                        nonPreloadedTracks.Add(track);
                    }
                }
            }
            return nonPreloadedTracks;
        }

        public List<DLL_Track> GetPreloadedTracks()
        {
            var preloadedTracks = new List<DLL_Track>();
            var trackList = GetTrackList();
            if (trackList != null && trackList.Count > 0)
            {
                foreach (var track in trackList.ToArray())
                {
                    if (track != null && track.IsPreloaded())
                    {
                        preloadedTracks.Add(track);
                    }
                }
            }
            return preloadedTracks;
        }

        /// <summary>
        /// Finds a list entry equal by the index's comparison rules, which lets a different object
        /// describing the same track be found. Returns whatever the index returns when there is no
        /// match.
        /// </summary>
        public DLL_Track GetTrackListItemThatMatches(DLL_Track track)
        {
            return _trackListIndex.GetTrackThatMatches(track);
        }

        public bool IsTrackInList(DLL_Track track)
        {
            return _trackListIndex.TrackInIndex(track);
        }

        /// <summary>
        /// Returns false without touching the list when the filter manager has no room for one more
        /// filter. Otherwise playback is stopped and the cursor reset before any tracks are
        /// removed, so the player is never left pointing at a removed row.
        /// </summary>
        public bool FilterListThenAddFilter(FilterManager oFilterManager, TrackFilter newFilter)
        {
            if (oFilterManager.IsRoomForNewFilters(1))
            {
                //Stop player
                StopPlaying();
                //Reset cursor
                ResetCursor();

                //Remove failing tracks
                var failedTracks = new List<DLL_Track>();
                // Failing tracks are gathered first and removed afterwards, because
                // RemoveTrackFromList changes the same list being enumerated here.
                foreach (var track in GetTrackList())
                {
                    if (!oFilterManager.TrackPassesThroughFilter(track, newFilter))
                    {
                        failedTracks.Add(track);
                    }
                }

                foreach (var failedTrack in failedTracks)
                {
                    // Each removal is recorded for auto-sync, and preloaded files are kept.
                    RemoveTrackFromList(failedTrack, true, false);
                }

                // The filter is added only after the list has been pruned; the result of AddFilter
                // is returned to the caller.
                return (oFilterManager.AddFilter(newFilter, true));
            }
            return false;
        }

        /// <summary>
        /// Tidies up all tracks for listened, moves these to played list/removes them
        /// </summary>
        public void Persist()
        {
            // Nothing is cleared when the manager was built without a history manager.
            if (_trackHistoryManager != null)
            {
                ClearListenedTracks();
            }
        }

        /// <summary>
        /// Removes every listened track from the list and the index, then from the stored playlist.
        /// It returns the cleared tracks that were preloaded, so a caller can clean up their files.
        /// The cursor is not adjusted here.
        /// </summary>
        public List<DLL_Track> ClearListenedTracks()
        {
            var preloadedTracksClearedDown = new List<DLL_Track>();
            var tracksToClearDown = new List<DLL_Track>();
            foreach (var track in _trackList)
            {
                if (track.Listened)
                {
                    tracksToClearDown.Add(track);
                }
            }
            if (tracksToClearDown.Count > 0)
            {
                // Raised only when at least one track is being cleared.
                RaiseNotificationMessageEvent(NotificationMessage.General,
                    string.Format("Clearing {0} listened tracks", tracksToClearDown.Count));
            }
            foreach (var listedTrackToClearDown in tracksToClearDown)
            {
                if (listedTrackToClearDown.IsPreloaded())
                {
                    preloadedTracksClearedDown.Add(listedTrackToClearDown);
                }
                _trackList.Remove(listedTrackToClearDown);
                _trackListIndex.RemoveTrackFromIndex(listedTrackToClearDown);
            }
            _dataAccessManager.RemoveListenedTracksFromPlaylist();
            return preloadedTracksClearedDown;
        }

        public void Clear()
        {
            // Storage is cleared before memory; ClearMemory then empties the list and index and
            // resets the cursor.
            _dataAccessManager.ClearTrackList(_listType);
            ClearMemory();
        }

        public void ClearMemory()
        {
            _trackList.Clear();
            _trackListIndex.ClearIndex();
            ResetCursor();
        }

        /// <summary>
        /// Only tracks that were not yet listened are flagged, sent to history and recorded for
        /// auto-sync. Storage is then told to mark the whole playlist as listened in one call.
        /// </summary>
        public void MarkAllAsListened(bool recordForAutoSync)
        {
            var markListenedTracks = new List<DLL_Track>();
            foreach (var track in GetTrackList())
            {
                if (!track.Listened)
                {
                    markListenedTracks.Add(track);
                    track.Listened = true;
                }
            }

            _dataAccessManager.AddTracksToHistory(markListenedTracks);
            _dataAccessManager.MarkAllPlaylistTracksListened();

            if (recordForAutoSync)
            {
                AutoSyncManager.RecordMultiTrackMarkedListened(DateTime.Now, markListenedTracks);
            }
        }

        /// <summary>
        /// Writes one track for this list type; true when the update reports more than zero
        /// affected rows.
        /// </summary>
        public bool SaveTrackData(DLL_Track track)
        {
            var result = _dataAccessManager.UpdateTrackInList(track, _listType, "SaveTrackData");
            LogWriter.Debug(string.Format("Track [{0}] saved to [{1}]", track.DumpTrackData(true), _listType));
            return result > 0;
        }

        /// <summary>
        /// Batch version; true when the update reports more than zero affected rows.
        /// </summary>
        public bool SaveTrackData(List<DLL_Track> tracks)
        {
            var result = _dataAccessManager.UpdateTracksInList(tracks, _listType);
            LogWriter.Debug(string.Format("Tracks Count[{0}] saved to [{1}]", tracks.Count, _listType));
            return result > 0;
        }

        /// <summary>
        /// Does nothing except logging when the track is already listened, so repeated calls add no
        /// duplicate history or auto-sync entries. Otherwise it adds the track to history if a
        /// history manager exists, sets the flag, optionally records auto-sync, and optionally
        /// saves.
        /// </summary>
        public void MarkTrackListened(DLL_Track oTrackToMark, bool persistToStorage, bool recordForAutoSync, DateTime timeListened)
        {
            LogWriter.Info(string.Format("Marking track listened Track[{0}] persistToStorage[{1}] RecordForAutoSync[{2}] TimeListened[{3}]",
                oTrackToMark.DumpTrackData(false), persistToStorage, recordForAutoSync, timeListened));

            var start = DateTime.Now;

            if (!oTrackToMark.Listened)
            {
                if (_trackHistoryManager != null)
                {
                    _trackHistoryManager.AddTrackToHistory(oTrackToMark, timeListened);
                    LogWriter.Debug("Added track to history");
                }
                oTrackToMark.Listened = true;
                if (recordForAutoSync)
                {
                    AutoSyncManager.RecordTrackMarkedListened(oTrackToMark);
                    LogWriter.Debug("Recorded for AutoSync");
                }
                if (persistToStorage)
                {
                    SaveTrackData(oTrackToMark);
                }
            }

            LogWriter.Info("Finished marking track listened TimeElapsed[" + APICommon.Common.CommonHelper.FriendlyElapsedTime(start) + "]");
        }

        /// <summary>
        /// Only tracks not yet listened are flagged and added to history. Auto-sync and saving,
        /// however, receive the whole input list, including tracks that were already listened.
        /// </summary>
        public void MarkTracksListened(List<DLL_Track> tracksToMark, bool persistToStorage, bool recordForAutoSync, DateTime timeListened)
        {
            LogWriter.Info(string.Format("Marking [{0}] tracks listened persistToStorage[{1}] RecordForAutoSync[{2}] TimeListened[{3}]",
                tracksToMark.Count, persistToStorage, recordForAutoSync, timeListened));
            var start = DateTime.Now;

            var tracksMarkedListened = new List<DLL_Track>();
            foreach (var track in tracksToMark)
            {
                if (!track.Listened)
                {
                    track.Listened = true;
                    tracksMarkedListened.Add(track);
                }
            }
            if (_trackHistoryManager != null)
            {
                _trackHistoryManager.AddTracksToHistory(tracksMarkedListened,timeListened);
                LogWriter.Debug("Added tracks to history");
            }
            if (recordForAutoSync)
            {
                AutoSyncManager.RecordMultiTrackMarkedListened(DateTime.Now, tracksToMark);
                LogWriter.Debug("Recorded for AutoSync");
            }
            if (persistToStorage)
            {
                SaveTrackData(tracksToMark);
            }

            LogWriter.Info("Finished marking tracks listened TimeElapsed[" + APICommon.Common.CommonHelper.FriendlyElapsedTime(start) + "]");
        }

        /// <summary>
        /// Clears the flag without checking its prior state. Storage and history are updated only
        /// when persistToStorage is true.
        /// </summary>
        public void MarkTrackNotListened(DLL_Track oTrackToMark, bool persistToStorage, bool recordForAutoSync)
        {
            oTrackToMark.Listened = false;
            if (recordForAutoSync)
            {
                AutoSyncManager.RecordTrackMarkedNotListened(oTrackToMark);
            }
            if (persistToStorage)
            {
                _dataAccessManager.UpdateTrackInList(oTrackToMark, _listType, "MarkNotListened");
                // In this branch the history manager is used without a null check, so the
                // persistent path needs one to be present.
                _trackHistoryManager.RemoveTrackFromHistory(oTrackToMark);
            }
        }

        /// <summary>
        /// Remove a speccified track from the list
        /// </summary>
        /// <param name="oTrackToRemove"></param>
        /// <param name="recordForAutoSync"></param>
        /// <param name="removePreload"></param>
        public bool RemoveTrackFromList(DLL_Track oTrackToRemove, bool recordForAutoSync, bool removePreload)
        {
            // The cursor adjustment is decided before removal. For example, with the cursor at 5
            // and the removed track at position 2, the cursor becomes 4 and stays on the same
            // track. If the playing track itself is removed, the cursor stays put, so the
            // following track slides into that position and plays next.
            LogWriter.Debug("Removing track [" + oTrackToRemove.Title + "]");            

            if (recordForAutoSync)
            {
                AutoSyncManager.RecordTrackRemovedFromList(oTrackToRemove, _listType, true);
            }

            // This compares the track's 1-based position with the cursor and must run while the
            // track is still in the list.
            var pullCursorBack = GetCursorPositionOfTrack(oTrackToRemove) < _trackListCursor;
            var playNext = false;
            var activeTrack = GetPlayingTrack();
            if (activeTrack != null && activeTrack.Equals(oTrackToRemove))
            {
                // Stop player (but only if the track we're removing is playing, because it will then skip to next..)
                StopPlaying();
                playNext = true;
            }

            //Remove the track
            if (!_trackList.Remove(oTrackToRemove))
            {
                //The actual track object was different, see if we have a track that matches according to properties
                var matchTrack = GetTrackListItemThatMatches(oTrackToRemove);                
                _trackList.Remove(matchTrack);
            }

            //Remove from index
            _trackListIndex.RemoveTrackFromIndex(oTrackToRemove);                        

            _dataAccessManager.RemoveTrackFromList(oTrackToRemove, _listType);            

            if (pullCursorBack)
            {
                _trackListCursor--;
            }

            if (playNext)
            {
                // This resumes with whichever track now occupies the cursor position; if none
                // does, PlayFromCursor resets the cursor.
                PlayFromCursor();
            }

            // The preview file is removed only when asked to. An access-denied error is logged and
            // does not stop the removal; other exceptions from the cleanup propagate.
            if (removePreload && oTrackToRemove.IsPreloaded())
            {
                //Remove preloaded file if available
                try
                {
                    oTrackToRemove.CleanupPreloadedPreviewFile();
                }
                catch (UnauthorizedAccessException e)
                {
                    LogWriter.Error("Failed cleaning up preloaded preview file [" + oTrackToRemove.PreloadedPreviewURL + "] " +
                                    ErrorHandler.ExtractExceptionInfo(e, false));
                }


            }

            // Always returns true once it completes.
            return true;
        }

        /// <summary>
        /// Given a list, remove all preloads associated with those tracks
        /// </summary>
        /// <param name="tracksToRemove"></param>
        public List<DLL_Track> PullPreloadedTracksFromPlaylist(List<DLL_Track> tracksToRemove)
        {
            var explicitRemoval = new List<DLL_Track>();
            foreach (var preloadedTracks in tracksToRemove)
            {
                if (preloadedTracks.IsPreloaded())
                {
                    explicitRemoval.Add(preloadedTracks);
                }
            }

            tracksToRemove.RemoveAll((t) => t.IsPreloaded());

            return explicitRemoval;
        }

        /// <summary>
        /// Given a list, remove all preloads associated with those tracks
        /// </summary>
        /// <param name="tracksToRemove"></param>
        public List<DLL_Track> PullPreloadedTracksFromCatalogue(List<DLL_Track> tracksToRemove)
        {
            var explicitRemoval = new List<DLL_Track>();
            foreach (var preloadedTracks in tracksToRemove)
            {
                if (preloadedTracks.IsPreloaded())
                {
                    explicitRemoval.Add(preloadedTracks);
                }
            }

            return explicitRemoval;
        }

        /// <summary>
        /// Removes a group of tracks
        /// </summary>
        /// <param name="tracksToRemove"></param>
        /// <param name="recordForAutoSync"></param>
        /// <param name="removePreloads"></param>
        public bool RemoveTracksFromList(List<DLL_Track> tracksToRemove, bool recordForAutoSync, bool removePreloads)
        {
            LogWriter.Debug("Removing tracks Count[" + tracksToRemove.Count + "]");            

            // Stop the player before deleting, just to be safe
            StopPlaying();

            foreach (var trackToRemove in tracksToRemove)
            {
                //Remove the track
                if (!_trackList.Remove(trackToRemove))
                {
                    //The actual track object was different, see if we have a track that matches according to properties
                    var matchTrack = GetTrackListItemThatMatches(trackToRemove);
                    _trackList.Remove(matchTrack);
                }

                //Remove from index                
                _trackListIndex.RemoveTrackFromIndex(trackToRemove);           

                _dataAccessManager.RemoveTrackFromList(trackToRemove, _listType);

                if (removePreloads && trackToRemove.IsPreloaded())
                {
                    //Remove preloaded file if available
                    try
                    {
                        trackToRemove.CleanupPreloadedPreviewFile();
                    }
                    catch (UnauthorizedAccessException e)
                    {
                        LogWriter.Error("Failed cleaning up preloaded preview file [" + trackToRemove.PreloadedPreviewURL + "] " +
                                        ErrorHandler.ExtractExceptionInfo(e, false));
                    }
                }
            }

            // Make sure the cursor doesn't go out of bounds
            ResetCursor();

            if (recordForAutoSync)
            {
                for (var x = 0; x < tracksToRemove.Count; x++)
                {
                    var trackToRemove = tracksToRemove[x];
                    var isLast = (x == tracksToRemove.Count - 1);
                    AutoSyncManager.RecordTrackRemovedFromList(trackToRemove, _listType, isLast);
                }
            }
            return true;
        }

        /// <summary>
        /// Loads data into the list
        /// </summary>
        /// <param name="trackToAdd"></param>
        public void LoadTrackToList(DLL_Track trackToAdd)
        {
            var extantTrack = GetTrackListItemThatMatches(trackToAdd);
            if (extantTrack == null)
            {
                _trackList.Add(trackToAdd);
                _trackListIndex.AddTrackToIndex(trackToAdd);
            }
            else
            {
                //Add track data
                Utils.AddGenresToTrack(extantTrack, trackToAdd.Genres);
                extantTrack.AddPrice(trackToAdd.Prices[0].Source, trackToAdd.Prices[0].Currency, trackToAdd.Prices[0].Price);
                extantTrack.AddSource(trackToAdd.Sources[0].Source, trackToAdd.Sources[0].URL);
            }
        }

        /// <summary>
        /// Loads (an ICollection of) data into the list
        /// </summary>
        /// <param name="oTracksToAdd"></param>
        public void LoadTracksToList(List<DLL_Track> oTracksToAdd)
        {
            var processedTracks = new List<DLL_Track>();
            LogWriter.Debug("Loading [" + oTracksToAdd.Count + "] tracks to list");

            var totalTracksLoaded = 0;
            var totalInvalidTracks = 0;
            foreach (DLL_Track track in oTracksToAdd)
            {
                if (track.IsValid())
                {
                    totalTracksLoaded++;
                    _trackList.Add(track);
                    _trackListIndex.AddTrackToIndex(track);
                    processedTracks.Add(track);
                }
                else
                {
                    totalInvalidTracks++;
                }
            }
            LogWriter.Debug("TracksLoaded[" + totalTracksLoaded + "] TracksInvalid[" + totalInvalidTracks + "]");
        }

        public void StopPlaying()
        {
            _mediaPlayer.Stop();            
        }

        /// <summary>
        /// Returns the cursor to 0, meaning no track. The player's media is unloaded only while
        /// this list is active.
        /// </summary>
        public void ResetCursor()
        {
            _trackListCursor = 0;

            //Unload media to prevent current media playing
            if (_isActive)
            {
                _mediaPlayer.UnloadMedia();
            }
        }

        /// <summary>
        /// Records the old cursor for redrawing, moves the cursor to the track's 1-based position,
        /// and plays from there. If the track is not found, the position is 0, and PlayFromCursor
        /// then finds no track, resets the cursor and returns false.
        /// </summary>
        public bool PlayFromTrack(DLL_Track oTrackToPlay, bool dontStream)
        {
            _dontStream = dontStream;

            //Record currently playing track for redrawing
            _trackListRedrawBuffer.Add(_trackListCursor);

            _trackListCursor = GetCursorPositionOfTrack(oTrackToPlay);
            return PlayFromCursor(dontStream);
        }

        public int GetCursorPosition()
        {
            return _trackListCursor;
        }

        /// <summary>
        /// Linear scan matching artist and title case-insensitively. It returns the first match as
        /// a 1-based position, for example 3 for _trackList[2], and 0 when there is no match or the
        /// input is null.
        /// </summary>
        private int GetCursorPositionOfTrack(DLL_Track trackToFind)
        {
            LogWriter.Debug("Getting cursor position of track");
            if (trackToFind != null && _trackList != null)
            {
                for (var x = 0; x < _trackList.Count; x++)
                {
                    if (_trackList[x].Artist.ToLower().Equals(trackToFind.Artist.ToLower()) &&
                        _trackList[x].Title.ToLower().Equals(trackToFind.Title.ToLower()))
                    {
                        LogWriter.Debug(string.Format("Position [{0}]", (x + 1)));
                        return x + 1;
                    }
                }
            }

            LogWriter.Debug("Position [0]");
            return 0;
        }

        public DLL_Track GetPlayingTrack()
        {
            // Cursor 0 means nothing is selected, so null is returned.
            if (_trackListCursor > 0)
            {
                return GetTrackAtPosition(_trackListCursor);
            }
            return null;
        }

        public DLL_Track GetTrackAtPosition(int iPosition)
        {
            // Valid positions run from 1 to Count; anything else returns null instead of throwing.
            if (iPosition > 0 && iPosition <= GetTrackList().Count)
            {
                return GetTrackList()[iPosition - 1];
            }
            return null;
        }

        /// <summary>
        /// Works on a snapshot of the tracks that are not yet preloaded and preloads them one at a
        /// time, each one waiting on rate limits.
        /// </summary>
        public void PreloadAllTracks()
        {
            var nonPreloadedTracks = GetNonPreloadedTracks();
            LogWriter.Debug("PRELOADING " + nonPreloadedTracks.Count + " TRACKS");
            foreach (var trackToPreload in nonPreloadedTracks)
            {
                PreloadTrack(trackToPreload);
            }
            LogWriter.Debug("FINISHED PRELOADING");
        }

        private int GetPreloadedTrackCount()
        {
            var preloadedCount = 0;
            foreach (DLL_Track track in GetTrackList())
            {
                if (track.IsPreloaded())
                {
                    preloadedCount++;
                }
            }
            return preloadedCount;
        }

        public void ValidatePreloadedTracks()
        {
            LogWriter.Debug("VALIDATING [" + GetPreloadedTrackCount() + "] PRELOADED TRACKS");
            // A preload whose path is empty or whose file no longer exists on disk has its path
            // cleared.
            foreach (var preloadedTrack in GetPreloadedTracks().ToArray())
            {
                if (string.IsNullOrEmpty(preloadedTrack.PreloadedPreviewURL) ||
                    !File.Exists(preloadedTrack.PreloadedPreviewURL))
                {
                    LogWriter.Debug("TRACK [" + preloadedTrack.Title + "] Path[" + preloadedTrack.PreloadedPreviewURL + "] NOT PRELOADED CORRECTLY, preload FLUSHED");
                    preloadedTrack.PreloadedPreviewURL = null;
                }
            }
            LogWriter.Debug("FINISHED VALIDATING PRELOADED");
        }

        /// <summary>
        /// Counts the track at the cursor plus the following tracks whose Artist equals it exactly
        /// (case-sensitive), stopping at the first different artist. Returns 0 when no track sits
        /// at the cursor, including cursor 0.
        /// </summary>
        public int GetNoOfTracksFromCursorByCurrentArtist()
        {
            if (_trackListCursor > -1)
            {
                var currentTrack = GetTrackAtPosition(_trackListCursor);
                if (currentTrack != null)
                {
                    var currentArtist = currentTrack.Artist;

                    var count = 1;
                    for (var x = 1; (_trackListCursor + x) < _trackList.Count; x++)
                    {
                        if (!GetTrackAtPosition(_trackListCursor + x).Artist.Equals(currentArtist))
                            break;
                        count++;
                    }

                    return count;
                }
            }
            return 0;
        }

        /// <summary>
        /// Preload a track's preview into the preload directory
        /// </summary>
        /// <param name="oTrackToPreload"></param>
        public bool PreloadTrack(DLL_Track oTrackToPreload)
        {
            if (string.IsNullOrEmpty(_preloadRoot))
            {
                LogWriter.Warn("NOT Preloading, No Preload Directory Set for [" + oTrackToPreload.Title + "][" + oTrackToPreload.GetPreviewURL() + "]");
                return false;
            }

            LogWriter.Debug("Preloading [" + oTrackToPreload.Title + "][" + oTrackToPreload.GetPreviewURL() + "]");

            // Verify preload URL is valid
            if (_datasourceManager.TrackPreviewUrlNeedsResolving(oTrackToPreload))
            {
                LogWriter.Debug("Resolving PreviewURL..");
                _datasourceManager.ResolveExtendedTrackData(oTrackToPreload);
                LogWriter.Debug("PostResolve preloading [" + oTrackToPreload.GetPreviewURL() + "]..");
            }

            if (!Directory.Exists(_preloadRoot))
            {
                //Need to create the directory
                Directory.CreateDirectory(_preloadRoot);
            }

            string previewUrlWithSession;
            // When the datasource requires a session, the URL is rewritten by the static
            // DatasourceManager helper.
            if (_datasourceManager.TrackPreviewUrlNeedsSession(oTrackToPreload))
            {
                LogWriter.Debug("PreviewURL needs session [" + oTrackToPreload.GetPreviewURL() + "] Track[" + oTrackToPreload.Title + "]");
                previewUrlWithSession = DatasourceManager.GetSessionPreviewUrl(oTrackToPreload.GetPreviewURL());
                LogWriter.Debug("PreviewURL with session [" + previewUrlWithSession + "]");
            }
            else
            {
                previewUrlWithSession = oTrackToPreload.GetPreviewURL();
            }

            // Load preview URL, and adapt it to mutable urls
            var preloadDataSource = _datasourceManager.GetDatasourceFromPreviewURL(previewUrlWithSession, oTrackToPreload.Sources);
            // Time-sensitive datasources are given the track and re-scrape the URL through the
            // configured delayed path just before download.
            if (preloadDataSource?.Configuration != null && preloadDataSource.Configuration.TimeSensitivePreviews)
            {                
                preloadDataSource.ActivePreviewTrack = oTrackToPreload;
                previewUrlWithSession = preloadDataSource.GetValueFromConfiguredPath(previewUrlWithSession, preloadDataSource.Configuration.HtmlScrapeConfig.PreviewUrl.DelayedScrape, "DelayedPreviewUrlScrape");
            }
            var targetFile = Utils.MakeUniqueSafePreloadPreviewFilepath(_preloadRoot, oTrackToPreload);

            if (preloadDataSource != null)
            {
                // Blocks until this datasource is allowed another request; the request is recorded
                // only after a successful download, further below.
                _rateLimitManager.WaitForRateLimit(preloadDataSource.GetName());
            }

            // Checked after the rate-limit wait, so a stop requested during that wait aborts
            // before any download.
            if (BackgroundJobManager.StopIsPending())
            {
                return false;
            }

            try
            {
                using (var wcStream = new WebClientEx())
                {
                    wcStream.Headers["User-Agent"] = "Windows-Media-Player 11.0.5721.5145";                    
                    wcStream.DownloadFile(previewUrlWithSession, targetFile);
                }

                // A limit above 0 means the preview is cut to a snippet from the middle of the
                // file. The snippet is written to a temp MP3 and copied over the target once the
                // target file is free, and the temp file is then deleted. If extraction fails, the
                // full download is kept.
                var sampleLimit = _datasourceManager.GetMaxPreviewSizeFromPreviewURL(previewUrlWithSession, preloadDataSource);
                if (sampleLimit > 0)
                {
                    _audioService.SetLocalFile(targetFile);
                    var sampleTmpFile = Utils.GetRandomTempFilePath("mp3");
                    if (_audioService.ExtractAudioSnippetFromMiddle(sampleTmpFile, sampleLimit))
                    {
                        Utils.WaitForFile(targetFile);
                        File.Copy(sampleTmpFile, targetFile, true);                        
                        File.Delete(sampleTmpFile);
                    }
                }

                if (Utils.FileIsValidMp3(targetFile))
                {
                    oTrackToPreload.PreloadedPreviewURL = targetFile;
                    LogWriter.Debug("Preloaded to [" + oTrackToPreload.GetPreviewURL() + "]");
                }
                else
                {
                    LogWriter.Warn("Preloaded file [" + targetFile + "] from [" + previewUrlWithSession + "] wasn't a valid MP3");                    
                }
            }
            catch (WebException e)
            {
                LogWriter.Debug(ErrorHandler.ExtractExceptionInfo(e,
                    string.Format("Preload Track[{0}] Source[{1}] Target[{2}] FAILED", oTrackToPreload.Title, previewUrlWithSession,
                        targetFile),
                    true));
                return false;
            }
            catch (Exception e)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e,
                    string.Format("Preload Track[{0}] Source[{1}] Target[{2}] FAILED", oTrackToPreload.Title, previewUrlWithSession,
                        targetFile),
                    true));
                return false;
            }
            if (preloadDataSource != null)
            {
                _rateLimitManager.RecordRequest(preloadDataSource.GetName());
            }
            return true;
        }

        /// <summary>
        /// Reuses the streaming choice from the most recent call.
        /// </summary>
        public bool PlayFromCursor()
        {
            return PlayFromCursor(_dontStream);
        }

        /// <summary>
        /// Before playing, any last listened track is marked listened and persisted. When the
        /// cursor holds no track, the cursor is reset and false is returned; otherwise the result
        /// of PlayTrack is passed on.
        /// </summary>
        public bool PlayFromCursor(bool dontStream)
        {
            _dontStream = dontStream;
            var oTrack = GetTrackAtPosition(_trackListCursor);
            SetLastListenedTrackToListened();
            if (oTrack != null)
            {
                return PlayTrack(oTrack, dontStream);
            }
            ResetCursor();
            return false;
        }

        /// <summary>
        /// Marking goes through MarkTrackListened with persistence and auto-sync; that method
        /// already ignores a track that is listened.
        /// </summary>
        private void SetLastListenedTrackToListened()
        {
            if (_lastListenedTrack != null)
            {
                MarkTrackListened(_lastListenedTrack, true, true, DateTime.Now);
            }
        }

        public int GetUnlistenedCount()
        {
            var count = 0;
            // Counts over a snapshot array, so the count reflects the list at the moment of the
            // copy.
            foreach (var track in GetTrackList().ToArray())
            {
                if (!track.Listened)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Never lets the count drop below zero.
        /// </summary>
        private void DecrementTrackSkipBufferCount()
        {
            if (_trackSkipBufferCount > 0)
            {
                _trackSkipBufferCount--;
            }
        }

        private static string DebugLogDumpSummaryTrackData(DLL_Track track)
        {
            return "Artist[" + track.Artist + "] Title[" + track.Title + "]";
        }

        /// <summary>
        /// Stores the track's 1-based position, or 0 when the track is not in the list.
        /// </summary>
        internal void AddTrackToRedrawBuffer(DLL_Track track)
        {
            _trackListRedrawBuffer.Add(GetCursorPositionOfTrack(track));
        }

        /// <summary>
        /// Returns a copy of the current buffer (and clears it)
        /// </summary>
        public List<int> GetTrackListItemsToRedraw()
        {
            // The copy is taken before clearing, so the caller keeps the entries while the buffer
            // starts empty for the next round.
            var returnBuffer = new List<int>(_trackListRedrawBuffer);
            _trackListRedrawBuffer.Clear();
            return returnBuffer;
        }

        /// <summary>
        /// Acts only when the cursor is beyond the first track. It remembers the current track,
        /// queues its row for redraw, steps the cursor back by one and plays. For example, cursor 4
        /// becomes 3; cursor 1 or 0 returns false with no change.
        /// </summary>
        public bool PlayPreviousTrack(bool dontStream)
        {
            _dontStream = dontStream;
            if (_trackListCursor > 1) // 1, Because cursor starts at 1
            {
                _lastPlayedTrack = GetTrackAtPosition(_trackListCursor);

                //Record currently playing track for redrawing
                _trackListRedrawBuffer.Add(_trackListCursor);

                _trackListCursor--;
                return PlayFromCursor(dontStream);
            }
            return false;
        }
    }

    /// <summary>
    /// Plain holder for a track's tag fields, set through the constructor and read or changed
    /// through matching properties, with no validation.
    /// </summary>
    public class TrackTAGS
    {
        private string _Title;
        private string _Artist;
        private string _Remixer;
        private string _Label;
        private string _Year;
        private string _Genre;
        private string _CoverArt;
        private string _CoverArt_MIME;
        public TrackTAGS(string Title, string Artist, string Remixer, string Label, string Year, string Genre, string CoverArt, string CoverArt_MIME)
        {
            _Title = Title;
            _Artist = Artist;
            _Remixer = Remixer;
            _Label = Label;
            _Year = Year;
            _Genre = Genre;
            _CoverArt = CoverArt;
            _CoverArt_MIME = CoverArt_MIME;
        }
        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }
        public string Artist
        {
            get { return _Artist; }
            set { _Artist = value; }
        }
        public string Remixer
        {
            get { return _Remixer; }
            set { _Remixer = value; }
        }
        public string Label
        {
            get { return _Label; }
            set { _Label = value; }
        }
        public string Year
        {
            get { return _Year; }
            set { _Year = value; }
        }
        public string Genre
        {
            get { return _Genre; }
            set { _Genre = value; }
        }
        public string CoverArt
        {
            get { return _CoverArt; }
            set { _CoverArt = value; }
        }
        public string CoverArt_MIME
        {
            get { return _CoverArt_MIME; }
            set { _CoverArt_MIME = value; }
        }
    }
}
