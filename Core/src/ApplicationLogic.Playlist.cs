/*
 * Manages the playlist and the shortlist: marking playlist tracks found in listening history as
 * listened, rechecking shortlist prices across datasources, sending the shortlist to a Spotify
 * playlist, playback navigation, liking tracks and removing tracks one by one or in bulk. The long
 * tasks run as background jobs. The entry points that start a job first ask
 * BackgroundJobManager.IsProcessing and do nothing while it is busy, and each job body reports
 * progress, checks StopIsPending and ends with FinishBackgroundJob. The playback methods share the
 * _trackFailedToPlay flag, so a track that failed is not passed on as completed when the next one
 * starts. Changes are saved through the data access manager, announced with Raise... events and
 * recorded for AutoSync when the caller asks.
 */
using APICommon.Common;
using APICommon.ThirdPartyAPI.Spotify;
using Core.ActionTracking;
using Core.AutoSync;
using Core.ThirdPartyAPI;
using log4net;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using APICommon.TrackComparison;

namespace Core
{
    public partial class ApplicationLogic
    {
        /// <summary>
        /// Job body. Each incoming track is matched to a playlist item, and a matched item found in
        /// the track history is marked listened, saved and collected. One notification with the
        /// count is raised at the end.
        /// </summary>
        private void DoFindPlaylistTracksInListeningHistory(List<DLL_Track> tracksToCheck)
        {
            List<DLL_Track> tracksToSync = new List<DLL_Track>();

            double progressFraction = 0;
            // Progress is a percentage spread over all incoming tracks: 4 tracks give 25 per step.
            // With an empty list the division yields infinity, but the loop never runs, so the
            // value is never used.
            double progressIncrement = 100.0 / tracksToCheck.Count;

            int loopCount = 0;
            foreach (DLL_Track trackToCheck in tracksToCheck)
            {
                loopCount++;
                LogWriter.Debug(String.Format("{0}/{1} Checking listening history for [{2}][{3}]..", loopCount, tracksToCheck.Count, trackToCheck.Artist, trackToCheck.Title));

                // Only tracks that match a playlist item advance progress or look at the stop
                // request. An unmatched track is skipped silently, so the bar can end below 100.
                DLL_Track matchedTrack = _playlistManager.GetTrackListItemThatMatches(trackToCheck);
                if (matchedTrack != null)
                {
                    JobActionResult jobActionResult = JobActionResult.Warning;
                    // The history is checked with the matched playlist item, not the incoming
                    // track. The flag, the UI event and the saved row all refer to that same item.
                    if (_trackHistoryManager.TrackInHistory(matchedTrack))
                    {
                        LogWriter.Debug("Track [" + trackToCheck.Artist + "][" + trackToCheck.Title + "] found in history");
                        matchedTrack.Listened = true;
                        RaiseTracksUpdatedOnPlaylistEvent(new List<DLL_Track>() { matchedTrack });
                        _dataAccessManager.UpdateTrackInList(matchedTrack, TrackListType.Playlist, "FindPlaylistTracksInListeningHistory");
                        // Keeps the count in the final message at one per playlist item, even if
                        // two incoming tracks match the same item.
                        if (!tracksToSync.Contains(matchedTrack))
                            tracksToSync.Add(matchedTrack);
                        jobActionResult = JobActionResult.Success;
                    }

                    // Progress and the stop check come after the track is fully handled. A stop
                    // request therefore never leaves a track marked but unsaved.
                    progressFraction = progressFraction + progressIncrement;
                    RaiseJobFrameUpdateEvent(null, (int)progressFraction, jobActionResult, true);
                    if (BackgroundJobManager.StopIsPending())
                        break;
                }
            }

            // The message text uses the number of distinct playlist items marked, for example
            // "Found 3 tracks on playlist already heard, marked as listened".
            string syncDisplayText;
            if (tracksToSync.Count == 0)
                syncDisplayText = "No tracks already heard on playlist";
            else
                syncDisplayText = "Found " + StringHelper.MakePlural(tracksToSync.Count, "track") + " on playlist already heard, marked as listened";
            RaiseShowNotificationMessageEvent(NotificationMessage.General, syncDisplayText);

            // Runs even after an early break on a stop request, so the job is always closed.
            FinishBackgroundJob();
            LogWriter.Debug("Finished FindPlaylistTracksInListeningHistory()");
        }

        /// <summary>
        /// Takes the shortlist's track list as it is at the call and hands it to DoSpotifyPreview
        /// as a background job. While another job runs it only logs and returns.
        /// </summary>
        public void PreviewShortlistInSpotify()
        {
            LogWriter.Debug("Start PreviewShortlistInSpotify()");

            if (!BackgroundJobManager.IsProcessing(true))
            {
                // The list is taken here, on the calling thread, before the job starts. The job
                // works on what the shortlist held at the time of the request.
                List<DLL_Track> tracksToPreview = ObjectCopier.Clone(_shortlistManager.GetTrackList());
                BackgroundJobManager.StartJob(delegate()
                {
                    DoSpotifyPreview(tracksToPreview);
                }, "PreviewShortlistInSpotify", "Syncing shortlist to Spotify..", true);
            }
            else
            {
                LogWriter.Debug("Background Job Manager reports BUSY");
            }
        }

        /// <summary>
        /// Starts DoRecheckPrices on the given tracks as a background job, or only logs when a job
        /// is already running. The caller's list is passed to the job as it is.
        /// </summary>
        public void RecheckPrices(List<DLL_Track> tracksToCheck)
        {
            LogWriter.Debug(String.Format("Start RecheckPrices of {0} tracks", tracksToCheck.Count));

            if (!BackgroundJobManager.IsProcessing(true))
            {
                BackgroundJobManager.StartJob(delegate()
                {
                    DoRecheckPrices(tracksToCheck);
                }, "RecheckPrices", "Rechecking prices..", true);
            }
            else
            {
                LogWriter.Debug("Background Job Manager reports BUSY");
            }
        }

