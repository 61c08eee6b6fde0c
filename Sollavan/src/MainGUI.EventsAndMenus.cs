/*
 * Turns menu clicks, list double-clicks, context-menu choices and controller callbacks into calls
 * on _applicationController, then refreshes the playlist, shortlist, progress bar, tab headings
 * and menus to match. Many public UpdateGUIFor... and Handle... methods can be called off the UI
 * thread, so they check InvokeRequired and call themselves again on the UI thread through a
 * callback delegate before touching controls. Most actions that start work or open a working
 * dialog first call BackgroundJobManager.IsProcessing(true) and do nothing while it reports a job.
 * DropDownOpening handlers ask the controller for current state each time a menu opens, so checked
 * and enabled flags are never cached. The playlist remove-by context menu is rebuilt on every
 * opening from counts the controller returns, and each button's Tag carries the key that its click
 * handler passes back to the controller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using APICommon.Common;
using Core;
using Core.Analytics;
using Core.SyncLogic;
using Core.WebDialog;

namespace Sollavan
{
    public partial class MainGUI : Form
    {
        #region Profile

        /// <summary>
        /// Copies the profile name, email address and avatar from the controller into the account
        /// controls. When called off the UI thread it reruns itself through Invoke, which blocks
        /// the caller until the labels are set.
        /// </summary>
        private void UpdateAccountConnectionLabels()
        {
            if (InvokeRequired)
            {
                UpdateAccountConnectionLabelsCallback d = UpdateAccountConnectionLabels;
                Invoke(d);
            }
            else
            {
                // Both values go through CommonHelper.EmptyIfNull before they are assigned to the
                // labels.
                string userName = _applicationController.GetUserProfileFriendlyName();
                string email = _applicationController.GetUserProfileEmailAddress();
                AccountConnectionFriendlyName.Text = CommonHelper.EmptyIfNull(userName);
                AccountConnectionEmailAddress.Text = CommonHelper.EmptyIfNull(email);
                string avatarPath = _applicationController.GetUserProfileAvatar();
                // The avatar is loaded only when the path is non-empty and the file exists;
                // otherwise any previous picture is cleared.
                if (!string.IsNullOrEmpty(avatarPath) && File.Exists(avatarPath))
                {
                    FileStream fsAvatar = new FileStream(avatarPath, FileMode.Open, FileAccess.Read);
                    // Image.FromStream keeps needing its source stream, so the decoded image is
                    // copied into a new Bitmap and then disposed; the control holds only the copy,
                    // which lets the file stream be closed afterwards.
                    using (Image avatarImage = Image.FromStream(fsAvatar))
                    {
                        AccountConnectionAvatar.Image = new Bitmap(avatarImage);
                    }
                    fsAvatar.Close();
                }
                else
                {
                    AccountConnectionAvatar.Image = null;
                }
            }
        }

        #endregion

        /// <summary>
        /// Records the screen view with AppClient before opening the controller-supplied fan page
        /// URL in the browser.
        /// </summary>
        private void DiscussSollavanOnFacebookToolStripMenuItemClick(object sender, EventArgs e)
        {
            AppClient.ViewScreen(Core.Analytics.Screen.DiscussOnFacebook);
            Core.NetworkHelper.OpenURLInBrowser(_applicationController.GetFacebookSollavanFanPageUrl());
        }

        /// <summary>
        /// Plays the first selected row; its Tag is cast to DLL_Track and handed to the controller,
        /// then the playlist and the track-list controls are refreshed.
        /// </summary>
        private void PlaylistTrackListDoubleClick(object sender, EventArgs e)
        {
            if (PlaylistTrackList.SelectedItems.Count > 0)
            {
                DLL_Track track = (DLL_Track) PlaylistTrackList.SelectedItems[0].Tag;
                _applicationController.PlayFromPlaylistTrack(track);
                UpdatePlaylistGUI();
                UpdateTrackListGUIControls();
            }
            // The selection is cleared in every case, so the double-clicked row does not stay
            // highlighted once playback moves.
            PlaylistTrackList.SelectedItems.Clear();
        }

        /// <summary>
        /// Shortlist version of the playlist double-click: plays the first selected track,
        /// refreshes, then always clears the selection.
        /// </summary>
        private void ShortlistTrackListDoubleClick(object sender, EventArgs e)
        {
            if (ShortlistTrackList.SelectedItems.Count > 0)
            {
                DLL_Track track = (DLL_Track)ShortlistTrackList.SelectedItems[0].Tag;
                _applicationController.PlayFromShortlistTrack(track);
                UpdateShortlistGUI();
                UpdateTrackListGUIControls();
            }
            ShortlistTrackList.SelectedItems.Clear();
        }

        /// <summary>
        /// Columns are re-fitted on every size change, but scrolling to the playing track is
        /// skipped while the window is minimized.
        /// </summary>
        private void MainGUISizeChanged(object sender, EventArgs e)
        {
            AlignPlaylistColumnsToFit();
            AlignShortlistColumnsToFit();
            if (!WindowState.Equals(FormWindowState.Minimized))
            {

                EnsurePlayingTrackIsVisible();
            }
        }


        #region Help menu
       
        /// <summary>
        /// The report dialog opens only when no background job is running.
        /// </summary>
        private void CreateAppReportToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (!BackgroundJobManager.IsProcessing(true))
            {
                SendAppReportGUI gui = new SendAppReportGUI(_applicationController);
                gui.ShowDialog();
            }
        }

        /// <summary>
        /// Flips debugging to the opposite of the controller's current setting; the Help menu reads
        /// it back to set the check mark.
        /// </summary>
        private void DebugModeToolStripMenuItemClick(object sender, EventArgs e)
        {
            _applicationController.SetDebugging(!_applicationController.DebuggingModeEnabled());
        }

        #endregion

        /// <summary>
        /// Shows a message and returns the user's button choice. Off the UI thread, Invoke blocks
        /// the calling thread until the dialog closes, and its object result is cast back to
        /// MessageResult.
        /// </summary>
        public MessageResult HandleGUIMessage(string title, string message, MessageType messageType,
                                                   MessageButtons messageButtons)
        {
            if (InvokeRequired)
            {
                HandleGUIMessageCallback d = HandleGUIMessage;
                return (MessageResult)Invoke(d, title, message, messageType, messageButtons);
            }
            else
            {
                return GUIHelper.ShowMessageAndGetResponse(title, message, messageType, messageButtons);
            }
        }

        /// <summary>
        /// Opens a modal web dialog for the given spec on the UI thread.
        /// </summary>
        public void HandleOpenWebDialogEvent(WebDialogSpec webDialogSpec)
        {
            if (InvokeRequired)
            {
                HandleOpenDialogEventCallback d = HandleOpenWebDialogEvent;
                Invoke(d, webDialogSpec);
                // Returning after Invoke stops the calling thread from also building a dialog; the
                // UI thread run does that.
                return;
            }

            WebDialogGUI dlg = new WebDialogGUI(_applicationController, webDialogSpec);
            dlg.ShowDialog();
        }

        /// <summary>
        /// Marshals to the UI thread and shows the message as a tray balloon; the messageType
        /// argument is not used by the display.
        /// </summary>
        public void HandleGUINotificationMessage(NotificationMessage messageType, string message)
        {
            if (InvokeRequired)
            {
                HandleGUINotificationMessageCallback d = HandleGUINotificationMessage;
                Invoke(d, messageType, message);
                return;
            }

            ShowNotificationMessage(message);
        }

        /// <summary>
        /// Shows the message as a tray icon tooltip and a balloon titled "Sollavan". Any exception
        /// is caught and written to the console, so a failure never reaches the caller.
        /// </summary>
        void ShowNotificationMessage(string message)
        {
            try
            {
                // The tooltip gets a cut-down copy while the balloon gets the full text; for
                // example a 100-character message becomes a 62-character tooltip, and a
                // 40-character one is used unchanged.
                string shortMessage = message;
                if (message.Length > 63)
                {
                    shortMessage = message.Substring(0, 62);
                }
                // The icon is reloaded on every call from Resources\Sollavan.ico, resolved against
                // the current directory by Path.GetFullPath; a missing file throws into the catch
                // below.
                notifyIcon.Icon = new Icon(Path.GetFullPath(@"Resources\Sollavan.ico"));
                notifyIcon.Text = shortMessage;
                notifyIcon.Visible = true;
                notifyIcon.BalloonTipTitle = "Sollavan";
                notifyIcon.BalloonTipText = message; 
                // The argument is the balloon timeout in milliseconds.
                notifyIcon.ShowBalloonTip(100);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        #region Progress Bar / Buttons / Text

        /// <summary>
        /// Sets the job label, progress value and cancel button visibility in that order; it has no
        /// InvokeRequired check of its own.
        /// </summary>
        public void UpdateGUIForBackgroundJob(string jobMessage, int progressAmount, bool showCancelJobButton)
        {
            SetJobLabel(jobMessage);
            UpdateProgressBar(progressAmount);
            ShowCancelJobButton(showCancelJobButton);
        }

        #endregion

    
        /// <summary>
        /// Any application exit requested through this callback goes through the same
        /// ExitApplication path as the File menu's Exit item.
        /// </summary>
        public void UpdateGUIForApplicationExit()
        {
            ExitApplication();
        }

        /// <summary>
        /// Application.DoEvents lets pending window messages run, so the form can repaint while
        /// cleanup progress arrives; the bar colour is set from the result before the new value is
        /// shown.
        /// </summary>
        public void UpdateGUIForApplicationCleanupProgress(int progress, JobActionResult actionResult)
        {
            // Routine to do a progress update
            Application.DoEvents();
            UpdateProgressBarColour(actionResult);
            UpdateProgressBar(progress);
        }

        #region Playlist Track Removed Event Handling

        /// <summary>
        /// Removes one track from the playlist view on the UI thread, then refreshes the playlist
        /// display and the tab headings, which can show counts.
        /// </summary>
        public void UpdateGUIForPlaylistTrackRemoved(DLL_Track trackRemoved)
        {
            if (InvokeRequired)
            {
                UpdateGUIForPlaylistTrackRemovedCallback d = UpdateGUIForPlaylistTrackRemoved;
                Invoke(d, trackRemoved);
            }
            else
            {
                RemoveTrackFromPlayListGUI(trackRemoved);
                UpdatePlaylistGUI();
                UpdateTabHeadings();
            }
        }

        /// <summary>
        /// List version of the playlist removal callback: all rows are removed first, then the
        /// playlist and headings are refreshed once.
        /// </summary>
        public void UpdateGUIForPlaylistTracksRemoved(List<DLL_Track> tracksRemoved)
        {
            if (InvokeRequired)
            {
                UpdateGUIForPlaylistTracksRemovedCallback d = UpdateGUIForPlaylistTracksRemoved;
                Invoke(d, tracksRemoved);
            }
            else
            {
                RemoveTracksFromPlayListGUI(tracksRemoved);
                UpdatePlaylistGUI();
                UpdateTabHeadings();
            }
        }

        #endregion

        #region Shortlist Track Removed Event Handling

        /// <summary>
        /// Shortlist removal also refreshes the shortlist-dependent controls and the preload menu
        /// item, since both follow the shortlist's contents.
        /// </summary>
        public void UpdateGUIForShortlistTrackRemoved(DLL_Track trackRemoved)
        {
            if (InvokeRequired)
            {
                UpdateGUIForShortlistTrackRemovedCallback d = UpdateGUIForShortlistTrackRemoved;
                Invoke(d, trackRemoved);
            }
            else
            {
                RemoveTrackFromShortListGUI(trackRemoved);
                UpdateShortlistGUI();
                UpdateTabHeadings();
                UpdateShortlistBasedControls();
                UpdatePreloadMenuItemStatus();
            }
        }

        #endregion

        /// <summary>
        /// A null track is ignored before any thread check; otherwise the liked track is added to
        /// the shortlist view on the UI thread.
        /// </summary>
        public void UpdateGUIForTrackLiked(DLL_Track trackLiked)
        {
            if (trackLiked != null)
            {
                // Case 20822. Change liked track to add it to the shortlist
                if (InvokeRequired)
                {
                    UpdateGUIForTrackLikedCallback d = UpdateGUIForTrackLiked;
                    Invoke(d, trackLiked);
                }
                else
                {
                    // Add a track that was liked by the user, to the shortlist
                    AddTrackToShortlistGUI(trackLiked);
                    // After adding, the headings, column widths, shortlist-dependent controls and
                    // preload menu item are refreshed to include the new row.
                    UpdateTabHeadings();
                    AlignShortlistColumnsToFit();
                    UpdateShortlistBasedControls();
                    UpdatePreloadMenuItemStatus();
                }
            }
        }

        /// <summary>
        /// Price recheck progress: colour from the result first, then the value.
        /// </summary>
        public void UpdateGUIForRecheckPricesProgress(int progress, JobActionResult actionResult)
        {
            // Routine to do a progress update
            UpdateProgressBarColour(actionResult);
            UpdateProgressBar(progress);
        }

        /// <summary>
        /// Preload progress: besides colour and value, sets the job label and refreshes the preload
        /// menu item; the tracks list passed in is not read here.
        /// </summary>
        public void UpdateGUIForPreloadProgress(int progress, string text, JobActionResult actionResult, List<Core.PreloadTrack> tracks)
        {
            // Routine to do a progress update
            UpdateProgressBarColour(actionResult);
            UpdateProgressBar(progress);
            SetJobLabel(text);
            UpdatePreloadMenuItemStatus();
        }

        /// <summary>
        /// Playlist track update progress: colour from the result, then the value.
        /// </summary>
        public void UpdateGUIForPlaylistTrackUpdateProgress(int progress, JobActionResult actionResult)
        {
            // Routine to do a progress update
            UpdateProgressBarColour(actionResult);
            UpdateProgressBar(progress);
        }

        public void UpdateGUIJobLabel(string jobLabel)
        {
            SetJobLabel(jobLabel);
        }

        /// <summary>
        /// Adds the new tracks to the playlist view, updates headings and controls, then re-fits
        /// the columns to the new rows. There is no InvokeRequired check here.
        /// </summary>
        public void UpdateGUIForPlaylistTracksAdded(List<DLL_Track> tracksAdded)
        {
            AddTracksToPlaylistGUI(tracksAdded);
            UpdateTabHeadings();
            UpdateTrackListGUIControls();

            AlignPlaylistColumnsToFit();

        }

        /// <summary>
        /// Refreshes the given tracks' rows in the playlist view, then headings and controls.
        /// </summary>
        public void UpdateGUIForPlaylistTracksUpdated(List<DLL_Track> tracksUpdated)
        {
            UpdateTracksOnPlaylistGUI(tracksUpdated);
            UpdateTabHeadings();
            UpdateTrackListGUIControls();
        }

        /// <summary>
        /// Shortlist version of the tracks-updated callback.
        /// </summary>
        public void UpdateGUIForShortlistTracksUpdated(List<DLL_Track> tracksUpdated)
        {
            UpdateTracksOnShortlistGUI(tracksUpdated);
            UpdateTabHeadings();
            UpdateTrackListGUIControls();
        }

        /// <summary>
        /// The bar's maximum is set to the total track count, so later progress values are track
        /// counts: with 500 tracks, a value of 250 fills half the bar. The colour is reset to
        /// Success and the value to 0.
        /// </summary>
        public void UpdateGUIForFilterStart(int totalTrackCount)
        {
            // Routine to set the progress bar 
            SetProgressBarMaximum(totalTrackCount);
            UpdateProgressBarColour(JobActionResult.Success);
            UpdateProgressBar(0);
        }

        public void UpdateGUIForFilterProgress(int progressValue)
        {
            UpdateProgressBar(progressValue);
        }

        /// <summary>
        /// Pauses BackgroundJobManager, then returns the bar to 0 and restores a maximum of 100 for
        /// percentage-based progress after the track-count scale used by filtering.
        /// </summary>
        public void UpdateGUIForFilterFinished()
        {
            BackgroundJobManager.Pause();
            UpdateProgressBar(0);
            SetProgressBarMaximum(100);
        }

        /// <summary>
        /// Download progress only moves the bar value; colour and label are left as they are.
        /// </summary>
        private void UpdateGUIForDownloadUpdateProgress(int progressAmount)
        {
            UpdateProgressBar(progressAmount);
        }

        #region Events

        /// <summary>
        /// Help menu state is read fresh each time it opens: the debug check mark, an unread count
        /// in the chat text (three unread gives "Chat (3)"), and the chat item hidden when the
        /// controller has no chat user ID.
        /// </summary>
        private void HelpToolStripMenuItemDropDownOpening(object sender, EventArgs e)
        {
            debugModeToolStripMenuItem.Checked = _applicationController.DebuggingModeEnabled();

            chatToolStripMenuItem.Text = string.Format("Chat ({0})",_applicationController.GetUnreadChatMessagesCount());

            chatToolStripMenuItem.Visible = !string.IsNullOrEmpty(_applicationController.GetChatUserID());
        }

        /// <summary>
        /// The proxy is set up again only when the settings dialog reports a change; cancelling or
        /// closing without changes leaves it untouched.
        /// </summary>
        private void NetworkToolStripMenuItemClick(object sender, EventArgs e)
        {
            NetworkSettingsGUI gui = new NetworkSettingsGUI(_applicationController);
            gui.ShowDialog();
            if (gui.NetworkSettingsChanged)
            {
                _applicationController.SetupProxy();
            }
        }

        #endregion

        /// <summary>
        /// Clears the playlist after a Yes confirmation, and only when no background job is
        /// running.
        /// </summary>
        private void PlaylistToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (!BackgroundJobManager.IsProcessing(true))
            {
                if (GUIHelper.ShowMessageAndGetResponse("Confirm clear all", "Are you sure you want to empty your playlist?", MessageType.Question, MessageButtons.YesNo) == MessageResult.Yes)
                {
                    _applicationController.ClearPlaylist(true, true);
                }
            }
        }

        /// <summary>
        /// Clears the shortlist after a Yes confirmation, and only when no background job is
        /// running.
        /// </summary>
        private void ShortlistToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (!BackgroundJobManager.IsProcessing(true))
            {
                if (GUIHelper.ShowMessageAndGetResponse("Confirm clear all", "Are you sure you want to empty your shortlist?",
                                                            MessageType.Question, MessageButtons.YesNo) == MessageResult.Yes)
                {
                    _applicationController.ClearShortlist(true);
                }
            }
        }

        /// <summary>
        /// While the controller reports that the track lists are displaying a view, the search
        /// dialog is not opened and the controller raises its tracks-in-view message instead.
        /// </summary>
        private void SearchToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (!_applicationController.TrackListsAreDisplayingView())
            {
                SearchGUI gui = new SearchGUI(_applicationController);
                gui.ShowDialog();
            }
            else
            {
                _applicationController.RaiseTracksAreInViewMessage();
            }
        }


        /// <summary>
        /// An empty What's New text shows an information message instead of the dialog; otherwise
        /// the dialog also gets the stored previous version from the application settings.
        /// </summary>
        private void ReleaseNotesToolStripMenuItemClick(object sender, EventArgs e)
        {
            string releaseNotes = _applicationController.GetWhatsNewText(true, false);
            if (!releaseNotes.Equals(""))
            {
                WhatsNewGUI gui = new WhatsNewGUI(releaseNotes,
                                                  _applicationController.GetApplicationSettings().PreviousVersion);
                gui.ShowDialog();
            }
            else
            {
                GUIHelper.ShowMessage("Not found",
                                      "No What's New text found, wait for the next update when it should get updated.",
                                      MessageType.Information, MessageButtons.Ok);
            }
        }

        /// <summary>
        /// Records the support FAQ screen view, then opens the controller's support URL in the
        /// browser.
        /// </summary>
        private void SupportFaQsToolStripMenuItemClick(object sender, EventArgs e)
        {
            AppClient.ViewScreen(Core.Analytics.Screen.SupportFAQs);
            NetworkHelper.OpenURLInBrowser(_applicationController.GetSupportPageUrl());
        }

        #region File menu

        /// <summary>
        /// Opens the wizard without the first-use tabs.
        /// </summary>
        private void WizardToolStripMenuItemClick(object sender, EventArgs e)
        {
            ShowConfigurationWizard(false);
        }

        /// <summary>
        /// The wizard dialog is stored in _configWizardUI; after it closes, its OpenDigUIOnClose
        /// flag decides whether the dig UI is shown next.
        /// </summary>
        private void ShowConfigurationWizard(bool showFirstUseTabs)
        {
            _configWizardUI = new ConfigWizardGUI(_applicationController, showFirstUseTabs);
            _configWizardUI.ShowDialog();
            if (_configWizardUI.OpenDigUIOnClose)
            {
                ShowDigUI();
            }
        }

        private void ExitToolStripMenuItemClick(object sender, EventArgs e)
        {
            ExitApplication();
        }

        #endregion

        #region Tools menu

        /// <summary>
        /// One SyncGUI is created on first use and kept in _synchGUI for both Send and Receive, so
        /// the direction must be set before every ShowDialog. Send has no track-view check, while
        /// Receive does.
        /// </summary>
        private void SendToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (!BackgroundJobManager.IsProcessing(true))
            {
                if (_synchGUI == null)
                {
                    _synchGUI = new SyncGUI();
                }
                _synchGUI.SetDirection(SyncDirection.Send);
                _synchGUI.ShowDialog();
            }
        }

        /// <summary>
        /// Receive is refused with the controller's tracks-in-view message while the lists display
        /// a view, and is skipped while a background job runs.
        /// </summary>
        private void ReceiveToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (!_applicationController.TrackListsAreDisplayingView())
            {
                if (!BackgroundJobManager.IsProcessing(true))
                {
                    if (_synchGUI == null)
                    {
                        _synchGUI = new SyncGUI();
                    }
                    _synchGUI.SetDirection(SyncDirection.Receive);
                    _synchGUI.ShowDialog();
                }
            }
            else
            {
                _applicationController.RaiseTracksAreInViewMessage();
            }
        }

        #endregion

        #region By...

        /// <summary>
        /// The menu item and BuyShortlistButtonClick both go through PerformBuyShortlist.
        /// </summary>
        private void BuyToolStripMenuItemClick(object sender, EventArgs e)
        {
            PerformBuyShortlist();
        }

        /// <summary>
        /// A new shopping cart dialog is created for each purchase, and only when no background job
        /// is running.
        /// </summary>
        private void PerformBuyShortlist()
        {
            if(!BackgroundJobManager.IsProcessing(true))
            {
                _mainShoppingCartUI = new Sollavan.ShoppingCart.MainShoppingCartUI();
                _mainShoppingCartUI.ShowDialog();
            }
        }

        /// <summary>
        /// The Get Latest items pass a day count to the controller: 2, 7, 14, 30 or 90.
        /// </summary>
        private void GetLatestTwoDaysToolStripMenuItemClick(object sender, EventArgs e)
        {
            _applicationController.GetLatestTracks(2);
        }

        private void GetLatestOneWeekToolStripMenuItemClick(object sender, EventArgs e)
        {
            _applicationController.GetLatestTracks(7);
        }

        private void GetLatestTwoWeeksToolStripMenuItemClick(object sender, EventArgs e)
        {
            _applicationController.GetLatestTracks(14);
        }

        private void GetLatestOneMonthToolStripMenuItemClick(object sender, EventArgs e)
        {
            _applicationController.GetLatestTracks(30);
        }

        private void GetLatestThreeMonthsToolStripMenuItemClick(object sender, EventArgs e)
        {
            _applicationController.GetLatestTracks(90);
        }

        /// <summary>
        /// The followed variants use the same day counts but call GetLatestFollowedTracks.
        /// </summary>
        private void GetLatestFollowedTwoDaysToolStripMenuItemClick(object sender, EventArgs e)
        {
            _applicationController.GetLatestFollowedTracks(2);
        }

        private void GetLatestFollowedOneWeekToolStripMenuItemClick(object sender, EventArgs e)
        {
            _applicationController.GetLatestFollowedTracks(7);
        }

        private void GetLatestFollowedTwoWeeksToolStripMenuItemClick(object sender, EventArgs e)
        {
            _applicationController.GetLatestFollowedTracks(14);
        }

        private void GetLatestFollowedOneMonthToolStripMenuItemClick(object sender, EventArgs e)
        {
            _applicationController.GetLatestFollowedTracks(30);
        }

        private void GetLatestFollowedThreeMonthsToolStripMenuItemClick(object sender, EventArgs e)
        {
            _applicationController.GetLatestFollowedTracks(90);
        }

        #endregion

        private void NextArtistButtonClick(object sender, EventArgs e)
        {
            SkipToNextArtist();
        }

        /// <summary>
        /// Moves playback to the next artist only when no skip is in progress and the playlist has
        /// focus. The fast-listen timer is stopped before the selection is cleared and the track
        /// changes, and is reset only after the playlist view has been refreshed; headings and
        /// controls are updated last.
        /// </summary>
        private void SkipToNextArtist()
        {
            if (!_applicationController.IsSkippingCurrentTrack())
            {
                if (PlaylistIsFocussed())
                {
                    _applicationController.StopFastListenTimer();
                    PlaylistTrackList.SelectedItems.Clear();
                    _applicationController.PlayNextArtistPlaylistTrack();
                    UpdatePlaylistGUI();
                    _applicationController.ResetFastListenTimer();
                    UpdateTabHeadings();
                    UpdateTrackListGUIControls();
                }
            }
        }

        /// <summary>
        /// Scrolls so the item four rows before the list's cursor is made visible, clamped at 0: a
        /// cursor of 10 targets row 6, and a cursor of 2 targets row 0. The null check lets
        /// SizeChanged call this before _applicationController is set, and any exception is
        /// swallowed.
        /// </summary>
        private void EnsurePlayingTrackIsVisible()
        {
            try
            {

                if (_applicationController != null)
                {
                    if (PlaylistIsFocussed())
                    {
                        int playlistCursor = _applicationController.GetPlaylistCursor();
                        // In the playlist a cursor of 0 or less causes no scrolling; the shortlist
                        // branch has no such check.
                        if (playlistCursor > 0)
                        {
                            int visibleCursor = playlistCursor - 4;
                            if (visibleCursor < 0)
                            {
                                // case 20814. Do not allow a visible cursor less than 0
                                visibleCursor = 0;
                            }
                            if (visibleCursor > PlaylistTrackList.Items.Count)
                            {
                                visibleCursor = PlaylistTrackList.Items.Count - 1;
                            }
                            PlaylistTrackList.EnsureVisible(visibleCursor);
                        }
                    }

                    // Both branches are checked independently, so if both lists report focus, both
                    // are scrolled.
                    if (ShortlistIsFocussed())
                    {
                        int shortlistCursor = _applicationController.GetShortlistCursor();
                        int visibleCursor = shortlistCursor - 4;
                        if (visibleCursor < 0)
                        {
                            // case 20814. Do not allow a visible cursor less than 0
                            visibleCursor = 0;
                        }
                        if (visibleCursor > ShortlistTrackList.Items.Count)
                        {
                            visibleCursor = ShortlistTrackList.Items.Count - 1;
                        }
                        ShortlistTrackList.EnsureVisible(visibleCursor);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The check mark is taken from the value ToggleAutoSyncState returns, passing
        /// MessageResult.No, and the toolbar image button is then refreshed to match.
        /// </summary>
        private void AutoSyncToolStripMenuItemClick(object sender, EventArgs e)
        {
            // case 112026 - replace autosync icon with state-reflecting icon
            ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
            if (tsmi != null)
            {
                tsmi.Checked = _applicationController.ToggleAutoSyncState(MessageResult.No);
                UpdateAutoSyncImageButtonState();
            }
        }

        /// <summary>
        /// Sets the auto-sync image button on the UI thread: the in-progress image while a poll
        /// runs and the active image otherwise, with the button visible and enabled only while auto
        /// sync is active.
        /// </summary>
        private void UpdateAutoSyncImageButtonState()
        {
            if (InvokeRequired)
            {
                UpdateAutoSyncImageButtonStateCallback d = UpdateAutoSyncImageButtonState;
                Invoke(d);
            }
            else
            {
                // The catch-up timer is stopped before the button is updated and started again
                // afterwards only when the controller reports catch-up on, so it never runs with
                // catch-up off.
                if (CatchUpTimer.Enabled)
                {
                    CatchUpTimer.Stop(); // in case it's running
                }
                AutoSyncImageButton.Image = _applicationController.AutoSyncPollInProgress() ? AutoSyncInProgressImage : AutoSyncActiveImage;
                AutoSyncImageButton.Visible = _applicationController.IsAutoSyncActive();
                AutoSyncImageButton.Enabled = _applicationController.IsAutoSyncActive();
            
                // Start the catch-up timer after updating the visibility and leave it running until it gets a chance to run successfully at least once
                if (_applicationController.IsAutoSyncCatchupOn() && !CatchUpTimer.Enabled)
                {
                    CatchUpTimer.Start();
                }
            }
        }

        /// <summary>
        /// Sync Now is enabled only when auto sync is active and no poll is running; Manage Devices
        /// needs a connection to the Sollavan API.
        /// </summary>
        private void SyncToolStripMenuItemDropDownOpening(object sender, EventArgs e)
        {
            // case 110278 - about to drop the menu down so update its items
            autoSyncToolStripMenuItem.Checked = _applicationController.IsAutoSyncActive();
            syncNowToolStripMenuItem.Enabled = _applicationController.IsAutoSyncActive() && !_applicationController.AutoSyncPollInProgress();
            manageDevicesToolStripMenuItem.Enabled = _applicationController.IsConnectedToSollavanAPI(true);
        }

        /// <summary>
        /// Requests an auto-sync run from the controller.
        /// </summary>
        private void SyncNowToolStripMenuItemClick(object sender, EventArgs e)
        {
            _applicationController.DoAutoSync();
        }

        /// <summary>
        /// Tagging needs the shortlist to have focus and at least one selected row; only the first
        /// selected row is used. A Tag that is not a DLL_Track makes the 'as' cast give null, and
        /// nothing opens.
        /// </summary>
        private void TagToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (ShortlistIsFocussed() && ShortlistTrackList.SelectedItems.Count > 0)
            {
                ListViewItem lvi = ShortlistTrackList.SelectedItems[0];
                if (lvi != null)
                {
                    DLL_Track dllTrack = lvi.Tag as DLL_Track;
                    if (dllTrack != null)
                    {
                        TaggingGUI gui = new TaggingGUI(dllTrack, _applicationController);
                        gui.ShowDialog();
                    }
                }
            }
            else
            {
                // Without shortlist focus or a selection, the user is asked to select a shortlist
                // track.
                GUIHelper.ShowMessage("Tagging", "Please select a track in the shortlist to tag", MessageType.Exclamation, MessageButtons.Ok);
            }
        }

        /// <summary>
        /// Clears every loaded offline preview after a Yes confirmation; unlike the list-clearing
        /// items, this one does not check for a running background job.
        /// </summary>
        private void ClearPreloadsToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (GUIHelper.ShowMessageAndGetResponse("Confirm clear offline previews", "Are you sure you want to clear all your loaded offline previews?", MessageType.Question, MessageButtons.YesNo) == MessageResult.Yes)
            {
                _applicationController.ClearAllPreloads();
            }
        }

        private void NextLabelButtonClick(object sender, EventArgs e)
        {
            SkipToNextLabel();
        }

        /// <summary>
        /// Same steps as SkipToNextArtist, but the controller moves to the next label instead.
        /// </summary>
        private void SkipToNextLabel()
        {
            if (!_applicationController.IsSkippingCurrentTrack())
            {
                if (PlaylistIsFocussed())
                {
                    _applicationController.StopFastListenTimer();
                    PlaylistTrackList.SelectedItems.Clear();
                    _applicationController.PlayNextLabelPlaylistTrack();
                    UpdatePlaylistGUI();
                    _applicationController.ResetFastListenTimer();
                    UpdateTabHeadings();
                    UpdateTrackListGUIControls();
                }
            }
        }

        #region Account menu

        /// <summary>
        /// Connects only when the controller reports no Facebook connection.
        /// </summary>
        private void ConnectToFacebookToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (!_applicationController.IsConnectedToFacebook(true))
            {
                _applicationController.ConnectToFacebook();
            }
        }

        private void ShareSollavanOnFacebookToolStripMenuItemClick(object sender, EventArgs e)
        {
            _applicationController.ShareApplicationOnFacebook();
        }

        /// <summary>
        /// Disconnects only when the controller reports a Facebook connection.
        /// </summary>
        private void DisconnectFromFacebookToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (_applicationController.IsConnectedToFacebook(true))
            {
                _applicationController.DisconnectFromFacebook();
            }
        }

        /// <summary>
        /// Each connect item is enabled only while disconnected and its partner only while
        /// connected, so only one of each pair can be chosen; sharing needs a Facebook connection.
        /// </summary>
        private void AccountToolStripMenuItemDropDownOpening(object sender, EventArgs e)
        {
            getStartedWithEmailToolStripMenuItem.Enabled = !_applicationController.IsConnectedToEmailAccount(true);
            connectToFacebookToolStripMenuItem.Enabled = !_applicationController.IsConnectedToFacebook(true);
            shareSollavanOnFacebookToolStripMenuItem.Enabled = _applicationController.IsConnectedToFacebook(true);
            disconnectFromFacebookToolStripMenuItem.Enabled = _applicationController.IsConnectedToFacebook(true);
            connectToSpotifyToolStripMenuItem.Enabled = !_applicationController.IsConnectedToSpotify(true);
            disconnectFromSpotifyToolStripMenuItem.Enabled = _applicationController.IsConnectedToSpotify(true);
        }

        #endregion

        /// <summary>
        /// Opens the controller's privacy policy URL in the browser.
        /// </summary>
        private void PrivacyToolStripMenuItemClick(object sender, EventArgs e)
        {
            Core.NetworkHelper.OpenURLInBrowser(_applicationController.GetPrivacyPolicyPageUrl());
        }

        /// <summary>
        /// Opens the controller's terms and conditions URL in the browser.
        /// </summary>
        private void TermsToolStripMenuItemClick(object sender, EventArgs e)
        {
            Core.NetworkHelper.OpenURLInBrowser(_applicationController.GetTermsAndConditionsPageUrl());
        }

        /// <summary>
        /// Opening the feedback dialog is left to the controller.
        /// </summary>
        private void FeedbackButtonClick(object sender, EventArgs e)
        {
            _applicationController.OpenSendFeedbackDialog();
        }

        private void NewsletterSignupToolStripMenuItemClick(object sender, EventArgs e)
        {
            _applicationController.OpenNewsletterSignupDialog();
        }

        #region Show menu

        /// <summary>
        /// Every Show item updates its check mark, empties both list views and reloads only after
        /// confirming no background job is running, so the lists are never half cleared during a
        /// job.
        /// </summary>
        private void JustTracksToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (!BackgroundJobManager.IsProcessing(true))
            {
                UpdateShowMenuCheckedState(MusicFileTypes.Track);
                ClearPlaylistGUI();
                ClearShortlistGUI();
                // Stems use the same sequence with MusicFileTypes.Stem.
                _applicationController.LoadViewOfTrackListData(MusicFileTypes.Track);
            }
        }

        private void JustStemsToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (!BackgroundJobManager.IsProcessing(true))
            {
                UpdateShowMenuCheckedState(MusicFileTypes.Stem);
                ClearPlaylistGUI();
                ClearShortlistGUI();
                _applicationController.LoadViewOfTrackListData(MusicFileTypes.Stem);
            }
        }

        /// <summary>
        /// All reloads the full track-list data through LoadTrackListData instead of a filtered
        /// view.
        /// </summary>
        private void AllToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (!BackgroundJobManager.IsProcessing(true))
            {
                UpdateShowMenuCheckedState(MusicFileTypes.All);
                ClearPlaylistGUI();
                ClearShortlistGUI();
                _applicationController.LoadTrackListData();
            }
        }

        /// <summary>
        /// All three items are unchecked first, so exactly one ends up checked for All, Track or
        /// Stem; any other value leaves none checked.
        /// </summary>
        private void UpdateShowMenuCheckedState(MusicFileTypes newType)
        {
            // Make all show menu items unchecked
            justStemsToolStripMenuItem.Checked = false;
            justTracksToolStripMenuItem.Checked = false;
            allToolStripMenuItem.Checked = false;

            // Check the appropriate item
            switch (newType)
            {
                case MusicFileTypes.All:
                    allToolStripMenuItem.Checked = true;
                    break;
                case MusicFileTypes.Track:
                    justTracksToolStripMenuItem.Checked = true;
                    break;
                case MusicFileTypes.Stem:
                    justStemsToolStripMenuItem.Checked = true;
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Same purchase path as the Buy menu item.
        /// </summary>
        private void BuyShortlistButtonClick(object sender, EventArgs e)
        {
            PerformBuyShortlist();
        }

        /// <summary>
        /// Delegates to PerformRecheckPrices.
        /// </summary>
        private void RecheckPricesButtonClick(object sender, EventArgs e)
        {

            PerformRecheckPrices();
        }

        /// <summary>
        /// Previewing the shortlist in Spotify is left to the controller.
        /// </summary>
        private void PreviewInSpotifyButtonClick(object sender, EventArgs e)
        {
            _applicationController.PreviewShortlistInSpotify();
        }

        #endregion

        /// <summary>
        /// Rebuilds the remove-by menu on every opening. A string in the strip's Tag picks which
        /// controller counts to list; each entry's key becomes the button Tag and its count appears
        /// in brackets, so genre ("House", 12) reads Remove tracks that are only "House" (12). Any
        /// other Tag adds no entries.
        /// </summary>
        private void PlaylistRemoveByXContextMenuStripOpening(object sender, CancelEventArgs e)
        {
            playlistRemoveByXContextMenuStrip.Items.Clear();

            if (playlistRemoveByXContextMenuStrip.Tag is string )
            {
                switch ( playlistRemoveByXContextMenuStrip.Tag as string)
                {
                    case "source":
                        foreach (KeyValuePair<string, int> entry in _applicationController.GetPlaylistSourcesCounts())
                        {
                            string menuText = string.Format("Remove tracks just from {0} ({1})", entry.Key, entry.Value);
                            ToolStripButton btn = new ToolStripButton { Text = menuText, AutoSize = true, Tag = entry.Key };
                            btn.Click += SourceMenuButtonClick;
                            playlistRemoveByXContextMenuStrip.Items.Add(btn);
                        }
                        break;
                    case "genre":
                        foreach (KeyValuePair<string, int> entry in _applicationController.GetPlaylistGenreCounts())
                        {
                            string menuText = string.Format("Remove tracks that are only \"{0}\" ({1})", entry.Key, entry.Value);
                            var btn = new ToolStripButton { Text = menuText, AutoSize = true, Tag = entry.Key };
                            btn.Click += GenreMenuButtonClick;
                            playlistRemoveByXContextMenuStrip.Items.Add(btn);
                        }
                        break;
                    case "label":
                        foreach (KeyValuePair<string, int> entry in _applicationController.GetPlaylistLabelCounts())
                        {
                            string menuText = string.Format("Remove tracks on {0} ({1})", entry.Key, entry.Value);
                            var btn = new ToolStripButton { Text = menuText, AutoSize = true, Tag = entry.Key };
                            btn.Click += LabelMenuButtonClick;
                            playlistRemoveByXContextMenuStrip.Items.Add(btn);
                        }
                        break;
                    case "artist":
                        foreach (KeyValuePair<string, int> entry in _applicationController.GetPlaylistArtistCounts())
                        {
                            string menuText = string.Format("Remove tracks by \"{0}\" ({1})", entry.Key, entry.Value);
                            var btn = new ToolStripButton { Text = menuText, AutoSize = true, Tag = entry.Key };
                            btn.Click += ArtistMenuButtonClick;
                            playlistRemoveByXContextMenuStrip.Items.Add(btn);
                        }
                        break;
                    case "age":
                        foreach (KeyValuePair<string, int> entry in _applicationController.GetPlaylistDateCounts())
                        {
                            string menuText = string.Format("Remove tracks {0} ({1})", entry.Key, entry.Value);
                            var btn = new ToolStripButton { Text = menuText, AutoSize = true, Tag = entry.Key };
                            btn.Click += AgeMenuButtonClick;
                            playlistRemoveByXContextMenuStrip.Items.Add(btn);
                        }
                        break;
                    case "bpm":
                        foreach (KeyValuePair<string, int> entry in _applicationController.GetPlaylistBpmCounts())
                        {
                            string menuText = string.Format("Remove tracks {0} ({1})", entry.Key, entry.Value);
                            var btn = new ToolStripButton { Text = menuText, AutoSize = true, Tag = entry.Key };
                            btn.Click += BpmMenuButtonClick;
                            playlistRemoveByXContextMenuStrip.Items.Add(btn);
                        }
                        break;
                default:
                        break;
                    }
            }

            // When no entry was added, a label is shown as a placeholder so the menu is not empty
            // above the separator.
            if (playlistRemoveByXContextMenuStrip.Items.Count == 0)
            {
                // If no items show message
                ToolStripLabel btn = new ToolStripLabel { Text = "No single genre tracks", AutoSize = true };
                playlistRemoveByXContextMenuStrip.Items.Add(btn);
            }

            // A separator and a Cancel button, which has no Click handler, are appended after the
            // entries in every case.
            playlistRemoveByXContextMenuStrip.Items.Add(new ToolStripSeparator());

            ToolStripButton cancelBtn = new ToolStripButton { Text = "Cancel", AutoSize = true };
            playlistRemoveByXContextMenuStrip.Items.Add(cancelBtn);
        }


        /// <summary>
        /// Each remove-by handler reads the key back from the clicked button's Tag and passes it,
        /// with true, to the matching controller removal method.
        /// </summary>
        private void SourceMenuButtonClick(object sender, EventArgs e)
        {
            string sourceName = ((ToolStripButton) sender).Tag as String;
            _applicationController.RemoveTracksFromPlaylistBySource(sourceName, true);
        }

            /// <summary>
            /// Removes playlist tracks matching the age key taken from the button's Tag.
            /// </summary>
            private void AgeMenuButtonClick(object sender, EventArgs e)
            {
                string age = ((ToolStripButton)sender).Tag as String;
                _applicationController.RemoveTracksFromPlaylistByAge(age, true);
            }

            /// <summary>
            /// Removes playlist tracks matching the bpm key taken from the button's Tag.
            /// </summary>
            private void BpmMenuButtonClick(object sender, EventArgs e)
            {
                string bpm = ((ToolStripButton)sender).Tag as String;
                _applicationController.RemoveTracksFromPlaylistByBpm(bpm, true);
            }

            /// <summary>
            /// Removes playlist tracks matching the genre name taken from the button's Tag.
            /// </summary>
            private void GenreMenuButtonClick(object sender, EventArgs e)
            {
                string genreName = ((ToolStripButton)sender).Tag as String;
                _applicationController.RemoveTracksFromPlaylistByGenre(genreName, true);
            }
    }
}
