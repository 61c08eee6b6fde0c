/*
 * Keeps an in-memory list of track filters loaded from the data access manager, lets callers
 * query, add, update and remove them, and applies them to lists of tracks. Changes stay in memory
 * until Persist writes the list back, and ReloadFilters replaces it with the stored copy. The add,
 * update and remove methods can also record each change with AutoSyncManager when asked.
 * FilterTracks runs each track through the filters chosen for a mode. A track matching any exclude
 * filter is dropped, and once include filters are present a track must match one of them to be
 * kept. Optional events report start, progress and finish.
 */
namespace Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    using APICommon.ActionTracking;
    using APICommon.Common;

    using Core.AutoSync;
    using Core.DataAccess;

    using log4net;

    public class FilterManager
    {
        /// <summary>
        /// Supplies the filter list at construction and on reload, and receives it in Persist.
        /// </summary>
        private readonly IDataAccessManager _dataAccessManager;

        private static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Raised by FilterTracks with the number of tracks about to be processed, only when GUI
        /// updates are requested.
        /// </summary>
        public event FilterStartEventHandler FilterStartEvent;
        public delegate void FilterStartEventHandler(int trackCount);

        /// <summary>
        /// Raised after each track with the running count of tracks processed, starting at 1.
        /// </summary>
        public event FilterProgressEventHandler FilterProgressEvent;
        public delegate void FilterProgressEventHandler(int progress);

        /// <summary>
        /// Raised once after the last track when GUI updates are requested.
        /// </summary>
        public event FilterFinishedEventHandler FilterFinishedEvent;
        public delegate void FilterFinishedEventHandler();

        /// <summary>
        /// Working filter list; most loops iterate a ToArray snapshot so that removing items inside
        /// the loop does not invalidate the enumerator. The constructor replaces this initial empty
        /// list.
        /// </summary>
        private List<TrackFilter> _filters = new List<TrackFilter>();

        public FilterManager(IDataAccessManager setDataAccessManager)
        {
            this._dataAccessManager = setDataAccessManager;
            // The loaded list becomes the working list; edits made afterwards are not saved until
            // Persist is called.
            this._filters = this._dataAccessManager.LoadFilters();
        }

        public bool HasIncludeFilters()
        {
            foreach (TrackFilter oFilter in this._filters.ToArray())
            {
                // Compares each filter's action string with the name of FilterMode.Include and
                // stops at the first match; an empty list gives false.
                if (oFilter.GetActionString().Equals(FilterMode.Include.ToString()))
                {
                    return true;
                }
            }

            return false;
        }

        public void ReloadFilters()
        {
            // Discards any changes not yet saved by Persist.
            this._filters = this._dataAccessManager.LoadFilters();
        }

        public List<TrackFilter> GetFiltersByKey(FilterKey sKey)
        {
            // The returned list is new but holds the same filter objects, so editing a returned
            // filter changes the managed one.
            var outList = new List<TrackFilter>();

            foreach (TrackFilter oFilter in this._filters.ToArray())
            {
                if (oFilter.HasKey(sKey))
                {
                    outList.Add(oFilter);
                }
            }

            return outList;
        }

        public List<TrackFilter> GetIncludeFiltersByKey(FilterKey sKey)
        {
            var outList = new List<TrackFilter>();

            foreach (TrackFilter oFilter in this._filters.ToArray())
            {
                // Unlike HasIncludeFilters, this tests the Inclusive flag rather than the action
                // string.
                if (oFilter.Inclusive && oFilter.HasKey(sKey))
                {
                    outList.Add(oFilter);
                }
            }

            return outList;
        }

        public List<TrackFilter> GetFilters()
        {
            // Returns the working list itself rather than a copy, so callers that add or remove
            // through it skip the room check and auto-sync recording.
            return this._filters;
        }

        /// <summary>
        /// Private lookup that relies on TrackFilter.Equals with key and value only, so type and
        /// inclusive flag are not compared.
        /// </summary>
        bool FilterExists(FilterKey sKey, string sValue)
        {

            foreach (TrackFilter oFilter in this._filters.ToArray())
            {
                if (oFilter.Equals(sKey, sValue))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A filter counts as existing only when inclusive flag, key, type and value all match.
        /// </summary>
        public bool FilterExists(TrackFilter newFilter)
        {

            foreach (TrackFilter oFilter in this._filters.ToArray())
            {
                if (oFilter.Inclusive == newFilter.Inclusive)
                {
                    if (oFilter.Key.Equals(newFilter.Key))
                    {
                        if (oFilter.Type.Equals(newFilter.Type) && oFilter.Value.Equals(newFilter.Value))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public bool IsRoomForNewFilters(int newFilterCount)
        {
            // Upper limit on the total number of filters held.
            const int maxCount = 5000;
            // Example: with 4998 filters, adding 2 gives 5000 and passes, while adding 3 gives
            // 5001 and fails.
            bool bRoom = (this._filters.Count + newFilterCount <= maxCount);
            LogWriter.Debug($"IsRoomForNewFilters ExistingCount[{this._filters.Count}] NewFilterCount[{newFilterCount}] Max[{maxCount}] Room?[{bRoom}]");

            return bRoom;
        }

        public bool AddFilter(TrackFilter newFilter, bool recordForAutoSync)
        {
            // Appends without any duplicate check; when the list is full it returns false and
            // records nothing.
            if (this.IsRoomForNewFilters(1))
            {
                this._filters.Add(newFilter);
                if (recordForAutoSync)
                {
                    AutoSyncManager.RecordUpdateFilters(new List<TrackFilter> { newFilter }, SyncUpdateFilterActionType.Add);
                }
                return true;
            }

            return false;
        }

        public bool AddFilters(List<TrackFilter> filters, bool recordForAutoSync)
        {
            // All or nothing: the whole batch is refused if it would pass the limit, so 4990
            // existing plus 20 new is rejected even though 10 would fit.
            if (this.IsRoomForNewFilters(filters.Count))
            {
                this._filters.AddRange(filters);
                if (recordForAutoSync)
                {
                    AutoSyncManager.RecordUpdateFilters(filters, SyncUpdateFilterActionType.Add);
                }
                return true;
            }

            return false;
        }

        public void UpdateFilter(FilterKey sKey, string sValue, FilterType newType, bool inclusive, bool recordForAutoSync)
        {
            foreach (TrackFilter oFilter in this._filters)
            {
                // Matches on key and value only, ignoring the stored type and inclusive flag, and
                // overwrites both on the first hit; if nothing matches, nothing changes and
                // nothing is recorded.
                if (oFilter.Key.Equals(sKey) && oFilter.Value.Equals(sValue))
                {
                    oFilter.Inclusive = inclusive;
                    oFilter.Type = newType;
                    if (recordForAutoSync)
                    {
                        AutoSyncManager.RecordUpdateFilters(new List<TrackFilter> { oFilter }, SyncUpdateFilterActionType.Update);
                    }
                    return;
                }
            }
        }

        public void UpdateFilters(List<TrackFilter> updatedFilters, bool recordForAutoSync)
        {
            foreach (TrackFilter updated in updatedFilters)
            {
                foreach (TrackFilter oFilter in this._filters)
                {
                    // Only the first stored filter with the same key and value is changed for each
                    // updated entry, and each change is recorded separately as an Update.
                    if (oFilter.Key.Equals(updated.Key) && oFilter.Value.Equals(updated.Value))
                    {
                        oFilter.Inclusive = updated.Inclusive;
                        oFilter.Type = updated.Type;
                        if (recordForAutoSync)
                        {
                            AutoSyncManager.RecordUpdateFilters(new List<TrackFilter> { oFilter }, SyncUpdateFilterActionType.Update);
                        }
                        break;
                    }
                }
            }
        }

        public void RemoveFilter(FilterKey sKey, string sValue, FilterType sType, bool recordForAutoSync)
        {
            foreach (TrackFilter oFilter in this._filters.ToArray())
            {
                // Removes only the first filter matching key, value and type; iterating a snapshot
                // lets the live list change inside the loop.
                if (oFilter.Equals(sKey, sValue, sType))
                {
                    this._filters.Remove(oFilter);
                    if (recordForAutoSync)
                    {
                        AutoSyncManager.RecordUpdateFilters(new List<TrackFilter> { oFilter }, SyncUpdateFilterActionType.Remove);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Removed multiple filters at once
        /// </summary>
        /// <param name="filtersToRemove">A list of the filters that we want to have removed</param>
        /// <param name="recordForAutoSync">Whether we want to auto-sync this change through to connected clients</param>
        public void RemoveFilters(List<TrackFilter> filtersToRemove, bool recordForAutoSync)
        {
            // Just grab copy to iterate - safe to modify the main collection while we're doing this.
            foreach (TrackFilter oFilter in this._filters.ToArray())
            {
                foreach (TrackFilter filterToRemove in filtersToRemove)
                {
                    if (oFilter.Equals(filterToRemove.Key, filterToRemove.Value, filterToRemove.Type))
                    {
                        this._filters.Remove(oFilter);
                        // Stops at the first match so each stored filter is removed at most once.
                        break;
                    }
                }
            }

            if (recordForAutoSync)
            {
                // The whole requested list is recorded, whether or not each entry was found and
                // removed.
                AutoSyncManager.RecordUpdateFilters(filtersToRemove, SyncUpdateFilterActionType.Remove);
            }
        }

        public void RemoveFilters(bool recordForAutoSync)
        {

            // Empties the list; auto-sync then receives a Clear action with an empty list.
            this._filters.Clear();

            if (recordForAutoSync)
            {
                AutoSyncManager.RecordUpdateFilters(new List<TrackFilter>(), SyncUpdateFilterActionType.Clear);
            }
        }

        public static int TestFilter(TrackFilter filterToTest, List<DLL_Track> oTracksToFilter)
        {
            // Counts how many of the given tracks the filter's own ShouldExclude rejects; if an
            // exception is thrown it is logged and the count reached so far is returned.
            int iExcluded = 0;
            try
            {
                foreach (DLL_Track oTrack in oTracksToFilter)
                {
                    if (filterToTest.ShouldExclude(oTrack))
                    {
                        iExcluded++;
                    }
                }
            }
            catch (Exception oEx)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(oEx, "Error while testing Filter"));
            }
            return iExcluded;
        }

        public List<DLL_Track> FilterTracks(List<DLL_Track> oTracksToFilter, FilterMode filterMode, bool bUpdateGUI)
        {

            // Kept tracks stay in their original order.
            List<DLL_Track> oMatchingTracks = new List<DLL_Track>();
            int iTracksProcessed = 0;

            // Events fire only when bUpdateGUI is true and a handler is attached; without GUI
            // updates the processed counter is not advanced.
            if (bUpdateGUI && this.FilterStartEvent != null)
            {
                this.FilterStartEvent(oTracksToFilter.Count);
            }

            foreach (DLL_Track oTrack in oTracksToFilter)
            {
                if (bUpdateGUI)
                {
                    iTracksProcessed++;

                    if (this.FilterProgressEvent != null)
                    {
                        this.FilterProgressEvent(iTracksProcessed);
                    }
                }

                bool bFilterOut = TrackShouldBeFilteredOut(oTrack, filterMode);

                if (!bFilterOut)
                {
                    oMatchingTracks.Add(oTrack);
                }
            }

            if (bUpdateGUI && this.FilterFinishedEvent != null)
            {
                this.FilterFinishedEvent();
            }

            return oMatchingTracks;
        }

        private bool TrackShouldBeFilteredOut(DLL_Track oTrackToCompare, FilterMode filterMode)
        {
            if (this._filters != null && oTrackToCompare != null)
            {
                var modeFiltersToUse = new List<TrackFilter>();
                foreach (TrackFilter oFilter in this._filters.ToArray())
                {
                    // FilterMode.Both selects every filter; any other mode selects filters whose
                    // action string equals the mode's name.
                    if (filterMode.Equals(FilterMode.Both) || oFilter.GetActionString().Equals(filterMode.ToString()))
                    {
                        modeFiltersToUse.Add(oFilter);
                    }
                }

                return this.TrackShouldBeFilteredOut(oTrackToCompare, modeFiltersToUse);
            }

            // Defaulting on the side of not filtering out
            return false;
        }

        /// <summary>
        /// Example: with exclude A and include B, a track matching both is dropped, one matching
        /// only B is kept, and one matching neither is dropped because an include exists. With
        /// exclude A alone, a track not matching A is kept, and an empty filter list keeps every
        /// track.
        /// </summary>
        private bool TrackShouldBeFilteredOut(DLL_Track oTrackToCompare, List<TrackFilter> filtersToUse)
        {
            // First process exclusions - if a track matches an 'exclude' filter then it should always be excluded
            bool hadAnyInclusions = false;
            foreach (TrackFilter oFilter in filtersToUse)
            {
                if (oFilter.IsExclude() && oFilter.Matches(oTrackToCompare))
                {
                    return true;
                }
            }

            // Next process inclusions now we know the track isn't to be explicitly excluded
            foreach (TrackFilter oFilter in filtersToUse)
            {
                if (oFilter.IsInclude())
                {
                    hadAnyInclusions = true;

                    if (oFilter.Matches(oTrackToCompare))
                    {
                        return false;
                    }
                }
            }

            // If there are no exclusions and inclusions were specified, but this track wasn't matched then it is filtered out
            if (hadAnyInclusions)
            {
                return true;
            }

            // If only exclusions were specified and this track was not excluded then allow it
            return false;
        }

        public bool TrackPassesThroughFilter(DLL_Track trackToTest, TrackFilter filterToUse)
        {
            // Judges one filter on its own: an include filter passes only matching tracks, and any
            // filter that is not an include passes only tracks it does not match.
            if (filterToUse.IsInclude())
            {
                // Filter is to 'included' tracks matching specified criteria
                if (filterToUse.Matches(trackToTest))
                {
                    return true;
                }
                return false;
            }
            else
            {
                // Filter is to 'exclude' tracks matching specified criteria
                if (filterToUse.Matches(trackToTest))
                {
                    return false;
                }
                return true;
            }
        }

        public void Persist()
        {
            // The only place in this class that saves the working list.
            this._dataAccessManager.SaveFilters(this._filters);
        }
    }
}