        /// <summary>
        /// Job body. For each track that matches a shortlist item, every datasource that takes part
        /// in rechecking is searched. Prices, sources, genres, cover, BPM and preview URL are
        /// merged into both the passed-in track and the shortlist item. Each price is compared with
        /// the cheapest accurate price the track had before the run, and changed shortlist items
        /// are saved and collected for AutoSync.
        /// </summary>
        private void DoRecheckPrices(List<DLL_Track> tracksToCheck)
        {
            List<DLL_Track> tracksToSync = new List<DLL_Track>();

            // This list is used only for its count in the log and the progress step. The loop
            // further down fetches the datasource list again.
            List<TrackDatasource> allDatasources =  _datasourceManager.GetRegisteredDatasourcesForRecheckingPrices(true);
            LogWriter.Info(String.Format("Rechecking prices using {0} datasources",allDatasources.Count));
            
            double progressFraction = 0;
            // One progress step per (track, datasource) pair. For example, 4 tracks and 5
            // datasources give 100 / 20 = 5 per step. Tracks with no shortlist match skip their
            // steps.
            double progressIncrement = 100.0 / (allDatasources.Count * tracksToCheck.Count);

            int loopCount = 0;
            foreach (DLL_Track current in tracksToCheck)
            {
                loopCount++;
                LogWriter.Info(String.Format("{0}/{1} Rechecking price on [{2}][{3}]..", loopCount, tracksToCheck.Count, current.Artist, current.Title));

                //Work out what the cheapest price currently is
                double currentCheapestPrice = 99999;
                // Finds the track's starting cheapest price in accurate form. If there is no
                // price, or its datasource is no longer registered, the value stays at 99999, and
                // then any price found below that counts as cheaper.
                DLL_TrackPrice currentCheapestTrackPrice = _datasourceManager.GetCheapestAccuratePrice(current, _appSettings.bPreferredFormatIsLossless, _appSettings.CurrencyCode, false);
                if (currentCheapestTrackPrice != null)
                {
                    // The accurate value has to come from the datasource that owns the price, so
                    // the price's Source name is looked up here.
                    TrackDatasource currentCheapestDatasource = _datasourceManager.GetRegisteredDatasourceByName(currentCheapestTrackPrice.Source);
                    if (currentCheapestDatasource != null)
                    {
                        currentCheapestPrice = currentCheapestDatasource.BuildAccuratePrice(currentCheapestTrackPrice, _appSettings.bPreferredFormatIsLossless, _appSettings.CurrencyCode);
                        LogWriter.Debug("CurrentCheapest[" + currentCheapestTrackPrice.Source + ", " + currentCheapestPrice + "]");
                    }
                    else
                    {
                        LogWriter.Warn(String.Format("Datasource[{0}] missing when rechecking prices", currentCheapestTrackPrice.Source));
                    }
                }

                //Gather up the new prices from each datasource
                DLL_TrackPrice newCheapestTrackPrice = null;
                // These two are declared inside the track loop, so the "cheaper price" result
                // logged below belongs to this track only.
                TrackDatasource newCheapestDatasource = null;

                // New data is written to both the passed-in track and this shortlist item, and
                // only the shortlist item is raised and saved. A track that is not on the
                // shortlist is left out entirely.
                DLL_Track currentPlaylistTrack = _shortlistManager.GetTrackListItemThatMatches(current);
                if (currentPlaylistTrack != null)
                {
                    // Each datasource gets its own copy of the track, so a title changed for one
                    // source's retry does not carry over to the next source.
                    foreach (TrackDatasource datasource in _datasourceManager.GetRegisteredDatasourcesForRecheckingPrices(true))
                    {
                        LogWriter.Info("Checking prices at [" + datasource.GetName() + "]");


                        //Stop splitting down the track names once an order is found
                        bool ignoreTitleInfoAfterCategory = false;

                        //Try to find track info at source and give up after a single attempt
                        //to transform the title
                        DLL_Track thisTrack = ObjectCopier.Clone(current);
                        DLL_Track pricesTrack;
                        // At most two searches run per datasource: first the original title, then
                        // once the alternative title. With an original title that gets no result,
                        // the flag is set and the title is changed, and the second pass breaks
                        // whether or not it found anything. If the change leaves the title as it
                        // was, the loop stops after one search.
                        while (true)
                        {
                            try
                            {
                                // A fetch failure from the source counts the same as "not found",
                                // so it can still lead to the retry with the changed title.
                                pricesTrack = datasource.SearchRecheckPricesTrackData(thisTrack, _appSettings.VoteForUnavailableTracks);
                            }
                            catch (ContentFetchException)
                            {
                                //No need to create warning on analytics. This will have been
                                //handled already if the source is truly down for maintenance
                                pricesTrack = null;
                            }

                            // The flag set before the retry is what ends the loop after the second
                            // attempt, even when that attempt returns null.
                            if (ignoreTitleInfoAfterCategory || pricesTrack != null)
                            {
                                break;
                            }
                            else
                            {
                                ignoreTitleInfoAfterCategory = true;

                                //Work out any alternative title
                                string alternativeTitle = TrackComparisonManager.TransformTitleToAlternativeSearchTitle(thisTrack.Title);
                                // When the alternative title matches the current one exactly, a
                                // second search would repeat the first one, so the loop stops with
                                // pricesTrack still null.
                                if (alternativeTitle.Equals(thisTrack.Title))
                                {
                                    //Stop searching if there is no transformed title
                                    break;
                                }

                                //Otherwise, continue search from the beginning using the transformed title
                                thisTrack.Title = alternativeTitle;
                            }

                        }

                        //Check the prices we've found
                        JobActionResult jobActionResult = JobActionResult.Warning;
                        // Every price from the source is added, whether it is cheaper or not. Only
                        // the comparison below decides the job result and the new cheapest record.
                        if (pricesTrack != null)
                        {
                            foreach (DLL_TrackPrice price in pricesTrack.Prices)
                            {
                                current.AddPrice(price);
                                currentPlaylistTrack.AddPrice(price);
                                LogWriter.Debug("Checked [" + price.Source + "] Base[" + price.Price + "] Accurate[" + _datasourceManager.GetRegisteredDatasourceByName(price.Source).BuildAccuratePrice(price, _appSettings.bPreferredFormatIsLossless, _appSettings.CurrencyCode) + "]..");
                                // The comparison is against the starting cheapest value, not
                                // against earlier new prices. If several prices qualify, the last
                                // one found is the one recorded, not necessarily the lowest.
                                if (datasource.BuildAccuratePrice(price, _appSettings.bPreferredFormatIsLossless, _appSettings.CurrencyCode) < currentCheapestPrice)
                                {
                                    newCheapestTrackPrice = price;
                                    newCheapestDatasource = datasource;

                                    jobActionResult = JobActionResult.Success;
                                }
                            }

                            // Only the first source entry is used. A non-null result must carry at
                            // least one source, or the indexer throws.
                            current.AddSource(pricesTrack.Sources[0].Source, pricesTrack.Sources[0].URL);
                            currentPlaylistTrack.AddSource(pricesTrack.Sources[0].Source, pricesTrack.Sources[0].URL);

                            // Genres are merged only when the source supplied some, so an empty
                            // list from a source leaves the existing genres alone.
                            if (pricesTrack.Genres.Count > 0)
                            {
                                Utils.AddGenresToTrack(current, pricesTrack.Genres);
                                Utils.AddGenresToTrack(currentPlaylistTrack, pricesTrack.Genres);
                            }

                            // A cover is only filled in when the shortlist item has none. An
                            // existing cover is never replaced.
                            if (!String.IsNullOrEmpty(pricesTrack.CoverURL) && (String.IsNullOrEmpty(currentPlaylistTrack.CoverURL)))
                            {
                                currentPlaylistTrack.CoverURL = pricesTrack.CoverURL;
                                current.CoverURL = pricesTrack.CoverURL;
                            }

                            // A BPM of zero or less counts as "unknown" and never overwrites. Any
                            // positive value that differs replaces the stored one.
                            if (pricesTrack.Bpm > 0 && !currentPlaylistTrack.Bpm.Equals(pricesTrack.Bpm))
                            {
                                currentPlaylistTrack.Bpm = pricesTrack.Bpm;
                                current.Bpm = pricesTrack.Bpm;
                            }

                            // The preview URL is replaced whenever the source has a non-empty
                            // value that differs, including when the shortlist item has none.
                            if (!String.IsNullOrEmpty(pricesTrack.PreviewURL) && !pricesTrack.PreviewURL.Equals(currentPlaylistTrack.PreviewURL))
                            {
                                currentPlaylistTrack.PreviewURL = pricesTrack.PreviewURL;
                                current.PreviewURL = pricesTrack.PreviewURL;
                            }

                            // The UI event and the save happen once for each datasource that
                            // returned data. The same item can be saved several times within one
                            // track.
                            RaiseTracksUpdatedOnShortlistEvent(new List<DLL_Track>() { currentPlaylistTrack });
                            _dataAccessManager.UpdateTrackInList(currentPlaylistTrack, TrackListType.Shortlist, "RecheckPrices");
                            // The AutoSync list holds each shortlist item once, however many
                            // datasources updated it.
                            if (!tracksToSync.Contains(currentPlaylistTrack))
                                tracksToSync.Add(currentPlaylistTrack);
                        }
                        else
                        {
                            LogWriter.Debug("Checked [" + datasource.GetName() + "] NO trackdata found");
                            jobActionResult = JobActionResult.Warning;
                        }

                        //Update progress
                        progressFraction = progressFraction + progressIncrement;
                        // Progress goes only to subscribers of RecheckPricesProgressEvent, not to
                        // the general job frame update used by the other jobs in this file.
                        if (RecheckPricesProgressEvent != null)
                            RecheckPricesProgressEvent((int)progressFraction, jobActionResult);

                        //Quit if stop pending
                        if (BackgroundJobManager.StopIsPending())
                            break;
                    }

                    //Log whether a cheaper price was found
                    if (newCheapestTrackPrice != null)
                    {
                        // The log shows the accurate value computed by the datasource that
                        // supplied the new cheapest price.
                        LogWriter.Info("Cheaper price found [" + newCheapestTrackPrice.Source + ", " + newCheapestDatasource.BuildAccuratePrice(newCheapestTrackPrice, _appSettings.bPreferredFormatIsLossless, _appSettings.CurrencyCode) + "]");
                    }
                    else
                    {
                        LogWriter.Info("No cheaper price found");
                    }

                    // Quit if stop pending
                    if (BackgroundJobManager.StopIsPending())
                        break;

                    // Remove prices without formats
                    List<DLL_TrackPrice> blankPrices = new List<DLL_TrackPrice>();
                    // Prices with a null or empty Format are collected first and removed
                    // afterwards, because removing items from Prices inside this foreach would
                    // break the enumeration.
                    foreach (DLL_TrackPrice previousCheapestPrice in current.Prices)
                    {
                        if (String.IsNullOrEmpty(previousCheapestPrice.Format))
                            blankPrices.Add(previousCheapestPrice);
                    }
                    // Blank-format prices are removed only when at least one price with a format
                    // remains. With 3 prices and 1 blank, one is removed and the track is saved.
                    // With 2 prices that are both blank, nothing changes.
                    if (current.Prices.Count > blankPrices.Count)
                    {
                        foreach (DLL_TrackPrice blankPrice in blankPrices)
                        {
                            current.Prices.Remove(blankPrice);
                        }
                        // This saves the passed-in track, whose trimmed price list is the one
                        // changed here, into the shortlist.
                        _dataAccessManager.UpdateTrackInList(current, TrackListType.Shortlist, "RecheckPrices");
                    }

                }
            }

            // track event
            if (!BackgroundJobManager.StopIsPending())
            {
                // The analytics event and the action record are skipped when the job was stopped.
                // The AutoSync record below runs in every case, with whatever items were collected
                // before the stop.
                Analytics.AppClient.SendEvent(Analytics.Event.RecheckPrices, null);
                ActionManager.SaveRecheckPricesAction();
            }

            AutoSyncManager.RecordTracksUpdatedInList(tracksToSync, TrackListType.Shortlist);

            FinishBackgroundJob();
            LogWriter.Debug("Finished RecheckPrices()");
        }

