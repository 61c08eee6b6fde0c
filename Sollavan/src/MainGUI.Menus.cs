/*
 * Handles the main window's menu, context-menu and button events, and passes nearly every action
 * on to _applicationController. Each time the shortlist context menu opens, it is rebuilt from the
 * first selected row's track. Each generated button carries what its click handler needs in its
 * Tag: a track, a list of tracks, a filter or a URL string. The click handlers cast the Tag back
 * and act on it. Sort handlers empty both list views before asking the controller to sort, and
 * they do nothing while a background job is processing. Methods that touch controls from other
 * threads re-enter themselves on the UI thread through Invoke.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using APICommon;
using Core;
using Core.Analytics;
using Application = System.Windows.Forms.Application;
using Common = APICommon.Common;

namespace Sollavan
{
    public partial class MainGUI : Form
    {
        #region GUI Capabilities

        /// <summary>
        /// Rebuilds the shortlist context menu from scratch on every opening. The track used is the
        /// first selected row's whenever any row is selected; otherwise it is whatever the cast of
        /// sender yields. If no item is found, the opening is cancelled at the end, so no empty
        /// menu appears.
        /// </summary>
        private void ShortlistContextMenuStripOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ListViewItem listViewItem = sender as ListViewItem;

            //Default to selected if sender was not found
            if(ShortlistTrackList.SelectedItems.Count > 0)
            {
                listViewItem = ShortlistTrackList.SelectedItems[0];
            }

            // The same rule applies to the multi-selection: the current selection overrides the
            // cast of sender whenever at least one row is selected.
            ListView.SelectedListViewItemCollection selectedItems = sender as ListView.SelectedListViewItemCollection;
            if(ShortlistTrackList.SelectedItems.Count > 0)
            {
                selectedItems = ShortlistTrackList.SelectedItems;
            }

            if(listViewItem != null)
            {
                // Drops the items built the last time the menu opened, so entries never pile up
                // across openings.
                ShortlistContextMenuStrip.Items.Clear();

                // trackItem is null when the row's Tag is not a DLL_Track, which is why every
                // track-specific section below checks it again.
                Common.DLL_Track trackItem = listViewItem.Tag as Common.DLL_Track;

                // Tracks gathered here feed only Remove and Clear offline preview. Selecting three
                // rows gives three tracks while trackItem stays the first; a row whose Tag is not
                // a track adds a null entry.
                List<Common.DLL_Track> selectedTrackItems = new List<Common.DLL_Track>();
                if(selectedItems != null)
                {
                    foreach(ListViewItem item in selectedItems)
                    {
                        selectedTrackItems.Add(item.Tag as Common.DLL_Track);
                    }
                }
                else
                {
                    // With no selection collection, the list holds just the single track, which
                    // may itself be null.
                    selectedTrackItems.Add(trackItem);
                }

                //Share
                ToolStripButton toolStripShareButton = new ToolStripButton()
                { Text = "Share", AutoSize = true, Tag = trackItem };
                // Share is added even when trackItem is null, in which case the handler passes
                // null to the controller.
                toolStripShareButton.Click += ShareMenuButtonClick;
                ShortlistContextMenuStrip.Items.Add(toolStripShareButton);
                
                //Get more by
                ToolStripMenuItem toolStripGetMoreMenuItem = new ToolStripMenuItem { Text = "Get more by" };
                // The submenu is always added, even if neither the artist nor the label entry
                // below qualifies.
                ShortlistContextMenuStrip.Items.Add(toolStripGetMoreMenuItem);

                //Artist
                if((trackItem != null) && (!String.IsNullOrEmpty(trackItem.Artist)))
                {
                    // The button's Tag holds the whole track, and GetMoreByArtistMenuButtonClick
                    // reads the artist back from it.
                    ToolStripButton toolStripGetMoreByArtistButton = new ToolStripButton()
                    { Text = "Artist \"" + trackItem.Artist + "\"", Tag = trackItem };
                    toolStripGetMoreByArtistButton.Click += GetMoreByArtistMenuButtonClick;
                    toolStripGetMoreMenuItem.DropDownItems.Add(toolStripGetMoreByArtistButton);
                }

                //Label
                if ((trackItem != null) && (!String.IsNullOrEmpty(trackItem.PublishingLabel)) &&
                    (!trackItem.PublishingLabel.Equals("Direct from artist"))
                    && (!trackItem.PublishingLabel.Equals("Soundcloud")))
                {
                    // The label entry appears only for a non-empty label that is neither of the
                    // two literal values checked above.
                    ToolStripButton toolStripGetMoreByLabelButton = new ToolStripButton()
                        { Text = "Label \"" + trackItem.PublishingLabel + "\"", Tag = trackItem };
                    toolStripGetMoreByLabelButton.Click += GetMoreByLabelMenuButtonClick;
                    toolStripGetMoreMenuItem.DropDownItems.Add(toolStripGetMoreByLabelButton);
                }
                
                // This hidden button guarantees the submenu has at least one drop-down item, even
                // when no artist or label entry was added.
                ToolStripButton separatorDropDownItem = new ToolStripButton()
                { Text = "DummyButton", Visible = false };
                toolStripGetMoreMenuItem.DropDownItems.Add(separatorDropDownItem);

                //Follow
                ToolStripMenuItem toolStripFollowMenuItem = new ToolStripMenuItem { Text = "Follow" };
                ShortlistContextMenuStrip.Items.Add(toolStripFollowMenuItem);

                //Artist
                if((trackItem != null) && (!String.IsNullOrEmpty(trackItem.Artist)))
                {
                    // Follow entries carry a TrackFilter in their Tag rather than the track; this
                    // one is an "include" filter matching the artist exactly.
                    Common.TrackFilter filter = new Common.TrackFilter(Common.FilterKey.Artist, "include", trackItem.Artist, Common.FilterType.Equals);
                    ToolStripButton toolStripIncludeArtistFilterButton = new ToolStripButton()
                    { Text = "Artist \"" + trackItem.Artist + "\"", Tag = filter };
                    toolStripIncludeArtistFilterButton.Click += IncludeFilterMenuButtonClick;
                    toolStripFollowMenuItem.DropDownItems.Add(toolStripIncludeArtistFilterButton);
                }

                //Remixer
                if ((trackItem != null) && (!String.IsNullOrEmpty(trackItem.Remixer)))
                {
                    // Built the same way as the artist entry, but keyed on the remixer and shown
                    // only when a remixer is present.
                    Common.TrackFilter filter = new Common.TrackFilter(Common.FilterKey.Remixer, "include", trackItem.Remixer, Common.FilterType.Equals);
                    ToolStripButton toolStripIncludeRemixerFilterButton = new ToolStripButton()
                    { Text = "Remixer \"" + trackItem.Remixer + "\"", Tag = filter };
                    toolStripIncludeRemixerFilterButton.Click += IncludeFilterMenuButtonClick;
                    toolStripFollowMenuItem.DropDownItems.Add(toolStripIncludeRemixerFilterButton);
                }

                //Label
                if ((trackItem != null) && (!String.IsNullOrEmpty(trackItem.PublishingLabel)))
                {
                    // Unlike the Get more by label entry, no label values are excluded here; any
                    // non-empty label gets a Follow entry.
                    Common.TrackFilter filter = new Common.TrackFilter(Common.FilterKey.Label, "include", trackItem.PublishingLabel, Common.FilterType.Equals);
                    ToolStripButton toolStripIncludeLabelFilterButton = new ToolStripButton()
                    { Text = "Label \"" + trackItem.PublishingLabel + "\"", Tag = filter };
                    toolStripIncludeLabelFilterButton.Click += IncludeFilterMenuButtonClick;
                    toolStripFollowMenuItem.DropDownItems.Add(toolStripIncludeLabelFilterButton);
                }

                ToolStripButton separatorDropDownItem2 = new ToolStripButton()
                { Text = "DummyButton", Visible = false };
                toolStripFollowMenuItem.DropDownItems.Add(separatorDropDownItem2);

                //See it on
                ToolStripMenuItem toolStripSeeItOnMenuItem = new ToolStripMenuItem { Text = "See it on", AutoSize = true };
                ShortlistContextMenuStrip.Items.Add(toolStripSeeItOnMenuItem);

                // Adds one button per source on the track. Its Tag is the URL string built by the
                // controller, which SeeItOnMenuButtonClick then opens in the browser.
                if ((trackItem != null) && (trackItem.Sources != null))
                {
                    foreach (Common.DLL_TrackSource source in trackItem.Sources)
                    {
                        ToolStripButton toolStripsSeeItOnSourceButton = new ToolStripButton()
                        { Text = source.Source, Width = 80, AutoSize = true, Tag = _applicationController.BuildSeeItOnURL(source) };
                        toolStripsSeeItOnSourceButton.Click += SeeItOnMenuButtonClick;
                        toolStripSeeItOnMenuItem.DropDownItems.Add(toolStripsSeeItOnSourceButton);
                    }
                }

                //Find it on
                ToolStripMenuItem toolStripFindItOnMenuItem = new ToolStripMenuItem { Text = "Find it on", AutoSize = true };
                ShortlistContextMenuStrip.Items.Add(toolStripFindItOnMenuItem);

                // The first two custom links are read by fixed index, so this section expects
                // GetCustomFindItOnLinks to return at least two entries. It runs only when the
                // track has a Sources collection, even though the URL is built from the track
                // itself.
                if ((trackItem != null) && (trackItem.Sources != null))
                {
                    ToolStripButton toolStripsGoogleTrackButton = new ToolStripButton()
                    { Text = _applicationController.GetCustomFindItOnLinks()[0].Label, Tag = _applicationController.GetCustomFindItOnLinks()[0].GetURL(trackItem) };
                    toolStripsGoogleTrackButton.Click += SeeItOnMenuButtonClick;
                    toolStripFindItOnMenuItem.DropDownItems.Add(toolStripsGoogleTrackButton);
                }

                if ((trackItem != null) && (trackItem.Sources != null))
                {
                    // The second fixed custom link comes next. Together with the loop at the end,
                    // the resulting order is link 0, link 1, the datasources, then links 2 and up.
                    ToolStripButton toolStripsSeeksTrackButton = new ToolStripButton()
                    { Text = _applicationController.GetCustomFindItOnLinks()[1].Label, Tag = _applicationController.GetCustomFindItOnLinks()[1].GetURL(trackItem) };
                    toolStripsSeeksTrackButton.Click += SeeItOnMenuButtonClick;
                    toolStripFindItOnMenuItem.DropDownItems.Add(toolStripsSeeksTrackButton);
                }

                //Datasources
                if ((trackItem != null) && (trackItem.Sources != null))
                {
                    // Each find-friendly datasource builds its own search URL for the track, and
                    // these reuse the same browser-opening handler.
                    foreach (TrackDatasource findSource in _applicationController.GetFindFriendlyDatasources())
                    {
                        ToolStripButton toolStripsSearchByTitleSourceButton = new ToolStripButton()
                        { Text = findSource.GetName(), Width = 80, AutoSize = true, Tag = findSource.BuildFindItOnURL(trackItem) };
                        toolStripsSearchByTitleSourceButton.Click += SeeItOnMenuButtonClick;
                        toolStripFindItOnMenuItem.DropDownItems.Add(toolStripsSearchByTitleSourceButton);
                    }
                }

                //Individual
                if ((trackItem != null) && (trackItem.Sources != null))
                {
                    // Starts at index 2 to skip the two links already added above; with exactly
                    // two links, the loop adds nothing.
                    for (int i = 2; i < _applicationController.GetCustomFindItOnLinks().Length; i++)
                    {
                        ToolStripButton toolStripsSearchByTitleSourceButton = new ToolStripButton()
                        { Text = _applicationController.GetCustomFindItOnLinks()[i].Label, Tag = _applicationController.GetCustomFindItOnLinks()[i].GetURL(trackItem) };
                        toolStripsSearchByTitleSourceButton.Click += SeeItOnMenuButtonClick;
                        toolStripFindItOnMenuItem.DropDownItems.Add(toolStripsSearchByTitleSourceButton);
                    }
                }

                // Without a track, the menu stops here with only Share and the four submenus.
                if (trackItem != null)
                {
                    //Play from here
                    ToolStripButton toolStripPlayFromHereButton = new ToolStripButton()
                    { Text = "Play from here", AutoSize = true, Tag = trackItem };
                    // Play from here passes the single clicked track, not the whole selection.
                    toolStripPlayFromHereButton.Click += ShortlistPlayMenuButtonClick;
                    ShortlistContextMenuStrip.Items.Add(toolStripPlayFromHereButton);

                    //Recheck prices
                    ToolStripButton toolStripRecheckPricesButton = new ToolStripButton()
                    { Text = "Recheck Prices", AutoSize = true, Tag = trackItem };
                    toolStripRecheckPricesButton.Click += RecheckPricesMenuButtonClick;
                    ShortlistContextMenuStrip.Items.Add(toolStripRecheckPricesButton);
                                        
                    //Tag
                    ToolStripButton toolStripTagButton = new ToolStripButton()
                    { Text = "Tag", AutoSize = true, Tag = trackItem };
                    toolStripTagButton.Click += ShortlistTagMenuButtonClick;
                    ShortlistContextMenuStrip.Items.Add(toolStripTagButton);

                    //Remove
                    ToolStripButton toolStripRemoveButton = new ToolStripButton()
                    { Text = "Remove", AutoSize = true, Tag = selectedTrackItems };
                    toolStripRemoveButton.Click += ShortlistRemoveMenuButtonClick;
                    ShortlistContextMenuStrip.Items.Add(toolStripRemoveButton);

                    //Clear preview
                    ToolStripButton toolStripClearOfflinePreviewButton = new ToolStripButton()
                    { Text = "Clear offline preview", Tag = selectedTrackItems };
                    toolStripClearOfflinePreviewButton.Click += ClearPreloadMenuButtonClick;
                    if (!trackItem.IsPreloaded())
                    {
                        toolStripClearOfflinePreviewButton.Enabled = false;
                    }
                    ShortlistContextMenuStrip.Items.Add(toolStripClearOfflinePreviewButton);

                    //Cancel
                    ToolStripButton toolStripCancelButton = new ToolStripButton()
                    { Text = "Cancel", AutoSize = true };
                    toolStripCancelButton.Click += ShortlistCancelMenuButtonClick;
                    ShortlistContextMenuStrip.Items.Add(toolStripCancelButton);
                }

                // Letting the opening go ahead is needed because the same event cancels it when no
                // item was found.
                e.Cancel = false;
            }
            else
            {
                e.Cancel = true;
            }
        }
        
        /// <summary>
        /// Reads the track back from the button's Tag and asks the controller for more by its
        /// label. It does nothing if the sender is not a ToolStripButton, the Tag is not a track,
        /// or the label is empty.
        /// </summary>
        private void GetMoreByLabelMenuButtonClick(object sender, EventArgs e)
        {
            ToolStripButton toolStripMenuItem = sender as ToolStripButton;
            if (toolStripMenuItem != null)
            {
                Common.DLL_Track trackItem = toolStripMenuItem.Tag as Common.DLL_Track;
                if ((trackItem != null) && (!String.IsNullOrEmpty(trackItem.PublishingLabel)))
                {
                    _applicationController.GetMoreByPublishingLabel(trackItem.PublishingLabel);
                }
            }
        }

        /// <summary>
        /// This mirrors the label handler, but for the track's artist.
        /// </summary>
        private void GetMoreByArtistMenuButtonClick(object sender, EventArgs e)
        {
            ToolStripButton toolStripMenuItem = sender as ToolStripButton;
            if (toolStripMenuItem != null)
            {
                Common.DLL_Track trackItem = toolStripMenuItem.Tag as Common.DLL_Track;
                if ((trackItem != null) && (!String.IsNullOrEmpty(trackItem.Artist)))
                {
                    _applicationController.GetMoreByArtist(trackItem.Artist);
                }
            }
        }

        private void ShareMenuButtonClick(object sender, EventArgs e)
        {
            // The direct cast means this handler expects a ToolStripButton sender, as at the Share
            // entry; a Tag that is not a track gives null.
            Common.DLL_Track trackItem = ((ToolStripButton)sender).Tag as Common.DLL_Track;
            ShareTrackOnFacebook(trackItem);
        }

        private void RecheckPricesMenuButtonClick(object sender, EventArgs e)
        {
            Common.DLL_Track trackItem = ((ToolStripButton)sender).Tag as Common.DLL_Track;
            // The single track is wrapped in a one-element list for the list-taking RecheckPrices
            // overload, unlike PerformRecheckPrices, which passes no arguments.
            _applicationController.RecheckPrices(new List<Common.DLL_Track> {trackItem});
        }

        private void SeeItOnMenuButtonClick(object sender, EventArgs e)
        {
            ToolStripButton toolStripButton = sender as ToolStripButton;
            if (toolStripButton != null)
            {
                // The Tag is expected to be a URL string; a Tag of another type yields null for
                // the URL.
                NetworkHelper.OpenURLInBrowser(toolStripButton.Tag as string, ApplicationLogic.ApplicationInstanceId);
            }

            // Both list views lose their selection afterwards, whether or not the sender cast
            // succeeded.
            ShortlistTrackList.SelectedItems.Clear();
            PlaylistTrackList.SelectedItems.Clear();
		}

        private void ShortlistPlayMenuButtonClick(object sender, EventArgs e)
        {
            ToolStripButton toolStripMenuItem = sender as ToolStripButton;
            if (toolStripMenuItem != null)
            {
                Common.DLL_Track trackItem = toolStripMenuItem.Tag as Common.DLL_Track;
                // After playback moves to the clicked track, the shortlist view and the track-list
                // controls are refreshed to match.
                _applicationController.PlayFromShortlistTrack(trackItem);
                UpdateShortlistGUI();
                UpdateTrackListGUIControls();
            }

            ShortlistTrackList.SelectedItems.Clear();
        }

        private void ShortlistTagMenuButtonClick(object sender, EventArgs e)
        {
            ToolStripButton toolStripMenuItem = sender as ToolStripButton;
            if (toolStripMenuItem != null)
            {
                TaggingGUI taggingGUI = new TaggingGUI(toolStripMenuItem.Tag as Common.DLL_Track, _applicationController);
                // ShowDialog blocks until the tagging window closes, so the selection is cleared
                // only after tagging finishes.
                taggingGUI.ShowDialog();
            }

            ShortlistTrackList.SelectedItems.Clear();
        }

        private void ShortlistRemoveMenuButtonClick(object sender, EventArgs e)
        {
            ToolStripButton toolStripMenuItem = sender as ToolStripButton;
            if (toolStripMenuItem != null)
            {
                List<Common.DLL_Track> trackItems = toolStripMenuItem.Tag as List<Common.DLL_Track>;
                // A Tag that is not a track list, or an empty list, removes nothing, but the
                // selection is still cleared below.
                if ((trackItems != null) && (trackItems.Count > 0))
                {
                    if (trackItems.Count == 1)
                    {
                        // One track goes through the single-track call with flags false, true; two
                        // or more go through the batch call with true, true.
                        _applicationController.RemoveTrackFromShortlist(trackItems[0], false, true);
                    }
                    else
                    {
                        _applicationController.RemoveTracksFromShortlist(trackItems, true, true);
                    }
                }
            }

            ShortlistTrackList.SelectedItems.Clear();
        }

        private void ShortlistCancelMenuButtonClick(object sender, EventArgs e)
        {
            ShortlistTrackList.SelectedItems.Clear();
        }

        /// <summary>
        /// Refreshes the controls, then fits the columns and reports a screen view for whichever
        /// list is now focused.
        /// </summary>
        private void TrackListTabsSelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateTrackListGUIControls();

            if (PlaylistIsFocussed())
            {
                AlignPlaylistColumnsToFit();
                AppClient.ViewScreen(Core.Analytics.Screen.Playlist);
            }
            else
            {
                AlignShortlistColumnsToFit();
                AppClient.ViewScreen(Core.Analytics.Screen.Shortlist);
            }
        }

        private void PreloadToolStripMenuItemClick(object sender, EventArgs e)
        {
            _applicationController.PreloadTracks();
        }

        private void GetLatestToolStripMenuItemClick(object sender, EventArgs e)
        {
            _applicationController.GetLatestTracks(-1);
        }

        private void GetLatestFollowedToolStripMenuItemClick(object sender, EventArgs e)
        {
            _applicationController.GetLatestFollowedTracks(-1);
        }

        private void SkipButtonClick(object sender, EventArgs e)
        {
            // Skipping while a skip is already running is ignored, so rapid clicks start at most
            // one skip at a time.
            if (!_applicationController.IsSkippingCurrentTrack())
            {
                _applicationController.SkipCurrentTrack(_applicationController.GetPlayerButtonSkipAmount());
                // The fast-listen timer is reset after a manual skip.
                _applicationController.ResetFastListenTimer();
            }
        }

        /// <summary>
        /// Moves playlist playback from the main window to a modal remote window and back. The main
        /// form is hidden while the remote is open, and ReturnFromRemoteGUI runs once ShowDialog
        /// returns.
        /// </summary>
        private void RemoteButtonClick(object sender, EventArgs e)
        {
            _applicationController.SetActiveTrackList(Common.TrackListType.Playlist);
            _remoteWindow = new RemoteGUI(_applicationController);

            Visible = false;

            // Position and play state are captured from the main player before it is stopped,
            // because stopping comes first. For example, a track playing at 42.5 resumes at 42.5
            // on the remote player.
            double currentMediaPosition = _mediaPlayer.GetCurrentMediaPosition();
            bool isPlaying = _mediaPlayer.GetPlayState().Equals(MediaPlayerPlayState.Playing);

            if (isPlaying)
            {
                // Playback is stopped before the playlist is rebound to the remote window's
                // player; the restart below then plays from the cursor on the new player.
                _applicationController.StopPlaylistPlaying();
            }

            _applicationController.BindPlaylistMediaPlayer(_remoteWindow.MediaPlayer);

            if (isPlaying)
            {
                _applicationController.PlayPlaylistFromCursor();
                // Seeking happens after PlayPlaylistFromCursor, so the new player already has the
                // track loaded when its position is set.
                _remoteWindow.MediaPlayer.SetCurrentMediaPosition(currentMediaPosition);
            }

            // The remote player takes the main player's current volume.
            _remoteWindow.MediaPlayer.SetMediaVolume(_mediaPlayer.GetMediaVolume());
            // Continuous play is enabled on whichever player the controller now holds for the
            // playlist, which is the remote one after the rebind.
            _applicationController.SetContinuousPlay(_applicationController.GetPlaylistMediaPlayer(), true);

            Common.DLL_Track playlistTrack = _applicationController.GetCurrentPlaylistTrack();
            if (playlistTrack != null)
            {
                // The current track's row loses its highlight in the main list, keeping its
                // Listened state, while the remote window plays.
                DeHighlightTrackListItem(FindPlaylistGUIItemByTrack(playlistTrack), playlistTrack.Listened);
            }
            UpdateTabHeadings();
            _remoteWindow.ShowDialog();

            ReturnFromRemoteGUI(_remoteWindow);
        }

        private void FastListenCheckedChanged(object sender, EventArgs e)
        {
            if (FastListen.Checked)
            {
                //Ensure that the first track to be skipped is gauranteed to be the last for a little while, if they are toggling it on
                _applicationController.InvalidateFastListenSkipCountBuffer();
            }

            // The checkbox state is applied after any buffer invalidation above, and the tab
            // headings are refreshed to reflect it.
            _applicationController.EnableFastListen(FastListen.Checked);
            UpdateTabHeadings();
        }

        private void ClearListenedToolStripMenuItemClick(object sender, EventArgs e)
        {
            // The playlist view is rebuilt only when the controller reports that it cleared
            // something.
            if (_applicationController.ClearListenedPlaylistTracks())
            {
                RebuildGUIPlaylist();
                UpdateTrackListGUIControls();
            }
        }

        private void CancelJobButtonClick(object sender, EventArgs e)
        {
            // Stopping is only requested here; the button is disabled so a second request cannot
            // be made while the job winds down.
            if (BackgroundJobManager.IsProcessing(false))
            {
                BackgroundJobManager.MarkToStop();
                CancelJobButton.Enabled = false;
            }
        }

        private void AboutToolStripMenuItemClick(object sender, EventArgs e)
        {
            AboutGUI aboutGUI = new AboutGUI();
            aboutGUI.ShowDialog();
        }

        /// <summary>
        /// Runs the startup sequence once the form is shown. When CheckForUpdates returns true,
        /// nothing else here runs, including track list loading and the auto sync indicators.
        /// </summary>
        private void MainGUIShown(object sender, EventArgs e)
        {
            UpdateAccountConnectionLabels();

            // Processes pending window messages, so the shown form can handle them before the
            // blocking checks that follow.
            Application.DoEvents();
            if (!_applicationController.CheckForUpdates())
            {
                // When migration is needed, the splash screen closes and a notice is shown. Its
                // response is not read, and background migration starts without loading track
                // lists here.
                if (_applicationController.StorageMigrationRequired())
                {
                    SplashScreen.UpdateStatus("Done");
                    SplashScreen.CloseScreen();
                    
                    GUIHelper.ShowMessage("Storage migration", "Some of your data needs to be migrated into a new format which may take some time depending on how much data there is to migrate.\n\nPlease do not switch off your computer or shutdown Sollavan until it has finished or you may lose some of your data permanently.", MessageType.Question, MessageButtons.OkCancel);
                    _applicationController.StartBackgroundMigrateStorage();
                }
                else
                {
                    SplashScreen.UpdateStatus("Loading tracklists..");
                    // Track lists load while the splash screen still shows, and the splash screen
                    // closes only afterwards.
                    _applicationController.LoadTrackListData();
                    SplashScreen.UpdateStatus("Done");
                    SplashScreen.CloseScreen();

                    // The variable holds HasApplicationRunBefore's result, so the configuration
                    // wizard opens only when that call returns false and data access initialised.
                    bool isFirstRun = _applicationController.HasApplicationRunBefore();
                    if (!isFirstRun && ApplicationLogic.DataAccessIsInitialised)
                    {
                        ShowConfigurationWizard(true);
                    }

                    // At most one of the two dialogs appears: the what's new text if it is
                    // non-empty, otherwise any in-app message.
                    string whatsNewText = _applicationController.GetWhatsNewText(isFirstRun, true);
                    if (!String.IsNullOrEmpty(whatsNewText))
                    {
                        WhatsNewGUI whatsNewGUI = new WhatsNewGUI(whatsNewText, _applicationController.GetApplicationSettings().PreviousVersion);
                        whatsNewGUI.ShowDialog();
                    }
                    else
                    {
                        APICommon.InAppMessaging.InAppMessage message = _applicationController.GetInAppMessage();
                        if (message != null)
                        {
                            InAppMessageGUI inAppMessageGUI = new InAppMessageGUI(_applicationController, message);
                            inAppMessageGUI.ShowDialog();
                        }
                    }

                    // The database flags are read after StartupChecks, and a reset database takes
                    // precedence over the uninitialised-data message.
                    _applicationController.StartupChecks();
                        
                    if (_applicationController.DatabaseWasReset)
                    {
                        GUIHelper.ShowMessage("Fatal", "The database was corrupt and has been fixed, please send an application report to support from the help menu so we can investigate.", MessageType.Error, MessageButtons.OkCancel);
                    }
                    else if (!ApplicationLogic.DataAccessIsInitialised)
                    {
                        GUIHelper.ShowMessage("Fatal", "There has been a fatal problem loading the database that couldn't be corrected, please send an application report to support from the help menu so we can try to save your data.", MessageType.Error, MessageButtons.OkCancel);
                        // The apply-fix menu item is revealed only in the uninitialised-data case.
                        applyFixToolStripMenuItem.Enabled = true;
                        applyFixToolStripMenuItem.Visible = true;
                    }
                }

                // Both auto sync indicators are refreshed on both the migration path and the
                // normal path.
                UpdateAutoSyncLocalChangesImageBox(_applicationController.IsAutoSyncActive() && _applicationController.AutoSyncLocalChangesExist());
                UpdateAutoSyncImageButtonState();
            }
        }

        private void MarkAllAsListenedToolStripMenuItemClick(object sender, EventArgs e)
        {
            // Only an Ok response proceeds, and the playlist view is rebuilt only if the
            // controller reports that the marking succeeded.
            if (GUIHelper.ShowMessageAndGetResponse("Confirm mark all as listened", "Are you sure you want to mark all your playlist as listened?", MessageType.Question, MessageButtons.OkCancel) == MessageResult.Ok)
            {
                if (_applicationController.MarkAllPlaylistListened(true))
                {
                    RebuildGUIPlaylist();
                }
            }
        }

        #region Menu events

        /// <summary>
        /// The shortlist opening handler prefers the current selection, so clearing the selection
        /// when a menu closes keeps a stale row from being reused next time.
        /// </summary>
        private void PlaylistContextMenuStripClosed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            PlaylistTrackList.SelectedItems.Clear();
        }

        private void ShortlistContextMenuStripClosed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            ShortlistTrackList.SelectedItems.Clear();
        }

        /// <summary>
        /// Refreshes counts, sort check marks and shortlist-dependent items just before the Tracks
        /// menu drops down.
        /// </summary>
        private void TracksToolStripMenuItemDropDownOpening(object sender, EventArgs e)
        {
            UpdatePreloadMenuItemStatus();

            UpdateSortMenuCheckedState();
            UpdateShortlistBasedControls();

            // Getting the latest followed tracks is only offered when the controller reports that
            // something is followed.
            getLatestFollowedToolStripMenuItem.Enabled = _applicationController.IsFollowingSomething();
        }

        /// <summary>
        /// When called off the UI thread, this method re-enters itself through Invoke; the control
        /// updates run only on the UI thread.
        /// </summary>
        private void UpdateShortlistBasedControls()
        {
            if (InvokeRequired)
            {
                UpdateShortlistBasedControlsCallback d = UpdateShortlistBasedControls;
                Invoke(d, new object[] { });
            }
            else
            {
                // An empty shortlist disables both buying and rechecking prices, in the menu and
                // on the buttons alike.
                bool shortlistHasTracks = (ShortlistTrackList.Items.Count > 0);

                buyShortlistToolStripMenuItem.Enabled = shortlistHasTracks;
                recheckPricesToolStripMenuItem1.Enabled = shortlistHasTracks;
                BuyShortlistButton.Enabled = shortlistHasTracks;
                RecheckPricesButton.Enabled = shortlistHasTracks;

                PreviewInSpotifyButton.Enabled = _applicationController.IsConnectedToSpotify(true);
            }
        }

        /// <summary>
        /// Uses the same UI-thread marshalling as UpdateShortlistBasedControls. A playlist with 5
        /// tracks not yet loaded shows "Listen Offline (5)".
        /// </summary>
        public void UpdatePreloadMenuItemStatus()
        {
            if (InvokeRequired)
            {
                UpdatePreloadMenuItemStatusCallback d = UpdatePreloadMenuItemStatus;
                Invoke(d, new object[] { });
            }
            else
            {
                int playListNonPreloadedTracksCount = _applicationController.GetPlaylistNonPreloadedTracksCount();
                int shortListNonPreloadedTracksCount = _applicationController.GetShortlistNonPreloadedTracksCount();
                int combinedNonPreloadedTracksCount = _applicationController.GetCombinedNonPreloadedTracksCount();

                ListenOfflinePlaylistButton.Text = "Listen Offline (" + playListNonPreloadedTracksCount + ")";

                ListenOfflineShortlistButton.Text = "Listen Offline (" + shortListNonPreloadedTracksCount + ")";

                // The ampersand makes O the menu item's keyboard access key in WinForms rather
                // than a visible character.
                preloadToolStripMenuItem1.Text = "Listen &Offline (" + combinedNonPreloadedTracksCount + " to load)";
            }
        }
        /// <summary>
        /// All eight sort items are unchecked first, so at most one stays checked. A null key, or a
        /// key that is not a case below, leaves none checked.
        /// </summary>
        public void UpdateSortMenuCheckedState()
        {
            byTitleToolStripMenuItem.Checked = false;
            byArtistToolStripMenuItem.Checked = false;
            byLabelToolStripMenuItem.Checked = false;
            byGenreToolStripMenuItem.Checked = false;
            byReleaseDateToolStripMenuItem.Checked = false;
            byTimeAddedToolStripMenuItem.Checked = false;
            byBPMToolStripMenuItem.Checked = false;
            bySourceToolStripMenuItem.Checked = false;

            string sortBy = _applicationController.GetCurrentTracklistSortKey();
            if (sortBy != null)
            {
                // These case strings must match the keys passed to SortTracklistsBy in the sort
                // handlers below, or the check mark will not follow the sort.
                switch (sortBy)
                {
                    case "Title":
                        byTitleToolStripMenuItem.Checked = true;
                        break;
                    case "Artist":
                        byArtistToolStripMenuItem.Checked = true;
                        break;
                    case "PublishingLabel":
                        byLabelToolStripMenuItem.Checked = true;
                        break;
                    case "Genres":
                        byGenreToolStripMenuItem.Checked = true;
                        break;
                    case "ReleaseDate":
                        byReleaseDateToolStripMenuItem.Checked = true;
                        break;
                    case "DateTimeAdded":
                        byTimeAddedToolStripMenuItem.Checked = true;
                        break;
                    case "BPM":
                        byBPMToolStripMenuItem.Checked = true;
                        break;
                    case "Sources":
                        bySourceToolStripMenuItem.Checked = true;
                        break;
                }
            }

            // A sort order other than "asc" or "desc" leaves both order items unchecked.
            ascendingToolStripMenuItem.Checked = _applicationController.GetCurrentTracklistSortOrder().Equals("asc");
            descendingToolStripMenuItem.Checked = _applicationController.GetCurrentTracklistSortOrder().Equals("desc");
        }

        private void RecheckPricesToolStripMenuItemClick(object sender, EventArgs e)
        {
            PerformRecheckPrices();
        }

        private void PerformRecheckPrices()
        {
            _applicationController.RecheckPrices();
        }

        private void TrackListSelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateTrackListGUIControls();
        }

        #endregion Menu events

        /// <summary>
        /// Application.Exit raises FormClosing, so MainGUIClosing can still cancel the exit.
        /// </summary>
        public void ExitApplication()
        {
            Application.Exit();
        }

        private void MainGUIClosing(object sender, FormClosingEventArgs e)
        {
            // If the controller reports it cannot close, the close is cancelled and the window
            // stays open.
            bool okay = _applicationController.CloseApplication();
            if (!okay)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The timer is disabled first so it does not fire again while the next track starts. Each
        /// branch re-reads the active list type.
        /// </summary>
        private void PlayNextTrackTimerTick()
        {
            _applicationController.EnablePlayNextTrackTimer(false);

            if (_applicationController.GetActiveTrackListType().Equals(Common.TrackListType.Playlist))
            {
                _applicationController.PlayNextPlaylistTrack();
                UpdatePlaylistGUI();
            }

            if (_applicationController.GetActiveTrackListType().Equals(Common.TrackListType.Shortlist))
            {
                _applicationController.PlayNextShortlistTrack();
                UpdateShortlistGUI();
            }

            // While the remote window is visible, only its title bar is refreshed; otherwise the
            // main window's headings and controls are refreshed.
            if ((_remoteWindow == null) || !_remoteWindow.Visible)
            {
                UpdateTabHeadings();
                UpdateTrackListGUIControls();
            }
            else
            {
                _remoteWindow.UpdateTitleBar();
            }
        }

        private void NotifyUserOfUpdate()
        {
            // The splash screen is closed before the update notice is shown; the notice's response
            // is not read.
            SplashScreen.CloseScreen();
            GUIHelper.ShowMessage("New version available", "A new version of Sollavan is available, Sollavan will download the update and will need to restart to apply the changes", MessageType.Question, MessageButtons.OkCancel);
        }

        private void DownloadUpdateFinished()
        {
            // Job cleanup finishes before InstallUpdate is called.
            BackgroundJobManager.ShowJobFinished();
            BackgroundJobManager.Pause();
            BackgroundJobManager.CleanupJob();
            _applicationController.InstallUpdate();
        }

        private void GeneralToolStripMenuItemClick(object sender, EventArgs e)
        {
            var settingsGUI = new SettingsGUI(_applicationController);
            settingsGUI.ShowDialog();
            // Flags are read after the modal settings dialog closes. Fast preview or player
            // changes recalculate the skip buffer and the fast-listen interval.
            if (settingsGUI.FastPreviewSettingsChanged || settingsGUI.PlayerSettingsChanged)
            {
                _applicationController.RecalculatePlaylistSkipBuffer();
                // The delay is multiplied by 1000, so a delay of 5 is passed as 5000.
                _applicationController.UpdateFastListenInterval(_applicationController.GetFastListenSkipDelay() * 1000);

                UpdateTabHeadings();
            }

            if (settingsGUI.InternationalSettingsChanged)
            {
                // Geo-location is set up again before exchange rates are refreshed.
                _applicationController.SetupGeoLocation();
                _applicationController.RefreshExchangeRates();
            }

            if (settingsGUI.MusicFormatSettingsChanged || settingsGUI.InternationalSettingsChanged)
            {
                // The shortlist view is rebuilt for both music format and international changes.
                RebuildGUIShortlist();
            }
        }

        private void FiltersToolStripMenuItemClick(object sender, EventArgs e)
        {
            FiltersGUI filtersGUI = new FiltersGUI(_applicationController);
            filtersGUI.ShowDialog();
        }

        private void SourcesToolStripMenuItemClick(object sender, EventArgs e)
        {
            ShowSourcesSettingsUI();
        }

        private void ClearPlaylistGUI()
        {
            // When called off the UI thread, this method re-enters itself through Invoke; the
            // items are cleared only on the UI thread.
            if (InvokeRequired)
            {
                ClearPlaylistGUICallback d = ClearPlaylistGUI;
                Invoke(d, new object[] { });
            }
            else
            {
                PlaylistTrackList.Items.Clear();
            }
        }

        private void ClearShortlistGUI()
        {
            // This uses the same UI-thread marshalling as ClearPlaylistGUI, applied to the
            // shortlist view.
            if (InvokeRequired)
            {
                ClearShortlistGUICallback d = ClearShortlistGUI;
                Invoke(d, new object[] { });
            }
            else
            {
                ShortlistTrackList.Items.Clear();
            }
        }

        /// <summary>
        /// Sorting is refused while a background job is processing. Both list views are emptied
        /// before the controller sorts by the given key.
        /// </summary>
        private void ByTitleToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (!BackgroundJobManager.IsProcessing(true))
            {
                ClearPlaylistGUI();
                ClearShortlistGUI();
                _applicationController.SortTracklistsBy("Title");
            }
        }

        /// <summary>
        /// This follows the same pattern as the title sort, using the "Artist" key.
        /// </summary>
        private void ByArtistToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (!BackgroundJobManager.IsProcessing(true))
            {
                ClearPlaylistGUI();
                ClearShortlistGUI();
                _applicationController.SortTracklistsBy("Artist");
            }
        }

        private void ByLabelToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (!BackgroundJobManager.IsProcessing(true))
            {
                ClearPlaylistGUI();
                ClearShortlistGUI();
                // The key is "PublishingLabel", not the "Label" shown on the menu, which matches
                // its case in UpdateSortMenuCheckedState.
                _applicationController.SortTracklistsBy("PublishingLabel");
            }
        }

        private void ByGenreToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (!BackgroundJobManager.IsProcessing(true))
            {
                ClearPlaylistGUI();
                ClearShortlistGUI();
                _applicationController.SortTracklistsBy("Genres");
            }
        }

        private void ByReleaseDateToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (!BackgroundJobManager.IsProcessing(true))
            {
                ClearPlaylistGUI();
                ClearShortlistGUI();
                _applicationController.SortTracklistsBy("ReleaseDate");
            }
        }

        private void ByTimeAddedToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (!BackgroundJobManager.IsProcessing(true))
            {
                ClearPlaylistGUI();
                ClearShortlistGUI();
                // The key is "DateTimeAdded", which matches the By time added item's case.
                _applicationController.SortTracklistsBy("DateTimeAdded");
            }
        }

        private void ByBPMToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (!BackgroundJobManager.IsProcessing(true))
            {
                ClearPlaylistGUI();
                ClearShortlistGUI();
                _applicationController.SortTracklistsBy("BPM");
            }
        }

        private void BySourceToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (!BackgroundJobManager.IsProcessing(true))
            {
                ClearPlaylistGUI();
                ClearShortlistGUI();
                _applicationController.SortTracklistsBy("Sources");
            }
        }

        /// <summary>
        /// This changes only the sort order, not the key, using the same guard and the same
        /// clearing of both list views.
        /// </summary>
        private void AscendingToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (!BackgroundJobManager.IsProcessing(true))
            {
                ClearPlaylistGUI();
                ClearShortlistGUI();
                _applicationController.SortTracklistsByOrder("asc");
            }
        }

        /// <summary>
        /// This is the descending counterpart; "desc" is the value UpdateSortMenuCheckedState
        /// checks for.
        /// </summary>
        private void DescendingToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (!BackgroundJobManager.IsProcessing(true))
            {
                ClearPlaylistGUI();
                ClearShortlistGUI();
                _applicationController.SortTracklistsByOrder("desc");
            }
        }

        /// <summary>
        /// Sharing is handed to the controller unchanged, and the track may be null.
        /// </summary>
        private void ShareTrackOnFacebook(Common.DLL_Track trackToShare)
        {
            _applicationController.ShareTrackOnFacebook(trackToShare);
        }

        #endregion GUI Capabilities
    }
}
