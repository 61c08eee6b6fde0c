/*
 * Builds and drives the track-list side of the main window: a playlist context menu rebuilt on
 * every open, the handlers its items trigger, the next/previous/add-remove buttons, and the code
 * that keeps tab titles, column widths and button states in step with the application controller.
 * Each menu item carries what its handler needs in its Tag, whether a single track, the list of
 * selected tracks, a track filter or a URL, so handlers read Tag back instead of re-reading the
 * selection. Changes go through _applicationController first, then the GUI is refreshed through
 * the Update methods. Methods that may be called off the UI thread check InvokeRequired and
 * re-enter themselves through Invoke with a matching callback delegate.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Core;
using APICommon.Common;


namespace Sollavan
{
    public partial class MainGUI : Form
    {
        /// <summary>
        /// Rebuilds the playlist context menu from scratch each time it opens, from the first
        /// selected row (the clicked track) and the full selection; it cancels the opening when no
        /// row can be found, and shows only Cancel when that row's Tag is not a DLL_Track.
        /// </summary>
        private void PlaylistContextMenuStripOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The cast result is replaced whenever anything is selected, so with a selection the
            // first selected row always wins; with no selection and a sender that is not a
            // ListViewItem this stays null and the menu is cancelled below.
            ListViewItem listViewItem = sender as ListViewItem;
            if (PlaylistTrackList.SelectedItems.Count > 0)
                listViewItem = PlaylistTrackList.SelectedItems[0];
            // Same pattern for the whole selection: it becomes the list's SelectedItems whenever
            // at least one row is selected, otherwise it keeps the cast result.
            ListView.SelectedListViewItemCollection selectedItems = sender as ListView.SelectedListViewItemCollection;
            if (PlaylistTrackList.SelectedItems.Count > 0)
                selectedItems = PlaylistTrackList.SelectedItems;
            if (listViewItem != null)
            {
                // Clearing first is what lets the menu be rebuilt on every open without items
                // piling up from earlier opens.
                PlaylistContextMenuStrip.Items.Clear();
                // The clicked track drives the per-track items (share, follow, ignore, links,
                // play), while selectedTracks below drives the items that act on the whole
                // selection.
                DLL_Track selectedTrack = listViewItem.Tag as DLL_Track;
                List<DLL_Track> selectedTracks = new List<DLL_Track>();
                // With a selection, every selected row's track goes into the list; otherwise the
                // list holds just the single track, so the bulk handlers always get a list.
                if (selectedItems != null)
                    foreach (ListViewItem selectedItem in selectedItems)
                        selectedTracks.Add(selectedItem.Tag as DLL_Track);
                else
                    selectedTracks.Add(selectedTrack);
                // A row whose Tag is not a DLL_Track skips all track items, leaving a menu with
                // only Cancel.
                if (selectedTrack != null)
                {
                    // Share and play carry the single track in Tag; mark, clear, remove and
                    // shortlist carry the List<DLL_Track> instead, and each handler casts Tag to
                    // the matching type.
                    ToolStripButton shareMenuButton = new ToolStripButton { Text = "Share", AutoSize = true, Tag = selectedTrack };
                    shareMenuButton.Click += new EventHandler(ShareMenuButtonClick);
                    PlaylistContextMenuStrip.Items.Add(shareMenuButton);
                    ToolStripMenuItem getMoreByMenu = new ToolStripMenuItem { Text = "Get more by" };
                    PlaylistContextMenuStrip.Items.Add(getMoreByMenu);

                    ToolStripButton dummyGetMoreButton;
                    ToolStripMenuItem followMenu, ignoreMenu, seeItOnMenu, findItOnMenu;
                    ToolStripButton playFromHereMenuButton, markUnlistenedMenuButton, clearPreloadMenuButton, removeMenuButton, likeMenuButton;

                    if (!string.IsNullOrEmpty(selectedTrack.Artist))
                    {
                        var getMoreByArtistMenuItem = new ToolStripButton { Text = "Artist \"" + selectedTrack.Artist + "\"", Tag = selectedTrack };
                        getMoreByArtistMenuItem.Click += new EventHandler(GetMoreByArtistMenuButtonClick);
                        getMoreByMenu.DropDownItems.Add(getMoreByArtistMenuItem);
                    }
                    // The label entry is left out here for the two fixed label strings compared
                    // below, while Follow and Ignore further down still offer any non-empty label,
                    // including those two.
                    if (!string.IsNullOrEmpty(selectedTrack.PublishingLabel) && !selectedTrack.PublishingLabel.Equals("Direct from artist") && !selectedTrack.PublishingLabel.Equals("Soundcloud"))
                    {
                        var getMoreByLabelMenuItem = new ToolStripButton { Text = "Label \"" + selectedTrack.PublishingLabel + "\"", Tag = selectedTrack };
                        getMoreByLabelMenuItem.Click += new EventHandler(GetMoreByLabelMenuButtonClick);
                        getMoreByMenu.DropDownItems.Add(getMoreByLabelMenuItem);
                    }

                    //Add hidden dummy button to prevent lazy menu from looking odd
                    dummyGetMoreButton = new ToolStripButton() { Text = "DummyButton", Visible = false };
                    // The same dummy instance is reused by the Follow, Ignore and See it on
                    // submenus below rather than a new one being created each time.
                    getMoreByMenu.DropDownItems.Add(dummyGetMoreButton);

                    followMenu = new ToolStripMenuItem { Text = "Follow" };
                    PlaylistContextMenuStrip.Items.Add(followMenu);

                    if (!string.IsNullOrEmpty(selectedTrack.Artist))
                    {
                        // Follow items carry an "include" filter with FilterType.Equals on the
                        // exact value, and IncludeFilterMenuButtonClick adds it without
                        // re-filtering the playlist.
                        var trackFilter = new TrackFilter(FilterKey.Artist, "include", selectedTrack.Artist, FilterType.Equals);
                        var includeArtistMenuItem = new ToolStripButton { Text = "Artist \"" + selectedTrack.Artist + "\"", Tag = trackFilter };
                        includeArtistMenuItem.Click += new EventHandler(IncludeFilterMenuButtonClick);
                        followMenu.DropDownItems.Add(includeArtistMenuItem);
                    }
                    if (!string.IsNullOrEmpty(selectedTrack.Remixer))
                    {
                        var trackFilter = new TrackFilter(FilterKey.Remixer, "include", selectedTrack.Remixer, FilterType.Equals);
                        var includeRemixerMenuItem = new ToolStripButton { Text = "Remixer \"" + selectedTrack.Remixer + "\"", Tag = trackFilter };
                        includeRemixerMenuItem.Click += new EventHandler(IncludeFilterMenuButtonClick);
                        followMenu.DropDownItems.Add(includeRemixerMenuItem);
                    }
                    if (!string.IsNullOrEmpty(selectedTrack.PublishingLabel))
                    {
                        var trackFilter = new TrackFilter(FilterKey.Label, "include", selectedTrack.PublishingLabel, FilterType.Equals);
                        var includeLabelMenuItem = new ToolStripButton { Text = "Label \"" + selectedTrack.PublishingLabel + "\"", Tag = trackFilter };
                        includeLabelMenuItem.Click += new EventHandler(IncludeFilterMenuButtonClick);
                        followMenu.DropDownItems.Add(includeLabelMenuItem);
                    }

                    //Add hidden dummy button to prevent lazy menu from looking odd
                    dummyGetMoreButton = new ToolStripButton() { Text = "DummyButton", Visible = false };
                    followMenu.DropDownItems.Add(dummyGetMoreButton);

                    // Ignore mirrors Follow with "exclude" filters, adds one entry per genre, and
                    // shows a preview value from FilterManager.TestFilter in parentheses after
                    // each name.
                    ignoreMenu = new ToolStripMenuItem { Text = "Ignore" };
                    PlaylistContextMenuStrip.Items.Add(ignoreMenu);

                    if (!string.IsNullOrEmpty(selectedTrack.Artist))
                    {
                        var trackFilter = new TrackFilter(FilterKey.Artist, "exclude", selectedTrack.Artist, FilterType.Equals);
                        // TestFilter runs against a fresh GetPlaylistArray() for every exclude
                        // entry while the menu is opening, so a track with an artist, a remixer, a
                        // label and three genres triggers six such calls.
                        var excludeArtistMenuItem = new ToolStripButton { Text = string.Format("Artist \"{0}\" ({1})", selectedTrack.Artist, FilterManager.TestFilter(trackFilter, _applicationController.GetPlaylistArray())), Tag = trackFilter };
                        excludeArtistMenuItem.Click += new EventHandler(ExcludeFilterMenuButtonClick);
                        ignoreMenu.DropDownItems.Add(excludeArtistMenuItem);
                    }
                    if (!string.IsNullOrEmpty(selectedTrack.Remixer))
                    {
                        var trackFilter = new TrackFilter(FilterKey.Remixer, "exclude", selectedTrack.Remixer, FilterType.Equals);
                        var excludeRemixerMenuItem = new ToolStripButton { Text = string.Format("Remixer \"{0}\" ({1})", selectedTrack.Remixer, FilterManager.TestFilter(trackFilter, _applicationController.GetPlaylistArray())), Tag = trackFilter };
                        excludeRemixerMenuItem.Click += new EventHandler(ExcludeFilterMenuButtonClick);
                        ignoreMenu.DropDownItems.Add(excludeRemixerMenuItem);
                    }
                    if (!string.IsNullOrEmpty(selectedTrack.PublishingLabel))
                    {
                        var trackFilter = new TrackFilter(FilterKey.Label, "exclude", selectedTrack.PublishingLabel, FilterType.Equals);
                        var excludeLabelMenuItem = new ToolStripButton { Text = string.Format("Label \"{0}\" ({1})", selectedTrack.PublishingLabel, FilterManager.TestFilter(trackFilter, _applicationController.GetPlaylistArray())), Tag = trackFilter };
                        excludeLabelMenuItem.Click += new EventHandler(ExcludeFilterMenuButtonClick);
                        ignoreMenu.DropDownItems.Add(excludeLabelMenuItem);
                    }
                    // The Count check adds nothing beyond the foreach, which already runs zero
                    // times on an empty genre list.
                    if (selectedTrack.Genres.Count > 0)
                        foreach (string genre in selectedTrack.Genres)
                        {
                            var trackFilter = new TrackFilter(FilterKey.Genre, "exclude", genre, FilterType.Equals);
                            var excludeGenreMenuItem = new ToolStripButton { Text = string.Format("Genre \"{0}\" ({1})", genre, FilterManager.TestFilter(trackFilter, _applicationController.GetPlaylistArray())), Tag = trackFilter };
                            excludeGenreMenuItem.Click += new EventHandler(ExcludeFilterMenuButtonClick);
                            ignoreMenu.DropDownItems.Add(excludeGenreMenuItem);
                        }

                    //Add hidden dummy button to prevent lazy menu from looking odd
                    ignoreMenu.DropDownItems.Add(dummyGetMoreButton);

                    seeItOnMenu = new ToolStripMenuItem { Text = "See it on" };
                    PlaylistContextMenuStrip.Items.Add(seeItOnMenu);
                    // When the track has no Sources, See it on stays an empty submenu and Find it
                    // on below is left empty as well.
                    if (selectedTrack.Sources != null)
                    {
                        foreach (DLL_TrackSource source in selectedTrack.Sources)
                        {
                            // Every link item, here and under Find it on, shares
                            // SeeItOnMenuButtonClick and carries its prebuilt URL in Tag, so the
                            // URL is fixed when the menu opens.
                            var seeItOnMenuItem = new ToolStripButton { Text = source.Source, Tag = _applicationController.BuildSeeItOnURL(source) };
                            seeItOnMenuItem.Click += new EventHandler(SeeItOnMenuButtonClick);
                            seeItOnMenu.DropDownItems.Add(seeItOnMenuItem);
                        }
                        seeItOnMenu.DropDownItems.Add(dummyGetMoreButton);
                    }

                    findItOnMenu = new ToolStripMenuItem { Text = "Find it on", AutoSize = true };
                    PlaylistContextMenuStrip.Items.Add(findItOnMenu);

                    if (selectedTrack.Sources != null)
                    {
                        // Custom links 0 and 1 are always placed first and the loop below starts
                        // at 2, so GetCustomFindItOnLinks() must return at least two entries or
                        // indexing throws.
                        var spotifyMenuItem = new ToolStripButton { Text = _applicationController.GetCustomFindItOnLinks()[0].Label, Tag = _applicationController.GetCustomFindItOnLinks()[0].GetURL(selectedTrack) };
                        spotifyMenuItem.Click += new EventHandler(SeeItOnMenuButtonClick);
                        findItOnMenu.DropDownItems.Add(spotifyMenuItem);

                        var sollavanMenuItem = new ToolStripButton { Text = _applicationController.GetCustomFindItOnLinks()[1].Label, Tag = _applicationController.GetCustomFindItOnLinks()[1].GetURL(selectedTrack) };
                        sollavanMenuItem.Click += new EventHandler(SeeItOnMenuButtonClick);
                        findItOnMenu.DropDownItems.Add(sollavanMenuItem);

                        // Resulting order, for example with four custom links and three
                        // find-friendly datasources: link 0, link 1, the three datasources, then
                        // links 2 and 3.
                        foreach (TrackDatasource trackDatasource in _applicationController.GetFindFriendlyDatasources())
                        {
                            var findItOnMenuItem = new ToolStripButton { Text = trackDatasource.GetName(), Width = 80, AutoSize = true, Tag = trackDatasource.BuildFindItOnURL(selectedTrack) };
                            findItOnMenuItem.Click += new EventHandler(SeeItOnMenuButtonClick);
                            findItOnMenu.DropDownItems.Add(findItOnMenuItem);
                        }

                        // The array is fetched again on each iteration and for each property read;
                        // Length is re-read every pass, so the loop bound follows whatever the
                        // latest call returns.
                        for (int i = 2; i < _applicationController.GetCustomFindItOnLinks().Length; i++)
                        {
                            var customFindItOnMenuItem = new ToolStripButton { Text = _applicationController.GetCustomFindItOnLinks()[i].Label, Tag = _applicationController.GetCustomFindItOnLinks()[i].GetURL(selectedTrack) };
                            customFindItOnMenuItem.Click += new EventHandler(SeeItOnMenuButtonClick);
                            findItOnMenu.DropDownItems.Add(customFindItOnMenuItem);
                        }
                    }

                    playFromHereMenuButton = new ToolStripButton { Text = "Play from here", Tag = selectedTrack };
                    playFromHereMenuButton.Click += new EventHandler(PlayMenuButtonClick);
                    PlaylistContextMenuStrip.Items.Add(playFromHereMenuButton);

                    markUnlistenedMenuButton = new ToolStripButton { Text = "Mark as Not listened", Tag = selectedTracks };
                    markUnlistenedMenuButton.Click += new EventHandler(MarkUnlistenedMenuButtonClick);
                    PlaylistContextMenuStrip.Items.Add(markUnlistenedMenuButton);

                    // Clearing acts on the whole selection, but whether the item is enabled
                    // depends only on the clicked track being preloaded.
                    clearPreloadMenuButton = new ToolStripButton { Text = "Clear offline preview", Tag = selectedTracks };
                    clearPreloadMenuButton.Click += new EventHandler(ClearPreloadMenuButtonClick);
                    if (!selectedTrack.IsPreloaded())
                    {
                        clearPreloadMenuButton.Enabled = false;
                    }
                    PlaylistContextMenuStrip.Items.Add(clearPreloadMenuButton);

                    removeMenuButton = new ToolStripButton { Text = "Remove", AutoSize = true, Tag = selectedTracks };
                    removeMenuButton.Click += new EventHandler(RemovePlaylistTrackMenuButtonClick);
                    PlaylistContextMenuStrip.Items.Add(removeMenuButton);

                    likeMenuButton = new ToolStripButton { Text = "Add to Shortlist", Tag = selectedTracks };
                    likeMenuButton.Click += new EventHandler(LikeMenuButtonClick);
                    PlaylistContextMenuStrip.Items.Add(likeMenuButton);
                }


                // Cancel is added to every menu that opens, with or without track items, and has
                // no Click handler attached here.
                ToolStripButton cancelMenuButton = new ToolStripButton { Text = "Cancel" };
                PlaylistContextMenuStrip.Items.Add(cancelMenuButton);
            }
            else
                e.Cancel = true;
        }



        /// <summary>
        /// Removes the tracks stored in the menu item's Tag; a one-track selection goes through the
        /// single-track call, and two or more go through the batch call with its own set of flags.
        /// </summary>
        private void RemovePlaylistTrackMenuButtonClick(object sender, EventArgs e)
        {
            ToolStripButton button = sender as ToolStripButton;
            if (button != null)
            {
                List<DLL_Track> selectedTracks = button.Tag as List<DLL_Track>;
                // A null Tag or an empty list does nothing.
                if (selectedTracks != null && selectedTracks.Count > 0)
                {
                    if (selectedTracks.Count == 1)
                        _applicationController.RemoveTrackFromPlaylist(selectedTracks[0], true, true);
                    else
                    {
                        _applicationController.RemoveTracksFromPlaylist(selectedTracks, true, true, true, false);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the model first, then unhighlights each affected row by looking it up with the
        /// ID from StringHelper.GetTrackID, so the row IDs must match that helper's format.
        /// </summary>
        private void MarkUnlistenedMenuButtonClick(object sender, EventArgs e)
        {
            ToolStripButton button = sender as ToolStripButton;
            if (button != null)
            {
                List<DLL_Track> selectedTracks = button.Tag as List<DLL_Track>;
                if (selectedTracks != null && selectedTracks.Count > 0)
                {
                    _applicationController.MarkPlaylistTracksAsNotListened(selectedTracks, true);

                    foreach (DLL_Track selectedTrack in selectedTracks)
                        UpdateGUIPlaylistItem(StringHelper.GetTrackID(selectedTrack), UpdateTracklistItemType.Unhighlight);
                }
            }
        }

        /// <summary>
        /// Passes the whole selection to ClearPreloads, even though the menu enabled this item
        /// based only on the clicked track.
        /// </summary>
        private void ClearPreloadMenuButtonClick(object sender, EventArgs e)
        {
            ToolStripButton button = sender as ToolStripButton;
            if (button != null)
            {
                List<DLL_Track> selectedTracks = button.Tag as List<DLL_Track>;
                if (selectedTracks != null && selectedTracks.Count > 0)
                {
                    _applicationController.ClearPreloads(selectedTracks);
                }
            }
        }

        /// <summary>
        /// Starts playback at the track in Tag, then refreshes the playlist, the tab headings and
        /// the button states in that order.
        /// </summary>
        private void PlayMenuButtonClick(object sender, EventArgs e)
        {
            ToolStripButton button = sender as ToolStripButton;
            if (button != null)
            {
                DLL_Track selectedTrack = button.Tag as DLL_Track;
                _applicationController.PlayFromPlaylistTrack(selectedTrack);
                UpdatePlaylistGUI();
                UpdateTabHeadings();
                UpdateTrackListGUIControls();
            }
            // The selection is cleared even when the sender is not a ToolStripButton, so the next
            // Next press plays onward rather than from this row.
            PlaylistTrackList.SelectedItems.Clear();
        }

        /// <summary>
        /// Adds each tagged track to the shortlist one by one; unlike the other bulk handlers there
        /// is no count check, and an empty list simply loops zero times.
        /// </summary>
        private void LikeMenuButtonClick(object sender, EventArgs e)
        {
            ToolStripButton button = sender as ToolStripButton;
            if (button != null)
            {
                List<DLL_Track> selectedTracks = button.Tag as List<DLL_Track>;
                if (selectedTracks != null)
                {
                    foreach (DLL_Track selectedTrack in selectedTracks)
                    {
                        _applicationController.LikePlaylistTrack(selectedTrack, true);
                    }
                }
            }
            PlaylistTrackList.SelectedItems.Clear();
        }

        /// <summary>
        /// Exclude filters are added and applied to the playlist at once through
        /// AddFilterAndFilterPlaylist, and then the list view is rebuilt to drop the matching rows.
        /// </summary>
        private void ExcludeFilterMenuButtonClick(object sender, EventArgs e)
        {
            // While a background job is running the filter is not added at all, but the selection
            // below is still cleared.
            if (!BackgroundJobManager.IsProcessing(true))
            {
                ToolStripButton button = sender as ToolStripButton;
                if (button != null)
                {
                    TrackFilter trackFilter = button.Tag as TrackFilter;
                    _applicationController.AddFilterAndFilterPlaylist(trackFilter);
                    RebuildGUIPlaylist();
                }
            }
            PlaylistTrackList.SelectedItems.Clear();
        }

        /// <summary>
        /// Include filters use AddFilter only, so existing playlist tracks are not re-filtered here
        /// before the rebuild.
        /// </summary>
        private void IncludeFilterMenuButtonClick(object sender, EventArgs e)
        {
            if (!BackgroundJobManager.IsProcessing(true))
            {
                ToolStripButton button = sender as ToolStripButton;
                if (button != null)
                {
                    TrackFilter trackFilter = button.Tag as TrackFilter;
                    _applicationController.AddFilter(trackFilter);
                    RebuildGUIPlaylist();
                }
            }
            PlaylistTrackList.SelectedItems.Clear();
        }


        /// <summary>
        /// Tells whether the selected tab is the page keyed "PlaylistTab"; off the UI thread it
        /// calls itself through Invoke so the tab control is read on its own thread.
        /// </summary>
        private bool PlaylistIsFocussed()
        {
            if (InvokeRequired)
            {
                PlaylistIsFocussedCallback d = new PlaylistIsFocussedCallback(PlaylistIsFocussed);
                return (bool)Invoke(d, new object[] { });
            }
            else
                if (TrackListTabs.SelectedTab == TrackListTabs.TabPages["PlaylistTab"])
                    return true;
            return false;
        }

        /// <summary>
        /// Shortlist counterpart of PlaylistIsFocussed, matching the page keyed "ShortlistTab".
        /// </summary>
        private bool ShortlistIsFocussed()
        {
            if (InvokeRequired)
            {
                ShortlistIsFocussedCallback d = new ShortlistIsFocussedCallback(ShortlistIsFocussed);
                return (bool)Invoke(d, new object[] { });
            }
            else
                if (TrackListTabs.SelectedTab == TrackListTabs.TabPages["ShortlistTab"])
                    return true;
            return false;
        }

        /// <summary>
        /// Returns the first selected row's track in the requested list, or null when nothing is
        /// selected, the row's Tag is not a DLL_Track, or the list type is neither playlist nor
        /// shortlist.
        /// </summary>
        private DLL_Track GetTrackFromSelectedTrackListItem(TrackListType trackListType)
        {
            if (trackListType == TrackListType.Playlist)
                if (PlaylistTrackList.SelectedItems.Count > 0)
                    return PlaylistTrackList.SelectedItems[0].Tag as DLL_Track;

            if (trackListType == TrackListType.Shortlist)
                if (ShortlistTrackList.SelectedItems.Count > 0)
                    return ShortlistTrackList.SelectedItems[0].Tag as DLL_Track;
            return null;
        }

        /// <summary>
        /// Does nothing while the current track is being skipped; otherwise the fast-listen timer
        /// is stopped before the track change and reset after it, so the new track gets a fresh
        /// timer.
        /// </summary>
        private void NextPlayButtonClick(object sender, EventArgs e)
        {
            if (!_applicationController.IsSkippingCurrentTrack())
            {
                _applicationController.StopFastListenTimer();
                if (PlaylistIsFocussed())
                {
                    DLL_Track playlistSelectedTrack = GetTrackFromSelectedTrackListItem(TrackListType.Playlist);
                    // A selected row takes priority: playing starts from it and the selection is
                    // cleared, so the next press advances normally; with no selection it moves to
                    // the next track.
                    if (playlistSelectedTrack != null)
                    {
                        _applicationController.PlayFromPlaylistTrack(playlistSelectedTrack);
                        PlaylistTrackList.SelectedItems.Clear();
                    }
                    else
                        _applicationController.PlayNextPlaylistTrack();
                    UpdatePlaylistGUI();
                }
                // Each tab branch checks its own tab; the playlist and shortlist sides use
                // separate controller calls and separate GUI refreshes.
                if (ShortlistIsFocussed())
                {
                    DLL_Track shortlistSelectedTrack = GetTrackFromSelectedTrackListItem(TrackListType.Shortlist);
                    if (shortlistSelectedTrack != null)
                    {
                        _applicationController.PlayFromShortlistTrack(shortlistSelectedTrack);
                        ShortlistTrackList.SelectedItems.Clear();
                    }
                    else
                        _applicationController.PlayNextShortlistTrack();
                    UpdateShortlistGUI();
                }
                _applicationController.ResetFastListenTimer();
                UpdateTabHeadings();
                UpdateTrackListGUIControls();
            }
        }

        /// <summary>
        /// Same skip guard and timer stop/reset as NextPlayButtonClick, but it ignores the
        /// selection and always steps back in whichever list's tab is selected.
        /// </summary>
        private void PreviousButtonClick(object sender, EventArgs e)
        {
            if (!_applicationController.IsSkippingCurrentTrack())
            {
                _applicationController.StopFastListenTimer();
                if (PlaylistIsFocussed())
                {
                    _applicationController.PlayPreviousPlaylistTrack();
                    UpdatePlaylistGUI();
                }
                if (ShortlistIsFocussed())
                {
                    _applicationController.PlayPreviousShortlistTrack();
                    UpdateShortlistGUI();
                }
                _applicationController.ResetFastListenTimer();
                UpdateTrackListGUIControls();
            }
        }

        /// <summary>
        /// One button with two meanings, matching the text UpdateTrackListGUIControls gives it: on
        /// the playlist tab it adds tracks to the shortlist, on the shortlist tab it removes them.
        /// </summary>
        private void LikeRemoveButtonClick(object sender, EventArgs e)
        {
            if (PlaylistIsFocussed())
            {
                // Selected rows take priority; with none selected the currently playing playlist
                // track is added instead.
                if (PlaylistTrackList.SelectedItems.Count > 0)
                {
                    foreach (ListViewItem item in PlaylistTrackList.SelectedItems)
                    {
                        _applicationController.LikePlaylistTrack(item.Tag as DLL_Track, true);
                    }
                }
                else
                {
                    _applicationController.LikeCurrentPlaylistTrack();
                }
            }
            if (ShortlistIsFocussed())
            {

                if (ShortlistTrackList.SelectedItems.Count > 0)
                {
                    var tracks = new List<DLL_Track>();
                    foreach (ListViewItem item in ShortlistTrackList.SelectedItems)
                        tracks.Add(item.Tag as DLL_Track);
                    // One selected row uses the single-track removal call, and several use the
                    // batch call with its own flags.
                    if (tracks.Count == 1) //only one selected item
                        _applicationController.RemoveTrackFromShortlist(tracks[0], false, true);
                    else
                        _applicationController.RemoveTracksFromShortlist(tracks, true, true);
                }
                else
                    _applicationController.RemoveTrackFromShortlist(_applicationController.GetCurrentShortlistTrack(), false, true);
            }
        }
        #region Interface updates and feedback

        /// <summary>
        /// Produces titles such as "Playlist (12/40)" followed by three spaces and the
        /// remaining-time string, where 12 is the unlistened count and 40 the total, plus
        /// "Shortlist (5)".
        /// </summary>
        public void UpdateTabHeadings()
        {
            if (InvokeRequired)
            {
                UpdateTabHeadingsCallback d = new UpdateTabHeadingsCallback(UpdateTabHeadings);
                Invoke(d, new object[] { });
                // The return matters: without it the marshalled call would be followed by a
                // second, cross-thread update of the tab titles.
                return;
            }

            string remainingTimeString = _applicationController.GetRemainingPlaylistTimeString();

            TrackListTabs.TabPages["PlaylistTab"].Text = "Playlist (" + _applicationController.GetPlaylistUnlistenedTrackCount().ToString() + "/" + _applicationController.GetPlaylistTrackCount().ToString() + ")" + "   " + remainingTimeString;
            TrackListTabs.TabPages["ShortlistTab"].Text = "Shortlist (" + _applicationController.GetShortlistTrackCount().ToString() + ")";
        }

        /// <summary>
        /// Stretches column 1 of the playlist so that all columns together fill the list's width.
        /// </summary>
        private void AlignPlaylistColumnsToFit()
        {
            if (InvokeRequired)
            {
                AlignPlaylistColumnsToFitCallback d = new AlignPlaylistColumnsToFitCallback(AlignPlaylistColumnsToFit);
                Invoke(d, new object[] { });
                return;
            }
            if (PlaylistTrackList.Columns.Count > 0)
                PlaylistTrackList.Columns[1].Width = GetHorizontalSpaceAvailableForTracklist(PlaylistTrackList, 1);
        }

        private void AlignShortlistColumnsToFit()
        {
            if (InvokeRequired)
            {
                AlignShortlistColumnsToFitCallback d = new AlignShortlistColumnsToFitCallback(AlignShortlistColumnsToFit);
                Invoke(d, new object[] { });
                return;
            }
            // Like the playlist version, but it also forces a Refresh after resizing.
            if (ShortlistTrackList.Columns.Count > 0)
            {
                ShortlistTrackList.Columns[1].Width = GetHorizontalSpaceAvailableForTracklist(ShortlistTrackList, 1);
                ShortlistTrackList.Refresh();
            }
        }
        /// <summary>
        /// Returns the control width minus every other column's width minus a fixed 25; for example
        /// a width of 600 with columns of 50, 200 and 120, resizing column 1, gives 600 - 50 - 120
        /// - 25 = 405.
        /// </summary>
        private int GetHorizontalSpaceAvailableForTracklist(ListView oContainer, int columnToResize)
        {

            int space = oContainer.Width;

            for (int i = 0; i < oContainer.Columns.Count; i++)
            {
                if (i != columnToResize)
                    space = space - oContainer.Columns[i].Width;
            }


            // The result can go to zero or below when the other columns are wider than the
            // control.
            return space - 25;
        }

        /// <summary>
        /// Sets the text, visibility and enabled state of the transport controls for whichever tab
        /// is selected; the work runs only on the UI thread, in the else branch, after any Invoke.
        /// </summary>
        public void UpdateTrackListGUIControls()
        {
            if (InvokeRequired)
            {
                UpdateTrackListGUIControlsCallback d = new
                UpdateTrackListGUIControlsCallback(UpdateTrackListGUIControls);
                Invoke(d, new object[] { });
            }
            else
            {
                if (PlaylistIsFocussed())
                {
                    LikeRemoveButton.Text = "Add to Shortlist";
                    // The remote button and the skip-artist/label controls show only when the
                    // playlist tab is selected and the playlist is also the active list for
                    // playback.
                    RemoteButton.Visible = _applicationController.GetActiveTrackListType().Equals(TrackListType.Playlist);
                    UpdateSkipArtistLabelButtonsVisibility(_applicationController.GetActiveTrackListType().Equals(TrackListType.Playlist));

                    // With no current track, Next reads "Play >" and Previous and Skip are
                    // disabled; once a track is current, Next reads "Next >>".
                    if (_applicationController.GetCurrentPlaylistTrack() == null)
                    {
                        NextButton.Text = "Play >";
                        PreviousButton.Enabled = false;
                        SkipButton.Enabled = false;
                    }
                    else
                    {
                        NextButton.Text = "Next >>";
                        PreviousButton.Enabled = true;
                        SkipButton.Enabled = true;
                    }

                    // An empty playlist disables Next and the skip-artist/label controls, whatever
                    // the current-track state set just above.
                    NextButton.Enabled = _applicationController.GetPlaylistTrackCount() == 0 ? false : true;
                    EnableSkipArtistLabelButtons(_applicationController.GetPlaylistTrackCount() == 0 ? false : true);

                    // Add to Shortlist needs either a selected row or a current track, the same
                    // two sources LikeRemoveButtonClick draws from.
                    if (PlaylistTrackList.SelectedItems.Count == 0 && _applicationController.GetCurrentPlaylistTrack() == null)
                        LikeRemoveButton.Enabled = false;
                    else
                        LikeRemoveButton.Enabled = true;
                }
                if (ShortlistIsFocussed())
                {
                    LikeRemoveButton.Text = "Remove";
                    if (_applicationController.GetCurrentShortlistTrack() == null)
                    {
                        NextButton.Text = "Play >";
                        PreviousButton.Enabled = false;
                        SkipButton.Enabled = false;
                    }
                    else
                    {
                        NextButton.Text = "Next >>";
                        PreviousButton.Enabled = true;
                        SkipButton.Enabled = true;
                    }

                    NextButton.Enabled = _applicationController.GetShortlistTrackCount() == 0 ? false : true;

                    // The shortlist tab always hides the remote button and the skip-artist/label
                    // controls.
                    RemoteButton.Visible = false;
                    UpdateSkipArtistLabelButtonsVisibility(false);

                    if (ShortlistTrackList.SelectedItems.Count == 0 && _applicationController.GetCurrentShortlistTrack() == null)
                        LikeRemoveButton.Enabled = false;
                    else
                        LikeRemoveButton.Enabled = true;
                }
            }
        }


        #endregion

        /// <summary>
        /// Shows or hides the four skip-by-artist/label controls as one group; it has no
        /// InvokeRequired check, so callers must already be on the UI thread.
        /// </summary>
        private void UpdateSkipArtistLabelButtonsVisibility(bool visible)
        {
            NextArtistButton.Visible = visible;
            IgnoreArtistWhenSkippingCheckbox.Visible = visible;
            NextLabelButton.Visible = visible;
            IgnoreLabelWhenSkippingCheckbox.Visible = visible;
        }

        /// <summary>
        /// Enables or disables the same four controls as a group; like the visibility helper, it
        /// must be called on the UI thread.
        /// </summary>
        private void EnableSkipArtistLabelButtons(bool enabled)
        {
            NextArtistButton.Enabled = enabled;
            IgnoreArtistWhenSkippingCheckbox.Enabled = enabled;
            NextLabelButton.Enabled = enabled;
            IgnoreLabelWhenSkippingCheckbox.Enabled = enabled;
        }

        /// <summary>
        /// Copies the two ignore-when-skipping flags from the application settings into their
        /// checkboxes; it only reads settings and writes nothing back.
        /// </summary>
        private void UpdateSkipArtistLabelCheckboxState()
        {
            DLL_Settings settings = _applicationController.GetApplicationSettings();
            IgnoreArtistWhenSkippingCheckbox.Checked = settings.IgnoreArtistWhenSkipping;
            IgnoreLabelWhenSkippingCheckbox.Checked = settings.IgnoreLabelWhenSkipping;
        }
    }
}