        /// <summary>
        /// Job body. The Spotify playlist is created or found, its current track ids are read, and
        /// each matched shortlist track is searched by artist and title. Only ids not already on
        /// the playlist are queued, and they are added in one batch with a single notification or
        /// error message.
        /// </summary>
        private void DoSpotifyPreview(List<DLL_Track> tracksToPreview)
        {
            List<string> spotifyTrackIdsToSync = new List<string>();

            LogWriter.Info(String.Format("Syncing TrackCount[{0}] tracks to Spotify",tracksToPreview.Count));            
            // When Spotify is not connected or the list is empty, the job ends at once with no
            // message.
            if (IsConnectedToSpotify(true) && tracksToPreview.Count > 0)
            {
                double progressFraction = 0;
                double progressIncrement = 100.0 / tracksToPreview.Count;

                // An empty id means the playlist could not be obtained. The job then closes
                // without searching or showing any message.
                string spotifyPlaylistId = _spotifyManager.CreateDistinctPlaylist(SpotifyPreviewPlaylistSettings);
                if (!String.IsNullOrEmpty(spotifyPlaylistId))
                {
                    // The ids present before the run are used to keep already-present tracks out
                    // of the batch added below.
                    List<string> currentSpotifyTrackIds = _spotifyManager.GetPlaylistTracks(spotifyPlaylistId);

                    int loopCount = 0;
                    int foundTracks = 0;
                    foreach (DLL_Track current in tracksToPreview)
                    {
                        loopCount++;
                        LogWriter.Info(String.Format("{0}/{1} Synching track [{2}][{3}]..", loopCount, tracksToPreview.Count, current.Artist, current.Title));

                        // A track that is no longer on the shortlist is not searched, does not
                        // advance progress and counts as "can't be found" in the final message.
                        // The search itself uses the incoming track's artist and title.
                        DLL_Track matchedTrack = _shortlistManager.GetTrackListItemThatMatches(current);
                        if (matchedTrack != null)
                        {
                            JobActionResult jobActionResult = JobActionResult.Warning;

                            //Try to find the track in spotify
                            string spotifyTrackId = _spotifyManager.GetTrackId(current.Artist, current.Title);
                            // foundTracks counts tracks located on Spotify even when they are
                            // already on the playlist. So it can be positive while nothing new is
                            // queued.
                            if (!string.IsNullOrEmpty(spotifyTrackId))
                            {
                                LogWriter.Info("Track found on Spotify SpotifyId[" + spotifyTrackId + "]");

                                //Add track to the list
                                //NOTE used this technique because add batch method doesn't allow duplicates to be added
                                if (!currentSpotifyTrackIds.Contains(spotifyTrackId))
                                    spotifyTrackIdsToSync.Add(spotifyTrackId);
                                else
                                    LogWriter.Debug("Skipped already in spotify playlist");

                                jobActionResult = JobActionResult.Success;
                                foundTracks++;
                            }

                            // Progress and the stop check come after a matched track has been
                            // handled. After a stop, the ids found so far are still added below.
                            progressFraction = progressFraction + progressIncrement;
                            RaiseJobFrameUpdateEvent(null, (int)progressFraction, jobActionResult, true);
                            if(BackgroundJobManager.StopIsPending())
                                break;
                        }
                    }

                    // The message is chosen in three ways. No track was found on Spotify: error.
                    // Tracks were found and some ids are new: add them and report the result.
                    // Tracks were found but none are new: report that all are there.
                    if (foundTracks > 0)
                    {
                        if (spotifyTrackIdsToSync.Count > 0)
                        {
                            // Only the new ids are added, so the tracks already on the playlist stay.
                            if (_spotifyManager.AddTracksToPlaylist(spotifyPlaylistId, spotifyTrackIdsToSync))
                            {
                                RaiseShowNotificationMessageEvent(NotificationMessage.General, String.Format("{0} shortlist tracks added to Spotify", spotifyTrackIdsToSync.Count));
                            }
                            else
                            {
                                RaiseShowMessageEvent("Spotify Preview", String.Format("Failed adding {0} shortlist tracks to Spotify", spotifyTrackIdsToSync.Count), MessageType.Error, MessageButtons.Ok);
                            }
                        }
                        else
                        {
                            // The missing count is tracks previewed minus tracks found. For
                            // example, 10 previewed and 7 found gives "3 can't be found".
                            RaiseShowNotificationMessageEvent(NotificationMessage.General, String.Format("All shortlist tracks on Spotify, {0} can't be found", (tracksToPreview.Count - foundTracks)));
                        }
                    }
                    else
                    {
                        RaiseShowMessageEvent("Spotify Preview", "Failed finding any shortlist tracks on Spotify", MessageType.Error, MessageButtons.Ok);
                    }
                }
            }

            // Runs on every path, including the early exits for no connection or no playlist id.
            FinishBackgroundJob();
            LogWriter.Debug("Finished DoSpotifyPreview()");
        }

