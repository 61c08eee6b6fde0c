/*
 * Ties stored third-party accounts to the Sollavan API login, changes log levels at run time,
 * checks for and downloads updates, and reacts to media player events. The connection checks can
 * start a Sollavan login as a side effect, so internal callers pass false when they only need the
 * state. Player events drive three timers: the fast listen timer counts down the playing track's
 * listening time, its tick turns on the play-next timer, and the replay timer retries a track
 * remotely after a preloaded copy fails. _activeTracklist decides whether the playlist or the
 * shortlist manager answers track questions.
 */
using System;
using APICommon;
using APICommon.Common;
using APICommon.Devices;
using APICommon.Login;
using APICommon.TrackComparison;
using Core.Analytics;
using System.Collections.Generic;
using System.Reflection;
using System.Timers;
using Core.ThirdPartyAPI;
using log4net;
using log4net.Repository.Hierarchy;
using Core.MediaPlayer;

namespace Core
{
	/* Central application logic class */

	public partial class ApplicationLogic
	{

        #region app logic globals

        /// <summary>
        /// Named after the declaring type, so entries from this part of the class share the
        /// ApplicationLogic logger name.
        /// </summary>
        private static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Both fields hold placeholder text until real version and platform details are stored in
        /// them.
        /// </summary>
        private static string _detailedVersionInformation = "Version information not yet collected";
        private static string _platformIdentifier = "Platform information not yet collected";

        #endregion

	    #region Third Party API handling

        /// <summary>
        /// Clearing and saving the Facebook state comes first so that the Sollavan login check
        /// below no longer sees Facebook as a connected account.
        /// </summary>
        private void HandleFacebookAccessTokenExpiredEvent()
	    {
            //clear fb login
            _facebookManager.ClearLogin();
            _facebookManager.SaveState();

	        ClearSollavanLoginIfNoLongerConnectedToThirdParty();

            // Raised only after the Facebook login is cleared, so listeners that re-read the
            // connection state see the account as disconnected.
            RaiseThirdPartyConnectionStateChangedEvent();
	        SaveApplicationSettings();

            //notify fb has expired
	        RaiseShowMessageEvent("Facebook access expired", "The connection to your Facebook account has expired, Sollavan needs to be reconnected to your Facebook account", MessageType.Information, MessageButtons.Ok);
	    }

	    /// <summary>
	    /// Being connected only means an email address is stored. When the Sollavan API session
	    /// is missing, a login is started, unless the caller passes false to check the state
	    /// without side effects.
	    /// </summary>
	    public bool IsConnectedToEmailAccount(bool doSollavanApiLogin = true)
	    {
	        var isConnected = !string.IsNullOrWhiteSpace(_appSettings.EmailAddress);

            if (isConnected && !SollavanApiLoginManager.IsLoggedIn)
            {
                LogWriter.Debug("Not logged into Sollavan");

                if(doSollavanApiLogin)
                    DoSollavanLoginUsingEmail(_appSettings.EmailAddress);
            }

	        return isConnected;
	    }

        /// <summary>
        /// Same pattern as the email check: a live Facebook connection with no Sollavan session
        /// starts a login through Facebook, unless doSollavanApiLogin is false.
        /// </summary>
        public bool IsConnectedToFacebook(bool doSollavanApiLogin = true)
        {
            var isConnected = _facebookManager.IsConnected();

            if (isConnected && !SollavanApiLoginManager.IsLoggedIn)
            {
                LogWriter.Debug("Not logged into Sollavan");

                if (doSollavanApiLogin)
                    DoSollavanLoginUsingThirdPartyAPI(_facebookManager);
            }

            return isConnected;
        }

        /// <summary>
        /// Same pattern as the Facebook check, but the login goes through the Spotify manager.
        /// </summary>
        public bool IsConnectedToSpotify(bool doSollavanApiLogin = true)
        {
            var isConnected = _spotifyManager.IsConnected;

            if (isConnected && !SollavanApiLoginManager.IsLoggedIn)
            {
                LogWriter.Debug("Not logged into Sollavan");

                if (doSollavanApiLogin)
                    DoSollavanLoginUsingThirdPartyAPI(_spotifyManager);
            }

            return isConnected;
        }

