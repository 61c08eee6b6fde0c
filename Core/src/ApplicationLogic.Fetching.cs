/*
 * Fetches tracks into the playlist from datasources, store charts and the remote API, loads the
 * saved playlist and shortlist, and preloads track previews, each as a background job. Public
 * entry points log and return while BackgroundJobManager reports it is processing; otherwise they
 * hand a private Background* or Fetch* method to the job manager. Fetched tracks go through
 * filtering and removal of tracks already in the listening history, and for store charts and
 * latest tracks optionally through removal of compilation tracks, before PushTracksToPlaylist adds
 * them. Counters summed along the way feed one notification from NotifyUserOfTrackFetchResult, and
 * progress goes out as 0 to 100 through TrackUpdateProgressEvent or PreloadProgressEvent. The
 * list-loading jobs share _foregroundJobProgress and _foregoundJobProgressBarStep with
 * TracksLoadedToTrackList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using APICommon;
using APICommon.Common;
using APICommon.TrackComparison;

namespace Core
{
    public partial class ApplicationLogic
    {
        /// <summary>
        /// Handles one batch of tracks being loaded into a list. It advances the shared progress by
        /// the per-track step that the loading job set, loads the batch into the matching manager
        /// and raises that list's events. For example, with 200 playlist tracks the step is
        /// 100.0/200 = 0.5, so a batch of 40 tracks adds 20 to the progress. A list type other than
        /// Playlist or Shortlist only advances the progress.
        /// </summary>
        private void TracksLoadedToTrackList(List<DLL_Track> tracksAdded, TrackListType list)
        {
            // Progress is kept as a double so fractional steps add up without loss; it is cast to
            // int only when handed to the GUI.
            _foregroundJobProgress = _foregroundJobProgress + (_foregoundJobProgressBarStep*tracksAdded.Count);

            if (list.Equals(TrackListType.Playlist))
            {
                _playlistManager.LoadTracksToList(tracksAdded);
                RaiseTracksAddedToPlaylistEvent(tracksAdded);
                BackgroundJobManager.UpdateGUIForJobState("Loading playlist..", (int) _foregroundJobProgress);
            }
            else if (list.Equals(TrackListType.Shortlist))
            {
                _shortlistManager.LoadTracksToList(tracksAdded);
                // Shortlist tracks are announced one by one through the liked event, while the
                // playlist gets one added event for the whole batch.
                foreach (DLL_Track track in tracksAdded)
                {
                    RaiseTrackLikedEvent(track);
                }
                BackgroundJobManager.UpdateGUIForJobState("Loading shortlist..", (int) _foregroundJobProgress);
            }
        }

        /// <summary>
        /// Reloads both lists with every music file type in view. A request made while another job
        /// runs is dropped with a debug line, not queued.
        /// </summary>
        public void LoadTrackListData()
        {
            if (BackgroundJobManager.IsProcessing(true))
            {
                LogWriter.Debug("Background Job Manager reports BUSY");
                return;
            }
            // The view type is stored before the job starts, so it already holds the requested
            // view while loading is still in progress.
            _musicFileTypeInView = MusicFileTypes.All;
            BackgroundJobManager.StartJob(BackgroundLoadTrackListData);
        }

        /// <summary>
        /// Reloads both lists showing only typeToShow, with the same busy check as
        /// LoadTrackListData.
        /// </summary>
        public void LoadViewOfTrackListData(MusicFileTypes typeToShow)
        {
            if (BackgroundJobManager.IsProcessing(true))
            {
                LogWriter.Debug("Background Job Manager reports BUSY");
                return;
            }
            _musicFileTypeInView = typeToShow;
            BackgroundJobManager.StartJob(() => BackgroundLoadViewOfTrackListData(typeToShow));
        }

        /// <summary>
        /// Loads the playlist and then the shortlist, in that order. Each phase clears the
        /// manager's memory, resets the shared progress to 0 and sets the per-track step from the
        /// stored list count before the manager loads with the saved sort key and order. A failed
        /// load of either list shows an error dialog, but when both fail only the playlist dialog
        /// appears. Neither failure returns early, so the shortlist is still loaded and the job is
        /// still finished.
        /// </summary>
        private void BackgroundLoadTrackListData()
        {
            _playlistManager.ClearMemory();
            BackgroundJobManager.UpdateGUIForJobState("Loading playlist..", 0);
            _foregroundJobProgress = 0;
            // The step is 100 divided by the stored count, so the batches passed to
            // TracksLoadedToTrackList sum to 100 once every track is in; with 400 tracks each
            // track is worth 0.25.
            _foregoundJobProgressBarStep = 100.0/_dataAccessManager.GetTrackListCount("Playlist");
            bool foundCriticalErrorWhileLoadingPlaylist = false;
            if (!_playlistManager.LoadTrackList(_appSettings.sSortKey, _appSettings.sSortOrder))
            {
                foundCriticalErrorWhileLoadingPlaylist = true;
                RaiseShowMessageEvent("Critical problem",
                                      "There was a critical problem while loading your playlist, please send an application report from the Help menu so we can fix the problem and save your data",
                                      MessageType.Error, MessageButtons.Ok);
            }
            // The GUI state is cleared and PlaylistChangedEvent raised before the shortlist phase,
            // so the playlist shows as loaded while the shortlist is still loading.
            BackgroundJobManager.UpdateGUIForJobState("", 0);
            RaisePlaylistChangedEvent();

            _shortlistManager.ClearMemory();
            BackgroundJobManager.UpdateGUIForJobState("Loading shortlist..", 0);
            _foregroundJobProgress = 0;
            _foregoundJobProgressBarStep = 100.0/_dataAccessManager.GetTrackListCount("Shortlist");
            if (!_shortlistManager.LoadTrackList(_appSettings.sSortKey, _appSettings.sSortOrder))
            {
                // Keeps the user to one error dialog when the playlist already failed.
                if (!foundCriticalErrorWhileLoadingPlaylist)
                {
                    RaiseShowMessageEvent("Critical problem",
                                          "There was a critical problem while loading your shortlist, please send an application report from the Help menu so we can fix the problem and save your data",
                                          MessageType.Error, MessageButtons.Ok);
                }
            }
            FinishBackgroundJob();
        }

        /// <summary>
        /// Same two-phase load as BackgroundLoadTrackListData, restricted to typeToShow. Here no
        /// error dialog is shown and no PlaylistChangedEvent is raised between the phases.
        /// </summary>
        private void BackgroundLoadViewOfTrackListData(MusicFileTypes typeToShow)
        {
            _playlistManager.ClearMemory();
            BackgroundJobManager.UpdateGUIForJobState("Loading playlist..", 0);
            _foregroundJobProgress = 0;
            _foregoundJobProgressBarStep = 100.0/_dataAccessManager.GetTrackListCount("Playlist");

            _playlistManager.LoadTrackList(_appSettings.sSortKey, _appSettings.sSortOrder, typeToShow);
            BackgroundJobManager.UpdateGUIForJobState("", 0);

            _shortlistManager.ClearMemory();
            BackgroundJobManager.UpdateGUIForJobState("Loading shortlist..", 0);
            _foregroundJobProgress = 0;
            _foregoundJobProgressBarStep = 100.0/_dataAccessManager.GetTrackListCount("Shortlist");
            _shortlistManager.LoadTrackList(_appSettings.sSortKey, _appSettings.sSortOrder, typeToShow);
            FinishBackgroundJob();
        }

        /// <summary>
        /// Fetches recent tracks from the active datasources with FilterMode.Exclude; daysFrom goes
        /// to the datasource manager with each chunk request. The job runs under the name
        /// GetLatestTracks with the given progress text.
        /// </summary>
        public void GetLatestTracks(int daysFrom)
        {
            if (BackgroundJobManager.IsProcessing(true))
            {
                LogWriter.Debug("Background Job Manager reports BUSY");
                return;
            }
            BackgroundJobManager.StartJob(() => BackgroundGetLatestTracks(FilterMode.Exclude, daysFrom), "GetLatestTracks", "Getting latest tracks..", true);
        }

        /// <summary>
        /// Same fetch as GetLatestTracks but with FilterMode.Include, which both the datasource
        /// manager and the filter manager receive for every chunk.
        /// </summary>
        public void GetLatestFollowedTracks(int daysFrom)
        {
            if (BackgroundJobManager.IsProcessing(true))
            {
                LogWriter.Debug("Background Job Manager reports BUSY");
                return;
            }
            BackgroundJobManager.StartJob(() => BackgroundGetLatestTracks(FilterMode.Include, daysFrom), "GetLatestFollowedTracks", "Getting latest tracks from who you follow..", true);
        }

        /// <summary>
        /// Fetches popular tracks for the given genres from the remote API, page by page, through
        /// FetchTracksFromAPI.
        /// </summary>
        public void GetPopularTracks(List<string> genres)
        {
            if (BackgroundJobManager.IsProcessing(true))
            {
                LogWriter.Debug("Background Job Manager reports BUSY");
                return;
            }
            BackgroundJobManager.StartJob(() => FetchTracksFromAPI("Popular", FilterMode.Exclude, genres), "GetPopularTracks", "Getting popular tracks..", true);
        }

        /// <summary>
        /// Fetches tracks of the chosen charts through FetchTracksFromAPI; the ids are the values
        /// produced by GetDJChartOptions.
        /// </summary>
        public void GetTracksFromCharts(List<string> chartIds)
        {
            if (BackgroundJobManager.IsProcessing(true))
            {
                LogWriter.Debug("Background Job Manager reports BUSY");
                return;
            }
            BackgroundJobManager.StartJob(() => FetchTracksFromAPI("Chart", FilterMode.Exclude, chartIds), "GetTracksFromCharts", "Getting chart tracks..", true);
        }

        /// <summary>
        /// Fetches chart tracks from the active datasources picked by storeNames, through
        /// BackgroundGetStoreCharts.
        /// </summary>
        public void GetStoreCharts(List<string> storeNames)
        {
            if (BackgroundJobManager.IsProcessing(true))
            {
                LogWriter.Debug("Background Job Manager reports BUSY");
                return;
            }
            BackgroundJobManager.StartJob(() => BackgroundGetStoreCharts(FilterMode.Exclude, storeNames), "GetStoreCharts", "Getting store charts..", true);
        }

        /// <summary>
        /// One option per DJ chart for the genres: the text shown and the chart id that
        /// GetTracksFromCharts takes.
        /// </summary>
        public List<object> GetDJChartOptions(List<string> genres)
        {
            // Each option is a boxed KeyValuePair<string, string>. A chart with Name Weekly and DJ
            // Host gives the key "Weekly - Host" and its Id as value. Order follows what ApiUtils
            // returns.
            var options = new List<object>();
            foreach (DJChart chart in ApiUtils.GetDJChartData(genres))
            {
                options.Add(new KeyValuePair<string, string>(chart.Name + " - " + chart.DJ, chart.Id));
            }
            return options;
        }

        /// <summary>
        /// actionType is "shortlisted" or "purchased".
        /// </summary>
        public List<UserShortlistedTrackActionData> GetMoreByArtistOptions(string actionType)
        {
            // Passes Artist, the action type and ApplicationInstanceId to the API and returns its
            // list unchanged.
            return ApiUtils.GetUserTrackActionData("Artist", actionType, ApplicationInstanceId);
        }

        public List<UserShortlistedTrackActionData> GetMoreByPublishingLabelOptions(string actionType)
        {
            // Same request as GetMoreByArtistOptions with PublishingLabel in place of Artist.
            return ApiUtils.GetUserTrackActionData("PublishingLabel", actionType, ApplicationInstanceId);
        }

        /// <summary>
        /// Groups the actions by the tracks' Artist or PublishingLabel (getMoreByType). orderBy
        /// "count" puts the most tracks first; anything else the most recent first.
        /// </summary>
        public static List<UserShortlistedActionSummary> BuildOrderedShortlistedActionSummaryList(IEnumerable<UserShortlistedTrackActionData> shortlistedTrackActions, string getMoreByType, string orderBy)
        {
            // Keyed by the artist or label string with the default case-sensitive comparer, so
            // names that differ only in case form separate summaries.
            var summaries = new Dictionary<string, UserShortlistedActionSummary>();
            foreach (UserShortlistedTrackActionData action in shortlistedTrackActions)
            {
                // Any getMoreByType other than exactly PublishingLabel groups by artist.
                string key = getMoreByType.Equals("PublishingLabel") ? action.ShortlistedTrack.PublishingLabel : action.ShortlistedTrack.Artist;
                // Actions whose track has a null or empty artist or label are left out of every
                // summary.
                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }
                if (!summaries.ContainsKey(key))
                {
                    summaries.Add(key, new UserShortlistedActionSummary { Key = key, Tracks = new List<DLL_Track>() });
                }
                summaries[key].Tracks.Add(action.ShortlistedTrack);
                // Each action's shortlist date is offered to UpdateMostRecent, and the resulting
                // MostRecent drives the recency ordering below.
                summaries[key].UpdateMostRecent(action.DateShortlisted);
            }

            // With orderBy exactly "count", summaries sort by Count descending and equal counts by
            // MostRecent descending. Any other value, including "Count" with a capital letter,
            // sorts by MostRecent descending only.
            if (orderBy.Equals("count"))
            {
                return summaries.Values.OrderByDescending(s => s.Count).ThenByDescending(s => s.MostRecent).ToList();
            }
            return summaries.Values.OrderByDescending(s => s.MostRecent).ToList();
        }

        /// <summary>
        /// Shows an exclamation dialog naming MaxTracklistItems and the list. Every caller here
        /// breaks out of its fetch loop right after calling it.
        /// </summary>
        private void ReportMaxTracksLimitReached(TrackListType list)
        {
            RaiseShowMessageEvent("Max tracks limit reached",
                                  "The maximum of " + MaxTracklistItems + " tracks that can be stored on the " + list +
                                  " has been reached.",
                                  MessageType.Exclamation, MessageButtons.Ok);
        }

        /// <summary>
        /// Drops every track whose release title is judged a compilation and keeps the rest in
        /// input order. The first time a release title is met, all input tracks with that title are
        /// counted and their distinct artists collected, and the verdict is cached in albumsIgnored
        /// so later tracks of that release reuse it. Example: five tracks on one title by artists
        /// A, B, B, C, A give 5 tracks and 3 distinct artists, so all five are dropped. Three
        /// tracks by three artists are kept, because the count must be above 3.
        /// </summary>
        private static List<DLL_Track> RemoveTracksOnCompilations(List<DLL_Track> tracks)
        {
            List<DLL_Track> filteredTracks = new List<DLL_Track>();
            Dictionary<string, bool> albumsIgnored = new Dictionary<string, bool>();
            foreach (DLL_Track track in tracks)
            {
                // Release titles are matched as exact strings, both as dictionary keys and with
                // string.Equals, so titles differing in case count as different releases.
                if (!albumsIgnored.ContainsKey(track.FromReleaseTitle))
                {
                    // Determine if we need to ignore tracks on this album, its a compilation if there are 3+ tracks from at least 3 different artists
                    int noOfTracksFromSameAlbum = 0;
                    List<string> searchedArtists = new List<string>();

                    // Scans the whole input again for each new release title, so the work grows
                    // with the number of tracks times the number of distinct titles.
                    foreach (DLL_Track trackToCheck in tracks)
                    {
                        if (track.FromReleaseTitle.Equals(trackToCheck.FromReleaseTitle))
                        {
                            // Only add artist if this one isnt already in list
                            bool isArtistAlreadyInList = false;
                            // An artist is added only when CompareArtists matches none already
                            // collected, so searchedArtists holds one entry per distinct artist.
                            foreach (string searchedArtist in searchedArtists)
                            {
                                if (TrackComparisonManager.CompareArtists(searchedArtist, trackToCheck.Artist, false))
                                {
                                    isArtistAlreadyInList = true;
                                    break;
                                }
                            }
                            if (!isArtistAlreadyInList)
                            {
                                searchedArtists.Add(trackToCheck.Artist);
                            }
                            // The count includes the current track itself, since the scan covers
                            // the whole list.
                            noOfTracksFromSameAlbum++;
                        }
                    }

                    // Needs at least four tracks and at least three distinct artists on the same
                    // release title.
                    if (noOfTracksFromSameAlbum > 3 && searchedArtists.Count > 2)
                    {
                        // is probably a compilation, flag
                        albumsIgnored.Add(track.FromReleaseTitle, true);
                        LogWriter.Info(string.Format("Ignored {0} tracks on compilation [{1}]", noOfTracksFromSameAlbum,
                                                     track.FromReleaseTitle));
                        // continue leaves out the first track of a compilation; its later tracks
                        // are left out through the cached true flag.
                        continue;
                    }
                    albumsIgnored.Add(track.FromReleaseTitle, false);
                    filteredTracks.Add(track);
                }
                else
                {
                    // Later tracks of a release already judged follow the cached verdict without
                    // scanning again.
                    if (!albumsIgnored[track.FromReleaseTitle])
                    {
                        // is on an album which track should be added to the playlist
                        filteredTracks.Add(track);
                    }
                    // else is on an album which necessary tracks have been ignored
                }
            }
            return filteredTracks;
        }

        /// <summary>
        /// Walks every chart URL of every datasource chosen for storeNames. For each chart it
        /// fetches the tracks, removes those already in the listening history, filters them,
        /// optionally drops compilation tracks and pushes the rest to the playlist. Counters summed
        /// over all charts feed the closing log line and the notification. A pending stop is
        /// checked after each chart and again after each datasource, so the job ends once the
        /// current chart is pushed.
        /// </summary>
        private void BackgroundGetStoreCharts(FilterMode filterMode, List<string> storeNames)
        {
            int numberOfNewTracks = 0;
            int numberOfTracksListened = 0;
            int numberOfFilteredTracks = 0;
            int numberOfTracksOnCompilations = 0;
            int numberOfUpdatedTracks = 0;
            bool jobCanceled = false;
            LogWriter.Info("Getting store charts tracks");

            Analytics.AppClient.SendEvent(Analytics.Event.GetStoreCharts, null);

            List<TrackDatasource> datasourcesToUse = _datasourceManager.GetActiveDatasourcesForGetCharts(storeNames);
            int totalChartURLs = 0;
            foreach (TrackDatasource datasource in datasourcesToUse)
            {
                totalChartURLs += datasource.GetChartURLs().Count;
            }
            // Integer division: with 3 chart URLs each adds 33, so a full run ends at 99; with
            // more than 100 URLs each adds 0. With no URLs the value stays 100 but the loops below
            // do not run.
            int progressIncrementPerURL = 100;
            if (totalChartURLs > 0)
            {
                progressIncrementPerURL = 100/totalChartURLs;
            }
            float progressProcessing = 0;
            foreach (TrackDatasource datasource in datasourcesToUse)
            {
                foreach (KeyValuePair<string, string> chart in datasource.GetChartURLs())
                {
                    List<DLL_Track> foundTracks = datasource.GetChartTracks(chart.Key, chart.Value);

                    OperationResults.ProcessTracksForListeningHistoryResult
                        processTracksForListeningHistoryResult = RemoveOrMarkTracksInListeningHistory(foundTracks, true);
                    List<DLL_Track> tracksAfterProcessing = processTracksForListeningHistoryResult.TracksAfterProcessing;
                    numberOfTracksListened = numberOfTracksListened +
                                             processTracksForListeningHistoryResult.NoOfTracksListened;
                    List<DLL_Track> tracksAfterFilter = _filterManager.FilterTracks(tracksAfterProcessing, filterMode,
                                                                                    false);
                    // Each counter is a list-size difference across one step; 20 tracks into the
                    // filter and 17 out adds 3 to the filtered count.
                    numberOfFilteredTracks = numberOfFilteredTracks +
                                             (tracksAfterProcessing.Count - tracksAfterFilter.Count);
                    List<DLL_Track> finalTracks = _appSettings.ExcludeTracksOnCompilations
                                                      ? RemoveTracksOnCompilations(tracksAfterFilter)
                                                      : tracksAfterFilter;
                    numberOfTracksOnCompilations = numberOfTracksOnCompilations +
                                                   (tracksAfterFilter.Count - finalTracks.Count);

                    PushTracksToListResult tracksPushed = PushTracksToPlaylist(finalTracks);
                    numberOfNewTracks = numberOfNewTracks + tracksPushed.TracksAdded.Count;
                    numberOfUpdatedTracks = numberOfUpdatedTracks + tracksPushed.TracksUpdated.Count;

                    // Success depends only on whether the chart returned any tracks, not on how
                    // many reached the playlist; an empty chart is reported as a warning.
                    JobActionResult jobActionResult = foundTracks.Count > 0 ? JobActionResult.Success : JobActionResult.Warning;
                    progressProcessing = progressProcessing + progressIncrementPerURL;
                    if (TrackUpdateProgressEvent != null)
                    {
                        TrackUpdateProgressEvent((int) progressProcessing, jobActionResult);
                    }

                    if (BackgroundJobManager.StopIsPending())
                    {
                        jobCanceled = true;
                        // This break leaves only the chart loop; the check after it ends the
                        // datasource loop too.
                        break;
                    }
                }

                if (BackgroundJobManager.StopIsPending())
                {
                    jobCanceled = true;
                    break;
                }
            }

            FinishBackgroundJob();
            // The flag is true only when at least one new track was added; updated tracks alone
            // give false.
            RaiseFetchFinishedEvent(numberOfNewTracks > 0);

            if (jobCanceled)
            {
                Analytics.AppClient.SendEvent(Analytics.Event.GetCancelled, null);
            }
            else
            {
                Analytics.AppClient.SendEvent(Analytics.Event.GetFinished, null);
            }

            LogWriter.Info(String.Format("Finished getting store charts New[{0}] AlreadyOnPlaylist[{1}] AlreadyListened[{2}] FilteredOut[{3}] OnCompilations[{4}]",
                                          numberOfNewTracks, numberOfUpdatedTracks, numberOfTracksListened, numberOfFilteredTracks, numberOfTracksOnCompilations));
            NotifyUserOfTrackFetchResult(numberOfNewTracks, numberOfUpdatedTracks, numberOfTracksListened,
                                         numberOfFilteredTracks, numberOfTracksOnCompilations);
        }

        /// <summary>
        /// Builds a single notification line. The new-track count is always included and each other
        /// count only when positive. Example: 5 new, 2 already on the playlist, 0 listened, 3
        /// filtered, 0 on compilations gives "5 new tracks found, 2 duplicates, 3 filtered out".
        /// </summary>
        private void NotifyUserOfTrackFetchResult(int newTracks, int alreadyOnPlaylist, int listened, int filtered,
                                                  int onCompilations)
        {
            string message = string.Format("{0} new tracks found", newTracks);
            if (alreadyOnPlaylist > 0)
            {
                message = message + string.Format(", {0} duplicates", alreadyOnPlaylist);
            }
            if (listened > 0)
            {
                message = message + string.Format(", {0} already listened", listened);
            }
            if (filtered > 0)
            {
                message = message + string.Format(", {0} filtered out", filtered);
            }
            if (onCompilations > 0)
            {
                message = message + string.Format(", {0} excluded from compilations", onCompilations);
            }
            RaiseShowNotificationMessageEvent(NotificationMessage.General, message);
        }

        /// <summary>
        /// Goes through the tracks once and asks the history manager about each. With remove true,
        /// listened tracks are left out of the result; with remove false they stay and get Listened
        /// set to true on the caller's own objects. For 10 tracks with 4 listened, remove true
        /// gives 6 kept, 4 removed and 4 listened, while remove false gives 10 kept, 0 removed and
        /// 4 listened.
        /// </summary>
        private OperationResults.ProcessTracksForListeningHistoryResult RemoveOrMarkTracksInListeningHistory(
            IEnumerable<DLL_Track> tracks, bool remove)
        {
            var processedTrackCollection = new List<DLL_Track>();
            int noOfTracksListened = 0;
            foreach (DLL_Track track in tracks)
            {
                if (_trackHistoryManager.TrackInHistory(track))
                {
                    noOfTracksListened++;
                    if (remove)
                    {
                        continue;
                    }
                    else
                    {
                        track.Listened = true;

                    }
                }
                processedTrackCollection.Add(track);
            }

            // tracks.Count() enumerates the input a second time, so it must yield the same items
            // again; every caller here passes a List.
            return new OperationResults.ProcessTracksForListeningHistoryResult(processedTrackCollection, tracks.Count() - processedTrackCollection.Count, noOfTracksListened);
        }

        /// <summary>
        /// Pushes fetched tracks with true as the manager's second argument, recomputes the skip
        /// buffer, and raises the added and updated events only for non-empty results.
        /// </summary>
        private PushTracksToListResult PushTracksToPlaylist(List<DLL_Track> tracks)
        {
            PushTracksToListResult result = _playlistManager.PushTracksToList(tracks, true);
            // The skip buffer is recomputed before any event is raised, so handlers see it already
            // matching the changed list.
            RecalculatePlaylistSkipBuffer();
            if (result.TracksAdded.Count > 0)
            {
                RaiseTracksAddedToPlaylistEvent(result.TracksAdded);
            }
            if (result.TracksUpdated.Count > 0)
            {
                RaiseTracksUpdatedOnPlaylistEvent(result.TracksUpdated);
            }
            RaisePlaylistChangedEvent(); // Covers the possibility the update method did not find any tracks to update
           
            LogWriter.Info(string.Format("Tracks Added [{0}] Tracks Updated [{1}]", result.TracksAdded.Count, result.TracksUpdated.Count));
            return result;
        }

        /// <summary>
        /// Pushes tracks that come from another device (AutoSync, sync import); the caller raises
        /// the added event for the tracks added.
        /// </summary>
        public PushTracksToListResult AddOrUpdateTracksToPlaylist(List<DLL_Track> tracks, bool recordForAutoSync)
        {
            // Differs from PushTracksToPlaylist by passing recordForAutoSync through instead of
            // true and by writing no log line.
            PushTracksToListResult result = _playlistManager.PushTracksToList(tracks, recordForAutoSync);
            RecalculatePlaylistSkipBuffer();
            if (result.TracksUpdated.Count > 0)
            {
                RaiseTracksUpdatedOnPlaylistEvent(result.TracksUpdated);
            }
            RaisePlaylistChangedEvent();
            return result;
        }

        /// <summary>
        /// Fetches chunks from the datasource manager until none remain or a stop is pending. Each
        /// chunk is filtered, optionally stripped of compilation tracks, stripped of listened
        /// tracks, given extended data when the datasource needs it, and pushed to the playlist. A
        /// ContentFetchException marks that chunk as an error and the loop continues with an empty
        /// list. Any other exception ends the loop and is logged with the last debugStage reached.
        /// The loop also stops when the playlist reaches MaxTracklistItems, checked before each
        /// fetch and after each push.
        /// </summary>
        private void BackgroundGetLatestTracks(FilterMode filterMode, int daysFrom)
        {
            int numberOfNewTracks = 0;
            int numberOfUpdatedTracks = 0;
            int numberOfTracksListened = 0;
            int numberOfFilteredTracks = 0;
            int numberOfTracksOnCompilations = 0;
            bool jobCanceled = false;

            // Records how far the current iteration got, used only in the outer catch's log line;
            // the values run from 0 to 9.
            int debugStage = 0;
            try
            {
                double totalProgressProcessing = 0;
                // Progress is split evenly over the data chunks: with 8 chunks each is worth 12.5.
                // It advances only when GenreHasMore is false, so a genre fetched over several
                // chunks moves the bar once.
                double progressIncrementPerDataChunk = 100.0/_datasourceManager.GetTotalDataChunks();

                LogWriter.Info("Getting latest tracks");
                if (filterMode.Equals(FilterMode.Exclude))
                {
                    Analytics.AppClient.SendEvent(Analytics.Event.GetLatest, null);
                }
                else
                {
                    Analytics.AppClient.SendEvent(Analytics.Event.GetLatestFollowed, null);
                }

                debugStage = 1;
                // Cursors are reset first so each run starts at the first chunk of every
                // datasource.
                _datasourceManager.ResetAllCursors();
                while (_datasourceManager.ChunksToFetch() && !BackgroundJobManager.StopIsPending())
                {
                    // Stays empty when GetNextChunk throws, so that iteration's log line shows no
                    // source name.
                    string datasourceName = "";
                    if (_playlistManager.GetTrackList().Count >= MaxTracklistItems)
                    {
                        ReportMaxTracksLimitReached(TrackListType.Playlist);
                        break;
                    }
                    // Starts empty so a failed chunk still passes through the rest of the
                    // iteration with no tracks, pushing nothing and reporting Error.
                    List<DLL_Track> tracksAfterFilter = new List<DLL_Track>();
                    bool errorOnPreviousAttempt = false;
                    try
                    {
                        //=== Get the next chunk of tracks from the datasource
                        List<DLL_Track> chunkOfTracksFromDS = _datasourceManager.GetNextChunk(filterMode, daysFrom);
                        // Read right after GetNextChunk so the name belongs to the chunk just
                        // fetched.
                        datasourceName = _datasourceManager.GetCurrentDatasourceName();
                        //=== Filter out tracks if necessary
                        List<DLL_Track> tracksAfterFilterTemp = _filterManager.FilterTracks(chunkOfTracksFromDS, filterMode, false);
                        numberOfFilteredTracks = numberOfFilteredTracks +
                                                 (chunkOfTracksFromDS.Count - tracksAfterFilterTemp.Count);
                        //=== Remove any on compilation tracks if necessary
                        tracksAfterFilter = _appSettings.ExcludeTracksOnCompilations
                                                ? RemoveTracksOnCompilations(tracksAfterFilterTemp)
                                                : tracksAfterFilterTemp;
                        numberOfTracksOnCompilations = numberOfTracksOnCompilations +
                                                       (tracksAfterFilterTemp.Count - tracksAfterFilter.Count);
                    }
                    catch (ContentFetchException exception)
                    {
                        errorOnPreviousAttempt = true;
                        LogWriter.Error("Exception raised [" + exception.Message + "]");
                    }
                    debugStage =2;


                    OperationResults.ProcessTracksForListeningHistoryResult processTracksForListeningHistoryResult =
                        RemoveOrMarkTracksInListeningHistory(tracksAfterFilter, true);
                    List<DLL_Track> tracksAfterProcessing = processTracksForListeningHistoryResult.TracksAfterProcessing;
                    int noOfTracksListened = processTracksForListeningHistoryResult.NoOfTracksListened;

                    // Perform a lazy load of extended metadata for datasources that need to follow
                    // only fetch the data for tracks that do not already exist on the playlist
                    if (_datasourceManager.CurrentDatasourceRequiresFollow())
                    {
                        // Extended data is resolved, one call per track, only for tracks not
                        // already on the playlist. A pending stop ends this inner loop early; the
                        // tracks are still pushed before the stop check below breaks the fetch
                        // loop.
                        foreach (DLL_Track track in tracksAfterProcessing)
                        {
                            if (!_playlistManager.IsTrackInList(track))
                            {
                                _datasourceManager.ResolveExtendedTrackDataUsingCurrentDatasource(track);
                            }
                            if (BackgroundJobManager.StopIsPending())
                            {
                                jobCanceled = true;
                                break;
                            }
                        }
                    }

                    debugStage = 3;
                    PushTracksToListResult tracksPushed = PushTracksToPlaylist(tracksAfterProcessing);
                    int noOfTracksAdded = tracksPushed.TracksAdded.Count;
                    int noOfTracksUpdated = tracksPushed.TracksUpdated.Count;
                    if (BackgroundJobManager.StopIsPending())
                    {
                        jobCanceled = true;
                        break;
                    }

                    // Error takes precedence; otherwise Success when any track was added or
                    // updated, and Warning when the chunk produced nothing.
                    JobActionResult jobActionResult;
                    if (errorOnPreviousAttempt)
                    {
                        jobActionResult = JobActionResult.Error;
                    }
                    else if (tracksPushed.TracksAdded.Count + tracksPushed.TracksUpdated.Count > 0)
                    {
                        jobActionResult = JobActionResult.Success;
                    }
                    else
                    {
                        jobActionResult = JobActionResult.Warning;
                    }

                    debugStage = 4;
                    if (_playlistManager.GetTrackList().Count >= MaxTracklistItems)
                    {
                        ReportMaxTracksLimitReached(TrackListType.Playlist);
                        break;
                    }

                    debugStage =5;
                    LogWriter.Info(string.Format("Tracks Added [{0}] Tracks Updated [{1}] Tracks Already Listened [{2}] Source[{3}]",
                                                  noOfTracksAdded, noOfTracksUpdated, noOfTracksListened, datasourceName));

                    debugStage =6;
                    numberOfNewTracks = numberOfNewTracks + noOfTracksAdded;
                    numberOfUpdatedTracks = numberOfUpdatedTracks + noOfTracksUpdated;
                    numberOfTracksListened = numberOfTracksListened + noOfTracksListened;

                    debugStage =7;
                    // Settings are saved once per finished genre, at the same point the progress
                    // moves, rather than after every chunk.
                    if (!_datasourceManager.GenreHasMore())
                    {
                        totalProgressProcessing = totalProgressProcessing + progressIncrementPerDataChunk;
                        debugStage = 8;
                        SaveApplicationSettings();
                    }

                    debugStage =9;
                    if (TrackUpdateProgressEvent != null)
                    {
                        TrackUpdateProgressEvent((int) totalProgressProcessing, jobActionResult);
                    }

                    // No break here: jobCanceled is set and the while condition then sees the
                    // pending stop and ends the loop.
                    if (BackgroundJobManager.StopIsPending())
                    {
                        jobCanceled = true;
                        LogWriter.Info("Getting latest tracks cancelled");
                    }
                }
            }
            catch (Exception exception)
            {
                // The exception is logged and not rethrown, so the summary, notification,
                // FinishBackgroundJob and finished event below run on every way out of the loop.
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(exception,
                                                                  string.Format("BackgroundGetLatest DebugStage[{0}]",
                                                                                debugStage), false));
            }
            LogWriter.Info("New Tracks Found [" + numberOfNewTracks + "] Tracks Updated [" + numberOfUpdatedTracks + "] Tracks Already Listened [" + numberOfTracksListened + "]");
            // Here the notification is raised before FinishBackgroundJob, the reverse of the order
            // in BackgroundGetStoreCharts.
            NotifyUserOfTrackFetchResult(numberOfNewTracks, numberOfUpdatedTracks, numberOfTracksListened, numberOfFilteredTracks, numberOfTracksOnCompilations);
            FinishBackgroundJob();
            RaiseFetchFinishedEvent(numberOfNewTracks > 0);

            LogWriter.Info("Finished getting latest tracks");
            if (jobCanceled)
            {
                Analytics.AppClient.SendEvent(Analytics.Event.GetCancelled, null);
            }
            else
            {
                Analytics.AppClient.SendEvent(Analytics.Event.GetFinished, null);
            }
        }

        /// <summary>
        /// Pages through the remote API for Popular or Chart fetches, with data holding the genre
        /// or chart id list. Any other fetchType throws inside the try and is logged as an error
        /// for that pass. Each page's tracks are marked unlistened, filtered, stripped of tracks in
        /// the listening history and pushed. The loop runs until summed progress reaches 100, a
        /// stop is pending or the playlist reaches MaxTracklistItems; afterwards, unless canceled,
        /// an automatic preload may be requested.
        /// </summary>
        private void FetchTracksFromAPI(string fetchType, FilterMode filterMode, object data)
        {
            double afterExecutionPercentageComplete = 0;
            // Stays 100 until a response with tracks arrives, so when the first page fails or
            // returns no tracks the loop ends after one pass.
            double progressIncrement = 100; // Will be set from getTracks response
            // Offset sent to the API. It moves forward only while tracks remain beyond the current
            // page.
            int trackOffset = 0;
            LogWriter.Info(string.Format("Getting [{0}] tracks from API", fetchType));

            if (fetchType.Equals("Popular"))
            {
                Analytics.AppClient.SendEvent(Analytics.Event.GetPopular, null);
            }
            else if (fetchType.Equals("Chart"))
            {
                Analytics.AppClient.SendEvent(Analytics.Event.GetChartPlaylist, null);
            }

            int numberOfNewTracks = 0;
            int numberOfUpdatedTracks = 0;
            int numberOfTracksListened = 0;
            bool jobCanceled = false;

            while (afterExecutionPercentageComplete < 100 && !BackgroundJobManager.StopIsPending())
            {
                if (_playlistManager.GetTrackList().Count >= MaxTracklistItems)
                {
                    ReportMaxTracksLimitReached(TrackListType.Playlist);
                    break;
                }
                List<DLL_Track> filteredTracks = new List<DLL_Track>();
                bool errorOnPreviousAttempt = false;
                try
                {
                    GetTracksResponse getTracksResponse;
                    switch (fetchType)
                    {
                        case "Popular":
                            getTracksResponse = ApiUtils.GetPopularTracks((List<string>) data, trackOffset,
                                                                          ApplicationInstanceId);
                            break;
                        case "Chart":
                            getTracksResponse = ApiUtils.GetChartTracks((List<string>) data, trackOffset,
                                                                        ApplicationInstanceId);
                            break;
                        default:
                            throw new NotSupportedException("Unsupported fetch type [" + fetchType + "]");
                    }
                    LogWriter.Debug(string.Format("Finished Fetching Tracks From API Count[{0}]", getTracksResponse.TotalTracks));

                    if (getTracksResponse.TotalTracks > 0)
                    {
                        foreach (DLL_Track track in getTracksResponse.Tracks)
                        {
                            // Every API track starts unlistened; the local history check below
                            // decides which ones are dropped.
                            track.Listened = false;

                            track.UnPreload();
                        }
                        filteredTracks = _filterManager.FilterTracks(getTracksResponse.Tracks, filterMode, false);

                        // The increment is 100 divided by the page count: 250 tracks at 50 per
                        // page gives 5 pages and 20 per page, so the loop reaches 100 after five
                        // passes. The cast to double keeps a partial page, so 260 tracks give 5.2
                        // pages and about 19.2 per page.
                        progressIncrement = 100/
                                            ((double) getTracksResponse.TotalTracks/ApiUtils.TracksToReturnDuringGet);
                        // Example: offset 200, 50 tracks returned, 250 in total; 250 is not above
                        // 250, so the offset stays, and by then progress has reached 100 and the
                        // loop ends.
                        if (getTracksResponse.TotalTracks > (getTracksResponse.Offset + getTracksResponse.Tracks.Count))
                        {
                            trackOffset = getTracksResponse.Offset + ApiUtils.TracksToReturnDuringGet;
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Any exception, including an unsupported fetch type, marks this pass as an
                    // error; filteredTracks stays empty and progress still advances by the last
                    // increment.
                    errorOnPreviousAttempt = true;
                    LogWriter.Error("Exception raised [" + exception.Message + "]");
                }

                OperationResults.ProcessTracksForListeningHistoryResult processTracksForListeningHistoryResult =
                    RemoveOrMarkTracksInListeningHistory(filteredTracks, true);
                LogWriter.Debug(string.Format("Processed Tracks for Listening History ListenedCount[{0}]", processTracksForListeningHistoryResult.NoOfTracksListened));
                List<DLL_Track> tracksAfterProcessing = processTracksForListeningHistoryResult.TracksAfterProcessing;
                int noOfTracksListened = processTracksForListeningHistoryResult.NoOfTracksListened;

                //  Push tracks returned from API that havent been listened to yet onto the playlist
                PushTracksToListResult pushResults = PushTracksToPlaylist(tracksAfterProcessing);
                LogWriter.Debug("Pushed tracks to playlist");

                if (BackgroundJobManager.StopIsPending())
                {
                    jobCanceled = true;
                    break;
                }
                JobActionResult jobActionResult;
                if (errorOnPreviousAttempt)
                {
                    jobActionResult = JobActionResult.Error;
                }
                else if (pushResults.TracksAdded.Count + pushResults.TracksUpdated.Count > 0)
                {
                    jobActionResult = JobActionResult.Success;
                }
                else
                {
                    jobActionResult = JobActionResult.Warning;
                }
                if (_playlistManager.GetTrackList().Count >= MaxTracklistItems)
                {
                    ReportMaxTracksLimitReached(TrackListType.Playlist);
                    break;
                }

                LogWriter.Info(string.Format("Tracks Added [{0}] Tracks Updated [{1}] Tracks Already Listened [{2}]",
                                              pushResults.TracksAdded.Count, pushResults.TracksUpdated.Count, noOfTracksListened));

                numberOfNewTracks = numberOfNewTracks + pushResults.TracksAdded.Count;
                numberOfUpdatedTracks = numberOfUpdatedTracks + pushResults.TracksUpdated.Count;
                numberOfTracksListened = numberOfTracksListened + noOfTracksListened;

                afterExecutionPercentageComplete = afterExecutionPercentageComplete + progressIncrement;

                if (TrackUpdateProgressEvent != null)
                {
                    TrackUpdateProgressEvent((int) afterExecutionPercentageComplete, jobActionResult);
                }

                if (BackgroundJobManager.StopIsPending())
                {
                    jobCanceled = true;
                    LogWriter.Info(string.Format("Getting [{0}] tracks from API cancelled", fetchType));
                }
            }
            LogWriter.Info(string.Format("New Tracks Found [{0}] Tracks Updated [{1}] Tracks Already Listened [{2}]",
                                          numberOfNewTracks, numberOfUpdatedTracks, numberOfTracksListened));
            // Filtered and compilation counts are passed as 0, so those parts are never included
            // in this notification.
            NotifyUserOfTrackFetchResult(numberOfNewTracks, numberOfUpdatedTracks, numberOfTracksListened, 0, 0);
            FinishBackgroundJob();
            RaiseFetchFinishedEvent(numberOfNewTracks > 0);

            LogWriter.Info("Finished getting [" + fetchType + "] tracks from API");
            if (jobCanceled)
            {
                Analytics.AppClient.SendEvent(Analytics.Event.GetCancelled, null);
            }
            else
            {
                Analytics.AppClient.SendEvent(Analytics.Event.GetFinished, null);
            }

            // Auto preload is requested only when the setting is on and the user did not cancel;
            // it goes through the PreloadTracks overload that starts or queues the job, after
            // FinishBackgroundJob has run.
            if (_appSettings.bAutoPreloadAfterGetLatest && !jobCanceled)
            {
                PreloadTracks();
            }
        }

        /// <summary>
        /// Preloads both lists, since None selects both. Instead of checking whether a job is
        /// running, it hands the job to StartOrQueueJob.
        /// </summary>
        public void PreloadTracks()
        {
            LogWriter.Debug("Requesting TrackPreload job");
            BackgroundJobManager.StartOrQueueJob(() => BackgroundPreloadTracks(TrackListType.None), "PreloadTracks", "Preloading tracks..", true);
        }

        /// <summary>
        /// Preloads only the given list's tracks, or both for None; the request is dropped with a
        /// log line when a job is running.
        /// </summary>
        public void PreloadTracks(TrackListType listType)
        {
            LogWriter.Debug("Requesting TrackPreload job");
            if (BackgroundJobManager.IsProcessing(true))
            {
                LogWriter.Debug("Background Job Manager reports BUSY");
                return;
            }
            BackgroundJobManager.StartJob(() => BackgroundPreloadTracks(listType), "Preloading tracks..");
        }

        public int GetPlaylistNonPreloadedTracksCount()
        {
            return _playlistManager.GetNonPreloadedTracks().Count;
        }

        public int GetShortlistNonPreloadedTracksCount()
        {
            return _shortlistManager.GetNonPreloadedTracks().Count;
        }

        /// <summary>
        /// A track on both lists counts once, as BackgroundPreloadTracks loads it once.
        /// </summary>
        public int GetCombinedNonPreloadedTracksCount()
        {
            // Starts from the playlist's non-preloaded tracks and adds shortlist tracks that
            // Contains does not find, relying on DLL_Track equality. Example: 10 playlist and 6
            // shortlist tracks with 2 shared give 14.
            List<DLL_Track> nonPreloadedTracks = _playlistManager.GetNonPreloadedTracks();
            foreach (DLL_Track track in _shortlistManager.GetNonPreloadedTracks())
            {
                if (!nonPreloadedTracks.Contains(track))
                {
                    nonPreloadedTracks.Add(track);
                }
            }
            return nonPreloadedTracks.Count;
        }

        /// <summary>
        /// Forwards to PreloadProgressEvent only when a handler is attached.
        /// </summary>
        internal void RaisePreloadProgressEvent(int progress, string text, JobActionResult jobActionResult, List<PreloadTrack> tracks)
        {
            if (PreloadProgressEvent != null)
            {
                PreloadProgressEvent(progress, text, jobActionResult, tracks);
            }
        }

        /// <summary>
        /// Forwards to PreloadFinishedEvent only when a handler is attached.
        /// </summary>
        internal void RaisePreloadFinishedEvent()
        {
            if (PreloadFinishedEvent != null)
            {
                PreloadFinishedEvent();
            }
        }

        /// <summary>
        /// Forwards to PlaylistChangedEvent only when a handler is attached.
        /// </summary>
        internal void RaisePlaylistChangedEvent()
        {
            if (PlaylistChangedEvent != null)
            {
                PlaylistChangedEvent();
            }
        }

        /// <summary>
        /// Builds a preload list from the non-preloaded tracks of the chosen lists. A track on both
        /// lists becomes one entry that remembers both list types. The list is trimmed to
        /// batchPreloadAmount when that is positive, and then each entry is preloaded in order.
        /// Before each track it stops on a pending stop, or when free space in the preload
        /// directory is at or below MinDiskSpaceAllowedInMB. On success the stored entry of each
        /// list holding the track is updated, and a progress event reports every track that gets a
        /// result.
        /// </summary>
        private void BackgroundPreloadTracks(TrackListType listType)
        {
            // With a null or empty preload directory only a warning is logged and the method ends.
            if (string.IsNullOrEmpty(_envSettings.PreloadDirectory))
            {
                // Not initialized
                LogWriter.Warn("NOT Preloading, no preload directory set");
                return;
            }

            LogWriter.Debug("Performing Background TrackPreload()");
            var tracksForPreload = new List<PreloadTrack>();

            #region Calculate Tracks to preload

            // Playlist entries are added first, so playlist tracks lead the batch and are kept
            // first when it is trimmed.
            if (listType.Equals(TrackListType.None) || listType.Equals(TrackListType.Playlist))
            {
                DLL_Track[] nonPreloadedTracks = _playlistManager.GetNonPreloadedTracks().ToArray();
                // Automatically preload the whole PLAYLIST for preview listening offline
                foreach (DLL_Track track in nonPreloadedTracks)
                {
                    tracksForPreload.Add(new PreloadTrack
                                             {Track = track, TrackListTypes = new List<TrackListType> {TrackListType.Playlist}});
                }
            }

            if (listType.Equals(TrackListType.None) || listType.Equals(TrackListType.Shortlist))
            {
                DLL_Track[] nonPreloadedTracks = _shortlistManager.GetNonPreloadedTracks().ToArray();
                //=== Queue shortlist tracks for preload also
                foreach (DLL_Track track in nonPreloadedTracks)
                {
                    bool foundInPreloadList = false;
                    // Linear search over the entries already queued; a match adds Shortlist to
                    // that entry instead of queuing the track twice, so both stored lists are
                    // updated after one preload.
                    foreach (PreloadTrack preloadTrack in tracksForPreload)
                    {
                        if (preloadTrack.Track.Equals(track))
                        {
                            preloadTrack.TrackListTypes.Add(TrackListType.Shortlist);
                            foundInPreloadList = true;
                            break;
                        }
                    }
                    if (!foundInPreloadList)
                    {
                        tracksForPreload.Add(new PreloadTrack
                                                 {
                                                     Track = track,
                                                     TrackListTypes =
                                                         new List<TrackListType> {TrackListType.Shortlist}
                                                 });
                    }
                }
            }

            // Example: 30 queued tracks with batchPreloadAmount 10 keeps the first 10. A value of
            // 0 or less means no limit.
            if (_appSettings.batchPreloadAmount > 0 && tracksForPreload.Count > _appSettings.batchPreloadAmount)
            {
                tracksForPreload = tracksForPreload.Take(_appSettings.batchPreloadAmount).ToList();
            }

            #endregion

            LogWriter.Info(string.Format("Preloading [{0}] tracks", tracksForPreload.Count));
            RaisePreloadProgressEvent(0, string.Format("Preloading tracks.. 0 of {0}",tracksForPreload.Count), JobActionResult.Success, null);
            double progressItemPercentage = 0;

            double progressPercentageIncrement = 0;
            if (tracksForPreload.Count > 0)
            {
                // Each track with a result adds 100 divided by the count: 8 tracks give 12.5 each.
                // Tracks skipped for content rights add nothing, so progress can end below 100.
                progressPercentageIncrement = 100.0 / tracksForPreload.Count;
            }
            // enter PRELOAD loop
            bool outOfDiskSpaceOccurred = false;
            int noOfTracksProcessed = 0;
            bool reportedNoPreloadDueToContentRights = false;

            foreach (PreloadTrack tr in tracksForPreload)
            {
                //=== First check if a stop of the background job was requested
                if (BackgroundJobManager.StopIsPending())
                {
                    break;
                }

                //=== Check that we dont go below free space limit
                long diskSpaceInMB = NetworkHelper.GetDiskSpaceFromPathInMB(_envSettings.PreloadDirectory);
                if (diskSpaceInMB <= MinDiskSpaceAllowedInMB)
                {
                    LogWriter.Warn(String.Format("Free space threshold of [{0}]MB reached, Freespace on [{1}] is [{2}]MB", 
                        MinDiskSpaceAllowedInMB, 
                        _envSettings.PreloadDirectory,
                        diskSpaceInMB));
                    outOfDiskSpaceOccurred = true;
                    break;
                }

                bool errorOnPreviousAttempt = false;

                // --- Resolve PreviewURL now if it was not possible when initial data was retrieved from datasource, e.g. special PreviewURL logic is required. ---
                if (_datasourceManager.TrackPreviewUrlNeedsResolving(tr.Track))
                {
                    LogWriter.Debug("Resolving PreviewURL [" + tr.Track.GetPreviewURL() + "]");
                    if (!_datasourceManager.ResolveExtendedTrackData(tr.Track))
                    {
                        errorOnPreviousAttempt = true;
                        LogWriter.Warn("Failed resolving PreviewURL [" + tr.Track.GetPreviewURL() + "] for Track[" +
                                         tr.Track.Title + "]");
                    }
                    else
                    {
                        LogWriter.Debug("PostResolve PreviewURL [" + tr.Track.GetPreviewURL() + "]");
                    }
                }

                // True when at least one datasource has content rights for the track.
                bool contentOwnerRestrictOfflineListening = _datasourceManager.AtLeastOneDatasourceHasContentRights(tr.Track);

                // A track is preloaded only when the user has extended permissions, a datasource
                // has content rights for it, or the environment override is set. Otherwise it is
                // skipped, adding nothing to the progress or the processed count, and the dialog
                // is shown at most once per run.
                if (!HasExtendedPermissions() && !contentOwnerRestrictOfflineListening && !_envSettings.OverrideOfflineContentRightsRestriction)
                {
                    if (!reportedNoPreloadDueToContentRights)
                    {
                        RaiseShowMessageEvent("Content Rights",
                                              "Some or all the tracks in your list cannot be cached for offline listening due to restricted content rights, only tracks without that restriction will be cached.",
                                              MessageType.Exclamation, MessageButtons.Ok);
                        reportedNoPreloadDueToContentRights = true;
                    }
                    // Track wont be preloaded since it has "no offline content rights"
                }
                else
                {
                    JobActionResult jobActionResult;
                    // Preload the track
                    if (!errorOnPreviousAttempt)
                    {
                        // PreloadTrack is called on the playlist manager for shortlist-only tracks
                        // too; the list types in the entry decide which stored lists are updated.
                        if (_playlistManager.PreloadTrack(tr.Track))
                        {
                            foreach (TrackListType type in tr.TrackListTypes)
                            {
                                _dataAccessManager.UpdateTrackInList(tr.Track, type, "Preload");
                            }
                            jobActionResult = JobActionResult.Success;
                        }
                        else
                        {
                            jobActionResult = JobActionResult.Error;
                        }
                    }
                    else
                    {
                        jobActionResult = JobActionResult.Error;
                    }

                    progressItemPercentage = progressItemPercentage + progressPercentageIncrement;
                    noOfTracksProcessed++;

                    RaisePreloadProgressEvent((int) progressItemPercentage,
                                              string.Format("Preloading tracks.. {0} of {1}",
                                                            noOfTracksProcessed, tracksForPreload.Count), jobActionResult, new List<PreloadTrack> {tr});
                }
            }

            // The disk-space dialog appears once, after the loop has ended.
            if (outOfDiskSpaceOccurred)
            {
                LogWriter.Warn(string.Format("Free space threshold of [{0}MB] reached for preload directory, preloading terminated",
                    MinDiskSpaceAllowedInMB));

                RaiseShowMessageEvent("Insufficient storage space remaining",
                                      string.Format(
                                          "The free space threshold of {0}MB has been reached so no more track previews can be preloaded.\n\nPlease clear up some space before trying to preload any more tracks.",
                                          MinDiskSpaceAllowedInMB), MessageType.Exclamation, MessageButtons.Ok);
            }

            FinishBackgroundJob();

            // PreloadFinishedEvent follows FinishBackgroundJob, so handlers run after the job is
            // finished.
            RaisePreloadFinishedEvent();

            LogWriter.Debug("Finished Background TrackPreload()");
        }

        public void RecheckPrices()
        {
            //=== We need to make a local copy because the DLL_Track objects are binded to the XamGrid
            //    which manipulates the data in the DLL_Tracks and ultimately throws Exceptions when it
            //    tries to remove DLL_Tracks in our TrackList
            LogWriter.Debug("Start RecheckPrices() of all shortlist tracks");
            // The busy check comes before cloning, so no copy is made when the request is dropped.
            if (BackgroundJobManager.IsProcessing(true))
            {
                LogWriter.Debug("Background Job Manager reports BUSY");
                return;
            }
            // The clone is taken before the job starts, so DoRecheckPrices works on a snapshot of
            // the shortlist as it is at the time of the request.
            var oTracksToCheck = ObjectCopier.Clone(_shortlistManager.GetTrackList());
            BackgroundJobManager.StartJob(() => DoRecheckPrices(oTracksToCheck), "RecheckPrices", "Rechecking prices..", true);
        }

        /// <summary>
        /// Find tracks on the current playlist that already exist in the listening history
        /// </summary>
        public void FindPlaylistTracksInListeningHistory()
        {
            LogWriter.Debug("Start FindPlaylistTracksInListeningHistory() of all playlist tracks");
            if (BackgroundJobManager.IsProcessing(true))
            {
                LogWriter.Debug("Background Job Manager reports BUSY");
                return;
            }
            // Only unlistened playlist tracks are copied and checked; ObjectCopier.Clone gives the
            // job its own copy, as RecheckPrices does for the shortlist.
            List<DLL_Track> oTracksToCheck = ObjectCopier.Clone(_playlistManager.GetUnlistenedTracks());
            BackgroundJobManager.StartJob(() => DoFindPlaylistTracksInListeningHistory(oTracksToCheck), "FindPlaylistTracksInListeningHistory", "Finding playlist tracks already heard..", true);
        }
    }
}