        /// <summary>
        /// Moves back one playlist track using the plain DontStreamPlayback setting, not the
        /// locked-setting lookup used by the next-track methods. The failure flag records whether
        /// playback started.
        /// </summary>
        public void PlayPreviousPlaylistTrack()
        {
            // Stores the inverted result, so the next forward move knows not to report this track
            // as completed.
            _trackFailedToPlay = !_playlistManager.PlayPreviousTrack(_appSettings.DontStreamPlayback);
            SetContinuousPlay(_playlistManager.GetPlayer(), true);
            SetActiveTrackList(TrackListType.Playlist);
        }

        /// <summary>
        /// Gives the same result as GetCurrentPlaylistTrack, since both ask the playlist manager
        /// for its playing track.
        /// </summary>
        public DLL_Track GetPlayingPlaylistTrack()
        {
            return _playlistManager.GetPlayingTrack();
        }

        public DLL_Track GetPlayingShortlistTrack()
        {
            return _shortlistManager.GetPlayingTrack();
        }

        /// <summary>
        /// Same call as GetPlayingPlaylistTrack.
        /// </summary>
        public DLL_Track GetCurrentPlaylistTrack()
        {
            return _playlistManager.GetPlayingTrack();
        }

        public DLL_Track GetCurrentShortlistTrack()
        {
            return _shortlistManager.GetPlayingTrack();
        }

        public int GetPlaylistCursor()
        {
            return _playlistManager.GetCursorPosition();
        }

        public int GetShortlistCursor()
        {
            return _shortlistManager.GetCursorPosition();
        }

        /// <summary>
        /// Returns a new List over the manager's tracks, so callers can add to or remove from it
        /// without changing the playlist itself. The track objects inside are shared.
        /// </summary>
        public List<DLL_Track> GetPlaylistArray()
        {
            return new List<DLL_Track>(_playlistManager.GetTrackList());
        }

        public List<DLL_Track> GetShortlistArray()
        {
            return new List<DLL_Track>(_shortlistManager.GetTrackList());
        }

        /// <summary>
        /// Counts every playlist track, listened or not.
        /// </summary>
        public int GetPlaylistTrackCount()
        {
            return _playlistManager.GetTrackList().Count;
        }

        public int GetPlaylistUnlistenedTrackCount()
        {
            return _playlistManager.GetUnlistenedCount();
        }

        public int GetShortlistTrackCount()
        {
            return _shortlistManager.GetTrackList().Count;
        }

        /// <summary>
        /// Unlistened tracks less the ones the skip settings would pass over (recounted when the
        /// skip buffer was invalidated), each at the fast listen time or the average preview
        /// length, as hours:minutes:seconds, e.g. "1:05:00".
        /// </summary>
        public string GetRemainingPlaylistTimeString()
        {
            // The skip buffer is recalculated only when it has been marked invalid, and then
            // marked valid again, so repeated calls between changes skip the work.
            if (!_playlistManager.TrackSkipBufferValid)
            {
                RecalculatePlaylistSkipBuffer();
                _playlistManager.TrackSkipBufferValid = true;
            }

            // Fast listen mode uses the fixed fast preview length for every track. Otherwise the
            // playlist's average normal preview length is used.
            int secondsPerTrack = _fastListenModeEnabled ? _appSettings.iFastPreviewSeconds : _playlistManager.AverageNormalPreviewSeconds;
            // Tracks the skip settings will pass over are subtracted, and the result is clamped at
            // zero in case the buffer count exceeds the unlistened count.
            int tracksToPlay = Math.Max(0, _playlistManager.GetUnlistenedCount() - _playlistManager.GetTrackSkipBufferCount());
            TimeSpan remaining = TimeSpan.FromSeconds((double)tracksToPlay * secondsPerTrack);

            // Hours come from TotalHours, so times over a day keep counting up instead of
            // wrapping. For example, 100 tracks at 90 seconds gives 9000 seconds, shown as
            // "2:30:00".
            return string.Format("{0}:{1:00}:{2:00}", (int)remaining.TotalHours, remaining.Minutes, remaining.Seconds);
        }

        public void StopPlaylistPlaying()
        {
            _playlistManager.StopPlaying();
        }