        /// <summary>
        /// An existing session answers at once. Otherwise the providers are tried in a fixed order:
        /// email, then Facebook, then Spotify. Only the first connected one is used for a login.
        /// </summary>
        public bool IsConnectedToSollavanAPI(bool doSollavanApiLogin = true)
        {
            if (SollavanApiLoginManager.IsLoggedIn) return true;

            LogWriter.Debug("Not logged into Sollavan");

            if (doSollavanApiLogin)
            {
                // False stops each check from starting its own login, so at most one login is
                // started here.
                if (IsConnectedToEmailAccount(false))
                {
                    DoSollavanLoginUsingEmail(_appSettings.EmailAddress);
                }
                else if (IsConnectedToFacebook(false))
                {
                    DoSollavanLoginUsingThirdPartyAPI(_facebookManager);
                }
                else if (IsConnectedToSpotify(false))
                {
                    DoSollavanLoginUsingThirdPartyAPI(_spotifyManager);
                }
            }

            // Re-reads the login state after the attempt instead of returning true, because
            // starting a login does not by itself prove a session exists.
            return SollavanApiLoginManager.IsLoggedIn;
        }

        public void ShareTrackOnFacebook(DLL_Track trackToShare)
	    {
	        //check if we are connected
	        if (_facebookManager.IsConnected())
	        {
                // Only the first source's URL is shared, so the track is expected to have at least
                // one source.
                _facebookManager.ShareTrackWithDialog(trackToShare.Title, trackToShare.Sources[0].URL);           
	        }
	        else
	        {
	            RaiseShowMessageEvent("Share Track on Facebook", "Please connect Sollavan to your Facebook account to share tracks on your Facebook feed", MessageType.Information, MessageButtons.Ok);
	        }
	    }

        public void ShareApplicationOnFacebook()
        {
            _facebookManager.ShareSollavanWithDialog();
        }

        #endregion

        #region Debugging handling

        public bool DebuggingModeEnabled()
        {
            return _debugModeEnabled;
        }

        /// <summary>
        /// Allows debugging to be modified during usage by changing log4net settings
        /// </summary>
        public void SetDebugging(bool debuggingMode)
        {
            _debugModeEnabled = debuggingMode;

            // With debugging off the level is INFO, so LogWriter.Debug calls such as those in this
            // class stop writing.
            var levelSetting = "DEBUG";

            if(!_debugModeEnabled)
                levelSetting = "INFO";
            
            foreach (var repos in LogManager.GetAllRepositories())
            {
                // The repository threshold and every current logger's level are both set, so a
                // logger with its own configured level still follows the switch.
                repos.Threshold = repos.LevelMap[levelSetting];
                // The cast expects each repository to be a log4net Hierarchy, the type log4net
                // creates by default.
                var hier = (Hierarchy)repos;
                foreach (var log in hier.GetCurrentLoggers())
                {
                    ((Logger)log).Level = hier.LevelMap[levelSetting];
                }
            }
        }

	    #endregion

		#region Update handling code

        /// <summary>
        /// Returns true if the update manager has been able to proceed with the check, without hitting an exception
        /// </summary>
		public bool CheckForUpdates()
		{
			var result = false;

			try
			{
				// Once the update manager reports the version as checked, later calls do nothing
				// and return false, but FinishBackgroundJob still runs below.
				if (!_updateManager.IsVersionChecked())
				{
					BackgroundJobManager.UpdateGUIForJobState("Checking for updates..", 0, false);
			
					if (_updateManager.UpdateIsAvailable())
					{
						// Set as soon as an update is reported, so the method returns true even if
						// a later step in this block throws.
						result = true;

						LogWriter.Debug("App needs updating");

						if (NotifyUserOfUpdateEvent != null)
						{
							NotifyUserOfUpdateEvent.Invoke();
						}

	                    var filePath = _envSettings.TempAppUpdateFilePath;
						LogWriter.Debug("Path to save update file[" + filePath + "]");

						// An old update file at a valid save location is deleted first, so the
						// download writes a fresh file.
						if (_updateManager.IsUpdateSaveLocationValid(filePath))
						{						
							if (System.IO.File.Exists(filePath))
							{
								System.IO.File.Delete(filePath);
							}
						}
						
						_updateManager.PrepareUpdate(filePath);

						// The download runs as its own background job with no cancel button, and
						// CheckForUpdates returns without waiting for it.
						BackgroundJobManager.StartJob(BackgroundDownloadUpdate, "Downloading update..", false);
					}
					else
					{
						BackgroundJobManager.UpdateGUIForJobState("done", 100, false);
					}
				}
			}
			catch (Exception ex)
			{
				BackgroundJobManager.UpdateGUIForJobState("Failed", 100, false);

				LogWriter.Error(ErrorHandling.ExtractExceptionInfo(ex, "Update failed"));
			}

			// Runs on every path, including after an exception.
			FinishBackgroundJob();

			return result;
		}

