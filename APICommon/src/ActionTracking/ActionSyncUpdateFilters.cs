/*
 * Bundles a batch of filter changes into an Action tagged SyncUpdateFilters. Each change pairs an
 * operation (Add, Clear, Remove or Update) with a TrackFilter, and the list sits in the inherited
 * Data. ActionTrackingHelper has no case for this code, so passing it there throws.
 */
using APICommon.Common;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace APICommon.ActionTracking
{
    [Serializable]
    [XmlInclude(typeof(SyncUpdateFiltersAction))]
    [XmlInclude(typeof(SyncUpdateFilterActionType))]
    public class ActionSyncUpdateFilters : Action
    {
        public ActionSyncUpdateFilters() { }
        public ActionSyncUpdateFilters(List<SyncUpdateFiltersAction> updateActions)
            : base(ActionCode.SyncUpdateFilters)
        {
            Data = updateActions;
        }

        /// <summary>
        /// Sets only ID and Data; this constructor leaves Date and Status unassigned.
        /// </summary>
        public ActionSyncUpdateFilters(long id, List<SyncUpdateFiltersAction> updateActions)
            : base(ActionCode.SyncUpdateFilters)
        {
            ID = id;
            Data = updateActions;
        }

        public ActionSyncUpdateFilters(long id, DateTime date, ActionStatus status, List<SyncUpdateFiltersAction> updateActions)
            : base(ActionCode.SyncUpdateFilters)
        {
            ID = id;
            Date = date;
            Status = status;
            Data = updateActions;
        }
    }

    /// <summary>
    /// Describes one filter operation. The parameterless constructor and settable properties let
    /// XmlSerializer rebuild it.
    /// </summary>
    [Serializable]
    public class SyncUpdateFiltersAction
    {
        public SyncUpdateFilterActionType UpdateFilterAction { get; set; }
        public TrackFilter Filter { get; set; }

        public SyncUpdateFiltersAction() { }
        public SyncUpdateFiltersAction(SyncUpdateFilterActionType updateFilterAction, TrackFilter filter)
        {
            UpdateFilterAction = updateFilterAction;
            Filter = filter;
        }
    }

    /// <summary>
    /// The explicit values 0 to 3 name the operation applied to Filter.
    /// </summary>
    [Serializable]
    public enum SyncUpdateFilterActionType
    {
        Add = 0,
        Clear = 1,
        Remove = 2,
        Update = 3
    }
}