        public void PlayPlaylistFromCursor()
        {
            _trackFailedToPlay = !_playlistManager.PlayFromCursor(_appSettings.DontStreamPlayback);
        }

        /// <summary>
        /// Passes true for the manager's second argument, which the single-track mark methods here
        /// always pass.
        /// </summary>
        public void MarkPlaylistTrackAsListened(DLL_Track trackToMark, bool recordForAutoSync, DateTime timeListened)
        {
            _playlistManager.MarkTrackListened(trackToMark, true, recordForAutoSync, timeListened);
        }

        public void MarkPlaylistTrackAsNotListened(DLL_Track trackToMark, bool recordForAutoSync)
        {
            _playlistManager.MarkTrackNotListened(trackToMark, true, recordForAutoSync);
        }

        /// <summary>
        /// Calls the single-track method once per track. With recordForAutoSync, each track is
        /// recorded separately rather than as one combined event.
        /// </summary>
        public void MarkPlaylistTracksAsNotListened(List<DLL_Track> tracksToMark, bool recordForAutoSync)
        {
            foreach (DLL_Track track in tracksToMark)
            {
                MarkPlaylistTrackAsNotListened(track, recordForAutoSync);
            }
        }

        /// <summary>
        /// Refused (false) while a background job runs. Other devices get one MarkAllListened
        /// event rather than the list of tracks.
        /// </summary>
        public bool MarkAllPlaylistListened(bool recordForAutoSync)
        {
            if (BackgroundJobManager.IsProcessing(true))
            {
                return false;
            }

            // Passes false for the manager's argument, unlike the single-track marks above.
            _playlistManager.MarkAllAsListened(false);

            if (recordForAutoSync)
            {
                AutoSyncManager.RecordCustomEvent("MarkAllListened");
            }

            RaisePlaylistChangedEvent();
            return true;
        }

        /// <summary>
        /// True when listened tracks were taken off the playlist.
        /// </summary>
        public bool ClearListenedPlaylistTracks()
        {
            // The count before clearing is the only way the result is found: true when the list
            // got shorter, false when nothing had been listened.
            int trackCountBefore = _playlistManager.GetTrackList().Count;

            _playlistManager.ClearListenedTracks();
            // The set of unlistened tracks may have changed, so the skip buffer is recalculated
            // before listeners are told the playlist changed.
            RecalculatePlaylistSkipBuffer();
            RaisePlaylistChangedEvent();

            return _playlistManager.GetTrackList().Count < trackCountBefore;
        }

        /// <summary>
        /// Advances to the next playlist track using the user's skip-by-artist and skip-mix
        /// settings. If that track fails to start, it optionally shows an error and calls itself
        /// again to move on, once for each failing track, until one starts.
        /// </summary>
        public void PlayNextPlaylistTrack()
        {
            LogWriter.Debug("Playing the NextPlaylistTrack");

            // When the previous track had failed, the manager is told it did not complete, so it
            // is not marked listened. The flag is cleared here because the new attempt will set it
            // again if needed.
            bool currentTrackCompletedOk = true;
            if (_trackFailedToPlay)
            {
                LogWriter.Debug("Previous track failed to play so not marking it as listened");
                currentTrackCompletedOk = false;
                _trackFailedToPlay = false;
            }

            // The locked-setting lookup returns an object that is cast to bool. A non-bool value
            // would make the cast throw.
            if (!_playlistManager.PlayNextTrack(IsFastListenEnabled(), false, _appSettings.bMediaPlayerSkipTracksBySameArtist, _appSettings.bMediaPlayerSkipMixesOfSameTrack, 
                    (bool)LockedAppSettingManager.GetAppSetting("DontStreamPlayback", _appSettings.DontStreamPlayback), currentTrackCompletedOk))
            {
                // The flag is set before the recursive call, so the next level passes "not
                // completed" for the track that just failed.
                _trackFailedToPlay = true;

                //If the app skipped onto a track which failed
                //then raise a message if this is the application settings
                if (_appSettings.bShowMessageOnPlaybackErrors && (_playlistManager.GetPlayingTrack() != null)
                    && DatasourceManager.UrlNeedsResolving(_playlistManager.GetPlayingTrack().GetPreviewURL()))
                {
                    // Shown only when the option is on, a track is current and its preview URL
                    // still needs resolving. Other failures move on without a message.
                    RaiseShowMessageEvent("Player Error", "The preview URL could not be resolved from it's source []. The source is a broken link.", MessageType.Error, MessageButtons.Ok);
                }

                //Then skip onto the next track
                PlayNextPlaylistTrack();
            }
            // Runs at every level of the recursion after the inner call returns, so the playlist
            // ends up as the active list with continuous play in every case.
            SetContinuousPlay(_playlistManager.GetPlayer(), true);
            SetActiveTrackList(TrackListType.Playlist);

            //If is a preloaded track then don't warn about buffering when played
            if (!_trackFailedToPlay && _playlistManager.GetPlayingTrack() != null && _playlistManager.GetPlayingTrack().IsPreloaded() && (bool)LockedAppSettingManager.GetAppSetting("bWarnOnStreamingPlayback", _appSettings.bWarnOnStreamingPlayback))
            {
                // Resets the buffering-message flag only when the new track started, is preloaded
                // and the streaming warning setting is on.
                _bufferingMessageShown = false;
            }
        }

        /// <summary>
        /// Moves to the next playlist track with the first and third PlayNextTrack arguments forced
        /// to true. In PlayNextPlaylistTrack these positions take fast listen and
        /// skip-tracks-by-same-artist. When the ignore-artist setting is on, an exclude filter for
        /// the playing track's artist is also added first.
        /// </summary>
        public void PlayNextArtistPlaylistTrack()
        {
            bool ignoreArtistWhenReturningAutoSyncSettings = _appSettings.IgnoreArtistWhenSkipping;
            LogWriter.Debug(String.Format("Playing the NextArtistPlaylistTrack &Ignoring[{0}]", ignoreArtistWhenReturningAutoSyncSettings));

            // The filter uses the artist of the track playing before the move. Without a playing
            // track or with an empty artist, no filter is added.
            if (ignoreArtistWhenReturningAutoSyncSettings && _playlistManager.GetPlayingTrack() != null)
            {
                string currentArtist = _playlistManager.GetPlayingTrack().Artist;
                if (!string.IsNullOrEmpty(currentArtist))
                {
                    AddFilter(new TrackFilter(FilterKey.Artist, "exclude", currentArtist, FilterType.Equals));
                }
            }

            bool currentTrackCompletedOk = true;
            if (_trackFailedToPlay)
            {
                LogWriter.Debug("Previous track failed to play so not marking it as listened");
                currentTrackCompletedOk = false;
                _trackFailedToPlay = false;
            }

            // On a failed start, the retry goes to PlayNextPlaylistTrack, so later attempts use
            // the user's own fast listen and skip settings instead of the forced ones.
            if (!_playlistManager.PlayNextTrack(true, false, true, _appSettings.bMediaPlayerSkipMixesOfSameTrack,
                    (bool)LockedAppSettingManager.GetAppSetting("DontStreamPlayback", _appSettings.DontStreamPlayback), currentTrackCompletedOk))
            {
                _trackFailedToPlay = true;

                //If the app skipped onto a track which failed
                //then raise a message if this is the application settings
                if (_appSettings.bShowMessageOnPlaybackErrors && (_playlistManager.GetPlayingTrack() != null)
                    && DatasourceManager.UrlNeedsResolving(_playlistManager.GetPlayingTrack().GetPreviewURL()))
                {
                    RaiseShowMessageEvent("Player Error", "The preview URL could not be resolved from it's source []. The source is a broken link.", MessageType.Error, MessageButtons.Ok);
                }

                //Then skip onto the next track
                PlayNextPlaylistTrack();
            }
            // As in PlayNextPlaylistTrack, these run after any retry has returned.
            SetContinuousPlay(_playlistManager.GetPlayer(), true);
            SetActiveTrackList(TrackListType.Playlist);
            //If is a preloaded track then don't warn about buffering when played
            if (!_trackFailedToPlay && _playlistManager.GetPlayingTrack() != null && _playlistManager.GetPlayingTrack().IsPreloaded() && (bool)LockedAppSettingManager.GetAppSetting("bWarnOnStreamingPlayback", _appSettings.bWarnOnStreamingPlayback))
            {
                _bufferingMessageShown = false;
            }
        }

