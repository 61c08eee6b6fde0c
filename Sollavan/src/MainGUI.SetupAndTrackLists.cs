/*
 * This part of the main window builds the embedded media player and the ApplicationLogic
 * controller, then subscribes to the controller's events and to several static events. It also
 * keeps the playlist and shortlist list views in step with the controller. Handlers that the
 * controller may raise from other threads check InvokeRequired and call themselves again on the UI
 * thread. Rows are keyed by track ID and carry their track in Tag, so a single track can be found,
 * rebuilt in place or removed. Whole-list passes then re-apply the playing highlight and the
 * listened colouring. ReturnFromRemoteGUI moves playback and the continuous-play binding back from
 * the remote window to this window's player.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using APICommon.Common;
using AxWMPLib;
using Core;
using Core.InAppMessaging;
using Timer = System.Windows.Forms.Timer;

namespace Sollavan
{
    public partial class MainGUI : Form
    {
        /// <summary>
        /// The playing row is marked by its background. Listened playlist rows are greyed by their
        /// text colour instead, so the two states never clash.
        /// </summary>
        private static readonly Color PlayingTrackBackColour = Color.LightSteelBlue;
        private static readonly Color ListenedTrackForeColour = Color.Gray;

        /// <summary>
        /// Builds the window, the player and the application logic. ApplicationLogic runs its setup
        /// in its constructor and reports each step to the splash screen through AppLoadEvent.
        /// </summary>
        public MainGUI(bool debugMode)
        {
            // The designer controls must exist before the player can be placed in
            // MediaPlayerContainer.
            InitializeComponent();
            GUIHelper.BindToGUI(this);

            // The ActiveX player is added inside BeginInit and EndInit, and its docking is set
            // while it is still initialising.
            WinMediaPlayer mediaPlayer = new WinMediaPlayer("WindowsMediaPlayer", 1);
            ((ISupportInitialize)mediaPlayer.GetPlayerObject()).BeginInit();
            MediaPlayerContainer.Controls.Add((AxWindowsMediaPlayer)mediaPlayer.GetPlayerObject());
            (mediaPlayer.GetPlayerObject() as AxWindowsMediaPlayer).Dock = DockStyle.Fill;
            ((ISupportInitialize)mediaPlayer.GetPlayerObject()).EndInit();
            _mediaPlayer = mediaPlayer;

            // The controller is constructed only after the player exists, because it takes the
            // player. HandleAppLoadEvent is passed in so that progress reaches the splash screen
            // while the constructor is still running.
            _applicationController = new ApplicationLogic(HandleAppLoadEvent, new EnvironmentSettings(), _mediaPlayer, new WinAudioService(), debugMode);

            // Player errors go straight to the controller rather than through this form.
            _mediaPlayer.ErrorEvent += _applicationController.MediaPlayerErrorHandler;
            // Continuous play starts bound to this window's player. ReturnFromRemoteGUI turns it
            // off on the remote player and back on here.
            _applicationController.SetContinuousPlay(_mediaPlayer, true);

            // Most of these handlers check InvokeRequired themselves, so the controller may raise
            // these events from any thread.
            _applicationController.TrackListClearedEvent += ApplicationControllerTrackListClearedEvent;
            _applicationController.TrackUpdatedEvent += ApplicationControllerTrackUpdatedEvent;
            _applicationController.PreloadsChangedEvent += ApplicationControllerPreloadsChangedEvent;
            _applicationController.PlaylistChangedEvent += HandleApplicationControllerPlaylistChangedEvent;
            _applicationController.FetchFinishedEvent += HandleFetchFinishedEvent;
            _applicationController.NewTrackStartedPlayingEvent += HandleNewTrackStartedPlayingEvent;
            _applicationController.OpenGetStartedWithEmailEvent += HandleOpenGetStartedWithEmailEvent;
            _applicationController.ShowMessageEvent += HandleGUIMessage;
            _applicationController.ShowNotificationMessageEvent += HandleGUINotificationMessage;
            _applicationController.OpenWebDialogEvent += HandleOpenWebDialogEvent;
            _applicationController.AccountConnectionStateChanged += UpdateAccountConnectionLabels;
            _applicationController.ThirdPartyConnectionStateChanged += UpdateShortlistBasedControls;
            _applicationController.CleanupProgressEvent += UpdateGUIForApplicationCleanupProgress;
            _applicationController.ApplicationExitEvent += UpdateGUIForApplicationExit;
            _applicationController.TrackRemovedFromPlaylistEvent += UpdateGUIForPlaylistTrackRemoved;
            _applicationController.TracksRemovedFromPlaylistEvent += UpdateGUIForPlaylistTracksRemoved;
            _applicationController.TrackRemovedFromShortlistEvent += UpdateGUIForShortlistTrackRemoved;
            _applicationController.TrackLikedEvent += UpdateGUIForTrackLiked;
            _applicationController.TracksAddedToPlaylistEvent += UpdateGUIForPlaylistTracksAdded;
            _applicationController.TracksUpdatedOnPlaylistEvent += UpdateGUIForPlaylistTracksUpdated;
            _applicationController.TracksUpdatedOnShortlistEvent += UpdateGUIForShortlistTracksUpdated;
            _applicationController.TrackUpdateProgressEvent += UpdateGUIForPlaylistTrackUpdateProgress;
            _applicationController.RecheckPricesProgressEvent += UpdateGUIForRecheckPricesProgress;
            _applicationController.PreloadProgressEvent += UpdateGUIForPreloadProgress;
            _applicationController.PreloadFinishedEvent += UpdatePreloadMenuItemStatus;
            _applicationController.UpdatePlaylistUIEvent += UpdatePlaylistGUI;
            _applicationController.UpdateShortlistUIEvent += UpdateShortlistGUI;
            _applicationController.RedrawPlaylistUIEvent += RebuildGUIPlaylist;
            _applicationController.PlayNextTrackEvent += PlayNextTrackTimerTick;
            _applicationController.NotifyUserOfUpdateEvent += NotifyUserOfUpdate;
            _applicationController.DownloadProgressEvent += UpdateGUIForDownloadUpdateProgress;
            _applicationController.DownloadCompleteEvent += DownloadUpdateFinished;
            // Each of the four calls marshals itself onto the UI thread, so this lambda can be
            // raised from a background thread.
            _applicationController.JobFrameUpdateEvent += (message, progress, actionResult, showCancelButton) =>
            {
                // Progress steps pass no message, which leaves the job's label as it is.
                if (message != null)
                    SetJobLabel(message);
                // The colour for the result is set before the new value is drawn.
                UpdateProgressBarColour(actionResult);
                UpdateProgressBar(progress);
                ShowCancelJobButton(showCancelButton);
            };
            _applicationController.BindGUIFilterHandlers(UpdateGUIForFilterStart, UpdateGUIForFilterProgress, UpdateGUIForFilterFinished);
            // These are static events, so each one holds a reference to this form for as long as
            // the handler stays subscribed.
            ApplicationLogic.UpdateJobLabelEvent += UpdateGUIJobLabel;
            ApplicationLogic.AutoSyncPollStarted += HandleAutoSyncPollStartedEvent;
            ApplicationLogic.AutoSyncPollFinished += HandleAutoSyncPollFinishedEvent;
            ApplicationLogic.AutoSyncLocalQueueChanged += HandleAutoSyncLocalQueueChanged;
            BackgroundJobManager.UpdateGUIEvent += UpdateGUIForBackgroundJob;
            BackgroundJobManager.ShowMessageEvent += HandleGUIMessage;
            ChatManager.MessagesInQueueEvent += ReportMessagesToRead;
            // Tagged tracks are passed straight to the controller; this form is not involved.
            TaggingGUI.TrackTaggedEvent += _applicationController.ProcessTaggedTrack;

            // Ticks until an auto sync catch-up gets to run, then stops; see UpdateAutoSyncImageButtonState.
            CatchUpTimer = new Timer(components) { Interval = 1000 };
            CatchUpTimer.Tick += (sender, e) =>
            {
                // While a poll is running, the timer keeps ticking once a second. It is stopped
                // before DoAutoSync so that the next tick cannot start a second catch-up.
                if (!_applicationController.AutoSyncPollInProgress())
                {
                    CatchUpTimer.Stop();
                    _applicationController.DoAutoSync();
                }
            };

            // The check box and menu states are loaded from the controller's current settings
            // before the window is first shown.
            FastListen.Checked = _applicationController.IsFastListenEnabled();
            UpdateSkipArtistLabelCheckboxState();
            UpdateShowMenuCheckedState(_applicationController.GetMusicFileTypesBeingDisplayed());
            UpdateTabHeadings();
            UpdateTrackListGUIControls();
        }

        private void HandleAppLoadEvent(ApplicationLogic l, string message)
        {
            // The controller argument is not used; only the message reaches the splash screen.
            SplashScreen.UpdateStatus(message);
        }

        /// <summary>
        /// Takes playback back from the remote window: the position and play state are read from
        /// the remote player before it is stopped, the playlist is bound to this window's player
        /// again and playback resumes at the same position.
        /// </summary>
        private void ReturnFromRemoteGUI(RemoteGUI remoteWindow)
        {
            // The position and play state are read before anything is stopped, because stopping
            // would reset them.
            double currentMediaPosition = remoteWindow.MediaPlayer.GetCurrentMediaPosition();
            bool isPlaying = remoteWindow.MediaPlayer.GetPlayState().Equals(MediaPlayerPlayState.Playing);

            if (isPlaying)
            {
                _applicationController.StopPlaylistPlaying();
            }

            // Turning continuous play off on the remote player stops it from moving on to the next
            // track once it no longer owns the playlist.
            _applicationController.SetContinuousPlay(remoteWindow.MediaPlayer, false);
            _applicationController.BindPlaylistMediaPlayer(_mediaPlayer);

            if (isPlaying)
            {
                // The saved position is applied only after playback has been restarted from the
                // playlist cursor. A paused session comes back stopped, at the cursor.
                _applicationController.PlayPlaylistFromCursor();
                _mediaPlayer.SetCurrentMediaPosition(currentMediaPosition);
            }

            // The volume is carried over whether or not the remote player was playing.
            _mediaPlayer.SetMediaVolume(remoteWindow.MediaPlayer.GetMediaVolume());
            _applicationController.SetContinuousPlay(_mediaPlayer, true);

            Visible = true;
            FastListen.Checked = _applicationController.IsFastListenEnabled();
            UpdateSkipArtistLabelCheckboxState();
            UpdatePlaylistGUI();
            UpdateTabHeadings();
            UpdateTrackListGUIControls();
        }

        #region Application logic event handling

        private void ApplicationControllerTrackListClearedEvent(ApplicationLogic l, TrackListType type)
        {
            // Invoke runs the delegate on the UI thread and waits for it, so the caller blocks
            // until the list is cleared.
            if (InvokeRequired)
            {
                ApplicationControllerTrackListClearedEventCallback d = ApplicationControllerTrackListClearedEvent;
                Invoke(d, l, type);
            }
            else
            {
                // Any list type other than Playlist is treated as the shortlist.
                if (type == TrackListType.Playlist)
                    ClearPlaylistGUI();
                else
                    ClearShortlistGUI();
                UpdateTabHeadings();
                UpdateTrackListGUIControls();
                // The shortlist-based controls are refreshed even after a playlist clear.
                UpdateShortlistBasedControls();
            }
        }

        private void ApplicationControllerTrackUpdatedEvent(DLL_Track track, TrackListType list)
        {
            if (InvokeRequired)
            {
                ApplicationControllerTrackUpdatedEventCallback d = ApplicationControllerTrackUpdatedEvent;
                // This is the single-track form of a track update; the track is passed on as a
                // one-item list.
                Invoke(d, track, list);
            }
            else if (list == TrackListType.Playlist)
                UpdateTracksOnPlaylistGUI(new List<DLL_Track> { track });
            else
                UpdateTracksOnShortlistGUI(new List<DLL_Track> { track });
        }

        private void ApplicationControllerPreloadsChangedEvent()
        {
            if (InvokeRequired)
            {
                ApplicationControllerPreloadsChangedEventCallback d = ApplicationControllerPreloadsChangedEvent;
                Invoke(d);
            }
            else
                UpdatePreloadMenuItemStatus();
        }

        private void HandleApplicationControllerPlaylistChangedEvent()
        {
            if (InvokeRequired)
            {
                HandleApplicationControllerPlaylistChangedEventCallback d = HandleApplicationControllerPlaylistChangedEvent;
                Invoke(d);
            }
            else
            {
                UpdatePlaylistGUI();
                UpdateTabHeadings();
                UpdateTrackListGUIControls();
                UpdatePreloadMenuItemStatus();
            }
        }

        private void HandleFetchFinishedEvent(bool tracksWereAdded)
        {
            if (InvokeRequired)
            {
                HandleFetchFinishedEventCallback d = HandleFetchFinishedEvent;
                Invoke(d, tracksWereAdded);
            }
            else if (tracksWereAdded)
            {
                // New tracks land on the playlist, so that tab is brought to the front.
                TrackListTabs.SelectedTab = PlaylistTab;
                AlignPlaylistColumnsToFit();
            }
        }

        private void HandleNewTrackStartedPlayingEvent()
        {
            if (InvokeRequired)
            {
                HandleNewTrackStartedPlayingEventCallback d = HandleNewTrackStartedPlayingEvent;
                Invoke(d);
            }
            else if ((_remoteWindow == null) || !_remoteWindow.Visible)
            {
                UpdateTabHeadings();
                UpdateTrackListGUIControls();
            }
            else
                _remoteWindow.UpdateTitleBar();
        }

        private void HandleOpenGetStartedWithEmailEvent()
        {
            if (InvokeRequired)
            {
                HandleOpenGetStartedWithEmailEventCallback d = HandleOpenGetStartedWithEmailEvent;
                Invoke(d);
            }
            else
                ShowGetStartedWithEmailUI();
        }

        private void HandleAutoSyncPollStartedEvent()
        {
            if (InvokeRequired)
            {
                HandleAutoSyncPollStartedEventCallback d = HandleAutoSyncPollStartedEvent;
                Invoke(d);
            }
            else
                UpdateAutoSyncImageButtonState();
        }

        private void HandleAutoSyncPollFinishedEvent()
        {
            if (InvokeRequired)
            {
                HandleAutoSyncPollFinishedEventCallback d = HandleAutoSyncPollFinishedEvent;
                Invoke(d);
            }
            else
            {
                UpdateAutoSyncImageButtonState();
                // The local-changes icon is shown only while auto sync is active and has local
                // changes waiting.
                UpdateAutoSyncLocalChangesImageBox(_applicationController.IsAutoSyncActive() && _applicationController.AutoSyncLocalChangesExist());
            }
        }

        private void HandleAutoSyncLocalQueueChanged(Int32 count)
        {
            if (InvokeRequired)
            {
                HandleAutoSyncLocalQueueChangedCallback d = HandleAutoSyncLocalQueueChanged;
                Invoke(d, count);
            }
            else
                UpdateAutoSyncLocalChangesImageBox(_applicationController.IsAutoSyncActive() && count > 0);
        }

        private void ReportMessagesToRead(bool initialMessageLoad, Int32 messageCount)
        {
            if (InvokeRequired)
            {
                ReportMessagesToReadCallback d = ReportMessagesToRead;
                Invoke(d, initialMessageLoad, messageCount);
            }
            else
                chatToolStripMenuItem.Text = string.Format("Chat ({0})", _applicationController.GetUnreadChatMessagesCount());
        }

        #endregion

        #region Progress Bar / Buttons / Text

        private void UpdateProgressBar(int newValue)
        {
            if (InvokeRequired)
            {
                UpdateProgressBarCallback d = UpdateProgressBar;
                Invoke(d, newValue);
            }
            else
                JobProgressBar.Value = Math.Max(JobProgressBar.Minimum, Math.Min(JobProgressBar.Maximum, newValue));
        }

        private void UpdateProgressBarColour(JobActionResult actionResult)
        {
            if (InvokeRequired)
            {
                UpdateProgressBarColourCallback d = UpdateProgressBarColour;
                Invoke(d, actionResult);
            }
            else
                JobProgressBar.ForeColor = actionResult == JobActionResult.Error ? Color.Red
                    : actionResult == JobActionResult.Warning ? Color.Orange : Color.Green;
        }

        private void SetJobLabel(string text)
        {
            if (InvokeRequired)
            {
                SetJobLabelCallback d = SetJobLabel;
                Invoke(d, text);
            }
            else
                JobNameLabel.Text = text;
        }

        private void SetProgressBarMaximum(int newValue)
        {
            if (InvokeRequired)
            {
                SetProgressBarMaximumCallback d = SetProgressBarMaximum;
                Invoke(d, newValue);
            }
            else
                JobProgressBar.Maximum = newValue;
        }

        private void ShowCancelJobButton(bool show)
        {
            if (InvokeRequired)
            {
                ShowCancelJobButtonCallback d = ShowCancelJobButton;
                Invoke(d, show);
            }
            else
            {
                // Visibility and enabled state change together, so a hidden cancel button can't be
                // activated.
                CancelJobButton.Visible = show;
                CancelJobButton.Enabled = show;
            }
        }

        private void UpdateAutoSyncLocalChangesImageBox(bool areLocalChanges)
        {
            if (InvokeRequired)
            {
                UpdateAutoSyncLocalChangesImageBoxCallback d = UpdateAutoSyncLocalChangesImageBox;
                Invoke(d, areLocalChanges);
            }
            else
            {
                // The image is cleared as well as hidden when there are no local changes.
                AutoSyncLocalChangesImageBox.Image = areLocalChanges ? AutoSyncLocalChangesImage : null;
                AutoSyncLocalChangesImageBox.Visible = areLocalChanges;
            }
        }

        #endregion

        #region Track lists

        /// <summary>
        /// Rows are keyed by track ID, so a track is found in the list without walking it. The
        /// first column shows the track type icon: 0 track, 1 stems, 2 both.
        /// </summary>
        private ListViewItem BuildPlaylistItem(DLL_Track track)
        {
            // The first column's text is empty because that column shows only the icon. A track
            // with no genres shows EmptyGenreLabel. Sources are joined as "a, b". The release date
            // uses the current culture's short date.
            ListViewItem item = new ListViewItem(new[] { "", track.Title, track.Artist, track.Remixer, track.PublishingLabel,
                track.Genres.Count > 0 ? string.Join(", ", track.Genres) : ApplicationLogic.EmptyGenreLabel, track.Bpm.ToString(),
                string.Join(", ", track.Sources.Select(source => source.Source)), track.ReleaseDate.ToShortDateString() }, GetTrackTypeImageIndex(track))
                { Name = StringHelper.GetTrackID(track), Tag = track };
            // A new row starts un-highlighted; a listened track is greyed straight away.
            DeHighlightTrackListItem(item, track.Listened);
            return item;
        }

        private ListViewItem BuildShortlistItem(DLL_Track track)
        {
            ListViewItem item = new ListViewItem(new[] { "", track.Title, track.Artist, track.Remixer, track.ReleaseDate.ToShortDateString(), GetCheapestPriceText(track) },
                GetTrackTypeImageIndex(track)) { Name = StringHelper.GetTrackID(track), Tag = track };
            // Shortlist rows are never greyed, whatever their listened state.
            DeHighlightTrackListItem(item, false);
            return item;
        }

        private static int GetTrackTypeImageIndex(DLL_Track track)
        {
            // Any format starting with "stem" counts as a stem. Example: prices in "stem-lossless"
            // and "mp3" give 2; only stems give 1; no stems, or no prices at all, give 0.
            bool hasStems = track.Prices.Any(price => price.Format.StartsWith("stem"));
            bool hasTracks = track.Prices.Any(price => !price.Format.StartsWith("stem"));
            return hasStems ? (hasTracks ? 2 : 1) : 0;
        }

        /// <summary>
        /// The cheapest price in the preferred format, converted to the user's currency. A track
        /// with no price in that format shows FormatNotAvailableLabel.
        /// </summary>
        private string GetCheapestPriceText(DLL_Track track)
        {
            DLL_Settings settings = _applicationController.GetApplicationSettings();
            DatasourceManager datasourceManager = _applicationController.GetDatasourceManager();
            DLL_TrackPrice cheapest = datasourceManager.GetCheapestAccuratePrice(track, settings.bPreferredFormatIsLossless, settings.CurrencyCode, false);
            // The price string is built by the datasource that supplied the cheapest price, found
            // by that price's Source name.
            return cheapest == null ? ApplicationLogic.FormatNotAvailableLabel
                : datasourceManager.GetRegisteredDatasourceByName(cheapest.Source).BuildAccuratePriceString(cheapest, settings.bPreferredFormatIsLossless, settings.CurrencyCode);
        }

        private static void HighlightTrackListItem(ListViewItem item)
        {
            item.BackColor = PlayingTrackBackColour;
            // The text colour is reset so that a greyed, listened row reads normally while it is
            // marked as playing.
            item.ForeColor = SystemColors.WindowText;
        }

        private void DeHighlightTrackListItem(ListViewItem item, bool listened)
        {
            // A null row is ignored, so callers can pass the result of a key lookup without
            // checking it.
            if (item != null)
            {
                item.BackColor = SystemColors.Window;
                item.ForeColor = listened ? ListenedTrackForeColour : SystemColors.WindowText;
            }
        }

        private ListViewItem FindPlaylistGUIItemByTrack(DLL_Track track)
        {
            // The string indexer returns null when no row has this key. When rows share a key, it
            // returns the first one.
            return PlaylistTrackList.Items[StringHelper.GetTrackID(track)];
        }

        private void UpdateGUIPlaylistItem(string trackId, UpdateTracklistItemType updateType)
        {
            ListViewItem item = PlaylistTrackList.Items[trackId];
            if (item != null)
            {
                // Any update type other than Highlight shows the row by its listened state.
                if (updateType == UpdateTracklistItemType.Highlight)
                    HighlightTrackListItem(item);
                else
                    DeHighlightTrackListItem(item, ((DLL_Track)item.Tag).Listened);
            }
        }

        /// <summary>
        /// Marks the current playlist track and shows every other row by its listened state, then
        /// scrolls the current track into view.
        /// </summary>
        public void UpdatePlaylistGUI()
        {
            if (InvokeRequired)
            {
                UpdatePlaylistGUICallback d = UpdatePlaylistGUI;
                Invoke(d);
            }
            else
            {
                DLL_Track current = _applicationController.GetCurrentPlaylistTrack();
                // With no current track, no row matches, so every row is shown by its listened
                // state.
                ListViewItem currentItem = current == null ? null : FindPlaylistGUIItemByTrack(current);
                // BeginUpdate and EndUpdate hold off repainting until every row is recoloured.
                PlaylistTrackList.BeginUpdate();
                foreach (ListViewItem item in PlaylistTrackList.Items)
                {
                    if (item == currentItem)
                        HighlightTrackListItem(item);
                    else
                        DeHighlightTrackListItem(item, ((DLL_Track)item.Tag).Listened);
                }
                PlaylistTrackList.EndUpdate();
                // Scrolling happens after EndUpdate, once the rows have been recoloured.
                EnsurePlayingTrackIsVisible();
            }
        }

        public void UpdateShortlistGUI()
        {
            if (InvokeRequired)
            {
                UpdateShortlistGUICallback d = UpdateShortlistGUI;
                Invoke(d);
            }
            else
            {
                DLL_Track current = _applicationController.GetCurrentShortlistTrack();
                // The shortlist uses the same pass as the playlist, except that other rows are
                // never greyed.
                ListViewItem currentItem = current == null ? null : ShortlistTrackList.Items[StringHelper.GetTrackID(current)];
                ShortlistTrackList.BeginUpdate();
                foreach (ListViewItem item in ShortlistTrackList.Items)
                {
                    if (item == currentItem)
                        HighlightTrackListItem(item);
                    else
                        DeHighlightTrackListItem(item, false);
                }
                ShortlistTrackList.EndUpdate();
                EnsurePlayingTrackIsVisible();
            }
        }

        public void RebuildGUIPlaylist()
        {
            if (InvokeRequired)
            {
                RebuildGUIPlaylistCallback d = RebuildGUIPlaylist;
                Invoke(d);
            }
            else
            {
                PlaylistTrackList.BeginUpdate();
                // The rows are rebuilt from the controller's playlist, so their order matches it.
                // New rows start un-highlighted, so UpdatePlaylistGUI runs next to mark the
                // current track again.
                PlaylistTrackList.Items.Clear();
                PlaylistTrackList.Items.AddRange(_applicationController.GetPlaylistArray().Select(BuildPlaylistItem).ToArray());
                PlaylistTrackList.EndUpdate();
                UpdatePlaylistGUI();
                UpdateTabHeadings();
                UpdateTrackListGUIControls();
                AlignPlaylistColumnsToFit();
            }
        }

        public void RebuildGUIShortlist()
        {
            if (InvokeRequired)
            {
                RebuildGUIShortlistCallback d = RebuildGUIShortlist;
                Invoke(d);
            }
            else
            {
                ShortlistTrackList.BeginUpdate();
                ShortlistTrackList.Items.Clear();
                // The shortlist is rebuilt from the controller's copy in the same way, and its
                // highlight is then re-applied by UpdateShortlistGUI.
                ShortlistTrackList.Items.AddRange(_applicationController.GetShortlistArray().Select(BuildShortlistItem).ToArray());
                ShortlistTrackList.EndUpdate();
                UpdateShortlistGUI();
                UpdateTabHeadings();
                UpdateShortlistBasedControls();
                AlignShortlistColumnsToFit();
            }
        }

        private void AddTrackToShortlistGUI(DLL_Track trackToAdd)
        {
            if (InvokeRequired)
            {
                AddTrackToShortlistGUICallback d = AddTrackToShortlistGUI;
                Invoke(d, trackToAdd);
            }
            else
                ShortlistTrackList.Items.Add(BuildShortlistItem(trackToAdd));
        }

        private void AddTracksToPlaylistGUI(List<DLL_Track> tracksToAdd)
        {
            if (InvokeRequired)
            {
                AddTracksToPlaylistGUICallback d = AddTracksToPlaylistGUI;
                Invoke(d, tracksToAdd);
            }
            else
                PlaylistTrackList.Items.AddRange(tracksToAdd.Select(BuildPlaylistItem).ToArray());
        }

        private void RemoveTrackFromPlayListGUI(DLL_Track trackToRemove)
        {
            // This method does not check InvokeRequired, so it must be called on the UI thread. If
            // no row has the key, nothing is removed.
            PlaylistTrackList.Items.RemoveByKey(StringHelper.GetTrackID(trackToRemove));
        }

        /// <summary>
        /// The list is refilled with the rows that stay, in one pass, rather than removing rows
        /// one at a time.
        /// </summary>
        private void RemoveTracksFromPlayListGUI(List<DLL_Track> tracksToRemove)
        {
            // A hash set keeps each row check constant-time, so removing 100 tracks from 500 rows
            // is one pass of 500 lookups.
            HashSet<string> idsToRemove = new HashSet<string>(tracksToRemove.Select(StringHelper.GetTrackID));
            // The rows that stay keep their original order.
            ListViewItem[] itemsToKeep = PlaylistTrackList.Items.Cast<ListViewItem>().Where(item => !idsToRemove.Contains(item.Name)).ToArray();
            PlaylistTrackList.BeginUpdate();
            PlaylistTrackList.Items.Clear();
            PlaylistTrackList.Items.AddRange(itemsToKeep);
            PlaylistTrackList.EndUpdate();
        }

        private void RemoveTrackFromShortListGUI(DLL_Track trackToRemove)
        {
            ShortlistTrackList.Items.RemoveByKey(StringHelper.GetTrackID(trackToRemove));
        }

        private void UpdateTracksOnPlaylistGUI(List<DLL_Track> tracksToUpdate)
        {
            if (InvokeRequired)
            {
                UpdateTracksOnPlaylistGUICallback d = UpdateTracksOnPlaylistGUI;
                Invoke(d, tracksToUpdate);
            }
            else
            {
                foreach (DLL_Track track in tracksToUpdate)
                {
                    ListViewItem item = FindPlaylistGUIItemByTrack(track);
                    if (item != null)
                        PlaylistTrackList.Items[item.Index] = BuildPlaylistItem(track);
                }
                UpdatePlaylistGUI();
            }
        }

        private void UpdateTracksOnShortlistGUI(List<DLL_Track> tracksToUpdate)
        {
            if (InvokeRequired)
            {
                UpdateTracksOnShortlistGUICallback d = UpdateTracksOnShortlistGUI;
                Invoke(d, tracksToUpdate);
            }
            else
            {
                foreach (DLL_Track track in tracksToUpdate)
                {
                    ListViewItem item = ShortlistTrackList.Items[StringHelper.GetTrackID(track)];
                    // As with the playlist, the row is replaced in place, and UpdateShortlistGUI
                    // then re-applies the highlight.
                    if (item != null)
                        ShortlistTrackList.Items[item.Index] = BuildShortlistItem(track);
                }
                UpdateShortlistGUI();
            }
        }

        #endregion
    }
}
