/*
 * Builds the main window's menus, track lists, buttons and nested layout panels, and wires control
 * events to handlers.
 */
using System;
using System.Windows.Forms;

using Sollavan.Library;

namespace Sollavan
{

  public partial class MainGUI : Form
  {
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainGUI));
      this.menuStrip1 = new System.Windows.Forms.MenuStrip();
      this.tracksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.digToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.getLatestToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.sinceLastFetchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.getLatestTwoDaysToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.getLatestOneWeekToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.getLatestTwoWeeksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.getLatestOneMonthToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.getLatestThreeMonthsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.getLatestFollowedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.sinceLastFetchToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.getLatestFollowedTwoDaysToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.getLatestFollowedOneWeekToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.getLatestFollowedTwoWeeksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.getLatestFollowedOneMonthToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.getLatestFollowedThreeMonthsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.buyShortlistToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.searchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.showToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.justTracksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.justStemsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.allToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.sortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.byTitleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.byArtistToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.byLabelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.byGenreToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.byReleaseDateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.byTimeAddedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.byBPMToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.bySourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ascendingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.descendingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.preloadToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.recheckPricesToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.findTracksAlreadyHeardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.tagToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.clearListenedToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.clearPreloadsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.emptyPlaylistToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.playlistToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.shortlistToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.markAllListenedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.exitToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.statisticsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.showToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.SyncToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.SendToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ReceiveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.autoSyncToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.syncNowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.manageDevicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.accountToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.getStartedWithEmailToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.connectToFacebookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.shareSollavanOnFacebookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.disconnectFromFacebookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.connectToSpotifyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.disconnectFromSpotifyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.wizardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.generalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.whoIFollowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.sourcesToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.filtersToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.credentialsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.soundeoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.networkToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.aboutToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.chatToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.newsletterSignupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.discussSollavanOnFacebookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.supportFAQsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.releaseNotesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.privacyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.termsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.debugModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.createAppReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.applyFixToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.FastListen = new System.Windows.Forms.CheckBox();
      this.RemoteButton = new System.Windows.Forms.Button();
      this.SkipButton = new System.Windows.Forms.Button();
      this.JobReportingContainer = new System.Windows.Forms.Panel();
      this.CancelJobButton = new System.Windows.Forms.Button();
      this.JobNameLabel = new System.Windows.Forms.Label();
      this.JobProgressBar = new Sollavan.Library.ProgressBarEx();
      this.LikeRemoveButton = new System.Windows.Forms.Button();
      this.PreviousButton = new System.Windows.Forms.Button();
      this.NextButton = new System.Windows.Forms.Button();
      this.TrackListTabs = new System.Windows.Forms.TabControl();
      this.PlaylistTab = new System.Windows.Forms.TabPage();
      this.PlaylistLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.RemoveByArtistButton = new System.Windows.Forms.Button();
      this.RemoveByLabelButton = new System.Windows.Forms.Button();
      this.RemoveByGenreButton = new System.Windows.Forms.Button();
      this.RemoveByAgeButton = new System.Windows.Forms.Button();
      this.RemoveBySourceButton = new System.Windows.Forms.Button();
      this.PlaylistTrackList = new Sollavan.Library.ListViewEx();
      this.Formats = new System.Windows.Forms.ColumnHeader();
      this.Title = new System.Windows.Forms.ColumnHeader();
      this.Artist = new System.Windows.Forms.ColumnHeader();
      this.Remixer = new System.Windows.Forms.ColumnHeader();
      this.PublishingLabel = new System.Windows.Forms.ColumnHeader();
      this.Genres = new System.Windows.Forms.ColumnHeader();
      this.BPM = new System.Windows.Forms.ColumnHeader();
      this.Sources = new System.Windows.Forms.ColumnHeader();
      this.Date = new System.Windows.Forms.ColumnHeader();
      this.PlaylistContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.playToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.filterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.nkjnkToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.TrackTypeImageList = new System.Windows.Forms.ImageList(this.components);
      this.ListenOfflinePlaylistButton = new System.Windows.Forms.Button();
      this.RemoveByBPMButton = new System.Windows.Forms.Button();
      this.ShortlistTab = new System.Windows.Forms.TabPage();
      this.ShortlistLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.ShortlistTrackList = new Sollavan.Library.ListViewEx();
      this.SLFormats = new System.Windows.Forms.ColumnHeader();
      this.SLTitle = new System.Windows.Forms.ColumnHeader();
      this.SLArtist = new System.Windows.Forms.ColumnHeader();
      this.SLRemixer = new System.Windows.Forms.ColumnHeader();
      this.SLDate = new System.Windows.Forms.ColumnHeader();
      this.SLCheapest = new System.Windows.Forms.ColumnHeader();
      this.ShortlistContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.ListenOfflineShortlistButton = new System.Windows.Forms.Button();
      this.BuyShortlistButton = new System.Windows.Forms.Button();
      this.RecheckPricesButton = new System.Windows.Forms.Button();
      this.PreviewInSpotifyButton = new System.Windows.Forms.Button();
      this.SaveUpdateFileDialog = new System.Windows.Forms.SaveFileDialog();
      this.InterfaceLayout = new System.Windows.Forms.TableLayoutPanel();
      this.MediaPlayerContainer = new System.Windows.Forms.Panel();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.NextArtistButton = new System.Windows.Forms.Button();
      this.NextLabelButton = new System.Windows.Forms.Button();
      this.IgnoreArtistWhenSkippingCheckbox = new System.Windows.Forms.CheckBox();
      this.IgnoreLabelWhenSkippingCheckbox = new System.Windows.Forms.CheckBox();
      this.FacebookConnectionLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.AccountConnectionFriendlyName = new System.Windows.Forms.Label();
      this.AccountConnectionAvatar = new System.Windows.Forms.PictureBox();
      this.AccountConnectionEmailAddress = new System.Windows.Forms.Label();
      this.QuickCommandsLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.FeedbackButton = new System.Windows.Forms.Button();
      this.GetMusicButton = new System.Windows.Forms.Button();
      this.AutoSyncImageButton = new System.Windows.Forms.Button();
      this.AutoSyncLocalChangesImageBox = new System.Windows.Forms.PictureBox();
      this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
      this.playlistRemoveByXContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.removeByJuhnoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.menuStrip1.SuspendLayout();
      this.JobReportingContainer.SuspendLayout();
      this.TrackListTabs.SuspendLayout();
      this.PlaylistTab.SuspendLayout();
      this.PlaylistLayoutPanel.SuspendLayout();
      this.PlaylistContextMenuStrip.SuspendLayout();
      this.ShortlistTab.SuspendLayout();
      this.ShortlistLayoutPanel.SuspendLayout();
      this.InterfaceLayout.SuspendLayout();
      this.tableLayoutPanel1.SuspendLayout();
      this.FacebookConnectionLayoutPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.AccountConnectionAvatar)).BeginInit();
      this.QuickCommandsLayoutPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.AutoSyncLocalChangesImageBox)).BeginInit();
      this.playlistRemoveByXContextMenuStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // menuStrip1
      // 
      this.menuStrip1.Dock = System.Windows.Forms.DockStyle.None;
      this.menuStrip1.Font = new System.Drawing.Font("Segoe UI", 11F);
      this.menuStrip1.GripMargin = new System.Windows.Forms.Padding(2, 2, 0, 2);
      this.menuStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
      this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tracksToolStripMenuItem,
            this.statisticsToolStripMenuItem,
            this.SyncToolStripMenuItem,
            this.accountToolStripMenuItem,
            this.settingsToolStripMenuItem,
            this.helpToolStripMenuItem});
      this.menuStrip1.Location = new System.Drawing.Point(0, 0);
      this.menuStrip1.Name = "menuStrip1";
      this.menuStrip1.Size = new System.Drawing.Size(1009, 49);
      this.menuStrip1.TabIndex = 1;
      this.menuStrip1.Text = "menuStrip1";
      // 
      // tracksToolStripMenuItem
      // 
      this.tracksToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.digToolStripMenuItem,
            this.getLatestToolStripMenuItem1,
            this.getLatestFollowedToolStripMenuItem,
            this.buyShortlistToolStripMenuItem,
            this.searchToolStripMenuItem,
            this.showToolStripMenuItem,
            this.sortToolStripMenuItem,
            this.preloadToolStripMenuItem1,
            this.recheckPricesToolStripMenuItem1,
            this.findTracksAlreadyHeardToolStripMenuItem,
            this.tagToolStripMenuItem,
            this.clearListenedToolStripMenuItem1,
            this.clearPreloadsToolStripMenuItem,
            this.emptyPlaylistToolStripMenuItem1,
            this.markAllListenedToolStripMenuItem,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem1});
      this.tracksToolStripMenuItem.Name = "tracksToolStripMenuItem";
      this.tracksToolStripMenuItem.Size = new System.Drawing.Size(118, 45);
      this.tracksToolStripMenuItem.Text = "&Tracks";
      this.tracksToolStripMenuItem.DropDownOpening += new System.EventHandler(this.TracksToolStripMenuItemDropDownOpening);
      // 
      // digToolStripMenuItem
      // 
      this.digToolStripMenuItem.Name = "digToolStripMenuItem";
      this.digToolStripMenuItem.Size = new System.Drawing.Size(595, 50);
      this.digToolStripMenuItem.Text = "Get Music";
      this.digToolStripMenuItem.Click += new System.EventHandler(this.DigToolStripMenuItemClick);
      // 
      // getLatestToolStripMenuItem1
      // 
      this.getLatestToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sinceLastFetchToolStripMenuItem,
            this.getLatestTwoDaysToolStripMenuItem,
            this.getLatestOneWeekToolStripMenuItem,
            this.getLatestTwoWeeksToolStripMenuItem,
            this.getLatestOneMonthToolStripMenuItem,
            this.getLatestThreeMonthsToolStripMenuItem});
      this.getLatestToolStripMenuItem1.Name = "getLatestToolStripMenuItem1";
      this.getLatestToolStripMenuItem1.Size = new System.Drawing.Size(595, 50);
      this.getLatestToolStripMenuItem1.Text = "&Get Latest";
      this.getLatestToolStripMenuItem1.Visible = false;
      // 
      // sinceLastFetchToolStripMenuItem
      // 
      this.sinceLastFetchToolStripMenuItem.Name = "sinceLastFetchToolStripMenuItem";
      this.sinceLastFetchToolStripMenuItem.Size = new System.Drawing.Size(365, 50);
      this.sinceLastFetchToolStripMenuItem.Text = "Since Last Fetch";
      this.sinceLastFetchToolStripMenuItem.Click += new System.EventHandler(this.GetLatestToolStripMenuItemClick);
      // 
      // getLatestTwoDaysToolStripMenuItem
      // 
      this.getLatestTwoDaysToolStripMenuItem.Name = "getLatestTwoDaysToolStripMenuItem";
      this.getLatestTwoDaysToolStripMenuItem.Size = new System.Drawing.Size(365, 50);
      this.getLatestTwoDaysToolStripMenuItem.Text = "2 days";
      this.getLatestTwoDaysToolStripMenuItem.Click += new System.EventHandler(this.GetLatestTwoDaysToolStripMenuItemClick);
      // 
      // getLatestOneWeekToolStripMenuItem
      // 
      this.getLatestOneWeekToolStripMenuItem.Name = "getLatestOneWeekToolStripMenuItem";
      this.getLatestOneWeekToolStripMenuItem.Size = new System.Drawing.Size(365, 50);
      this.getLatestOneWeekToolStripMenuItem.Text = "1 week";
      this.getLatestOneWeekToolStripMenuItem.Click += new System.EventHandler(this.GetLatestOneWeekToolStripMenuItemClick);
      // 
      // getLatestTwoWeeksToolStripMenuItem
      // 
      this.getLatestTwoWeeksToolStripMenuItem.Name = "getLatestTwoWeeksToolStripMenuItem";
      this.getLatestTwoWeeksToolStripMenuItem.Size = new System.Drawing.Size(365, 50);
      this.getLatestTwoWeeksToolStripMenuItem.Text = "2 weeks";
      this.getLatestTwoWeeksToolStripMenuItem.Click += new System.EventHandler(this.GetLatestTwoWeeksToolStripMenuItemClick);
      // 
      // getLatestOneMonthToolStripMenuItem
      // 
      this.getLatestOneMonthToolStripMenuItem.Name = "getLatestOneMonthToolStripMenuItem";
      this.getLatestOneMonthToolStripMenuItem.Size = new System.Drawing.Size(365, 50);
      this.getLatestOneMonthToolStripMenuItem.Text = "1 month";
      this.getLatestOneMonthToolStripMenuItem.Click += new System.EventHandler(this.GetLatestOneMonthToolStripMenuItemClick);
      // 
      // getLatestThreeMonthsToolStripMenuItem
      // 
      this.getLatestThreeMonthsToolStripMenuItem.Name = "getLatestThreeMonthsToolStripMenuItem";
      this.getLatestThreeMonthsToolStripMenuItem.Size = new System.Drawing.Size(365, 50);
      this.getLatestThreeMonthsToolStripMenuItem.Text = "3 months";
      this.getLatestThreeMonthsToolStripMenuItem.Click += new System.EventHandler(this.GetLatestThreeMonthsToolStripMenuItemClick);
      // 
      // getLatestFollowedToolStripMenuItem
      // 
      this.getLatestFollowedToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sinceLastFetchToolStripMenuItem1,
            this.getLatestFollowedTwoDaysToolStripMenuItem,
            this.getLatestFollowedOneWeekToolStripMenuItem,
            this.getLatestFollowedTwoWeeksToolStripMenuItem,
            this.getLatestFollowedOneMonthToolStripMenuItem,
            this.getLatestFollowedThreeMonthsToolStripMenuItem});
      this.getLatestFollowedToolStripMenuItem.Name = "getLatestFollowedToolStripMenuItem";
      this.getLatestFollowedToolStripMenuItem.Size = new System.Drawing.Size(595, 50);
      this.getLatestFollowedToolStripMenuItem.Text = "Get Latest (Followed)";
      this.getLatestFollowedToolStripMenuItem.Visible = false;
      // 
      // sinceLastFetchToolStripMenuItem1
      // 
      this.sinceLastFetchToolStripMenuItem1.Name = "sinceLastFetchToolStripMenuItem1";
      this.sinceLastFetchToolStripMenuItem1.Size = new System.Drawing.Size(365, 50);
      this.sinceLastFetchToolStripMenuItem1.Text = "Since Last Fetch";
      this.sinceLastFetchToolStripMenuItem1.Click += new System.EventHandler(this.GetLatestFollowedToolStripMenuItemClick);
      // 
      // getLatestFollowedTwoDaysToolStripMenuItem
      // 
      this.getLatestFollowedTwoDaysToolStripMenuItem.Name = "getLatestFollowedTwoDaysToolStripMenuItem";
      this.getLatestFollowedTwoDaysToolStripMenuItem.Size = new System.Drawing.Size(365, 50);
      this.getLatestFollowedTwoDaysToolStripMenuItem.Text = "2 days";
      this.getLatestFollowedTwoDaysToolStripMenuItem.Click += new System.EventHandler(this.GetLatestFollowedTwoDaysToolStripMenuItemClick);
      // 
      // getLatestFollowedOneWeekToolStripMenuItem
      // 
      this.getLatestFollowedOneWeekToolStripMenuItem.Name = "getLatestFollowedOneWeekToolStripMenuItem";
      this.getLatestFollowedOneWeekToolStripMenuItem.Size = new System.Drawing.Size(365, 50);
      this.getLatestFollowedOneWeekToolStripMenuItem.Text = "1 week";
      this.getLatestFollowedOneWeekToolStripMenuItem.Click += new System.EventHandler(this.GetLatestFollowedOneWeekToolStripMenuItemClick);
      // 
      // getLatestFollowedTwoWeeksToolStripMenuItem
      // 
      this.getLatestFollowedTwoWeeksToolStripMenuItem.Name = "getLatestFollowedTwoWeeksToolStripMenuItem";
      this.getLatestFollowedTwoWeeksToolStripMenuItem.Size = new System.Drawing.Size(365, 50);
      this.getLatestFollowedTwoWeeksToolStripMenuItem.Text = "2 weeks";
      this.getLatestFollowedTwoWeeksToolStripMenuItem.Click += new System.EventHandler(this.GetLatestFollowedTwoWeeksToolStripMenuItemClick);
      // 
      // getLatestFollowedOneMonthToolStripMenuItem
      // 
      this.getLatestFollowedOneMonthToolStripMenuItem.Name = "getLatestFollowedOneMonthToolStripMenuItem";
      this.getLatestFollowedOneMonthToolStripMenuItem.Size = new System.Drawing.Size(365, 50);
      this.getLatestFollowedOneMonthToolStripMenuItem.Text = "1 month";
      this.getLatestFollowedOneMonthToolStripMenuItem.Click += new System.EventHandler(this.GetLatestFollowedOneMonthToolStripMenuItemClick);
      // 
      // getLatestFollowedThreeMonthsToolStripMenuItem
      // 
      this.getLatestFollowedThreeMonthsToolStripMenuItem.Name = "getLatestFollowedThreeMonthsToolStripMenuItem";
      this.getLatestFollowedThreeMonthsToolStripMenuItem.Size = new System.Drawing.Size(365, 50);
      this.getLatestFollowedThreeMonthsToolStripMenuItem.Text = "3 months";
      this.getLatestFollowedThreeMonthsToolStripMenuItem.Click += new System.EventHandler(this.GetLatestFollowedThreeMonthsToolStripMenuItemClick);
      // 
      // buyShortlistToolStripMenuItem
      // 
      this.buyShortlistToolStripMenuItem.Name = "buyShortlistToolStripMenuItem";
      this.buyShortlistToolStripMenuItem.Size = new System.Drawing.Size(595, 50);
      this.buyShortlistToolStripMenuItem.Text = "&Buy Shortlist";
      this.buyShortlistToolStripMenuItem.Click += new System.EventHandler(this.BuyToolStripMenuItemClick);
      // 
      // searchToolStripMenuItem
      // 
      this.searchToolStripMenuItem.Name = "searchToolStripMenuItem";
      this.searchToolStripMenuItem.Size = new System.Drawing.Size(595, 50);
      this.searchToolStripMenuItem.Text = "&Search";
      this.searchToolStripMenuItem.Click += new System.EventHandler(this.SearchToolStripMenuItemClick);
      // 
      // showToolStripMenuItem
      // 
      this.showToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.justTracksToolStripMenuItem,
            this.justStemsToolStripMenuItem,
            this.allToolStripMenuItem});
      this.showToolStripMenuItem.Name = "showToolStripMenuItem";
      this.showToolStripMenuItem.Size = new System.Drawing.Size(595, 50);
      this.showToolStripMenuItem.Text = "Show";
      // 
      // justTracksToolStripMenuItem
      // 
      this.justTracksToolStripMenuItem.Name = "justTracksToolStripMenuItem";
      this.justTracksToolStripMenuItem.Size = new System.Drawing.Size(396, 50);
      this.justTracksToolStripMenuItem.Text = "Available as Tracks";
      this.justTracksToolStripMenuItem.Click += new System.EventHandler(this.JustTracksToolStripMenuItemClick);
      // 
      // justStemsToolStripMenuItem
      // 
      this.justStemsToolStripMenuItem.Name = "justStemsToolStripMenuItem";
      this.justStemsToolStripMenuItem.Size = new System.Drawing.Size(396, 50);
      this.justStemsToolStripMenuItem.Text = "Available as Stems";
      this.justStemsToolStripMenuItem.Click += new System.EventHandler(this.JustStemsToolStripMenuItemClick);
      // 
      // allToolStripMenuItem
      // 
      this.allToolStripMenuItem.Checked = true;
      this.allToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
      this.allToolStripMenuItem.Name = "allToolStripMenuItem";
      this.allToolStripMenuItem.Size = new System.Drawing.Size(396, 50);
      this.allToolStripMenuItem.Text = "All";
      this.allToolStripMenuItem.Click += new System.EventHandler(this.AllToolStripMenuItemClick);
      // 
      // sortToolStripMenuItem
      // 
      this.sortToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.byTitleToolStripMenuItem,
            this.byArtistToolStripMenuItem,
            this.byLabelToolStripMenuItem,
            this.byGenreToolStripMenuItem,
            this.byReleaseDateToolStripMenuItem,
            this.byTimeAddedToolStripMenuItem,
            this.byBPMToolStripMenuItem,
            this.bySourceToolStripMenuItem,
            this.ascendingToolStripMenuItem,
            this.descendingToolStripMenuItem});
      this.sortToolStripMenuItem.Name = "sortToolStripMenuItem";
      this.sortToolStripMenuItem.Size = new System.Drawing.Size(595, 50);
      this.sortToolStripMenuItem.Text = "Sort";
      // 
      // byTitleToolStripMenuItem
      // 
      this.byTitleToolStripMenuItem.Name = "byTitleToolStripMenuItem";
      this.byTitleToolStripMenuItem.Size = new System.Drawing.Size(366, 50);
      this.byTitleToolStripMenuItem.Text = "by Title";
      this.byTitleToolStripMenuItem.Click += new System.EventHandler(this.ByTitleToolStripMenuItemClick);
      // 
      // byArtistToolStripMenuItem
      // 
      this.byArtistToolStripMenuItem.Name = "byArtistToolStripMenuItem";
      this.byArtistToolStripMenuItem.Size = new System.Drawing.Size(366, 50);
      this.byArtistToolStripMenuItem.Text = "by Artist";
      this.byArtistToolStripMenuItem.Click += new System.EventHandler(this.ByArtistToolStripMenuItemClick);
      // 
      // byLabelToolStripMenuItem
      // 
      this.byLabelToolStripMenuItem.Name = "byLabelToolStripMenuItem";
      this.byLabelToolStripMenuItem.Size = new System.Drawing.Size(366, 50);
      this.byLabelToolStripMenuItem.Text = "by Label";
      this.byLabelToolStripMenuItem.Click += new System.EventHandler(this.ByLabelToolStripMenuItemClick);
      // 
      // byGenreToolStripMenuItem
      // 
      this.byGenreToolStripMenuItem.Name = "byGenreToolStripMenuItem";
      this.byGenreToolStripMenuItem.Size = new System.Drawing.Size(366, 50);
      this.byGenreToolStripMenuItem.Text = "by Genre";
      this.byGenreToolStripMenuItem.Click += new System.EventHandler(this.ByGenreToolStripMenuItemClick);
      // 
      // byReleaseDateToolStripMenuItem
      // 
      this.byReleaseDateToolStripMenuItem.Name = "byReleaseDateToolStripMenuItem";
      this.byReleaseDateToolStripMenuItem.Size = new System.Drawing.Size(366, 50);
      this.byReleaseDateToolStripMenuItem.Text = "by Release Date";
      this.byReleaseDateToolStripMenuItem.Click += new System.EventHandler(this.ByReleaseDateToolStripMenuItemClick);
      // 
      // byTimeAddedToolStripMenuItem
      // 
      this.byTimeAddedToolStripMenuItem.Name = "byTimeAddedToolStripMenuItem";
      this.byTimeAddedToolStripMenuItem.Size = new System.Drawing.Size(366, 50);
      this.byTimeAddedToolStripMenuItem.Text = "by Time Added";
      this.byTimeAddedToolStripMenuItem.Click += new System.EventHandler(this.ByTimeAddedToolStripMenuItemClick);
      // 
      // byBPMToolStripMenuItem
      // 
      this.byBPMToolStripMenuItem.Name = "byBPMToolStripMenuItem";
      this.byBPMToolStripMenuItem.Size = new System.Drawing.Size(366, 50);
      this.byBPMToolStripMenuItem.Text = "by BPM";
      this.byBPMToolStripMenuItem.Click += new System.EventHandler(this.ByBPMToolStripMenuItemClick);
      // 
      // bySourceToolStripMenuItem
      // 
      this.bySourceToolStripMenuItem.Name = "bySourceToolStripMenuItem";
      this.bySourceToolStripMenuItem.Size = new System.Drawing.Size(366, 50);
      this.bySourceToolStripMenuItem.Text = "by Source";
      this.bySourceToolStripMenuItem.Click += new System.EventHandler(this.BySourceToolStripMenuItemClick);
      // 
      // ascendingToolStripMenuItem
      // 
      this.ascendingToolStripMenuItem.Name = "ascendingToolStripMenuItem";
      this.ascendingToolStripMenuItem.Size = new System.Drawing.Size(366, 50);
      this.ascendingToolStripMenuItem.Text = "Ascending";
      this.ascendingToolStripMenuItem.Click += new System.EventHandler(this.AscendingToolStripMenuItemClick);
      // 
      // descendingToolStripMenuItem
      // 
      this.descendingToolStripMenuItem.Name = "descendingToolStripMenuItem";
      this.descendingToolStripMenuItem.Size = new System.Drawing.Size(366, 50);
      this.descendingToolStripMenuItem.Text = "Descending";
      this.descendingToolStripMenuItem.Click += new System.EventHandler(this.DescendingToolStripMenuItemClick);
      // 
      // preloadToolStripMenuItem1
      // 
      this.preloadToolStripMenuItem1.Name = "preloadToolStripMenuItem1";
      this.preloadToolStripMenuItem1.Size = new System.Drawing.Size(595, 50);
      this.preloadToolStripMenuItem1.Text = "Listen &Offline";
      this.preloadToolStripMenuItem1.Click += new System.EventHandler(this.PreloadToolStripMenuItemClick);
      // 
      // recheckPricesToolStripMenuItem1
      // 
      this.recheckPricesToolStripMenuItem1.Name = "recheckPricesToolStripMenuItem1";
      this.recheckPricesToolStripMenuItem1.Size = new System.Drawing.Size(595, 50);
      this.recheckPricesToolStripMenuItem1.Text = "Recheck Prices";
      this.recheckPricesToolStripMenuItem1.Click += new System.EventHandler(this.RecheckPricesToolStripMenuItemClick);
      // 
      // findTracksAlreadyHeardToolStripMenuItem
      // 
      this.findTracksAlreadyHeardToolStripMenuItem.Name = "findTracksAlreadyHeardToolStripMenuItem";
      this.findTracksAlreadyHeardToolStripMenuItem.Size = new System.Drawing.Size(595, 50);
      this.findTracksAlreadyHeardToolStripMenuItem.Text = "Find Playlist Tracks Already Heard";
      this.findTracksAlreadyHeardToolStripMenuItem.Click += new System.EventHandler(this.FindTracksAlreadyHeardToolStripMenuItem_Click);
      // 
      // tagToolStripMenuItem
      // 
      this.tagToolStripMenuItem.Name = "tagToolStripMenuItem";
      this.tagToolStripMenuItem.Size = new System.Drawing.Size(595, 50);
      this.tagToolStripMenuItem.Text = "Tag";
      this.tagToolStripMenuItem.Click += new System.EventHandler(this.TagToolStripMenuItemClick);
      // 
      // clearListenedToolStripMenuItem1
      // 
      this.clearListenedToolStripMenuItem1.Name = "clearListenedToolStripMenuItem1";
      this.clearListenedToolStripMenuItem1.Size = new System.Drawing.Size(595, 50);
      this.clearListenedToolStripMenuItem1.Text = "&Clear Listened";
      this.clearListenedToolStripMenuItem1.Click += new System.EventHandler(this.ClearListenedToolStripMenuItemClick);
      // 
      // clearPreloadsToolStripMenuItem
      // 
      this.clearPreloadsToolStripMenuItem.Name = "clearPreloadsToolStripMenuItem";
      this.clearPreloadsToolStripMenuItem.Size = new System.Drawing.Size(595, 50);
      this.clearPreloadsToolStripMenuItem.Text = "Clear Offline Previews";
      this.clearPreloadsToolStripMenuItem.Click += new System.EventHandler(this.ClearPreloadsToolStripMenuItemClick);
      // 
      // emptyPlaylistToolStripMenuItem1
      // 
      this.emptyPlaylistToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.playlistToolStripMenuItem,
            this.shortlistToolStripMenuItem});
      this.emptyPlaylistToolStripMenuItem1.Name = "emptyPlaylistToolStripMenuItem1";
      this.emptyPlaylistToolStripMenuItem1.Size = new System.Drawing.Size(595, 50);
      this.emptyPlaylistToolStripMenuItem1.Text = "Empty";
      // 
      // playlistToolStripMenuItem
      // 
      this.playlistToolStripMenuItem.Name = "playlistToolStripMenuItem";
      this.playlistToolStripMenuItem.Size = new System.Drawing.Size(263, 50);
      this.playlistToolStripMenuItem.Text = "Playlist";
      this.playlistToolStripMenuItem.Click += new System.EventHandler(this.PlaylistToolStripMenuItemClick);
      // 
      // shortlistToolStripMenuItem
      // 
      this.shortlistToolStripMenuItem.Name = "shortlistToolStripMenuItem";
      this.shortlistToolStripMenuItem.Size = new System.Drawing.Size(263, 50);
      this.shortlistToolStripMenuItem.Text = "Shortlist";
      this.shortlistToolStripMenuItem.Click += new System.EventHandler(this.ShortlistToolStripMenuItemClick);
      // 
      // markAllListenedToolStripMenuItem
      // 
      this.markAllListenedToolStripMenuItem.Name = "markAllListenedToolStripMenuItem";
      this.markAllListenedToolStripMenuItem.Size = new System.Drawing.Size(595, 50);
      this.markAllListenedToolStripMenuItem.Text = "Mark All Listened";
      this.markAllListenedToolStripMenuItem.Click += new System.EventHandler(this.MarkAllAsListenedToolStripMenuItemClick);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(592, 6);
      // 
      // exitToolStripMenuItem1
      // 
      this.exitToolStripMenuItem1.Name = "exitToolStripMenuItem1";
      this.exitToolStripMenuItem1.Size = new System.Drawing.Size(595, 50);
      this.exitToolStripMenuItem1.Text = "&Exit";
      this.exitToolStripMenuItem1.Click += new System.EventHandler(this.ExitToolStripMenuItemClick);
      // 
      // statisticsToolStripMenuItem
      // 
      this.statisticsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showToolStripMenuItem1});
      this.statisticsToolStripMenuItem.Name = "statisticsToolStripMenuItem";
      this.statisticsToolStripMenuItem.Size = new System.Drawing.Size(152, 45);
      this.statisticsToolStripMenuItem.Text = "Statistics";
      // 
      // showToolStripMenuItem1
      // 
      this.showToolStripMenuItem1.Name = "showToolStripMenuItem1";
      this.showToolStripMenuItem1.Size = new System.Drawing.Size(228, 50);
      this.showToolStripMenuItem1.Text = "Show";
      this.showToolStripMenuItem1.Click += new System.EventHandler(this.ShowStatisticsToolStripMenuItemClick);
      // 
      // SyncToolStripMenuItem
      // 
      this.SyncToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SendToolStripMenuItem,
            this.ReceiveToolStripMenuItem,
            this.toolStripSeparator2,
            this.autoSyncToolStripMenuItem,
            this.syncNowToolStripMenuItem,
            this.manageDevicesToolStripMenuItem});
      this.SyncToolStripMenuItem.Name = "SyncToolStripMenuItem";
      this.SyncToolStripMenuItem.Overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
      this.SyncToolStripMenuItem.Size = new System.Drawing.Size(99, 45);
      this.SyncToolStripMenuItem.Text = "&Sync";
      this.SyncToolStripMenuItem.DropDownOpening += new System.EventHandler(this.SyncToolStripMenuItemDropDownOpening);
      // 
      // SendToolStripMenuItem
      // 
      this.SendToolStripMenuItem.Name = "SendToolStripMenuItem";
      this.SendToolStripMenuItem.Size = new System.Drawing.Size(372, 50);
      this.SendToolStripMenuItem.Text = "&Send";
      this.SendToolStripMenuItem.Click += new System.EventHandler(this.SendToolStripMenuItemClick);
      // 
      // ReceiveToolStripMenuItem
      // 
      this.ReceiveToolStripMenuItem.Name = "ReceiveToolStripMenuItem";
      this.ReceiveToolStripMenuItem.Size = new System.Drawing.Size(372, 50);
      this.ReceiveToolStripMenuItem.Text = "&Receive";
      this.ReceiveToolStripMenuItem.Click += new System.EventHandler(this.ReceiveToolStripMenuItemClick);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      this.toolStripSeparator2.Size = new System.Drawing.Size(369, 6);
      // 
      // autoSyncToolStripMenuItem
      // 
      this.autoSyncToolStripMenuItem.Name = "autoSyncToolStripMenuItem";
      this.autoSyncToolStripMenuItem.Size = new System.Drawing.Size(372, 50);
      this.autoSyncToolStripMenuItem.Text = "AutoSync";
      this.autoSyncToolStripMenuItem.Click += new System.EventHandler(this.AutoSyncToolStripMenuItemClick);
      // 
      // syncNowToolStripMenuItem
      // 
      this.syncNowToolStripMenuItem.Name = "syncNowToolStripMenuItem";
      this.syncNowToolStripMenuItem.Size = new System.Drawing.Size(372, 50);
      this.syncNowToolStripMenuItem.Text = "Sync Now";
      this.syncNowToolStripMenuItem.Click += new System.EventHandler(this.SyncNowToolStripMenuItemClick);
      // 
      // manageDevicesToolStripMenuItem
      // 
      this.manageDevicesToolStripMenuItem.Name = "manageDevicesToolStripMenuItem";
      this.manageDevicesToolStripMenuItem.Size = new System.Drawing.Size(372, 50);
      this.manageDevicesToolStripMenuItem.Text = "Manage Devices";
      this.manageDevicesToolStripMenuItem.Click += new System.EventHandler(this.ManageDevicesToolStripMenuItemClick);
      // 
      // accountToolStripMenuItem
      // 
      this.accountToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.getStartedWithEmailToolStripMenuItem,
            this.connectToFacebookToolStripMenuItem,
            this.shareSollavanOnFacebookToolStripMenuItem,
            this.disconnectFromFacebookToolStripMenuItem,
            this.connectToSpotifyToolStripMenuItem,
            this.disconnectFromSpotifyToolStripMenuItem});
      this.accountToolStripMenuItem.Name = "accountToolStripMenuItem";
      this.accountToolStripMenuItem.Size = new System.Drawing.Size(147, 45);
      this.accountToolStripMenuItem.Text = "Account";
      this.accountToolStripMenuItem.DropDownOpening += new System.EventHandler(this.AccountToolStripMenuItemDropDownOpening);
      // 
      // getStartedWithEmailToolStripMenuItem
      // 
      this.getStartedWithEmailToolStripMenuItem.Name = "getStartedWithEmailToolStripMenuItem";
      this.getStartedWithEmailToolStripMenuItem.Size = new System.Drawing.Size(570, 50);
      this.getStartedWithEmailToolStripMenuItem.Text = "Get Started with Email";
      this.getStartedWithEmailToolStripMenuItem.Click += new System.EventHandler(this.getStartedWithEmailToolStripMenuItem_Click);
      // 
      // connectToFacebookToolStripMenuItem
      // 
      this.connectToFacebookToolStripMenuItem.Name = "connectToFacebookToolStripMenuItem";
      this.connectToFacebookToolStripMenuItem.Size = new System.Drawing.Size(570, 50);
      this.connectToFacebookToolStripMenuItem.Text = "Connect to Facebook";
      this.connectToFacebookToolStripMenuItem.Click += new System.EventHandler(this.ConnectToFacebookToolStripMenuItemClick);
      // 
      // shareSollavanOnFacebookToolStripMenuItem
      // 
      this.shareSollavanOnFacebookToolStripMenuItem.Name = "shareSollavanOnFacebookToolStripMenuItem";
      this.shareSollavanOnFacebookToolStripMenuItem.Size = new System.Drawing.Size(570, 50);
      this.shareSollavanOnFacebookToolStripMenuItem.Text = "Share Sollavan on Facebook";
      this.shareSollavanOnFacebookToolStripMenuItem.Click += new System.EventHandler(this.ShareSollavanOnFacebookToolStripMenuItemClick);
      // 
      // disconnectFromFacebookToolStripMenuItem
      // 
      this.disconnectFromFacebookToolStripMenuItem.Name = "disconnectFromFacebookToolStripMenuItem";
      this.disconnectFromFacebookToolStripMenuItem.Size = new System.Drawing.Size(570, 50);
      this.disconnectFromFacebookToolStripMenuItem.Text = "Disconnect from Facebook";
      this.disconnectFromFacebookToolStripMenuItem.Click += new System.EventHandler(this.DisconnectFromFacebookToolStripMenuItemClick);
      // 
      // connectToSpotifyToolStripMenuItem
      // 
      this.connectToSpotifyToolStripMenuItem.Name = "connectToSpotifyToolStripMenuItem";
      this.connectToSpotifyToolStripMenuItem.Size = new System.Drawing.Size(570, 50);
      this.connectToSpotifyToolStripMenuItem.Text = "Connect to Spotify";
      this.connectToSpotifyToolStripMenuItem.Click += new System.EventHandler(this.connectToSpotifyToolStripMenuItemClick);
      // 
      // disconnectFromSpotifyToolStripMenuItem
      // 
      this.disconnectFromSpotifyToolStripMenuItem.Name = "disconnectFromSpotifyToolStripMenuItem";
      this.disconnectFromSpotifyToolStripMenuItem.Size = new System.Drawing.Size(570, 50);
      this.disconnectFromSpotifyToolStripMenuItem.Text = "Disconnect from Spotify";
      this.disconnectFromSpotifyToolStripMenuItem.Click += new System.EventHandler(this.disconnectFromSpotifyToolStripMenuItemClick);
      // 
      // settingsToolStripMenuItem
      // 
      this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.wizardToolStripMenuItem,
            this.generalToolStripMenuItem,
            this.whoIFollowToolStripMenuItem,
            this.sourcesToolStripMenuItem1,
            this.filtersToolStripMenuItem1,
            this.credentialsToolStripMenuItem,
            this.networkToolStripMenuItem});
      this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
      this.settingsToolStripMenuItem.Size = new System.Drawing.Size(145, 45);
      this.settingsToolStripMenuItem.Text = "Settings";
      // 
      // wizardToolStripMenuItem
      // 
      this.wizardToolStripMenuItem.Name = "wizardToolStripMenuItem";
      this.wizardToolStripMenuItem.Size = new System.Drawing.Size(329, 50);
      this.wizardToolStripMenuItem.Text = "Wizard";
      this.wizardToolStripMenuItem.Click += new System.EventHandler(this.WizardToolStripMenuItemClick);
      // 
      // generalToolStripMenuItem
      // 
      this.generalToolStripMenuItem.Name = "generalToolStripMenuItem";
      this.generalToolStripMenuItem.Size = new System.Drawing.Size(329, 50);
      this.generalToolStripMenuItem.Text = "General";
      this.generalToolStripMenuItem.Click += new System.EventHandler(this.GeneralToolStripMenuItemClick);
      // 
      // whoIFollowToolStripMenuItem
      // 
      this.whoIFollowToolStripMenuItem.Name = "whoIFollowToolStripMenuItem";
      this.whoIFollowToolStripMenuItem.Size = new System.Drawing.Size(329, 50);
      this.whoIFollowToolStripMenuItem.Text = "Who I Follow";
      this.whoIFollowToolStripMenuItem.Click += new System.EventHandler(this.WhoIFollowToolStripMenuItemClick);
      // 
      // sourcesToolStripMenuItem1
      // 
      this.sourcesToolStripMenuItem1.Name = "sourcesToolStripMenuItem1";
      this.sourcesToolStripMenuItem1.Size = new System.Drawing.Size(329, 50);
      this.sourcesToolStripMenuItem1.Text = "Sources";
      this.sourcesToolStripMenuItem1.Click += new System.EventHandler(this.SourcesToolStripMenuItemClick);
      // 
      // filtersToolStripMenuItem1
      // 
      this.filtersToolStripMenuItem1.Name = "filtersToolStripMenuItem1";
      this.filtersToolStripMenuItem1.Size = new System.Drawing.Size(329, 50);
      this.filtersToolStripMenuItem1.Text = "Filters";
      this.filtersToolStripMenuItem1.Click += new System.EventHandler(this.FiltersToolStripMenuItemClick);
      // 
      // credentialsToolStripMenuItem
      // 
      this.credentialsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.soundeoToolStripMenuItem});
      this.credentialsToolStripMenuItem.Name = "credentialsToolStripMenuItem";
      this.credentialsToolStripMenuItem.Size = new System.Drawing.Size(329, 50);
      this.credentialsToolStripMenuItem.Text = "Credentials";
      // 
      // soundeoToolStripMenuItem
      // 
      this.soundeoToolStripMenuItem.Name = "soundeoToolStripMenuItem";
      this.soundeoToolStripMenuItem.Size = new System.Drawing.Size(275, 50);
      this.soundeoToolStripMenuItem.Text = "Soundeo";
      this.soundeoToolStripMenuItem.Click += new System.EventHandler(this.SoundeoToolStripMenuItemClick);
      // 
      // networkToolStripMenuItem
      // 
      this.networkToolStripMenuItem.Name = "networkToolStripMenuItem";
      this.networkToolStripMenuItem.Size = new System.Drawing.Size(329, 50);
      this.networkToolStripMenuItem.Text = "Network";
      this.networkToolStripMenuItem.Click += new System.EventHandler(this.NetworkToolStripMenuItemClick);
      // 
      // helpToolStripMenuItem
      // 
      this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem1,
            this.chatToolStripMenuItem,
            this.newsletterSignupToolStripMenuItem,
            this.discussSollavanOnFacebookToolStripMenuItem,
            this.supportFAQsToolStripMenuItem,
            this.releaseNotesToolStripMenuItem,
            this.privacyToolStripMenuItem,
            this.termsToolStripMenuItem,
            this.toolStripSeparator3,
            this.debugModeToolStripMenuItem,
            this.createAppReportToolStripMenuItem,
            this.applyFixToolStripMenuItem});
      this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
      this.helpToolStripMenuItem.Size = new System.Drawing.Size(100, 45);
      this.helpToolStripMenuItem.Text = "&Help";
      this.helpToolStripMenuItem.DropDownOpening += new System.EventHandler(this.HelpToolStripMenuItemDropDownOpening);
      // 
      // aboutToolStripMenuItem1
      // 
      this.aboutToolStripMenuItem1.Name = "aboutToolStripMenuItem1";
      this.aboutToolStripMenuItem1.Size = new System.Drawing.Size(432, 50);
      this.aboutToolStripMenuItem1.Text = "&About";
      this.aboutToolStripMenuItem1.Click += new System.EventHandler(this.AboutToolStripMenuItemClick);
      // 
      // chatToolStripMenuItem
      // 
      this.chatToolStripMenuItem.Name = "chatToolStripMenuItem";
      this.chatToolStripMenuItem.Size = new System.Drawing.Size(432, 50);
      this.chatToolStripMenuItem.Text = "Chat";
      this.chatToolStripMenuItem.Click += new System.EventHandler(this.ChatToolStripMenuItemClick);
      // 
      // newsletterSignupToolStripMenuItem
      // 
      this.newsletterSignupToolStripMenuItem.Name = "newsletterSignupToolStripMenuItem";
      this.newsletterSignupToolStripMenuItem.Size = new System.Drawing.Size(432, 50);
      this.newsletterSignupToolStripMenuItem.Text = "Newsletter Signup";
      this.newsletterSignupToolStripMenuItem.Click += new System.EventHandler(this.NewsletterSignupToolStripMenuItemClick);
      // 
      // discussSollavanOnFacebookToolStripMenuItem
      // 
      this.discussSollavanOnFacebookToolStripMenuItem.Name = "discussSollavanOnFacebookToolStripMenuItem";
      this.discussSollavanOnFacebookToolStripMenuItem.Size = new System.Drawing.Size(432, 50);
      this.discussSollavanOnFacebookToolStripMenuItem.Text = "&Discuss on Facebook";
      this.discussSollavanOnFacebookToolStripMenuItem.Click += new System.EventHandler(this.DiscussSollavanOnFacebookToolStripMenuItemClick);
      // 
      // supportFAQsToolStripMenuItem
      // 
      this.supportFAQsToolStripMenuItem.Name = "supportFAQsToolStripMenuItem";
      this.supportFAQsToolStripMenuItem.Size = new System.Drawing.Size(432, 50);
      this.supportFAQsToolStripMenuItem.Text = "&Support / FAQs";
      this.supportFAQsToolStripMenuItem.Click += new System.EventHandler(this.SupportFaQsToolStripMenuItemClick);
      // 
      // releaseNotesToolStripMenuItem
      // 
      this.releaseNotesToolStripMenuItem.Name = "releaseNotesToolStripMenuItem";
      this.releaseNotesToolStripMenuItem.Size = new System.Drawing.Size(432, 50);
      this.releaseNotesToolStripMenuItem.Text = "&Release Notes";
      this.releaseNotesToolStripMenuItem.Click += new System.EventHandler(this.ReleaseNotesToolStripMenuItemClick);
      // 
      // privacyToolStripMenuItem
      // 
      this.privacyToolStripMenuItem.Name = "privacyToolStripMenuItem";
      this.privacyToolStripMenuItem.Size = new System.Drawing.Size(432, 50);
      this.privacyToolStripMenuItem.Text = "Privacy";
      this.privacyToolStripMenuItem.Click += new System.EventHandler(this.PrivacyToolStripMenuItemClick);
      // 
      // termsToolStripMenuItem
      // 
      this.termsToolStripMenuItem.Name = "termsToolStripMenuItem";
      this.termsToolStripMenuItem.Size = new System.Drawing.Size(432, 50);
      this.termsToolStripMenuItem.Text = "Terms";
      this.termsToolStripMenuItem.Click += new System.EventHandler(this.TermsToolStripMenuItemClick);
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      this.toolStripSeparator3.Size = new System.Drawing.Size(429, 6);
      // 
      // debugModeToolStripMenuItem
      // 
      this.debugModeToolStripMenuItem.Name = "debugModeToolStripMenuItem";
      this.debugModeToolStripMenuItem.Size = new System.Drawing.Size(432, 50);
      this.debugModeToolStripMenuItem.Text = "Debug Mode";
      this.debugModeToolStripMenuItem.Click += new System.EventHandler(this.DebugModeToolStripMenuItemClick);
      // 
      // createAppReportToolStripMenuItem
      // 
      this.createAppReportToolStripMenuItem.Name = "createAppReportToolStripMenuItem";
      this.createAppReportToolStripMenuItem.Size = new System.Drawing.Size(432, 50);
      this.createAppReportToolStripMenuItem.Text = "Send App Report";
      this.createAppReportToolStripMenuItem.Click += new System.EventHandler(this.CreateAppReportToolStripMenuItemClick);
      // 
      // applyFixToolStripMenuItem
      // 
      this.applyFixToolStripMenuItem.Enabled = false;
      this.applyFixToolStripMenuItem.Name = "applyFixToolStripMenuItem";
      this.applyFixToolStripMenuItem.Size = new System.Drawing.Size(432, 50);
      this.applyFixToolStripMenuItem.Text = "Apply Fix";
      this.applyFixToolStripMenuItem.Visible = false;
      this.applyFixToolStripMenuItem.Click += new System.EventHandler(this.ApplyFixToolStripMenuItemClick);
      // 
      // FastListen
      // 
      this.FastListen.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.FastListen.AutoSize = true;
      this.FastListen.Location = new System.Drawing.Point(415, 25);
      this.FastListen.Margin = new System.Windows.Forms.Padding(6);
      this.FastListen.Name = "FastListen";
      this.FastListen.Size = new System.Drawing.Size(150, 29);
      this.FastListen.TabIndex = 9;
      this.FastListen.Text = "Fast Listen";
      this.FastListen.UseVisualStyleBackColor = true;
      this.FastListen.CheckedChanged += new System.EventHandler(this.FastListenCheckedChanged);
      // 
      // RemoteButton
      // 
      this.RemoteButton.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.RemoteButton.Location = new System.Drawing.Point(219, 7);
      this.RemoteButton.Margin = new System.Windows.Forms.Padding(6);
      this.RemoteButton.Name = "RemoteButton";
      this.RemoteButton.Size = new System.Drawing.Size(150, 65);
      this.RemoteButton.TabIndex = 8;
      this.RemoteButton.Text = "Remote";
      this.RemoteButton.UseVisualStyleBackColor = true;
      this.RemoteButton.Click += new System.EventHandler(this.RemoteButtonClick);
      // 
      // SkipButton
      // 
      this.SkipButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.SkipButton.Location = new System.Drawing.Point(824, 7);
      this.SkipButton.Margin = new System.Windows.Forms.Padding(6);
      this.SkipButton.Name = "SkipButton";
      this.SkipButton.Size = new System.Drawing.Size(150, 65);
      this.SkipButton.TabIndex = 7;
      this.SkipButton.Text = "Skip >";
      this.SkipButton.UseVisualStyleBackColor = true;
      this.SkipButton.Click += new System.EventHandler(this.SkipButtonClick);
      // 
      // JobReportingContainer
      // 
      this.JobReportingContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.InterfaceLayout.SetColumnSpan(this.JobReportingContainer, 3);
      this.JobReportingContainer.Controls.Add(this.CancelJobButton);
      this.JobReportingContainer.Controls.Add(this.JobNameLabel);
      this.JobReportingContainer.Controls.Add(this.JobProgressBar);
      this.JobReportingContainer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.JobReportingContainer.Location = new System.Drawing.Point(6, 983);
      this.JobReportingContainer.Margin = new System.Windows.Forms.Padding(6);
      this.JobReportingContainer.Name = "JobReportingContainer";
      this.JobReportingContainer.Padding = new System.Windows.Forms.Padding(4);
      this.JobReportingContainer.Size = new System.Drawing.Size(1956, 92);
      this.JobReportingContainer.TabIndex = 6;
      // 
      // CancelJobButton
      // 
      this.CancelJobButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.CancelJobButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.CancelJobButton.Location = new System.Drawing.Point(1836, 5);
      this.CancelJobButton.Margin = new System.Windows.Forms.Padding(6);
      this.CancelJobButton.Name = "CancelJobButton";
      this.CancelJobButton.Size = new System.Drawing.Size(98, 35);
      this.CancelJobButton.TabIndex = 2;
      this.CancelJobButton.Text = "cancel";
      this.CancelJobButton.UseVisualStyleBackColor = true;
      this.CancelJobButton.Visible = false;
      this.CancelJobButton.Click += new System.EventHandler(this.CancelJobButtonClick);
      // 
      // JobNameLabel
      // 
      this.JobNameLabel.BackColor = System.Drawing.Color.White;
      this.JobNameLabel.Dock = System.Windows.Forms.DockStyle.Top;
      this.JobNameLabel.Location = new System.Drawing.Point(4, 4);
      this.JobNameLabel.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
      this.JobNameLabel.Name = "JobNameLabel";
      this.JobNameLabel.Size = new System.Drawing.Size(1946, 40);
      this.JobNameLabel.TabIndex = 1;
      this.JobNameLabel.Text = "Loading..";
      this.JobNameLabel.UseMnemonic = false;
      // 
      // JobProgressBar
      // 
      this.JobProgressBar.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.JobProgressBar.ForeColor = System.Drawing.Color.Green;
      this.JobProgressBar.Location = new System.Drawing.Point(4, 48);
      this.JobProgressBar.Margin = new System.Windows.Forms.Padding(6);
      this.JobProgressBar.Name = "JobProgressBar";
      this.JobProgressBar.Size = new System.Drawing.Size(1946, 38);
      this.JobProgressBar.TabIndex = 0;
      // 
      // LikeRemoveButton
      // 
      this.LikeRemoveButton.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.LikeRemoveButton.Location = new System.Drawing.Point(600, 7);
      this.LikeRemoveButton.Margin = new System.Windows.Forms.Padding(6);
      this.LikeRemoveButton.Name = "LikeRemoveButton";
      this.LikeRemoveButton.Size = new System.Drawing.Size(172, 65);
      this.LikeRemoveButton.TabIndex = 5;
      this.LikeRemoveButton.Text = "Add to Shortlist";
      this.LikeRemoveButton.UseVisualStyleBackColor = true;
      this.LikeRemoveButton.Click += new System.EventHandler(this.LikeRemoveButtonClick);
      // 
      // PreviousButton
      // 
      this.PreviousButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.PreviousButton.Location = new System.Drawing.Point(6, 7);
      this.PreviousButton.Margin = new System.Windows.Forms.Padding(6);
      this.PreviousButton.Name = "PreviousButton";
      this.PreviousButton.Size = new System.Drawing.Size(150, 65);
      this.PreviousButton.TabIndex = 4;
      this.PreviousButton.Text = "<< Previous";
      this.PreviousButton.UseVisualStyleBackColor = true;
      this.PreviousButton.Click += new System.EventHandler(this.PreviousButtonClick);
      // 
      // NextButton
      // 
      this.NextButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.NextButton.Location = new System.Drawing.Point(1804, 7);
      this.NextButton.Margin = new System.Windows.Forms.Padding(6);
      this.NextButton.Name = "NextButton";
      this.NextButton.Size = new System.Drawing.Size(150, 65);
      this.NextButton.TabIndex = 3;
      this.NextButton.Text = "Next >>";
      this.NextButton.UseVisualStyleBackColor = true;
      this.NextButton.Click += new System.EventHandler(this.NextPlayButtonClick);
      // 
      // TrackListTabs
      // 
      this.InterfaceLayout.SetColumnSpan(this.TrackListTabs, 3);
      this.TrackListTabs.Controls.Add(this.PlaylistTab);
      this.TrackListTabs.Controls.Add(this.ShortlistTab);
      this.TrackListTabs.Dock = System.Windows.Forms.DockStyle.Fill;
      this.TrackListTabs.Location = new System.Drawing.Point(6, 164);
      this.TrackListTabs.Margin = new System.Windows.Forms.Padding(6);
      this.TrackListTabs.Name = "TrackListTabs";
      this.TrackListTabs.SelectedIndex = 0;
      this.TrackListTabs.Size = new System.Drawing.Size(1956, 625);
      this.TrackListTabs.TabIndex = 2;
      this.TrackListTabs.SelectedIndexChanged += new System.EventHandler(this.TrackListTabsSelectedIndexChanged);
      // 
      // PlaylistTab
      // 
      this.PlaylistTab.Controls.Add(this.PlaylistLayoutPanel);
      this.PlaylistTab.Location = new System.Drawing.Point(8, 39);
      this.PlaylistTab.Margin = new System.Windows.Forms.Padding(6);
      this.PlaylistTab.Name = "PlaylistTab";
      this.PlaylistTab.Padding = new System.Windows.Forms.Padding(6);
      this.PlaylistTab.Size = new System.Drawing.Size(1940, 578);
      this.PlaylistTab.TabIndex = 0;
      this.PlaylistTab.Text = "Playlist";
      this.PlaylistTab.UseVisualStyleBackColor = true;
      // 
      // PlaylistLayoutPanel
      // 
      this.PlaylistLayoutPanel.ColumnCount = 7;
      this.PlaylistLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.PlaylistLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 220F));
      this.PlaylistLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 220F));
      this.PlaylistLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 220F));
      this.PlaylistLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 220F));
      this.PlaylistLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 220F));
      this.PlaylistLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 220F));
      this.PlaylistLayoutPanel.Controls.Add(this.RemoveByArtistButton, 1, 2);
      this.PlaylistLayoutPanel.Controls.Add(this.RemoveByLabelButton, 2, 2);
      this.PlaylistLayoutPanel.Controls.Add(this.RemoveByGenreButton, 3, 2);
      this.PlaylistLayoutPanel.Controls.Add(this.RemoveByAgeButton, 4, 2);
      this.PlaylistLayoutPanel.Controls.Add(this.RemoveBySourceButton, 6, 2);
      this.PlaylistLayoutPanel.Controls.Add(this.PlaylistTrackList, 0, 1);
      this.PlaylistLayoutPanel.Controls.Add(this.ListenOfflinePlaylistButton, 0, 0);
      this.PlaylistLayoutPanel.Controls.Add(this.RemoveByBPMButton, 5, 2);
      this.PlaylistLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.PlaylistLayoutPanel.Location = new System.Drawing.Point(6, 6);
      this.PlaylistLayoutPanel.Margin = new System.Windows.Forms.Padding(6);
      this.PlaylistLayoutPanel.Name = "PlaylistLayoutPanel";
      this.PlaylistLayoutPanel.RowCount = 3;
      this.PlaylistLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 58F));
      this.PlaylistLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.PlaylistLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 62F));
      this.PlaylistLayoutPanel.Size = new System.Drawing.Size(1928, 566);
      this.PlaylistLayoutPanel.TabIndex = 2;
      // 
      // RemoveByArtistButton
      // 
      this.RemoveByArtistButton.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.RemoveByArtistButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.RemoveByArtistButton.Location = new System.Drawing.Point(635, 510);
      this.RemoveByArtistButton.Margin = new System.Windows.Forms.Padding(6);
      this.RemoveByArtistButton.Name = "RemoveByArtistButton";
      this.RemoveByArtistButton.Size = new System.Drawing.Size(166, 50);
      this.RemoveByArtistButton.TabIndex = 5;
      this.RemoveByArtistButton.Text = "Remove by artist";
      this.RemoveByArtistButton.UseVisualStyleBackColor = true;
      this.RemoveByArtistButton.Click += new System.EventHandler(this.RemoveByArtistButtonClick);
      // 
      // RemoveByLabelButton
      // 
      this.RemoveByLabelButton.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.RemoveByLabelButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.RemoveByLabelButton.Location = new System.Drawing.Point(855, 510);
      this.RemoveByLabelButton.Margin = new System.Windows.Forms.Padding(6);
      this.RemoveByLabelButton.Name = "RemoveByLabelButton";
      this.RemoveByLabelButton.Size = new System.Drawing.Size(166, 50);
      this.RemoveByLabelButton.TabIndex = 4;
      this.RemoveByLabelButton.Text = "Remove by label";
      this.RemoveByLabelButton.UseVisualStyleBackColor = true;
      this.RemoveByLabelButton.Click += new System.EventHandler(this.RemoveByLabelButtonClick);
      // 
      // RemoveByGenreButton
      // 
      this.RemoveByGenreButton.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.RemoveByGenreButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.RemoveByGenreButton.Location = new System.Drawing.Point(1075, 510);
      this.RemoveByGenreButton.Margin = new System.Windows.Forms.Padding(6);
      this.RemoveByGenreButton.Name = "RemoveByGenreButton";
      this.RemoveByGenreButton.Size = new System.Drawing.Size(166, 50);
      this.RemoveByGenreButton.TabIndex = 3;
      this.RemoveByGenreButton.Text = "Remove by genre";
      this.RemoveByGenreButton.UseVisualStyleBackColor = true;
      this.RemoveByGenreButton.Click += new System.EventHandler(this.RemoveByGenreButtonClick);
      // 
      // RemoveByAgeButton
      // 
      this.RemoveByAgeButton.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.RemoveByAgeButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.RemoveByAgeButton.Location = new System.Drawing.Point(1295, 510);
      this.RemoveByAgeButton.Margin = new System.Windows.Forms.Padding(6);
      this.RemoveByAgeButton.Name = "RemoveByAgeButton";
      this.RemoveByAgeButton.Size = new System.Drawing.Size(166, 50);
      this.RemoveByAgeButton.TabIndex = 6;
      this.RemoveByAgeButton.Text = "Remove by age";
      this.RemoveByAgeButton.UseVisualStyleBackColor = true;
      this.RemoveByAgeButton.Click += new System.EventHandler(this.RemoveByAgeButtonClick);
      // 
      // RemoveBySourceButton
      // 
      this.RemoveBySourceButton.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.RemoveBySourceButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.RemoveBySourceButton.Location = new System.Drawing.Point(1735, 510);
      this.RemoveBySourceButton.Margin = new System.Windows.Forms.Padding(6);
      this.RemoveBySourceButton.Name = "RemoveBySourceButton";
      this.RemoveBySourceButton.Size = new System.Drawing.Size(166, 50);
      this.RemoveBySourceButton.TabIndex = 2;
      this.RemoveBySourceButton.Text = "Remove by source";
      this.RemoveBySourceButton.UseVisualStyleBackColor = true;
      this.RemoveBySourceButton.Click += new System.EventHandler(this.RemoveBySourceButtonClick);
      // 
      // PlaylistTrackList
      // 
      this.PlaylistTrackList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Formats,
            this.Title,
            this.Artist,
            this.Remixer,
            this.PublishingLabel,
            this.Genres,
            this.BPM,
            this.Sources,
            this.Date});
      this.PlaylistLayoutPanel.SetColumnSpan(this.PlaylistTrackList, 7);
      this.PlaylistTrackList.ContextMenuStrip = this.PlaylistContextMenuStrip;
      this.PlaylistTrackList.Cursor = System.Windows.Forms.Cursors.Hand;
      this.PlaylistTrackList.Dock = System.Windows.Forms.DockStyle.Fill;
      this.PlaylistTrackList.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.PlaylistTrackList.FullRowSelect = true;
      this.PlaylistTrackList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      this.PlaylistTrackList.HideSelection = false;
      this.PlaylistTrackList.LabelWrap = false;
      this.PlaylistTrackList.Location = new System.Drawing.Point(6, 64);
      this.PlaylistTrackList.Margin = new System.Windows.Forms.Padding(6);
      this.PlaylistTrackList.Name = "PlaylistTrackList";
      this.PlaylistTrackList.ShowItemToolTips = true;
      this.PlaylistTrackList.Size = new System.Drawing.Size(1916, 434);
      this.PlaylistTrackList.SmallImageList = this.TrackTypeImageList;
      this.PlaylistTrackList.TabIndex = 1;
      this.PlaylistTrackList.UseCompatibleStateImageBehavior = false;
      this.PlaylistTrackList.View = System.Windows.Forms.View.Details;
      this.PlaylistTrackList.SelectedIndexChanged += new System.EventHandler(this.TrackListSelectedIndexChanged);
      this.PlaylistTrackList.DoubleClick += new System.EventHandler(this.PlaylistTrackListDoubleClick);
      // 
      // Formats
      // 
      this.Formats.Text = "F";
      this.Formats.Width = 33;
      // 
      // Title
      // 
      this.Title.Text = "Title";
      this.Title.Width = 297;
      // 
      // Artist
      // 
      this.Artist.Text = "Artist";
      this.Artist.Width = 177;
      // 
      // Remixer
      // 
      this.Remixer.Text = "Remixer";
      this.Remixer.Width = 137;
      // 
      // PublishingLabel
      // 
      this.PublishingLabel.Text = "Label";
      this.PublishingLabel.Width = 136;
      // 
      // Genres
      // 
      this.Genres.Text = "Genres";
      this.Genres.Width = 166;
      // 
      // BPM
      // 
      this.BPM.Text = "BPM";
      // 
      // Sources
      // 
      this.Sources.Text = "Sources";
      this.Sources.Width = 85;
      // 
      // Date
      // 
      this.Date.Text = "Date";
      this.Date.Width = 85;
      // 
      // PlaylistContextMenuStrip
      // 
      this.PlaylistContextMenuStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
      this.PlaylistContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.playToolStripMenuItem,
            this.filterToolStripMenuItem});
      this.PlaylistContextMenuStrip.Name = "TrackListContextMenuStrip";
      this.PlaylistContextMenuStrip.Size = new System.Drawing.Size(144, 80);
      this.PlaylistContextMenuStrip.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.PlaylistContextMenuStripClosed);
      this.PlaylistContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.PlaylistContextMenuStripOpening);
      // 
      // playToolStripMenuItem
      // 
      this.playToolStripMenuItem.Name = "playToolStripMenuItem";
      this.playToolStripMenuItem.Size = new System.Drawing.Size(143, 38);
      this.playToolStripMenuItem.Text = "Play";
      // 
      // filterToolStripMenuItem
      // 
      this.filterToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.nkjnkToolStripMenuItem});
      this.filterToolStripMenuItem.Name = "filterToolStripMenuItem";
      this.filterToolStripMenuItem.Size = new System.Drawing.Size(143, 38);
      this.filterToolStripMenuItem.Text = "Filter";
      // 
      // nkjnkToolStripMenuItem
      // 
      this.nkjnkToolStripMenuItem.Name = "nkjnkToolStripMenuItem";
      this.nkjnkToolStripMenuItem.Size = new System.Drawing.Size(207, 44);
      this.nkjnkToolStripMenuItem.Text = "nkjnk";
      // 
      // TrackTypeImageList
      // 
      this.TrackTypeImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("TrackTypeImageList.ImageStream")));
      this.TrackTypeImageList.TransparentColor = System.Drawing.Color.Transparent;
      this.TrackTypeImageList.Images.SetKeyName(0, "track-icon.png");
      this.TrackTypeImageList.Images.SetKeyName(1, "stem-icon.png");
      this.TrackTypeImageList.Images.SetKeyName(2, "track-and-stem-icon.png");
      // 
      // ListenOfflinePlaylistButton
      // 
      this.ListenOfflinePlaylistButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.ListenOfflinePlaylistButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.ListenOfflinePlaylistButton.Location = new System.Drawing.Point(6, 6);
      this.ListenOfflinePlaylistButton.Margin = new System.Windows.Forms.Padding(6);
      this.ListenOfflinePlaylistButton.Name = "ListenOfflinePlaylistButton";
      this.ListenOfflinePlaylistButton.Size = new System.Drawing.Size(180, 46);
      this.ListenOfflinePlaylistButton.TabIndex = 7;
      this.ListenOfflinePlaylistButton.Text = "Listen Offline (-)";
      this.ListenOfflinePlaylistButton.UseVisualStyleBackColor = true;
      this.ListenOfflinePlaylistButton.Click += new System.EventHandler(this.ListenOfflinePlaylistButtonClick);
      // 
      // RemoveByBPMButton
      // 
      this.RemoveByBPMButton.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.RemoveByBPMButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.RemoveByBPMButton.Location = new System.Drawing.Point(1515, 510);
      this.RemoveByBPMButton.Margin = new System.Windows.Forms.Padding(6);
      this.RemoveByBPMButton.Name = "RemoveByBPMButton";
      this.RemoveByBPMButton.Size = new System.Drawing.Size(166, 50);
      this.RemoveByBPMButton.TabIndex = 8;
      this.RemoveByBPMButton.Text = "Remove by BPM";
      this.RemoveByBPMButton.UseVisualStyleBackColor = true;
      this.RemoveByBPMButton.Click += new System.EventHandler(this.RemoveByBPMButtonClick);
      // 
      // ShortlistTab
      // 
      this.ShortlistTab.Controls.Add(this.ShortlistLayoutPanel);
      this.ShortlistTab.Location = new System.Drawing.Point(8, 39);
      this.ShortlistTab.Margin = new System.Windows.Forms.Padding(6);
      this.ShortlistTab.Name = "ShortlistTab";
      this.ShortlistTab.Padding = new System.Windows.Forms.Padding(6);
      this.ShortlistTab.Size = new System.Drawing.Size(1940, 578);
      this.ShortlistTab.TabIndex = 1;
      this.ShortlistTab.Text = "Shortlist";
      this.ShortlistTab.UseVisualStyleBackColor = true;
      // 
      // ShortlistLayoutPanel
      // 
      this.ShortlistLayoutPanel.ColumnCount = 3;
      this.ShortlistLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.ShortlistLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 220F));
      this.ShortlistLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 220F));
      this.ShortlistLayoutPanel.Controls.Add(this.ShortlistTrackList, 0, 1);
      this.ShortlistLayoutPanel.Controls.Add(this.ListenOfflineShortlistButton, 0, 0);
      this.ShortlistLayoutPanel.Controls.Add(this.BuyShortlistButton, 2, 2);
      this.ShortlistLayoutPanel.Controls.Add(this.RecheckPricesButton, 1, 2);
      this.ShortlistLayoutPanel.Controls.Add(this.PreviewInSpotifyButton, 0, 2);
      this.ShortlistLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ShortlistLayoutPanel.Location = new System.Drawing.Point(6, 6);
      this.ShortlistLayoutPanel.Margin = new System.Windows.Forms.Padding(6);
      this.ShortlistLayoutPanel.Name = "ShortlistLayoutPanel";
      this.ShortlistLayoutPanel.RowCount = 3;
      this.ShortlistLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 58F));
      this.ShortlistLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.ShortlistLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 62F));
      this.ShortlistLayoutPanel.Size = new System.Drawing.Size(1928, 566);
      this.ShortlistLayoutPanel.TabIndex = 3;
      // 
      // ShortlistTrackList
      // 
      this.ShortlistTrackList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.SLFormats,
            this.SLTitle,
            this.SLArtist,
            this.SLRemixer,
            this.SLDate,
            this.SLCheapest});
      this.ShortlistLayoutPanel.SetColumnSpan(this.ShortlistTrackList, 3);
      this.ShortlistTrackList.ContextMenuStrip = this.ShortlistContextMenuStrip;
      this.ShortlistTrackList.Cursor = System.Windows.Forms.Cursors.Hand;
      this.ShortlistTrackList.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ShortlistTrackList.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.ShortlistTrackList.FullRowSelect = true;
      this.ShortlistTrackList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      this.ShortlistTrackList.HideSelection = false;
      this.ShortlistTrackList.LabelWrap = false;
      this.ShortlistTrackList.Location = new System.Drawing.Point(6, 64);
      this.ShortlistTrackList.Margin = new System.Windows.Forms.Padding(6);
      this.ShortlistTrackList.Name = "ShortlistTrackList";
      this.ShortlistTrackList.ShowItemToolTips = true;
      this.ShortlistTrackList.Size = new System.Drawing.Size(1916, 434);
      this.ShortlistTrackList.SmallImageList = this.TrackTypeImageList;
      this.ShortlistTrackList.TabIndex = 2;
      this.ShortlistTrackList.UseCompatibleStateImageBehavior = false;
      this.ShortlistTrackList.View = System.Windows.Forms.View.Details;
      this.ShortlistTrackList.SelectedIndexChanged += new System.EventHandler(this.TrackListSelectedIndexChanged);
      this.ShortlistTrackList.DoubleClick += new System.EventHandler(this.ShortlistTrackListDoubleClick);
      // 
      // SLFormats
      // 
      this.SLFormats.Text = "F";
      this.SLFormats.Width = 33;
      // 
      // SLTitle
      // 
      this.SLTitle.Text = "Title";
      this.SLTitle.Width = 310;
      // 
      // SLArtist
      // 
      this.SLArtist.Text = "Artist";
      this.SLArtist.Width = 200;
      // 
      // SLRemixer
      // 
      this.SLRemixer.Text = "Remixer";
      this.SLRemixer.Width = 137;
      // 
      // SLDate
      // 
      this.SLDate.Text = "Date";
      this.SLDate.Width = 100;
      // 
      // SLCheapest
      // 
      this.SLCheapest.Text = "Cheapest";
      this.SLCheapest.Width = 140;
      // 
      // ShortlistContextMenuStrip
      // 
      this.ShortlistContextMenuStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
      this.ShortlistContextMenuStrip.Name = "ShortlistContextMenuStrip";
      this.ShortlistContextMenuStrip.Size = new System.Drawing.Size(61, 4);
      this.ShortlistContextMenuStrip.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.ShortlistContextMenuStripClosed);
      this.ShortlistContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.ShortlistContextMenuStripOpening);
      // 
      // ListenOfflineShortlistButton
      // 
      this.ListenOfflineShortlistButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.ListenOfflineShortlistButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.ListenOfflineShortlistButton.Location = new System.Drawing.Point(6, 6);
      this.ListenOfflineShortlistButton.Margin = new System.Windows.Forms.Padding(6);
      this.ListenOfflineShortlistButton.Name = "ListenOfflineShortlistButton";
      this.ListenOfflineShortlistButton.Size = new System.Drawing.Size(180, 46);
      this.ListenOfflineShortlistButton.TabIndex = 5;
      this.ListenOfflineShortlistButton.Text = "Listen Offline (-)";
      this.ListenOfflineShortlistButton.UseVisualStyleBackColor = true;
      this.ListenOfflineShortlistButton.Click += new System.EventHandler(this.ListenOfflineShortlistButtonClick);
      // 
      // BuyShortlistButton
      // 
      this.BuyShortlistButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.BuyShortlistButton.Location = new System.Drawing.Point(1722, 510);
      this.BuyShortlistButton.Margin = new System.Windows.Forms.Padding(6);
      this.BuyShortlistButton.Name = "BuyShortlistButton";
      this.BuyShortlistButton.Size = new System.Drawing.Size(200, 50);
      this.BuyShortlistButton.TabIndex = 3;
      this.BuyShortlistButton.Text = "Buy Shortlist";
      this.BuyShortlistButton.UseVisualStyleBackColor = true;
      this.BuyShortlistButton.Click += new System.EventHandler(this.BuyShortlistButtonClick);
      // 
      // RecheckPricesButton
      // 
      this.RecheckPricesButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.RecheckPricesButton.Location = new System.Drawing.Point(1502, 510);
      this.RecheckPricesButton.Margin = new System.Windows.Forms.Padding(6);
      this.RecheckPricesButton.Name = "RecheckPricesButton";
      this.RecheckPricesButton.Size = new System.Drawing.Size(200, 50);
      this.RecheckPricesButton.TabIndex = 4;
      this.RecheckPricesButton.Text = "Recheck Prices";
      this.RecheckPricesButton.UseVisualStyleBackColor = true;
      this.RecheckPricesButton.Click += new System.EventHandler(this.RecheckPricesButtonClick);
      // 
      // PreviewInSpotifyButton
      // 
      this.PreviewInSpotifyButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.PreviewInSpotifyButton.Location = new System.Drawing.Point(1282, 510);
      this.PreviewInSpotifyButton.Margin = new System.Windows.Forms.Padding(6);
      this.PreviewInSpotifyButton.Name = "PreviewInSpotifyButton";
      this.PreviewInSpotifyButton.Size = new System.Drawing.Size(200, 50);
      this.PreviewInSpotifyButton.TabIndex = 6;
      this.PreviewInSpotifyButton.Text = "Preview in Spotify";
      this.PreviewInSpotifyButton.UseVisualStyleBackColor = true;
      this.PreviewInSpotifyButton.Click += new System.EventHandler(this.PreviewInSpotifyButtonClick);
      // 
      // SaveUpdateFileDialog
      // 
      this.SaveUpdateFileDialog.FileName = "setup.exe";
      this.SaveUpdateFileDialog.OverwritePrompt = false;
      this.SaveUpdateFileDialog.Title = "Choose a location to save the update file";
      // 
      // InterfaceLayout
      // 
      this.InterfaceLayout.ColumnCount = 3;
      this.InterfaceLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.InterfaceLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 150F));
      this.InterfaceLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 600F));
      this.InterfaceLayout.Controls.Add(this.TrackListTabs, 0, 2);
      this.InterfaceLayout.Controls.Add(this.JobReportingContainer, 0, 5);
      this.InterfaceLayout.Controls.Add(this.MediaPlayerContainer, 0, 3);
      this.InterfaceLayout.Controls.Add(this.tableLayoutPanel1, 0, 4);
      this.InterfaceLayout.Controls.Add(this.menuStrip1, 0, 0);
      this.InterfaceLayout.Controls.Add(this.FacebookConnectionLayoutPanel, 2, 0);
      this.InterfaceLayout.Controls.Add(this.QuickCommandsLayoutPanel, 0, 1);
      this.InterfaceLayout.Dock = System.Windows.Forms.DockStyle.Fill;
      this.InterfaceLayout.Location = new System.Drawing.Point(0, 0);
      this.InterfaceLayout.Margin = new System.Windows.Forms.Padding(4);
      this.InterfaceLayout.Name = "InterfaceLayout";
      this.InterfaceLayout.RowCount = 6;
      this.InterfaceLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 62F));
      this.InterfaceLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 96F));
      this.InterfaceLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.InterfaceLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 94F));
      this.InterfaceLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 88F));
      this.InterfaceLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 104F));
      this.InterfaceLayout.Size = new System.Drawing.Size(1968, 1081);
      this.InterfaceLayout.TabIndex = 2;
      // 
      // MediaPlayerContainer
      // 
      this.InterfaceLayout.SetColumnSpan(this.MediaPlayerContainer, 3);
      this.MediaPlayerContainer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.MediaPlayerContainer.Location = new System.Drawing.Point(4, 799);
      this.MediaPlayerContainer.Margin = new System.Windows.Forms.Padding(4);
      this.MediaPlayerContainer.Name = "MediaPlayerContainer";
      this.MediaPlayerContainer.Size = new System.Drawing.Size(1960, 86);
      this.MediaPlayerContainer.TabIndex = 11;
      // 
      // tableLayoutPanel1
      // 
      this.tableLayoutPanel1.ColumnCount = 10;
      this.InterfaceLayout.SetColumnSpan(this.tableLayoutPanel1, 3);
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 10F));
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 10F));
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 10F));
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 10F));
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 10F));
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 11.81744F));
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 8.06846F));
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 11.49144F));
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 8.394458F));
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 10F));
      this.tableLayoutPanel1.Controls.Add(this.PreviousButton, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.RemoteButton, 1, 0);
      this.tableLayoutPanel1.Controls.Add(this.FastListen, 2, 0);
      this.tableLayoutPanel1.Controls.Add(this.LikeRemoveButton, 3, 0);
      this.tableLayoutPanel1.Controls.Add(this.SkipButton, 4, 0);
      this.tableLayoutPanel1.Controls.Add(this.NextArtistButton, 5, 0);
      this.tableLayoutPanel1.Controls.Add(this.NextButton, 9, 0);
      this.tableLayoutPanel1.Controls.Add(this.NextLabelButton, 7, 0);
      this.tableLayoutPanel1.Controls.Add(this.IgnoreArtistWhenSkippingCheckbox, 6, 0);
      this.tableLayoutPanel1.Controls.Add(this.IgnoreLabelWhenSkippingCheckbox, 8, 0);
      this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel1.Location = new System.Drawing.Point(4, 893);
      this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(4);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 1;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.Size = new System.Drawing.Size(1960, 80);
      this.tableLayoutPanel1.TabIndex = 14;
      // 
      // NextArtistButton
      // 
      this.NextArtistButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.NextArtistButton.Location = new System.Drawing.Point(1058, 7);
      this.NextArtistButton.Margin = new System.Windows.Forms.Padding(4);
      this.NextArtistButton.Name = "NextArtistButton";
      this.NextArtistButton.Size = new System.Drawing.Size(150, 65);
      this.NextArtistButton.TabIndex = 12;
      this.NextArtistButton.Text = "Artist >>";
      this.NextArtistButton.UseVisualStyleBackColor = true;
      this.NextArtistButton.Click += new System.EventHandler(this.NextArtistButtonClick);
      // 
      // NextLabelButton
      // 
      this.NextLabelButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.NextLabelButton.Location = new System.Drawing.Point(1441, 7);
      this.NextLabelButton.Margin = new System.Windows.Forms.Padding(4);
      this.NextLabelButton.Name = "NextLabelButton";
      this.NextLabelButton.Size = new System.Drawing.Size(150, 65);
      this.NextLabelButton.TabIndex = 13;
      this.NextLabelButton.Text = "Label >>";
      this.NextLabelButton.UseVisualStyleBackColor = true;
      this.NextLabelButton.Click += new System.EventHandler(this.NextLabelButtonClick);
      // 
      // IgnoreArtistWhenSkippingCheckbox
      // 
      this.IgnoreArtistWhenSkippingCheckbox.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.IgnoreArtistWhenSkippingCheckbox.AutoSize = true;
      this.IgnoreArtistWhenSkippingCheckbox.Location = new System.Drawing.Point(1218, 25);
      this.IgnoreArtistWhenSkippingCheckbox.Margin = new System.Windows.Forms.Padding(6);
      this.IgnoreArtistWhenSkippingCheckbox.Name = "IgnoreArtistWhenSkippingCheckbox";
      this.IgnoreArtistWhenSkippingCheckbox.Size = new System.Drawing.Size(124, 29);
      this.IgnoreArtistWhenSkippingCheckbox.TabIndex = 16;
      this.IgnoreArtistWhenSkippingCheckbox.Text = "&& ignore";
      this.IgnoreArtistWhenSkippingCheckbox.UseVisualStyleBackColor = true;
      this.IgnoreArtistWhenSkippingCheckbox.CheckedChanged += new System.EventHandler(this.IgnoreArtistWhenSkippingCheckboxCheckedChanged);
      // 
      // IgnoreLabelWhenSkippingCheckbox
      // 
      this.IgnoreLabelWhenSkippingCheckbox.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.IgnoreLabelWhenSkippingCheckbox.AutoSize = true;
      this.IgnoreLabelWhenSkippingCheckbox.Location = new System.Drawing.Point(1601, 25);
      this.IgnoreLabelWhenSkippingCheckbox.Margin = new System.Windows.Forms.Padding(6);
      this.IgnoreLabelWhenSkippingCheckbox.Name = "IgnoreLabelWhenSkippingCheckbox";
      this.IgnoreLabelWhenSkippingCheckbox.Size = new System.Drawing.Size(124, 29);
      this.IgnoreLabelWhenSkippingCheckbox.TabIndex = 17;
      this.IgnoreLabelWhenSkippingCheckbox.Text = "&& ignore";
      this.IgnoreLabelWhenSkippingCheckbox.UseVisualStyleBackColor = true;
      this.IgnoreLabelWhenSkippingCheckbox.CheckedChanged += new System.EventHandler(this.IgnoreLabelWhenSkippingCheckboxCheckedChanged);
      // 
      // FacebookConnectionLayoutPanel
      // 
      this.FacebookConnectionLayoutPanel.ColumnCount = 2;
      this.FacebookConnectionLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
      this.FacebookConnectionLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.FacebookConnectionLayoutPanel.Controls.Add(this.AccountConnectionFriendlyName, 1, 0);
      this.FacebookConnectionLayoutPanel.Controls.Add(this.AccountConnectionAvatar, 0, 0);
      this.FacebookConnectionLayoutPanel.Controls.Add(this.AccountConnectionEmailAddress, 1, 1);
      this.FacebookConnectionLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.FacebookConnectionLayoutPanel.Location = new System.Drawing.Point(1372, 4);
      this.FacebookConnectionLayoutPanel.Margin = new System.Windows.Forms.Padding(4);
      this.FacebookConnectionLayoutPanel.Name = "FacebookConnectionLayoutPanel";
      this.FacebookConnectionLayoutPanel.RowCount = 2;
      this.FacebookConnectionLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.FacebookConnectionLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.FacebookConnectionLayoutPanel.Size = new System.Drawing.Size(592, 54);
      this.FacebookConnectionLayoutPanel.TabIndex = 15;
      // 
      // AccountConnectionFriendlyName
      // 
      this.AccountConnectionFriendlyName.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.AccountConnectionFriendlyName.AutoSize = true;
      this.AccountConnectionFriendlyName.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.AccountConnectionFriendlyName.Location = new System.Drawing.Point(94, 1);
      this.AccountConnectionFriendlyName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.AccountConnectionFriendlyName.Name = "AccountConnectionFriendlyName";
      this.AccountConnectionFriendlyName.Size = new System.Drawing.Size(19, 25);
      this.AccountConnectionFriendlyName.TabIndex = 11;
      this.AccountConnectionFriendlyName.Text = ".";
      // 
      // AccountConnectionAvatar
      // 
      this.AccountConnectionAvatar.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.AccountConnectionAvatar.Location = new System.Drawing.Point(42, 5);
      this.AccountConnectionAvatar.Margin = new System.Windows.Forms.Padding(4);
      this.AccountConnectionAvatar.Name = "AccountConnectionAvatar";
      this.FacebookConnectionLayoutPanel.SetRowSpan(this.AccountConnectionAvatar, 2);
      this.AccountConnectionAvatar.Size = new System.Drawing.Size(44, 44);
      this.AccountConnectionAvatar.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.AccountConnectionAvatar.TabIndex = 12;
      this.AccountConnectionAvatar.TabStop = false;
      // 
      // AccountConnectionEmailAddress
      // 
      this.AccountConnectionEmailAddress.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.AccountConnectionEmailAddress.AutoSize = true;
      this.AccountConnectionEmailAddress.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.AccountConnectionEmailAddress.Location = new System.Drawing.Point(94, 28);
      this.AccountConnectionEmailAddress.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.AccountConnectionEmailAddress.Name = "AccountConnectionEmailAddress";
      this.AccountConnectionEmailAddress.Size = new System.Drawing.Size(15, 24);
      this.AccountConnectionEmailAddress.TabIndex = 13;
      this.AccountConnectionEmailAddress.Text = ".";
      // 
      // QuickCommandsLayoutPanel
      // 
      this.QuickCommandsLayoutPanel.ColumnCount = 5;
      this.InterfaceLayout.SetColumnSpan(this.QuickCommandsLayoutPanel, 3);
      this.QuickCommandsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.QuickCommandsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
      this.QuickCommandsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
      this.QuickCommandsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 240F));
      this.QuickCommandsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 240F));
      this.QuickCommandsLayoutPanel.Controls.Add(this.FeedbackButton, 3, 0);
      this.QuickCommandsLayoutPanel.Controls.Add(this.GetMusicButton, 4, 0);
      this.QuickCommandsLayoutPanel.Controls.Add(this.AutoSyncImageButton, 1, 0);
      this.QuickCommandsLayoutPanel.Controls.Add(this.AutoSyncLocalChangesImageBox, 2, 0);
      this.QuickCommandsLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.QuickCommandsLayoutPanel.Location = new System.Drawing.Point(6, 68);
      this.QuickCommandsLayoutPanel.Margin = new System.Windows.Forms.Padding(6);
      this.QuickCommandsLayoutPanel.Name = "QuickCommandsLayoutPanel";
      this.QuickCommandsLayoutPanel.RowCount = 1;
      this.QuickCommandsLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.QuickCommandsLayoutPanel.Size = new System.Drawing.Size(1956, 84);
      this.QuickCommandsLayoutPanel.TabIndex = 17;
      // 
      // FeedbackButton
      // 
      this.FeedbackButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.FeedbackButton.Location = new System.Drawing.Point(1576, 17);
      this.FeedbackButton.Margin = new System.Windows.Forms.Padding(4);
      this.FeedbackButton.Name = "FeedbackButton";
      this.FeedbackButton.Size = new System.Drawing.Size(136, 50);
      this.FeedbackButton.TabIndex = 16;
      this.FeedbackButton.Text = "Feedback";
      this.FeedbackButton.UseVisualStyleBackColor = true;
      this.FeedbackButton.Click += new System.EventHandler(this.FeedbackButtonClick);
      // 
      // GetMusicButton
      // 
      this.GetMusicButton.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.GetMusicButton.Location = new System.Drawing.Point(1761, 6);
      this.GetMusicButton.Margin = new System.Windows.Forms.Padding(6);
      this.GetMusicButton.Name = "GetMusicButton";
      this.GetMusicButton.Size = new System.Drawing.Size(150, 72);
      this.GetMusicButton.TabIndex = 17;
      this.GetMusicButton.Text = "Get Music";
      this.GetMusicButton.UseVisualStyleBackColor = true;
      this.GetMusicButton.Click += new System.EventHandler(this.GetMusicButtonClick);
      // 
      // AutoSyncImageButton
      // 
      this.AutoSyncImageButton.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.AutoSyncImageButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.AutoSyncImageButton.Enabled = false;
      this.AutoSyncImageButton.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
      this.AutoSyncImageButton.FlatAppearance.BorderSize = 0;
      this.AutoSyncImageButton.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Control;
      this.AutoSyncImageButton.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
      this.AutoSyncImageButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.AutoSyncImageButton.Location = new System.Drawing.Point(1330, 21);
      this.AutoSyncImageButton.Margin = new System.Windows.Forms.Padding(6);
      this.AutoSyncImageButton.MaximumSize = new System.Drawing.Size(52, 42);
      this.AutoSyncImageButton.Name = "AutoSyncImageButton";
      this.AutoSyncImageButton.Size = new System.Drawing.Size(52, 42);
      this.AutoSyncImageButton.TabIndex = 18;
      this.AutoSyncImageButton.TabStop = false;
      this.AutoSyncImageButton.UseVisualStyleBackColor = true;
      this.AutoSyncImageButton.Visible = false;
      this.AutoSyncImageButton.Click += new System.EventHandler(this.AutoSyncImageButtonClick);
      // 
      // AutoSyncLocalChangesImageBox
      // 
      this.AutoSyncLocalChangesImageBox.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.AutoSyncLocalChangesImageBox.Location = new System.Drawing.Point(1414, 21);
      this.AutoSyncLocalChangesImageBox.Margin = new System.Windows.Forms.Padding(6);
      this.AutoSyncLocalChangesImageBox.Name = "AutoSyncLocalChangesImageBox";
      this.AutoSyncLocalChangesImageBox.Size = new System.Drawing.Size(44, 42);
      this.AutoSyncLocalChangesImageBox.TabIndex = 19;
      this.AutoSyncLocalChangesImageBox.TabStop = false;
      // 
      // notifyIcon
      // 
      this.notifyIcon.Text = "notifyIcon1";
      this.notifyIcon.Visible = true;
      // 
      // playlistRemoveByXContextMenuStrip
      // 
      this.playlistRemoveByXContextMenuStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
      this.playlistRemoveByXContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.removeByJuhnoToolStripMenuItem});
      this.playlistRemoveByXContextMenuStrip.Name = "playlistRemoveByXContextMenuStrip";
      this.playlistRemoveByXContextMenuStrip.Size = new System.Drawing.Size(282, 42);
      this.playlistRemoveByXContextMenuStrip.Text = "Remove";
      this.playlistRemoveByXContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.PlaylistRemoveByXContextMenuStripOpening);
      // 
      // removeByJuhnoToolStripMenuItem
      // 
      this.removeByJuhnoToolStripMenuItem.Name = "removeByJuhnoToolStripMenuItem";
      this.removeByJuhnoToolStripMenuItem.Size = new System.Drawing.Size(281, 38);
      this.removeByJuhnoToolStripMenuItem.Text = "Remove by Juhno";
      // 
      // MainGUI
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(1968, 1081);
      this.Controls.Add(this.InterfaceLayout);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MainMenuStrip = this.menuStrip1;
      this.Margin = new System.Windows.Forms.Padding(6);
      this.Name = "MainGUI";
      this.Text = "Sollavan - Digital underground music discovery and tracking";
      this.Activated += new System.EventHandler(this.MainGUI_Activated);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainGUIClosing);
      this.Shown += new System.EventHandler(this.MainGUIShown);
      this.SizeChanged += new System.EventHandler(this.MainGUISizeChanged);
      this.menuStrip1.ResumeLayout(false);
      this.menuStrip1.PerformLayout();
      this.JobReportingContainer.ResumeLayout(false);
      this.TrackListTabs.ResumeLayout(false);
      this.PlaylistTab.ResumeLayout(false);
      this.PlaylistLayoutPanel.ResumeLayout(false);
      this.PlaylistContextMenuStrip.ResumeLayout(false);
      this.ShortlistTab.ResumeLayout(false);
      this.ShortlistLayoutPanel.ResumeLayout(false);
      this.InterfaceLayout.ResumeLayout(false);
      this.InterfaceLayout.PerformLayout();
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.FacebookConnectionLayoutPanel.ResumeLayout(false);
      this.FacebookConnectionLayoutPanel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.AccountConnectionAvatar)).EndInit();
      this.QuickCommandsLayoutPanel.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.AutoSyncLocalChangesImageBox)).EndInit();
      this.playlistRemoveByXContextMenuStrip.ResumeLayout(false);
      this.ResumeLayout(false);

    }
  }
}