        /// <summary>
        /// Like the artist variant, but it excludes the playing track's publishing label when the
        /// ignore-label setting is on. It calls PlayNextTrack with true, true, false for the first
        /// three arguments, and on failure falls back to PlayNextPlaylistTrack.
        /// </summary>
        public void PlayNextLabelPlaylistTrack()
        {
            bool ignoreLabelWhenReturningAutoSyncSettings = _appSettings.IgnoreLabelWhenSkipping;
            LogWriter.Debug(String.Format("Playing the NextLabelPlaylistTrack &Ignoring[{0}]", ignoreLabelWhenReturningAutoSyncSettings));

            // The label comes from the track playing before the move. A null or empty label adds
            // no filter.
            if (ignoreLabelWhenReturningAutoSyncSettings && _playlistManager.GetPlayingTrack() != null)
            {
                string currentLabel = _playlistManager.GetPlayingTrack().PublishingLabel;
                if (!string.IsNullOrEmpty(currentLabel))
                {
                    AddFilter(new TrackFilter(FilterKey.Label, "exclude", currentLabel, FilterType.Equals));
                }
            }

            bool currentTrackCompletedOk = true;
            if (_trackFailedToPlay)
            {
                LogWriter.Debug("Previous track failed to play so not marking it as listened");
                currentTrackCompletedOk = false;
                _trackFailedToPlay = false;
            }
            // The second argument is true here, where the other next-track calls pass false, and
            // the artist-skip position is false.
            if(!_playlistManager.PlayNextTrack(true,true,false, _appSettings.bMediaPlayerSkipMixesOfSameTrack,
                    (bool)LockedAppSettingManager.GetAppSetting("DontStreamPlayback", _appSettings.DontStreamPlayback), currentTrackCompletedOk))
            {
                _trackFailedToPlay = true;

                //If the app skipped onto a track which failed
                //then raise a message if this is the application settings
                if (_appSettings.bShowMessageOnPlaybackErrors && (_playlistManager.GetPlayingTrack() != null)
                    && DatasourceManager.UrlNeedsResolving(_playlistManager.GetPlayingTrack().GetPreviewURL()))
                {
                    RaiseShowMessageEvent("Player Error", "The preview URL could not be resolved from it's source []. The source is a broken link.", MessageType.Error, MessageButtons.Ok);
                }

                //Then skip onto the next track
                PlayNextPlaylistTrack();
            }
            SetContinuousPlay(_playlistManager.GetPlayer(), true);
            SetActiveTrackList(TrackListType.Playlist);
            //If is a preloaded track then don't warn about buffering when played
            if (!_trackFailedToPlay && _playlistManager.GetPlayingTrack() != null && _playlistManager.GetPlayingTrack().IsPreloaded() && (bool)LockedAppSettingManager.GetAppSetting("bWarnOnStreamingPlayback", _appSettings.bWarnOnStreamingPlayback))
            {
                _bufferingMessageShown = false;
            }
        }

        /// <summary>
        /// Unlike the other play methods, this one sets the active list and continuous play before
        /// starting playback, then records whether the start failed.
        /// </summary>
        public void PlayFromPlaylistTrack(DLL_Track trackToPlayFrom)
        {
            SetActiveTrackList(TrackListType.Playlist);

            SetContinuousPlay(_playlistManager.GetPlayer(), true);
            _trackFailedToPlay = !_playlistManager.PlayFromTrack(trackToPlayFrom, _appSettings.DontStreamPlayback);
        }

        /// <summary>
        /// Shortlist counterpart of PlayPreviousPlaylistTrack. It writes the same shared failure
        /// flag.
        /// </summary>
        public void PlayPreviousShortlistTrack()
        {
            _trackFailedToPlay = !_shortlistManager.PlayPreviousTrack(_appSettings.DontStreamPlayback);
            SetContinuousPlay(_shortlistManager.GetPlayer(), true);
            SetActiveTrackList(TrackListType.Shortlist);
        }

        /// <summary>
        /// The result of PlayNextTrack is ignored and _trackFailedToPlay is left unchanged. It
        /// always passes false for the completed argument and false for all three skip options.
        /// </summary>
        public void PlayNextShortlistTrack()
        {
            _shortlistManager.PlayNextTrack(IsFastListenEnabled(), false, false, false, 
                    (bool)LockedAppSettingManager.GetAppSetting("DontStreamPlayback", _appSettings.DontStreamPlayback), false);

            SetContinuousPlay(_shortlistManager.GetPlayer(), true);
            SetActiveTrackList(TrackListType.Shortlist);
        }

        /// <summary>
        /// Records a failed start in the flag shared with playlist playback, then makes the
        /// shortlist the active list.
        /// </summary>
        public void PlayFromShortlistTrack(DLL_Track trackToPlayFrom)
        {
            _trackFailedToPlay = !_shortlistManager.PlayFromTrack(trackToPlayFrom, _appSettings.DontStreamPlayback);
            SetContinuousPlay(_shortlistManager.GetPlayer(), true);
            SetActiveTrackList(TrackListType.Shortlist);
        }
        
        /// <summary>
        /// Raises _skippingCurrentTrack only for the length of the manager call, so code reached
        /// during the skip can tell the move apart through IsSkippingCurrentTrack.
        /// </summary>
        public void SkipCurrentTrack(int skipPercent)
        {
            _skippingCurrentTrack = true;
            _playlistManager.SkipPlayingTrack(skipPercent);
            _skippingCurrentTrack = false;
        }

