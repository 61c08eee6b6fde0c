/*
 * Gathers the parts of the application controller that deal with the user's profile, playlist
 * statistics, account login and auto-synchronisation. Slow network work (email login codes, login,
 * application reports) runs through BackgroundJobManager, and results come back to the UI through
 * events rather than return values. Profile name, avatar and email lookups fall back from stored
 * settings to the connected Facebook and Spotify login managers. AutoSync runs on
 * `_autoSyncTimer`: DoAutoSync turns it into a 1 ms one-shot, and AutoSyncTimerElapsed polls
 * AutoSyncManager and then restores the regular interval. Preload clearing updates matching items
 * in both the playlist and the shortlist, persists them and raises update events.
 */
using System;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Timers;
using System.Diagnostics;
using System.Collections.Generic;
using log4net;
using APICommon.Common;
using APICommon.Login;
using System.Text;
using System.ComponentModel;
using APICommon;
using APICommon.InAppMessaging;
using Core.Analytics;
using Core.ThirdPartyAPI;
using Core.InAppMessaging;
using Core.AutoSync;
using Core.WebDialog;


namespace Core
{       
    public partial class ApplicationLogic
    {
        /// <summary>
        /// Reads the premium flag from the login manager; ToggleAutoSyncState reads the same flag
        /// to choose between a full master-list sync and asking the user.
        /// </summary>
        public bool IsPremium => SollavanApiLoginManager.IsPremium;

