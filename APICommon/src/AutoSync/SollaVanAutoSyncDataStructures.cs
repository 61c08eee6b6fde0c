/*
 * Shapes of the messages exchanged with the auto-sync endpoint. A push carries a list of Actions
 * and gets back a result code and the ids of the actions accepted. A pull sends the free item
 * counts for the playlist and shortlist and a full-sync flag. A mark-consumed message lists the
 * action ids sent with DELETE.
 */
using System.Collections.Generic;
using APICommon.ActionTracking;

namespace APICommon.AutoSync
{
    [System.Serializable]
    public class SollavanAutoSyncPushData
    {
        public string ApplicationInstanceID { get; set; }
        public int ProfileID { get; set; }
        public List<Action> Actions { get; set; }
        public bool CanHandleExtendedResponse { get; set; }
    }

    [System.Serializable]
    public class SollavanAutoSyncPushResponse
    {
        public AutoSyncPushResultCode ResultCode { get; set; }
        public List<long> PushedActionIds { get; set; }
    }

    [System.Serializable]
    public class SollavanAutoSyncPullData
    {
        public string ApplicationInstanceID { get; set; }

        public int ProfileID { get; set; }

        public int PlaylistTracklistItemsFree { get; set; }

        public int ShortlistTracklistItemsFree { get; set; }

        public bool FullSync { get; set; }

    }

    [System.Serializable]
    public class SollavanAutoSyncMarkConsumedData
    {
        public string ApplicationInstanceID { get; set; }
        public int ProfileID { get; set; }
        public List<long> ActionIds { get; set; }
    }
}