        public bool IsSkippingCurrentTrack()
        {
            return _skippingCurrentTrack;
        }

        public int GetPlayerButtonSkipAmount()
        {
            return _appSettings.iPlayerSkipPercent;
        }

        /// <summary>
        /// Adds the track to the shortlist. The liked event and the notification are raised only
        /// when the add succeeds. The action record, analytics event and AutoSync entry are added
        /// only when recordForAutoSync is true. A null track, or a track the shortlist does not
        /// accept, returns false with no side effects.
        /// </summary>
        public bool LikePlaylistTrack(DLL_Track trackToLike, bool recordForAutoSync)
        {
            if (trackToLike != null && _shortlistManager.AddTrackToList(trackToLike))
            {
                LogWriter.Debug("Liked track Artist[" + trackToLike.Artist + "] Title[" + trackToLike.Title + "]");

                RaiseTrackLikedEvent(trackToLike);

                // record for sync
                if (recordForAutoSync)
                {
                    //record action for S&F
                    ActionManager.SaveAddToShortlistAction(trackToLike);

                    //track event
                    Analytics.AppClient.SendEvent(Analytics.Event.AddToShortlist, trackToLike.Artist + " - " + trackToLike.Title);

                    LogWriter.Debug("Recording liked track for AutoSync Artist[" + trackToLike.Artist + "] Title[" + trackToLike.Title + "]");
                    // Records the add against the shortlist, since a liked playlist track is
                    // copied there and not moved.
                    AutoSyncManager.RecordTrackAddedToList(trackToLike, TrackListType.Shortlist);
                }

                RaiseShowNotificationMessageEvent(NotificationMessage.TrackAddedToShortlist, "Track added to shortlist");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Passes null through when nothing is playing, which makes LikePlaylistTrack return false.
        /// </summary>
        public bool LikeCurrentPlaylistTrack()
        {
            return LikePlaylistTrack(_playlistManager.GetPlayingTrack(), true);
        }

        /// <summary>
        /// Removes one track, asking first only when getUserConfirmation is true. A "No" answer, a
        /// null track or a failed removal raises no events.
        /// </summary>
        public void RemoveTrackFromPlaylist(DLL_Track trackToRemove, bool getUserConfirmation, bool recordForAutoSync)
        {
            if (trackToRemove != null)
            {
                // The dialog is shown only when confirmation is wanted. With getUserConfirmation
                // false, the short-circuit skips it.
                if (!getUserConfirmation || RaiseShowMessageEvent("Confirm remove", "Are you sure you want to remove \"" + trackToRemove.Title + "\" from your playlist?", MessageType.Question, MessageButtons.YesNo) == MessageResult.Yes)
                {
                    LogWriter.Debug("Removing track from playlist [" + trackToRemove.Title + "]");
                    // The removed event and the playlist-changed event fire only when the manager
                    // reports the track was removed.
                    if (_playlistManager.RemoveTrackFromList(trackToRemove, recordForAutoSync, false))
                    {
                        LogWriter.Debug("Removing track from playlist GUI [" + trackToRemove.Title + "]");
                        if (TrackRemovedFromPlaylistEvent != null)
                            TrackRemovedFromPlaylistEvent(trackToRemove);
                        RaisePlaylistChangedEvent();
                    }
                }
            }
        }

        /// <summary>
        /// Bulk removal. Nothing happens for a null or empty list or while any job is running, even
        /// for the inline form. After confirmation, removal runs as a background job with progress,
        /// or directly on the calling thread.
        /// </summary>
        public void RemoveTracksFromPlaylist(List<DLL_Track> tracksToRemove, bool getUserConfirmation, bool recordForAutoSync, bool executeInBackgroundThread = true, bool isTracklistClear = false)
        {
            if (tracksToRemove != null && tracksToRemove.Count > 0 && !BackgroundJobManager.IsProcessing(true))
            {
                if (!getUserConfirmation || RaiseShowMessageEvent("Confirm remove", "Are you sure you want to remove " + tracksToRemove.Count + " tracks from your playlist?", MessageType.Question, MessageButtons.YesNo) == MessageResult.Yes)
                {
                    if (executeInBackgroundThread)
                    {
                        BackgroundJobManager.StartJob(delegate()
                        {
                            RemoveTracksFromPlaylistInBackground(tracksToRemove, recordForAutoSync, true, isTracklistClear);
                        }, String.Format("Removing {0} tracks from playlist", tracksToRemove.Count), true);
                    }
                    else
                    {
                        RemoveTracksFromPlaylistInBackground(tracksToRemove, recordForAutoSync, false, isTracklistClear);
                    }
                }
            }
        }

        /// <summary>
        /// Removes tracks in batches through the playlist manager. When showProgress is true the
        /// method runs as a job, so it updates the job GUI and finishes the job. The inline form
        /// does neither. Listeners get one removed event for the whole list, then a
        /// playlist-changed event and, for a clear, a tracklist-cleared event.
        /// </summary>
        private void RemoveTracksFromPlaylistInBackground(List<DLL_Track> tracksToRemove, bool recordForAutoSync, bool showProgress, bool isTracklistClear)
        {
            string jobStatusMessage = "Removing " + tracksToRemove.Count + " tracks from playlist";
            if (showProgress)
            {
                BackgroundJobManager.UpdateGUIForJobState(jobStatusMessage, 0, false);
            }

            // Progress is a float percentage per track. For example, 400 tracks gives 0.25 per
            // track, cast to int for display.
            float increment = 100f / tracksToRemove.Count;
            float progress = 0f;

            List<DLL_Track> buffer = new List<DLL_Track>();

            // The loop runs over a copy, so changes to tracksToRemove during the removal calls
            // cannot break the enumeration.
            foreach (DLL_Track track in tracksToRemove.ToList())
            {
                progress += increment;

                //remove in batches of 200 to make sure tracks aren't locked to long
                buffer.Add(track);
                // For example, 450 tracks are removed as 200 and 200 inside the loop, then the
                // remaining 50 after it.
                if (buffer.Count >= 200)
                {
                    _playlistManager.RemoveTracksFromList(buffer, recordForAutoSync, false);
                    buffer.Clear();
                }

                if (showProgress)
                {
                    BackgroundJobManager.UpdateGUIForJobState(jobStatusMessage, (int)progress, false);
                }
            }

            // Removes the last partial batch. Without this, up to 199 trailing tracks would stay
            // on the playlist.
            if (buffer.Count > 0)
            {
                _playlistManager.RemoveTracksFromList(buffer, recordForAutoSync, false);
                buffer.Clear();
            }

            // The event gets the full requested list, including any track the manager did not
            // actually remove.
            RaiseTracksRemovedFromPlaylistEvent(tracksToRemove);
            RaisePlaylistChangedEvent();

            if (isTracklistClear)
            {
                RaiseTracklistClearedEvent(TrackListType.Playlist);
            }

            // Only the background form started a job, so only that form closes one.
            if(showProgress)
                FinishBackgroundJob();
        }

        /// <summary>
        /// Removes every playlist track, in a background job with progress or inline (as AutoSync
        /// and sync imports do from inside their own work). Only the background form is refused,
        /// returning false, while another job runs. Other devices get one EmptyPlaylist event.
        /// </summary>
        public bool ClearPlaylist(bool recordForAutoSync, bool executeInBackgroundThread)
        {
            // The copy taken here is what gets removed. Tracks added after this line are not part
            // of the clear.
            List<DLL_Track> tracksToRemove = _playlistManager.GetTrackList().ToList();

            if (executeInBackgroundThread)
            {
                if (BackgroundJobManager.IsProcessing(true))
                {
                    return false;
                }

                BackgroundJobManager.StartJob(delegate()
                {
                    // Per-track AutoSync recording is off for a clear. The single custom event
                    // below stands for the whole removal.
                    RemoveTracksFromPlaylistInBackground(tracksToRemove, false, true, true);
                }, "Emptying playlist..", true);
            }
            else
            {
                RemoveTracksFromPlaylistInBackground(tracksToRemove, false, false, true);
            }

            // Recorded once the job has been started or the inline removal has returned, whichever
            // form was chosen.
            if (recordForAutoSync)
            {
                AutoSyncManager.RecordCustomEvent("EmptyPlaylist");
            }

            return true;
        }

        /// <summary>
        /// Collects playlist tracks whose label equals labelKey. One match goes through the
        /// single-track remove, so the confirmation names the track. Several matches go through the
        /// bulk background remove. No match does nothing.
        /// </summary>
        public void RemoveTracksFromPlaylistByLabel(string labelKey, bool getUserConfirmation = true)
        {
            List<DLL_Track> tracksToRemove = new List<DLL_Track>();
            List<DLL_Track> currentPlaylist = _playlistManager.GetTrackList();
            foreach (DLL_Track current in currentPlaylist)
            {
                // Exact, case-sensitive match. A track with a null PublishingLabel never
                // matches.
                if (current.PublishingLabel != null && current.PublishingLabel.Equals(labelKey))
                {
                    tracksToRemove.Add(current);
                }
            }
            // The single/multiple split is the same in all four remove-by methods. Every match is
            // recorded for AutoSync.
            if (tracksToRemove.Count == 1)
            {
                RemoveTrackFromPlaylist(tracksToRemove[0], getUserConfirmation, true);
            }
            else if (tracksToRemove.Count > 1)
                RemoveTracksFromPlaylist(tracksToRemove, getUserConfirmation, true, true, false);
        }

        /// <summary>
        /// Same flow as the label variant, matching Artist exactly and case-sensitively. A track
        /// with a null Artist would make Equals throw.
        /// </summary>
        public void RemoveTracksFromPlaylistByArtist(string artistKey, bool getUserConfirmation = true)
        {
            List<DLL_Track> tracksToRemove = new List<DLL_Track>();
            List<DLL_Track> currentPlaylist = _playlistManager.GetTrackList();
            foreach (DLL_Track current in currentPlaylist)
            {
                if (current.Artist.Equals(artistKey))
                {
                    tracksToRemove.Add(current);
                }
            }
            if (tracksToRemove.Count == 1)
            {
                RemoveTrackFromPlaylist(tracksToRemove[0], getUserConfirmation, true);
            }
            else if (tracksToRemove.Count > 1)
                RemoveTracksFromPlaylist(tracksToRemove, getUserConfirmation, true, true, false);
        }

        /// <summary>
        /// Only tracks with exactly one genre, equal to genreKey, match. A track listing genreKey
        /// among several genres stays on the playlist.
        /// </summary>
        public void RemoveTracksFromPlaylistByGenre(string genreKey, bool getUserConfirmation = true)
        {
            List<DLL_Track> tracksToRemove = new List<DLL_Track>();
            List<DLL_Track> currentPlaylist = _playlistManager.GetTrackList();
            foreach (DLL_Track current in currentPlaylist)
            {
                if (current.Genres.Count == 1 && current.Genres[0].Equals(genreKey))
                {
                    tracksToRemove.Add(current);
                }
            }
            if (tracksToRemove.Count == 1)
            {
                RemoveTrackFromPlaylist(tracksToRemove[0], getUserConfirmation, true);
            }
            else if (tracksToRemove.Count > 1)
                RemoveTracksFromPlaylist(tracksToRemove, getUserConfirmation, true, true, false);
        }

        /// <summary>
        /// Removes tracks by release date relative to midnight today, based on which of the fixed
        /// menu phrases ageKey holds. An unknown phrase matches nothing, so nothing is removed.
        /// </summary>
        public void RemoveTracksFromPlaylistByAge(string ageKey, bool getUserConfirmation = true)
        {
            List<DLL_Track> tracksToRemove = new List<DLL_Track>();
            List<DLL_Track> currentPlaylist = _playlistManager.GetTrackList();
            foreach (DLL_Track current in currentPlaylist)
            {
                bool match = false;
                // The phrase is re-evaluated for every track. All comparisons use DateTime.Today,
                // which is midnight, so the cut-offs are whole days.
                switch (ageKey)
                {
                    case "in the future":
                        // A release at any time after midnight today counts as "in the future",
                        // including one later today if ReleaseDate holds a time of day.
                        if (current.ReleaseDate > DateTime.Today)
                            match = true;
                        break;
                    case "older than a week":
                        // Strictly before the cut-off: a track released exactly seven days ago at
                        // midnight is kept.
                        if (current.ReleaseDate < DateTime.Today.AddDays(-7))
                            match = true;
                        break;
                    case "older than 2 weeks":
                        if (current.ReleaseDate < DateTime.Today.AddDays(-14))
                            match = true;
                        break;
                    case "older than a month":
                        // AddMonths clamps to the last day of a shorter month, so the one-month
                        // cut-off is not always the same number of days.
                        if (current.ReleaseDate < DateTime.Today.AddMonths(-1))
                            match = true;
                        break;
                    case "older than 3 months":
                        if (current.ReleaseDate < DateTime.Today.AddMonths(-3))
                            match = true;
                        break;
                    case "older than 6 months":
                        if (current.ReleaseDate < DateTime.Today.AddMonths(-6))
                            match = true;
                        break;
                }

                if (match)
                {
                    tracksToRemove.Add(current);
                }
            }
            if (tracksToRemove.Count == 1)
            {
                RemoveTrackFromPlaylist(tracksToRemove[0], getUserConfirmation, true);
            }
            else if (tracksToRemove.Count > 1)
                RemoveTracksFromPlaylist(tracksToRemove, getUserConfirmation, true, true, false);
        }
    }
}