        /// <summary>
        /// For each configured legacy path, deletes only the files directly inside that directory;
        /// EnumerateFiles does not recurse, so subdirectories and the directory itself stay. Each
        /// path has its own try block, so a failure is logged and the loop moves on to the next
        /// path. A delete that throws partway through stops the rest of that directory.
        /// </summary>
        private void CleanupLegacyPaths()
        {
            if (_envSettings.LegacyCleanupPaths != null &&
                _envSettings.LegacyCleanupPaths.Count > 0)
            {
                foreach (string url in _envSettings.LegacyCleanupPaths)
                {
                    // Logged before the null/empty check, so empty entries still produce a log
                    // line but are otherwise skipped.
                    LogWriter.Warn($"Cleaning up legacy path [{url}]");

                    if (!String.IsNullOrEmpty(url))
                    {
                        try
                        {
                            DirectoryInfo directory = new DirectoryInfo(url);
                            if (directory.Exists)
                            {
                                int fileCount = 0;
                                foreach (FileInfo fileReference in directory.EnumerateFiles())
                                {
                                    // Only files that still exist when reached are deleted and
                                    // counted in fileCount.
                                    if (fileReference.Exists)
                                    {
                                        fileCount++;
                                        fileReference.Delete();
                                    }
                                }
                                LogWriter.Warn($"Cleaned up fileCount[{fileCount}] from legacy path [{url}]");
                            }
                        }
                        catch (Exception e)
                        {
                            LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e,
                                $"Failed cleaning up legacy path {url}", false));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts only tracks with exactly one source; tracks with zero or several sources are
        /// ignored. The SortedDictionary yields keys alphabetically, and LINQ's OrderByDescending
        /// is stable, so ties keep alphabetical order. Example: A=3, B=5, C=3 returns B, A, C. At
        /// most 10 pairs are returned.
        /// </summary>
        public List<KeyValuePair<string, int>> GetPlaylistSourcesCounts()
        {
            SortedDictionary<string, int> sourceCounts = new SortedDictionary<string, int>();
            foreach (DLL_Track track in _playlistManager.GetTrackList())
            {
                if (track.Sources.Count == 1)
                {
                    if (!sourceCounts.ContainsKey(track.Sources[0].Source))
                    {
                        sourceCounts.Add(track.Sources[0].Source, 0);
                    }
                    sourceCounts[track.Sources[0].Source]++;
                }
            }
            return sourceCounts.OrderByDescending(pair => pair.Value)
                .Take(10).ToList();
        }

        /// <summary>
        /// Returns true only when the request was queued as a background job. It returns false for
        /// an invalid email or when the job manager is already busy. The server response arrives
        /// later through GenerateLoginCodeFinishedEvent.
        /// </summary>
        public bool GenerateLoginCodeFromEmailAddress(string emailAddress)
        {
            if (emailAddress.IsValidEmail())
            {
                var jobStarted = BackgroundJobManager.IsProcessing(true);
                if (!jobStarted)
                {
                    BackgroundJobManager.StartJob(() =>
                    {
                        GenerateLoginCodeFromEmailResponse response = SollavanApiLoginManager.GenerateLoginCodeFromEmail(emailAddress, _appSettings.ApplicationInstanceId);

                        // The event is raised before FinishJob is called, so handlers run while
                        // the job is still registered with the manager.
                        RaiseGenerateLoginCodeFinishedEvent(response);

                        BackgroundJobManager.FinishJob();
                    }, "Requesting login code..");
                    return true;
                }
                else
                {
                    LogWriter.Debug("Background Job Manager reports BUSY");
                }
            }
            return false;
        }

        /// <summary>
        /// Same pattern as GenerateLoginCodeFromEmailAddress, but also requires a non-blank
        /// temporary code. The login outcome is delivered through LoginWithEmailFinishedEvent, not
        /// the return value.
        /// </summary>
        public bool LoginWithEmailAddress(string emailAddress, string tempCode)
        {
            if (emailAddress.IsValidEmail() && !String.IsNullOrWhiteSpace(tempCode))
            {
                var jobStarted = BackgroundJobManager.IsProcessing(true);
                if (!jobStarted)
                {
                    BackgroundJobManager.StartJob(() =>
                    {
                        bool result = DoSollavanLoginUsingEmailAndTempCode(emailAddress, tempCode);

                        RaiseLoginWithEmailFinishedEvent(result);

                        BackgroundJobManager.FinishJob();
                    }, "Logging in..");
                    return true;
                }
                else
                {
                    LogWriter.Debug("Background Job Manager reports BUSY");
                }
            }
            return false;
        }

        /// <summary>
        /// With no subscribers the null-conditional call does nothing.
        /// </summary>
        public void RaiseGenerateLoginCodeFinishedEvent(GenerateLoginCodeFromEmailResponse result)
        {
            GenerateLoginCodeFinishedEvent?.Invoke(result);
        }

        public void RaiseLoginWithEmailFinishedEvent(bool result)
        {
            LoginWithEmailFinishedEvent?.Invoke(result);
        }

        /// <summary>
        /// The buckets are cumulative, not exclusive. A track released 100 days ago counts in
        /// "older than a week", "2 weeks", "a month" and "3 months", but not "6 months". A track
        /// released today or in the last 7 days counts in none. The returned list follows the
        /// dictionary's enumeration order.
        /// </summary>
        public List<KeyValuePair<string, int>> GetPlaylistDateCounts()
        {
            Dictionary<string, int> dateCounts = new Dictionary<string, int>
            {
                {"in the future", 0},
                {"older than a week", 0},
                {"older than 2 weeks", 0},
                {"older than a month", 0},
                {"older than 3 months", 0},
                {"older than 6 months", 0}
            };
            foreach (DLL_Track track in _playlistManager.GetTrackList())
            {
                // Comparisons are strict against midnight today, so a release dated today counts
                // neither as future nor as old.
                if (track.ReleaseDate > DateTime.Today) dateCounts["in the future"]++;
                if (track.ReleaseDate < DateTime.Today.AddDays(-7)) dateCounts["older than a week"]++;
                if (track.ReleaseDate < DateTime.Today.AddDays(-14)) dateCounts["older than 2 weeks"]++;
                if (track.ReleaseDate < DateTime.Today.AddMonths(-1)) dateCounts["older than a month"]++;
                if (track.ReleaseDate < DateTime.Today.AddMonths(-3)) dateCounts["older than 3 months"]++;
                if (track.ReleaseDate < DateTime.Today.AddMonths(-6)) dateCounts["older than 6 months"]++;
            }
            return dateCounts.ToList();
        }

        /// <summary>
        /// For whole-number BPM values the ranges do not overlap, so each track lands in at most
        /// one bucket. Example: 120 goes to "111 to 120", 141 to "over 140". A BPM of 0 or below is
        /// counted nowhere.
        /// </summary>
        public List<KeyValuePair<string, int>> GetPlaylistBpmCounts()
        {
            Dictionary<string, int> bpmCounts = new Dictionary<string, int>
            {
                {"less 70 BPM", 0},
                {"70 to 100 BPM", 0},
                {"101 to 110 BPM", 0},
                {"111 to 120 BPM", 0},
                {"121 to 130 BPM", 0},
                {"131 to 140 BPM", 0},
                {"over 140 BPM", 0}
            };
            foreach (DLL_Track track in _playlistManager.GetTrackList())
            {
                if (track.Bpm > 0 && track.Bpm < 70) bpmCounts["less 70 BPM"]++;
                if (track.Bpm >= 70 && track.Bpm <= 100) bpmCounts["70 to 100 BPM"]++;
                if (track.Bpm >= 101 && track.Bpm <= 110) bpmCounts["101 to 110 BPM"]++;
                if (track.Bpm >= 111 && track.Bpm <= 120) bpmCounts["111 to 120 BPM"]++;
                if (track.Bpm >= 121 && track.Bpm <= 130) bpmCounts["121 to 130 BPM"]++;
                if (track.Bpm >= 131 && track.Bpm <= 140) bpmCounts["131 to 140 BPM"]++;
                if (track.Bpm > 140) bpmCounts["over 140 BPM"]++;
            }
            return bpmCounts.ToList();
        }

        /// <summary>
        /// Same approach as the source counts: only tracks with exactly one genre are counted, ties
        /// stay alphabetical, and at most 10 pairs are returned.
        /// </summary>
        public List<KeyValuePair<string, int>> GetPlaylistGenreCounts()
        {
            SortedDictionary<string, int> sortedCounts = new SortedDictionary<string, int>();
            foreach (DLL_Track track in _playlistManager.GetTrackList())
            {
                if (track.Genres.Count == 1)
                {
                    if (!sortedCounts.ContainsKey(track.Genres[0]))
                    {
                        sortedCounts.Add(track.Genres[0], 0);
                    }
                    sortedCounts[track.Genres[0]]++;
                }
            }
            return sortedCounts.OrderByDescending(pair => pair.Value)
                .Take(10).ToList();
        }

        /// <summary>
        /// Every track is counted, including empty labels. A null PublishingLabel makes
        /// SortedDictionary.ContainsKey throw ArgumentNullException.
        /// </summary>
        public List<KeyValuePair<string, int>> GetPlaylistLabelCounts()
        {
            SortedDictionary<string, int> sortedCounts = new SortedDictionary<string, int>();
            foreach (DLL_Track track in _playlistManager.GetTrackList())
            {
                if (!sortedCounts.ContainsKey(track.PublishingLabel))
                {
                    sortedCounts.Add(track.PublishingLabel, 0);
                }
                sortedCounts[track.PublishingLabel]++;
            }
            return sortedCounts.OrderByDescending(pair => pair.Value)
                .Take(10).ToList();
        }

        /// <summary>
        /// Counts every track by artist and returns the ten most frequent, with ties kept in
        /// alphabetical order. A null Artist throws ArgumentNullException, as with labels.
        /// </summary>
        public List<KeyValuePair<string, int>> GetPlaylistArtistCounts()
        {
            SortedDictionary<string, int> sortedCounts = new SortedDictionary<string, int>();
            foreach (DLL_Track track in _playlistManager.GetTrackList())
            {
                if (!sortedCounts.ContainsKey(track.Artist))
                {
                    sortedCounts.Add(track.Artist, 0);
                }
                sortedCounts[track.Artist]++;
            }
            return sortedCounts.OrderByDescending(pair => pair.Value)
                .Take(10).ToList();
        }

        /// <summary>
        /// True when the track lists are filtered to a single file type rather than All. This value
        /// is also passed to AutoSyncManager.PollChanges.
        /// </summary>
        public bool TrackListsAreDisplayingView()
        {
            return !_musicFileTypeInView.Equals(MusicFileTypes.All);
        }
        public MusicFileTypes GetMusicFileTypesBeingDisplayed()
        {
            return _musicFileTypeInView;
        }

        /// <summary>
        /// Combines the assembly version, the platform identifier and the instance id, so requests
        /// from one installation can be told apart.
        /// </summary>
        public string MakeUserAgentString()
        {
            return $"Sollavan/{GetCodeVersion()} ({PlatformIdentifier}), {_appSettings.ApplicationInstanceId}, www.sollavan.example";
        }

        /// <summary>
        /// Same parts as the user agent, laid out as URL path segments.
        /// </summary>
        public string MakeRefererString()
        {
            return $"http://www.sollavan.example/Application/{GetCodeVersion()}/{PlatformIdentifier}/{_appSettings.ApplicationInstanceId}/";
        }

        /// <summary>
        /// Any recorded date counts, however old; only DateTime.MinValue means no feedback has been
        /// recorded.
        /// </summary>
        public bool FeedbackSentRecently()
        {
            return (_appSettings.FeedbackGiven != DateTime.MinValue);
        }

        public void NewFeedbackSent()
        {
            // Stores local time, not UTC.
            _appSettings.FeedbackGiven = DateTime.Now;
        }

        /// <summary>
        /// Records the screen view, then asks the UI to open a web dialog that POSTs the
        /// URL-encoded instance id as form data.
        /// </summary>
        public void OpenNewsletterSignupDialog()
        {
            AppClient.ViewScreen(Screen.NewsletterSignup);

            WebDialogSpec spec = new WebDialogSpec()
            {
                Action = WebDialogActions.NewsletterSignup,
                Title = "Newsletter",
                URL = "http://www.sollavan.example/NewsletterSignup",
                PostData = "AppInstanceID=" + StringHelper.URLEncode(_appSettings.ApplicationInstanceId),
                Headers = "Content-Type: application/x-www-form-urlencoded"
            };
            RaiseOpenWebDialogEvent(spec);
        }

        /// <summary>
        /// Adds the Facebook email as a query parameter when one is available, so the feedback form
        /// can be prefilled. The instance id is sent in the POST body as for the newsletter.
        /// </summary>
        public void OpenSendFeedbackDialog()
        {
            AppClient.ViewScreen(Screen.SendFeedback);

            string url = "http://www.sollavan.example/GetFeedback";
            if (!String.IsNullOrEmpty(_facebookManager.GetUsersEmailAddress()))
            {
                url = url + "?EmailAddress=" + StringHelper.URLEncode(_facebookManager.GetUsersEmailAddress());
            }

            WebDialogSpec spec = new WebDialogSpec()
            {
                Action = WebDialogActions.SendFeedback,
                Title = "Feedback",
                URL = url,
                PostData = "AppInstanceID=" + StringHelper.URLEncode(_appSettings.ApplicationInstanceId),
                Headers = "Content-Type: application/x-www-form-urlencoded"
            };
            RaiseOpenWebDialogEvent(spec);
        }

        public void SaveLoginState()
        {
            _facebookManager.SaveState();
        }

        /// <summary>
        /// When ProfileId is above zero, it tries, in order, the stored display name, the Facebook
        /// name (if connected), the Spotify name (if connected), and finally "Connected". A
        /// ProfileId of zero or below always gives "Not connected".
        /// </summary>
        public string GetUserProfileFriendlyName()
        {
            if (_appSettings.ProfileId > 0)
            {
                if (!string.IsNullOrWhiteSpace(_appSettings.DisplayName))
                    return _appSettings.DisplayName;

                string displayName = null;
                if (_facebookManager.IsConnected())
                {
                    displayName = GetNameFromThirdPartyApiLogin(_facebookManager);
                }
                if (string.IsNullOrWhiteSpace(displayName) && _spotifyManager.IsConnected)
                {
                    displayName = GetNameFromThirdPartyApiLogin(_spotifyManager);
                }

                if (string.IsNullOrWhiteSpace(displayName))
                    return "Connected";

                return displayName;
            }
            return "Not connected";
        }

        private string GetNameFromThirdPartyApiLogin(IThirdPartyAPILoginManager loginManager)
        {
            return loginManager.DisplayName;
        }

        /// <summary>
        /// Uses the same fallback order as the friendly name, but returns null instead of
        /// placeholder text. Provider values are checked only for empty, so a whitespace-only
        /// provider path is still returned.
        /// </summary>
        public string GetUserProfileAvatar()
        {
            if (_appSettings.ProfileId > 0)
            {
                if (!string.IsNullOrWhiteSpace(_appSettings.AvatarPath))
                    return _appSettings.AvatarPath;

                string avatarPath = null;
                if (_facebookManager.IsConnected())
                {
                    avatarPath = GetAvatarPathFromThirdPartyApiLogin(_facebookManager);
                }
                if(string.IsNullOrEmpty(avatarPath) && _spotifyManager.IsConnected)
                {
                    avatarPath = GetAvatarPathFromThirdPartyApiLogin(_spotifyManager);
                }

                if (string.IsNullOrEmpty(avatarPath))
                    return null;

                return avatarPath;
            }
            return null;
        }

        private string GetAvatarPathFromThirdPartyApiLogin(IThirdPartyAPILoginManager loginManager)
        {
            return loginManager.AvatarPath;
        }

        /// <summary>
        /// Clears each key in turn; a null list makes the foreach throw.
        /// </summary>
        public void ClearLockedSettings(List<string> keys)
        {
            foreach (string key in keys)
            {
                LockedAppSettingManager.ClearLockedSetting(key);
            }
        }

        /// <summary>
        /// Uses the same fallback order as the avatar: stored email, Facebook, then Spotify,
        /// otherwise null.
        /// </summary>
        public string GetUserProfileEmailAddress()
        {
            if (_appSettings.ProfileId > 0)
            {
                if (!string.IsNullOrWhiteSpace(_appSettings.EmailAddress))
                    return _appSettings.EmailAddress;

                string email = null;
                if (_facebookManager.IsConnected())
                {
                    email = GetEmailFromThirdPartyApiLogin(_facebookManager);
                }
                if (string.IsNullOrEmpty(email) && _spotifyManager.IsConnected)
                {
                    email = GetEmailFromThirdPartyApiLogin(_spotifyManager);
                }

                if (string.IsNullOrEmpty(email))
                    return null;

                return email;
            }
            return null;
        }

        private string GetEmailFromThirdPartyApiLogin(IThirdPartyAPILoginManager loginManager)
        {
            return loginManager.Email;
        }

        /// <summary>
        /// Requires a valid email and a description of at least 10 characters. "crash!" (6) fails
        /// and "it crashed on start" passes. A null description throws on Length.
        /// </summary>
        public bool SufficientApplicationReportContextInfo(string emailAddress, string problemDescription)
        {
            if (!emailAddress.IsValidEmail())
                return false;

            return (problemDescription.Length >= 10);
        }

        /// <summary>
        /// When the job manager is busy this returns without queuing anything or raising any event.
        /// Otherwise the result arrives through SendAppReportFinishedEvent.
        /// </summary>
        public void SendApplicationReportAsync(string emailAddress, string description)
        {
            var jobStarted = BackgroundJobManager.IsProcessing(true);
            if (!jobStarted)
            {
                BackgroundJobManager.StartJob(() =>
                {
                    PerformSendApplicationReportInBackground(emailAddress, description);
                }, "SendingAppReport", "Sending application report..", true);
            }
        }

        /// <summary>
        /// Any exception is turned into a failed result, so the finished event is always raised and
        /// FinishBackgroundJob always runs.
        /// </summary>
        private void PerformSendApplicationReportInBackground(string emailAddress, string description)
        {
            LogWriter.Debug("Sending application report in background thread");
            SendCrashReportResult result;
            try
            {
                result = SendApplicationReport(emailAddress, description);
            }
            catch (Exception e)
            {
                LogWriter.Error(ErrorHandling.ExtractExceptionInfo(e, "Failed sending application report"));
                result = new SendCrashReportResult { Message = "Failed for unspecified reason", Successful = false };
            }

            SendAppReportFinishedEvent?.Invoke(result);

            FinishBackgroundJob();
        }

        /// <summary>
        /// Shows the finished state, pauses and cleans up the job, then resets the per-job lists of
        /// shown datasource authentication errors and the authentication sessions.
        /// </summary>
        private void FinishBackgroundJob()
        {
            BackgroundJobManager.ShowJobFinished();
            BackgroundJobManager.Pause();
            BackgroundJobManager.CleanupJob();
            ClearDatasourceAuthenticationErrorShownList();
            Authentication.AuthenticationManager.ClearAuthenticationSessions();
        }

        /// <summary>
        /// Builds the report file, sends it, and deletes the file whatever the send result was; a
        /// failed delete is only logged. If no file path comes back, the "Unknown error" result is
        /// returned. Exceptions from sending propagate to the caller.
        /// </summary>
        public SendCrashReportResult SendApplicationReport(string emailAddress, string description)
        {
            string logPath = Utils.CreateApplicationReport(null, "ThApplicationReport", emailAddress, description, _appSettings);
            var result = new SendCrashReportResult { Message = "Unknown error", Successful = false };
            if (!String.IsNullOrEmpty(logPath))
            {
                result = Utils.SendApplicationReport(logPath);

                try
                {
                    File.Delete(logPath);
                }
                catch (Exception e)
                {
                    LogWriter.Error(APICommon.Common.ErrorHandler.ExtractExceptionInfo(e, "Failed deleting ApplicationReport[" + logPath + "]", false));
                }
            }

            return result;
        }

        public bool IsAutoSyncCatchupOn()
        {
            return Core.AutoSync.AutoSyncManager.CatchupIsOn();
        }

        internal SerializableDictionary<string, DateTime> GetDataSourceLastFetchTimes()
        {
            return _datasourceManager.GetLastFetchTimes();
        }

        internal TrackListManager GetPlaylistManager()
        {
            return _playlistManager;
        }

        internal TrackListManager GetShortlistManager()
        {
            return _shortlistManager;
        }

        /// <summary>
        /// Passes this instance as the sender together with the progress message; does nothing when
        /// there are no subscribers.
        /// </summary>
        private void FireAppLoadEvent(string message)
        {
            if (AppLoadEvent != null)
            {
                AppLoadEvent(this, message);
            }
        }

        public bool DatabaseWasReset => _dataAccessManager.DatabaseWasReset;

        public string DatabaseResetPath => _dataAccessManager.DatabaseResetPath;

        public string GetChatUserID()
        {
            return _appSettings.ChatUserId;
        }

        public int GetUnreadChatMessagesCount()
        {
            return ChatManager.UnreadMessageCount;
        }

        /// <summary>
        /// Skipped entirely while an AutoSync poll runs. Otherwise the refresh runs only when
        /// concurrent database calls are allowed or no background job is in progress.
        /// </summary>
        private void HousekeepingTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (!AutoSyncPollInProgress())
            {
                if (_envSettings.ConcurrentDatabaseCalls ||
                (!BackgroundJobManager.IsProcessing(false)))
                {
                    UpdateApplicationProfileAndFetchServerData(2);
                }
            }
        }

        /// <summary>
        /// Copies the preloaded tracks into a new List, which is the type ClearPreloads takes.
        /// </summary>
        public void ClearPlaylistPreloads()
        {
            List<DLL_Track> list = new List<DLL_Track>();
            list.AddRange(_playlistManager.GetPreloadedTracks());
            ClearPreloads(list);
        }

        public void ClearShortlistPreloads()
        {
            List<DLL_Track> list = new List<DLL_Track>();
            list.AddRange(_shortlistManager.GetPreloadedTracks());
            ClearPreloads(list);
        }

        /// <summary>
        /// A track preloaded in both lists may appear twice here. On the second pass its preview
        /// URL is already empty, so it is skipped.
        /// </summary>
        public void ClearAllPreloads()
        {
            List<DLL_Track> list = new List<DLL_Track>();
            list.AddRange(_playlistManager.GetPreloadedTracks());
            list.AddRange(_shortlistManager.GetPreloadedTracks());
            ClearPreloads(list);
        }

        public void ClearPreload(DLL_Track track)
        {
            ClearPreloads(new List<DLL_Track>() { track });
        }

        /// <summary>
        /// Each input track is looked up in both the playlist and the shortlist. Every match that
        /// still has a preview URL is unpreloaded, persisted and announced, and each such match
        /// adds one to count, so a track found in both lists adds 2. The notification shows the
        /// input count before any matching. A null or empty list does nothing at all.
        /// </summary>
        public void ClearPreloads(List<DLL_Track> tracks)
        {
            if ((tracks != null) && (tracks.Count > 0))
            {
                RaiseShowNotificationMessageEvent(NotificationMessage.General,
                    $"Clearing {tracks.Count} offline previews");
                int count = 0;
                foreach (DLL_Track track in tracks)
                {
                    // The item held by the list manager is updated, not the passed instance, so
                    // the persisted and announced object is the one that list owns.
                    DLL_Track server = _playlistManager.GetTrackListItemThatMatches(track);
                    if (server != null)
                    {
                        if (!string.IsNullOrEmpty(server.PreloadedPreviewURL))
                        {
                            server.UnPreload();
                            _dataAccessManager.UpdateTrackInList(server,
                                TrackListType.Playlist, "Unpreload");

                            RaiseTrackUpdatedEvent(server, TrackListType.Playlist);
                            count++;
                        }
                    }
                    server = _shortlistManager.GetTrackListItemThatMatches(track);
                    if (server != null)
                    {
                        if (!string.IsNullOrEmpty(server.PreloadedPreviewURL))
                        {
                            server.UnPreload();
                            _dataAccessManager.UpdateTrackInList(server, 
                                TrackListType.Shortlist, "Unpreload");

                            RaiseTrackUpdatedEvent(server, TrackListType.Shortlist);
                            count++;
                        }
                    }
                }
                // PreloadsChanged is raised only when at least one item was actually cleared.
                if (count > 0)
                {
                    RaisePreloadsChangedEvent();
                }
            }
        }

        public void OptimiseDatabase()
        {
            _dataAccessManager.OptimiseDatabase();
        }

        /// <summary>
        /// Caches the version report in a field so it can be read later without rebuilding it.
        /// </summary>
        private void CollectAndExposeDetailedVersionInformation()
        {
            _detailedVersionInformation = GetDetailedVersionInformation();
        }

        /// <summary>
        /// Builds newline-separated text, for example "ProfileID: Not set\nInstanceID: …", then the
        /// core and library assembly versions, then one "key: value" line per datasource
        /// configuration.
        /// </summary>
        private string GetDetailedVersionInformation()
        {
            var infoBuilder = new StringBuilder();
            infoBuilder.Append("ProfileID: " + GetRemoteProfileID() + "\n");
            infoBuilder.Append("InstanceID: " + GetAppInstanceID() + "\n");
            infoBuilder.Append("\nCode version info:\n");
            infoBuilder.Append("Core: " + GetCodeVersion() + "\n");
            var libraryAssemblyName = typeof(GeneralHelper).Assembly.GetName();
            infoBuilder.Append($"({libraryAssemblyName.Name}) Library: " + libraryAssemblyName.Version + "\n");
            infoBuilder.Append("\nMusic source config version info:\n");
            var dsInfo = _datasourceManager.GetConfigurationVersionInformation();
            foreach (var keyValuePair in dsInfo)
            {
                infoBuilder.Append(keyValuePair.Key + ": " + keyValuePair.Value + "\n");
            }

            return infoBuilder.ToString();
        }

        /// <summary>
        /// Removes the tagged track from the shortlist only when the
        /// RemoveFileFromShortlistAfterTagging setting is on.
        /// </summary>
        public void ProcessTaggedTrack(DLL_Track trackTagged)
        {
            if (GetApplicationSettings().RemoveFileFromShortlistAfterTagging)
            {
                RemoveTrackFromShortlist(trackTagged, true, true);
            }
        }

        /// <summary>
        /// Static, so it raises the static AutoSyncPollFinished event without needing an instance.
        /// </summary>
        private static void HandleAutoSyncPollFinishedEvent()
        {
            if (AutoSyncPollFinished != null)
            {
                AutoSyncPollFinished();
            }
        }

        private static void HandleAutoSyncPollStartedEvent()
        {
            if (AutoSyncPollStarted != null)
            {
                AutoSyncPollStarted();
            }
        }

        /// <summary>
        /// Errors become a modal message with an OK button; every other message type becomes a
        /// non-blocking notification.
        /// </summary>
        internal void HandleAutoSyncPollErrorEvent(MessageType type, string message)
        {
            if (type.Equals(MessageType.Error))
            {
                RaiseShowMessageEvent("AutoSync", message, MessageType.Error, MessageButtons.Ok);
            }
            else
            {
                RaiseShowNotificationMessageEvent(NotificationMessage.General, message);
            }
        }

        /// <summary>
        /// Passes the new local queue length on to subscribers.
        /// </summary>
        internal void HandleAutoSyncLocalQueueChanged(int count)
        {
            if (AutoSyncLocalQueueChanged != null)
            {
                AutoSyncLocalQueueChanged(count);
            }
        }

        internal void HandleAutoSyncFullResyncStarted()
        {
            RaiseShowNotificationMessageEvent(NotificationMessage.General, "Resynchronising everything");
        }

        /// <summary>
        /// Polls with each list's remaining capacity; for example, with MaxTracklistItems 500 and
        /// 480 playlist tracks it passes 20. The value is negative if a list exceeds the maximum.
        /// If the timer was in DoAutoSync's one-shot mode, it then restores the regular interval
        /// (60 seconds → 60000 ms) and auto-reset, even when the poll itself was skipped.
        /// </summary>
        private void AutoSyncTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (_envSettings.ConcurrentDatabaseCalls ||
                (!BackgroundJobManager.IsProcessing(false)))
            {
                AutoSyncManager.PollChanges(
                    MaxTracklistItems - _playlistManager.GetTrackList().Count,
                    MaxTracklistItems - _shortlistManager.GetTrackList().Count,
                    TrackListsAreDisplayingView());
            }
            if (!_autoSyncTimer.AutoReset)
            {
                _autoSyncTimer.Stop();
                _autoSyncTimer.Interval = _envSettings.AutoSyncPollIntervalSeconds * 1000;
                _autoSyncTimer.AutoReset = true;
                _autoSyncTimer.Start();
            }
        }

        /// <summary>
        /// True while AutoSyncManager still holds local changes that have not been sent.
        /// </summary>
        public bool AutoSyncLocalChangesExist()
        {
            return (AutoSyncManager.LocalQueueCount > 0);
        }

        /// <summary>
        /// Forces an immediate poll by turning the timer into a 1 ms one-shot; AutoSyncTimerElapsed
        /// later restores the normal cycle. Nothing happens unless AutoSync is on, the timer is
        /// running and no poll is busy.
        /// </summary>
        public void DoAutoSync()
        {
            if (_appSettings.AutoSyncActive && _autoSyncTimer.Enabled &&
                !AutoSyncManager.AutoSyncIsBusy)
            {
                _autoSyncTimer.Stop();
                _autoSyncTimer.AutoReset = false;
                _autoSyncTimer.Interval = 1;
                _autoSyncTimer.Start();
            }
        }

        /// <summary>
        /// Turning catch-up on also requests an immediate poll. DoAutoSync checks the same three
        /// conditions again itself.
        /// </summary>
        private void ToggleAutoSyncCatchup()
        {
            if (AutoSyncManager.CatchupIsOn())
            {
                AutoSyncManager.Catchup(false);
                LogWriter.Debug("Switched AutoSyncCatchup Off");
            }
            else
            {
                AutoSyncManager.Catchup(true);
                LogWriter.Debug("Switched AutoSyncCatchup On");
                if (_appSettings.AutoSyncActive && _autoSyncTimer.Enabled &&
                !AutoSyncManager.AutoSyncIsBusy)
                {
                    DoAutoSync();
                }
            }
        }

        /// <summary>
        /// Returns the resulting AutoSync state. Turning on is refused with a message when
        /// ProfileId is below zero. Premium users get an immediate full sync, and userResponse
        /// becomes Yes on success or Cancel on failure. Other users are asked, unless the caller
        /// already passed an answer: Cancel leaves AutoSync off, No enables it, and Yes enables it
        /// and requests data from another device. Turning off clears the local queue and stops the
        /// timer. Example: a non-premium user answering No ends with AutoSync active, the timer
        /// started and an immediate poll.
        /// </summary>
        public bool ToggleAutoSyncState(MessageResult userResponse = MessageResult.Cancel)
        {
            bool raiseOn = (!_appSettings.AutoSyncActive);
            if (raiseOn && _appSettings.ProfileId < 0)
            {
                RaiseShowMessageEvent("Account Required for AutoSync",
                    "Please connect Sollavan to your Facebook or Spotify account to use Sollavan on multiple devices",
                    MessageType.Exclamation, MessageButtons.Ok);
                return _appSettings.AutoSyncActive;
            }

            if (raiseOn)
            {
                if (SollavanApiLoginManager.IsPremium)
                {
                    _appSettings.AutoSyncActive = true;

                    RaiseShowNotificationMessageEvent(NotificationMessage.General, "Synchronising..");
                    if (AutoSyncManager.DoFullSyncWithMasterLists(_datasourceManager, _playlistManager, _shortlistManager, _trackHistoryManager))
                    {
                        userResponse = MessageResult.Yes;
                    }
                    else
                    {
                        userResponse = MessageResult.Cancel;
                    }
                }
                else
                {
                    if (userResponse == MessageResult.Cancel)
                    {
                        userResponse = RaiseShowMessageEvent("AutoSync", "As you've just switched AutoSync on, " +
                            "would you like to pull the data that already exists on your other devices onto this device?",
                            MessageType.Question, MessageButtons.YesNoCancel);
                    }
                    if (userResponse != MessageResult.Cancel)
                    {
                        _appSettings.AutoSyncActive = true;
                    }
                    if (userResponse == MessageResult.Yes)
                    {
                        AutoSyncManager.SendGetDataFromAnotherDeviceRequest();
                        RaiseShowNotificationMessageEvent(NotificationMessage.General,
                            "Waiting for data from another device, make sure your " +
                            "other device is switched on and AutoSync is enabled, it can " +
                            "take some time depending on the amount of data.");
                    }
                }
            }
            else
            {
                _appSettings.AutoSyncActive = false;
                AutoSyncManager.ClearLocalQueue();
                SetAutoSyncTimer(false);
            }

            // A Cancel response, including a failed premium sync, skips starting the timer here.
            // DoAutoSync then does nothing unless the timer was already running.
            if (userResponse != MessageResult.Cancel)
            {
                SetAutoSyncTimer(raiseOn);
            }

            if (_appSettings.AutoSyncActive)
            {
                DoAutoSync();
            }

            return _appSettings.AutoSyncActive;
        }

        /// <summary>
        /// Always returns true. The second notification is raised even when DoAutoSync's conditions
        /// are not met and no poll is started.
        /// </summary>
        public bool SendAllAutoSyncDataToOtherDevices()
        {
            RaiseShowNotificationMessageEvent(NotificationMessage.General,
                "Collecting data to send to other Sollavan device");
            AutoSyncManager.CollectDataToSendToOtherDevices(_datasourceManager, _playlistManager, _shortlistManager);
            DoAutoSync();
            RaiseShowNotificationMessageEvent(NotificationMessage.General,
                "Data collected and sent to other Sollavan device");
            return true;
        }

        /// <summary>
        /// When switching on, a running timer is stopped first so the countdown starts again from
        /// the full interval.
        /// </summary>
        private void SetAutoSyncTimer(bool state)
        {
            if (state)
            {
                if (_autoSyncTimer.Enabled)
                {
                    _autoSyncTimer.Stop();
                }
                _autoSyncTimer.Start();
            }
            else
            {
                _autoSyncTimer.Stop();
            }
        }

        public bool IsAutoSyncActive()
        {
            return _appSettings.AutoSyncActive;
        }

        public bool AutoSyncPollInProgress()
        {
            return AutoSyncManager.AutoSyncIsBusy;
        }

        public string GetAppInstanceID()
        {
            return _appSettings.ApplicationInstanceId;
        }

        /// <summary>
        /// -1 is shown as "Not set". Other values, including other negatives, are formatted with
        /// the invariant culture so the digits are the same under any locale.
        /// </summary>
        public string GetRemoteProfileID()
        {
            if (_appSettings.ProfileId == -1)
            {
                return "Not set";
            }

            return _appSettings.ProfileId.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Uses the assembly version of the core library, which is also what the user agent,
        /// referer and version report show.
        /// </summary>
        public static Version GetCodeVersion()
        {
            return typeof(ApplicationLogic).Assembly.GetName().Version;
        }

        #region In App Messaging

        public InAppMessage GetInAppMessage()
        {
            return InAppMessageManager.GetMessage();
        }

        /// <summary>
        /// Builds a fixed sample message, scheduled now for all platforms and expiring once read,
        /// without going through InAppMessageManager.
        /// </summary>
        public InAppMessage GetTestInAppMessage()
        {
            return new InAppMessage("test",  // message_id 
                DateTime.Now,  // scheduled_from 
                TargetPlatforms.All, // targets 
                null,  // target_app_version 
                ExpirationCriterias.Read, // expiration_criteria 
                DisplayCriterias.Immediate, // display_criteria 
                "http://www.sollavan.example/InAppMessaging/PodcastPromo.html",  // source_url 
                DateTime.MinValue,  // expiration_date 
                new List<InAppMessageActionButton>{   // action buttons 
                    new InAppMessageActionButton("See the Podcast", "www.sollavan.example/Podcast"),
                    new InAppMessageActionButton("Subscribe", "www.sollavan.example/Podcasts/podcast.xml")
            });
        }

        /// <summary>
        /// Only the message id is passed on; a null message throws.
        /// </summary>
        public void MarkInAppMessageRead(InAppMessage message)
        {
            InAppMessageManager.MarkMessageRead(message.MessageID);
        }

        /// <summary>
        /// Records which action button was used, keyed by the message id.
        /// </summary>
        public void MarkInAppMessageActionTaken(InAppMessage message, string actionTaken)
        {
            InAppMessageManager.MarkMessageActionTaken(message.MessageID, actionTaken);
        }

        #endregion
    }
}
