/*
 * A small, always-on-top remote window that embeds a Windows Media Player control and forwards
 * button clicks and global hotkeys to the application controller. The constructor registers six
 * hotkeys, embeds the player, routes its position, error and buffering events to controller
 * handlers, and loads checkbox state. WndProc turns hotkey messages into button clicks, so
 * keyboard and mouse input run the same handlers. The navigation handlers do nothing while a skip
 * is running; otherwise they stop the fast-listen timer, move through the playlist, reset the
 * timer and refresh the title bar. Closing the form unregisters the hotkeys.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AxWMPLib;
using Core;
using Core.MediaPlayer;
using Sollavan.Properties;
using Microsoft.AppCenter.Crashes;
using APICommon;
using APICommon.Common;
using log4net;

namespace Sollavan
{
	public class RemoteGUI : Form
	{
		/// <summary>
		/// Every button, checkbox and player event handler delegates to this controller. It is
		/// assigned before any checkbox state is set, because those setters can raise handlers that
		/// use it.
		/// </summary>
		private readonly ApplicationLogic _applicationController;
		/// <summary>
		/// Wrapper around the embedded player control, created in the constructor.
		/// </summary>
		public WinMediaPlayer MediaPlayer;

		private IContainer components;
		private Button BackButton;
		private Button NextButton;
		private Button SkipButton;
		private Button LikeButton;
		private Button PreviousButton;
		private CheckBox FastListen;
		private TableLayoutPanel InterfaceLayout;
		private Panel MediaPlayerContainer;
		private Button NextArtistButton;
		private TableLayoutPanel tableLayoutPanel1;
		private Button NextLabelButton;
		private CheckBox IgnoreArtistWhenSkippingCheckbox;
		private CheckBox IgnoreLabelWhenSkippingCheckbox;

		private static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		[DllImport("user32.dll")]
		private static extern bool RegisterHotKey(IntPtr hWnd, int id, int fsModifiers, int vk);

		[DllImport("user32.dll")]
		private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

		public RemoteGUI(ApplicationLogic applicationController)
		{
			InitializeComponent();

			// These hotkeys have no modifier and apply system-wide while this window's handle
			// exists. The Keys value is passed as the virtual-key code. Ids 0-5 must match the
			// WndProc cases and the unregister calls in RemoteGUIFormClosing. Where user32 is
			// missing (Mono), the window opens without them.
			try
			{
				RegisterHotKey(Handle, 0, 0, Keys.N.GetHashCode());
				RegisterHotKey(Handle, 1, 0, Keys.Space.GetHashCode());
				RegisterHotKey(Handle, 2, 0, Keys.P.GetHashCode());
				RegisterHotKey(Handle, 3, 0, Keys.S.GetHashCode());
				RegisterHotKey(Handle, 4, 0, Keys.A.GetHashCode());
				RegisterHotKey(Handle, 5, 0, Keys.F.GetHashCode());
			}
			catch (TypeLoadException exception)
			{
				LogWriter.Warn("Remote hotkeys not registered: " + exception.Message);
			}

			_applicationController = applicationController;

			MediaPlayer = new WinMediaPlayer("RemoteWindowsMediaPlayer", 2);
			((ISupportInitialize)MediaPlayer.GetPlayerObject()).BeginInit();
			// The panel is found by the Name set in InitializeComponent. If the panel is renamed,
			// the indexer returns null and this line throws.
			InterfaceLayout.Controls["MediaPlayerContainer"].Controls.Add((AxWindowsMediaPlayer)MediaPlayer.GetPlayerObject());
			(MediaPlayer.GetPlayerObject() as AxWindowsMediaPlayer).Dock = DockStyle.Fill;
			((ISupportInitialize)MediaPlayer.GetPlayerObject()).EndInit();

			MediaPlayer.PositionChangedEvent += _applicationController.MediaPlayerPositionChangeHandler;
			MediaPlayer.ErrorEvent += _applicationController.MediaPlayerErrorHandler;
			MediaPlayer.BufferingStartedEvent += _applicationController.MediaPlayerBufferingStartedHandler;
			MediaPlayer.BufferingFinishedEvent += _applicationController.MediaPlayerBufferingFinishedHandler;

			_applicationController.SetContinuousPlay(MediaPlayer, true);

			// If the stored value is true, setting Checked raises FastListenCheckedChanged, which
			// calls EnableFastListen and UpdateTitleBar. That is why this runs after the
			// controller and player are set up.
			FastListen.Checked = _applicationController.IsFastListenEnabled();

			// A stored true value raises the matching CheckedChanged handler, which saves the same
			// value back to settings.
			UpdateSkipArtistLabelCheckboxState();

			UpdateTitleBar();
		}

		private void UpdateSkipArtistLabelCheckboxState()
		{
			DLL_Settings settings = _applicationController.GetApplicationSettings();

			IgnoreArtistWhenSkippingCheckbox.Checked = settings.IgnoreArtistWhenSkipping;
			IgnoreLabelWhenSkippingCheckbox.Checked = settings.IgnoreLabelWhenSkipping;
		}

		#region Button Hotkeys

		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
			// 786 is WM_HOTKEY (0x0312), and WParam holds the id given to RegisterHotKey. All
			// other messages were already handled by the base call.
			if (m.Msg != 786)
				return;

			// The id-to-action map is N→Next, Space→Next Artist, P→Previous, S→Skip, A→Like,
			// F→toggle FastListen. Toggling the checkbox raises its CheckedChanged handler as a
			// click would.
			switch (m.WParam.ToInt32())
			{
				case 0:
					NextButton.PerformClick();
					break;
				case 1:
					NextArtistButton.PerformClick();
					break;
				case 2:
					PreviousButton.PerformClick();
					break;
				case 3:
					SkipButton.PerformClick();
					break;
				case 4:
					LikeButton.PerformClick();
					break;
				case 5:
					FastListen.Checked = !FastListen.Checked;
					break;
			}
		}

		#endregion

		private void BackButtonClick(object sender, EventArgs e)
		{
			Close();
		}

		private void NextButtonClick(object sender, EventArgs e)
		{
			// Navigation is ignored while the controller reports a skip in progress, so two track
			// moves do not overlap.
			if (_applicationController.IsSkippingCurrentTrack())
			{
				return;
			}
			// The fast-listen timer is stopped around the track change and restarted afterwards
			// for the new track.
			_applicationController.StopFastListenTimer();
			_applicationController.PlayNextPlaylistTrack();
			_applicationController.ResetFastListenTimer();
			UpdateTitleBar();
		}

		private void PreviousButtonClick(object sender, EventArgs e)
		{
			if (_applicationController.IsSkippingCurrentTrack())
			{
				return;
			}
			_applicationController.StopFastListenTimer();
			_applicationController.PlayPreviousPlaylistTrack();
			_applicationController.ResetFastListenTimer();
			UpdateTitleBar();
		}

		public void UpdateTitleBar()
		{
			// This method is public and may be called off the UI thread. Invoke marshals the call
			// and blocks until the UI thread has run it.
			if (InvokeRequired)
			{
				var d = new UpdateTitleBarCallback(UpdateTitleBar);
				Invoke(d, new object[] { });
			}
			else
			{
				string remainingTimeAsString = _applicationController.GetRemainingPlaylistTimeString();
				string currentTrackAsString = "";

				DLL_Track track = _applicationController.GetCurrentPlaylistTrack();

				if (track != null)
				{
					if (track.Title != null)
					{
						currentTrackAsString = track.Artist + " - " + track.Title;
					}
				}

				// For example, 12 unlistened tracks out of 40 give "12/40 <remaining> : Artist -
				// Title". With no track or a null title, the text ends in " : ".
				string title = _applicationController.GetPlaylistUnlistenedTrackCount() + "/" + _applicationController.GetPlaylistTrackCount() + " " +
				               remainingTimeAsString + " : " + currentTrackAsString;
				Text = title;
			}
		}

		private void LikeButtonClick(object sender, EventArgs e)
		{
			_applicationController.LikeCurrentPlaylistTrack();
		}

		private void SkipButtonClick(object sender, EventArgs e)
		{
			if (!_applicationController.IsSkippingCurrentTrack())
			{
				// Unlike the navigation handlers, Skip does not stop the timer first and does not
				// refresh the title bar.
				_applicationController.SkipCurrentTrack(_applicationController.GetPlayerButtonSkipAmount());
				_applicationController.ResetFastListenTimer();
			}
		}

		private void FastListenCheckedChanged(object sender, EventArgs e)
		{
			_applicationController.EnableFastListen(FastListen.Checked);
			UpdateTitleBar();
		}

		/// <summary>
		/// Ids 0-5 are released here, while the window handle still exists, so the hotkeys do not
		/// stay registered to a dead window.
		/// </summary>
		private void RemoteGUIFormClosing(object sender, FormClosingEventArgs e)
		{
			try
			{
				UnregisterHotKey(Handle, 0);
				UnregisterHotKey(Handle, 1);
				UnregisterHotKey(Handle, 2);
				UnregisterHotKey(Handle, 3);
				UnregisterHotKey(Handle, 4);
				UnregisterHotKey(Handle, 5);
			}
			catch (TypeLoadException exception)
			{
				LogWriter.Warn("Remote hotkeys not unregistered: " + exception.Message);
			}
		}

		private void NextArtistButtonClick(object sender, EventArgs e)
		{
			NextArtist();
		}

		private void NextArtist()
		{
			if (_applicationController.IsSkippingCurrentTrack())
			{
				return;
			}
			_applicationController.StopFastListenTimer();
			_applicationController.PlayNextArtistPlaylistTrack();
			_applicationController.ResetFastListenTimer();
			UpdateTitleBar();
		}

		private void NextLabelButtonClick(object sender, EventArgs e)
		{
			NextLabel();
		}

		private void NextLabel()
		{
			if (_applicationController.IsSkippingCurrentTrack())
			{
				return;
			}
			_applicationController.StopFastListenTimer();
			_applicationController.PlayNextLabelPlaylistTrack();
			_applicationController.ResetFastListenTimer();
			UpdateTitleBar();
		}

		private void IgnoreArtistWhenSkippingCheckboxCheckedChanged(object sender, EventArgs e)
		{
			// The flag on the settings object is changed and then persisted right away, so each
			// tick of the checkbox is saved.
			DLL_Settings settings = _applicationController.GetApplicationSettings();
			settings.IgnoreArtistWhenSkipping = IgnoreArtistWhenSkippingCheckbox.Checked;
			_applicationController.SaveApplicationSettings();
		}

		private void IgnoreLabelWhenSkippingCheckboxCheckedChanged(object sender, EventArgs e)
		{
			DLL_Settings settings = _applicationController.GetApplicationSettings();
			settings.IgnoreLabelWhenSkipping = IgnoreLabelWhenSkippingCheckbox.Checked;
			_applicationController.SaveApplicationSettings();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Layout is a two-row table: a 48-pixel player row and a button strip that fills the rest.
		/// The strip has ten columns, with each ignore checkbox right after its Artist or Label
		/// button.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(RemoteGUI));
			BackButton = new Button();
			NextButton = new Button();
			SkipButton = new Button();
			LikeButton = new Button();
			PreviousButton = new Button();
			FastListen = new CheckBox();
			InterfaceLayout = new TableLayoutPanel();
			MediaPlayerContainer = new Panel();
			tableLayoutPanel1 = new TableLayoutPanel();
			NextArtistButton = new Button();
			NextLabelButton = new Button();
			IgnoreArtistWhenSkippingCheckbox = new CheckBox();
			IgnoreLabelWhenSkippingCheckbox = new CheckBox();
			InterfaceLayout.SuspendLayout();
			tableLayoutPanel1.SuspendLayout();
			SuspendLayout();

			// BackButton
			BackButton.Anchor = AnchorStyles.None;
			BackButton.Location = new Point(70, 3);
			BackButton.Name = "BackButton";
			BackButton.Size = new Size(61, 23);
			BackButton.TabIndex = 0;
			BackButton.Text = "Back";
			BackButton.UseVisualStyleBackColor = true;
			BackButton.Click += BackButtonClick;

			// NextButton
			NextButton.Anchor = AnchorStyles.Right;
			NextButton.Location = new Point(611, 3);
			NextButton.Name = "NextButton";
			NextButton.Size = new Size(64, 23);
			NextButton.TabIndex = 3;
			NextButton.Text = "Next >>";
			NextButton.UseVisualStyleBackColor = true;
			NextButton.Click += NextButtonClick;

			// SkipButton
			SkipButton.Anchor = AnchorStyles.Right;
			SkipButton.Location = new Point(271, 3);
			SkipButton.Name = "SkipButton";
			SkipButton.Size = new Size(61, 23);
			SkipButton.TabIndex = 4;
			SkipButton.Text = "Skip >";
			SkipButton.UseVisualStyleBackColor = true;
			SkipButton.Click += SkipButtonClick;

			// LikeButton
			LikeButton.Anchor = AnchorStyles.None;
			LikeButton.AutoSize = true;
			LikeButton.Location = new Point(206, 3);
			LikeButton.Name = "LikeButton";
			LikeButton.Size = new Size(59, 23);
			LikeButton.TabIndex = 5;
			LikeButton.Text = "+Shortlist";
			LikeButton.UseVisualStyleBackColor = true;
			LikeButton.Click += LikeButtonClick;

			// PreviousButton
			PreviousButton.Anchor = AnchorStyles.Left;
			PreviousButton.Location = new Point(3, 3);
			PreviousButton.Name = "PreviousButton";
			PreviousButton.Size = new Size(61, 23);
			PreviousButton.TabIndex = 6;
			PreviousButton.Text = "<< Previous";
			PreviousButton.UseVisualStyleBackColor = true;
			PreviousButton.Click += PreviousButtonClick;

			// FastListen
			FastListen.Anchor = AnchorStyles.None;
			FastListen.AutoSize = true;
			FastListen.Font = new Font("Microsoft Sans Serif", 6F, FontStyle.Regular, GraphicsUnit.Point, 0);
			FastListen.Location = new Point(139, 8);
			FastListen.Name = "FastListen";
			FastListen.Size = new Size(59, 14);
			FastListen.TabIndex = 10;
			FastListen.Text = "FastListen";
			FastListen.TextAlign = ContentAlignment.BottomLeft;
			FastListen.UseVisualStyleBackColor = true;
			FastListen.CheckedChanged += FastListenCheckedChanged;

			// InterfaceLayout
			InterfaceLayout.ColumnCount = 1;
			InterfaceLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 14.28571F));
			InterfaceLayout.Controls.Add(MediaPlayerContainer, 0, 0);
			InterfaceLayout.Controls.Add(tableLayoutPanel1, 0, 1);
			InterfaceLayout.Dock = DockStyle.Fill;
			InterfaceLayout.Location = new Point(0, 0);
			InterfaceLayout.Margin = new Padding(2, 2, 2, 2);
			InterfaceLayout.Name = "InterfaceLayout";
			InterfaceLayout.RowCount = 2;
			InterfaceLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 48F));
			InterfaceLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			InterfaceLayout.Size = new Size(682, 82);
			InterfaceLayout.TabIndex = 11;

			// MediaPlayerContainer
			MediaPlayerContainer.Dock = DockStyle.Fill;
			MediaPlayerContainer.Location = new Point(2, 2);
			MediaPlayerContainer.Margin = new Padding(2, 2, 2, 2);
			MediaPlayerContainer.Name = "MediaPlayerContainer";
			MediaPlayerContainer.Size = new Size(678, 44);
			MediaPlayerContainer.TabIndex = 11;

			// tableLayoutPanel1
			tableLayoutPanel1.ColumnCount = 10;
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10.299F));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 9.634551F));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
			tableLayoutPanel1.Controls.Add(PreviousButton, 0, 0);
			tableLayoutPanel1.Controls.Add(NextArtistButton, 5, 0);
			tableLayoutPanel1.Controls.Add(SkipButton, 4, 0);
			tableLayoutPanel1.Controls.Add(LikeButton, 3, 0);
			tableLayoutPanel1.Controls.Add(FastListen, 2, 0);
			tableLayoutPanel1.Controls.Add(BackButton, 1, 0);
			tableLayoutPanel1.Controls.Add(NextButton, 9, 0);
			tableLayoutPanel1.Controls.Add(NextLabelButton, 7, 0);
			tableLayoutPanel1.Controls.Add(IgnoreArtistWhenSkippingCheckbox, 6, 0);
			tableLayoutPanel1.Controls.Add(IgnoreLabelWhenSkippingCheckbox, 8, 0);
			tableLayoutPanel1.Dock = DockStyle.Fill;
			tableLayoutPanel1.Location = new Point(2, 50);
			tableLayoutPanel1.Margin = new Padding(2, 2, 2, 2);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 1;
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tableLayoutPanel1.Size = new Size(678, 30);
			tableLayoutPanel1.TabIndex = 13;

			// NextArtistButton
			NextArtistButton.Anchor = AnchorStyles.Right;
			NextArtistButton.Location = new Point(344, 3);
			NextArtistButton.Margin = new Padding(2, 2, 2, 2);
			NextArtistButton.Name = "NextArtistButton";
			NextArtistButton.Size = new Size(56, 23);
			NextArtistButton.TabIndex = 12;
			NextArtistButton.Text = "Artist >>";
			NextArtistButton.UseVisualStyleBackColor = true;
			NextArtistButton.Click += NextArtistButtonClick;

			// NextLabelButton
			NextLabelButton.Anchor = AnchorStyles.Right;
			NextLabelButton.Location = new Point(478, 3);
			NextLabelButton.Margin = new Padding(2, 2, 2, 2);
			NextLabelButton.Name = "NextLabelButton";
			NextLabelButton.Size = new Size(56, 23);
			NextLabelButton.TabIndex = 14;
			NextLabelButton.Text = "Label >>";
			NextLabelButton.UseVisualStyleBackColor = true;
			NextLabelButton.Click += NextLabelButtonClick;

			// IgnoreArtistWhenSkippingCheckbox
			IgnoreArtistWhenSkippingCheckbox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			IgnoreArtistWhenSkippingCheckbox.AutoSize = true;
			IgnoreArtistWhenSkippingCheckbox.Font = new Font("Microsoft Sans Serif", 6F, FontStyle.Regular, GraphicsUnit.Point, 0);
			IgnoreArtistWhenSkippingCheckbox.Location = new Point(405, 13);
			IgnoreArtistWhenSkippingCheckbox.Name = "IgnoreArtistWhenSkippingCheckbox";
			IgnoreArtistWhenSkippingCheckbox.Size = new Size(52, 14);
			IgnoreArtistWhenSkippingCheckbox.TabIndex = 15;
			IgnoreArtistWhenSkippingCheckbox.Text = "&& ignore";
			IgnoreArtistWhenSkippingCheckbox.TextAlign = ContentAlignment.BottomLeft;
			IgnoreArtistWhenSkippingCheckbox.UseVisualStyleBackColor = true;
			IgnoreArtistWhenSkippingCheckbox.CheckedChanged += IgnoreArtistWhenSkippingCheckboxCheckedChanged;

			// IgnoreLabelWhenSkippingCheckbox
			IgnoreLabelWhenSkippingCheckbox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			IgnoreLabelWhenSkippingCheckbox.AutoSize = true;
			IgnoreLabelWhenSkippingCheckbox.Font = new Font("Microsoft Sans Serif", 6F, FontStyle.Regular, GraphicsUnit.Point, 0);
			IgnoreLabelWhenSkippingCheckbox.Location = new Point(539, 13);
			IgnoreLabelWhenSkippingCheckbox.Name = "IgnoreLabelWhenSkippingCheckbox";
			IgnoreLabelWhenSkippingCheckbox.Size = new Size(52, 14);
			IgnoreLabelWhenSkippingCheckbox.TabIndex = 16;
			IgnoreLabelWhenSkippingCheckbox.Text = "&& ignore";
			IgnoreLabelWhenSkippingCheckbox.TextAlign = ContentAlignment.BottomLeft;
			IgnoreLabelWhenSkippingCheckbox.UseVisualStyleBackColor = true;
			IgnoreLabelWhenSkippingCheckbox.CheckedChanged += IgnoreLabelWhenSkippingCheckboxCheckedChanged;

			// RemoteGUI
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(682, 82);
			Controls.Add(InterfaceLayout);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Icon = (Icon)resources.GetObject("$this.Icon");
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "RemoteGUI";
			StartPosition = FormStartPosition.CenterParent;
			Text = "SollaVan";
			TopMost = true;
			FormClosing += RemoteGUIFormClosing;
			InterfaceLayout.ResumeLayout(false);
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			ResumeLayout(false);
		}

		/// <summary>
		/// Used by UpdateTitleBar to re-enter itself on the UI thread.
		/// </summary>
		private delegate void UpdateTitleBarCallback();
	}
}
