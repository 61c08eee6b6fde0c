/*
 * Keeps this device's playlist, shortlist, filters, history and datasource settings in step with
 * other devices through a remote action queue. Local changes are recorded as sync actions through
 * SaveAction into ActionManager. PollChanges later pushes the oldest unconsumed ones up in
 * batches, then pulls remote actions down. Each pulled action goes to a Process method that
 * applies it through ApplicationLogic, and only the ones that succeeded are acknowledged. Static
 * flags shared across calls steer the cycle: a busy flag stops overlapping polls, catch-up mode
 * repeats push and pull until a round moves nothing, and a full-sync flag asks the next pull for
 * everything. Initialise must run first, because most members read the application logic and
 * environment settings it stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Reflection;
using Core.ActionTracking;
using APICommon.AutoSync;
using APICommon.ActionTracking;
using APICommon.Common;
using APICommon;
using log4net;
using System.Net;

namespace Core.AutoSync
{
    /// <summary>
    /// All state is static, so there is one sync state per process shared by every member. The
    /// Record methods save nothing unless AutoSyncActive is true when they are called.
    /// </summary>
    public static class AutoSyncManager
    {
        #region Variables

        /// <summary>
        /// Action codes treated as outgoing sync actions. The local queue count, the
        /// LocalQueueChanged figure and each push batch are all drawn from unconsumed actions with
        /// these codes, so a code left out of this list is never pushed by PushChangesUp.
        /// </summary>
        private static readonly List<ActionCode> AutoSyncActionsList = new List<ActionCode>()
        {
            ActionCode.SyncAddHistory,
            ActionCode.SyncUpdateFilters,
            ActionCode.SyncAddMultipleToPlaylist,
            ActionCode.SyncUpdateMultipleToPlaylist,
            ActionCode.SyncUpdateMultipleToShortlist,
            ActionCode.SyncChangeSources,
            ActionCode.SyncAddToShortlist,
            ActionCode.SyncCustomEvent,
            ActionCode.SyncMarkListened,
            ActionCode.SyncMultiListened,
            ActionCode.SyncMarkNotListened,
            ActionCode.SyncRemoveFromPlaylist,
            ActionCode.SyncRemoveMultipleFromPlaylist,
            ActionCode.SyncRemoveFromShortlist,
            ActionCode.SyncRemoveMultipleFromShortlist,
            ActionCode.SyncLastFetchTimesChanged,
        };

        private static readonly log4net.ILog LogWriter = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set only by Initialise. Reading AutoSyncActive or calling any method that touches it
        /// before then throws a NullReferenceException.
        /// </summary>
        private static ApplicationLogic _appLogic;
        /// <summary>
        /// Supplies the batch sizes and expiry days read throughout the class; also set only by
        /// Initialise.
        /// </summary>
        private static IEnvironmentSettings _envSettings;
        /// <summary>
        /// True while PollChanges or CollectFullSyncData runs. PollChanges returns at once when it
        /// is set, and DoFullSyncWithMasterLists refuses to start, so the two do not overlap
        /// through these entry points.
        /// </summary>
        private static bool _autoSyncBusy;
        /// <summary>
        /// Catch-up mode. While it is true, PushChangesUp keeps pushing batch after batch and
        /// PollChanges keeps repeating push and pull until a round moves nothing. PollChanges turns
        /// it on at its start and off at its end.
        /// </summary>
        private static bool _doCatchUp;
        /// <summary>
        /// Set when a pulled GetDataFromOtherDevices event has queued all local data. PollChanges
        /// clears it and runs one more round so that data is pushed in the same poll.
        /// </summary>
        private static bool _justProcessedSendAllDataRequest;
        /// <summary>
        /// Passed to PullActions so the pull asks for a full sync. Set after CollectFullSyncData
        /// and cleared only once a pull processes at least one action, so an empty or failed pull
        /// keeps asking.
        /// </summary>
        private static bool _doFullSyncOnNextPull = false;

        #endregion

        #region Public Events

        /// <summary>
        /// Handlers for these events run synchronously inside the sync call that raises them,
        /// through the Raise methods below, so a slow handler delays the poll or the collection.
        /// </summary>
        public delegate void AutoSyncPollStartedEventHandler();
        public delegate void AutoSyncPollFinishedEventHandler();
        /// <summary>
        /// Carries a message level and text meant for the user. Raised from HandleSyncException,
        /// from a full remote queue in PushChangesUp, and from the list-view check in
        /// PullChangesDown.
        /// </summary>
        public delegate void AutoSyncPollErrorEventHandler(MessageType type, string message);
        /// <summary>
        /// Receives the same figure as LocalQueueCount, not a total of every stored action.
        /// </summary>
        public delegate void AutoSyncLocalQueueChangedEventHandler(int count);
        /// <summary>
        /// Raised only by ProcessEmptyPlaylist, just before the playlist is cleared.
        /// </summary>
        public delegate void AutoSyncFullResyncStartedEventHandler();
        /// <summary>
        /// Raised only after CollectFullSyncData finishes queuing without an exception.
        /// </summary>
        public delegate void AutoSyncCollectFullSyncDataFinishedEventHandler();

        public static event AutoSyncPollStartedEventHandler AutoSyncPollStarted;
        public static event AutoSyncPollFinishedEventHandler AutoSyncPollFinished;
        public static event AutoSyncPollErrorEventHandler AutoSyncPollError;
        public static event AutoSyncLocalQueueChangedEventHandler LocalQueueChanged;
        public static event AutoSyncFullResyncStartedEventHandler FullResyncStarted;
        public static event AutoSyncCollectFullSyncDataFinishedEventHandler CollectFullSyncDataFinished;

        #endregion

        #region Public Properties

        /// <summary>
        /// The last result of an AutoSync. Please check the success to see if any changes to the playlist were pulled in.
        /// </summary>
        public static AutoSyncResult LastAutoSyncResult { get; private set; }

        /// <summary>
        /// Shows how many actions are waiting to be pushed to the server.
        /// </summary>
        public static int LocalQueueCount
        {
            get
            {
                // Uses the same query and per-batch maximum as a push batch, so the figure matches
                // what the next PushChangesUp batch would read rather than a separate total. The
                // query runs again on every read.
                int count = ActionManager.GetOldestActionsToConsumeRemotely(AutoSyncActionsList, _envSettings.AutoSyncPollMaxActionsPerBatch).Count;

                return count;
            }
        }

        /// <summary>
        /// Gets whether AutoSync is active.
        /// </summary>
        public static bool AutoSyncActive
        {
            get
            {
                // Read from the application settings on every call, so switching AutoSync off
                // takes effect on the next Record or poll call without reinitialising.
                return _appLogic.GetApplicationSettings().AutoSyncActive;
            }
        }

        /// <summary>
        /// Gets whether AutoSync is currently busy.
        /// </summary>
        public static bool AutoSyncIsBusy
        {
            get
            {
                return _autoSyncBusy;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initialises the AutoSyncManager with all relevant components.
        /// </summary>
        /// <param name="appLogic"></param>
        /// <param name="envSettings"></param>
        public static void Initialise(ApplicationLogic appLogic, IEnvironmentSettings envSettings)
        {
            // Stores the two collaborators every other member depends on.
            _appLogic = appLogic;
            _envSettings = envSettings;

            // Resets LastAutoSyncResult so it is never null for callers before the first poll.
            LastAutoSyncResult = new AutoSyncResult();
        }

        /// <summary>
        /// Polls for changes from the server, this will also catch up until all changes have been pushed up and down.
        /// </summary>
        /// <param name="playlistTracksFree">There's a 10,000 track limit on lists, pass in how much space is free on the playlist so we can tell the server how much our device will potentially be able to take.</param>
        /// <param name="shortlistTracksFree">There's a 10,000 track limit on lists, pass in how much space is free on the shortlist so we can tell the server how much our device will potentially be able to take.</param>
        /// <param name="listsAreDisplayingView">AutoSync requires that the lists are showing everything with a filter of All</param>
        public static void PollChanges(int playlistTracksFree, int shortlistTracksFree, bool listsAreDisplayingView)
        {
            // Does nothing at all when AutoSync is off: no events are raised and the result is not
            // reset.
            if (AutoSyncActive)
            {
                // Guards against overlapping polls, including a poll arriving while
                // CollectFullSyncData holds the busy flag. The earlier LastAutoSyncResult is left
                // untouched.
                if (_autoSyncBusy) { LogWriter.Debug("Poll already in progress, not running another this time"); return; }

                // A fresh result for each poll. The Process methods below set TracksWereAdded on
                // it, so callers read it after the finished event to see whether tracks arrived.
                LastAutoSyncResult = new AutoSyncResult();
                LastAutoSyncResult.TimeStarted = DateTime.Now;

                // Catch-up is forced on for every poll, so the loop below repeats until a round
                // pushes and pulls nothing, whatever mode a caller set earlier.
                Catchup(true);
                LogWriter.Info("Polling for changes");

                _autoSyncBusy = true;

                RaiseAutoSyncPollStartedEvent();

                // Each round pushes first, then pulls. For example, round one pushes 3 and pulls
                // 5, so another round runs; round two pushes 0 and pulls 0, so the loop ends. A
                // push of -1 (full remote queue or exception) leaves pulled at 0, which also ends
                // the loop unless a send-all request was just processed.
                while (true)
                {
                    // Pull only if the push didn't return an error
                    int pushed = PushChangesUp();

                    int pulled = 0;
                    if (pushed > -1)
                    {
                        pulled = PullChangesDown(playlistTracksFree, shortlistTracksFree, listsAreDisplayingView);
                    }

                    // A processed GetDataFromOtherDevices event has just queued every local list.
                    // Skipping the catch-up checks forces another round, so those actions are
                    // pushed before the poll ends whatever the counts were.
                    if (_justProcessedSendAllDataRequest == true)
                    {
                        _justProcessedSendAllDataRequest = false;
                        continue;
                    }

                    // Catch-up was switched on at the top of this method, so this only breaks when
                    // something called Catchup(false) during the round.
                    if (_doCatchUp == false) break;

                    LogWriter.Debug("Catchup mode [" + _doCatchUp.ToString() + "]");

                    // Both counts at or below zero means nothing moved either way, including the
                    // case where the push failed with -1.
                    if (pushed <= 0 && pulled <= 0)
                    {
                        LogWriter.Debug("NO changes were processed so not looking for more and switching off catchup mode");
                        break;
                    }
                    else
                    {
                        LogWriter.Debug("Changes were pushed or pulled down so looking for more to catch up");
                    }
                }

                // Returns to normal mode so CatchupIsOn reports false between polls.
                _doCatchUp = false;

                _autoSyncBusy = false;

                // The finished time and event come after the busy flag is cleared, so a handler of
                // the finished event may start another poll.
                LastAutoSyncResult.TimeFinished = DateTime.Now;

                RaiseAutoSyncPollFinishedEvent();
            }
        }

        /// <summary>
        /// Performs a full sync with the master lists, this will empty all your lists and refill them with the state of the master lists.
        /// There's a 10,000 track limit on lists, if you've somehow got more than 10,000 tracks on a list then this operation will collapse
        /// due to too many items on a bus.
        /// </summary>
        /// <param name="datasourceManager"></param>
        /// <param name="playlistManager"></param>
        /// <param name="shortlistManager"></param>
        /// <param name="trackHistoryManager"></param>
        public static bool DoFullSyncWithMasterLists(DatasourceManager datasourceManager, TrackListManager playlistManager, TrackListManager shortlistManager, TrackHistoryManager trackHistoryManager)
        {
            // Refuses while a poll or collection holds the busy flag or a background job is
            // already processing. A true result only means the job was started, not that the
            // collection finished.
            if (!AutoSyncIsBusy && !BackgroundJobManager.IsProcessing(true))
            {
                // CollectFullSyncData runs as a background job under the label shown. Its
                // completion is signalled by CollectFullSyncDataFinished, not by this return
                // value.
                BackgroundJobManager.StartJob(() => 
                {
                    CollectFullSyncData(datasourceManager, playlistManager, shortlistManager, trackHistoryManager);
                }, "Syncronising..");
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Collects all data relevant to this device and sends it for sending to other devices.
        /// </summary>
        private static void CollectFullSyncData(DatasourceManager datasourceManager, TrackListManager playlistManager, TrackListManager shortlistManager, TrackHistoryManager trackHistoryManager)
        {
            // Start time kept only for the elapsed-time log below.
            DateTime dt = DateTime.Now;

            // Holding the busy flag makes PollChanges return at once and blocks a second full sync
            // while everything is being queued.
            _autoSyncBusy = true;
            LogWriter.Info("CollectFullSyncData() ");

            try
            {
                // Now send everything
                SendEverythingUp(datasourceManager, playlistManager, shortlistManager, trackHistoryManager);

                // The next pull asks for a full sync only after all local data has been queued.
                // PullChangesDown keeps asking until a pull processes something.
                _doFullSyncOnNextPull = true;

                LogWriter.Info("Finished CollectFullSyncData() TimeElapsed[" + CommonHelper.FriendlyElapsedTime(dt) + "]");

                BackgroundJobManager.ShowJobFinished();
            }
            finally
            {
                // CleanupJob and the busy reset run whether or not queuing throws. An exception
                // still propagates, so the finished event below is raised only after a successful
                // collection.
                BackgroundJobManager.CleanupJob();

                _autoSyncBusy = false;
            }
            RaiseCollectFullSyncDataFinishedEvent();
        }

        /// <summary>
        /// Sends a request to the server telling it to collect all the data relevant to this user and profile and send it back to this device on the next pull.
        /// Returns true on success. Will return false if there was an exception with sending the request, then it will raise a poll error before it's returned.
        /// </summary>
        public static bool SendGetDataFromAnotherDeviceRequest()
        {
            LogWriter.Debug("Sending request to get data from another device");

            try
            {
                // Uses the application instance ID and the current profile, the same identity that
                // push and pull send. Any exception, network or not, is routed to
                // HandleSyncException before false is returned.
                AutoSyncCommunicationManager.SendGetDataFromOtherDevicesRequest(_appLogic.GetAppInstanceID(), _appLogic.GetApplicationSettings().ProfileId);
            }
            catch (Exception ex)
            {
                HandleSyncException(ex, "GetDataFromAnotherDevice");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Used in response to a get data on next pull request. Since we're just sending all our data, don't need the empty commands.
        /// </summary>
        /// <param name="datasourceManager"></param>
        /// <param name="playlistManager"></param>
        /// <param name="shortlistManager"></param>
        public static void CollectDataToSendToOtherDevices(DatasourceManager datasourceManager, TrackListManager playlistManager, TrackListManager shortlistManager)
        {
            // Leaves SendEverythingUp's history manager at null, so track history is not queued
            // here; settings, playlist, shortlist, fetch times and filters are.
            LogWriter.Debug("Collecting data to send to other devices");
            SendEverythingUp(datasourceManager, playlistManager, shortlistManager);
            LogWriter.Debug("Finished collecting data to send to other devices");
        }

        /// <summary>
        /// Sends simple requests to record most data.
        /// </summary>
        private static void SendEverythingUp(DatasourceManager datasourceManager, TrackListManager playlistManager, TrackListManager shortlistManager, TrackHistoryManager trackHistoryManager = null)
        {
            // Every action recorded below is saved between StartBatchQueue and PurgeBatchQueue.
            // Keep new Record calls inside that pair and the two calls in this order.
            ActionManager.StartBatchQueue();

            LogWriter.Info("Collecting DatasourceUserSettings");
            // Each Record call here checks AutoSyncActive itself, so with AutoSync off this method
            // queues nothing but still raises LocalQueueChanged at the end.
            RecordDatasourceUserSettingsChanged(datasourceManager.GetDatasourceUserSettings());

            // Only unlistened playlist tracks are sent. RecordTracksAddedToList splits them into
            // AddMultipleToPlaylist actions of at most AutoSyncMaxTracksInBatchAmount tracks.
            List<DLL_Track> plTracks = playlistManager.GetUnlistenedTracks();
            LogWriter.Info("Collecting Playlist tracks [" + plTracks.Count + "]");
            RecordTracksAddedToList(plTracks, TrackListType.Playlist);

            List<DLL_Track> ttTracks = shortlistManager.GetTrackList();
            LogWriter.Info("Collecting Shortlist tracks [" + ttTracks.Count + "]");
            // The shortlist goes as one action per track, because RecordTracksAddedToList throws
            // for the shortlist. Each call also raises LocalQueueChanged, so a long shortlist
            // raises that event once per track.
            foreach (DLL_Track track in ttTracks)
            {
                RecordTrackAddedToList(track, TrackListType.Shortlist);
            }

            LogWriter.Info("Collecting LastFetchTimes");
            RecordLastFetchTimesChanged(datasourceManager.GetLastFetchTimes());

            List<TrackFilter> filters = _appLogic.GetFilters();
            LogWriter.Info("Collecting Filters [" + filters.Count + "]");
            // Filters go as one UpdateFilters action whose entries are all Add. The receiving
            // ProcessUpdateFilters applies them one by one.
            RecordUpdateFilters(filters, SyncUpdateFilterActionType.Add);

            // Null when called from CollectDataToSendToOtherDevices, so history is sent only on a
            // full sync.
            if (trackHistoryManager != null)
            {
                List<TrackHistoryItem> trackHistory = trackHistoryManager.GetListeningHistory();
                LogWriter.Info("Collecting Track History [" + trackHistory.Count + "]");
                SendHistory(trackHistory);
            }

            ActionManager.PurgeBatchQueue();

            // One event after everything is queued, so listeners see the final count.
            RaiseLocalQueueChangedEvent();
        }        

        /// <summary>
        /// Changes the AutoSyncManager state to catchup.
        /// </summary>
        /// <param name="onOrOff">True means do an immediate catchup when it's finished, false means switch off catchup.</param>
        public static void Catchup(bool onOrOff)
        {
            // Only sets the flag. PollChanges forces it on at its start, so Catchup(false) during
            // a poll ends both the push loop and the poll loop after the current batch or round.
            _doCatchUp = onOrOff;
        }

        /// <summary>
        /// Gets whether we're in catchup mode or not. Catchup mode means we're going to rapid poll for changes until none are left.
        /// </summary>
        /// <returns>True if in catchup mode. False if not.</returns>
        public static bool CatchupIsOn()
        {
            return _doCatchUp;
        }

        /// <summary>
        /// Records an action for later pushing.
        /// </summary>
        /// <param name="track">Track to add.</param>
        /// <param name="listType">List to add the track to.</param>
        public static void RecordTrackAddedToList(DLL_Track track, TrackListType listType)
        {
            // The log line reads track.Artist and track.Title before the AutoSyncActive check, so
            // a null track throws even when AutoSync is off.
            LogWriter.Debug("Request to record TrackAddedToList action AutoSyncActive[" + AutoSyncActive + "] List[" + listType.ToString() + "] Artist[" + track.Artist + "] Title[" + track.Title + "]");

            if (AutoSyncActive)
            {
                // Only the shortlist is handled one track at a time. Passing the playlist throws
                // NotImplementedException before anything is saved; playlist additions go through
                // RecordTracksAddedToList instead.
                if (listType == TrackListType.Shortlist)
                {
                    SaveAction(DateTime.Now, AutoSyncAction.AddToShortlist, track);
                }
                else
                {
                    throw new NotImplementedException();
                }

                RaiseLocalQueueChangedEvent();
            }
        }

        /// <summary>
        /// Records an action for later pushing.
        /// </summary>
        /// <param name="filter">TrackFilter to add.</param>
        /// <param name="updateType">What update action was taken.</param>
        public static void RecordUpdateFilters(List<TrackFilter> filters, SyncUpdateFilterActionType updateType)
        {
            LogWriter.Debug("Request to record UpdateFilters action AutoSyncActive[" + AutoSyncActive + "] UpdateType[" + updateType.ToString() + "] FilterCount[" + filters.Count + "]");

            if (AutoSyncActive)
            {
                // Each filter becomes one SyncUpdateFiltersAction with the same update type, and
                // all of them go into a single saved action. An empty list still saves one action
                // with no entries.
                List<SyncUpdateFiltersAction> sufs = new List<SyncUpdateFiltersAction>();
                foreach (TrackFilter filter in filters)
                {
                    sufs.Add(new SyncUpdateFiltersAction(updateType, filter));
                }

                SaveAction(DateTime.Now, AutoSyncAction.UpdateFilters, sufs);

                RaiseLocalQueueChangedEvent();
            }
        }

        /// <summary>
        /// Records an action for later pushing.
        /// </summary>
        /// <param name="Tracks">Tracks that changed.</param>
        /// <param name="listType">List to change.</param>
        public static void RecordTracksUpdatedInList(List<DLL_Track> tracks, TrackListType listType)
        {
            LogWriter.Debug("Request to record TrackUpdatedInList action AutoSyncActive[" + AutoSyncActive + "] List[" + listType.ToString() + "] NoOfTracks[" + tracks.Count + "]");

            if (AutoSyncActive)
            {
                // Playlist and shortlist updates map to separate action codes. Any other list type
                // throws before anything is saved or any event is raised.
                if (listType == TrackListType.Playlist)
                {
                    SaveAction(DateTime.Now, AutoSyncAction.UpdateMultipleToPlaylist, tracks);
                }
                else if (listType == TrackListType.Shortlist)
                {
                    SaveAction(DateTime.Now, AutoSyncAction.UpdateMultipleToShortlist, tracks);
                }
                else
                {
                    throw new NotImplementedException();
                }

                RaiseLocalQueueChangedEvent();
            }
        }

        /// <summary>
        /// Records an action for later pushing.
        /// </summary>
        /// <param name="track">Tracks to add.</param>
        /// <param name="listType">List to add the tracks to.</param>
        public static void RecordTracksAddedToList(List<DLL_Track> tracks, TrackListType listType)
        {
            // Nothing is saved or raised when AutoSync is off.
            if (AutoSyncActive)
            {
                if (listType == TrackListType.Playlist)
                {
                    // Only record this type in batches
                    List<DLL_Track> toRecord = new List<DLL_Track>();
                    foreach (DLL_Track track in tracks)
                    {
                        toRecord.Add(track);

                        // Flushes a batch as soon as it reaches the configured size. For example,
                        // with a size of 500 and 1,200 tracks this saves 500, then 500, and the
                        // remaining 200 are saved after the loop.
                        if (toRecord.Count >= _envSettings.AutoSyncMaxTracksInBatchAmount)
                        {
                            SaveAction(DateTime.Now, AutoSyncAction.AddMultipleToPlaylist, toRecord);
                            toRecord.Clear();
                        }
                    }

                    // Saves the final partial batch. An empty input list saves nothing but still
                    // raises LocalQueueChanged.
                    if (toRecord.Count > 0)
                    {
                        SaveAction(DateTime.Now, AutoSyncAction.AddMultipleToPlaylist, toRecord);
                        toRecord.Clear();
                    }
                }
                else if (listType == TrackListType.Shortlist)
                {
                    // The shortlist throws. List types other than playlist and shortlist save
                    // nothing but still raise the event.
                    throw new NotImplementedException();
                }

                RaiseLocalQueueChangedEvent();
            }
        }

        /// <summary>
        /// Records an action for later pushing.
        /// </summary>
        /// <param name="track">Track to remove.</param>
        /// <param name="listType">List to remove the track from.</param>
        public static void RecordTrackRemovedFromList(DLL_Track track, TrackListType listType, bool raiseEvent = true)
        {
            // An unrecognised list type saves nothing. raiseEvent lets a caller removing many
            // tracks one at a time skip the per-call LocalQueueChanged event.
            if (AutoSyncActive)
            {
                if (listType == TrackListType.Playlist)
                {
                    SaveAction(DateTime.Now, AutoSyncAction.RemoveFromPlaylist, track);
                }
                else if (listType == TrackListType.Shortlist)
                {
                    SaveAction(DateTime.Now, AutoSyncAction.RemoveFromShortlist, track);
                }

                if (raiseEvent)
                {
                    RaiseLocalQueueChangedEvent();
                }
            }
        }

        /// <summary>
        /// Records an action for later pushing.
        /// </summary>
        /// <param name="track">Track to remove.</param>
        /// <param name="listType">List to remove the track from.</param>
        public static void RecordMultiTrackRemovedFromList(List<DLL_Track> tracks, TrackListType listType)
        {
            // Saves one action for the whole list. The push path also produces these actions by
            // merging single removals in BatchRemoveFromListActions.
            if (AutoSyncActive)
            {
                if (listType == TrackListType.Playlist)
                {
                    SaveAction(DateTime.Now, AutoSyncAction.RemoveMultipleFromPlaylist, tracks);
                }
                else if (listType == TrackListType.Shortlist)
                {
                    SaveAction(DateTime.Now, AutoSyncAction.RemoveMultipleFromShortlist, tracks);
                }

                RaiseLocalQueueChangedEvent();
            }
        }

        /// <summary>
        /// Records an action for later pushing.
        /// </summary>
        /// <param name="track">Track to mark.</param>
        public static void RecordTrackMarkedListened(DLL_Track track)
        {
            // Single mark-listened actions saved here are merged into one MultiMarkListened action
            // by BatchMarkListenedActions before each push.
            LogWriter.Info("Request to record TrackMarkListened action AutoSyncActive[" + AutoSyncActive + "] Artist[" + track.Artist + "] Title[" + track.Title + "]");

            if (AutoSyncActive)
            {
                SaveAction(DateTime.Now, AutoSyncAction.MarkListened, track);

                RaiseLocalQueueChangedEvent();
            }

            LogWriter.Info("Finished record TrackMarkListened action AutoSyncActive[" + AutoSyncActive + "] Artist[" + track.Artist + "] Title[" + track.Title + "]");
        }

        /// <summary>
        /// Records an action for later pushing.
        /// </summary>
        /// <param name="dateTime">Date marked listened.</param>
        /// <param name="tracks">Tracks marked.</param>
        public static void RecordMultiTrackMarkedListened(DateTime dateTime, List<DLL_Track> tracks)
        {
            // Unlike the other Record methods, this keeps the caller's date, which SaveAction
            // passes on to ActionManager. BatchMarkListenedActions passes the latest date of the
            // actions it merges.
            LogWriter.Debug("Request to record MultiTrackMarkListened action AutoSyncActive[" + AutoSyncActive + "] TrackCount[" + tracks.Count + "]");

            if (AutoSyncActive)
            {
                SaveAction(dateTime, AutoSyncAction.MultiMarkListened, tracks);

                RaiseLocalQueueChangedEvent();
            }
        }

        /// <summary>
        /// Records an action for later pushing.
        /// </summary>
        /// <param name="track">Track to mark.</param>
        public static void RecordTrackMarkedNotListened(DLL_Track track)
        {
            // Not merged before pushing, unlike mark-listened; each call stays its own action.
            if (AutoSyncActive)
            {
                SaveAction(DateTime.Now, AutoSyncAction.MarkNotListened, track);

                RaiseLocalQueueChangedEvent();
            }
        }

        /// <summary>
        /// Records an action for later pushing.
        /// </summary>
        /// <param name="datasourceSettings">New datasource settings.</param>
        public static void RecordDatasourceUserSettingsChanged(DatasourceUserSettings datasourceSettings)
        {
            // The whole settings object is sent, and ProcessChangeSources on the receiving side
            // replaces its settings with it.
            if (AutoSyncActive)
            {
                SaveAction(DateTime.Now, AutoSyncAction.ChangeSources, datasourceSettings);

                RaiseLocalQueueChangedEvent();
            }
        }

        /// <summary>
        /// Records an action for later pushing.
        /// </summary>
        /// <param name="lastFetchTimes">New last fetch data.</param>
        public static void RecordLastFetchTimesChanged(SerializableDictionary<string, DateTime> lastFetchTimes)
        {
            // On the receiving side, ProcessLastFetchTimesChanged reads the pulled data as a
            // DatasourceFetchData and applies its LastFetchData dictionary.
            if (AutoSyncActive)
            {
                SaveAction(DateTime.Now, AutoSyncAction.LastFetchTimesChanged, lastFetchTimes);

                RaiseLocalQueueChangedEvent();
            }
        }

        /// <summary>
        /// Records an action for later pushing.
        /// </summary>
        /// <param name="name">Event name.</param>
        public static void RecordCustomEvent(string name)
        {
            // The name is what ProcessCustomEvent switches on. Only the names listed there have
            // any effect when pulled; any other name is logged as unrecognised and left
            // unacknowledged.
            if (AutoSyncActive)
            {
                SaveAction(DateTime.Now, AutoSyncAction.CustomEvent, name);

                RaiseLocalQueueChangedEvent();
            }
        }

        /// <summary>
        /// Records an action to push tracks to history up to the server.
        /// </summary>
        /// <param name="history">Track history to record.</param>
        public static void SendHistory(List<TrackHistoryItem> history)
        {
            // Unlike the other Record methods, this raises no LocalQueueChanged event;
            // SendEverythingUp raises one after it. Batching works as in RecordTracksAddedToList,
            // sized by AutoSyncSendHistoryBatchAmount: 250 items with a size of 100 give actions
            // of 100, 100 and 50.
            if (AutoSyncActive)
            {
                // Only send history in batches
                List<TrackHistoryItem> toRecord = new List<TrackHistoryItem>();
                foreach (TrackHistoryItem item in history)
                {
                    toRecord.Add(item);

                    if (toRecord.Count >= _envSettings.AutoSyncSendHistoryBatchAmount)
                    {
                        SaveAction(DateTime.Now, AutoSyncAction.AddHistory, toRecord);
                        toRecord.Clear();
                    }
                }

                if (toRecord.Count > 0)
                {
                    SaveAction(DateTime.Now, AutoSyncAction.AddHistory, toRecord);
                    toRecord.Clear();
                }
            }
        }

        /// <summary>
        /// Clears the local queue of consumed actions.
        /// </summary>
        public static void ClearLocalQueue()
        {
            // Puts the stored sync actions into the consumed state, the same state PushChangesUp
            // gives actions after a successful push, then reports the new count.
            ActionManager.MarkSyncActionsConsumed();

            RaiseLocalQueueChangedEvent();
        }

        /// <summary>
        /// Cleans up old actions.
        /// </summary>
        public static void Cleanup()
        {
            // This expiry list holds eleven codes. It leaves out the update-multiple,
            // multi-listened and remove-multiple codes that AutoSyncActionsList includes, so
            // Cleanup does not expire actions with those five codes.
            List<ActionCode> actionsToExpire = new List<ActionCode>()
            {
                ActionCode.SyncAddHistory,
                ActionCode.SyncUpdateFilters,
                ActionCode.SyncAddMultipleToPlaylist,
                ActionCode.SyncChangeSources,
                ActionCode.SyncAddToShortlist,
                ActionCode.SyncCustomEvent,
                ActionCode.SyncMarkListened,
                ActionCode.SyncMarkNotListened,
                ActionCode.SyncRemoveFromPlaylist,
                ActionCode.SyncRemoveFromShortlist,
                ActionCode.SyncLastFetchTimesChanged,
            };

            // The cutoff is now minus AutoSyncActionExpiryDays. With 30 days, a run at noon passes
            // noon thirty days earlier; a value of 0 gives the current time as the cutoff.
            ActionManager.ExpireActions(actionsToExpire, DateTime.Now.AddDays(0 - _envSettings.AutoSyncActionExpiryDays));

            RaiseLocalQueueChangedEvent();
        }

        #endregion

        #region Private Methods

        #region Event Raising Methods

        /// <summary>
        /// Call a poll started event.
        /// </summary>
        private static void RaiseAutoSyncPollStartedEvent()
        {
            // Checks for subscribers first, because invoking an event with none throws a
            // NullReferenceException. Every Raise method in this class uses the same check.
            if (AutoSyncPollStarted != null)
            {
                AutoSyncPollStarted();
            }
        }

        /// <summary>
        /// Call a poll finished event.
        /// </summary>
        private static void RaiseAutoSyncPollFinishedEvent()
        {
            if (AutoSyncPollFinished != null)
            {
                AutoSyncPollFinished();
            }
        }

        /// <summary>
        /// Call a LocalQueueChanged event.
        /// </summary>
        private static void RaiseLocalQueueChangedEvent()
        {
            if (LocalQueueChanged != null)
            {
                // The count query runs only when someone is listening, so recording actions adds
                // no query when nothing subscribes.
                LocalQueueChanged(ActionManager.GetOldestActionsToConsumeRemotely(AutoSyncActionsList, _envSettings.AutoSyncPollMaxActionsPerBatch).Count);
            }
        }

        /// <summary>
        /// Call a FullResyncStarted event.
        /// </summary>
        private static void RaiseFullResyncStartedEvent()
        {
            if (FullResyncStarted != null)
            {
                FullResyncStarted();
            }
        }

        /// <summary>
        /// Calls the CollectFullSyncDataFinished event.
        /// </summary>
        private static void RaiseCollectFullSyncDataFinishedEvent()
        {
            if (CollectFullSyncDataFinished != null)
            {
                CollectFullSyncDataFinished();
            }
        }

        #endregion

        #region Push

        /// <summary>
        /// Push the local queue of actions up to the server.
        /// </summary>
        private static int PushChangesUp()
        {
            // Returns the total number of actions the server accepted, 0 when none were waiting,
            // or -1 when the remote queue is full or any exception occurs. PollChanges skips the
            // pull on -1.
            LogWriter.Debug("PushChangesUp()");

            int actionsPushedTotal = 0;

            DateTime dtStart = DateTime.Now;

            try
            {
                // Merging runs before the queue is read, so single mark-listened and remove
                // actions go up as fewer multi-track actions. Each merge records the new action
                // and marks the originals consumed.
                BatchMarkListenedActions();

                BatchRemoveFromListActions();

                while (true)
                {
                    DateTime dt = DateTime.Now;

                    // Push all local actions up to server
                    List<APICommon.ActionTracking.Action> toPush = ActionManager.GetOldestActionsToConsumeRemotely(AutoSyncActionsList, _envSettings.AutoSyncPollMaxActionsPerBatch);
                    LogWriter.Info("Got [" + toPush.Count + "] actions to push");

                    int actionsPushed = 0;

                    if (toPush.Count > 0)
                    {
                        LogWriter.Debug("Pushing actions..");

                        // Strip data we don't need
                        foreach (APICommon.ActionTracking.Action action in toPush)
                        {
                            // The return value is not used, so the stripping has to change the
                            // queued action objects themselves before they are sent.
                            ApiUtils.StripUnnecessaryDataFromTrackObjectInAction(action);
                        }

                        // Push actions
                        SollavanAutoSyncPushResponse autoSyncResponse = AutoSyncCommunicationManager.PushActions(_appLogic.GetAppInstanceID(), _appLogic.GetApplicationSettings().ProfileId, toPush);

                        // Log any errors
                        if (autoSyncResponse.ResultCode == AutoSyncPushResultCode.QueueFull)
                        {
                            // A full remote queue stops the whole push without marking this batch
                            // consumed, so the same actions are read again on the next poll.
                            // Batches already pushed earlier in this call stay consumed, but
                            // returning -1 hides their count.
                            LogWriter.Warn("Remote AutoSync queue full");
                            RaisePollError(MessageType.Error, "There are too many items waiting to be sent to your other devices, either sync your other devices or remove them from your account.");
                            return -1;
                        }

                        // Only mark the pushed ones consumed when we're sure they went up successfully
                        ActionManager.MarkActionsConsumed(autoSyncResponse.PushedActionIds);

                        // Counts what the server reports as pushed, not the batch size, so a
                        // partial acceptance leaves the rest queued for the next batch or poll.
                        actionsPushed = autoSyncResponse.PushedActionIds.Count;
                        actionsPushedTotal += actionsPushed;

                        RaiseLocalQueueChangedEvent();

                        LogWriter.Info(string.Format("Pushed [{0}] actions successfully TimeElapsed[{1}]",
                            autoSyncResponse.PushedActionIds.Count,
                            CommonHelper.FriendlyElapsedTime(dt))
                        );
                    }
                    else
                    {
                        actionsPushed = 0;
                    }

                    // Stops after one batch outside catch-up mode, and whenever a batch pushes
                    // nothing. In catch-up with a batch limit of 100 and 250 waiting: 100, then
                    // 100, then 50, then an empty batch ends the loop with a total of 250.
                    if (!_doCatchUp || actionsPushed <= 0) break;

                    LogWriter.Debug("Checking for more");
                }                
            }
            catch (Exception ex)
            {
                // Any failure, including one in the merge step, is reported through a poll error
                // and becomes -1. Batches already marked consumed before the failure stay
                // consumed.
                HandleSyncException(ex, "Push Changes");
                return -1;
            }

            LogWriter.Debug(string.Format("Finished PushChangesUp() TotalActionsPushed[{0}] TimeElapsed[{1}]",
                actionsPushedTotal, CommonHelper.FriendlyElapsedTime(dtStart)
            ));

            return actionsPushedTotal;
        }

        /// <summary>
        /// Batches multiple actions together to reduce server access.
        /// </summary>
        private static void BatchMarkListenedActions()
        {
            // Reads one batch of single mark-listened actions. Only one batch is merged per push;
            // single actions this query does not return stay as they are and are pushed
            // individually.
            List<APICommon.ActionTracking.Action> toPush = ActionManager.GetOldestActionsToConsumeRemotely(new List<ActionCode> { ActionCode.SyncMarkListened }, _envSettings.AutoSyncPollMaxActionsPerBatch);

            List<DLL_Track> tracksToMark = new List<DLL_Track>();
            // Starts at MinValue so the first action's date always wins. The merged action carries
            // the latest date: actions dated 10:00, 10:05 and 10:02 give 10:05.
            DateTime latestDate = DateTime.MinValue;
            foreach (APICommon.ActionTracking.Action action in toPush)
            {
                if (action.Code == ActionCode.SyncMarkListened)
                {
                    tracksToMark.Add(((DLL_Track)action.Data));

                    if (action.Date > latestDate)
                    {
                        latestDate = action.Date;
                    }
                }
            }

            // The merged action is recorded before the originals are consumed, so a failure
            // between the two steps leaves duplicates rather than losing the marks.
            if (tracksToMark.Count > 0)
            {
                RecordMultiTrackMarkedListened(latestDate, tracksToMark);
                ActionManager.MarkActionsConsumed(toPush);
            }
        }

        /// <summary>
        /// Batches multiple actions together to reduce server access.
        /// </summary>
        private static void BatchRemoveFromListActions()
        {
            // Handles the playlist, then the shortlist. Unlike the mark-listened merge, this
            // repeats until the query returns no single remove actions of that code, producing one
            // multi-track remove action per batch.
            foreach (TrackListType listType in new List<TrackListType> { TrackListType.Playlist, TrackListType.Shortlist })
            {
                ActionCode actionCodeToMonitor;
                if (listType == TrackListType.Playlist)
                {
                    actionCodeToMonitor = ActionCode.SyncRemoveFromPlaylist;
                }
                else
                {
                    actionCodeToMonitor = ActionCode.SyncRemoveFromShortlist;
                }

                List<APICommon.ActionTracking.Action> toPush = GetSingleRemoveFromListActions(actionCodeToMonitor);

                // Each pass consumes the actions it merged, so the next query returns the
                // following batch.
                while (toPush.Count > 0)
                {
                    List<DLL_Track> tracksToMark = new List<DLL_Track>();
                    DateTime latestDate = DateTime.MinValue;
                    foreach (APICommon.ActionTracking.Action action in toPush)
                    {
                        if (action.Code == actionCodeToMonitor)
                        {
                            tracksToMark.Add(((DLL_Track)action.Data));

                            if (action.Date > latestDate)
                            {
                                latestDate = action.Date;
                            }
                        }
                    }

                    if (tracksToMark.Count > 0)
                    {
                        RecordMultiTrackRemovedFromList(tracksToMark, listType);
                        ActionManager.MarkActionsConsumed(toPush);
                    }

                    toPush = GetSingleRemoveFromListActions(actionCodeToMonitor);
                }
            }
        }

        /// <summary>
        /// Fetches one batch of unconsumed actions for a single-remove code, using the push batch
        /// size as the limit.
        /// </summary>
        private static List<APICommon.ActionTracking.Action> GetSingleRemoveFromListActions(ActionCode actionCode)
        {
            return ActionManager.GetOldestActionsToConsumeRemotely(new List<ActionCode> { actionCode }, _envSettings.AutoSyncPollMaxActionsPerBatch);
        }

        /// <summary>
        /// Handles a pull or push exception by showing the correct messages in the poll error and in the wind and recording to the log.
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="operationName"></param>
        private static void HandleSyncException(Exception exception, string operationName)
        {
            // Network failures show an Information-level message asking the user to check the
            // connection, whatever the status. The status only picks the log line: the four listed
            // statuses are logged as warnings and any other as an error with full details.
            // Anything that is not a WebException shows an Error-level message and is logged in
            // full.
            if (exception is System.Net.WebException)
            {
                RaisePollError(MessageType.Information, "Error when trying sync.\n\nPlease check your network connection.");

                if ((exception as System.Net.WebException).Status == System.Net.WebExceptionStatus.Timeout)
                {
                    LogWriter.Warn(string.Format("AutoSync {0} timed out", operationName));
                }
                else if ((exception as System.Net.WebException).Status == System.Net.WebExceptionStatus.NameResolutionFailure)
                {
                    LogWriter.Warn(string.Format("AutoSync {0} name resolution failure", operationName));
                }
                else if ((exception as System.Net.WebException).Status == System.Net.WebExceptionStatus.ConnectFailure)
                {
                    LogWriter.Warn(string.Format("AutoSync {0} connect failure", operationName));
                }
                else if ((exception as System.Net.WebException).Status == System.Net.WebExceptionStatus.ConnectionClosed)
                {
                    LogWriter.Warn(string.Format("AutoSync {0} connect failure", operationName));
                }
                else
                {
                    LogWriter.Error("AutoSync Exception: " + APICommon.ErrorHandling.ExtractExceptionInfo(exception));
                }
            }
            else
            {
                RaisePollError(MessageType.Error, "There was a problem with AutoSync.\n\nIf this problem persists please generate a report in the help menu and send it to support.");
                LogWriter.Error("AutoSync Exception: " + APICommon.ErrorHandling.ExtractExceptionInfo(exception));
            }
        }

        /// <summary>
        /// Raise a poll error.
        /// </summary>
        /// <param name="error"></param>
        private static void RaisePollError(MessageType type, string message)
        {
            if (AutoSyncPollError != null)
            {
                AutoSyncPollError(type, message);
            }
        }

        #endregion

        #region Pull

        /// <summary>
        /// Polls for changes to the playlist and rebuilsd the playlist if any are found.
        /// </summary>
        private static int PullChangesDown(int playlistTracksFree, int shortlistTracksFree, bool warnIfChangesFound)
        {
            // Skips the pull while a background job is processing and returns 0, which PollChanges
            // counts as nothing pulled.
            if (!BackgroundJobManager.IsProcessing(false))
            {
                DateTime dt = DateTime.Now;

                List<APICommon.ActionTracking.Action> actions = null;
                LogWriter.Debug("Pulling changes down");
                try
                {
                    // Along with each list's free space, the full-sync flag asks the server to
                    // send everything rather than only new actions.
                    actions = AutoSyncCommunicationManager.PullActions(_appLogic.GetAppInstanceID(), _appLogic.GetApplicationSettings().ProfileId, playlistTracksFree, shortlistTracksFree, _doFullSyncOnNextPull);
                    LogWriter.Info("Pulled [" + actions.Count + "] actions to process");

                    // It's essential we don't process actions if the lists aren't showing everything, otherwise it'll destroy stuff..
                    if (actions.Count > 0 & warnIfChangesFound)
                    {
                        // The third PollChanges argument arrives here. When it is true and
                        // anything was pulled, nothing is processed or acknowledged and
                        // LastAutoSync is not updated.
                        RaisePollError(MessageType.Error, "AutoSync is trying to pull updates down and not all tracks are being shown on the lists. Please switch to showing all types so AutoSync can process the updates safely.");
                        return 0;
                    }

                    // Actions that fail are left out of the list, so only successes are
                    // acknowledged below.
                    List<long> processed = ProcessPulledActions(actions);

                    // The full-sync request is cleared only once something was processed. If every
                    // pulled action failed, the next pull asks for a full sync again.
                    if (processed.Count > 0)
                    {
                        _doFullSyncOnNextPull = false;

                        // Mark all processed actions as consumed
                        if (!AutoSyncCommunicationManager.MarkActionsConsumed(_appLogic.GetAppInstanceID(), _appLogic.GetApplicationSettings().ProfileId, processed))
                        {
                            // A failed acknowledgement is only logged and the processed count is
                            // still returned, so actions already applied can arrive again on a
                            // later pull.
                            LogWriter.Error("Failed marking AutoSync Actions as consumed, we're going to get these messages again");
                        }
                    }

                    // Records the time of each completed pull, even one that pulled nothing, and
                    // saves the settings each time.
                    _appLogic.GetApplicationSettings().LastAutoSync = DateTime.Now;
                    _appLogic.SaveApplicationSettings();

                    LogWriter.Info(string.Format("Processed [{0}] of [{1}] pulled actions successfully TimeElapsed[{2}]",
                        processed.Count,
                        actions.Count,
                        CommonHelper.FriendlyElapsedTime(dt))
                    );

                    // Returns the processed count rather than the pulled count, so a round whose
                    // actions all fail counts as nothing pulled in PollChanges.
                    return processed.Count;
                }
                catch (Exception ex)
                {
                    // Any exception in the pull, the processing or the acknowledgement returns 0.
                    // Actions applied before the exception are not acknowledged.
                    HandleSyncException(ex, "Pull Changes");
                    return 0;
                }
            }
            else
            {
                LogWriter.Debug("Background job already running so not pulling changes down");
            }

            return 0;
        }

        /// <summary>
        /// Applies the actions strictly in the order received, one at a time, collecting the IDs of
        /// those that succeed. Five actions where the third has no handler give four IDs. A handler
        /// that throws instead stops the whole list, and the exception reaches PullChangesDown.
        /// </summary>
        private static List<long> ProcessPulledActions(List<APICommon.ActionTracking.Action> actions)
        {
            List<long> processed = new List<long>();

            for (int n = 0; n < actions.Count; n++)
            {
                // n + 1 makes the logged position one-based, as in Action[1] of [5].
                LogWriter.Debug(string.Format("Processing Action[{0}] of [{1}] [{2}]", n + 1, actions.Count, actions[n].Code));
                DateTime dt = DateTime.Now;
                if (ProcessPulledAction(actions[n]))
                {
                    processed.Add(actions[n].ID);
                }
                else
                {
                    LogWriter.Error("Failed processing Action[" + actions[n].Code + "]");
                }
                LogWriter.Debug(string.Format("Processed Action[{0}] of [{1}] [{2}] TimeElapsed[{3}]",
                    n + 1, actions.Count, actions[n].Code, CommonHelper.FriendlyElapsedTime(dt)
                ));
            }

            return processed;
        }

        /// <summary>
        /// Processes pulled action with the correct process action.
        /// </summary>
        /// <param name="action"></param>
        private static bool ProcessPulledAction(APICommon.ActionTracking.Action action)
        {
            // Each code maps to its handler, and the action is cast to the matching subclass; an
            // action whose runtime type does not match throws InvalidCastException. Every code in
            // AutoSyncActionsList has a case here; any other code returns false and stays
            // unacknowledged.
            switch (action.Code)
            {
                case ActionCode.SyncCustomEvent: return ProcessCustomEvent((APICommon.ActionTracking.ActionSyncCustomEvent)action);
                case ActionCode.SyncChangeSources: return ProcessChangeSources((APICommon.ActionTracking.ActionSyncChangeSources)action);
                case ActionCode.SyncLastFetchTimesChanged: return ProcessLastFetchTimesChanged((APICommon.ActionTracking.ActionSyncLastFetchTimesChanged)action);
                case ActionCode.SyncAddHistory: return ProcessAddHistory((APICommon.ActionTracking.ActionSyncAddHistory)action);
                case ActionCode.SyncUpdateFilters: return ProcessUpdateFilters((APICommon.ActionTracking.ActionSyncUpdateFilters)action);
                case ActionCode.SyncAddMultipleToPlaylist: return ProcessAddMultipleToPlaylist((APICommon.ActionTracking.ActionSyncAddMultipleToPlaylist)action);
                case ActionCode.SyncUpdateMultipleToPlaylist: return ProcessMultiTracksUpdatedInList((APICommon.ActionTracking.ActionSyncUpdateMultipleToPlaylist)action, TrackListType.Playlist);
                case ActionCode.SyncAddToShortlist: return ProcessAddToShortlist((APICommon.ActionTracking.ActionSyncAddToShortlist)action);
                case ActionCode.SyncUpdateMultipleToShortlist: return ProcessMultiTracksUpdatedInList((APICommon.ActionTracking.ActionSyncUpdateMultipleToShortlist)action, TrackListType.Shortlist);
                case ActionCode.SyncMarkListened: return ProcessMarkListened((APICommon.ActionTracking.ActionSyncMarkListened)action);
                case ActionCode.SyncMultiListened: return ProcessMultiMarkListened((APICommon.ActionTracking.ActionSyncMultiMarkListened)action);
                case ActionCode.SyncMarkNotListened: return ProcessMarkNotListened((APICommon.ActionTracking.ActionSyncMarkNotListened)action);
                case ActionCode.SyncRemoveFromPlaylist: return ProcessRemoveFromPlaylist((APICommon.ActionTracking.ActionSyncRemoveFromPlaylist)action);
                case ActionCode.SyncRemoveMultipleFromPlaylist: return ProcessRemoveMultipleFromPlaylist((APICommon.ActionTracking.ActionSyncRemoveMultipleFromPlaylist)action);
                case ActionCode.SyncRemoveFromShortlist: return ProcessRemoveFromShortlist((APICommon.ActionTracking.ActionSyncRemoveFromShortlist)action);
                case ActionCode.SyncRemoveMultipleFromShortlist: return ProcessRemoveMultipleFromShortlist((APICommon.ActionTracking.ActionSyncRemoveMultipleFromShortlist)action);

                default: return false;
            }
        }

        /// <summary>
        /// Processes an ActionSyncCustomEvent.
        /// </summary>
        /// <param name="action"></param>
        private static bool ProcessCustomEvent(APICommon.ActionTracking.ActionSyncCustomEvent action)
        {
            // The event name is the action's data as a plain string, matched case-sensitively
            // against the names below. An unknown name is logged and returns false.
            string customEventName = (string)((APICommon.ActionTracking.Action)action).Data;
            switch (customEventName)
            {
                case ("MarkAllListened"):
                    LogWriter.Debug("Mark all playlist tracks listened");
                    // The result of MarkAllPlaylistListened decides whether the action is
                    // acknowledged.
                    return _appLogic.MarkAllPlaylistListened(false);

                case ("GetDataFromOtherDevices"):
                    LogWriter.Debug("Processing GetDataFromOtherDevices action");

                    // On success, the flag makes PollChanges run another round, so the data queued
                    // here is pushed in the same poll. When sending fails, the break falls through
                    // to return false and the request stays unacknowledged.
                    if (_appLogic.SendAllAutoSyncDataToOtherDevices())
                    {
                        _justProcessedSendAllDataRequest = true;
                        return true;
                    }

                    break;

                case ("EmptyPlaylist"):
                    return ProcessEmptyPlaylist();

                case ("EmptyShortlist"):
                    return ProcessEmptyShortlist();

                case ("EmptyFilters"):
                    return ProcessEmptyFilters();

                case ("EmptyTrackHistory"):
                    return ProcessEmptyTrackHistory();

                default:
                    LogWriter.Error("Unrecognised CustomEvent[" + customEventName + "]");
                    break;
            }

            return false;
        }

        /// <summary>
        /// Raises FullResyncStarted before clearing, so listeners hear of the resync before the
        /// playlist empties. The result of the clear decides acknowledgement.
        /// </summary>
        private static bool ProcessEmptyPlaylist()
        {
            LogWriter.Debug("Emptying playlist");
            RaiseFullResyncStartedEvent();
            return _appLogic.ClearPlaylist(false, false);
        }

        /// <summary>
        /// Unlike emptying the playlist, this raises no FullResyncStarted event.
        /// </summary>
        private static bool ProcessEmptyShortlist()
        {
            LogWriter.Debug("Emptying shortlist");
            return _appLogic.ClearShortlist(false);
        }

        /// <summary>
        /// Always reports success, since RemoveAllFilters returns nothing to check.
        /// </summary>
        private static bool ProcessEmptyFilters()
        {
            LogWriter.Debug("Emptying filters");
            _appLogic.RemoveAllFilters(false);

            return true;
        }

        /// <summary>
        /// Always reports success. A failure inside ClearTrackHistory can only surface as an
        /// exception, which aborts the rest of the pull.
        /// </summary>
        private static bool ProcessEmptyTrackHistory()
        {
            LogWriter.Debug("Emptying track history");
            _appLogic.GetTrackHistoryManager().ClearTrackHistory();

            return true;
        }

        /// <summary>
        /// Processes an ActionSyncAddHistory.
        /// </summary>
        /// <param name="action"></param>
        private static bool ProcessAddHistory(ActionSyncAddHistory action)
        {
            // Adds the whole pulled batch in one call and always reports success.
            List<TrackHistoryItem> tracks = ((List<TrackHistoryItem>)((APICommon.ActionTracking.Action)action).Data);
            LogWriter.Debug("Adding [" + tracks.Count + "] tracks to history");
            _appLogic.GetTrackHistoryManager().AddTracksToHistory(tracks);
            return true;
        }

        /// <summary>
        /// Processes an ActionSyncUpdateFilters.
        /// </summary>
        /// <param name="action"></param>
        private static bool ProcessUpdateFilters(ActionSyncUpdateFilters action)
        {
            List<SyncUpdateFiltersAction> sufs = ((List<SyncUpdateFiltersAction>)((APICommon.ActionTracking.Action)action).Data);
            LogWriter.Debug("Updating [" + sufs.Count + "] filter actions");

            // Entries are applied in list order, so a Clear followed by Adds rebuilds the filter
            // set. An update type with no case is skipped without error. Every change passes
            // false, and the result is saved once by Persist after the loop.
            foreach (SyncUpdateFiltersAction suf in sufs)
            {
                TrackFilter filter = suf.Filter;

                switch (suf.UpdateFilterAction)
                {
                    case (SyncUpdateFilterActionType.Add):
                        _appLogic.GetFilterManager().AddFilter(filter, false);
                        LogWriter.Debug("Added filter Key[" + filter.Key + "] Value[" + filter.Value + "] Type[" + filter.Type + "]");
                        break;

                    case (SyncUpdateFilterActionType.Clear):
                        _appLogic.GetFilterManager().RemoveFilters(false);
                        LogWriter.Debug("Cleared filters");
                        break;

                    case (SyncUpdateFilterActionType.Remove):
                        _appLogic.GetFilterManager().RemoveFilter(filter.Key, filter.Value, filter.Type, false);
                        LogWriter.Debug("Removed filter Key[" + filter.Key + "] Value[" + filter.Value + "] Type[" + filter.Type + "]");
                        break;

                    case (SyncUpdateFilterActionType.Update):
                        _appLogic.GetFilterManager().UpdateFilter(filter.Key, filter.Value, filter.Type, filter.Inclusive, false);
                        LogWriter.Debug("Updated filter Key[" + filter.Key + "] Value[" + filter.Value + "] Type[" + filter.Type + "]");
                        break;
                }
            }

            _appLogic.GetFilterManager().Persist();

            return true;
        }

        /// <summary>
        /// Checks a list of tracks to see if there's a preload for them and injects the preload filepaths into the tracks.
        /// </summary>
        /// <param name="tracks"></param>
        /// <returns></returns>
        private static List<DLL_Track> CheckPreloadsForAutoSyncTracks(List<DLL_Track> tracks)
        {
            // Changes each track in place and returns the same list, so callers can wrap the cast
            // in this call.
            foreach (DLL_Track track in tracks)
            {
                CheckPreloadForAutoSyncTrack(track);
            }

            return tracks;
        }

        /// <summary>
        /// Checks a single track to see if there's a preload for it and injects the preload filepath into the track.
        /// </summary>
        /// <param name="track"></param>
        /// <returns></returns>
        private static DLL_Track CheckPreloadForAutoSyncTrack(DLL_Track track)
        {
            // The preview path is always overwritten. It ends up empty unless a preload root is
            // set and the generated path passes FileIsValidMp3, so any path that came with the
            // pulled track is replaced.
            string previewPath = string.Empty;
            if (!string.IsNullOrEmpty(TrackListManager.PreloadRoot))
            {
                // Get file extension from track object, then go hunting for file
                string previewPathInGeneratedRootDir = Utils.MakeUniqueSafePreloadPreviewFilepath(TrackListManager.PreloadRoot, track);

                if (!string.IsNullOrEmpty(previewPathInGeneratedRootDir)
                    && Core.Utils.FileIsValidMp3(previewPathInGeneratedRootDir))
                {
                    previewPath = previewPathInGeneratedRootDir;
                }
            }

            track.PreloadedPreviewURL = previewPath;

            return track;
        }

        /// <summary>
        /// Processes an ActionSyncAddMultipleToPlaylist.
        /// </summary>
        /// <param name="action"></param>
        private static bool ProcessAddMultipleToPlaylist(ActionSyncAddMultipleToPlaylist action)
        {
            // Preload paths are checked before adding, so the playlist stores local paths. The
            // event is raised with the TracksAdded part of the add-or-update result.
            List<DLL_Track> tracks = CheckPreloadsForAutoSyncTracks(((List<DLL_Track>)((APICommon.ActionTracking.Action)action).Data));
            LogWriter.Debug("Adding [" + tracks.Count + "] tracks to playlist");
            _appLogic.RaiseTracksAddedToPlaylistEvent(_appLogic.AddOrUpdateTracksToPlaylist(tracks, false).TracksAdded);

            // Set even when the add reported no new tracks. PollChanges resets LastAutoSyncResult
            // at its start, so this flag covers the current poll only.
            LastAutoSyncResult.TracksWereAdded = true;

            return true;
        }

        /// <summary>
        /// Processes an ActionSyncChangeSources.
        /// </summary>
        /// <param name="action"></param>
        private static bool ProcessChangeSources(ActionSyncChangeSources action)
        {
            // The pulled settings replace the local ones and are persisted straight away.
            DatasourceUserSettings datasourceUserSettings = (DatasourceUserSettings)((APICommon.ActionTracking.Action)action).Data;

            LogWriter.Debug("Adding changed datasource settings");

            _appLogic.GetDatasourceManager().SetDatasourceUserSettings(datasourceUserSettings);
            _appLogic.GetDatasourceManager().Persist();

            return true;
        }

        /// <summary>
        /// Processes an ActionSyncAddToShortlist.
        /// </summary>
        /// <param name="action"></param>
        private static bool ProcessAddToShortlist(ActionSyncAddToShortlist action)
        {
            // The preload path is refreshed first, then LikePlaylistTrack adds the track.
            DLL_Track track = CheckPreloadForAutoSyncTrack((DLL_Track)((APICommon.ActionTracking.Action)action).Data);

            LogWriter.Debug("Adding track to shortlist");

            _appLogic.LikePlaylistTrack(track, false);

            LastAutoSyncResult.TracksWereAdded = true;

            return true;
        }

        /// <summary>
        /// Processes an ActionSyncMarkListened.
        /// </summary>
        /// <param name="action"></param>
        private static bool ProcessMarkListened(ActionSyncMarkListened action)
        {
            // The pulled track is matched to the local playlist copy, and the local copy is what
            // gets marked, using the action's own date rather than the current time.
            DLL_Track tbm = (DLL_Track)((APICommon.ActionTracking.Action)action).Data;
            DLL_Track local = _appLogic.GetPlaylistManager().GetTrackListItemThatMatches(tbm);

            LogWriter.Debug("Marking track as listened");
            // A track no longer on the playlist still returns true, so the action is acknowledged
            // rather than pulled again.
            if (local != null)
            {
                _appLogic.MarkPlaylistTrackAsListened(local, false, ((APICommon.ActionTracking.Action)action).Date);
                _appLogic.GetPlaylistManager().AddTrackToRedrawBuffer(local);
                
                // Raise a redraw event to clear up any smears
                _appLogic.RaiseUpdatePlaylistUIEvent();
            }
            else
            {
                LogWriter.Debug("No local track to mark, it's probably already been removed");
            }

            return true;
        }

        /// <summary>
        /// Processes an ActionSyncMultiMarkListened.
        /// </summary>
        /// <param name="action"></param>
        private static bool ProcessMultiMarkListened(ActionSyncMultiMarkListened action)
        {
            // All matched tracks are marked with the single date stored on the merged action,
            // which BatchMarkListenedActions set to the latest of the merged dates. The UI redraw
            // is raised once after the loop instead of once per track.
            DateTime dt = DateTime.Now;

            List<DLL_Track> tbms = (List<DLL_Track>)((APICommon.ActionTracking.Action)action).Data;

            LogWriter.Debug(string.Format("Processing MultiMarkListened TrackCount[{0}]", tbms.Count));

            foreach (DLL_Track tbm in tbms)
            {
                LogWriter.Debug("Marking track [" + tbm.DumpTrackData(false) + "] as listened");
                DLL_Track local = _appLogic.GetPlaylistManager().GetTrackListItemThatMatches(tbm);
                if (LogWriter.IsDebugEnabled)
                {
                    LogWriter.Debug("Got track handle");
                }
                if (local != null)
                {
                    _appLogic.MarkPlaylistTrackAsListened(local, false, ((APICommon.ActionTracking.Action)action).Date);
                    LogWriter.Debug("Marked listened on playlist");
                    _appLogic.GetPlaylistManager().AddTrackToRedrawBuffer(local);
                    LogWriter.Debug("Added to redraw buffer");
                }
                else
                {
                    LogWriter.Debug("No local track to mark, it's probably already been removed");
                }
                LogWriter.Debug("Finished marking track listened");
            }

            // Raise a redraw event to clear up any smears
            _appLogic.RaiseUpdatePlaylistUIEvent();

            LogWriter.Debug("Finished processing MultiMarkListened TimeElapsed[" + CommonHelper.FriendlyElapsedTime(dt) + "]");

            return true;
        }

        /// <summary>
        /// Processes an ActionSyncUpdateMultipleToPlaylist.
        /// Or processes an ActionSyncUpdateMultipleToShortlist.
        /// </summary>
        /// <param name="action"></param>
        private static bool ProcessMultiTracksUpdatedInList(APICommon.ActionTracking.Action action, TrackListType listType)
        {
            // Refreshes preload paths, then writes each pulled track's data over its local match
            // and saves it with the AutoSync label; unmatched tracks are skipped. A list type
            // other than playlist or shortlist throws before any track is touched.
            List<DLL_Track> tracks = CheckPreloadsForAutoSyncTracks(((List<DLL_Track>)((APICommon.ActionTracking.Action)action).Data));

            TrackListManager listManager;
            if (listType == TrackListType.Playlist)
            {
                listManager = _appLogic.GetPlaylistManager();
            }
            else if (listType == TrackListType.Shortlist)
            {
                listManager = _appLogic.GetShortlistManager();
            }
            else
            {
                throw new NotImplementedException();
            }

            foreach (DLL_Track trackToUpdate in tracks)
            {
                DLL_Track local = listManager.GetTrackListItemThatMatches(trackToUpdate);

                LogWriter.Debug("Updating track");
                if (local != null)
                {
                    local.OverwriteData(trackToUpdate);
                    _appLogic.GetDataAccessManager().UpdateTrackInList(local, listType, "AutoSync");
                    listManager.AddTrackToRedrawBuffer(local);
                }
                else
                {
                    LogWriter.Debug("No local track to update, it's probably already been removed");
                }
            }

            // One UI update for the list after all tracks, matching the list type chosen above.
            if (listType == TrackListType.Playlist)
            {
                _appLogic.RaiseUpdatePlaylistUIEvent();
            }
            else if (listType == TrackListType.Shortlist)
            {
                _appLogic.RaiseUpdateShortlistUIEvent();
            }
            else
            {
                throw new NotImplementedException();
            }

            return true;
        }

        /// <summary>
        /// Processes an ActionSyncMarkNotListened.
        /// </summary>
        /// <param name="action"></param>
        private static bool ProcessMarkNotListened(ActionSyncMarkNotListened action)
        {
            // Same shape as ProcessMarkListened, but no date is passed. Missing local tracks are
            // still acknowledged.
            DLL_Track tbm = (DLL_Track)((APICommon.ActionTracking.Action)action).Data;
            DLL_Track local = _appLogic.GetPlaylistManager().GetTrackListItemThatMatches(tbm);

            LogWriter.Debug("Marking track as not listened");
            if (local != null)
            {
                _appLogic.MarkPlaylistTrackAsNotListened(local, false);
                _appLogic.GetPlaylistManager().AddTrackToRedrawBuffer(local);

                // Raise a redraw event to clear up any smears
                _appLogic.RaiseUpdatePlaylistUIEvent();
            }
            else
            {
                LogWriter.Debug("No local track to mark, it's probably already been removed");
            }

            return true;
        }

        /// <summary>
        /// Processes an ActionSyncRemoveFromPlaylist.
        /// </summary>
        /// <param name="action"></param>
        private static bool ProcessRemoveFromPlaylist(ActionSyncRemoveFromPlaylist action)
        {
            // The pulled track goes straight to RemoveTrackFromPlaylist, without the local lookup
            // the mark handlers do. Always reports success.
            DLL_Track track = (DLL_Track)((APICommon.ActionTracking.Action)action).Data;

            LogWriter.Debug("Removing track from playlist");

            _appLogic.RemoveTrackFromPlaylist(track, false, false);

            return true;
        }

        /// <summary>
        /// Processes an ActionSyncRemoveMultipleFromPlaylist.
        /// </summary>
        /// <param name="action"></param>
        private static bool ProcessRemoveMultipleFromPlaylist(ActionSyncRemoveMultipleFromPlaylist action)
        {
            // Removes the whole set in one call and always reports success.
            List<DLL_Track> tracks = (List<DLL_Track>)((APICommon.ActionTracking.Action)action).Data;

            LogWriter.Debug(string.Format("Removing [{0}] tracks from playlist", tracks.Count));

            _appLogic.RemoveTracksFromPlaylist(tracks, false, false, false, false);

            return true;
        }

        /// <summary>
        /// Processes an ActionSyncRemoveFromShortlist.
        /// </summary>
        /// <param name="action"></param>
        private static bool ProcessRemoveFromShortlist(ActionSyncRemoveFromShortlist action)
        {
            // The first flag passed to RemoveTrackFromShortlist here is true, while the single
            // playlist removal above passes false. Always reports success.
            DLL_Track track = (DLL_Track)((APICommon.ActionTracking.Action)action).Data;

            LogWriter.Debug("Removing track from shortlist");

            _appLogic.RemoveTrackFromShortlist(track, true, false);

            return true;
        }

        /// <summary>
        /// Processes an ActionSyncRemoveMultipleFromShortlist.
        /// </summary>
        /// <param name="action"></param>
        private static bool ProcessRemoveMultipleFromShortlist(ActionSyncRemoveMultipleFromShortlist action)
        {
            // Removes the whole set in one call and always reports success.
            List<DLL_Track> tracks = (List<DLL_Track>)((APICommon.ActionTracking.Action)action).Data;

            LogWriter.Debug(string.Format("Removing [{0}] tracks from shortlist", tracks.Count));

            _appLogic.RemoveTracksFromShortlist(tracks, false, false);

            return true;
        }

        /// <summary>
        /// Processes an ActionSyncLastFetchTimesChanged.
        /// </summary>
        /// <param name="action"></param>
        private static bool ProcessLastFetchTimesChanged(ActionSyncLastFetchTimesChanged action)
        {
            // The pulled data is read as a DatasourceFetchData wrapper. A null wrapper or a null
            // dictionary changes nothing but still returns true, so the action is acknowledged.
            DatasourceFetchData fetchData = (DatasourceFetchData)((APICommon.ActionTracking.Action)action).Data;
            if (fetchData != null)
            {
                SerializableDictionary<string, DateTime> lastFetchTimes = fetchData.LastFetchData;
                if (lastFetchTimes != null)
                {
                    LogWriter.Debug("Updating last fetch times");

                    _appLogic.GetDatasourceManager().SetLastFetchTimes(lastFetchTimes);
                    _appLogic.GetDatasourceManager().Persist();
                }
            }

            return true;
        }

        #endregion

        #region Save Local Actions

        /// <summary>
        /// Saves an action for later pushing.
        /// </summary>
        /// <param name="syncAction">Action type to save.</param>
        /// <param name="data">Associated action data.</param>
        private static void SaveAction(DateTime date, AutoSyncAction syncAction, object data)
        {
            // Maps each AutoSyncAction to its ActionManager save call and casts data to the type
            // that call takes; data of the wrong type throws InvalidCastException. The date is
            // used only for MultiMarkListened; every other save ignores it.
            LogWriter.Debug("Request to save action Action[" + syncAction.ToString() + "]");

            switch (syncAction)
            {
                case (AutoSyncAction.AddMultipleToPlaylist):
                    ActionManager.SaveSyncAddMultipleToPlaylistAction((List<DLL_Track>)data);
                    break;

                case (AutoSyncAction.UpdateFilters):
                    ActionManager.SaveSyncUpdateFiltersAction((List<SyncUpdateFiltersAction>)data);
                    break;

                case (AutoSyncAction.UpdateMultipleToPlaylist):
                    ActionManager.SaveSyncUpdateMultipleToPlaylistAction((List<DLL_Track>)data);
                    break;

                case (AutoSyncAction.UpdateMultipleToShortlist):
                    ActionManager.SaveSyncUpdateMultipleToShortlistAction((List<DLL_Track>)data);
                    break;

                case (AutoSyncAction.AddToShortlist):
                    ActionManager.SaveSyncAddToShortlistAction((DLL_Track)data);
                    break;

                case (AutoSyncAction.RemoveFromPlaylist):
                    ActionManager.SaveSyncRemoveFromPlaylistAction((DLL_Track)data);
                    break;

                case (AutoSyncAction.RemoveMultipleFromPlaylist):
                    ActionManager.SaveSyncRemoveMultipleFromPlaylistAction((List<DLL_Track>)data);
                    break;

                case (AutoSyncAction.MarkListened):
                    ActionManager.SaveSyncMarkListenedAction((DLL_Track)data);
                    break;

                case (AutoSyncAction.MarkNotListened):
                    ActionManager.SaveSyncMarkNotListenedAction((DLL_Track)data);
                    break;

                case (AutoSyncAction.RemoveFromShortlist):
                    ActionManager.SaveSyncRemoveFromShortlistAction((DLL_Track)data);
                    break;

                case (AutoSyncAction.RemoveMultipleFromShortlist):
                    ActionManager.SaveSyncRemoveMultipleFromShortlistAction((List<DLL_Track>)data);
                    break;

                case (AutoSyncAction.AddHistory):
                    ActionManager.SaveSyncAddHistoryAction((List<TrackHistoryItem>)data);
                    break;

                case (AutoSyncAction.ChangeSources):
                    ActionManager.SaveSyncChangeDatasourcesAction((DatasourceUserSettings)data);
                    break;

                case (AutoSyncAction.CustomEvent):
                    ActionManager.SaveSyncCustomEventAction((string)data);
                    break;

                case (AutoSyncAction.LastFetchTimesChanged):
                    ActionManager.SaveSyncLastFetchTimesChangedAction((SerializableDictionary<string, DateTime>)data);
                    break;

                case (AutoSyncAction.MultiMarkListened):
                    ActionManager.SaveSyncMultiMarkListenedAction(date, (List<DLL_Track>)data);
                    break;

                default:
                    // An AutoSyncAction with no case throws, so a new action type needs a case
                    // here as well as a Record method.
                    throw new Exception("Unrecognised AutoSyncAction[" + syncAction.ToString() + "] attempted to be saved");
            }
        }

        #endregion

        #endregion
    }
}
