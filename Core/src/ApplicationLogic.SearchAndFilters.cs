/*
 * Ties the follow lists, filters, track searching, startup and network setup, cover art, version
 * notes, sorting, storage migration, datasource preferences and playlist skip counting to the
 * shared settings and managers. Follow and unfollow calls become include filters on
 * _filterManager, and most filter changes are persisted straight after. A search starts with
 * SearchForTracks, which saves the criteria as LastSearch. DoSearchForTracks then queues
 * BackgroundTrackSearch on BackgroundJobManager, which walks each searchable datasource and pushes
 * refined, capped results into the playlist while raising progress events. Settings live in
 * _appSettings and are written back through SaveApplicationSettings after each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using Core.Analytics;
using Core.AutoSync;
using Core.OperationResults;
using Core.WebDialog;
using log4net;
using log4net.Repository.Hierarchy;
using APICommon;
using APICommon.Common;
using System.Net;

using Core.ActionTracking;
using Core.InAppMessaging;
using Core.SyncLogic;

[assembly: log4net.Config.XmlConfigurator(Watch = true)]
namespace Core
{
    public partial class ApplicationLogic
    {
        /// <summary>
        /// Joins the environment's platform identifier and the OS version with a colon and cuts the
        /// result to 50 characters. If OSVersion is null, the null-conditional yields null, which
        /// concatenates as empty, giving "id:".
        /// </summary>
        private string BuildPlatformIdentifier()
        {
            return StringHelper.TruncateString(_envSettings.PlatformIdentifier
                + ":" + Environment.OSVersion?.ToString(), 50);
        }

        /// <summary>
        /// Sends the profile update, carrying any pending actions, and passes context through
        /// unchanged. It returns true only when the send succeeds and the reply's XML deserializes
        /// to a non-null piggyback. Actions are marked consumed as soon as the send succeeds,
        /// before parsing, so a null piggyback still consumes them and falls through to the error
        /// log and false.
        /// </summary>
        internal bool UpdateApplicationProfileAndFetchServerData(int context)
        {
            var codeVersion = GetCodeVersion();
            LogWriter.Debug("Version[" + codeVersion + "]");

            // generate app ID if missing or invalid
            if (!ApiUtils.ApplicationInstanceIdIsValid(_appSettings.ApplicationInstanceId))
            {
                // The new id is written to both the stored settings and the ApplicationInstanceId
                // property. The log below reads the property, while the send reads the settings
                // value.
                _appSettings.ApplicationInstanceId = ApiUtils.GenerateUniqueApplicationInstanceId();
                ApplicationInstanceId = _appSettings.ApplicationInstanceId;
            }
            LogWriter.Debug("AppId[" + ApplicationInstanceId + "]");

            LogWriter.Debug("Getting action cache to send");
            // This list is captured once so that exactly the actions sent are the ones marked
            // consumed afterwards.
            var actionsToConsume = ActionManager.GetActionsToConsumeRemotely();
            LogWriter.Debug("ActionsToConsume[" + actionsToConsume.Count + "]");

            LogWriter.Debug("Sending AppProfile update");
            var sendAppProfileUpdateResult = ApiUtils.SendApplicationProfileUpdate(
                _appSettings.ApplicationInstanceId,
                PlatformIdentifier,
                codeVersion,
                _appSettings.GeoLocationCountryCode,
                actionsToConsume,
                context
                );

            LogWriter.Debug("Result[" + sendAppProfileUpdateResult.Success + "]");
            if (sendAppProfileUpdateResult.Success)
            {
                LogWriter.Debug(sendAppProfileUpdateResult);

                // mark actions as sent in cache
                ActionManager.MarkActionsConsumed(actionsToConsume);

                // proceed to deal with piggyback response
                try
                {
                    // The success message body holds the piggyback XML. A parse exception is
                    // logged and turns the call into false even though the profile was sent.
                    var piggyBack = SerializerHelper.DeserializeFromXml<ProfileUpdatePiggybackResponse>(
                            sendAppProfileUpdateResult.Message);
                    if (piggyBack != null)
                    {
                        // Replaces the remote profile wholesale with the server's copy before
                        // queuing its in-app messages.
                        RemoteAppProfile = piggyBack.RemoteAppProfile;
                        LogWriter.Debug("PiggyBack Data Found");

                        // queue messages
                        InAppMessageManager.QueueMessages(piggyBack.InAppMessages);
                        LogWriter.Debug("Queued messages");

                        return true;
                    }
                }
                catch (Exception ex)
                {
                    LogWriter.Error("Problem with piggyback data", ex);
                    return false;
                }
            }
            // Reached when the send failed or when the piggyback deserialized to null.
            LogWriter.Error(sendAppProfileUpdateResult);
            return false;
        }

        public DataAccessManager GetDataAccessManager()
        {
            return _dataAccessManager;
        }

        public DatasourceManager GetDatasourceManager()
        {
            return _datasourceManager;
        }

		public TrackHistoryManager GetTrackHistoryManager()
		{
			return _trackHistoryManager;
		}

		/// <summary>
		/// True when the filter manager holds any include filter. Follows are stored as include
		/// filters.
		/// </summary>
		public bool IsFollowingSomething()
		{
            return _filterManager.HasIncludeFilters();
		}
		
		/// <summary>
		/// Values are trimmed and sorted with ordinal comparison, so the order is case-sensitive by
		/// code point: "Zed" sorts before "abc".
		/// </summary>
		public List<string> GetFollowedArtists()
		{
			List<string> followedArtists = new List<string>();
            foreach (TrackFilter filter in _filterManager.GetIncludeFiltersByKey(FilterKey.Artist))
			{
				followedArtists.Add(filter.Value.Trim());
			}
			return followedArtists.OrderBy(q => q, StringComparer.Ordinal).ToList();
		}
		
		/// <summary>
		/// Trims the name and adds an include Equals filter on the artist key through AddFilter. On
		/// success this persists; when full it shows the max-filters message and returns false. A
		/// blank name returns false with no message.
		/// </summary>
		public bool FollowArtist(string artistName)
		{
			if(FollowNameIsValid(artistName))
			{
				var added = AddFilter(new TrackFilter(FilterKey.Artist,"include",artistName.Trim(),APICommon.Common.FilterType.Equals));
				return added;
			}
			return false;
		}
		
		/// <summary>
		/// A blank name is ignored silently.
		/// </summary>
		public void UnFollowArtist(string artistName)
		{
			if(FollowNameIsValid(artistName))
			{
                // Following always stores an Equals filter. Both the Contains and Equals forms are removed
                // so that either kind of include filter for this name is cleared.
                RemoveFilters(new List<TrackFilter>()
                {
                    new TrackFilter(FilterKey.Artist,"include",artistName.Trim(),APICommon.Common.FilterType.Contains),
                    new TrackFilter(FilterKey.Artist,"include",artistName.Trim(),APICommon.Common.FilterType.Equals)
                });
			}
		}

		/// <summary>
		/// Same as the artist list but for label include filters, trimmed and ordinally sorted.
		/// </summary>
		public List<string> GetFollowedPublishingLabels()
		{
			List<string> followedLabels = new List<string>();
            foreach (TrackFilter filter in _filterManager.GetIncludeFiltersByKey(FilterKey.Label))
			{
                followedLabels.Add(filter.Value.Trim());
			}
			return followedLabels.OrderBy(q => q, StringComparer.Ordinal).ToList();
		}
		
		/// <summary>
		/// Adds a trimmed include Equals filter on the label key. It returns false for a blank
		/// name, or when AddFilter reports no room.
		/// </summary>
		public bool FollowPublishingLabel(string publishingLabelName)
		{
			if(FollowNameIsValid(publishingLabelName))
			{
				var added = AddFilter(new TrackFilter(FilterKey.Label,"include",publishingLabelName.Trim(),APICommon.Common.FilterType.Equals));
				return added;
			}
			return false;
		}
		
		public void UnFollowPublishingLabel(string publishingLabelName)
		{
			if(FollowNameIsValid(publishingLabelName))
			{
                // Both the Contains and Equals forms are removed, as with artists, so either kind of
                // label include filter is cleared.
                RemoveFilters(new List<TrackFilter>()
                {
                    new TrackFilter(FilterKey.Label,"include",publishingLabelName.Trim(),APICommon.Common.FilterType.Contains),
                    new TrackFilter(FilterKey.Label,"include",publishingLabelName.Trim(),APICommon.Common.FilterType.Equals)
                });
			}
		}

        /// <summary>
        /// Whitespace-only names are invalid: "   " trims to "" and gives false.
        /// </summary>
        public static bool FollowNameIsValid(string followName)
		{
            return !String.IsNullOrEmpty(followName.Trim());
		}

        public string BuildSeeItOnURL(DLL_TrackSource trackSource)
        {
            return _datasourceManager.BuildSeeItOnURL(trackSource);
        }

        /// <summary>
        /// Hands back a new array built from the list, so resizing or replacing elements in it
        /// leaves _customFindItOnLinks untouched.
        /// </summary>
        public CustomFindItOnLink[] GetCustomFindItOnLinks()
        {
            return _customFindItOnLinks.ToArray();
        }

		/// <summary>
		/// Refuses with false while a background job is running. Otherwise it sends the search
		/// analytics event, stores and saves the criteria as LastSearch, then queues the search as
		/// a true search.
		/// </summary>
		public bool SearchForTracks(SearchCriteria searchCriteria)
		{
            if (!BackgroundJobManager.IsProcessing(true))
            {
				
                AppClient.SendEvent(Event.Search, null);

                _appSettings.LastSearch = searchCriteria;
                SaveApplicationSettings();

                return DoSearchForTracks(searchCriteria, true);
            }
            return false;
		}

        /// <summary>
        /// isTrueSearch only chooses which finished or cancelled analytics event
        /// BackgroundTrackSearch sends at the end. The busy check is repeated before queuing.
        /// </summary>
        private bool DoSearchForTracks(SearchCriteria searchCriteria, bool isTrueSearch)
        {
            if (!BackgroundJobManager.IsProcessing(true))
            {
                // Builds the job label from the non-empty criteria. Artist "A" with title "B"
                // gives "Searching for artist \"A\" title \"B\"..", and empty criteria give
                // "Searching for..".
                string searchCriteriaString = "";
                if (!String.IsNullOrEmpty(searchCriteria.Artist))
                {
                    searchCriteriaString += (" artist \"" + searchCriteria.Artist + "\"");
                }
                if (!String.IsNullOrEmpty(searchCriteria.Title))
                {
                    searchCriteriaString += (" title \"" + searchCriteria.Title + "\"");
                }
                if (!String.IsNullOrEmpty(searchCriteria.Label))
                {
                    searchCriteriaString += (" label \"" + searchCriteria.Label + "\"");
                }

                LogWriter.Debug("Start TrackSearch()");
                // Returns true once the job is queued, not when the search completes. Results
                // arrive through progress events.
                BackgroundJobManager.StartJob(
                    delegate { this.BackgroundTrackSearch(searchCriteria, isTrueSearch); },
                    "Searching for" + searchCriteriaString + "..");
                return true;
            }
            return false;
        }

		/// <summary>
		/// Checks exchange-rate age only when data access is initialised. Rates count as stale once
		/// the last refresh plus the threshold days is at or before now. With a 7-day threshold, a
		/// refresh 7 or more days ago warns. DateTime.MinValue marks rates that were never
		/// refreshed and selects the second message.
		/// </summary>
		public void StartupChecks()
		{
            if (DataAccessManager.IsInitialised)
            {
                var lastRefresh = CurrencyManager.ExchangeRatesLastRefreshed(_appSettings.CurrencyCode);
                LogWriter.Info("Exchange Rates Last Refreshed [" + lastRefresh + "]");
                if (lastRefresh.AddDays(ExchangeRateStaleThesholdDays) <= DateTime.Now)
                {
                    if (lastRefresh != DateTime.MinValue)
                    {
                        RaiseShowMessageEvent("Warning",
                            "The exchange rates for your currency have not " +
                            "been refreshed since " + lastRefresh.ToLongDateString()
                            + " and need to be refreshed. The older your exchange " +
                            "rates become the more inaccurate prices may be.\n\n" +
                            "If this problem continues please contact support at " +
                            "support@musicstore.example",
                        MessageType.Exclamation, MessageButtons.Ok);
                    }
                    else
                    {
                        RaiseShowMessageEvent("Warning",
                            "The exchange rates for your currency have not " +
                            "yet been refreshed and need to be refreshed. The " +
                            "older your exchange rates become the more inaccurate " +
                            "prices may be.\n\nIf this problem continues please " +
                            "contact support at support@musicstore.example",
                        MessageType.Exclamation, MessageButtons.Ok);
                    }
                }
            }

            LogWriter.Debug("StartupChecks finished");
		}
		
		internal void RaisePreloadsChangedEvent()
		{
			// Each raiser checks for subscribers first, so raising with no handler attached does
			// nothing.
			if (PreloadsChangedEvent != null)
			{
				PreloadsChangedEvent();
			}
		}

		internal void RaiseOpenWebDialogEvent(WebDialogSpec webDialogSpec)
		{
			if (OpenWebDialogEvent != null)
			{
				OpenWebDialogEvent(webDialogSpec);
			}
		}

		internal void RaiseShowNotificationMessageEvent(NotificationMessage messageType, String message)
		{
			if (ShowNotificationMessageEvent != null)
			{
				ShowNotificationMessageEvent(messageType, message);
			}
		}

		/// <summary>
		/// With no handler attached this reports Cancel, so callers see an unanswered prompt as
		/// cancelled.
		/// </summary>
		internal MessageResult RaiseShowMessageEvent(String title, String message, MessageType messageType,
		                                               MessageButtons messageButtons)
		{
            if (ShowMessageEvent != null)
            {
                return ShowMessageEvent(
                    title, message, messageType, messageButtons);
            }
            return MessageResult.Cancel;
		}
		
        /// <summary>
        /// Runs on the background job thread. For each searchable datasource it fetches, re-matches
        /// against the criteria, removes listened tracks, caps against MaxSearchResults, pushes
        /// into the playlist and reports progress. It stops early on a full playlist, a reached
        /// result cap or a pending stop. Only a stop requested while still under the cap counts as
        /// cancelled.
        /// </summary>
        private void BackgroundTrackSearch(SearchCriteria searchCriteria, bool isTrueSearch)
		{
            bool jobCancelled = false;

			// The datasource list is fetched again below for iterating. This count only sizes the
			// per-datasource progress share.
			int totalSearchableSources = _datasourceManager.GetRegisteredDatasourcesForSearching().Count;
			int freshTracksCount = 0;
            int updatedTracksCount = 0;
            int skippedTracksCount = 0;
			
			if(totalSearchableSources > 0)
			{
                double percentProgressOfJob = 0;
                // Each datasource is worth an equal slice of 100: with 4 datasources each adds 25,
                // giving 25, 50, 75 and 100.
                double percentageOfJobPerDatasource = ((double)100 / totalSearchableSources);
                var datasourcesToCheck = _datasourceManager.GetRegisteredDatasourcesForSearching();
                int currentDatasourceIndex = 0;
				
				foreach(TrackDatasource datasource in datasourcesToCheck)
				{
                    currentDatasourceIndex++;
                    // The playlist size is checked before each datasource. When full, it reports
                    // the limit, forces progress to 100 and leaves the loop. jobCancelled stays
                    // false, so this ends as a finished search.
                    if (_playlistManager.GetTrackList().Count >= MaxTracklistItems)
                    {
                        ReportMaxTracksLimitReached(TrackListType.Playlist);
                        RaiseSearchTracksProgressEvent(100, 0);
                        break;
                    }

                    List<DLL_Track> freshTracks = new List<DLL_Track>();

                    try
                    {
                        // A ContentFetchException leaves the empty list in place, so that
                        // datasource contributes nothing and the loop moves on. Other exceptions
                        // are not caught here.
                        freshTracks = datasource.SearchTrackData(searchCriteria);
                    }
                    catch (ContentFetchException)
                    {
                    }
					
					// refine results further further perform filtering - the initial
					// filtering will have been done in the datasource class
					
					// perform this to refine things so they're same as search criteria
					List<DLL_Track> refinedTracks = new List<DLL_Track>();
					// Keeps only the tracks that TrackComparisonManager.MatchesSearch accepts
					// against the same criteria.
					foreach(DLL_Track track in freshTracks)
					{
						if (APICommon.TrackComparison.TrackComparisonManager
							.MatchesSearch(searchCriteria, track))
						{
							refinedTracks.Add(track);
						}
					}
					freshTracks = refinedTracks;
					
					// perform removal of tracks in listening history
					var listenedTracksResult = this.RemoveOrMarkTracksInListeningHistory(
						freshTracks, false);
					// Tracks already in listening history are dropped (the false argument) and
					// their count is added to the skipped total.
					freshTracks = listenedTracksResult.TracksAfterProcessing;
					skippedTracksCount += listenedTracksResult.NoOfTracksListened;
					
					// don't allow results to push track list over the search results limit
					while(freshTracksCount + freshTracks.Count > MaxSearchResults)
                    {
                        freshTracks.Remove(freshTracks[freshTracks.Count - 1]);
					}
		
					
					// push results into track list
					if(freshTracks.Count > 0)
					{
                        // Only tracks actually added raise freshTracksCount. Updated tracks are
                        // counted separately and do not consume the result cap.
                        var combineResult = PushTracksToPlaylist(freshTracks);

                        freshTracksCount += combineResult.TracksAdded.Count;
                        updatedTracksCount += combineResult.TracksUpdated.Count;
					}
					
					// if the track list has reached its limit stop processing now
					// this covers the case of where a track list 'page' has filled
					// up leaving space for another page but none of the datasources
					// have any results to fill that space.
					if (freshTracksCount >= ApplicationLogic.MaxSearchResults)
					{
						// Reaching the cap requests a stop. The StopIsPending check below then
						// breaks the loop, but because the count is not under the cap this is not
						// treated as a cancel.
						BackgroundJobManager.MarkToStop();
					}
					
                    // The accumulated share is truncated to int when raised, and freshTracksCount
                    // is sent alongside it.
                    percentProgressOfJob += percentageOfJobPerDatasource;

                    RaiseSearchTracksProgressEvent(
						(int)percentProgressOfJob, freshTracksCount);

                    // Updates the job frame with the share of datasources done so far, using the
                    // 1-based index against the list count.
                    RaiseJobFrameUpdateEvent(null, JobProgressHelper.CalculatePercentCompleteForCurrentTask(
                        datasourcesToCheck.Count(), currentDatasourceIndex), JobActionResult.Success, true);

					// A pending stop ends the loop either way. jobCancelled is set only when fewer
					// than MaxSearchResults tracks were added, which separates a user stop from
					// the cap stop above.
					if(BackgroundJobManager.StopIsPending())
					{
                        if (freshTracksCount < ApplicationLogic.MaxSearchResults)
                        {
                            jobCancelled = true;
                        }
                        RaiseSearchTracksProgressEvent(100, 0);
						break;
					}
				}
			}
			else
			{
				// progress bar trailing for blips
				RaiseSearchTracksProgressEvent(100, 0);
			}

            // Reports the added, updated and skipped totals. The last two counts are always 0 for
            // a search.
            NotifyUserOfTrackFetchResult(freshTracksCount, updatedTracksCount, skippedTracksCount, 0, 0);

			// The job is finished before the analytics event is sent.
			FinishBackgroundJob();
			LogWriter.Debug("Finished TrackSearch()");
            // Four outcomes are possible, from search versus get and cancelled versus finished,
            // and each sends its own event.
            if (jobCancelled)
            {
                if (isTrueSearch)
                {
                    AppClient.SendEvent(Event.SearchCancelled, null);
                }
                else
                {
                    AppClient.SendEvent(Event.GetCancelled, null);
                }
            }
            else
            {
                if (isTrueSearch)
                {
                    AppClient.SendEvent(Event.SearchFinished, null);
                }
                else
                {
                    AppClient.SendEvent(Event.GetFinished, null);
                }
            }
		}

        /// <summary>
        /// Refreshes for the current currency without forcing, leaving CurrencyManager to decide
        /// whether a refresh is due.
        /// </summary>
        public void RefreshExchangeRates()
        {
            CurrencyManager.RefreshExchangeRates(
                _appSettings.CurrencyCode, /*force*/false);
        }

	    /// <summary>
	    /// Pushes the stored country code onto every datasource through the datasource manager.
	    /// </summary>
	    public void SetupGeoLocation()
	    {
	        _datasourceManager.SetGeoLocationOnDatasources(
	            _appSettings.GeoLocationCountryCode);
	    }

		/// <summary>
		/// When a proxy is enabled, it normalises the address to carry an http scheme and writes it
		/// back into the settings. It builds the proxy, adds credentials only for a non-empty
		/// username, and applies the same proxy to ContentFetcher and ApiUtils. When disabled, both
		/// are given null.
		/// </summary>
		public void SetupProxy()
		{
			if (_appSettings.UseProxy)
			{
				try
				{
                    _appSettings.ProxyAddress =
                        StringHelper.EnsureUrlHasHttpProtocol(_appSettings.ProxyAddress);
					// The false argument means local addresses are not bypassed. A malformed
					// address makes the Uri constructor throw before either SetProxy call runs,
					// and the catch below logs it.
					WebProxy webProxy = new WebProxy(
						new Uri(_appSettings.ProxyAddress), false);
					
					LogWriter.Info("Setting proxy URL["
						+ _appSettings.ProxyAddress + "]");
					
					// set up proxy authentication if a username has been provided
					if (_appSettings.ProxyUsername != null
					    && !_appSettings.ProxyUsername.Equals(""))
					{
						webProxy.Credentials =
                            new NetworkCredential(_appSettings.ProxyUsername,
							                       _appSettings.ProxyPassword);
						// The logged password is a row of asterisks as long as the real one, so
						// its length is logged but not its text.
						LogWriter.Info("Adding credentials to proxy Username["
						               + _appSettings.ProxyUsername
						               + "] Password["
						               + new string('*', _appSettings.ProxyPassword.Length) + "]");
					}
					ContentFetcher.SetProxy(webProxy);
                    ApiUtils.SetProxy(webProxy);
				}
				catch (Exception ex)
				{
					LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex,
						"Failed setting up proxy for address["
						+ _appSettings.ProxyAddress + "]", /*HandlerMessageSafeToDisplayToUser*/false));
				}
			}
			else
			{
				ContentFetcher.SetProxy(null);
                ApiUtils.SetProxy(null);
			}
		}

        /// <summary>
        /// Returns a cover path or null. With no CoverURL it returns null at once. Otherwise it
        /// ensures the cover directory exists and reuses a file with the same base name under any
        /// extension. Only when none is found does it ask the datasource manager to download to
        /// that path. Any exception is logged as a warning and gives null.
        /// </summary>
        public string DownloadCoverArt(DLL_Track track)
        {
            if (!String.IsNullOrEmpty(track.CoverURL))
            {
                try
                {
                    if (! Utils.EnsureDirectoryExists(_envSettings.CoverArtDirectory))
                    {
                        return null;
                    }
                    string coverFilepath = Path.Combine(
                        _envSettings.CoverArtDirectory, StringHelper.MakeCoverArtFilename(track));

                    // Looks up the same base path with other extensions, so a cover saved earlier
                    // in another image format is reused instead of downloaded again.
                    string existingCoverArt = Utils.FindCoverArtFileUsingDifferentExtentions(coverFilepath);

                    if (!String.IsNullOrEmpty(existingCoverArt))
                    {
                        return existingCoverArt;
                    }
                    else
                    {
                        return _datasourceManager.DownloadCoverArt(track, coverFilepath);
                    }
                }
                catch (Exception)
                {
                    LogWriter.Warn(string.Format(
                        "Failed downloading cover art for [{0}][{1}] from [{2}]",
                        track.Artist, track.Title, track.CoverURL));
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Downloads from the given URL into the track's usual cover path without looking for an
        /// existing file. Failures are logged and give null.
        /// </summary>
        public string DownloadCoverArtFromURL(DLL_Track track, String overrideUrl)
        {
            try
            {
                if (! Utils.EnsureDirectoryExists(_envSettings.CoverArtDirectory))
                {
                    return null;
                }
                string coverFilepath = Path.Combine(
                    _envSettings.CoverArtDirectory, StringHelper.MakeCoverArtFilename(track));
                return ContentFetcher.DownloadCoverArtFromURL(
                    overrideUrl, coverFilepath);
            }
            catch (Exception ex)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex,
                    "Failed downloading cover art from specific URL[" + overrideUrl + "]",
                    /*HandlerMessageSafeToDisplayToUser*/false));
                return null;
            }
        }

        /// <summary>
        /// Returns the what's-new file text or "". The file is read when checkVersion is false,
        /// when no last version is stored, or when the current version is greater than the stored
        /// one. A first run with checkVersion true always gives "". For example, a stored "1.2"
        /// with current version 1.3 loads the file. A missing file also gives "".
        /// </summary>
        public string GetWhatsNewText(bool hasApplicationRunBefore, bool checkVersion)
		{
			// this text is returned
			String whatsNewText = "";
			
			// has version changed?
			var versionUsed = GetCodeVersion();
			
			LogWriter.Debug("Checking whether current version [" + versionUsed +"] is an update");

            if (checkVersion && !hasApplicationRunBefore)
            {
                LogWriter.Debug("Application hasn't been run before so cannot be an update");
            }
			else if ((checkVersion == false)
			         || (_appSettings.LastActiveVersion == null)
			         || (_appSettings.LastActiveVersion.Equals(""))
			         || ((versionUsed.CompareTo(StringHelper.ConvertVersionString(_appSettings.LastActiveVersion))) > 0))
			{
				// this will be true if the version requested outweighs the
				// version last active and so they are behind with updates

				if (checkVersion)
				{
                    LogWriter.Debug("Version is an update so trying to get what news text from file [" + ConfigurationHelper.WhatsNewFilePath + "]");
				}
				
				// try open the what's new file
                if (File.Exists(ConfigurationHelper.WhatsNewFilePath))
				{
					LogWriter.Debug("File exists so attempting to load");
                    whatsNewText = StringHelper.LoadFileIntoString(ConfigurationHelper.WhatsNewFilePath);
				}
				else
				{
					LogWriter.Debug("File DOESNT exist so skipping load");
				}
			}
			else
			{
				LogWriter.Debug("Version is NOT an update");
			}

            // Runs on every path, so the version is recorded even when no text was shown. A second
            // call in the same run then sees no update.
            _appSettings.PreviousVersion = _appSettings.LastActiveVersion;
			_appSettings.LastActiveVersion = versionUsed.ToString();
			
			SaveApplicationSettings();
			
			return whatsNewText;
		}
		
		public bool HasApplicationRunBefore()
		{
			return _appSettings.bApplicationHasRunBefore;
		}

		/// <summary>
		/// The lists are reloaded from storage in the new order, keeping any view shown.
		/// </summary>
		public void SortTracklistsBy(string sortKey)
		{
			// The new key is stored and saved before the reload. The reload keeps the current view
			// when one is displayed, otherwise it reloads the full lists.
			_appSettings.sSortKey = sortKey;
			SaveApplicationSettings();

			if (TrackListsAreDisplayingView())
			{
				LoadViewOfTrackListData(_musicFileTypeInView);
			}
			else
			{
				LoadTrackListData();
			}
		}

		public void SortTracklistsByOrder(string sortOrder)
		{
			// Stores and saves the sort order, then reloads in the same way as SortTracklistsBy.
			_appSettings.sSortOrder = sortOrder;
			SaveApplicationSettings();

			if (TrackListsAreDisplayingView())
			{
				LoadViewOfTrackListData(_musicFileTypeInView);
			}
			else
			{
				LoadTrackListData();
			}
		}

		public string GetCurrentTracklistSortKey()
		{
			return _appSettings.sSortKey;
		}
		
		public string GetCurrentTracklistSortOrder()
		{
			return _appSettings.sSortOrder;
		}

        public bool StorageMigrationRequired()
        {
            return _storageMigrator.MigrationRequired();
        }

        /// <summary>
        /// Starts MigrateStorage as a background job only when no job is running. Otherwise it just
        /// logs that the manager is busy.
        /// </summary>
        public void StartBackgroundMigrateStorage()
        {
            if (!BackgroundJobManager.IsProcessing(true))
            {
                BackgroundJobManager.StartJob(new ThreadStart(this.MigrateStorage), "Migrating..");
            }
            else
            {
                LogWriter.Debug("Background Job Manager reports BUSY");
            }
        }

        /// <summary>
        /// Splits 100 evenly across the migrator's steps: 20 steps gives 5 per step, which
        /// MigrateStorageProgressUpdate accumulates. After migrating, it finishes the job and then
        /// reloads settings, fetch times, suppressed genres, datasource settings, filters and
        /// tracklists, because migration rewrote the stored data they came from.
        /// </summary>
        private void MigrateStorage()
        {
            // establish step values for foreground job progress
            _foregoundJobProgressBarStep =
                100d / _storageMigrator.GetTotalMigrationSteps();

            // migrate storage
            LogWriter.Debug("Starting storage migration");
            _storageMigrator.MigrateStorage();
            LogWriter.Debug("Finished storage migration");
            FinishBackgroundJob();

            // now reload all data
            LogWriter.Debug("Reloading settings");
            _appSettings = _dataAccessManager.LoadApplicationSettings();
            _datasourceManager.ReloadLastFetchTimes();
            _datasourceManager.ReloadSupressedGenres();
            _datasourceManager.ReloadDatasourceSettings();
            _filterManager.ReloadFilters();
            LogWriter.Debug("Reloading tracklists");
            LoadTrackListData();
        }

        /// <summary>
        /// Replaces every filter with the given list, passing true, the same flag RemoveAllFilters
        /// exposes as recordForAutoSync. It does not persist and makes no room check, unlike
        /// AddFilter and AddFilters. PersistFilters saves separately.
        /// </summary>
        public void SetFilters(List<TrackFilter> filters)
        {
            _filterManager.RemoveFilters(true);
            _filterManager.AddFilters(filters, true);
        }

        internal FilterManager GetFilterManager()
        {
            return _filterManager;
        }

		public void PersistFilters()
		{
			_filterManager.Persist();
		}

		/// <summary>
		/// Works out the difference by Equals. For old {A, B} and new {B, C}, only A is removed and
		/// only C added, and B is left untouched. Removal runs first, so AddFilters checks room
		/// against the reduced set. A new filter listed twice and absent from the old set is added
		/// twice.
		/// </summary>
		public void RebuildFilters(List<TrackFilter> newFilters)
		{
			LogWriter.Debug("RebuildFilters Count[" + newFilters.Count + "]");
			
            var oldFilters = _filterManager.GetFilters().ToList();
			
			List<TrackFilter> filtersToRemove = new List<TrackFilter>();
			List<TrackFilter> filtersToAdd = new List<TrackFilter>();
			
            // workout which filters to remove
			foreach (TrackFilter oldFilter in oldFilters)
			{
				bool found = false;
                foreach (var newFilter in newFilters)
				{
					if (oldFilter.Equals(newFilter))
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					filtersToRemove.Add(oldFilter);
				}
			}
			
            // workout which filters to add
			foreach (TrackFilter newFilter in newFilters)
			{
                bool found = false;
				foreach (var oldFilter in oldFilters)
                {
                    if (oldFilter.Equals(newFilter))
                    {
                        found = true;
                        break;
                    }
                }
				if (!found)
				{
					filtersToAdd.Add(newFilter);
				}
			}
			
			if (filtersToRemove.Count > 0)
			{
				RemoveFilters(filtersToRemove);
			}
			
			if (filtersToAdd.Count > 0)
			{
				AddFilters(filtersToAdd);
			}
		}

        /// <summary>
        /// Adds the step size times the steps just completed to the running total. The total is
        /// truncated to int for the GUI, so 5 per step after 3 steps shows 15.
        /// </summary>
        public void MigrateStorageProgressUpdate(int stepsCompleted)
        {
            // increase foreground job progress bar
            _foregroundJobProgress = _foregroundJobProgress + (_foregoundJobProgressBarStep * stepsCompleted);

            BackgroundJobManager.UpdateGUIForJobState("Migrating..", (int)_foregroundJobProgress, false);
        }

        internal void RaiseSearchTracksProgressEvent(
			int progress, int newTrackCount)
        {
            if (SearchTracksProgressEvent != null)
            {
                SearchTracksProgressEvent(progress, newTrackCount);
            }
        }

        /// <summary>
        /// Static, so it raises the static UpdateJobLabelEvent without needing an instance.
        /// </summary>
        internal static void RaiseUpdateJobLabelEvent(String message)
        {
            if (UpdateJobLabelEvent != null)
            {
                UpdateJobLabelEvent(message);
            }
        }

		/// <summary>
		/// Adds the three handlers to the filter manager's events. Each call adds them again, so
		/// binding twice delivers every event twice.
		/// </summary>
		public void BindGUIFilterHandlers(Core.FilterManager.FilterStartEventHandler filterStartHandler, Core.FilterManager.FilterProgressEventHandler filterProgressHandler, Core.FilterManager.FilterFinishedEventHandler filterFinishedHandler)
		{
            _filterManager.FilterStartEvent += filterStartHandler;
            _filterManager.FilterProgressEvent += filterProgressHandler;
            _filterManager.FilterFinishedEvent += filterFinishedHandler;
		}
		
		public DLL_Settings GetApplicationSettings()
		{
			return _appSettings;
		}
		
		public List<TrackFilter> GetFilters()
		{
            return _filterManager.GetFilters();
		}
		
		/// <summary>
		/// By default the removal is recorded for auto-sync, and nothing is persisted here.
		/// </summary>
		public void RemoveAllFilters(bool recordForAutoSync = true)
		{
            _filterManager.RemoveFilters(recordForAutoSync);
		}
		
		public bool AddFilter(TrackFilter filterToAdd)
		{
            // A false result from the manager is reported as the filter limit being reached. The
            // filters are persisted only when the add succeeds.
            if (_filterManager.AddFilter(filterToAdd, true))
            {
				_filterManager.Persist();
				return true;
			}
            else
            {
                RaiseMaxFiltersReachedMessage();
                return false;
            }
		}

        /// <summary>
        /// Takes the tracks the new filter fails off the playlist, then adds the filter, as the
        /// playlist manager does both.
        /// </summary>
        public bool AddFilterAndFilterPlaylist(TrackFilter filterToAdd)
        {
            // On success it persists, recounts the skip buffer because the playlist's contents
            // changed, and tells listeners the playlist changed. A false result is treated as the
            // filter limit being reached.
            if (_playlistManager.FilterListThenAddFilter(_filterManager, filterToAdd))
            {
                _filterManager.Persist();
                RecalculatePlaylistSkipBuffer();
                RaisePlaylistChangedEvent();
                return true;
            }

            RaiseMaxFiltersReachedMessage();
            return false;
        }

        /// <summary>
        /// Shows an error naming MaxFilters.
        /// </summary>
        private void RaiseMaxFiltersReachedMessage()
        {
            RaiseShowMessageEvent("Filters",
                "Can't add any more filters, the maximum of " + MaxFilters + " has been reached",
                MessageType.Error, MessageButtons.Ok);
        }

		/// <summary>
		/// All or nothing: if the manager has no room for the whole batch, none are added and the
		/// limit message is shown.
		/// </summary>
		public void AddFilters(List<TrackFilter> filtersToAdd)
		{
			LogWriter.Debug("AddFilters Count[" + filtersToAdd.Count + "]");

            if (_filterManager.IsRoomForNewFilters(filtersToAdd.Count))
            {
                _filterManager.AddFilters(filtersToAdd, true);
                _filterManager.Persist();
                return;
            }

            RaiseMaxFiltersReachedMessage();
		}
		
		/// <summary>
		/// Removes the given filters, recorded for auto-sync, then persists.
		/// </summary>
		public void RemoveFilters(List<TrackFilter> filtersToRemove)
		{
            _filterManager.RemoveFilters(filtersToRemove, true);
			_filterManager.Persist();
		}
		
		public SerializableDictionary<string,SerializableDictionary<string,bool>> GetSupressedGenresState()
		{
			return _datasourceManager.GetSupressedGenres();
		}
		
		/// <summary>
		/// Wraps both dictionaries into one settings object, applies it to the datasources and then
		/// records the same object for auto-sync.
		/// </summary>
		public void SetDatasourceUserSettings(
				SerializableDictionary<string,SerializableDictionary<string,bool>> datasourceSettings,
				SerializableDictionary<string,SerializableDictionary<string,bool>> supressedGenresStates)
		{
			// Setup datasource user settings
			var datasourceUserSettings = new DatasourceUserSettings()
			{
				DatasourceSettings = datasourceSettings,
				SuppressedGenres = supressedGenresStates
			};
			
            _datasourceManager.SetDatasourceUserSettings(datasourceUserSettings);

            AutoSyncManager.RecordDatasourceUserSettingsChanged(datasourceUserSettings);
		}

		public SerializableDictionary<string, SerializableDictionary<string,bool>> GetDatasourceSettings()
		{
			return _datasourceManager.GetDatasourceSettings();
		}

		/// <summary>
		/// Lists datasources registered for get-latest, keyed by name with the label as value,
		/// sorted by name.
		/// </summary>
		public SortedDictionary<string, string> GetAvailableDatasourceNames()
		{
			SortedDictionary<string, string>  datasourceNames =
				new SortedDictionary<string, string>();
			
			foreach (TrackDatasource ds in
			         _datasourceManager.GetRegisteredDatasourcesForGetLatest())
			{
                datasourceNames.Add(ds.GetName(), ds.GetLabel());
			}
			return datasourceNames;
		}

		public List<TrackDatasource> GetAllDatasources()
		{
			return _datasourceManager.GetAllRegisteredDatasources();
		}

		public List<TrackDatasource> GetFindFriendlyDatasources()
		{
			// Keeps only datasources whose FindFriendly flag is set.
			return _datasourceManager.GetAllRegisteredDatasources().Where(ds => ds.FindFriendly).ToList();
		}

		public List<string> GetDatasourceLabelsForSearching()
		{
			return _datasourceManager.GetRegisteredDatasourcesForSearching().Select(ds => ds.GetLabel()).ToList();
		}

		/// <summary>
		/// Collects normalised genre keys across the named datasources, each key once, and sorts
		/// them. Unknown names are skipped.
		/// </summary>
		public List<string> GetAvailableGenresForSpecifiedDatasources(List<string> datasourceNames)
		{
			List<string> availableGenres = new List<string>();
			foreach (string datasourceName in datasourceNames)
			{
				var datasource = _datasourceManager.GetRegisteredDatasourceByName(datasourceName);
                if (datasource != null)
                {
                    foreach (KeyValuePair<string, string> genreKvp in datasource.GetAllGenres())
                    {
                        string genre = GenreManager.GetNormalisedGenreKey(genreKvp.Key);
                        if (!availableGenres.Contains(genre))
                        {
                            availableGenres.Add(genre);
                        }
                    }
                }
			}
			availableGenres.Sort();
			return availableGenres;
		}

	    /// <summary>
	    /// Maps genre keys to values across every registered datasource. When two datasources share
	    /// a key, the first one met keeps its value.
	    /// </summary>
	    internal Dictionary<string, string> GetAvailableGenreDataForAllDatasources()
	    {
            var availableGenreData = new Dictionary<string, string>();
	        foreach (var datasource in _datasourceManager.GetAllRegisteredDatasources())
	        {
	            if (datasource != null)
	            {
	                foreach (var genreKvp in datasource.GetAllGenres())
	                {
	                    if (!availableGenreData.ContainsKey(genreKvp.Key))
	                    {
	                        availableGenreData.Add(genreKvp.Key, genreKvp.Value);
	                    }
	                }
	            }
	        }
	        return availableGenreData;
	    }

		/// <summary>
		/// A datasource appears only if it has at least one active genre, so one with no active
		/// genres is left out.
		/// </summary>
		public SortedDictionary<string, List<string>> GetSelectedDatasourcesAndGenres()
		{
			SortedDictionary<string, List<string>> selectedOptions = new SortedDictionary<string, List<string>>();
			foreach (TrackDatasource datasource in
			         _datasourceManager.GetRegisteredDatasourcesForGetLatest())
			{
				List<string> activeGenres = datasource.GetActiveGenres();
				if (activeGenres.Count > 0)
				{
					selectedOptions.Add(datasource.GetName(), activeGenres);
				}
			}
			return selectedOptions;
		}
		
		/// <summary>
		/// The "Month" entry uses OptimiseAppEveryNoOfDays as its day count, not a fixed 30.
		/// </summary>
		public Dictionary<string, TimeSpan> GetInitialFetchTimespanOptions()
		{
            return new Dictionary<string, TimeSpan>() {
					{ "Day", new TimeSpan(1, 0, 0, 0) },
					{ "4 Days", new TimeSpan(4, 0, 0, 0) },
					{ "Week", new TimeSpan(7, 0, 0, 0) },
				    { "2 Weeks", new TimeSpan(14, 0, 0, 0) },
					{ "Month",  new TimeSpan(ApplicationLogic.OptimiseAppEveryNoOfDays, 0, 0, 0) }
				};
		}

		/// <summary>
		/// Keys are display labels and values are the stored format codes that
		/// SetPreferredMusicFormat receives.
		/// </summary>
		public Dictionary<string, string> GetRecordingQualityOptions()
		{
			return new Dictionary<string, string>()
			{
				{"Lossy (mp3)", "lossy"},
				{"Lossless (aiff wav)", "lossless"}
			};
		}

		/// <summary>
		/// Converts the preference lists into suppression and enable states. A datasource/genre
		/// pair is unsuppressed only when the datasource and the denormalised genre are both
		/// preferred. Each datasource is enabled for searching or price rechecks only when it is
		/// preferred and can do that task. Both states are then applied and recorded for auto-sync.
		/// </summary>
		public void SetPreferredDatasourceGenres(List<string> preferredDatasourceNames, List<string> preferredGenreNames)
		{
			LogWriter.Debug("Setting PreferredDatasourceGenres");
			
			// we need the 'supressed' datasource/genre combos
			// which is the opposite to the 'preferredDatasource/genre' combos
			preferredGenreNames = GenreManager.GetDenormalisedGenreList(preferredGenreNames);
            
			// get whole state of which datasource/genre combos need supressing
			SerializableDictionary<string,SerializableDictionary<string,bool>> supressionStates =
				_datasourceManager.GetSupressedGenres();
		    
			// setup which datsource/genre combos need supressing based on
			// preferredDatasource/genre choices
			foreach(string datasourceName in supressionStates.Keys)
			{
				// The genre keys are copied to an array first, so values are overwritten while
				// enumerating the copy, not the live key collection.
				string[] genres =
                    new string[supressionStates[datasourceName].Keys.Count];
				supressionStates[datasourceName].Keys.CopyTo(genres, 0);
				foreach(string genreName in genres)
				{
                    // If datasource "A" and genre "house" are both preferred, A/house becomes
                    // false (shown). A/techno, and house on any datasource not preferred, become
                    // true.
                    if (preferredDatasourceNames.Contains(datasourceName)
						    && preferredGenreNames.Contains(genreName))
					{
                        supressionStates[datasourceName][genreName] = false;
					}
					else
					{
                        supressionStates[datasourceName][genreName] = true;
					}
				}
			}
			
			// get whole state of datasource settings
			SerializableDictionary<string,SerializableDictionary<string,bool>> datasourceSettings =
				_datasourceManager.GetDatasourceSettings();
			
            // setup which datasources are setup for Get Latest and Re-check Prices
            // based on which ones the user can set for preferred datasources
            foreach (string datasourceName in datasourceSettings.Keys)
            {
                LogWriter.Debug(String.Format("Setting "
                    + " UseWhenSearching and UseWhenRecheckingPrices for [{0}]",
                    datasourceName));
                TrackDatasource datasource = _datasourceManager.GetRegisteredDatasourceByName(datasourceName);
                if (datasource != null)
                {
                    if (!datasourceSettings.ContainsKey(datasourceName))
                    {
                        datasourceSettings[datasourceName] = new SerializableDictionary<string,bool>();;
                    }

                    // a datasource can be 'used when spiderring' if it is possible
                    // for Get New Tracks and having been set to as 'preferred datasource'
                    var datasourceEnabledSettings = datasourceSettings[datasourceName];
                    // A preferred datasource that cannot search still gets UseWhenSearching false.
                    datasourceEnabledSettings["UseWhenSearching"] =
                        datasource.CanSearch && preferredDatasourceNames.Contains(datasourceName);

                    // a datasource can be 'used when re-checking prices' if it is possible
                    // and having been set to as 'preferred datasource'
                    datasourceEnabledSettings["UseWhenRecheckingPrices"] =
                        datasource.CanRecheckPrices && preferredDatasourceNames.Contains(datasourceName);
                }
                else
                {
                    // A setting entry with no registered datasource is logged and left as it was.
                    LogWriter.Error(String.Format("Couldn't get datasource object for [{0}]",
                        datasourceName));
                }
            }

            SetDatasourceUserSettings(datasourceSettings, supressionStates);
		}

		public void SetPreferredMusicFormat(String format)
		{
			// Any value other than exactly "lossy" counts as lossless, so "lossless" or "Lossy"
			// sets the flag to true.
			_appSettings.bPreferredFormatIsLossless = !format.Equals("lossy");
			SaveApplicationSettings();
		}

		public void SetPreferredFetchTimespan(TimeSpan timespan)
		{
            _appSettings.DefaultFetchTimespan = timespan;
            // Whole days are truncated, so a 36-hour span gives 1.
            int dayTimespan = (int)_appSettings.DefaultFetchTimespan.TotalDays;
			
            LogWriter.Debug("Setting initial fetch days to Days[" + dayTimespan + "]");
			
            // Clears the last fetch times before setting the default days.
            _datasourceManager.ClearLastFetchTimes();
            _datasourceManager.SetDefaultFetchDays(dayTimespan);
			
			SaveApplicationSettings();
		}

		public void RecalculatePlaylistSkipBuffer()
		{
			// Stores how many unlistened tracks the current skip settings would pass over, so the
			// playlist manager can allow for them.
			_playlistManager.SetTrackSkipBufferCount(
				GetNumberOfTracksWhichWouldBeSkipped(_appSettings));
		}

		/// <summary>
		/// Counts the unlistened playlist tracks that playing next would pass over with these
		/// settings: a track by the artist of the last track played, or another mix of its title.
		/// </summary>
		private int GetNumberOfTracksWhichWouldBeSkipped(DLL_Settings settings)
		{
			int tracksSkipped = 0;
			DLL_Track lastPlayedTrack = null;
			// Walks the unlistened tracks in order. A skipped track never becomes lastPlayedTrack,
			// so a run by one artist is compared to its first track. For X1, X2, Y1 with
			// skip-by-artist on: X1 is kept, X2 is skipped and Y1 is kept, giving 1.
			foreach (DLL_Track track in _playlistManager.GetUnlistenedTracks())
			{
				// Artists match case-insensitively. An empty artist or the first track never
				// matches.
				bool sameArtist = lastPlayedTrack != null && !string.IsNullOrEmpty(track.Artist) && track.Artist.Equals(lastPlayedTrack.Artist, StringComparison.OrdinalIgnoreCase);
				// A mix match also requires the same artist. Titles are compared after removing
				// the mix and trimming, case-insensitively.
				bool mixOfSameTrack = sameArtist && StringHelper.RemoveMixFromTrackName(track.Title).Trim()
					.Equals(StringHelper.RemoveMixFromTrackName(lastPlayedTrack.Title).Trim(), StringComparison.OrdinalIgnoreCase);

				if ((settings.bMediaPlayerSkipTracksBySameArtist && sameArtist) || (settings.bMediaPlayerSkipMixesOfSameTrack && mixOfSameTrack))
				{
					tracksSkipped++;
				}
				else
				{
					lastPlayedTrack = track;
				}
			}
			return tracksSkipped;
		}
    }
}
