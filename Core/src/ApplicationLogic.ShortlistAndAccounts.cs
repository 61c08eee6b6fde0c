/*
 * Removes tracks from the playlist and shortlist, tags and converts audio files, shuts the app
 * down with cleanup of unreferenced preload and cover-art files, and links email, Facebook and
 * Spotify accounts to the app's login API. Removal requests first collect the matching tracks,
 * then hand one track or a batch to the single or bulk removal path. Those paths confirm with the
 * user through RaiseShowMessageEvent before calling the list managers and raising removal events.
 * Exit runs through CloseApplication into CleanupApplication, which persists every manager and the
 * settings before housekeeping and any queued update install. The login methods share _appSettings
 * and _lastApiLoginFailTime: a Facebook or Spotify connection is kept only when the follow-up API
 * login succeeds, and each API failure throttles further attempts for a while.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using HtmlAgilityPack;
using Core.Audio;
using Core.InAppMessaging;
using Core.WebDialog;
using Core.ThirdPartyAPI;
using Core.AutoSync;
using APICommon;
using APICommon.Common;
using APICommon.ThirdPartyAPI;

namespace Core
{
    public partial class ApplicationLogic 
    {
        /// <summary>
        /// Removes every playlist track whose Bpm falls in the range named by bpmKey. The key must
        /// match one of the seven case labels exactly; null or any other string selects nothing, so
        /// nothing is removed and no prompt is shown. Example: with "121 to 130 BPM", a track at
        /// 125 is collected and one at 131 is not.
        /// </summary>
        public void RemoveTracksFromPlaylistByBpm(string bpmKey, bool getUserConfirmation = true)
        {
            List<DLL_Track> tracksToRemove = new List<DLL_Track>();
            // The whole list is scanned and the matches are collected before any removal, so the
            // list is not changed while the foreach runs over it.
            List<DLL_Track> playlist = _playlistManager.GetTrackList();

            foreach (DLL_Track track in playlist)
            {
                bool addTrack = false;

                if (bpmKey != null)
                {
                    switch (bpmKey)
                    {
                        case "less 70 BPM":
                            // The Bpm > 0 test keeps tracks with no known tempo (0 or below) out
                            // of the lowest range, and no other range can match them either.
                            if (track.Bpm > 0 && track.Bpm < 70)
                            {
                                addTrack = true;
                            }
                            break;
                        case "70 to 100 BPM":
                            if (track.Bpm >= 70 && track.Bpm <= 100)
                            {
                                addTrack = true;
                            }
                            break;
                        case "101 to 110 BPM":
                            if (track.Bpm >= 101 && track.Bpm <= 110)
                            {
                                addTrack = true;
                            }
                            break;
                        case "111 to 120 BPM":
                            if (track.Bpm >= 111 && track.Bpm <= 120)
                            {
                                addTrack = true;
                            }
                            break;
                        case "121 to 130 BPM":
                            if (track.Bpm >= 121 && track.Bpm <= 130)
                            {
                                addTrack = true;
                            }
                            break;
                        case "131 to 140 BPM":
                            if (track.Bpm >= 131 && track.Bpm <= 140)
                            {
                                addTrack = true;
                            }
                            break;
                        case "over 140 BPM":
                            if (track.Bpm > 140)
                            {
                                addTrack = true;
                            }
                            break;
                    }
                }

                if (addTrack)
                {
                    tracksToRemove.Add(track);
                }
            }

            // Bulk tracks vs single removal depending on track selection
            if (tracksToRemove.Count == 1)
            {
                // Exactly one match goes to the single-track overload and more than one to the
                // bulk overload. Zero matches fall through both branches, so nothing happens.
                RemoveTrackFromPlaylist(tracksToRemove[0], getUserConfirmation, true);
            }
            else if (tracksToRemove.Count > 1)
            {
                RemoveTracksFromPlaylist(tracksToRemove, getUserConfirmation, true);
            }
        }

        /// <summary>
        /// Removes playlist tracks whose only source equals sourceKey. A track with two or more
        /// sources is kept even when one of them matches, and a track with no sources never matches
        /// because Count must be exactly 1.
        /// </summary>
        public void RemoveTracksFromPlaylistBySource(string sourceKey, bool getUserConfirmation = true)
        {
            List<DLL_Track> tracksToRemove = new List<DLL_Track>();
            List<DLL_Track> playlist = _playlistManager.GetTrackList();

            foreach (DLL_Track track in playlist)
            {
                // Count is tested first, so Sources[0] is read only when the list has exactly one
                // entry.
                if (track.Sources.Count == 1 && track.Sources[0].Source.Equals(sourceKey))
                {
                    tracksToRemove.Add(track);
                }
            }

            // Bulk tracks vs single removal depending on track selection
            if (tracksToRemove.Count == 1)
            {
                // The same single-versus-bulk dispatch as the BPM removal.
                RemoveTrackFromPlaylist(tracksToRemove[0], getUserConfirmation, true);
            }
            else if (tracksToRemove.Count > 1)
            {
                RemoveTracksFromPlaylist(tracksToRemove, getUserConfirmation, true);
            }
        }

        /// <summary>
        /// Removes a batch from the shortlist and raises TrackRemovedFromShortlistEvent for each
        /// track that the shortlist manager actually removed. Null or empty input returns at once
        /// without a prompt. When confirmation is requested, any answer other than Yes aborts the
        /// whole batch before a single track is removed.
        /// </summary>
        public void RemoveTracksFromShortlist(List<DLL_Track> tracksToRemove, bool getUserConfirmation, bool recordForAutoSync)
        {
            if (tracksToRemove != null)
            {
                if (tracksToRemove.Count > 0)
                {
                    if (getUserConfirmation)
                    {
                        // The prompt shows the batch size, e.g. "remove 3 tracks" for three
                        // entries.
                        if (RaiseShowMessageEvent("Confirm remove",
                                                  string.Concat("Are you sure you want to remove ", (tracksToRemove.Count).ToString(), " tracks from your shortlist?"),
                                                  MessageType.Question,
                                                  MessageButtons.YesNo) != MessageResult.Yes)
                        {
                            return;
                        }
                    }

                    // Iterating over a ToList copy keeps the loop valid even if the list passed in
                    // is the same one that RemoveTrackFromList shrinks. That can be the case when
                    // ClearShortlist passes GetTrackList().
                    foreach (DLL_Track track in tracksToRemove.ToList())
                    {
                        LogWriter.Debug(string.Concat("Removing track from shortlist [", track.Title, "]"));

                        // remove track from the source
                        if (_shortlistManager.RemoveTrackFromList(track, recordForAutoSync, false))
                        {
                            LogWriter.Debug(string.Concat("Removing track from shortlist GUI [", track.Title, "]"));

                            // raise event
                            if (TrackRemovedFromShortlistEvent != null)
                            {
                                TrackRemovedFromShortlistEvent(track);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when the shortlist is left empty. Other devices get one EmptyShortlist event.
        /// </summary>
        public bool ClearShortlist(bool recordForAutoSync)
        {
            // Each track is removed with confirmation off and recordForAutoSync false, so
            // auto-sync gets no per-track records. The single custom event below stands for the
            // whole clear.
            RemoveTracksFromShortlist(_shortlistManager.GetTrackList(), false, false);

            if (recordForAutoSync)
            {
                AutoSyncManager.RecordCustomEvent("EmptyShortlist");
            }

            // The cleared event fires even when some tracks stayed, so listeners should not assume
            // the list is empty. The return value tells the caller that.
            RaiseTracklistClearedEvent(TrackListType.Shortlist);

            return _shortlistManager.GetTrackList().Count == 0;
        }

        /// <summary>
        /// Removes one track. It refuses while a background job named RecheckPrices is running and
        /// asks for confirmation unless forceRemove is true. A null track returns without any
        /// effect.
        /// </summary>
        public void RemoveTrackFromShortlist(DLL_Track trackToRemove, bool forceRemove, bool recordForAutoSync)
        {
            if (trackToRemove != null)
            {
                // The job name is compared only when IsProcessing reports a running job. Any other
                // job does not block the removal.
                if (BackgroundJobManager.IsProcessing(false) && BackgroundJobManager.JobName.Equals("RecheckPrices"))
                {
                    RaiseShowMessageEvent("Warning", "Can't remove tracks from the Shortlist while rechecking prices, cancel rechecking prices before trying to remove tracks",
                                                  MessageType.Exclamation,
                                                  MessageButtons.Ok);
                    return;
                }

                if (!forceRemove)
                {
                    // Any answer other than Yes, such as No or a closed dialog, cancels.
                    if (RaiseShowMessageEvent("Confirm remove",
                                              string.Concat("Are you sure you want to remove \"", trackToRemove.Title, "\" from your shortlist?"),
                                              MessageType.Question,
                                              MessageButtons.YesNo) != MessageResult.Yes)
                    {
                        return;
                    }
                }

                DoRemoveTrackFromShortlist(trackToRemove, recordForAutoSync);
            }
        }

        /// <summary>
        /// Performs the removal with no prompt and no job check, so callers must do those first.
        /// trackToRemove must be non-null because its Title is read for logging before anything
        /// else. It returns true only when the shortlist manager removed the track, and only then
        /// is the removal event raised.
        /// </summary>
        internal bool DoRemoveTrackFromShortlist(DLL_Track trackToRemove, bool recordForAutoSync)
        {
            LogWriter.Debug(string.Concat("Removing track from shortlist [", trackToRemove.Title, "]"));
            
            // remove track from the source
            if (_shortlistManager.RemoveTrackFromList(trackToRemove, recordForAutoSync, false))
            {
                LogWriter.Debug(string.Concat("Removing track from shortlist GUI [", trackToRemove.Title, "]"));

                // raise event
                if (TrackRemovedFromShortlistEvent != null)
                {
                    TrackRemovedFromShortlistEvent(trackToRemove);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes tagsToSet into the file and then, if postTagMoveLocation is given, moves the file
        /// into that directory under its original name. It returns false only when tagging, or
        /// anything else outside the inner try blocks, throws. A failed directory creation or move
        /// is logged, the file stays where it was, and the method still returns true. Example:
        /// "D:\in\song.mp3" with "D:\done" ends at "D:\done\song.mp3".
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "tagFile", Justification = "File object get disposed")]
        public static bool TagFile(string pathToFile, TrackTAGS tagsToSet, string postTagMoveLocation)
        {
            try
            {
                // Tagging runs first; if it throws, the outer catch returns false and no move is
                // tried.
                Tagging.PrepareAndTagFile(pathToFile, tagsToSet);

                // Move Tagged file
                if (!string.IsNullOrEmpty(postTagMoveLocation))
                {
                    LogWriter.Debug(string.Concat("Moving tagged file from [", pathToFile, "] to Directory[", postTagMoveLocation, "]"));

                    var originalFilename = Path.GetFileName(pathToFile);

                    if (!string.IsNullOrEmpty(originalFilename))
                    {
                        LogWriter.Debug(string.Concat("Target filename [", originalFilename, "]"));

                        if (!string.IsNullOrEmpty(postTagMoveLocation))
                        {
                            // A missing target directory is created. If that fails, the error is
                            // logged and the Directory.Exists check below skips the move.
                            if (!Directory.Exists(postTagMoveLocation))
                            {
                                try
                                {
                                    Directory.CreateDirectory(postTagMoveLocation);
                                }
                                catch (Exception ex)
                                {
                                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex, "Failed creating directory [" + postTagMoveLocation + "] to move files after tagging"));
                                }
                            }
                        }

                        if (Directory.Exists(postTagMoveLocation))
                        {
                            var targetPath = Path.Combine(postTagMoveLocation, originalFilename);

                            LogWriter.Debug(string.Concat("Target filepath [", targetPath, "]"));

                            try
                            {
                                // File.Move refuses an existing destination, so a file of the same
                                // name in the target directory is deleted and replaced by the
                                // newly tagged one.
                                if (File.Exists(targetPath))
                                {
                                    LogWriter.Debug("Target file exists deleting");
                                    File.Delete(targetPath);
                                }

                                File.Move(pathToFile, targetPath);

                                LogWriter.Debug("File moved");
                            }
                            catch (Exception ex)
                            {
                                LogWriter.Error("Failed moving file [" + pathToFile + "] after tagging to [" + targetPath + "] " + ErrorHandler.ExtractExceptionInfo(ex));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Converts a WAV file to AIFF beside it and returns the new path, or null when the
        /// conversion or the optional delete throws. The new name drops the last four characters
        /// and appends ".aiff", so "C:\m\take.wav" becomes "C:\m\take.aiff" before MakeFilepathSafe
        /// runs. That cut happens outside the try, so a path shorter than four characters throws to
        /// the caller.
        /// </summary>
        public string ConvertWavToAiff(string wavFilepath)
        {
            var targetAiffFilename = StringHelper.MakeFilepathSafe(wavFilepath.Substring(0, wavFilepath.Length - 4) + ".aiff");

            LogWriter.Debug("Converting Wav[" + wavFilepath + "] to Aiff[" + targetAiffFilename + "]");

            try
            {
                _audioConverter.ConvertWavToAiff(wavFilepath, targetAiffFilename);

                // The original is deleted only after the conversion call returned without
                // throwing. If the delete itself throws, the catch returns null even though the
                // conversion finished.
                if (_appSettings.DeleteOriginalFileAfterConversion)
                {
                    File.Delete(wavFilepath);
                }

                return targetAiffFilename;
            }
            catch(Exception ex)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex, "Failed converting file [" + wavFilepath + "] to [" + targetAiffFilename + "]"));
            }

            return null;
        }

        private void ValidatePreloads()
        {
            _playlistManager.ValidatePreloadedTracks();
            _shortlistManager.ValidatePreloadedTracks();
        }

        public void SaveApplicationSettings()
        {
            _dataAccessManager.SaveApplicationSettings(_appSettings);
        }

        /// <summary>
        /// Replaces the in-memory settings object with the caller's instance and persists it, so
        /// later reads of _appSettings see that same instance.
        /// </summary>
        public void SetAndSaveApplicationSettings(DLL_Settings applicationSettings)
        {
            _appSettings = applicationSettings;

            SaveApplicationSettings();
        }

        /// <summary>
        /// Overwrites _appSettings with the stored copy, which drops any in-memory changes not yet
        /// saved through SaveApplicationSettings.
        /// </summary>
        public void ReloadApplicationSettings()
        {
            _appSettings = _dataAccessManager.LoadApplicationSettings();
        }

        internal void ReloadLastFetchTimes()
        {
            _datasourceManager.ReloadLastFetchTimes();
        }

        internal void ReloadSupressedGenres()
        {
            _datasourceManager.ReloadSupressedGenres();
        }

        internal void ReloadDatasourceSettings()
        {
            _datasourceManager.ReloadDatasourceSettings();
        }

        /// <summary>
        /// Returns true when the app may exit, after CleanupApplication has run; false leaves the
        /// app running. A running background job or a busy auto-sync blocks the exit with a message
        /// and no cleanup. When an update is queued to install on exit, the feedback and
        /// confirmation prompts are skipped.
        /// </summary>
        public bool CloseApplication()
        {
            if (BackgroundJobManager.IsProcessing(false))
            {
                RaiseShowMessageEvent("Wait for job", "Please wait for background job to finish before exiting",
                                          MessageType.Exclamation,
                                          MessageButtons.Ok);
                return false;
            }

            if (AutoSyncManager.AutoSyncIsBusy)
            {
                RaiseShowMessageEvent("AutoSync", "AutoSync is running, please wait for it to finish before exiting",
                                          MessageType.Exclamation,
                                          MessageButtons.Ok);
                return false;
            }

            if (!_installUpdateOnExit)
            {
                // The feedback prompt appears only while the app has not run before, data access
                // is initialised and no feedback was sent recently. Choosing Yes opens the
                // feedback dialog and cancels this exit, so the user has to exit again afterwards.
                if (!HasApplicationRunBefore() && DataAccessManager.IsInitialised && !FeedbackSentRecently())
                {
                    // ask about feedback if never done feedback
                    if (RaiseShowMessageEvent("Feedback", "I pay attention to all feedback and it's very easy for you to send it anonymously.\n\nPlease leave some feedback before you leave so I can improve Sollavan?",
                                              MessageType.Question,
                                              MessageButtons.YesNo) == MessageResult.Yes)
                    {
                        OpenSendFeedbackDialog();
                        return false;
                    }
                }

                string confirmMessage;

                // The stronger warning needs both conditions, e.g. AutoSyncActive true with
                // LocalQueueCount 3. With auto-sync off, queued changes do not change the message.
                if (_appSettings.AutoSyncActive && AutoSyncManager.LocalQueueCount > 0)
                {
                    confirmMessage = "There are local changes which haven't been synchronised, are you sure you want to shut down without synchronising first?";
                }
                else
                {
                    confirmMessage = "Are you sure you want to exit?";
                }

                // Only an explicit No cancels; any other result goes on to cleanup.
                if (RaiseShowMessageEvent("Confirm", confirmMessage, MessageType.Question, MessageButtons.YesNo) == MessageResult.No)
                {
                    return false;
                }
            }

            CleanupApplication();

            return true;
        }

        private void RaiseJobFrameUpdateEvent(string message, int progress, JobActionResult jobActionResult, bool showCancelButton)
        {
            if (JobFrameUpdateEvent != null)
            {
                JobFrameUpdateEvent(message, progress, jobActionResult, showCancelButton);
            }
        }

        private void DoCleanupProgressUpdate(int progress, JobActionResult jobActionResult)
        {
            if (CleanupProgressEvent != null)
            {
                CleanupProgressEvent(progress, jobActionResult);
            }
        }

        /// <summary>
        /// Shuts the app down in a fixed order: persist state, run housekeeping, clean up chat,
        /// send final progress, pause background jobs, then install any queued update. Persistence
        /// and chat cleanup need initialised data access and are skipped without it. Housekeeping
        /// is skipped when an update is being installed.
        /// </summary>
        private void CleanupApplication()
        {
            RaiseJobFrameUpdateEvent("Cleaning up..", 0, JobActionResult.Success, false);

            if (DataAccessManager.IsInitialised)
            {
                // Listened tracks are removed from the in-memory playlist and from the stored
                // playlist before anything is persisted, so the saved playlist no longer holds
                // them.
                _playlistManager.ClearListenedTracks();

                _dataAccessManager.RemoveListenedTracksFromPlaylist();
                
                // The flag is set here and saved with the settings at the end of this block.
                _appSettings.bApplicationHasRunBefore = true;
                
                DoCleanupProgressUpdate(10, JobActionResult.Success);

                DoCleanupProgressUpdate(9, JobActionResult.Success);

                DoCleanupProgressUpdate(10, JobActionResult.Success);

                _trackHistoryManager.CleanupTrackHistory();

                // Each manager persists its own state. The settings are saved last, after every
                // manager and the Facebook state.
                _playlistManager.Persist();
                _shortlistManager.Persist();
                _filterManager.Persist();
                _datasourceManager.Persist();

                _facebookManager.SaveState();

                _dataAccessManager.SaveApplicationSettings(_appSettings);
            }

            DoCleanupProgressUpdate(20, JobActionResult.Success);

            DoCleanupProgressUpdate(19, JobActionResult.Success);

            DoCleanupProgressUpdate(20, JobActionResult.Success);

            if (!_installUpdateOnExit)
            {
                Housekeeping(true);
            }
            
            // Chat cleanup depends on initialised data access, like the persistence block above.
            if (DataAccessManager.IsInitialised)
            {
                ChatManager.Cleanup();
            }
            
            DoCleanupProgressUpdate(100, JobActionResult.Success);

            BackgroundJobManager.ShowJobFinished();

            // Pausing follows ShowJobFinished and comes before the update install below.
            BackgroundJobManager.Pause();

            // install update
            if (_installUpdateOnExit)
            {
                // A non-empty return is error text that is shown to the user. Null or empty means
                // the install reported no error.
                string installUpdateError = _updateManager.InstallUpdate();

                if (!string.IsNullOrEmpty(installUpdateError))
                {
                    RaiseShowMessageEvent("Update", installUpdateError, MessageType.Error, MessageButtons.Ok);
                }
            }

            LogWriter.Info("Sollavan shutdown");
        }

        /// <summary>
        /// Deletes files in the preload directory that no playlist or shortlist track references
        /// through PreloadedPreviewURL. It does nothing when the directory is unset or missing, or
        /// when TrackListsAreDisplayingView is true. It also does nothing when either list is not
        /// yet loaded. Pass -1 or less as initialProgressAmount to skip progress reports.
        /// </summary>
        public void CleanupPreloads(double progressStepAmountToDivide, double initialProgressAmount)
        {
            if (string.IsNullOrEmpty(_envSettings.PreloadDirectory) || !Directory.Exists(_envSettings.PreloadDirectory))
            {
                return;
            }

            if (TrackListsAreDisplayingView())
            {
                return;
            }

            // GetFiles returns full paths for the top directory only; subdirectories are not
            // searched.
            var preloadedFiles = Directory.GetFiles(_envSettings.PreloadDirectory);

            // The total step is shared evenly across the files. For example, 30 over 6 files gives
            // 5 per file, so from an initial 40 the reports run 45, 50 and so on up to 70. A step
            // of 0 or below is left unchanged.
            if (progressStepAmountToDivide > 0 && preloadedFiles.Length > 0)
            {
                progressStepAmountToDivide = progressStepAmountToDivide / preloadedFiles.Length;
            }

            var preloadTracks = new List<DLL_Track>();

            var playlistPreloads = _playlistManager.GetPreloadedTracks();
            var shortlistPreloads = _shortlistManager.GetPreloadedTracks();

            preloadTracks.AddRange(playlistPreloads);
            preloadTracks.AddRange(shortlistPreloads);

            LogWriter.Warn(string.Format("CleanupPreloads PlaylistCount[{0}] ShortlistCount[{1}] PlaylistLoaded[{2}] ShortlistLoaded[{3}] Files[{4}] PlaylistPreloads[{5}] ShortlistPreloads[{6}]", 
                                          (object)_playlistManager.GetTrackList().Count,
                                          (object)_shortlistManager.GetTrackList().Count,
                                          (object)_playlistManager.IsLoaded, 
                                          (object)_shortlistManager.IsLoaded,
                                          (object)preloadedFiles.Length,
                                          (object)playlistPreloads.Count, 
                                          (object)shortlistPreloads.Count));

            // This check comes after the counts are logged, so the log shows the list state even
            // when nothing is cleaned.
            if (!_playlistManager.IsLoaded || !_shortlistManager.IsLoaded)
            {
                LogWriter.Warn("Not cleaning up because one of the tracklists isn't loaded");

                return;
            }

            int cleanedCount = 0;

            foreach (var preloadFile in preloadedFiles)
            {
                bool referenced = false;

                foreach (var track in preloadTracks)
                {
                    // This is an exact string comparison between the full path from
                    // Directory.GetFiles and the stored value. A file survives only when some
                    // track stores that same full path.
                    if (track.PreloadedPreviewURL.Equals(preloadFile))
                    {
                        referenced = true;
                        break;
                    }
                }

                if (!referenced)
                {
                    try
                    {
                        // The count rises before the delete, so the final log counts attempted
                        // deletes, including failed ones.
                        ++cleanedCount;

                        File.Delete(preloadFile);

                        LogWriter.Warn("Cleaned unreferenced preload file [" + preloadFile + "]");
                    }
                    catch (Exception)
                    {
                        LogWriter.Error("Failed cleaning unreferenced preload file [" + preloadFile + "]");
                    }
                }

                if (initialProgressAmount > -1)
                {
                    initialProgressAmount += progressStepAmountToDivide;

                    // The running total is cast to int for each report, which drops fractions. For
                    // example, 2.5 per file from 40 reports 42, 45, 47.
                    DoCleanupProgressUpdate((int)initialProgressAmount, JobActionResult.Success);
                }
            }

            LogWriter.Warn(string.Format("Cleaned up preloads PreloadedCount[{0}] CleanupCount[{1}]", preloadTracks.Count, cleanedCount));
        }

        /// <summary>
        /// Deletes cover-art files whose name, without extension, matches no MakeCoverArtFilename
        /// value among the playlist and shortlist tracks. The directory, view and progress handling
        /// match CleanupPreloads.
        /// </summary>
        public void CleanupCoverArt(double progressStepAmountToDivide, double initialProgressAmount)
        {
            if (string.IsNullOrEmpty(_envSettings.CoverArtDirectory) || !Directory.Exists(_envSettings.CoverArtDirectory))
            {
                return;
            }

            if (TrackListsAreDisplayingView())
            {
                return;
            }

            var coverArtFiles = Directory.GetFiles(_envSettings.CoverArtDirectory);

            if (progressStepAmountToDivide > 0 && coverArtFiles.Length > 0)
            {
                progressStepAmountToDivide = progressStepAmountToDivide / coverArtFiles.Length;
            }
           
            var allTracks = new List<DLL_Track>();

            allTracks.AddRange(_playlistManager.GetTrackList());
            allTracks.AddRange(_shortlistManager.GetTrackList());

            foreach (var coverArtFile in coverArtFiles)
            {
                bool referenced = false;

                // Extensions are ignored on the file side, so "abc.jpg" and "abc.png" both count
                // as referenced by a track whose cover-art name is "abc". The name is rebuilt for
                // every track on every file, so the work grows with files times tracks.
                var existingFileName = Path.GetFileNameWithoutExtension(coverArtFile);

                foreach (var track in allTracks)
                {
                    var targetFileName = StringHelper.MakeCoverArtFilename(track);

                    if (targetFileName.Equals(existingFileName))
                    {
                        referenced = true;
                        break;
                    }
                }

                if (!referenced)
                {
                    try
                    {
                        File.Delete(coverArtFile);

                        LogWriter.Debug("Cleaned unreferenced cover art file [" + coverArtFile + "]");
                    }
                    catch (Exception)
                    {
                        LogWriter.Error("Failed cleaning unreferenced cover art file [" + coverArtFile + "]");
                    }
                }

                if (initialProgressAmount > -1)
                {
                    initialProgressAmount += progressStepAmountToDivide;

                    DoCleanupProgressUpdate((int)initialProgressAmount, JobActionResult.Success);
                }
            }
        }

        public string GetFacebookSollavanFanPageUrl()
        {
            return _facebookManager.GetFanpageUrl();
        }

        public string GetSupportPageUrl()
        {
            return ApplicationLogic.SupportPageURL;
        }

        public string GetPrivacyPolicyPageUrl()
        {
            return ApplicationLogic.PrivacyPolicyPageURL;
        }

        public string GetTermsAndConditionsPageUrl()
        {
            return ApplicationLogic.TermsAndConditionsPageURL;
        }

        public string GetEULAPageUrl()
        {
            return ApplicationLogic.EULAPageURL;
        }

        public bool URLIsFacebookCancelLoginUrl(string url)
        {
            return _facebookManager.URLIsFacebookCancelLoginUrl(url);
        }

        /// <summary>
        /// Tries the account logins in order: email, then Facebook, then Spotify, and stops at the
        /// first success. A failed API attempt stamps _lastApiLoginFailTime, so with a non-negative
        /// throttle threshold the later attempts in the same call hit the throttle and return
        /// false.
        /// </summary>
        private bool DoSollavanLoginUsingAnyThirdPartyAPI()
        {
            bool loggedIn = false;

            // loggedIn starts false, so this first test depends only on the email connection.
            if (!loggedIn && IsConnectedToEmailAccount(false))
            {
                loggedIn = DoSollavanLoginUsingEmail(_appSettings.EmailAddress);
            }

            if (!loggedIn && IsConnectedToFacebook(false))
            {
                loggedIn = DoSollavanLoginUsingThirdPartyAPI(_facebookManager);
            }

            if (!loggedIn && IsConnectedToSpotify(false))
            {
                loggedIn = DoSollavanLoginUsingThirdPartyAPI(_spotifyManager);
            }

            return loggedIn;
        }

        /// <summary>
        /// Logs into the app's API with the identity held by a connected third-party manager. On
        /// success it returns true and writes the profile id, display name and email into
        /// _appSettings. Settings are not saved here, so callers save them. It returns false
        /// without a request while throttled or when the manager isn't connected.
        /// </summary>
        private bool DoSollavanLoginUsingThirdPartyAPI(IThirdPartyAPILoginManager apiManager)
        {
            LogWriter.Debug(string.Concat("Attempting Login to SollavanAPI using ", apiManager.ApiName));

            // With a threshold of 30 and the last failure 12 seconds ago, 12 ≤ 30, so no request
            // is made. From 31 seconds after it, the login is tried again. The timing uses local
            // DateTime.Now.
            var secondsSinceLastLoginFail = (DateTime.Now - _lastApiLoginFailTime).TotalSeconds;

            if (secondsSinceLastLoginFail <= FailedApiLoginThrottleThresholdSeconds)
            {
                LogWriter.Debug(string.Format("Not attempting login as seconds since last failed login [{0}] not outside FailedApiLoginThrottleThresholdSeconds[{1}]", secondsSinceLastLoginFail, FailedApiLoginThrottleThresholdSeconds));

                return false;
            }

            if (apiManager.IsConnected)
            {
                var response = APICommon.Login.SollavanApiLoginManager.LoginWithThirdPartyAPI(apiManager.ApiName,
                                                                                    apiManager.Id,
                                                                                    apiManager.DisplayName,
                                                                                    apiManager.Email,
                                                                                    _appSettings.ApplicationInstanceId,
                                                                                    _appSettings.ProfileId);

                // A ProfileID of -1 or below means the API refused the login.
                if (response.ProfileID > -1)
                {
                    // A stored profile of -1 means no profile was set, so only a switch between
                    // two real profiles turns auto-sync off. Cancel is passed as the MessageResult
                    // to ToggleAutoSyncState.
                    if (_appSettings.ProfileId > -1 && response.ProfileID != _appSettings.ProfileId)
                    {
                        if (_appSettings.AutoSyncActive)
                        {
                            this.ToggleAutoSyncState(MessageResult.Cancel);

                            RaiseShowMessageEvent("AutoSync", "You've logged in with a different profile.\n\nAutoSync has been switched off so future sync messages don't get sent to the wrong profile.\n\nPlease log back in with your original profile then switch AutoSync back on if you want to keep your devices in sync.",
                                                                                    MessageType.Exclamation,
                                                                                    MessageButtons.Ok);                            
                        }
                    }
                   
                    _appSettings.ProfileId = response.ProfileID;
                    _appSettings.DisplayName = response.DisplayName;
                    _appSettings.EmailAddress = response.EmailAddress;

                    RaiseAccountConnectionStateChangedEvent();

                    return true;
                }
                else
                {
                    // set last fail time
                    this._lastApiLoginFailTime = DateTime.Now;

                    LogWriter.Warn(string.Concat("Can't log into SollavanAPI using ", apiManager.ApiName, ", Sollavan API login failed with -1 profile id"));
                }
            }
            else
            {
                LogWriter.Warn(string.Concat("Can't log into SollavanAPI using ", apiManager.ApiName, ", app not logged connected to ", apiManager.ApiName));
            }

            return false;
        }

        /// <summary>
        /// Follows the same flow as the third-party login, using an email and a temporary login
        /// code. On success the code is also kept in EmailLoginTempCode. A failure stamps the same
        /// shared failure time, so it throttles the other login methods too.
        /// </summary>
        private bool DoSollavanLoginUsingEmailAndTempCode(string email, string tempCode)
        {
            LogWriter.Debug("Attempting Login to SollavanAPI using email a temp code");

            var secondsSinceLastLoginFail = (DateTime.Now - _lastApiLoginFailTime).TotalSeconds;

            if (secondsSinceLastLoginFail <= FailedApiLoginThrottleThresholdSeconds)
            {
                LogWriter.Debug(string.Format("Not attempting login as seconds since last failed login [{0}] not outside FailedApiLoginThrottleThresholdSeconds[{1}]", secondsSinceLastLoginFail, FailedApiLoginThrottleThresholdSeconds));

                return false;
            }

            var response = APICommon.Login.SollavanApiLoginManager.LoginWithEmailAndTempLoginCode(email,
                                                                                tempCode,
                                                                                _appSettings.ApplicationInstanceId,
                                                                                _appSettings.ProfileId);

            if (response.ProfileID > -1)
            {
                if (_appSettings.ProfileId > -1 && response.ProfileID != _appSettings.ProfileId)
                {
                    if (_appSettings.AutoSyncActive)
                    {
                        this.ToggleAutoSyncState(MessageResult.Cancel); 
                        
                        RaiseShowMessageEvent("AutoSync", "You've logged in with a different profile.\n\nAutoSync has been switched off so future sync messages don't get sent to the wrong profile.\n\nPlease log back in with your original profile then switch AutoSync back on if you want to keep your devices in sync.",
                                                                                MessageType.Exclamation,
                                                                                MessageButtons.Ok);                            
                    }
                }
               
                _appSettings.ProfileId = response.ProfileID;
                _appSettings.DisplayName = response.DisplayName;
                _appSettings.EmailAddress = response.EmailAddress;
                _appSettings.EmailLoginTempCode = tempCode;

                RaiseAccountConnectionStateChangedEvent();

                return true;
            }
            else
            {
                // set last fail time
                this._lastApiLoginFailTime = DateTime.Now;

                LogWriter.Warn("Can't log into SollavanAPI using email and temp code, Sollavan API login failed with -1 profile id");
            }

            return false;
        }

        /// <summary>
        /// Logs in by email address alone, with the same throttle, profile-switch and settings
        /// rules as the other two login methods. It leaves EmailLoginTempCode untouched.
        /// </summary>
        private bool DoSollavanLoginUsingEmail(string email)
        {
            LogWriter.Debug("Attempting Login to SollavanAPI using email a temp code");

            var secondsSinceLastLoginFail = (DateTime.Now - _lastApiLoginFailTime).TotalSeconds;

            if (secondsSinceLastLoginFail <= FailedApiLoginThrottleThresholdSeconds)
            {
                LogWriter.Debug(string.Format("Not attempting login as seconds since last failed login [{0}] not outside FailedApiLoginThrottleThresholdSeconds[{1}]", secondsSinceLastLoginFail, FailedApiLoginThrottleThresholdSeconds));

                return false;
            }

            var response = APICommon.Login.SollavanApiLoginManager.LoginWithEmail(email,
                                                                                     _appSettings.ApplicationInstanceId,
                                                                                     _appSettings.ProfileId);

            if (response.ProfileID > -1)
            {
                if (_appSettings.ProfileId > -1 && response.ProfileID != _appSettings.ProfileId)
                {
                    if (_appSettings.AutoSyncActive)
                    {
                        this.ToggleAutoSyncState(MessageResult.Cancel);

                        RaiseShowMessageEvent("AutoSync", "You've logged in with a different profile.\n\nAutoSync has been switched off so future sync messages don't get sent to the wrong profile.\n\nPlease log back in with your original profile then switch AutoSync back on if you want to keep your devices in sync.",
                                                                                MessageType.Exclamation,
                                                                                MessageButtons.Ok);
                    }
                }

                _appSettings.ProfileId = response.ProfileID;
                _appSettings.DisplayName = response.DisplayName;
                _appSettings.EmailAddress = response.EmailAddress;
                
                RaiseAccountConnectionStateChangedEvent();

                return true;
            }
            else
            {
                // set last fail time
                this._lastApiLoginFailTime = DateTime.Now;

                LogWriter.Warn("Can't log into SollavanAPI using email and temp code, Sollavan API login failed with -1 profile id");
            }

            return false;
        }

        public void ConnectToFacebook()
        {
            RaiseOpenWebDialogEvent(this.GetWebDialogSpec(WebDialogActions.FacebookLogin));
        }

        public void ConnectToSpotify()
        {
            RaiseOpenWebDialogEvent(this.GetWebDialogSpec(WebDialogActions.SpotifyLogin));
        }

        /// <summary>
        /// IsConnectedToEmailAccount(true) may first log in with saved details. The get-started
        /// dialog opens only when email is still unconnected after that.
        /// </summary>
        public void ConnectToEmail()
        {
            if (!this.IsConnectedToEmailAccount(true)) // attempt login, may be valid saved details
            {
                // launch connect to email dialog
                RaiseOpenGetStartedWithEmailEvent();
            }
        }

        private void RaiseOpenGetStartedWithEmailEvent()
        {
            if (OpenGetStartedWithEmailEvent != null)
            {
                OpenGetStartedWithEmailEvent();
            }
        }

        /// <summary>
        /// Builds the web dialog spec for an action. Actions with no case here get null, which the
        /// connect and disconnect methods pass straight to RaiseOpenWebDialogEvent.
        /// </summary>
        public WebDialogSpec GetWebDialogSpec(WebDialogActions action)
        {
            switch (action)
            {
                case WebDialogActions.FacebookLogin:

                    return new WebDialogSpec() { URL = _facebookManager.GetLoginUrl(),
                                                 Action = WebDialogActions.FacebookLogin,
                                                 Title = "Connect Sollavan to Facebook" };

                case WebDialogActions.FacebookLogout:

                    return new WebDialogSpec() { URL = _facebookManager.GetLogoutUrl(),
                                                 Action = WebDialogActions.FacebookLogout,
                                                 PostData = "",
                                                 Title = "Disconnect Sollavan from Facebook" };

                case WebDialogActions.FacebookShare:

                    return _facebookManager.GetFacebookShareApplicationWebDialog();

                case WebDialogActions.SpotifyLogin:

                    return new WebDialogSpec() { URL = _spotifyManager.AuthorisationURL,
                                                 Action = WebDialogActions.SpotifyLogin,
                                                 Title = "Connect Sollavan to Spotify"};

                case WebDialogActions.SpotifyLogout:

                    // The Spotify logout spec has an empty URL; DisconnectFromSpotify disconnects
                    // directly without opening a dialog.
                    return new WebDialogSpec() { URL = string.Empty,
                                                 Action = WebDialogActions.SpotifyLogout,
                                                 Title = "Disconnect Sollavan from Spotify"};

            }

            return null;
        }

        public void DisconnectFromFacebook()
        {
            RaiseOpenWebDialogEvent(this.GetWebDialogSpec(WebDialogActions.FacebookLogout));
        }

        /// <summary>
        /// The manager is disconnected first, so the following check sees Spotify as gone and can
        /// clear the stored profile when no other account remains. Settings are then saved and the
        /// user is told.
        /// </summary>
        public void DisconnectFromSpotify()
        {
            this._spotifyManager.Disconnect();
            this.ClearSollavanLoginIfNoLongerConnectedToThirdParty();
            this.RaiseThirdPartyConnectionStateChangedEvent();
            this.SaveApplicationSettings();

            this.RaiseShowMessageEvent("Spotify disconnect", "Sollavan has been disconnected from your Spotify account",
                                          MessageType.Information,
                                          MessageButtons.Ok);
        }

        /// <summary>
        /// Completes a Facebook login from the web dialog's response. It returns true only when
        /// both the Facebook login and the login to the app's API succeed. A response that
        /// LoginIsLikely rejects returns false without any message.
        /// </summary>
        public bool LoginToFacebook(string responseData)
        {
            if (_facebookManager.LoginIsLikely(responseData))
            {
                FacebookLoginResult loginResult = _facebookManager.PerformLogin(responseData);

                if (loginResult.LoginSuccessful)
                {
                    // The Sollavan API login runs before the connection is announced or saved.
                    // If it fails, the Facebook login is rolled back below, so settings never
                    // record a Facebook connection without an API profile.
                    var sollavanLoggedIn = this.DoSollavanLoginUsingThirdPartyAPI(_facebookManager);

                    // This runs whether or not the API login succeeded.
                    CollectAndExposeDetailedVersionInformation();

                    if (!sollavanLoggedIn)
                    {
                        // clear login if Sollavan API login fails
                        _facebookManager.ClearLogin();

                        ClearSollavanLoginIfNoLongerConnectedToThirdParty();

                        RaiseShowMessageEvent("Login failed", "Couldn't connect to Facebook, login to Sollavan API failed.\nPlease try again.",
                                                        MessageType.Exclamation,
                                                        MessageButtons.Ok);
                        // sollavanLoggedIn is false here, so this returns false.
                        return sollavanLoggedIn;
                    }

                    RaiseThirdPartyConnectionStateChangedEvent();
                    SaveApplicationSettings();

                    RaiseShowMessageEvent("Facebook connected", "Sollavan has been connected to your Facebook account",
                                          MessageType.Information,
                                          MessageButtons.Ok);

                    return sollavanLoggedIn;
                }
                else
                {
                    // A failed Facebook login can still clear the stored profile when no other
                    // account is connected.
                    ClearSollavanLoginIfNoLongerConnectedToThirdParty();

                    string extraMessage;

                    // "MissingEmail" gets the permission hint; any other error code gets a plain
                    // retry message.
                    if (loginResult.ErrorCode.Equals("MissingEmail"))
                    {
                        LogWriter.Warn("Missing email address for facebook login");

                        extraMessage = "Email address is required for a Sollavan account.\n\nPlease try again and grant the appropriate permissions.";
                    }
                    else
                    {
                        extraMessage = "Please try again.";
                    }

                    RaiseShowMessageEvent("Login failed", string.Format("Facebook login failed.\n{0}", extraMessage),
                                                            MessageType.Exclamation,
                                                            MessageButtons.Ok);
                }
            }

            return false;
        }

        /// <summary>
        /// Handles a page loaded in the Spotify web dialog. Processed stays false for any URL other
        /// than the redirect, or when the payload element can't be read, so the caller can tell
        /// pages it should ignore apart from a finished authorisation. Authorised only mirrors the
        /// Spotify handshake; a failed Sollavan API login after it still leaves Authorised true.
        /// </summary>
        public AuthorisationProcessResult ProcessSpotifyAuthorisationResult(string url, string responseData)
        {
            AuthorisationProcessResult result = new AuthorisationProcessResult() { Processed = false, Authorised = false };

            if (!url.StartsWith(this._spotifyManager.AuthorisationRedirectURL))
            {
                return result;
            }

            var payload = string.Empty;

            try
            {
                HtmlDocument hdoc = new HtmlDocument();
                hdoc.LoadHtml(responseData);
                // When the page has no element with id "payload", GetElementbyId returns null and
                // reading InnerHtml throws, which lands in this catch.
                payload = hdoc.GetElementbyId("payload").InnerHtml;
            }
            catch (Exception)
            {
                LogWriter.Error("Spotify auth payload cannot be parsed from Source[" + responseData + "]");

                return result;
            }

            // From here on Processed stays true even if the handshake fails, so the caller can
            // tell the redirect page was handled.
            result.Processed = true;

            // validates response, gets authorisation token in preparation for API calls
            AuthenticationResult authResult = _spotifyManager.SetupAuthentication(payload);

            result.Authorised = authResult.Successful;

            if (authResult.Successful)
            {
                var sollavanLoggedIn = this.DoSollavanLoginUsingThirdPartyAPI(_spotifyManager);

                CollectAndExposeDetailedVersionInformation();

                // Spotify authorised but the Sollavan API refused the login (or the login was
                // throttled), so the Spotify connection is dropped too, leaving no half-connected
                // state.
                if (!sollavanLoggedIn)
                {
                    this._spotifyManager.Disconnect();
                    this.ClearSollavanLoginIfNoLongerConnectedToThirdParty();

                    string extraMessage;

                    // The handshake's error code picks the message text here, because the API
                    // login returns only a bool.
                    if (authResult.ErrorCode.Equals("MissingEmail"))
                    {
                        LogWriter.Warn("Missing email address for Spotify login");

                        extraMessage = "Email address is required for a Sollavan account.\n\nPlease try again and grant the appropriate permissions.";
                    }
                    else
                    {
                        extraMessage = "Please try again.";
                    }
                    
                    RaiseShowMessageEvent("Login failed", string.Format("Couldn't connect to Spotify, login to Sollavan API failed.\n{0}", extraMessage),
                                                    MessageType.Exclamation,
                                                    MessageButtons.Ok);
                }
                else
                {
                    this.RaiseThirdPartyConnectionStateChangedEvent();
                    this.SaveApplicationSettings();
                    this.RaiseShowMessageEvent("Spotify connected", "Sollavan has been connected to your Spotify account",
                                          MessageType.Information,
                                          MessageButtons.Ok);
                }
            }
            else
            {
                string extraMessage;

                if (authResult.ErrorCode.Equals("MissingEmail"))
                {
                    LogWriter.Warn("Missing email address for Spotify login");

                    extraMessage = "Email address is required to connect to your Spotify account.\n\nPlease try again and grant the appropriate permissions.";
                }
                else
                {
                    extraMessage = "Please try again.";
                }

                RaiseShowMessageEvent("Connection failed", string.Format("Spotify connection failed.\n{0}", extraMessage),
                                                        MessageType.Exclamation,
                                                        MessageButtons.Ok);
            }

            return result;
        }

        /// <summary>
        /// Clears the stored profile only when the app is currently logged into the Sollavan API
        /// and none of email, Facebook or Spotify is still connected.
        /// IsConnectedToEmailAccount(true) may itself attempt an email login before answering.
        /// </summary>
        private void ClearSollavanLoginIfNoLongerConnectedToThirdParty()
        {
            if (IsConnectedToSollavanAPI(false))
            {
                // The && chain stops early, so the email check, which may itself try a login, runs
                // only when Facebook and Spotify are both disconnected.
                if (!_facebookManager.IsConnected()
                    && !_spotifyManager.IsConnected
                    && !this.IsConnectedToEmailAccount(true))
                {
                    // Only the profile id is reset; DisplayName and EmailAddress stay in settings.
                    // The reset comes before auto-sync is turned off and before the save, so the
                    // saved settings carry -1.
                    _appSettings.ProfileId = -1;

                    if (IsAutoSyncActive())
                    {
                        ToggleAutoSyncState(MessageResult.Cancel);
                    }

                    SaveApplicationSettings();

                    RaiseAccountConnectionStateChangedEvent();
                }
            }
        }

        private void RaiseAccountConnectionStateChangedEvent()
        {
            if (AccountConnectionStateChanged != null)
            {
                AccountConnectionStateChanged();
            }
        }

        private void RaiseThirdPartyConnectionStateChangedEvent()
        {
            if (ThirdPartyConnectionStateChanged != null)
            {
                ThirdPartyConnectionStateChanged();
            }
        }

        /// <summary>
        /// Only while Facebook is connected, this clears the Facebook login, drops the stored
        /// profile if no other account remains, saves settings and tells the user. It returns true
        /// in every case, so a call while already disconnected does nothing.
        /// </summary>
        public bool PerformFacebookDisconnect(string navigatedUrl)
        {
            if (IsConnectedToFacebook(false))
            {
                _facebookManager.ClearLogin();

                this.ClearSollavanLoginIfNoLongerConnectedToThirdParty();
                this.RaiseThirdPartyConnectionStateChangedEvent();
                this.SaveApplicationSettings();

                this.RaiseShowMessageEvent("Facebook disconnect", "Sollavan has been disconnected from your Facebook account",
                                          MessageType.Information,
                                          MessageButtons.Ok);
            }

            return true;
        }
    }
}
