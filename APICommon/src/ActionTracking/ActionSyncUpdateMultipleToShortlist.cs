/*
 * Wraps a list of DLL_Track in an Action tagged SyncUpdateMultipleToShortlist, in the same shape
 * as ActionAddToSollavanCart. ActionTrackingHelper has no serialization case for this code.
 */
using APICommon.Common;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace APICommon.ActionTracking
{
    [Serializable]
    [XmlInclude(typeof(DLL_Track))]
    public class ActionSyncUpdateMultipleToShortlist : Action
    {
        public ActionSyncUpdateMultipleToShortlist() { }
        public ActionSyncUpdateMultipleToShortlist(List<DLL_Track> tracks)
            : base(ActionCode.SyncUpdateMultipleToShortlist)
        {
            Data = tracks;
        }

        /// <summary>
        /// Restores a saved action by setting ID, Date and Status alongside the tracks.
        /// </summary>
        public ActionSyncUpdateMultipleToShortlist(long id, DateTime date, ActionStatus status, List<DLL_Track> tracks)
            : base(ActionCode.SyncUpdateMultipleToShortlist)
        {
            ID = id;
            Date = date;
            Status = status;
            Data = tracks;
        }
    }
}
