/*
 * Event handlers for the main window that forward user actions to _applicationController, open
 * modal dialogs and store settings. The six remove-by buttons share a single context menu. Each
 * one tags the menu with a criterion string and then shows it below itself. The label and artist
 * handlers read the Tag of the ToolStripButton that was clicked and remove matching playlist
 * tracks. Some dialogs are kept in fields and reused. The credentials dialog is disposed and
 * recreated each time it opens. ShowDigUI opens the dig dialog only when no background job is
 * running, then opens at most one follow-up dialog based on the flags that dialog set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Core;
using Core.Analytics;
using APICommon;

namespace Sollavan
{
    public partial class MainGUI : Form
    {
        void LabelMenuButtonClick(object sender, System.EventArgs e)
        {
            // The clicked ToolStripButton carries the label value in its Tag. That value decides
            // which playlist tracks are removed.
            string contextMenuTag = (sender as ToolStripButton).Tag as string;
            _applicationController.RemoveTracksFromPlaylistByLabel(contextMenuTag, true);
        }

        void ArtistMenuButtonClick(object sender, System.EventArgs e)
        {
            // The artist value comes from the clicked button's Tag, just as in the label handler
            // above.
            string contextMenuTag = (sender as ToolStripButton).Tag as string;
            _applicationController.RemoveTracksFromPlaylistByArtist(contextMenuTag, true);
        }
    
        void RemoveBySourceButtonClick(object sender, System.EventArgs e)
        {
            Button button = (Button)sender;
            // (0, Height) is the button's bottom-left corner in client coordinates. PointToScreen
            // turns it into screen coordinates so the menu opens directly under the button. For
            // example, a 23 px high button whose top-left is at screen (100, 200) gives (100,
            // 223).
            Point p = new Point(0, button.Height);
		    p = button.PointToScreen(p);
			button.Enabled = false;

            // Tag records which criterion the menu was opened for. The same strip is shared by all
            // six remove-by buttons, so it has to be set before every Show.
            playlistRemoveByXContextMenuStrip.Tag = "source";
			playlistRemoveByXContextMenuStrip.Show(p);

			button.Enabled = true;
        }

		void RemoveByGenreButtonClick(object sender, EventArgs e)
		{
			Button button = (Button)sender;
			Point p = new Point(0, button.Height);
			p = button.PointToScreen(p);
			button.Enabled = false;

			// Same steps as the source button. Only the criterion string stored in the shared
			// menu's Tag differs.
			playlistRemoveByXContextMenuStrip.Tag = "genre";
			playlistRemoveByXContextMenuStrip.Show(p);

			button.Enabled = true;
		}

		void RemoveByLabelButtonClick(object sender, EventArgs e)
		{
			Button button = (Button)sender;
			Point p = new Point(0, button.Height);
			p = button.PointToScreen(p);
			button.Enabled = false;

			playlistRemoveByXContextMenuStrip.Tag = "label";
			playlistRemoveByXContextMenuStrip.Show(p);

			button.Enabled = true;
		}

		void RemoveByArtistButtonClick(object sender, System.EventArgs e)
		{
			Button button = (Button)sender;
			Point p = new Point(0, button.Height);
			p = button.PointToScreen(p);
			button.Enabled = false;

			playlistRemoveByXContextMenuStrip.Tag = "artist";
			playlistRemoveByXContextMenuStrip.Show(p);

			button.Enabled = true;
		}

		void RemoveByAgeButtonClick(object sender, EventArgs e)
		{
			Button button = (Button)sender;
			Point p = new Point(0, button.Height);
			p = button.PointToScreen(p);
			button.Enabled = false;

			playlistRemoveByXContextMenuStrip.Tag = "age";
			playlistRemoveByXContextMenuStrip.Show(p);

			button.Enabled = true;
		}

		void RemoveByBPMButtonClick(object sender, EventArgs e)
		{
			Button button = (Button)sender;
			Point p = new Point(0, button.Height);
			p = button.PointToScreen(p);
			button.Enabled = false;

			// The "bpm" tag follows the same pattern as the other five remove-by handlers.
			playlistRemoveByXContextMenuStrip.Tag = "bpm";
			playlistRemoveByXContextMenuStrip.Show(p);

			button.Enabled = true;
		}

        void ListenOfflinePlaylistButtonClick(object sender, EventArgs e)
        {
            // Preloading starts only when at least one playlist track has not been preloaded yet.
            // A count of zero does nothing.
            if (_applicationController.GetPlaylistNonPreloadedTracksCount() > 0)
            {
				_applicationController.PreloadTracks(APICommon.Common.TrackListType.Playlist);
			}
        }

        void ListenOfflineShortlistButtonClick(object sender, EventArgs e)
        {
			// Same guard as the playlist handler, but it uses the shortlist's count of tracks that
			// are not yet preloaded.
			if (_applicationController.GetShortlistNonPreloadedTracksCount() > 0)
			{
				_applicationController.PreloadTracks(APICommon.Common.TrackListType.Shortlist);
			}
		}

        void IgnoreArtistWhenSkippingCheckboxCheckedChanged(object sender, System.EventArgs e)
        {
            // The new value is written to the settings object and saved right away, so each
            // checkbox toggle is stored on its own.
            _applicationController.GetApplicationSettings().IgnoreArtistWhenSkipping = IgnoreArtistWhenSkippingCheckbox.Checked;
            _applicationController.SaveApplicationSettings();
        }

        void IgnoreLabelWhenSkippingCheckboxCheckedChanged(object sender, System.EventArgs e)
        {
            _applicationController.GetApplicationSettings().IgnoreLabelWhenSkipping = IgnoreLabelWhenSkippingCheckbox.Checked;
            _applicationController.SaveApplicationSettings();
        }

        void DigToolStripMenuItemClick(object sender, System.EventArgs e)
        {
            ShowDigUI();
        }

		void ShowDigUI()
		{
			// worker may be added during prefilter, which we want to incorporate
			if (!BackgroundJobManager.IsProcessing(true))
			{
				// show dig UI
				GetMusicGUI getMusic = new GetMusicGUI(_applicationController);
				// ShowDialog blocks until the dig dialog closes, so the flags read afterwards hold
				// the user's choice. They are tested in order, and only the first true flag opens
				// its dialog.
				getMusic.ShowDialog();

				// check result
				if (getMusic.OpenConfigurationWizardOnClose)
				{
					ShowConfigurationWizard(false);
				}
				else if (getMusic.OpenWhoIFollowOnClose)
				{
					ShowWhoIFollowUI();
				}
				else if (getMusic.OpenSourcesSettingsOnClose)
				{
					ShowSourcesSettingsUI();
				}
			}
		}

        void ShowWhoIFollowUI()
        {
            WhoIFollowGUI whoIFollow = new WhoIFollowGUI(_applicationController);
            whoIFollow.ShowDialog();
        }

        void ShowApplyFixUI()
        {
            // The instance is created on first use and kept in the field. Later openings show the
            // same form again rather than building a new one.
            if (_applyFixUI == null)
            {
                _applyFixUI = new ApplyFixGUI(_applicationController);
            }
            _applyFixUI.ShowDialog();
        }

        void ShowSourcesSettingsUI()
		{
			// A new sources dialog is built on every call, unlike the cached dialogs in this
			// class.
			var sourcesUI = new SourcesGUI(_applicationController);
			sourcesUI.ShowDialog();
		}

        void ShowManageDevicesUI()
        {
            if (_manageDevicesUI == null)
            {
                _manageDevicesUI = new ManageDevicesGUI(_applicationController);
            }
            _manageDevicesUI.ShowDialog();
        }

        void ShowManageCredentialsUI(string walletKey)
        {
            if (_manageCredentialsUI == null)
            {
                // walletKey reaches the dialog only through this constructor.
                _manageCredentialsUI = new ManageCredentialsGUI(_applicationController, walletKey);
            }
            _manageCredentialsUI.ShowDialog();
            // Disposing and clearing the field after the dialog closes means the next call builds
            // a fresh dialog. That dialog then receives whatever walletKey that call passes.
            _manageCredentialsUI.Dispose();
            _manageCredentialsUI = null;
        }

		void ChatToolStripMenuItemClick(object sender, System.EventArgs e)
		{
			if (_chatUI == null)
			{
				// The chat user ID is read once, when the chat dialog is first created. Later
				// openings reuse that instance.
				_chatUI = new ChatGUI(_applicationController.GetChatUserID());
			}
			_chatUI.ShowDialog();
		}

		void GetMusicButtonClick(object sender, System.EventArgs e)
		{
			ShowDigUI();
		}

		void WhoIFollowToolStripMenuItemClick(object sender, System.EventArgs e)
		{
			ShowWhoIFollowUI();
		}

		void AutoSyncImageButtonClick(object sender, System.EventArgs e)
		{
			_applicationController.DoAutoSync();
		}

		void ApplyFixToolStripMenuItemClick(object sender, System.EventArgs e)
		{
            ShowApplyFixUI();
		}

		void ManageDevicesToolStripMenuItemClick(object sender, System.EventArgs e)
        {
            ShowManageDevicesUI();
        }

        void SoundeoToolStripMenuItemClick(object sender, System.EventArgs e)
        {
            // A fixed wallet key selects which credentials the dialog manages.
            ShowManageCredentialsUI("SoundeoWeb");
        }

        void ShowStatisticsToolStripMenuItemClick(object sender, System.EventArgs e)
        {
            StatsGUI stats = new StatsGUI();
            stats.ShowDialog();
        }

        void connectToSpotifyToolStripMenuItemClick(object sender, EventArgs e)
        {
            // Connecting is attempted only when the controller reports no existing connection.
            if (!_applicationController.IsConnectedToSpotify(true))
            {
                _applicationController.ConnectToSpotify();
            }
        }

        void disconnectFromSpotifyToolStripMenuItemClick(object sender, EventArgs e)
        {
            // Disconnecting is attempted only when the controller reports an active connection.
            if (_applicationController.IsConnectedToSpotify(true))
            {
                _applicationController.DisconnectFromSpotify();
            }
        }

        private void MainGUI_Activated(object sender, EventArgs e)
        {
            // use 'PlaylistIsFocussed' to choose what to track between Playlist/Shortlist. No possibility to see both at same time) 
            AppClient.ViewScreen(PlaylistIsFocussed() ? Core.Analytics.Screen.Playlist : Core.Analytics.Screen.Shortlist);
        }

		private void FindTracksAlreadyHeardToolStripMenuItem_Click(object sender, EventArgs e)
		{
			_applicationController.FindPlaylistTracksInListeningHistory();
		}

		private void getStartedWithEmailToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ShowGetStartedWithEmailUI();
		}

		private void ShowGetStartedWithEmailUI()
		{
			// Cached like the apply-fix and manage-devices dialogs, so the same form is reused
			// across openings.
			if (_getStartedWithEmailUI == null)
			{
				_getStartedWithEmailUI = new GetStartedWithEmailGUI(_applicationController);
			}
			_getStartedWithEmailUI.ShowDialog();
		}

		protected override void Dispose(bool disposing)
		{
			// The designer's components are released only when disposing is true, which means
			// Dispose was called directly rather than during finalization. base.Dispose then
			// releases the form itself.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
