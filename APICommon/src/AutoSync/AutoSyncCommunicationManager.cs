/*
 * Talks to one REST endpoint, the service root plus "/AutoSync", and chooses the operation by HTTP
 * verb. POST pushes actions, PUT pulls them and DELETE marks them consumed. Each method fills one
 * request object from SollaVanAutoSyncDataStructures and hands it to ApiUtils.SendRestRequest. On
 * failure it logs the exception through log4net and rethrows it with throw, keeping the stack
 * trace. SendGetDataFromOtherDevicesRequest is built on PushActions, sending a single custom-event
 * action. Apart from the logger the class keeps no state, so the calls do not depend on one
 * another's order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using APICommon.ActionTracking;
using Action = APICommon.ActionTracking.Action;
using log4net;

namespace APICommon.AutoSync
{
    public static class AutoSyncCommunicationManager
    {
        private static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Passed only to the push request; the other calls use the SendRestRequest overload
        /// without a timeout argument.
        /// </summary>
        public const int AutoSyncPushTimeoutSeconds = 60;

        /// <summary>
        /// A property rather than a field, so the root URL is read again on every call instead of
        /// being captured once.
        /// </summary>
        private static string AutoSyncEndpoint { get { return ApiUtils.RestServiceRootUrl + "/AutoSync"; } }

        public static bool MarkActionsConsumed(string appInstanceId,int profileId,List<long> actionIds)
        {
            // actionIds.Count is read before the try block, so a null list throws here without the
            // error log below.
            LogWriter.Debug("Sending MarkConsumed action for [" + actionIds.Count + "] ids");
            try
            {
                var markConsumedData = new SollavanAutoSyncMarkConsumedData
                {
                    ApplicationInstanceID = appInstanceId,
                    ProfileID = profileId,
                    ActionIds = actionIds
                };
                // A false result comes only from the reply; any exception is logged and rethrown
                // rather than turned into false.
                return ApiUtils.SendRestRequest<SollavanAutoSyncMarkConsumedData, bool>(AutoSyncEndpoint, "DELETE", markConsumedData, true, false);
            }
            catch(Exception ex)
            {
                LogWriter.Error(ErrorHandling.ExtractExceptionInfo(ex, "Failed sending MarkActionsConsumed for ["+actionIds.Count+"] actions"));
                throw;
            }
        }

        public static SollavanAutoSyncPushResponse PushActions(string appInstanceId,int profileId, List<Action> actions)
        {
            try
            {
                // CanHandleExtendedResponse is set to true on every push.
                var pushData = new SollavanAutoSyncPushData
                {
                    ApplicationInstanceID = appInstanceId,
                    ProfileID = profileId,
                    Actions = actions,
                    CanHandleExtendedResponse = true
                };

                // The guard skips building the per-action log lines when debug logging is off.
                if(LogWriter.IsDebugEnabled)
                {
                    LogWriter.Debug(String.Format("Pushing SollavanAutoSyncPushData: ApplicationInstanceID:[{0}] ProfileID[{1}]",pushData.ApplicationInstanceID,pushData.ProfileID));
                
                    foreach(var action in pushData.Actions)
                    {
                
                        LogWriter.Debug(String.Format("Action: Code[{0}] ID[{1}] Date[{2}] Status[{3}]",action.Code,action.ID,action.Date,action.Status));
                    }
                }

                var response = ApiUtils.SendRestRequest<SollavanAutoSyncPushData, SollavanAutoSyncPushResponse>(AutoSyncEndpoint, "POST", pushData, true, false, AutoSyncPushTimeoutSeconds);
                if(LogWriter.IsDebugEnabled)
                {
                    var pushedIds = "";
                    // Joins the ids with commas; for example, ids 4, 7 and 9 log as "Pushed Ids
                    // [4,7,9]". A null id list throws here only when debug logging is on.
                    foreach(var id in response.PushedActionIds)
                    {
                        if(pushedIds.Length > 0) pushedIds += ",";
                        pushedIds += id;
                    }
                    LogWriter.Debug("Pushed Ids [" + pushedIds + "]");
                }
                return response;
            }
            catch(Exception ex)
            {
                LogWriter.Error(ErrorHandling.ExtractExceptionInfo(ex));
                throw;
            }
        }

        public static List<Action> PullActions(string appInstanceId,int profileId,int playlistTracklistItemsFree,int shortlistTracklistItemsFree, bool fullSync)
        {
            var actions = new List<Action>();
            try
            {
                var pullData = new SollavanAutoSyncPullData
                    {
                        ApplicationInstanceID = appInstanceId,
                        ProfileID = profileId,
                        PlaylistTracklistItemsFree = playlistTracklistItemsFree,
                        ShortlistTracklistItemsFree = shortlistTracklistItemsFree,
                        FullSync = fullSync
                    };

                // The empty list created above is replaced by whatever the request returns,
                // including null. On failure the exception is rethrown, so the empty list is never
                // returned.
                actions = ApiUtils.SendRestRequest<SollavanAutoSyncPullData, List<Action>>(AutoSyncEndpoint, "PUT", pullData, true, false);
            }
            catch(Exception ex)
            {
                LogWriter.Error(ErrorHandling.ExtractExceptionInfo(ex));
                throw;
            }

            return actions;
        }

        public static bool SendGetDataFromOtherDevicesRequest(string appInstanceId, int profileId)
        {
            try
            {
                var customEvent = new ActionSyncCustomEvent("GetDataFromOtherDevices");
                var response = PushActions(appInstanceId,profileId,new List<Action> { customEvent });
                // Success is judged by at least one returned id, not by ResultCode. A null id list
                // throws, and the exception is logged and rethrown by the catch.
                if (response.PushedActionIds.Count > 0)
                {
                    LogWriter.Debug("Pushed GetDataFromOtherDevices request successfully");
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogWriter.Error(ErrorHandling.ExtractExceptionInfo(ex));
                throw;
            }

            // Reached only when the push returned zero ids; this case is reported as false rather
            // than as an exception.
            LogWriter.Error("Failed sending GetDataFromOtherDevices request");
            return false;
        }
    }
}
