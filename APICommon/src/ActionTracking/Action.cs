/*
 * Defines the records that carry user actions through auto-sync: a base Action with an id,
 * timestamp, action code, status and an untyped Data payload, plus one subclass per kind of action
 * that fixes the code and the payload type. Subclass constructors call base(code), which stamps
 * the current local time and the Fresh status and sets ID to 0. The fuller constructors then
 * overwrite those values with the ones passed in. Because Data is declared as object,
 * XmlSerializer can write and read a subclass or its payload only if the type is named in an
 * XmlInclude attribute. That is why both the base class and each subclass carry these attributes.
 * The parameterless constructors exist for the serializer, which needs one on every type it
 * creates.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using APICommon.Common;

namespace APICommon.ActionTracking
{
    /// <summary>
    /// Base type for all synced actions. Each subclass that travels as an Action must be listed
    /// here for XmlSerializer to handle it.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(ActionAddToShortlist))]
    [XmlInclude(typeof(ActionAddToSollavanCart))]
    [XmlInclude(typeof(ActionAddToStoreCart))]
    [XmlInclude(typeof(ActionInAppMessageRead))]
    [XmlInclude(typeof(ActionCustomEvent))]
    [XmlInclude(typeof(ActionSyncAddHistory))]
    [XmlInclude(typeof(ActionSyncUpdateFilters))]
    [XmlInclude(typeof(List<SyncUpdateFiltersAction>))]
    [XmlInclude(typeof(ActionSyncAddMultipleToPlaylist))]
    [XmlInclude(typeof(ActionSyncUpdateMultipleToPlaylist))]
    [XmlInclude(typeof(ActionSyncUpdateMultipleToShortlist))]
    [XmlInclude(typeof(ActionSyncChangeSources))]
    [XmlInclude(typeof(ActionSyncAddToShortlist))]
    [XmlInclude(typeof(ActionSyncCustomEvent))]
    [XmlInclude(typeof(ActionSyncMarkListened))]
    [XmlInclude(typeof(ActionSyncMultiMarkListened))]
    [XmlInclude(typeof(ActionSyncFullResync))]
    [XmlInclude(typeof(ActionSyncMarkNotListened))]
    [XmlInclude(typeof(ActionSyncRemoveFromPlaylist))]
    [XmlInclude(typeof(ActionSyncRemoveMultipleFromPlaylist))]
    [XmlInclude(typeof(ActionSyncRemoveFromShortlist))]
    [XmlInclude(typeof(ActionSyncRemoveMultipleFromShortlist))]
    [XmlInclude(typeof(ActionSyncLastFetchTimesChanged))]
    public class Action
    {
        /// <summary>
        /// Constructors that take no id leave this at 0. The auto-sync manager logs this value for
        /// each pushed action, and the push response and mark-consumed request refer to actions by
        /// long ids.
        /// </summary>
        public long ID                 { get; set; }
        /// <summary>
        /// The convenience constructors set this from DateTime.Now, which is local time, not UTC.
        /// The constructors that take a date use the caller's value instead.
        /// </summary>
        public DateTime Date           { get; set; }
        /// <summary>
        /// Subclasses set this through base(code) in their payload constructors. Their
        /// parameterless constructors, except the one on ActionSyncMultiMarkListened, leave it at
        /// the enum's default value until deserialization assigns it.
        /// </summary>
        public ActionCode Code         { get; set; }
        public ActionStatus Status     { get; set; }
        /// <summary>
        /// The runtime type depends on the subclass: a single DLL_Track, a list of tracks or
        /// history items, settings, fetch data, or a plain string. The serializer can only handle a
        /// runtime type it was told about through XmlInclude.
        /// </summary>
        public object Data             { get; set; }


        /// <summary>
        /// The int id is widened to long. Data is left null, so this overload suits actions without
        /// a payload.
        /// </summary>
        public Action(int id, DateTime date, ActionCode code, ActionStatus status)
        {
            this.ID = id;
            this.Date = date;
            this.Code = code;
            this.Status = status;
        }

        /// <summary>
        /// Takes a caller-chosen date and status but no id, so ID stays 0.
        /// </summary>
        public Action(DateTime date, ActionCode code,ActionStatus status, object data)
        {
            this.ID = 0;
            this.Date = date;
            this.Code = code;
            this.Status = status;
            this.Data = data;
        }
        /// <summary>
        /// Same as the previous overload with no payload; Data stays null.
        /// </summary>
        public Action(DateTime date, ActionCode code, ActionStatus status)
        {
            this.ID = 0;
            this.Date = date;
            this.Code = code;
            this.Status = status;
        }

        /// <summary>
        /// Builds a new action timestamped now with status Fresh; this is the shape every subclass
        /// payload constructor reaches through base(code).
        /// </summary>
        public Action(ActionCode code,object data)
        {
            this.ID = 0;
            this.Date = DateTime.Now;
            this.Code = code;
            this.Status = ActionStatus.Fresh;
            this.Data = data;
        }

        /// <summary>
        /// Payload-free variant of the previous constructor, chained by subclasses such as
        /// ActionSyncFullResync.
        /// </summary>
        public Action(ActionCode code)
        {
            this.ID = 0;
            this.Date = DateTime.Now;
            this.Code = code;
            this.Status = ActionStatus.Fresh;
        }

        /// <summary>
        /// Required by XmlSerializer. Code is not set here, so it keeps the enum's default until
        /// the XML supplies a value.
        /// </summary>
        public Action()
        {
            this.ID = 0;
            this.Date = DateTime.Now;
            this.Status = ActionStatus.Fresh;
        }
    }

    /// <summary>
    /// Carries one DLL_Track as Data under the AddToShortlist code.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(DLL_Track))]
    public class ActionAddToShortlist : Action
    {
        /// <summary>
        /// Serializer constructor; it implicitly calls the base parameterless constructor, so Code
        /// is left at its default.
        /// </summary>
        public ActionAddToShortlist()
        {
        }

        public ActionAddToShortlist(DLL_Track track) :
            base(ActionCode.AddToShortlist)
        {
            Data = track;
        }

        /// <summary>
        /// base(code) first stamps Now and Fresh, then the body replaces ID, Date and Status. This
        /// lets a caller recreate an action with its original values rather than as a new one.
        /// </summary>
        public ActionAddToShortlist(long id, DateTime date, ActionStatus status, DLL_Track track) :
            base(ActionCode.AddToShortlist)
        {
            ID = id;
            Date = date;
            Status = status;
            Data = track;
        }
    }

    /// <summary>
    /// Carries an AddToStoreCartData payload under the AddToStoreCart code.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(AddToStoreCartData))]
    public class ActionAddToStoreCart : Action
    {
        public ActionAddToStoreCart()
        {
        }

        public ActionAddToStoreCart(AddToStoreCartData data) :
            base(ActionCode.AddToStoreCart)
        {
            Data = data;
        }

        public ActionAddToStoreCart(long id, DateTime date, ActionStatus status, AddToStoreCartData data) :
            base(ActionCode.AddToStoreCart)
        {
            ID = id;
            Date = date;
            Status = status;
            Data = data;
        }
    }

    /// <summary>
    /// Data is a List&lt;TrackHistoryItem&gt;, and the list type itself is named in XmlInclude so
    /// the serializer recognises it inside the object-typed Data.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(List<APICommon.Common.TrackHistoryItem>))]
    public class ActionSyncAddHistory : Action
    {

        public ActionSyncAddHistory()
        {
        }

        public ActionSyncAddHistory(List<TrackHistoryItem> tracks) :
            base (ActionCode.SyncAddHistory)
        {
            Data = tracks;
        }

        /// <summary>
        /// Sets an id but keeps the base's current time and Fresh status.
        /// </summary>
        public ActionSyncAddHistory(long id,List<TrackHistoryItem> tracks) :
            base(ActionCode.SyncAddHistory)
        {
            ID = id;
            Data = tracks;
        }

        public ActionSyncAddHistory(long id, DateTime date, ActionStatus status, List<TrackHistoryItem> tracks) :
            base(ActionCode.SyncAddHistory)
        {
            ID = id;
            Date = date;
            Status = status;
            Data = tracks;
        }
    }

    /// <summary>
    /// Data holds a List&lt;DLL_Track&gt; of tracks to add to the playlist in one action.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(DLL_Track))]
    public class ActionSyncAddMultipleToPlaylist : Action
    {
        public ActionSyncAddMultipleToPlaylist() {}

        public ActionSyncAddMultipleToPlaylist(List<DLL_Track> tracks) :
         base(ActionCode.SyncAddMultipleToPlaylist)
        {
            Data = tracks;
        }

        /// <summary>
        /// Id-only overload: Date is the time of construction and Status is Fresh.
        /// </summary>
        public ActionSyncAddMultipleToPlaylist(long id, List<DLL_Track> tracks) :
            base(ActionCode.SyncAddMultipleToPlaylist)
        {
            ID = id;
            Data = tracks;
        }

        public ActionSyncAddMultipleToPlaylist(long id, DateTime date, ActionStatus status, List<DLL_Track> tracks) :
            base(ActionCode.SyncAddMultipleToPlaylist)
        {
            ID = id;
            Date = date;
            Status = status;
            Data = tracks;
        }
    }


    /// <summary>
    /// Carries the user's DatasourceUserSettings as Data under the SyncChangeSources code.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(DatasourceUserSettings))]
    public class ActionSyncChangeSources : Action
    {
        public ActionSyncChangeSources() { }

        public ActionSyncChangeSources(DatasourceUserSettings settings) :
            base(ActionCode.SyncChangeSources)
        {
            Data = settings;
        }

        public ActionSyncChangeSources(long id, DatasourceUserSettings settings) :
            base(ActionCode.SyncChangeSources)
        {
            ID = id;
            Data = settings;
        }

        public ActionSyncChangeSources(long id,DateTime date, ActionStatus status, DatasourceUserSettings settings) :
            base(ActionCode.SyncChangeSources)
        {
            ID = id;
            Date = date;
            Status = status;
            Data = settings;
        }
    }

    /// <summary>
    /// Sync counterpart of ActionAddToShortlist, carrying one DLL_Track under SyncAddToShortlist.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(DLL_Track))]
    public class ActionSyncAddToShortlist : Action
    {
        public ActionSyncAddToShortlist() { }

        public ActionSyncAddToShortlist(DLL_Track track) :
            base(ActionCode.SyncAddToShortlist)
        {
            Data = track;
        }

        public ActionSyncAddToShortlist(long id, DLL_Track track) :
            base(ActionCode.SyncAddToShortlist)
        {
            ID = id;
            Data = track;
        }

        public ActionSyncAddToShortlist(long id, DateTime date, ActionStatus status, DLL_Track track) :
            base(ActionCode.SyncAddToShortlist)
        {
            ID = id;
            Date = date;
            Status = status;
            Data = track;
        }
    }

    /// <summary>
    /// Triggers a PUSH event for specific client groups
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(DLL_Track))]
    public class ActionSyncCustomEvent : Action
    {
        public ActionSyncCustomEvent() { }

        /// <summary>
        /// Data is the event name as a plain string. SendGetDataFromOtherDevicesRequest builds one
        /// with "GetDataFromOtherDevices".
        /// </summary>
        public ActionSyncCustomEvent(string name) :
            base(ActionCode.SyncCustomEvent)
        {
            Data = name;
        }

        public ActionSyncCustomEvent(long id, string name) :
            base(ActionCode.SyncCustomEvent)
        {
            ID = id;
            Data = name;
        }

        public ActionSyncCustomEvent(long id, DateTime date, ActionStatus status, string name) :
            base(ActionCode.SyncCustomEvent)
        {
            ID = id;
            Date = date;
            Status = status;
            Data = name;
        }
    }

    /// <summary>
    /// Carries DatasourceFetchData as Data under the SyncLastFetchTimesChanged code.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(DatasourceFetchData))]
    public class ActionSyncLastFetchTimesChanged : Action
    {
        public ActionSyncLastFetchTimesChanged() { }

        public ActionSyncLastFetchTimesChanged(DatasourceFetchData lastFetchTimes) :
            base(ActionCode.SyncLastFetchTimesChanged)
        {
            Data = lastFetchTimes;
        }

        public ActionSyncLastFetchTimesChanged(long id, DatasourceFetchData lastFetchTimes) :
            base(ActionCode.SyncLastFetchTimesChanged)
        {
            ID = id;
            Data = lastFetchTimes;
        }

        public ActionSyncLastFetchTimesChanged(long id, DateTime date, ActionStatus status, DatasourceFetchData lastFetchTimes) :
            base(ActionCode.SyncLastFetchTimesChanged)
        {
            ID = id;
            Date = date;
            Status = status;
            Data = lastFetchTimes;
        }
    }

    /// <summary>
    /// Carries the single DLL_Track to mark as listened.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(DLL_Track))]
    public class ActionSyncMarkListened : Action
    {
        public ActionSyncMarkListened() {}

        public ActionSyncMarkListened(DLL_Track track) :
            base(ActionCode.SyncMarkListened)
        {
            Data = track;
        }

        public ActionSyncMarkListened(long id,DateTime date, ActionStatus status,DLL_Track track) :
            base(ActionCode.SyncMarkListened)
        {
            ID = id;
            Date = date;
            Status = status;
            Data = track;
        }
    }

    /// <summary>
    /// Carries the single DLL_Track to mark as not listened.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(DLL_Track))]
    public class ActionSyncMarkNotListened : Action
    {
        public ActionSyncMarkNotListened() { }

        public ActionSyncMarkNotListened(DLL_Track track) :
            base(ActionCode.SyncMarkNotListened)
        {
            Data = track;
        }

        public ActionSyncMarkNotListened(long id, DateTime date, ActionStatus status, DLL_Track track) :
            base(ActionCode.SyncMarkNotListened)
        {
            ID = id;
            Date = date;
            Status = status;
            Data = track;
        }
    }

    /// <summary>
    /// Carries a List&lt;DLL_Track&gt; under the SyncMultiListened code.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(DLL_Track))]
    public class ActionSyncMultiMarkListened : Action
    {
        /// <summary>
        /// Unlike the other subclasses, this parameterless constructor sets the code. An instance
        /// created by the serializer therefore already holds SyncMultiListened before any XML value
        /// is applied.
        /// </summary>
        public ActionSyncMultiMarkListened() : 
            base(ActionCode.SyncMultiListened) {}

        public ActionSyncMultiMarkListened(List<DLL_Track> tracks) :
            base (ActionCode.SyncMultiListened) 
        {
            Data = tracks;
        }

        /// <summary>
        /// Takes a date but no id or status, so ID stays 0 and Status stays Fresh.
        /// </summary>
        public ActionSyncMultiMarkListened(DateTime date, List<DLL_Track> tracks) :
            base(ActionCode.SyncMultiListened)
        {
            Date = date;
            Data = tracks;
        }

        public ActionSyncMultiMarkListened(long id, DateTime date, ActionStatus status, List<DLL_Track> tracks) :
            base(ActionCode.SyncMultiListened)
        {
            ID = id;
            Date = date;
            Status = status;
            Data = tracks;
        }
    }

    /// <summary>
    /// Triggers an asynchronous full retrieval of tracks back to the device 
    /// </summary>
    [Serializable]
    public class ActionSyncFullResync : Action
    {
        /// <summary>
        /// This subclass is in the base XmlInclude list, so XML serialization through an Action
        /// reference knows it.
        /// </summary>
        public ActionSyncFullResync() { }

        /// <summary>
        /// No payload is involved, so Data stays null; only the code, id, date and status travel.
        /// </summary>
        public ActionSyncFullResync(long id, DateTime date, ActionStatus status) : 
            base(ActionCode.SyncFullResync)
        {
            ID = id;
            Date = date;
            Status = status;
        }
    }

    /// <summary>
    /// Data holds a List&lt;DLL_Track&gt; to remove from the shortlist in one action.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(DLL_Track))]
    public class ActionSyncRemoveMultipleFromShortlist : Action
    {
        public ActionSyncRemoveMultipleFromShortlist() { }

        public ActionSyncRemoveMultipleFromShortlist(List<DLL_Track> tracks) :
         base(ActionCode.SyncRemoveMultipleFromShortlist)
        {
            Data = tracks;
        }

        public ActionSyncRemoveMultipleFromShortlist(long id,DateTime date,ActionStatus status, List<DLL_Track> tracks) :
            base(ActionCode.SyncRemoveMultipleFromShortlist)
        {
            ID = id;
            Date = date;
            Status = status;
            Data = tracks;
        }
    }

    /// <summary>
    /// Data holds a List&lt;DLL_Track&gt; to remove from the playlist in one action.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(DLL_Track))]
    public class ActionSyncRemoveMultipleFromPlaylist : Action
    {
        public ActionSyncRemoveMultipleFromPlaylist() { }

        public ActionSyncRemoveMultipleFromPlaylist(List<DLL_Track> tracks) :
            base(ActionCode.SyncRemoveMultipleFromPlaylist)
        {
            Data = tracks;
        }

        public ActionSyncRemoveMultipleFromPlaylist(long id, DateTime date, ActionStatus status, List<DLL_Track> tracks) :
            base(ActionCode.SyncRemoveMultipleFromPlaylist)
        {
            ID = id;
            Date = date;
            Status = status;
            Data = tracks;
        }
    }

    /// <summary>
    /// Carries one DLL_Track to remove from the playlist.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(DLL_Track))]
    public class ActionSyncRemoveFromPlaylist : Action
    {
        public ActionSyncRemoveFromPlaylist()
        {
        }

        public ActionSyncRemoveFromPlaylist(DLL_Track track) :
            base(ActionCode.SyncRemoveFromPlaylist)
        {
            Data = track;
        }

        public ActionSyncRemoveFromPlaylist(long id, DateTime date, ActionStatus status, DLL_Track track) :
            base(ActionCode.SyncRemoveFromPlaylist)
        {
            ID = id;
            Date = date;
            Status = status;
            Data = track;
        }
    }

    /// <summary>
    /// Carries one DLL_Track to remove from the shortlist.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(DLL_Track))]
    public class ActionSyncRemoveFromShortlist : Action
    {
        public ActionSyncRemoveFromShortlist()
        {
        }

        public ActionSyncRemoveFromShortlist(DLL_Track track) :
            base(ActionCode.SyncRemoveFromShortlist)
        {
            Data = track;
        }

        public ActionSyncRemoveFromShortlist(long id, DateTime date, ActionStatus status, DLL_Track track) :
            base(ActionCode.SyncRemoveFromShortlist)
        {
            ID = id;
            Date = date;
            Status = status;
            Data = track;
        }
    }

    /// <summary>
    /// Data holds a List&lt;DLL_Track&gt; whose playlist entries are updated in one action.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(DLL_Track))]
    public class ActionSyncUpdateMultipleToPlaylist : Action
    {
        public ActionSyncUpdateMultipleToPlaylist() {}

        public ActionSyncUpdateMultipleToPlaylist(List<DLL_Track> tracks) :
         base(ActionCode.SyncUpdateMultipleToPlaylist)
        {
            Data = tracks;
        }

        public ActionSyncUpdateMultipleToPlaylist(long id, DateTime date, ActionStatus status, List<DLL_Track> tracks) :
            base(ActionCode.SyncUpdateMultipleToPlaylist)
        {
            ID = id;
            Date = date;
            Status = status;
            Data = tracks;
        }
    }
}