		public void InstallUpdate()
		{
			// The flag is set before the exit event is raised, so exit handling already sees it.
			// With no listener attached, only the flag changes.
			_installUpdateOnExit = true;

			if (ApplicationExitEvent != null)
			{
				ApplicationExitEvent.Invoke();
			}
		}

		/// <summary>
		/// On success the job is left running for the DownloadCompleteEvent listener, which finishes
		/// it and installs the update; a failed download finishes the job here.
		/// </summary>
		private void BackgroundDownloadUpdate()
		{
			LogWriter.Debug("Downloading update from [" + UpdateManager.PackageUrl + "] to [" + _updateManager.UpdateTargetFileSystemPath + "]");

			if (ContentFetcher.DownloadFile(UpdateManager.PackageUrl, _updateManager.UpdateTargetFileSystemPath))
			{
				if (DownloadProgressEvent != null)
				{
					// Progress jumps straight to 100 because DownloadFile returns only when it is
					// done and reports no steps in between.
					DownloadProgressEvent(100);
				}

				if (DownloadCompleteEvent != null)
				{
					DownloadCompleteEvent();
				}
			}
			else
			{
				// A failed download ends the job here, because no completion listener will run.
				BackgroundJobManager.UpdateGUIForJobState("Failed", 100, false);
				FinishBackgroundJob();
			}
		}

		#endregion

		#region MediaPlayer handling code

	    private void MediaPlayerPlayStateChangeHandler(MediaPlayerPlayState state)
	    {
		    // Most states are only logged. Playing restarts the fast listen countdown, and Ended
		    // turns on the play-next timer so the next track starts.
		    switch (state)
		    {
			    case MediaPlayerPlayState.Buffering:
				    LogWriter.Debug("MediaPlayer StateChange[Buffering]");
				    break;
			    case MediaPlayerPlayState.Waiting:
				    LogWriter.Debug("MediaPlayer StateChange[Waiting]");
				    break;
			    case MediaPlayerPlayState.Reconnecting:
				    LogWriter.Debug("MediaPlayer StateChange[Reconnecting");
				    break;
			    case MediaPlayerPlayState.Last:
				    LogWriter.Debug("MediaPlayer StateChange[Last");
				    break;
			    case MediaPlayerPlayState.Playing:
				    LogWriter.Debug("MediaPlayer StateChange[Playing]");
					ResetFastListenTimer();
				    break;		
			    case MediaPlayerPlayState.Ended:
				    LogWriter.Debug("MediaPlayer StateChange[Ended]");
					EnablePlayNextTrackTimer(true);
					break;		
			    default:
				    LogWriter.Debug("MediaPlayer StateChange Default: ActualState[" + state + "]");
				    break;
		    }

	    }

        /// <summary>
        /// A seek restarts the fast listen countdown, so the listening time is measured from the
        /// new position.
        /// </summary>
        public void MediaPlayerPositionChangeHandler()
        {
            ResetFastListenTimer();
        }

        public void MediaPlayerBufferingStartedHandler()
        {
            LogWriter.Debug("Buffering started");

            // On the playlist the flag stays true while buffering lasts, and the finished handler
            // clears it again.
            if (_activeTracklist.Equals(TrackListType.Playlist))
            {
                LogWriter.Debug("On playlist so lock the current track's listen flag");
                _trackFailedToPlay = true;
            }

            // The countdown stops so buffering time does not count as listening time. The finished
            // handler restarts it.
            if (_fastListenModeEnabled)
            {
                //pause fast listen timer until buffering finished
                StopFastListenTimer();
            }

            // The streaming warning appears at most once, because the flag is set only when the
            // message is actually shown. Preloaded tracks never trigger it.
            if (!_bufferingMessageShown)
            {
                var playingTrack = GetPlayingTrack();
                if (playingTrack != null && !playingTrack.IsPreloaded() && (bool)LockedAppSettingManager.GetAppSetting("bWarnOnStreamingPlayback", _appSettings.bWarnOnStreamingPlayback))
                {
                    RaiseShowMessageEvent("Buffering",
                        "Playing preview from a server on the internet. If you experience playback problems then you can get much better playback performance by using the Preload option available in the Tracks menu.",
                        MessageType.Information, MessageButtons.Ok);
                    _bufferingMessageShown = true;
                }
            }
        }

