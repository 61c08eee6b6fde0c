/*
 * Records user and sync activity as Action objects through a shared DataAccessManager, and reads
 * fresh actions back so they can be consumed remotely and then marked consumed. Every member is
 * static and uses the one _dataAccessManager, so SetDataAccessManager must run before anything
 * else. The Save methods all follow one path: build a typed action from their arguments, pass it
 * to SaveAction, and report success when the returned id is 0 or more. Batch mode is tracked in
 * _batchingActions: StartBatchQueue turns it on, and PurgeBatchQueue throws unless that happened
 * first.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using APICommon.ActionTracking;
using APICommon.Common;
using Action = APICommon.ActionTracking.Action;

namespace Core.ActionTracking
{
    public static class ActionManager
    {
        /// <summary>
        /// True between a StartBatchQueue call and the next PurgeBatchQueue that completes;
        /// PurgeBatchQueue refuses to run while it is false. The Save methods never read it, so
        /// they call SaveAction the same way in or out of a batch.
        /// </summary>
        private static bool _batchingActions = false;
        /// <summary>
        /// Null until SetDataAccessManager is called; every other member dereferences it, so
        /// calling any of them earlier fails with a NullReferenceException.
        /// </summary>
        private static DataAccessManager _dataAccessManager;
        /// <summary>
        /// The logger is named after the type that declares this initialiser, ActionManager.
        /// </summary>
        private static readonly log4net.ILog LogWriter = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Replaces the data manager for every later call; it does not reset _batchingActions, so a
        /// batch started on the old manager still counts as open.
        /// </summary>
        public static void SetDataAccessManager(DataAccessManager dataAccessManager)
        {
            _dataAccessManager = dataAccessManager;
        }

        /// <summary>
        /// Passes the codes and cutoff straight to the data layer, which decides which actions
        /// count as expired against the threshold.
        /// </summary>
        public static void ExpireActions(List<ActionCode> codes, DateTime threshold)
        {
            _dataAccessManager.ExpireActions(codes, threshold);
        }

        /// <summary>
        /// A second call while already batching only logs a warning and then starts a new queue
        /// anyway. The flag is set after the data manager call, so if that call throws,
        /// _batchingActions keeps its previous value.
        /// </summary>
        public static void StartBatchQueue()
        {
            if (_batchingActions)
            {
                LogWriter.Warn("Starting a fresh batch queue, last one will be lost");
            }

            LogWriter.Debug("Starting Batch Queue");
            _dataAccessManager.StartBatchQueue();
            _batchingActions = true;
        }

        /// <summary>
        /// Throws a plain Exception unless StartBatchQueue ran first. The flag is cleared only
        /// after the purge returns, so if the data layer throws, batching stays on and a later
        /// purge can try again.
        /// </summary>
        public static void PurgeBatchQueue()
        {
            if (_batchingActions)
            {
                LogWriter.Debug("Purging Batch Queue");

                // The purged count is only logged, never returned to the caller.
                int purgedActions = _dataAccessManager.PurgeBatchQueue();

                LogWriter.Debug($"Purged Count[{purgedActions}] Actions from Batch Queue");

                _batchingActions = false;
            }
            else
            {
                throw new Exception("Not batching");
            }
        }

        /// <summary>
        /// tracks.Count is read for the log before the action is built, so a null list throws
        /// before anything is stored.
        /// </summary>
        public static bool SaveSyncMultiMarkListenedAction(DateTime date, List<DLL_Track> tracks)
        {
            LogWriter.Debug("Saving SyncMultiMarkListenedAction for [" + tracks.Count + "] tracks");

            ActionSyncMultiMarkListened action = new ActionSyncMultiMarkListened(date, tracks);

            long actionId = _dataAccessManager.SaveAction(action);

            // Ids of 0 and up count as saved: an id of 0 returns true, while -1 or any other
            // negative value logs an error and returns false.
            if (actionId > -1)
            {
                LogWriter.Debug("Saved with ActionID [" + actionId + "]");
                return true;
            }
            else
            {
                LogWriter.Error("Failed saving SyncMultiMarkListenedAction for [" + tracks.Count + "] tracks");
                return false;
            }
        }

        /// <summary>
        /// Same build, save and id check as the method above, without a date; only the action type
        /// differs.
        /// </summary>
        public static bool SaveSyncRemoveMultipleFromPlaylistAction(List<DLL_Track> tracks)
        {
            LogWriter.Debug("Saving SyncRemoveMultipleFromPlaylistAction for [" + tracks.Count + "] tracks");

            ActionSyncRemoveMultipleFromPlaylist action = new ActionSyncRemoveMultipleFromPlaylist(tracks);

            long actionId = _dataAccessManager.SaveAction(action);

            if (actionId > -1)
            {
                LogWriter.Debug("Saved with ActionID [" + actionId + "]");
                return true;
            }
            else
            {
                LogWriter.Error("Failed saving SyncRemoveMultipleFromPlaylistAction for [" + tracks.Count + "] tracks");
                return false;
            }
        }

        /// <summary>
        /// Shortlist counterpart of the playlist removal above, with the same id check.
        /// </summary>
        public static bool SaveSyncRemoveMultipleFromShortlistAction(List<DLL_Track> tracks)
        {
            LogWriter.Debug("Saving SaveSyncRemoveMultipleFromShortlistAction for [" + tracks.Count + "] tracks");

            ActionSyncRemoveMultipleFromShortlist action = new ActionSyncRemoveMultipleFromShortlist(tracks);

            long actionId = _dataAccessManager.SaveAction(action);

            if (actionId > -1)
            {
                LogWriter.Debug("Saved with ActionID [" + actionId + "]");
                return true;
            }
            else
            {
                LogWriter.Error("Failed saving SaveSyncRemoveMultipleFromShortlistAction for [" + tracks.Count + "] tracks");
                return false;
            }
        }

        public static bool SaveSyncAddMultipleToPlaylistAction(List<DLL_Track> tracks)
        {
            LogWriter.Debug("Saving SyncAddMultipleToPlaylistAction for [" + tracks.Count + "] tracks");

            ActionSyncAddMultipleToPlaylist action = new ActionSyncAddMultipleToPlaylist(tracks);

            long actionId = _dataAccessManager.SaveAction(action);

            if (actionId > -1)
            {
                LogWriter.Debug("Saved with ActionID [" + actionId + "]");
                return true;
            }
            else
            {
                LogWriter.Error("Failed saving SyncAddMultipleToPlaylistAction for [" + tracks.Count + "] tracks");
                return false;
            }
        }

        /// <summary>
        /// Takes filter actions instead of tracks; the count in both log lines is the number of
        /// filter actions.
        /// </summary>
        public static bool SaveSyncUpdateFiltersAction(List<SyncUpdateFiltersAction> filterActions)
        {
            LogWriter.Debug("Saving SyncUpdateFiltersAction for [" + filterActions.Count + "] filter actions");

            ActionSyncUpdateFilters action = new ActionSyncUpdateFilters(filterActions);

            long actionId = _dataAccessManager.SaveAction(action);

            if (actionId > -1)
            {
                LogWriter.Debug("Saved with ActionID [" + actionId + "]");
                return true;
            }
            else
            {
                LogWriter.Error("Failed saving SyncUpdateFiltersAction for [" + filterActions.Count + "] filter actions");
                return false;
            }
        }

        public static bool SaveSyncUpdateMultipleToShortlistAction(List<DLL_Track> tracks)
        {
            LogWriter.Debug("Saving SyncUpdateMultipleToShortlistAction for [" + tracks.Count + "] tracks");

            ActionSyncUpdateMultipleToShortlist action = new ActionSyncUpdateMultipleToShortlist(tracks);

            long actionId = _dataAccessManager.SaveAction(action);

            if (actionId > -1)
            {
                LogWriter.Debug("Saved with ActionID [" + actionId + "]");
                return true;
            }
            else
            {
                LogWriter.Error("Failed saving SyncUpdateMultipleToShortlistAction for [" + tracks.Count + "] tracks");
                return false;
            }
        }

        public static bool SaveSyncUpdateMultipleToPlaylistAction(List<DLL_Track> tracks)
        {
            LogWriter.Debug("Saving SaveSyncUpdateMultipleToPlaylistAction for [" + tracks.Count + "] tracks");

            ActionSyncUpdateMultipleToPlaylist action = new ActionSyncUpdateMultipleToPlaylist(tracks);

            long actionId = _dataAccessManager.SaveAction(action);

            if (actionId > -1)
            {
                LogWriter.Debug("Saved with ActionID [" + actionId + "]");
                return true;
            }
            else
            {
                LogWriter.Error("Failed saving SaveSyncUpdateMultipleToPlaylistAction for [" + tracks.Count + "] tracks");
                return false;
            }
        }

        /// <summary>
        /// track.Artist and track.Title are read for the log first, so a null track throws before
        /// SaveAction is reached.
        /// </summary>
        public static bool SaveSyncAddToShortlistAction(DLL_Track track)
        {
            LogWriter.Debug("Saving SyncAddToShortlistAction for track Artist[" + track.Artist + "] Title[" + track.Title + "]");

            ActionSyncAddToShortlist action = new ActionSyncAddToShortlist(track);

            long actionId = _dataAccessManager.SaveAction(action);

            if (actionId > -1)
            {
                LogWriter.Debug("Saved with ActionID [" + actionId + "]");
                return true;
            }
            else
            {
                LogWriter.Error("Failed saving SyncAddToShortlistAction for track Artist[" + track.Artist + "] Title[" + track.Title + "]");
                return false;
            }
        }

        /// <summary>
        /// Unlike the logging variants, a failed save here shows only in the false return value;
        /// nothing is logged.
        /// </summary>
        public static bool SaveSyncRemoveFromPlaylistAction(DLL_Track track)
        {
            ActionSyncRemoveFromPlaylist action = new ActionSyncRemoveFromPlaylist(track);
            long actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }

        public static bool SaveSyncRemoveFromShortlistAction(DLL_Track track)
        {
            ActionSyncRemoveFromShortlist action = new ActionSyncRemoveFromShortlist(track);
            long actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }

        public static bool SaveSyncMarkListenedAction(DLL_Track track)
        {
            LogWriter.Debug("Saving SyncMarkListenedAction for track Artist[" + track.Artist + "] Title[" + track.Title + "]");

            ActionSyncMarkListened action = new ActionSyncMarkListened(track);

            long actionId = _dataAccessManager.SaveAction(action);

            if (actionId > -1)
            {
                LogWriter.Debug("Saved with ActionID [" + actionId + "]");
                return true;
            }
            else
            {
                LogWriter.Error("Failed saving SyncMarkListenedAction for track Artist[" + track.Artist + "] Title[" + track.Title + "]");
                return false;
            }
        }

        public static bool SaveSyncMarkNotListenedAction(DLL_Track track)
        {
            ActionSyncMarkNotListened action = new ActionSyncMarkNotListened(track);
            long actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }

        /// <summary>
        /// The whole history list goes into one action, so one id and one true or false cover the
        /// entire list.
        /// </summary>
        public static bool SaveSyncAddHistoryAction(List<APICommon.Common.TrackHistoryItem> history)
        {
            ActionSyncAddHistory action = new ActionSyncAddHistory(history);
            long actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }

        public static bool SaveSyncChangeDatasourcesAction(APICommon.Common.DatasourceUserSettings settings)
        {
            ActionSyncChangeSources action = new ActionSyncChangeSources(settings);
            long actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }

        public static bool SaveSyncCustomEventAction(string name)
        {
            ActionSyncCustomEvent action = new ActionSyncCustomEvent(name);
            long actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }

        /// <summary>
        /// Wraps the dictionary in a new DatasourceFetchData with only LastFetchData set, and saves
        /// that wrapper rather than the dictionary itself.
        /// </summary>
        public static bool SaveSyncLastFetchTimesChangedAction(APICommon.Common.SerializableDictionary<string, DateTime> lastFetchTimes)
        {
            var oSyncData = new APICommon.Common.DatasourceFetchData();
            oSyncData.LastFetchData = lastFetchTimes;

            ActionSyncLastFetchTimesChanged action = new ActionSyncLastFetchTimesChanged(oSyncData);
            long actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }

        /// <summary>
        /// GetAddToShortlistActions later reads fresh actions with code AddToShortlist and casts
        /// them to this same ActionAddToShortlist type.
        /// </summary>
        public static bool SaveAddToShortlistAction(DLL_Track track)
        {
            ActionAddToShortlist action = new ActionAddToShortlist(track);
            long actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }

        /// <summary>
        /// Calls CleanCustomEventActionsWithName with the RecheckPrices name text before saving a
        /// new action; nothing from the cleanup is checked, so the save goes ahead either way.
        /// GetLastRecheckPricesAction later reads the date of the latest such action.
        /// </summary>
        public static bool SaveRecheckPricesAction()
        {
            _dataAccessManager.CleanCustomEventActionsWithName(CustomEvent.RecheckPrices.ToString());
            ActionCustomEvent action = new ActionCustomEvent(CustomEvent.RecheckPrices);
            long actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }

        /// <summary>
        /// General form of the fixed-event Save methods below; passing CustomEvent.RecheckPrices
        /// here skips the cleanup that SaveRecheckPricesAction performs.
        /// </summary>
        public static bool SaveCustomEventAction(CustomEvent customEvent)
        {
            ActionCustomEvent action = new ActionCustomEvent(customEvent);
            long actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }

        /// <summary>
        /// This and the following Save methods differ only in the CustomEvent value they store.
        /// </summary>
        public static bool SaveGetStoreChartsAction()
        {
            ActionCustomEvent action = new ActionCustomEvent(CustomEvent.GetStoreCharts);
            long actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }

        public static bool SaveGetLatestAction()
        {
            ActionCustomEvent action = new ActionCustomEvent(CustomEvent.GetLatest);
            long actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }
        public static bool SaveGetFinishedAction()
        {
            ActionCustomEvent action = new ActionCustomEvent(CustomEvent.GetFinished);
            long actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }

        public static bool SaveGetCancelledAction()
        {
            ActionCustomEvent action = new ActionCustomEvent(CustomEvent.GetCancelled);
            long actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }
        
        public static bool SaveGetLatestFollowedAction()
        {
            ActionCustomEvent action = new ActionCustomEvent(CustomEvent.GetLatestFollowed);
            long actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }

        public static bool SaveGetPopularAction()
        {
            ActionCustomEvent action = new ActionCustomEvent(CustomEvent.GetPopular);
            long actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }

        public static bool SaveGetChartPlaylistAction()
        {
            ActionCustomEvent action = new ActionCustomEvent(CustomEvent.GetChartPlaylist);
            long actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }

        public static bool SaveGetMoreByArtistAction()
        {
            ActionCustomEvent action = new ActionCustomEvent(CustomEvent.GetMoreByArtist);
            long actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }

        public static bool SaveGetMoreByLabelAction()
        {
            ActionCustomEvent action = new ActionCustomEvent(CustomEvent.GetMoreByLabel);
            long actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }

        public static bool SaveSearchAction()
        {
            ActionCustomEvent action = new ActionCustomEvent(CustomEvent.Search);
            long actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }

        public static bool SaveSearchFinishedAction()
        {
            ActionCustomEvent action = new ActionCustomEvent(CustomEvent.SearchFinished);
            long actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }

        public static bool SaveSearchCancelledAction()
        {
            ActionCustomEvent action = new ActionCustomEvent(CustomEvent.SearchCancelled);
            long actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }
        
        /// <summary>
        /// Returns DateTime.MinValue when no RecheckPrices action is found, so a caller measuring
        /// time since the last recheck sees the largest possible gap.
        /// </summary>
        public static DateTime GetLastRecheckPricesAction()
        {
            ActionCustomEvent action = _dataAccessManager.GetLastCustomEventActionWithName(CustomEvent.RecheckPrices);
            if (action == null)
            {
                return DateTime.MinValue;
            }
            
            return action.Date;
        }

        /// <summary>
        /// Stores the same ActionInAppMessageRead type as SaveInAppMessageActionTaken, with the
        /// fixed text "no action needed" in place of a caller-supplied action.
        /// </summary>
        public static bool SaveInAppMessageReadAction(APICommon.InAppMessaging.InAppMessage message)
        {
            var action = new ActionInAppMessageRead(message, "no action needed");
            var actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }

        public static bool SaveInAppMessageActionTaken(APICommon.InAppMessaging.InAppMessage message, string actionTaken)
        {
            var action = new ActionInAppMessageRead(message, actionTaken);
            var actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }

        /// <summary>
        /// The store name and tracks are bundled into one AddToStoreCartData, so a single action
        /// covers all the tracks for that store.
        /// </summary>
        public static bool SaveAddToStoreCartActions(string storeName, List<DLL_Track> tracks)
        {
            var action = new ActionAddToStoreCart(new AddToStoreCartData(storeName, tracks));
            var actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }

        public static bool SaveAddToSollavanCartAction(List<DLL_Track> tracks)
        {
            var action = new ActionAddToSollavanCart(tracks);
            var actionId = _dataAccessManager.SaveAction(action);
            return actionId > -1;
        }

        /// <summary>
        /// Reads fresh AddToShortlist actions and casts each to ActionAddToShortlist; an action of
        /// another runtime type raises InvalidCastException. Nothing is marked consumed here, so
        /// repeated calls return the same actions until MarkActionsConsumed runs.
        /// </summary>
        public static List<ActionAddToShortlist> GetAddToShortlistActions()
        {
            List<ActionAddToShortlist> returnActions = new List<ActionAddToShortlist>();

            List<Action> actions = _dataAccessManager.GetActions(ActionCode.AddToShortlist, ActionStatus.Fresh);

            foreach(Action retrievedAction in actions)
            {
                returnActions.Add((ActionAddToShortlist)retrievedAction);
            }

            return returnActions;
        }

        /// <summary>
        /// Queries the data layer once per code in a fixed order (AddToShortlist,
        /// RemoveFromShortlist, MarkListened, ShortlistToBuy, then CustomEvent), so the result is
        /// grouped by code in that order. The actions stay fresh; the caller marks them consumed
        /// afterwards.
        /// </summary>
        public static List<Action> GetActionsToConsumeRemotely()
        {
            LogWriter.Debug("Getting actions to consume remotely");

            List<Action> actions = new List<Action>();

            List<Action> addToShortlistActions = _dataAccessManager.GetActions(ActionCode.AddToShortlist, ActionStatus.Fresh);

            foreach(Action retrievedAction in addToShortlistActions)
            {
                actions.Add(retrievedAction);
            }

            List<Action> removeFromShortlistActions = _dataAccessManager.GetActions(ActionCode.RemoveFromShortlist, ActionStatus.Fresh);

            foreach (Action retrievedAction in removeFromShortlistActions)
            {
                actions.Add(retrievedAction);
            }

            List<Action> markListenedActions = _dataAccessManager.GetActions(ActionCode.MarkListened, ActionStatus.Fresh);

            foreach (Action retrievedAction in markListenedActions)
            {
                actions.Add(retrievedAction);
            }

            List<Action> markToBuyActions = _dataAccessManager.GetActions(ActionCode.ShortlistToBuy, ActionStatus.Fresh);

            foreach (Action retrievedAction in markToBuyActions)
            {
                actions.Add(retrievedAction);
            }

            List<Action> customActions = _dataAccessManager.GetActions(ActionCode.CustomEvent, ActionStatus.Fresh);

            foreach (Action retrievedAction in customActions)
            {
                // The as cast gives null when Data is not a string, so such custom events are
                // skipped, and RecheckPrices events are kept out of the remote list too. For
                // example, Data "GetLatest" is added, Data "RecheckPrices" is skipped, and a
                // non-string Data is skipped.
                string dataValue = retrievedAction.Data as string;

                if (dataValue != null && !dataValue.Equals(CustomEvent.RecheckPrices.ToString()))
                {
                    actions.Add(retrievedAction);
                }
            }

            LogWriter.Debug("Got [" + actions.Count + "] actions");

            return actions;
        }
        
        /// <summary>
        /// Passes the code list, the Fresh status and the limit to one query; the data layer picks
        /// which actions are returned, and unlike GetActionsToConsumeRemotely no RecheckPrices
        /// filter is applied.
        /// </summary>
        public static List<Action> GetOldestActionsToConsumeRemotely(List<ActionCode> actionCodes, int numberToFetch)
        {
            LogWriter.Debug("Getting oldest actions to consume remotely");

            var actions = _dataAccessManager.GetActions(actionCodes, ActionStatus.Fresh, numberToFetch);

            LogWriter.Debug("Got [" + actions.Count + "] oldest actions");

            return actions;
        }

        /// <summary>
        /// Returns the count the data layer reports; comparing it with actions.Count shows whether
        /// every action was marked. A null list throws at the log line before any change.
        /// </summary>
        public static int MarkActionsConsumed(List<Action> actions)
        {
            LogWriter.Debug("Marking actions consumed Count[" + actions.Count + "]");

            int markedConsumed = _dataAccessManager.MarkActionsConsumed(actions);

            LogWriter.Debug("No of actions marked consumed [" + markedConsumed + "]");
            return markedConsumed;
        }

        public static int MarkActionsConsumed(List<long> actionIds)
        {
            // The log lists every id, so ids 3, 7 and 9 appear as Ids[3,7,9].
            LogWriter.Debug("Marking action ids consumed Count[" + actionIds.Count + "] Ids[" + string.Join(",", actionIds) + "]");

            int markedConsumed = _dataAccessManager.MarkActionsConsumed(actionIds);

            LogWriter.Debug("No of actions marked consumed [" + markedConsumed + "]");

            return markedConsumed;
        }

        /// <summary>
        /// Takes no list; the data layer decides which actions count as sync actions.
        /// </summary>
        public static int MarkSyncActionsConsumed()
        {
            LogWriter.Debug("Marking sync actions consumed");

            int markedConsumed = _dataAccessManager.MarkSyncActionsConsumed();

            LogWriter.Debug("No of actions marked consumed [" + markedConsumed + "]");

            return markedConsumed;
        }

        /// <summary>
        /// Delegates entirely; the data layer decides what counts as a dead action.
        /// </summary>
        public static void CleanDeadActions()
        {
            _dataAccessManager.CleanDeadActions();
        }
    }
}