        public void MediaPlayerBufferingFinishedHandler()
        {
            LogWriter.Debug("Buffering finished");

            if (_activeTracklist.Equals(TrackListType.Playlist))
            {
                LogWriter.Debug("On playlist so unlock the current track's listen flag");
                _trackFailedToPlay = false;
            }

            //reset fast listen timer
            ResetFastListenTimer();
        }

        /// <summary>
        /// Only playlist and shortlist have a playing track here. Any other active list type yields
        /// null.
        /// </summary>
        public DLL_Track GetPlayingTrack()
        {
            switch (GetActiveTrackListType())
            {
                case TrackListType.Playlist:
                    return _playlistManager.GetPlayingTrack();

                case TrackListType.Shortlist:
                    return _shortlistManager.GetPlayingTrack();

                default:
                    return null;
            }
        }

        private void SavePlayingTrackData()
        {
            var track = GetPlayingTrack();
        	var trackList = GetActiveTrackList();
            // The null-conditional skips saving when no playlist or shortlist is active.
            trackList?.SaveTrackData(track);
        }

        public void MediaPlayerErrorHandler(MediaPlayerError error)
        {
            // A missing source on a preloaded track is first recovered: the preload is cleared,
            // saved, and the replay timer is switched on to play the track remotely. The message
            // and log below still follow.
            if (error.commonError == MediaPlayerCommonError.SourceNotFound)
            {
                //retry once if this is a preload failing
                var csong = GetPlayingTrack();
                if (csong != null && csong.IsPreloaded())
                {
                    LogWriter.Error("MediaPlayer error, failed playing preloaded preview [" + error.sourceURL + "] Message[" + error.errorMessage + "], trying to recover by clearing and playing remotely");
                    csong.UnPreload();
                    SavePlayingTrackData();
                    // The tick handler disables this timer again, so the recovery replay happens
                    // once per error.
                    _replayCurrentTrackTimer.Enabled = true;
                }

                if (_appSettings.bShowMessageOnPlaybackErrors)
                {
                    // An empty or whitespace URL, or the EmptyMediaURL marker, gets its own
                    // message, because there was nothing to fetch.
                    if (error.sourceURL.Equals(EmptyMediaURL) || string.IsNullOrEmpty(error.sourceURL.Trim()))
                    {
                        RaiseShowMessageEvent("Player Error", "Empty preview URL\n\nThere may be a problem at the source.", MessageType.Error, MessageButtons.Ok);
                    }
                    else
                    {
                        RaiseShowMessageEvent("Player Error", "Failed playing preview at " + error.sourceURL + "\n\nYou could try preloading the track but this is usually due to a corrupt or missing preview file.", MessageType.Error, MessageButtons.Ok);
                    }
                }

                LogWriter.Error("MediaPlayer error, failed playing preview [" + error.sourceURL + "] Message[" + error.errorMessage + "]");
            }
            else
            {
                if (_appSettings.bShowMessageOnPlaybackErrors)
                {
                    // These two error codes get the internet connection message. Any other code
                    // gets the generic report message.
                    if (error.errorCode == -1072885352 || error.errorCode == -1072885581)
                    {
                        //no access to remote source
                        RaiseShowMessageEvent("Player Error", error.errorMessage + ".\n\nYou must be connected to the internet to play remote previews.", MessageType.Error, MessageButtons.Ok);
                    }
                    else
                    {
                        RaiseShowMessageEvent("Player Error",
                            $"Error [{error.errorCode}]\n [{error.errorMessage}]\n\n{"If this problem persists please generate a report in the help menu and send it to support."}", MessageType.Error, MessageButtons.Ok);
                    }
                }

                LogWriter.Error("MediaPlayer error, ErrorCode[" + error.errorCode + "] Message[" + error.errorMessage + "] URL[" + error.sourceURL + "]");
            }

            // Set on every error path. A successful replay from the recovery timer sets it back to
            // false.
            _trackFailedToPlay = true;

            // When error dialogs are turned off, a notification shows instead. In fast listen mode
            // the play-next timer skips the failed track so playback keeps moving.
            if (!_appSettings.bShowMessageOnPlaybackErrors)
            {
                RaiseShowNotificationMessageEvent(NotificationMessage.General, "Problem with preview source");

                //play next track in fast listen mode
                if (IsFastListenEnabled())
                {
                    _playNextTrackTimer.Enabled = true;
                }
            }
        }

	    #endregion

	    #region Media Player Helper
	    public void SetContinuousPlay(IMediaPlayer mediaPlayer, bool playContinuously)
        {            
            // Both handlers are removed first, so repeated calls never attach them twice. Passing
            // false leaves the player with no handlers, so Ended no longer advances to the next
            // track.
            mediaPlayer.RemovePlayStateChangeHandler();
            mediaPlayer.RemovePositionChangeHandler();

			if (playContinuously)
            {
                mediaPlayer.PlayStateChangedEvent += MediaPlayerPlayStateChangeHandler;
                mediaPlayer.PositionChangedEvent += MediaPlayerPositionChangeHandler;                
            }            
        }

        /// <summary>
        /// The buffering handlers move with the playlist to the newly bound player.
        /// </summary>
        public void BindPlaylistMediaPlayer(IMediaPlayer mediaPlayer)
        {
            // Detaching from the old player first stops its buffering events from reaching these
            // handlers. This expects a player to already be bound.
            _boundMediaPlayer.BufferingStartedEvent -= MediaPlayerBufferingStartedHandler;
            _boundMediaPlayer.BufferingFinishedEvent -= MediaPlayerBufferingFinishedHandler;

            _boundMediaPlayer = mediaPlayer;
            _boundMediaPlayer.BufferingStartedEvent += MediaPlayerBufferingStartedHandler;
            _boundMediaPlayer.BufferingFinishedEvent += MediaPlayerBufferingFinishedHandler;

            _playlistManager.SetPlayer(mediaPlayer);
        }

        public IMediaPlayer GetPlaylistMediaPlayer()
        {
            return _playlistManager.GetPlayer();
        }

        public TrackListType GetActiveTrackListType()
        {
            return _activeTracklist;
        }

        /// <summary>
        /// Returns null for list types other than playlist and shortlist, so callers must use null
        /// checks.
        /// </summary>
        private TrackListManager GetActiveTrackList()
        {
            switch (_activeTracklist)
            {
                case TrackListType.Playlist:
                    return _playlistManager;

                case TrackListType.Shortlist:
                    return _shortlistManager;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Only playlist and shortlist switch the managers' active states. Any other type is
        /// stored, but both managers stay as they were.
        /// </summary>
        public void SetActiveTrackList(TrackListType trackListType)
        {
            _activeTracklist = trackListType;

            if (trackListType.Equals(TrackListType.Playlist))
            {
                _shortlistManager.SetInactive();
                _playlistManager.SetActive();
            }
            else if (trackListType.Equals(TrackListType.Shortlist))
            {
                _playlistManager.SetInactive();
                _shortlistManager.SetActive();
            }
        }

	    #endregion

	    #region Timers and fast listen

        public bool IsFastListenEnabled()
        {
            return _fastListenModeEnabled;
        }

        public void EnableFastListen(bool enableFastListen)
        {
            // Restarting the timer applies the new setting at once: enabling starts a countdown,
            // and disabling leaves the timer stopped.
            _fastListenModeEnabled = enableFastListen;

            ResetFastListenTimer();
        }

        /// <summary>
        /// Restarts the countdown for the playing track; it only runs while fast listen is enabled.
        /// </summary>
        public void ResetFastListenTimer()
        {
            _fastListenTimer.Stop();

            if (_fastListenModeEnabled)
            {
                _fastListenTimer.Start();
            }
        }

        public void StopFastListenTimer()
        {
            _fastListenTimer.Stop();
        }

        /// <summary>
        /// The value is in milliseconds, and a timer rejects zero or negative intervals.
        /// </summary>
        public void UpdateFastListenInterval(int intervalMilliseconds)
        {
            _fastListenTimer.Interval = intervalMilliseconds;
        }

        /// <summary>
        /// The value comes in seconds, unlike the millisecond interval above.
        /// </summary>
        public int GetFastListenSkipDelay()
        {
            return _appSettings.iFastPreviewSeconds;
        }

        public void InvalidateFastListenSkipCountBuffer()
        {
            // Marks the playlist manager's skip buffer as invalid. The effect of that depends on
            // the playlist manager.
            _playlistManager.TrackSkipBufferValid = false;
        }

        public void EnablePlayNextTrackTimer(bool enabled)
        {
            _playNextTrackTimer.Enabled = enabled;
        }

        /// <summary>
        /// The fast listen time for the playing track is up, so the play-next timer moves on.
        /// </summary>
        private void FastListenTimerTick(object sender, ElapsedEventArgs e)
        {
            // Timer ticks run on a thread pool thread. Stopping first keeps the countdown from
            // firing again before the next track resets it.
            StopFastListenTimer();
            EnablePlayNextTrackTimer(true);
        }

        /// <summary>
        /// The listener plays the next track and switches the play-next timer off again.
        /// </summary>
        private void PlayNextTrackTimerTick(object sender, ElapsedEventArgs e)
        {
            if (PlayNextTrackEvent != null)
            {
                PlayNextTrackEvent();
            }
        }

        /// <summary>
        /// Plays the active list's current track once more, streamed from its remote URL, as
        /// MediaPlayerErrorHandler asks after clearing a preload that failed to play.
        /// </summary>
        private void ReplayCurrentTrackTimerTick(object sender, ElapsedEventArgs e)
        {
            // Disabled first so the timer fires only once per request, even if the play call below
            // takes time.
            _replayCurrentTrackTimer.Enabled = false;

            var trackList = GetActiveTrackList();
            var track = trackList?.GetPlayingTrack();
            if (track != null)
            {
                // Passing false to PlayTrack is the remote play this tick is meant for. The flag
                // holds whether that play failed.
                _trackFailedToPlay = !trackList.PlayTrack(track, false);
            }
        }

	    #endregion

        #region Delegates
        
        /// <summary>
        /// Signatures for the events raised across ApplicationLogic and its helpers.
        /// ShowMessageEventHandler returns the user's choice, while the others return nothing.
        /// </summary>
        public delegate void PlayNextTrackEventHandler();

        public delegate void RedrawPlaylistUIEventHandler();
        public delegate void UpdatePlaylistUIEventHandler();

        public delegate void UpdateShortlistUIEventHandler();

        public delegate void ApplicationExitEventHandler();
        public delegate void UpdatePlaylistCountEventHandler(TrackListType type);

        public delegate void NotifyUserOfUpdateEventHandler();
        
        public delegate void TrackUpdateProgressEventHandler(int progress, JobActionResult jobActionResult);
        public delegate void RecheckPricesProgressEventHandler(int progress, JobActionResult jobActionResult);
        public delegate void PreloadProgressEventHandler(int progress, string text, JobActionResult jobActionResult, List<PreloadTrack> tracks);
        public delegate void PreloadFinishedEventHandler();
        public delegate void PreloadsChangedEventHandler();
        public delegate void SearchTracksProgressEventHandler(int progress, int newTrackCount);

        public delegate void UpdateJobLabelEventHandler(string message);
        
        public delegate void TrackUpdatedEventHandler(DLL_Track track, TrackListType list);
        public delegate void FetchFinishedEventHandler(bool tracksWereAdded);

        public delegate void GenerateLoginCodeFinishedEventHandler(GenerateLoginCodeFromEmailResponse result);
        public delegate void LoginWithEmailFinishedEventHandler(bool result);

        public delegate void SendAppReportFinishedEventHandler(SendCrashReportResult result);
        public delegate void CleanupProgressEventHandler(int progress, JobActionResult actionResult);
        public delegate void DownloadProgressEventHandler(int progress);
        public delegate void DownloadCompleteEventHandler();

        public delegate void GetAccountDevicesEndedEventHandler(int responseCode, List<ProfileDevicesDataModel> devices);

        public delegate void JobFrameUpdateEventHandler(string message, int progress, JobActionResult actionResult, bool showCancelButton);
        public delegate void LoadEventHandler(ApplicationLogic l, string message);

        public delegate void TrackLikedEventHandler(DLL_Track track);

        public delegate void AccountConnectionStateChangedEventHandler();

        public delegate void FixActionEventHandler(FixActionCode code, string message);

        public delegate void PlaylistChangedEventHandler();
        public delegate void EmptyEventHandler();

        public delegate void TracksUpdatedOnListEventHandler(List<DLL_Track> tracksUpdated);

        public delegate void TrackRemovedFromPlaylistEventHandler(DLL_Track track);
        public delegate void TrackRemovedFromShortlistEventHandler(DLL_Track track);
        public delegate void TracksRemovedFromPlaylistEventHandler(List<DLL_Track> tracks);
        public delegate void TracksAddedToPlaylistEventHandler(List<DLL_Track> tracksAdded);

        public delegate void TrackListClearedEventHandler(ApplicationLogic l, TrackListType type);

        public delegate MessageResult ShowMessageEventHandler(string title, string message, MessageType messageType, MessageButtons messageButtons);
        public delegate void ShowNotificationMessageEventHandler(NotificationMessage messageType, string message);

        public delegate void AutoSyncLocalQueueChangedEventHandler(int count);

        #endregion

    }
}
