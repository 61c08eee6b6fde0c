/*
 * Runs the "Get Music" dialog, in which the user opens one pane of an accordion to choose how to
 * fetch tracks and then presses Dig to start that fetch through ApplicationLogic. Clicking a pane
 * records the mode in _activeDigType and fills that pane's options. Some panes are filled on the
 * UI thread, and others are filled by a job started through BackgroundJobManager; each of those
 * jobs ends with CleanupJob. Every control update goes through an Add* method that re-invokes
 * itself on the UI thread when called from another thread. DigButtonClick dispatches on
 * _activeDigType to one Dig* method, and the form closes only if that method returns true. The
 * change links set a public flag and close the form, so whoever opened it can react.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using APICommon;
using APICommon.Common;
using Core;
using Core.Analytics;
using VIBlend.Utilities;
using VIBlend.WinForms.Controls;
using Screen = Core.Analytics.Screen;

namespace Sollavan
{
    public class GetMusicGUI : Form
    {
        /// <summary>
        /// Put into the followed-artists box when IsFollowingSomething is false; the labels box is
        /// cleared at the same time.
        /// </summary>
        private const string EmptyFollowLabelText = "You need to follow at least one artist or publishing label.";

        /// <summary>
        /// Fetch modes, one per accordion pane plus None. None is the field's default value until a
        /// pane handler or the Shown handler sets a mode, and DigButtonClick does nothing for None.
        /// </summary>
        private enum DigType
        {
            None, GetLatest, GetLatestFollowed, GetPopularRightNow, GetFromDJChart,
            GetMoreByArtist, GetMoreByPublishingLabel, GetFromStoreChart, Search,
        }

        /// <summary>
        /// Supplies every list shown here and runs every fetch; the form holds it but never
        /// replaces it.
        /// </summary>
        private readonly ApplicationLogic _applicationController;
        /// <summary>
        /// Written only by the NavPane*Click handlers and read only by DigButtonClick. It therefore
        /// always names the pane the user opened last, not necessarily the pane that is visible.
        /// </summary>
        private DigType _activeDigType;

        /// <summary>
        /// Dispose releases it when it is non-null; InitializeComponent does not assign it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private TableLayoutPanel MainLayoutContainer;
        private Button DigButton;
        private TableLayoutPanel LatestLayoutContainer;
        private RadioButton latestSinceLastFetchRButton;
        private RadioButton latestSince2DaysRButton;
        private RadioButton latestSince1WeekRButton;
        private RadioButton latestSince2WeeksRButton;
        private RadioButton latestSince1MonthRButton;
        private RadioButton latestSince3MonthsRButton;
        private vNavPane AccordianNavPanel;
        private vNavPaneItem NavPaneGetLatest;
        private LinkLabel LatestChangeSourcesAndGenresLink;
        private vNavPaneItem NavPaneGetLatestFollowed;
        private TableLayoutPanel LatestWhoIFollowLayoutContainer;
        private RadioButton latestFollowedSinceLastFetchRButton;
        private RadioButton latestFollowedSince2DaysRButton;
        private RadioButton latestFollowedSince1WeekRButton;
        private RadioButton latestFollowedSince2WeeksRButton;
        private RadioButton latestFollowedSince1MonthRButton;
        private RadioButton latestFollowedSince3MonthsRButton;
        /// <summary>
        /// These four TextBoxes are set ReadOnly, borderless and multiline in the designer, so they
        /// act as scrollable labels. Their Text is written only through the Add* methods.
        /// </summary>
        private TextBox GetLatestGenresLabel;
        private TextBox GetLatestSourcesLabel;
        private TextBox GetLatestFollowedArtistsLabel;
        private TextBox GetLatestFollowedLabelsLabel;
        private TableLayoutPanel LatestSinceOptionsLayoutContainer;
        private Label label1;
        private Label label2;
        private TableLayoutPanel LatestWhoIFollowSinceOptionsLayoutContainer;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private vNavPaneItem NavPaneSearch;
        private TableLayoutPanel SearchLayoutContainer;
        private Label label7;
        private Label label8;
        private TextBox ArtistTextBox;
        private TextBox TitleTextBox;
        private Button CancelDigButton;
        private LinkLabel LatestWhoIFollowChangeLink;
        private vNavPaneItem NavPaneStoreCharts;
        private TableLayoutPanel StoreChartsLayoutContainer;
        private LinkLabel StoreChartsChangesSourcesAndGenresLink;
        private FlowLayoutPanel StoreChartsFlowLayout;
        private Label label9;
        private TextBox PublishingLabelTextBox;
        private Label label10;
        private TextBox SearchSourcesLabel;
        private LinkLabel SearchChangeSourcesLink;
        private vNavPaneItem NavPaneGetPopular;
        private vNavPaneItem NavPaneGetFromCharts;
        private vNavPaneItem NavPaneGetMoreByArtist;
        private vNavPaneItem NavPaneGetMoreByLabel;
        /// <summary>
        /// These three ListBoxes hold KeyValuePair&lt;string, string&gt; items. The Key is the text
        /// shown and the Value is what the Dig* methods send on.
        /// </summary>
        private ListBox GetMoreByArtists;
        private ListBox GetMoreByPublishingLabels;
        private ListBox ChartList;
        /// <summary>
        /// Holds one CheckBox per selected genre, or a single Label when no genre is selected.
        /// DigGetPopularTracks reads only the CheckBoxes.
        /// </summary>
        private FlowLayoutPanel PopularRightNowFlowLayout;
        private TableLayoutPanel PopularRightNowLayoutContainer;
        private TableLayoutPanel ChartListLayoutContainer;
        private LinkLabel PopularRightNowChangeGenresLink;
        private LinkLabel CharListChangeGenresLink;
        private TableLayoutPanel GetMoreByArtistLayoutContainer;
        private RadioButton GetMoreByArtistShortlisted;
        private RadioButton GetMoreByArtistPurchased;
        private TableLayoutPanel GetMoreByPublishingLabelLayoutContainer;
        private RadioButton GetMoreByPublishingLabelShortlisted;
        private RadioButton GetMoreByPublishingLabelPurchased;

        #region Constructor

        /// <summary>
        /// Wires up the designer controls first, because the lines after it touch ChartList, the
        /// text boxes and the other controls it creates.
        /// </summary>
        public GetMusicGUI(ApplicationLogic applicationController)
        {
            _applicationController = applicationController;

            InitializeComponent();

            // DisplayMember "Key" makes each list show the KeyValuePair's Key text rather than the
            // struct's ToString form.
            ChartList.DisplayMember = "Key";
            GetMoreByArtists.DisplayMember = "Key";
            GetMoreByPublishingLabels.DisplayMember = "Key";

            // Restores the previous search into the Search pane's boxes. Only non-empty parts are
            // copied, so a field the last search left blank keeps its designer default.
            if (_applicationController.LastSearch != null)
            {
                if (!string.IsNullOrEmpty(_applicationController.LastSearch.Artist))
                {
                    ArtistTextBox.Text = _applicationController.LastSearch.Artist;
                }
                if (!string.IsNullOrEmpty(_applicationController.LastSearch.Title))
                {
                    TitleTextBox.Text = _applicationController.LastSearch.Title;
                }
                if (!string.IsNullOrEmpty(_applicationController.LastSearch.Label))
                {
                    PublishingLabelTextBox.Text = _applicationController.LastSearch.Label;
                }
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Runs the Popular pane setup with null sender and args when the form first appears. This
        /// makes GetPopularRightNow the starting mode, so pressing Dig before clicking any pane
        /// still has a mode to dispatch.
        /// </summary>
        private void GetMusicGUIShown(object sender, EventArgs e)
        {
            NavPaneGetPopularClick(null, null);
        }

        private void NavPaneGetLatestClick(object sender, EventArgs e)
        {
            _activeDigType = DigType.GetLatest;
            BuildGetLatestOptions();
        }

        private void NavPaneGetLatestFollowedClick(object sender, EventArgs e)
        {
            _activeDigType = DigType.GetLatestFollowed;
            BuildGetLatestFollowedOptions();
        }

        /// <summary>
        /// Sets the mode before checking for a running job, so the mode changes even when the
        /// options job is not started.
        /// </summary>
        private void NavPaneGetPopularClick(object sender, EventArgs e)
        {
            _activeDigType = DigType.GetPopularRightNow;

            // The options are built only when IsProcessing returns false. The panes pass different
            // arguments to it: true for popular, store charts and labels, and false for DJ charts
            // and artists.
            if (!BackgroundJobManager.IsProcessing(true))
            {
                // StartJob takes the builder as a delegate, so the builder may run off the UI
                // thread; that is why it writes to controls only through AddPopularRightNowOption.
                BackgroundJobManager.StartJob(BuildPopularRightNowOptions, null);
            }
        }

        private void NavPaneGetStoreChartsClick(object sender, EventArgs e)
        {
            _activeDigType = DigType.GetFromStoreChart;

            if (!BackgroundJobManager.IsProcessing(true))
            {
                BackgroundJobManager.StartJob(BuildStoreChartsOptions, null);
            }
        }

        private void NavPaneGetFromChartsClick(object sender, EventArgs e)
        {
            _activeDigType = DigType.GetFromDJChart;

            if (!BackgroundJobManager.IsProcessing(false))
            {
                BackgroundJobManager.StartJob(BuildGetFromDJChartsOptions, null);
            }
        }

        private void NavPaneGetMoreByArtistClick(object sender, EventArgs e)
        {
            _activeDigType = DigType.GetMoreByArtist;

            if (!BackgroundJobManager.IsProcessing(false))
            {
                BackgroundJobManager.StartJob(BuildGetMoreByArtistOptions, null);
            }
        }

        private void NavPaneGetMoreByLabelClick(object sender, EventArgs e)
        {
            _activeDigType = DigType.GetMoreByPublishingLabel;

            if (!BackgroundJobManager.IsProcessing(true))
            {
                BackgroundJobManager.StartJob(BuildGetMoreByLabelOptions, null);
            }
        }

        /// <summary>
        /// Recomputes the source list on every click, unlike the Latest pane, which fills its boxes
        /// once.
        /// </summary>
        private void NavPaneSearchClick(object sender, EventArgs e)
        {
            _activeDigType = DigType.Search;
            BuildSearchSources();
        }

        /// <summary>
        /// Delegates like this one let an Add* method call Invoke with itself, so that control
        /// writes happen on the thread that owns the form.
        /// </summary>
        private delegate void AddGetLatestOptionsCallback(string sources, string genres);

        /// <summary>
        /// Fills both boxes only while at least one of them is empty. Once filled, including with
        /// the "Choose some…" fallback text, later clicks leave them as they are, even if the
        /// selections change.
        /// </summary>
        private void BuildGetLatestOptions()
        {
            if (GetLatestSourcesLabel.Text.Length == 0 || GetLatestGenresLabel.Text.Length == 0)
            {
                var chosenSources = _applicationController.GetDatasourceManager().GetAllSelectedDatasourceNames();
                var chosenGenres = _applicationController.GetDatasourceManager().GetAllSelectedGenres();
                // Each box gets the names joined with ", " by StringHelper, or a prompt when that
                // list is empty. The sources and genres prompts are picked independently.
                AddGetLatestOptions(chosenSources.Count > 0 ? StringHelper.StringListToString(chosenSources, ", ") : "Choose some sources to get the latest tracks", chosenGenres.Count > 0 ? StringHelper.StringListToString(chosenGenres, ", ") : "Choose some genres to get the latest tracks");
            }
        }

        private void AddGetLatestOptions(string sources, string genres)
        {
            // When called from a non-UI thread, Invoke blocks until the same method runs again on
            // the UI thread. There InvokeRequired is false and the else branch writes the text.
            if (InvokeRequired)
            {
                var d = new AddGetLatestOptionsCallback(AddGetLatestOptions);
                Invoke(d, sources, genres);
            }
            else
            {
                GetLatestSourcesLabel.Text = sources;
                GetLatestGenresLabel.Text = genres;
            }
        }

        private delegate void AddGetLatestFollowedArtistsOptionCallback(string text);

        private delegate void AddGetLatestFollowedLabelsOptionCallback(string text);

        /// <summary>
        /// Sets both followed boxes on every click, so they reflect the current follows each time
        /// the pane is opened.
        /// </summary>
        private void BuildGetLatestFollowedOptions()
        {
            if (_applicationController.IsFollowingSomething())
            {
                var followedArtists = _applicationController.GetFollowedArtists();
                var followedLabels = _applicationController.GetFollowedPublishingLabels();

                // The artists text ends in ".  " (two spaces) and the labels text ends in ".". An
                // empty list gives an empty string, so that box shows nothing while the other one
                // still shows its names.
                AddGetLatestFollowedArtistsOption(followedArtists.Count > 0 ? StringHelper.StringListToString(followedArtists, ", ") + ".  " : "");

                AddGetLatestFollowedLabelsOption(followedLabels.Count > 0 ? StringHelper.StringListToString(followedLabels, ", ") + "." : "");
            }
            else
            {
                AddGetLatestFollowedArtistsOption(EmptyFollowLabelText);
                AddGetLatestFollowedLabelsOption("");
            }
        }

        private void AddGetLatestFollowedArtistsOption(string text)
        {
            if (InvokeRequired)
            {
                var d = new AddGetLatestFollowedArtistsOptionCallback(AddGetLatestFollowedArtistsOption);
                Invoke(d, text);
            }
            else
            {
                GetLatestFollowedArtistsLabel.Text = text;
            }
        }

        private void AddGetLatestFollowedLabelsOption(string text)
        {
            if (InvokeRequired)
            {
                var d = new AddGetLatestFollowedLabelsOptionCallback(AddGetLatestFollowedLabelsOption);
                Invoke(d, text);
            }
            else
            {
                GetLatestFollowedLabelsLabel.Text = text;
            }
        }

        private delegate void AddPopularRightNowOptionCallback(string text, bool selectable);

        /// <summary>
        /// Builds only when the flow panel is empty, so reopening the pane neither duplicates nor
        /// refreshes the genre checkboxes.
        /// </summary>
        private void BuildPopularRightNowOptions()
        {
            if (PopularRightNowFlowLayout.Controls.Count == 0)
            {
                var chosenGenres = _applicationController.GetDatasourceManager().GetAllSelectedGenres();
                if (chosenGenres.Count > 0)
                {
                    foreach (var genre in chosenGenres)
                    {
                        AddPopularRightNowOption(genre, true);
                    }
                }
                else
                {
                    AddPopularRightNowOption("Choose some genres to get the latest popular tracks", false);
                }
            }
            // Called whether or not anything was built, so the job started by the click handler is
            // ended on both paths.
            BackgroundJobManager.CleanupJob();
        }

        /// <summary>
        /// A selectable option becomes a pre-checked CheckBox 310 pixels wide; a non-selectable one
        /// becomes a plain auto-sized Label, which the Dig step ignores.
        /// </summary>
        private void AddPopularRightNowOption(string text, bool selectable)
        {
            if (InvokeRequired)
            {
                var d = new AddPopularRightNowOptionCallback(AddPopularRightNowOption);
                Invoke(d, text, selectable);
            }
            else
            {
                if (selectable)
                {
                    // UseMnemonic = false makes an '&' in a genre name show literally instead of
                    // becoming an access-key underline.
                    var newCheckbox = new CheckBox() { Text = text, Width = 310, Checked = true, UseMnemonic = false };
                    PopularRightNowFlowLayout.Controls.Add(newCheckbox);
                }
                else
                {
                    var newLabel = new Label() { Text = text, AutoSize = true };
                    PopularRightNowFlowLayout.Controls.Add(newLabel);
                }
            }
        }

        private delegate void AddStoreChartsOptionCallback(string text, string name, bool selectable);

        /// <summary>
        /// Builds once per form, like the other option builders. Every registered chart datasource
        /// gets a checkbox; only those also returned as active get an enabled, checked one.
        /// </summary>
        private void BuildStoreChartsOptions()
        {
            if (StoreChartsFlowLayout.Controls.Count == 0)
            {
                var registeredDatasourcesForGetCharts = _applicationController.GetDatasourceManager().GetRegisteredDatasourcesForGetCharts();
                var activeDatasourcesForGetCharts = _applicationController.GetDatasourceManager().GetActiveDatasourcesForGetCharts(null);
                if (registeredDatasourcesForGetCharts.Count > 0)
                {
                    foreach (var d in registeredDatasourcesForGetCharts)
                    {
                        // Contains relies on the datasource's equality, so the registered and
                        // active lists must hold matching instances or equal objects for a source
                        // to be treated as active.
                        if (activeDatasourcesForGetCharts.Contains(d))
                        {
                            var genres = d.GetActiveGenres();
                            // The text is the chart title followed by the active genres in
                            // parentheses, as formatted by CommonHelper.GenresListToString.
                            var optionText = string.Format("{0} ({1})", d.Configuration.ChartTitle, CommonHelper.GenresListToString(genres));
                            AddStoreChartsOption(optionText, d.GetName(), true);
                        }
                        else
                        {
                            var optionText = string.Format("{0} (choose some genres to get these charts)", d.Configuration.ChartTitle);
                            AddStoreChartsOption(optionText, d.GetName(), false);
                        }
                    }
                }
                else
                {
                    // The fallback passes a null name, so its checkbox has no string Tag and
                    // DigGetFromStoreCharts can never pick it up.
                    AddStoreChartsOption("Choose some chart capable sources to get the store charts for your chosen genres", null, false);
                }
            }
            BackgroundJobManager.CleanupJob();
        }

        /// <summary>
        /// Checked and Enabled both follow selectable, so an inactive source appears greyed out and
        /// unticked. Tag carries the datasource name that is later sent to GetStoreCharts.
        /// </summary>
        private void AddStoreChartsOption(string text, string name, bool selectable)
        {
            if (InvokeRequired)
            {
                var d = new AddStoreChartsOptionCallback(AddStoreChartsOption);
                Invoke(d, text, name, selectable);
            }
            else
            {
                var newCheckbox = new CheckBox()
                {
                    Text = text,
                    AutoSize = true,
                    Checked = selectable,
                    Enabled = selectable,
                    Tag = name,
                    Anchor = AnchorStyles.Left | AnchorStyles.Right,
                    UseMnemonic = false,
                };
                StoreChartsFlowLayout.Controls.Add(newCheckbox);
            }
        }

        private delegate void AddGetFromDJChartsOptionsCallback(List<object> charts, bool controlEnabled);

        /// <summary>
        /// Builds only when ChartList is empty. The charts come from GetDJChartOptions for the
        /// selected genres and are added as a whole list in one call.
        /// </summary>
        private void BuildGetFromDJChartsOptions()
        {
            if (ChartList.Items.Count == 0)
            {
                var chosenGenres = _applicationController.GetDatasourceManager().GetAllSelectedGenres();
                var availableCharts = _applicationController.GetDJChartOptions(chosenGenres);
                if (availableCharts.Count > 0)
                {
                    AddGetFromDJChartsOptions(availableCharts, true);
                }
                else
                {
                    // The placeholder is a KeyValuePair with an empty Value and the list is
                    // disabled. Even if it were selected, its empty link would be the only one
                    // sent.
                    var kvp = new KeyValuePair<string, string>("There are no DJ charts or playlists for your chosen genres available at the moment", "");
                    AddGetFromDJChartsOptions(new List<object> { kvp }, false);
                }
            }
            BackgroundJobManager.CleanupJob();
        }

        private void AddGetFromDJChartsOptions(List<object> charts, bool controlEnabled)
        {
            if (InvokeRequired)
            {
                var d = new AddGetFromDJChartsOptionsCallback(AddGetFromDJChartsOptions);
                Invoke(d, charts, controlEnabled);
            }
            else
            {
                // AddRange appends the items and does not clear the list first. The builders call
                // it only when the list is empty, and the CheckedChanged handlers clear it
                // themselves.
                ChartList.Items.AddRange(charts.ToArray());
                ChartList.Enabled = controlEnabled;
            }
        }

        private delegate void AddGetMoreByArtistOptionsCallback(List<object> artists, bool controlEnabled);

        /// <summary>
        /// The Shortlisted radio decides whether "shortlisted" or "purchased" actions are asked
        /// for. Any state other than Shortlisted checked counts as "purchased".
        /// </summary>
        private void BuildGetMoreByArtistOptions()
        {
            if (GetMoreByArtists.Items.Count == 0)
            {
                var actionType = GetMoreByArtistShortlisted.Checked ? "shortlisted" : "purchased";
                var result = _applicationController.GetMoreByArtistOptions(actionType);
                if (result.Count > 0)
                {
                    var optionsList = BuildUserFriendlyGetMoreByOptionsFromShortlistActions(result, "Artist");
                    AddGetMoreByArtistOptions(optionsList, true);
                }
                else
                {
                    // The placeholder has an empty Value and the list is disabled, so
                    // DigGetMoreByArtist rejects it through IsNullOrEmpty.
                    var kvp = new KeyValuePair<string, string>("Artists will be shown when you've shortlisted or purchased some tracks", "");
                    AddGetMoreByArtistOptions(new List<object> { kvp }, false);
                }
            }
            BackgroundJobManager.CleanupJob();
        }

        private void AddGetMoreByArtistOptions(List<object> artists, bool controlEnabled)
        {
            if (InvokeRequired)
            {
                var d = new AddGetMoreByArtistOptionsCallback(AddGetMoreByArtistOptions);
                Invoke(d, artists, controlEnabled);
            }
            else
            {
                GetMoreByArtists.Items.AddRange(artists.ToArray());
                GetMoreByArtists.Enabled = controlEnabled;
            }
        }

        private delegate void AddGetMoreByLabelOptionsCallback(List<object> labels, bool controlEnabled);

        /// <summary>
        /// Mirrors BuildGetMoreByArtistOptions, reading the label radios and calling the label
        /// variant of the options API.
        /// </summary>
        private void BuildGetMoreByLabelOptions()
        {
            if (GetMoreByPublishingLabels.Items.Count == 0)
            {
                var actionType = GetMoreByPublishingLabelShortlisted.Checked ? "shortlisted" : "purchased";
                var result = _applicationController.GetMoreByPublishingLabelOptions(actionType);
                if (result.Count > 0)
                {
                    var optionsList = BuildUserFriendlyGetMoreByOptionsFromShortlistActions(result, "PublishingLabel");
                    AddGetMoreByLabelOptions(optionsList, true);
                }
                else
                {
                    var kvp = new KeyValuePair<string, string>("Publishing labels will be shown when you've shortlisted or purchased some tracks", "");
                    AddGetMoreByLabelOptions(new List<object> { kvp }, false);
                }
            }
            BackgroundJobManager.CleanupJob();
        }

        private void AddGetMoreByLabelOptions(List<object> labels, bool controlEnabled)
        {
            if (InvokeRequired)
            {
                var d = new AddGetMoreByLabelOptionsCallback(AddGetMoreByLabelOptions);
                Invoke(d, labels, controlEnabled);
            }
            else
            {
                GetMoreByPublishingLabels.Items.AddRange(labels.ToArray());
                GetMoreByPublishingLabels.Enabled = controlEnabled;
            }
        }

        /// <summary>
        /// Turns action records into list items, passing getMoreByType ("Artist" or
        /// "PublishingLabel") and "count" to the summary builder, and keeps the order it returns.
        /// Each item's Key is display text and its Value is the bare summary key. For example, a
        /// summary with key "K" and Count 3 becomes the text "K: " plus the MostRecent month name
        /// and two-digit year, then " (3 tracks)", with Value "K".
        /// </summary>
        private static List<object> BuildUserFriendlyGetMoreByOptionsFromShortlistActions(IEnumerable<UserShortlistedTrackActionData> shortlistedTrackActions, string getMoreByType)
        {
            var actionSummaries = ApplicationLogic.BuildOrderedShortlistedActionSummaryList(shortlistedTrackActions, getMoreByType, "count");
            var options = new List<object>();
            foreach (var s in actionSummaries)
            {
                var optionText = ": " + s.MostRecent.ToString("MMMM yy");
                // The count suffix is added only above one, so a single-track entry shows just the
                // name and month.
                if (s.Count > 1)
                {
                    optionText += string.Format(" ({0} tracks)", s.Count);
                }
                options.Add(new KeyValuePair<string, string>(s.Key + optionText, s.Key));
            }

            return options;
        }

        private delegate void AddSearchSourcesCallback(string sources);

        /// <summary>
        /// Unlike the other option builders, this one runs directly from the click on the UI
        /// thread, with no job and no CleanupJob call.
        /// </summary>
        private void BuildSearchSources()
        {
            var sources = _applicationController.GetDatasourceLabelsForSearching();
            // string.Join gives an empty string for an empty list, so the sources box is blank
            // when no source is returned.
            AddSearchSources(string.Join(", ", sources));
        }

        private void AddSearchSources(string sources)
        {
            if (InvokeRequired)
            {
                var d = new AddSearchSourcesCallback(AddSearchSources);
                Invoke(d, sources);
            }
            else
            {
                SearchSourcesLabel.Text = sources;
            }
        }

        /// <summary>
        /// Nothing in this class reads these flags. Each is set just before Close, so the code that
        /// opened the form can check after closing which settings screen was asked for.
        /// </summary>
        public bool OpenConfigurationWizardOnClose;
        public bool OpenWhoIFollowOnClose;
        public bool OpenSourcesSettingsOnClose;

        /// <summary>
        /// Shared by the Popular, DJ Charts, Store Charts and Latest panes' links, so all four set
        /// the same flag.
        /// </summary>
        private void ChangeGenresLinkClick(object sender, LinkLabelLinkClickedEventArgs e)
        {
            OpenConfigurationWizardOnClose = true;
            Close();
        }

        private void ChangeWhoIFollowLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            OpenWhoIFollowOnClose = true;
            Close();
        }

        private void ChangeSourcesLinkClick(object sender, LinkLabelLinkClickedEventArgs e)
        {
            OpenSourcesSettingsOnClose = true;
            Close();
        }

        /// <summary>
        /// close stays false for None and for any failed Dig* method. In those cases the form stays
        /// open so the user can change the choice after the message.
        /// </summary>
        private void DigButtonClick(object sender, EventArgs e)
        {
            var close = false;
            switch (_activeDigType)
            {
                case DigType.GetLatest:
                    close = DigGetLatest();
                    break;
                case DigType.GetLatestFollowed:
                    close = DigGetLatestFollowed();
                    break;
                case DigType.GetPopularRightNow:
                    close = DigGetPopularTracks();
                    break;
                case DigType.GetFromDJChart:
                    close = DigGetFromChart();
                    break;
                case DigType.GetMoreByArtist:
                    close = DigGetMoreByArtist();
                    break;
                case DigType.GetMoreByPublishingLabel:
                    close = DigGetMoreByLabel();
                    break;
                case DigType.GetFromStoreChart:
                    close = DigGetFromStoreCharts();
                    break;
                case DigType.Search:
                    close = DigSearch();
                    break;
            }

            if (close)
            {
                Close();
            }
        }

        /// <summary>
        /// Maps the checked "since" button to a day count: Last Fetch gives -1, and the others give
        /// 2, 7, 14, 30 or 90. The first checked button in that order wins. If no genre is
        /// selected, or none of the six buttons is checked, control falls through to the genre
        /// message and false is returned.
        /// </summary>
        private bool DigGetLatest()
        {
            if (_applicationController.GetDatasourceManager().GetAllSelectedGenres().Count > 0)
            {
                if (latestSinceLastFetchRButton.Checked)
                {
                    _applicationController.GetLatestTracks(-1);
                    return true;
                }

                if (latestSince2DaysRButton.Checked)
                {
                    _applicationController.GetLatestTracks(2);
                    return true;
                }

                if (latestSince1WeekRButton.Checked)
                {
                    _applicationController.GetLatestTracks(7);
                    return true;
                }

                if (latestSince2WeeksRButton.Checked)
                {
                    _applicationController.GetLatestTracks(14);
                    return true;
                }

                if (latestSince1MonthRButton.Checked)
                {
                    _applicationController.GetLatestTracks(30);
                    return true;
                }

                if (latestSince3MonthsRButton.Checked)
                {
                    _applicationController.GetLatestTracks(90);
                    return true;
                }
            }

            GUIHelper.ShowMessage("Choose genres", "Choose at least one genre to get the latest tracks", MessageType.Exclamation, MessageButtons.Ok);
            return false;
        }

        /// <summary>
        /// Same mapping as DigGetLatest, sent to GetLatestFollowedTracks. It also requires
        /// IsFollowingSomething to be true, and one message covers both missing conditions.
        /// </summary>
        private bool DigGetLatestFollowed()
        {
            if (_applicationController.GetDatasourceManager().GetAllSelectedGenres().Count > 0 && _applicationController.IsFollowingSomething())
            {
                if (latestFollowedSinceLastFetchRButton.Checked)
                {
                    _applicationController.GetLatestFollowedTracks(-1);
                    return true;
                }

                if (latestFollowedSince2DaysRButton.Checked)
                {
                    _applicationController.GetLatestFollowedTracks(2);
                    return true;
                }

                if (latestFollowedSince1WeekRButton.Checked)
                {
                    _applicationController.GetLatestFollowedTracks(7);
                    return true;
                }

                if (latestFollowedSince2WeeksRButton.Checked)
                {
                    _applicationController.GetLatestFollowedTracks(14);
                    return true;
                }

                if (latestFollowedSince1MonthRButton.Checked)
                {
                    _applicationController.GetLatestFollowedTracks(30);
                    return true;
                }

                if (latestFollowedSince3MonthsRButton.Checked)
                {
                    _applicationController.GetLatestFollowedTracks(90);
                    return true;
                }
            }

            GUIHelper.ShowMessage("Who I follow", "Choose at least one genre and follow at least one artist or publishing label to get the latest tracks from who you follow", MessageType.Exclamation, MessageButtons.Ok);
            return false;
        }

        /// <summary>
        /// Sends the text of each ticked genre CheckBox. The no-genre Label is skipped by the type
        /// test, so with only the Label present the list is empty and the message is shown.
        /// </summary>
        private bool DigGetPopularTracks()
        {
            var chosenGenres = new List<string>();
            foreach (var c in PopularRightNowFlowLayout.Controls)
            {
                if (c is CheckBox)
                {
                    var cb = c as CheckBox;
                    if (cb.Checked)
                    {
                        chosenGenres.Add(cb.Text);
                    }
                }
            }

            if (chosenGenres.Count > 0)
            {
                _applicationController.GetPopularTracks(chosenGenres);
                return true;
            }

            GUIHelper.ShowMessage("Choose genres", "Choose at least one genre to get the popular tracks", MessageType.Exclamation, MessageButtons.Ok);
            return false;
        }

        /// <summary>
        /// Despite the variable name, this collects datasource names from the Tags, not genres. A
        /// checkbox counts only if it is ticked and has a string Tag, so disabled sources and the
        /// null-tag fallback are left out.
        /// </summary>
        private bool DigGetFromStoreCharts()
        {
            var chosenGenres = new List<string>();
            foreach (var c in StoreChartsFlowLayout.Controls)
            {
                if (c is CheckBox)
                {
                    var cb = c as CheckBox;
                    if (cb.Checked && cb.Tag is string)
                    {
                        chosenGenres.Add(cb.Tag as string);
                    }
                }
            }

            if (chosenGenres.Count > 0)
            {
                _applicationController.GetStoreCharts(chosenGenres);
                return true;
            }

            GUIHelper.ShowMessage("Choose store", "Choose at least one store to get the chart tracks", MessageType.Exclamation, MessageButtons.Ok);
            return false;
        }

        /// <summary>
        /// Accepts from 1 to 100 selected charts. Only KeyValuePair items are counted, and their
        /// link Values are de-duplicated, so three selections where two share a link send two
        /// links.
        /// </summary>
        private bool DigGetFromChart()
        {
            var chartsSelected = 0;
            string detailedMessage;
            try
            {
                var chartOptions = ChartList.SelectedItems.OfType<KeyValuePair<string, string>>().ToList();
                chartsSelected = chartOptions.Count;
                if (chartsSelected > 0 && chartsSelected <= 100)
                {
                    var chartLinks = chartOptions.Select(kvp => kvp.Value).Distinct().ToList();
                    _applicationController.GetTracksFromCharts(chartLinks);
                    return true;
                }
            }
            catch (Exception)
            {
                // Any exception from reading or sending the selection is logged to the console.
                // The method then drops to the message with whatever chartsSelected held when the
                // exception was thrown.
                Console.WriteLine(@"Failed casting chart option.");
            }

            // Zero selected gives the "choose at least 1" text; any other count reaching here, for
            // example 101, gives the 100-limit text.
            detailedMessage = chartsSelected == 0 ? @"Choose at least 1 chart or playlist to get the tracks" : string.Format("A maximum of {0} charts or playlists can be selected", 100);
            GUIHelper.ShowMessage("Choose Charts and Playlists", detailedMessage, MessageType.Exclamation, MessageButtons.Ok);
            return false;
        }

        private bool DigGetMoreByArtist()
        {
            try
            {
                // Unboxing a null SelectedItem into KeyValuePair throws. The catch below then
                // turns "nothing selected" into the same message as an empty Value.
                var option = (KeyValuePair<string, string>) GetMoreByArtists.SelectedItem;
                // An empty Value means the placeholder item, so only real artist keys reach
                // GetMoreByArtist.
                if (!string.IsNullOrEmpty(option.Value))
                {
                    _applicationController.GetMoreByArtist(option.Value);
                    return true;
                }
            }
            catch (Exception)
            {
                Console.WriteLine(@"Failed casting artist option.");
            }

            GUIHelper.ShowMessage("Choose artist", "Choose an artist to find more tracks from that artist", MessageType.Exclamation, MessageButtons.Ok);
            return false;
        }

        /// <summary>
        /// Same flow as DigGetMoreByArtist, using the labels list and GetMoreByPublishingLabel.
        /// </summary>
        private bool DigGetMoreByLabel()
        {
            try
            {
                var option = (KeyValuePair<string, string>) GetMoreByPublishingLabels.SelectedItem;
                if (!string.IsNullOrEmpty(option.Value))
                {
                    _applicationController.GetMoreByPublishingLabel(option.Value);
                    return true;
                }
            }
            catch (Exception)
            {
                Console.WriteLine(@"Failed casting label option.");
            }

            GUIHelper.ShowMessage("Choose publishing label", "Choose a publishing label to find more tracks from that label", MessageType.Exclamation, MessageButtons.Ok);
            return false;
        }

        private bool DigSearch()
        {
            // At least one of the three boxes must be non-empty. Empty boxes are still passed to
            // SearchCriteria as empty strings.
            if (!string.IsNullOrEmpty(ArtistTextBox.Text) || !string.IsNullOrEmpty(TitleTextBox.Text) || !string.IsNullOrEmpty(PublishingLabelTextBox.Text))
            {
                _applicationController.SearchForTracks(new SearchCriteria(ArtistTextBox.Text, TitleTextBox.Text, PublishingLabelTextBox.Text));
                return true;
            }

            GUIHelper.ShowMessage("Search", "Please specify an artist, title or publishing label to search for", MessageType.Exclamation, MessageButtons.Ok);
            return false;
        }

        private void CancelDigButtonClick(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Fires on every activation, not just the first showing, so a screen view is reported each
        /// time the form regains focus.
        /// </summary>
        private void GetMusicGUI_Activated(object sender, EventArgs e)
        {
            AppClient.ViewScreen(Screen.GetMusic);
        }

        /// <summary>
        /// Switching a radio pair fires CheckedChanged on both buttons. The Checked guard lets only
        /// the newly checked one clear and rebuild the list. Clearing first is what lets the
        /// builder's empty-list check pass, and the rebuild runs synchronously here rather than
        /// through StartJob.
        /// </summary>
        private void GetMoreByArtistShortlisted_CheckedChanged(object sender, EventArgs e)
        {
            if (GetMoreByArtistShortlisted.Checked)
            {
                GetMoreByArtists.Items.Clear();
                BuildGetMoreByArtistOptions();
            }
        }

        private void GetMoreByArtistPurchased_CheckedChanged(object sender, EventArgs e)
        {
            if (GetMoreByArtistPurchased.Checked)
            {
                GetMoreByArtists.Items.Clear();
                BuildGetMoreByArtistOptions();
            }
        }

        /// <summary>
        /// Same pattern for the label radios: clear the list, then rebuild it for the newly chosen
        /// action type.
        /// </summary>
        private void GetMoreByPublishingLabelShortlisted_CheckedChanged(object sender, EventArgs e)
        {
            if (GetMoreByPublishingLabelShortlisted.Checked)
            {
                GetMoreByPublishingLabels.Items.Clear();
                BuildGetMoreByLabelOptions();
            }
        }

        private void GetMoreByPublishingLabelPurchased_CheckedChanged(object sender, EventArgs e)
        {
            if (GetMoreByPublishingLabelPurchased.Checked)
            {
                GetMoreByPublishingLabels.Items.Clear();
                BuildGetMoreByLabelOptions();
            }
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Disposes the designer container when disposing from code, and then lets Form dispose its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The accordion gets eight items in this order: Popular, Store Charts,
        /// DJ Charts, Latest, Latest From Who I Follow, More By Artist, More By Label and Search.
        /// Each item's Click is wired to its NavPane handler. The defaults set here are that Last
        /// Fetch is checked in both "since" rows and Shortlisted in both radio pairs; the Dig* and
        /// Build* methods rely on these.
        /// </summary>
        private void InitializeComponent()
        {
            NavPaneGetPopular = new vNavPaneItem();
            PopularRightNowLayoutContainer = new TableLayoutPanel();
            PopularRightNowFlowLayout = new FlowLayoutPanel();
            PopularRightNowChangeGenresLink = new LinkLabel();
            NavPaneGetFromCharts = new vNavPaneItem();
            ChartListLayoutContainer = new TableLayoutPanel();
            ChartList = new ListBox();
            CharListChangeGenresLink = new LinkLabel();
            NavPaneGetMoreByArtist = new vNavPaneItem();
            GetMoreByArtistLayoutContainer = new TableLayoutPanel();
            GetMoreByArtists = new ListBox();
            GetMoreByArtistShortlisted = new RadioButton();
            GetMoreByArtistPurchased = new RadioButton();
            NavPaneGetMoreByLabel = new vNavPaneItem();
            GetMoreByPublishingLabels = new ListBox();
            MainLayoutContainer = new TableLayoutPanel();
            AccordianNavPanel = new vNavPane();
            NavPaneStoreCharts = new vNavPaneItem();
            StoreChartsLayoutContainer = new TableLayoutPanel();
            StoreChartsChangesSourcesAndGenresLink = new LinkLabel();
            StoreChartsFlowLayout = new FlowLayoutPanel();
            NavPaneGetLatest = new vNavPaneItem();
            LatestLayoutContainer = new TableLayoutPanel();
            GetLatestSourcesLabel = new TextBox();
            GetLatestGenresLabel = new TextBox();
            label1 = new Label();
            label2 = new Label();
            LatestSinceOptionsLayoutContainer = new TableLayoutPanel();
            latestSince2DaysRButton = new RadioButton();
            latestSince1WeekRButton = new RadioButton();
            latestSince3MonthsRButton = new RadioButton();
            latestSince1MonthRButton = new RadioButton();
            latestSince2WeeksRButton = new RadioButton();
            latestSinceLastFetchRButton = new RadioButton();
            label5 = new Label();
            LatestChangeSourcesAndGenresLink = new LinkLabel();
            NavPaneGetLatestFollowed = new vNavPaneItem();
            LatestWhoIFollowLayoutContainer = new TableLayoutPanel();
            GetLatestFollowedArtistsLabel = new TextBox();
            GetLatestFollowedLabelsLabel = new TextBox();
            label3 = new Label();
            label4 = new Label();
            LatestWhoIFollowSinceOptionsLayoutContainer = new TableLayoutPanel();
            latestFollowedSince3MonthsRButton = new RadioButton();
            latestFollowedSince1MonthRButton = new RadioButton();
            latestFollowedSince2WeeksRButton = new RadioButton();
            latestFollowedSince1WeekRButton = new RadioButton();
            latestFollowedSince2DaysRButton = new RadioButton();
            latestFollowedSinceLastFetchRButton = new RadioButton();
            label6 = new Label();
            LatestWhoIFollowChangeLink = new LinkLabel();
            NavPaneSearch = new vNavPaneItem();
            SearchLayoutContainer = new TableLayoutPanel();
            label7 = new Label();
            label10 = new Label();
            SearchSourcesLabel = new TextBox();
            ArtistTextBox = new TextBox();
            label8 = new Label();
            TitleTextBox = new TextBox();
            label9 = new Label();
            PublishingLabelTextBox = new TextBox();
            SearchChangeSourcesLink = new LinkLabel();
            DigButton = new Button();
            CancelDigButton = new Button();
            GetMoreByPublishingLabelLayoutContainer = new TableLayoutPanel();
            GetMoreByPublishingLabelShortlisted = new RadioButton();
            GetMoreByPublishingLabelPurchased = new RadioButton();
            NavPaneGetPopular.ItemPanel.SuspendLayout();
            NavPaneGetPopular.SuspendLayout();
            PopularRightNowLayoutContainer.SuspendLayout();
            NavPaneGetFromCharts.ItemPanel.SuspendLayout();
            NavPaneGetFromCharts.SuspendLayout();
            ChartListLayoutContainer.SuspendLayout();
            NavPaneGetMoreByArtist.ItemPanel.SuspendLayout();
            NavPaneGetMoreByArtist.SuspendLayout();
            GetMoreByArtistLayoutContainer.SuspendLayout();
            NavPaneGetMoreByLabel.ItemPanel.SuspendLayout();
            NavPaneGetMoreByLabel.SuspendLayout();
            MainLayoutContainer.SuspendLayout();
            AccordianNavPanel.SuspendLayout();
            NavPaneStoreCharts.ItemPanel.SuspendLayout();
            NavPaneStoreCharts.SuspendLayout();
            StoreChartsLayoutContainer.SuspendLayout();
            NavPaneGetLatest.ItemPanel.SuspendLayout();
            NavPaneGetLatest.SuspendLayout();
            LatestLayoutContainer.SuspendLayout();
            LatestSinceOptionsLayoutContainer.SuspendLayout();
            NavPaneGetLatestFollowed.ItemPanel.SuspendLayout();
            NavPaneGetLatestFollowed.SuspendLayout();
            LatestWhoIFollowLayoutContainer.SuspendLayout();
            LatestWhoIFollowSinceOptionsLayoutContainer.SuspendLayout();
            NavPaneSearch.ItemPanel.SuspendLayout();
            NavPaneSearch.SuspendLayout();
            SearchLayoutContainer.SuspendLayout();
            GetMoreByPublishingLabelLayoutContainer.SuspendLayout();
            SuspendLayout();
            //
            // NavPaneGetPopular
            //
            NavPaneGetPopular.BackColor = Color.White;
            NavPaneGetPopular.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            NavPaneGetPopular.HeaderFont = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            NavPaneGetPopular.HeaderText = "Popular Now";
            NavPaneGetPopular.ItemPanel.AutoScroll = true;
            NavPaneGetPopular.ItemPanel.Controls.Add(PopularRightNowLayoutContainer);
            NavPaneGetPopular.ItemPanel.Location = new Point(1, 30);
            NavPaneGetPopular.ItemPanel.Name = "ItemPanel";
            NavPaneGetPopular.ItemPanel.Size = new Size(692, 0);
            NavPaneGetPopular.ItemPanel.TabIndex = 1;
            NavPaneGetPopular.Location = new Point(0, 0);
            NavPaneGetPopular.Name = "NavPaneGetPopular";
            NavPaneGetPopular.Size = new Size(694, 30);
            NavPaneGetPopular.TabIndex = 1;
            NavPaneGetPopular.Text = "DJ Charts";
            NavPaneGetPopular.TooltipText = "Popular Now";
            NavPaneGetPopular.Click += NavPaneGetPopularClick;
            //
            // PopularRightNowLayoutContainer
            //
            PopularRightNowLayoutContainer.ColumnCount = 1;
            PopularRightNowLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            PopularRightNowLayoutContainer.Controls.Add(PopularRightNowFlowLayout, 0, 0);
            PopularRightNowLayoutContainer.Controls.Add(PopularRightNowChangeGenresLink, 0, 1);
            PopularRightNowLayoutContainer.Dock = DockStyle.Fill;
            PopularRightNowLayoutContainer.Location = new Point(0, 0);
            PopularRightNowLayoutContainer.Name = "PopularRightNowLayoutContainer";
            PopularRightNowLayoutContainer.RowCount = 2;
            PopularRightNowLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            PopularRightNowLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            PopularRightNowLayoutContainer.Size = new Size(692, 0);
            PopularRightNowLayoutContainer.TabIndex = 1;
            //
            // PopularRightNowFlowLayout
            //
            PopularRightNowFlowLayout.AutoScroll = true;
            PopularRightNowFlowLayout.AutoSize = true;
            PopularRightNowFlowLayout.Dock = DockStyle.Fill;
            PopularRightNowFlowLayout.Location = new Point(3, 3);
            PopularRightNowFlowLayout.Name = "PopularRightNowFlowLayout";
            PopularRightNowFlowLayout.Size = new Size(686, 1);
            PopularRightNowFlowLayout.TabIndex = 0;
            //
            // PopularRightNowChangeGenresLink
            //
            PopularRightNowChangeGenresLink.Anchor = AnchorStyles.Right;
            PopularRightNowChangeGenresLink.AutoSize = true;
            PopularRightNowChangeGenresLink.Location = new Point(610, -16);
            PopularRightNowChangeGenresLink.Name = "PopularRightNowChangeGenresLink";
            PopularRightNowChangeGenresLink.Size = new Size(79, 13);
            PopularRightNowChangeGenresLink.TabIndex = 1;
            PopularRightNowChangeGenresLink.TabStop = true;
            PopularRightNowChangeGenresLink.Text = "Change genres";
            PopularRightNowChangeGenresLink.LinkClicked += ChangeGenresLinkClick;
            //
            // NavPaneGetFromCharts
            //
            NavPaneGetFromCharts.BackColor = Color.White;
            NavPaneGetFromCharts.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            NavPaneGetFromCharts.HeaderFont = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            NavPaneGetFromCharts.HeaderText = "DJ Charts and Playlists";
            NavPaneGetFromCharts.ItemPanel.AutoScroll = true;
            NavPaneGetFromCharts.ItemPanel.Controls.Add(ChartListLayoutContainer);
            NavPaneGetFromCharts.ItemPanel.Location = new Point(1, 30);
            NavPaneGetFromCharts.ItemPanel.Name = "ItemPanel";
            NavPaneGetFromCharts.ItemPanel.Size = new Size(692, 0);
            NavPaneGetFromCharts.ItemPanel.TabIndex = 1;
            NavPaneGetFromCharts.Location = new Point(0, 60);
            NavPaneGetFromCharts.Name = "NavPaneGetFromCharts";
            NavPaneGetFromCharts.Size = new Size(694, 30);
            NavPaneGetFromCharts.TabIndex = 2;
            NavPaneGetFromCharts.Text = "vNavPaneItem3";
            NavPaneGetFromCharts.TooltipText = "DJ Charts and Playlists";
            NavPaneGetFromCharts.Click += NavPaneGetFromChartsClick;
            //
            // ChartListLayoutContainer
            //
            ChartListLayoutContainer.ColumnCount = 1;
            ChartListLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            ChartListLayoutContainer.Controls.Add(ChartList, 0, 0);
            ChartListLayoutContainer.Controls.Add(CharListChangeGenresLink, 0, 1);
            ChartListLayoutContainer.Dock = DockStyle.Fill;
            ChartListLayoutContainer.Location = new Point(0, 0);
            ChartListLayoutContainer.Name = "ChartListLayoutContainer";
            ChartListLayoutContainer.RowCount = 2;
            ChartListLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            ChartListLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            ChartListLayoutContainer.Size = new Size(692, 0);
            ChartListLayoutContainer.TabIndex = 1;
            //
            // ChartList
            //
            ChartList.BorderStyle = BorderStyle.None;
            ChartList.Dock = DockStyle.Fill;
            ChartList.FormattingEnabled = true;
            ChartList.Location = new Point(3, 3);
            ChartList.Name = "ChartList";
            ChartList.SelectionMode = SelectionMode.MultiExtended;
            ChartList.Size = new Size(686, 1);
            ChartList.TabIndex = 0;
            //
            // CharListChangeGenresLink
            //
            CharListChangeGenresLink.Anchor = AnchorStyles.Right;
            CharListChangeGenresLink.AutoSize = true;
            CharListChangeGenresLink.Location = new Point(610, -16);
            CharListChangeGenresLink.Name = "CharListChangeGenresLink";
            CharListChangeGenresLink.Size = new Size(79, 13);
            CharListChangeGenresLink.TabIndex = 1;
            CharListChangeGenresLink.TabStop = true;
            CharListChangeGenresLink.Text = "Change genres";
            CharListChangeGenresLink.LinkClicked += ChangeGenresLinkClick;
            //
            // NavPaneGetMoreByArtist
            //
            NavPaneGetMoreByArtist.BackColor = Color.White;
            NavPaneGetMoreByArtist.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            NavPaneGetMoreByArtist.HeaderFont = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            NavPaneGetMoreByArtist.HeaderText = "More By Artist";
            NavPaneGetMoreByArtist.ItemPanel.AutoScroll = true;
            NavPaneGetMoreByArtist.ItemPanel.Controls.Add(GetMoreByArtistLayoutContainer);
            NavPaneGetMoreByArtist.ItemPanel.Location = new Point(1, 30);
            NavPaneGetMoreByArtist.ItemPanel.Name = "ItemPanel";
            NavPaneGetMoreByArtist.ItemPanel.Size = new Size(692, 0);
            NavPaneGetMoreByArtist.ItemPanel.TabIndex = 1;
            NavPaneGetMoreByArtist.Location = new Point(0, 150);
            NavPaneGetMoreByArtist.Name = "NavPaneGetMoreByArtist";
            NavPaneGetMoreByArtist.Size = new Size(694, 30);
            NavPaneGetMoreByArtist.TabIndex = 3;
            NavPaneGetMoreByArtist.Text = "vNavPaneItem4";
            NavPaneGetMoreByArtist.TooltipText = "More By Artist";
            NavPaneGetMoreByArtist.Click += NavPaneGetMoreByArtistClick;
            //
            // GetMoreByArtistLayoutContainer
            //
            GetMoreByArtistLayoutContainer.ColumnCount = 2;
            GetMoreByArtistLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            GetMoreByArtistLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            GetMoreByArtistLayoutContainer.Controls.Add(GetMoreByArtists, 0, 1);
            GetMoreByArtistLayoutContainer.Controls.Add(GetMoreByArtistShortlisted, 0, 0);
            GetMoreByArtistLayoutContainer.Controls.Add(GetMoreByArtistPurchased, 1, 0);
            GetMoreByArtistLayoutContainer.Dock = DockStyle.Fill;
            GetMoreByArtistLayoutContainer.Location = new Point(0, 0);
            GetMoreByArtistLayoutContainer.Name = "GetMoreByArtistLayoutContainer";
            GetMoreByArtistLayoutContainer.RowCount = 2;
            GetMoreByArtistLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            GetMoreByArtistLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            GetMoreByArtistLayoutContainer.Size = new Size(692, 0);
            GetMoreByArtistLayoutContainer.TabIndex = 1;
            //
            // GetMoreByArtists
            //
            GetMoreByArtists.BorderStyle = BorderStyle.None;
            GetMoreByArtistLayoutContainer.SetColumnSpan(GetMoreByArtists, 2);
            GetMoreByArtists.Dock = DockStyle.Fill;
            GetMoreByArtists.FormattingEnabled = true;
            GetMoreByArtists.Location = new Point(3, 27);
            GetMoreByArtists.Name = "GetMoreByArtists";
            GetMoreByArtists.Size = new Size(686, 1);
            GetMoreByArtists.TabIndex = 0;
            //
            // GetMoreByArtistShortlisted
            //
            GetMoreByArtistShortlisted.Anchor = AnchorStyles.None;
            GetMoreByArtistShortlisted.AutoSize = true;
            GetMoreByArtistShortlisted.Checked = true;
            GetMoreByArtistShortlisted.Location = new Point(136, 3);
            GetMoreByArtistShortlisted.Name = "GetMoreByArtistShortlisted";
            GetMoreByArtistShortlisted.Size = new Size(74, 17);
            GetMoreByArtistShortlisted.TabIndex = 1;
            GetMoreByArtistShortlisted.TabStop = true;
            GetMoreByArtistShortlisted.Tag = "";
            GetMoreByArtistShortlisted.Text = "Shortlisted";
            GetMoreByArtistShortlisted.UseVisualStyleBackColor = true;
            GetMoreByArtistShortlisted.CheckedChanged += GetMoreByArtistShortlisted_CheckedChanged;
            //
            // GetMoreByArtistPurchased
            //
            GetMoreByArtistPurchased.Anchor = AnchorStyles.None;
            GetMoreByArtistPurchased.AutoSize = true;
            GetMoreByArtistPurchased.Location = new Point(481, 3);
            GetMoreByArtistPurchased.Name = "GetMoreByArtistPurchased";
            GetMoreByArtistPurchased.Size = new Size(76, 17);
            GetMoreByArtistPurchased.TabIndex = 2;
            GetMoreByArtistPurchased.Tag = "";
            GetMoreByArtistPurchased.Text = "Purchased";
            GetMoreByArtistPurchased.UseVisualStyleBackColor = true;
            GetMoreByArtistPurchased.CheckedChanged += GetMoreByArtistPurchased_CheckedChanged;
            //
            // NavPaneGetMoreByLabel
            //
            NavPaneGetMoreByLabel.BackColor = Color.White;
            NavPaneGetMoreByLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            NavPaneGetMoreByLabel.HeaderFont = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            NavPaneGetMoreByLabel.HeaderText = "More By Publishing Label";
            NavPaneGetMoreByLabel.ItemPanel.AutoScroll = true;
            NavPaneGetMoreByLabel.ItemPanel.Controls.Add(GetMoreByPublishingLabelLayoutContainer);
            NavPaneGetMoreByLabel.ItemPanel.Location = new Point(1, 30);
            NavPaneGetMoreByLabel.ItemPanel.Name = "ItemPanel";
            NavPaneGetMoreByLabel.ItemPanel.Size = new Size(692, 171);
            NavPaneGetMoreByLabel.ItemPanel.TabIndex = 1;
            NavPaneGetMoreByLabel.Location = new Point(0, 180);
            NavPaneGetMoreByLabel.Name = "NavPaneGetMoreByLabel";
            NavPaneGetMoreByLabel.Size = new Size(694, 202);
            NavPaneGetMoreByLabel.TabIndex = 4;
            NavPaneGetMoreByLabel.Text = "vNavPaneItem1";
            NavPaneGetMoreByLabel.TooltipText = "More By Publishing Label";
            NavPaneGetMoreByLabel.Click += NavPaneGetMoreByLabelClick;
            //
            // GetMoreByPublishingLabels
            //
            GetMoreByPublishingLabels.BorderStyle = BorderStyle.None;
            GetMoreByPublishingLabelLayoutContainer.SetColumnSpan(GetMoreByPublishingLabels, 2);
            GetMoreByPublishingLabels.Dock = DockStyle.Fill;
            GetMoreByPublishingLabels.FormattingEnabled = true;
            GetMoreByPublishingLabels.Location = new Point(3, 27);
            GetMoreByPublishingLabels.Name = "GetMoreByPublishingLabels";
            GetMoreByPublishingLabels.Size = new Size(686, 141);
            GetMoreByPublishingLabels.TabIndex = 0;
            //
            // MainLayoutContainer
            //
            MainLayoutContainer.ColumnCount = 2;
            MainLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            MainLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 123F));
            MainLayoutContainer.Controls.Add(AccordianNavPanel, 0, 0);
            MainLayoutContainer.Controls.Add(DigButton, 1, 1);
            MainLayoutContainer.Controls.Add(CancelDigButton, 0, 1);
            MainLayoutContainer.Dock = DockStyle.Fill;
            MainLayoutContainer.Location = new Point(0, 0);
            MainLayoutContainer.Name = "MainLayoutContainer";
            MainLayoutContainer.RowCount = 2;
            MainLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            MainLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            MainLayoutContainer.Size = new Size(700, 458);
            MainLayoutContainer.TabIndex = 0;
            //
            // AccordianNavPanel
            //
            MainLayoutContainer.SetColumnSpan(AccordianNavPanel, 2);
            AccordianNavPanel.Controls.Add(NavPaneGetPopular);
            AccordianNavPanel.Controls.Add(NavPaneStoreCharts);
            AccordianNavPanel.Controls.Add(NavPaneGetFromCharts);
            AccordianNavPanel.Controls.Add(NavPaneGetLatest);
            AccordianNavPanel.Controls.Add(NavPaneGetLatestFollowed);
            AccordianNavPanel.Controls.Add(NavPaneGetMoreByArtist);
            AccordianNavPanel.Controls.Add(NavPaneGetMoreByLabel);
            AccordianNavPanel.Controls.Add(NavPaneSearch);
            AccordianNavPanel.Dock = DockStyle.Fill;
            AccordianNavPanel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            AccordianNavPanel.Items.Add(NavPaneGetPopular);
            AccordianNavPanel.Items.Add(NavPaneStoreCharts);
            AccordianNavPanel.Items.Add(NavPaneGetFromCharts);
            AccordianNavPanel.Items.Add(NavPaneGetLatest);
            AccordianNavPanel.Items.Add(NavPaneGetLatestFollowed);
            AccordianNavPanel.Items.Add(NavPaneGetMoreByArtist);
            AccordianNavPanel.Items.Add(NavPaneGetMoreByLabel);
            AccordianNavPanel.Items.Add(NavPaneSearch);
            AccordianNavPanel.Location = new Point(3, 3);
            AccordianNavPanel.Name = "AccordianNavPanel";
            AccordianNavPanel.Size = new Size(694, 412);
            AccordianNavPanel.TabIndex = 1;
            AccordianNavPanel.VIBlendTheme = (VIBLEND_THEME)23;
            //
            // NavPaneStoreCharts
            //
            NavPaneStoreCharts.BackColor = Color.White;
            NavPaneStoreCharts.HeaderFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            NavPaneStoreCharts.HeaderText = "Store Charts";
            NavPaneStoreCharts.ItemPanel.AutoScroll = true;
            NavPaneStoreCharts.ItemPanel.Controls.Add(StoreChartsLayoutContainer);
            NavPaneStoreCharts.ItemPanel.Location = new Point(1, 30);
            NavPaneStoreCharts.ItemPanel.Name = "ItemPanel";
            NavPaneStoreCharts.ItemPanel.Size = new Size(692, 0);
            NavPaneStoreCharts.ItemPanel.TabIndex = 1;
            NavPaneStoreCharts.Location = new Point(0, 30);
            NavPaneStoreCharts.Name = "NavPaneStoreCharts";
            NavPaneStoreCharts.Size = new Size(694, 30);
            NavPaneStoreCharts.TabIndex = 7;
            NavPaneStoreCharts.Text = "NavPaneStoreCharts";
            NavPaneStoreCharts.TooltipText = "Store Charts";
            NavPaneStoreCharts.Click += NavPaneGetStoreChartsClick;
            //
            // StoreChartsLayoutContainer
            //
            StoreChartsLayoutContainer.ColumnCount = 1;
            StoreChartsLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            StoreChartsLayoutContainer.Controls.Add(StoreChartsChangesSourcesAndGenresLink, 0, 1);
            StoreChartsLayoutContainer.Controls.Add(StoreChartsFlowLayout, 0, 0);
            StoreChartsLayoutContainer.Dock = DockStyle.Fill;
            StoreChartsLayoutContainer.Location = new Point(0, 0);
            StoreChartsLayoutContainer.Name = "StoreChartsLayoutContainer";
            StoreChartsLayoutContainer.RowCount = 2;
            StoreChartsLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            StoreChartsLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            StoreChartsLayoutContainer.Size = new Size(692, 0);
            StoreChartsLayoutContainer.TabIndex = 1;
            //
            // StoreChartsChangesSourcesAndGenresLink
            //
            StoreChartsChangesSourcesAndGenresLink.Anchor = AnchorStyles.Right;
            StoreChartsChangesSourcesAndGenresLink.AutoSize = true;
            StoreChartsLayoutContainer.SetColumnSpan(StoreChartsChangesSourcesAndGenresLink, 6);
            StoreChartsChangesSourcesAndGenresLink.Location = new Point(549, -16);
            StoreChartsChangesSourcesAndGenresLink.Name = "StoreChartsChangesSourcesAndGenresLink";
            StoreChartsChangesSourcesAndGenresLink.Size = new Size(140, 13);
            StoreChartsChangesSourcesAndGenresLink.TabIndex = 9;
            StoreChartsChangesSourcesAndGenresLink.TabStop = true;
            StoreChartsChangesSourcesAndGenresLink.Text = "Change sources and genres";
            StoreChartsChangesSourcesAndGenresLink.LinkClicked += ChangeGenresLinkClick;
            //
            // StoreChartsFlowLayout
            //
            StoreChartsFlowLayout.AutoScroll = true;
            StoreChartsFlowLayout.AutoSize = true;
            StoreChartsFlowLayout.Dock = DockStyle.Fill;
            StoreChartsFlowLayout.Location = new Point(3, 3);
            StoreChartsFlowLayout.Name = "StoreChartsFlowLayout";
            StoreChartsFlowLayout.Size = new Size(686, 1);
            StoreChartsFlowLayout.TabIndex = 1;
            //
            // NavPaneGetLatest
            //
            NavPaneGetLatest.BackColor = Color.White;
            NavPaneGetLatest.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            NavPaneGetLatest.HeaderFont = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            NavPaneGetLatest.HeaderText = "Latest";
            NavPaneGetLatest.ItemPanel.AutoScroll = true;
            NavPaneGetLatest.ItemPanel.Controls.Add(LatestLayoutContainer);
            NavPaneGetLatest.ItemPanel.Location = new Point(1, 30);
            NavPaneGetLatest.ItemPanel.Name = "ItemPanel";
            NavPaneGetLatest.ItemPanel.Size = new Size(692, 0);
            NavPaneGetLatest.ItemPanel.TabIndex = 1;
            NavPaneGetLatest.Location = new Point(0, 90);
            NavPaneGetLatest.Name = "NavPaneGetLatest";
            NavPaneGetLatest.Size = new Size(694, 30);
            NavPaneGetLatest.TabIndex = 0;
            NavPaneGetLatest.Text = "Get More By";
            NavPaneGetLatest.TooltipText = "Latest";
            NavPaneGetLatest.Click += NavPaneGetLatestClick;
            //
            // LatestLayoutContainer
            //
            LatestLayoutContainer.ColumnCount = 2;
            LatestLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 54F));
            LatestLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            LatestLayoutContainer.Controls.Add(GetLatestSourcesLabel, 1, 1);
            LatestLayoutContainer.Controls.Add(GetLatestGenresLabel, 1, 2);
            LatestLayoutContainer.Controls.Add(label1, 0, 1);
            LatestLayoutContainer.Controls.Add(label2, 0, 2);
            LatestLayoutContainer.Controls.Add(LatestSinceOptionsLayoutContainer, 1, 3);
            LatestLayoutContainer.Controls.Add(label5, 0, 3);
            LatestLayoutContainer.Controls.Add(LatestChangeSourcesAndGenresLink, 1, 4);
            LatestLayoutContainer.Dock = DockStyle.Fill;
            LatestLayoutContainer.Location = new Point(0, 0);
            LatestLayoutContainer.Name = "LatestLayoutContainer";
            LatestLayoutContainer.RowCount = 5;
            LatestLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
            LatestLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            LatestLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            LatestLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            LatestLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            LatestLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            LatestLayoutContainer.Size = new Size(692, 0);
            LatestLayoutContainer.TabIndex = 0;
            //
            // GetLatestSourcesLabel
            //
            GetLatestSourcesLabel.BackColor = Color.White;
            GetLatestSourcesLabel.BorderStyle = BorderStyle.None;
            GetLatestSourcesLabel.Dock = DockStyle.Fill;
            GetLatestSourcesLabel.Location = new Point(57, 13);
            GetLatestSourcesLabel.Margin = new Padding(3, 3, 15, 3);
            GetLatestSourcesLabel.Multiline = true;
            GetLatestSourcesLabel.Name = "GetLatestSourcesLabel";
            GetLatestSourcesLabel.ReadOnly = true;
            GetLatestSourcesLabel.ScrollBars = ScrollBars.Vertical;
            GetLatestSourcesLabel.Size = new Size(620, 34);
            GetLatestSourcesLabel.TabIndex = 11;
            //
            // GetLatestGenresLabel
            //
            GetLatestGenresLabel.BackColor = Color.White;
            GetLatestGenresLabel.BorderStyle = BorderStyle.None;
            GetLatestGenresLabel.Dock = DockStyle.Fill;
            GetLatestGenresLabel.Location = new Point(57, 53);
            GetLatestGenresLabel.Margin = new Padding(3, 3, 15, 3);
            GetLatestGenresLabel.Multiline = true;
            GetLatestGenresLabel.Name = "GetLatestGenresLabel";
            GetLatestGenresLabel.ReadOnly = true;
            GetLatestGenresLabel.ScrollBars = ScrollBars.Vertical;
            GetLatestGenresLabel.Size = new Size(620, 34);
            GetLatestGenresLabel.TabIndex = 10;
            //
            // label1
            //
            label1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            label1.AutoSize = true;
            label1.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label1.Location = new Point(7, 10);
            label1.Name = "label1";
            label1.Size = new Size(44, 15);
            label1.TabIndex = 13;
            label1.Text = "From:";
            //
            // label2
            //
            label2.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            label2.AutoSize = true;
            label2.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label2.Location = new Point(28, 50);
            label2.Name = "label2";
            label2.Size = new Size(23, 15);
            label2.TabIndex = 14;
            label2.Text = "In:";
            //
            // LatestSinceOptionsLayoutContainer
            //
            LatestSinceOptionsLayoutContainer.ColumnCount = 6;
            LatestSinceOptionsLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66667F));
            LatestSinceOptionsLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66667F));
            LatestSinceOptionsLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66667F));
            LatestSinceOptionsLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66667F));
            LatestSinceOptionsLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66667F));
            LatestSinceOptionsLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66667F));
            LatestSinceOptionsLayoutContainer.Controls.Add(latestSince2DaysRButton, 1, 0);
            LatestSinceOptionsLayoutContainer.Controls.Add(latestSince1WeekRButton, 2, 0);
            LatestSinceOptionsLayoutContainer.Controls.Add(latestSince3MonthsRButton, 5, 0);
            LatestSinceOptionsLayoutContainer.Controls.Add(latestSince1MonthRButton, 4, 0);
            LatestSinceOptionsLayoutContainer.Controls.Add(latestSince2WeeksRButton, 3, 0);
            LatestSinceOptionsLayoutContainer.Controls.Add(latestSinceLastFetchRButton, 0, 0);
            LatestSinceOptionsLayoutContainer.Dock = DockStyle.Fill;
            LatestSinceOptionsLayoutContainer.Location = new Point(57, 93);
            LatestSinceOptionsLayoutContainer.Name = "LatestSinceOptionsLayoutContainer";
            LatestSinceOptionsLayoutContainer.RowCount = 1;
            LatestSinceOptionsLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            LatestSinceOptionsLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Absolute, 1F));
            LatestSinceOptionsLayoutContainer.Size = new Size(632, 1);
            LatestSinceOptionsLayoutContainer.TabIndex = 12;
            //
            // latestSince2DaysRButton
            //
            latestSince2DaysRButton.Anchor = AnchorStyles.None;
            latestSince2DaysRButton.Appearance = Appearance.Button;
            latestSince2DaysRButton.AutoSize = true;
            latestSince2DaysRButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold, GraphicsUnit.Point, 0);
            latestSince2DaysRButton.Location = new Point(110, 3);
            latestSince2DaysRButton.MinimumSize = new Size(95, 0);
            latestSince2DaysRButton.Name = "latestSince2DaysRButton";
            latestSince2DaysRButton.Size = new Size(95, 1);
            latestSince2DaysRButton.TabIndex = 1;
            latestSince2DaysRButton.Text = "2 days";
            latestSince2DaysRButton.TextAlign = ContentAlignment.MiddleCenter;
            latestSince2DaysRButton.UseVisualStyleBackColor = true;
            //
            // latestSince1WeekRButton
            //
            latestSince1WeekRButton.Anchor = AnchorStyles.None;
            latestSince1WeekRButton.Appearance = Appearance.Button;
            latestSince1WeekRButton.AutoSize = true;
            latestSince1WeekRButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold, GraphicsUnit.Point, 0);
            latestSince1WeekRButton.Location = new Point(215, 3);
            latestSince1WeekRButton.MinimumSize = new Size(95, 0);
            latestSince1WeekRButton.Name = "latestSince1WeekRButton";
            latestSince1WeekRButton.Size = new Size(95, 1);
            latestSince1WeekRButton.TabIndex = 2;
            latestSince1WeekRButton.Text = "1 week";
            latestSince1WeekRButton.TextAlign = ContentAlignment.MiddleCenter;
            latestSince1WeekRButton.UseVisualStyleBackColor = true;
            //
            // latestSince3MonthsRButton
            //
            latestSince3MonthsRButton.Anchor = AnchorStyles.None;
            latestSince3MonthsRButton.Appearance = Appearance.Button;
            latestSince3MonthsRButton.AutoSize = true;
            latestSince3MonthsRButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold, GraphicsUnit.Point, 0);
            latestSince3MonthsRButton.Location = new Point(531, 3);
            latestSince3MonthsRButton.MinimumSize = new Size(95, 0);
            latestSince3MonthsRButton.Name = "latestSince3MonthsRButton";
            latestSince3MonthsRButton.Size = new Size(95, 1);
            latestSince3MonthsRButton.TabIndex = 5;
            latestSince3MonthsRButton.Text = "3 months";
            latestSince3MonthsRButton.TextAlign = ContentAlignment.MiddleCenter;
            latestSince3MonthsRButton.UseVisualStyleBackColor = true;
            //
            // latestSince1MonthRButton
            //
            latestSince1MonthRButton.Anchor = AnchorStyles.None;
            latestSince1MonthRButton.Appearance = Appearance.Button;
            latestSince1MonthRButton.AutoSize = true;
            latestSince1MonthRButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold, GraphicsUnit.Point, 0);
            latestSince1MonthRButton.Location = new Point(425, 3);
            latestSince1MonthRButton.MinimumSize = new Size(95, 0);
            latestSince1MonthRButton.Name = "latestSince1MonthRButton";
            latestSince1MonthRButton.Size = new Size(95, 1);
            latestSince1MonthRButton.TabIndex = 4;
            latestSince1MonthRButton.Text = "1 month";
            latestSince1MonthRButton.TextAlign = ContentAlignment.MiddleCenter;
            latestSince1MonthRButton.UseVisualStyleBackColor = true;
            //
            // latestSince2WeeksRButton
            //
            latestSince2WeeksRButton.Anchor = AnchorStyles.None;
            latestSince2WeeksRButton.Appearance = Appearance.Button;
            latestSince2WeeksRButton.AutoSize = true;
            latestSince2WeeksRButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold, GraphicsUnit.Point, 0);
            latestSince2WeeksRButton.Location = new Point(320, 3);
            latestSince2WeeksRButton.MinimumSize = new Size(95, 0);
            latestSince2WeeksRButton.Name = "latestSince2WeeksRButton";
            latestSince2WeeksRButton.Size = new Size(95, 1);
            latestSince2WeeksRButton.TabIndex = 3;
            latestSince2WeeksRButton.Text = "2 weeks";
            latestSince2WeeksRButton.TextAlign = ContentAlignment.MiddleCenter;
            latestSince2WeeksRButton.UseVisualStyleBackColor = true;
            //
            // latestSinceLastFetchRButton
            //
            latestSinceLastFetchRButton.Anchor = AnchorStyles.None;
            latestSinceLastFetchRButton.Appearance = Appearance.Button;
            latestSinceLastFetchRButton.AutoSize = true;
            latestSinceLastFetchRButton.Checked = true;
            latestSinceLastFetchRButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold, GraphicsUnit.Point, 0);
            latestSinceLastFetchRButton.Location = new Point(4, 3);
            latestSinceLastFetchRButton.MinimumSize = new Size(95, 0);
            latestSinceLastFetchRButton.Name = "latestSinceLastFetchRButton";
            latestSinceLastFetchRButton.Size = new Size(97, 1);
            latestSinceLastFetchRButton.TabIndex = 0;
            latestSinceLastFetchRButton.TabStop = true;
            latestSinceLastFetchRButton.Text = "Last Fetch";
            latestSinceLastFetchRButton.TextAlign = ContentAlignment.MiddleCenter;
            latestSinceLastFetchRButton.UseVisualStyleBackColor = true;
            //
            // label5
            //
            label5.Anchor = AnchorStyles.Left;
            label5.AutoSize = true;
            label5.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label5.Location = new Point(3, 90);
            label5.Name = "label5";
            label5.Size = new Size(47, 1);
            label5.TabIndex = 15;
            label5.Text = "Since:";
            //
            // LatestChangeSourcesAndGenresLink
            //
            LatestChangeSourcesAndGenresLink.Anchor = AnchorStyles.Right;
            LatestChangeSourcesAndGenresLink.AutoSize = true;
            LatestChangeSourcesAndGenresLink.Location = new Point(537, -16);
            LatestChangeSourcesAndGenresLink.Margin = new Padding(3, 0, 15, 0);
            LatestChangeSourcesAndGenresLink.Name = "LatestChangeSourcesAndGenresLink";
            LatestChangeSourcesAndGenresLink.Size = new Size(140, 13);
            LatestChangeSourcesAndGenresLink.TabIndex = 8;
            LatestChangeSourcesAndGenresLink.TabStop = true;
            LatestChangeSourcesAndGenresLink.Text = "Change sources and genres";
            LatestChangeSourcesAndGenresLink.LinkClicked += ChangeGenresLinkClick;
            //
            // NavPaneGetLatestFollowed
            //
            NavPaneGetLatestFollowed.BackColor = Color.White;
            NavPaneGetLatestFollowed.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            NavPaneGetLatestFollowed.HeaderFont = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            NavPaneGetLatestFollowed.HeaderText = "Latest From Who I Follow";
            NavPaneGetLatestFollowed.ItemPanel.AutoScroll = true;
            NavPaneGetLatestFollowed.ItemPanel.Controls.Add(LatestWhoIFollowLayoutContainer);
            NavPaneGetLatestFollowed.ItemPanel.Location = new Point(1, 30);
            NavPaneGetLatestFollowed.ItemPanel.Name = "ItemPanel";
            NavPaneGetLatestFollowed.ItemPanel.Size = new Size(692, 0);
            NavPaneGetLatestFollowed.ItemPanel.TabIndex = 1;
            NavPaneGetLatestFollowed.Location = new Point(0, 120);
            NavPaneGetLatestFollowed.Name = "NavPaneGetLatestFollowed";
            NavPaneGetLatestFollowed.Size = new Size(694, 30);
            NavPaneGetLatestFollowed.TabIndex = 5;
            NavPaneGetLatestFollowed.Text = "vNavPaneItem1";
            NavPaneGetLatestFollowed.TooltipText = "Latest From Who I Follow";
            NavPaneGetLatestFollowed.Click += NavPaneGetLatestFollowedClick;
            //
            // LatestWhoIFollowLayoutContainer
            //
            LatestWhoIFollowLayoutContainer.ColumnCount = 2;
            LatestWhoIFollowLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60F));
            LatestWhoIFollowLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            LatestWhoIFollowLayoutContainer.Controls.Add(GetLatestFollowedArtistsLabel, 1, 1);
            LatestWhoIFollowLayoutContainer.Controls.Add(GetLatestFollowedLabelsLabel, 1, 2);
            LatestWhoIFollowLayoutContainer.Controls.Add(label3, 0, 1);
            LatestWhoIFollowLayoutContainer.Controls.Add(label4, 0, 2);
            LatestWhoIFollowLayoutContainer.Controls.Add(LatestWhoIFollowSinceOptionsLayoutContainer, 1, 3);
            LatestWhoIFollowLayoutContainer.Controls.Add(label6, 0, 3);
            LatestWhoIFollowLayoutContainer.Controls.Add(LatestWhoIFollowChangeLink, 1, 4);
            LatestWhoIFollowLayoutContainer.Dock = DockStyle.Fill;
            LatestWhoIFollowLayoutContainer.Location = new Point(0, 0);
            LatestWhoIFollowLayoutContainer.Name = "LatestWhoIFollowLayoutContainer";
            LatestWhoIFollowLayoutContainer.RowCount = 5;
            LatestWhoIFollowLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
            LatestWhoIFollowLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            LatestWhoIFollowLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            LatestWhoIFollowLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            LatestWhoIFollowLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            LatestWhoIFollowLayoutContainer.Size = new Size(692, 0);
            LatestWhoIFollowLayoutContainer.TabIndex = 1;
            //
            // GetLatestFollowedArtistsLabel
            //
            GetLatestFollowedArtistsLabel.BackColor = Color.White;
            GetLatestFollowedArtistsLabel.BorderStyle = BorderStyle.None;
            GetLatestFollowedArtistsLabel.Dock = DockStyle.Fill;
            GetLatestFollowedArtistsLabel.Location = new Point(63, 13);
            GetLatestFollowedArtistsLabel.Margin = new Padding(3, 3, 15, 3);
            GetLatestFollowedArtistsLabel.Multiline = true;
            GetLatestFollowedArtistsLabel.Name = "GetLatestFollowedArtistsLabel";
            GetLatestFollowedArtistsLabel.ReadOnly = true;
            GetLatestFollowedArtistsLabel.ScrollBars = ScrollBars.Vertical;
            GetLatestFollowedArtistsLabel.Size = new Size(614, 34);
            GetLatestFollowedArtistsLabel.TabIndex = 8;
            GetLatestFollowedArtistsLabel.Text = "GetLatestFollowedArtistsLabel";
            //
            // GetLatestFollowedLabelsLabel
            //
            GetLatestFollowedLabelsLabel.BackColor = Color.White;
            GetLatestFollowedLabelsLabel.BorderStyle = BorderStyle.None;
            GetLatestFollowedLabelsLabel.Dock = DockStyle.Fill;
            GetLatestFollowedLabelsLabel.Location = new Point(63, 53);
            GetLatestFollowedLabelsLabel.Margin = new Padding(3, 3, 15, 3);
            GetLatestFollowedLabelsLabel.Multiline = true;
            GetLatestFollowedLabelsLabel.Name = "GetLatestFollowedLabelsLabel";
            GetLatestFollowedLabelsLabel.ReadOnly = true;
            GetLatestFollowedLabelsLabel.ScrollBars = ScrollBars.Vertical;
            GetLatestFollowedLabelsLabel.Size = new Size(614, 34);
            GetLatestFollowedLabelsLabel.TabIndex = 9;
            GetLatestFollowedLabelsLabel.Text = "GetLatestFollowedLabelsLabel";
            //
            // label3
            //
            label3.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            label3.AutoSize = true;
            label3.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label3.Location = new Point(31, 10);
            label3.Name = "label3";
            label3.Size = new Size(26, 15);
            label3.TabIndex = 11;
            label3.Text = "By:";
            //
            // label4
            //
            label4.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            label4.AutoSize = true;
            label4.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label4.Location = new Point(28, 50);
            label4.Name = "label4";
            label4.Size = new Size(29, 15);
            label4.TabIndex = 12;
            label4.Text = "On:";
            //
            // LatestWhoIFollowSinceOptionsLayoutContainer
            //
            LatestWhoIFollowSinceOptionsLayoutContainer.ColumnCount = 6;
            LatestWhoIFollowSinceOptionsLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66667F));
            LatestWhoIFollowSinceOptionsLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66667F));
            LatestWhoIFollowSinceOptionsLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66667F));
            LatestWhoIFollowSinceOptionsLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66667F));
            LatestWhoIFollowSinceOptionsLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66667F));
            LatestWhoIFollowSinceOptionsLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66667F));
            LatestWhoIFollowSinceOptionsLayoutContainer.Controls.Add(latestFollowedSince3MonthsRButton, 5, 0);
            LatestWhoIFollowSinceOptionsLayoutContainer.Controls.Add(latestFollowedSince1MonthRButton, 4, 0);
            LatestWhoIFollowSinceOptionsLayoutContainer.Controls.Add(latestFollowedSince2WeeksRButton, 3, 0);
            LatestWhoIFollowSinceOptionsLayoutContainer.Controls.Add(latestFollowedSince1WeekRButton, 2, 0);
            LatestWhoIFollowSinceOptionsLayoutContainer.Controls.Add(latestFollowedSince2DaysRButton, 1, 0);
            LatestWhoIFollowSinceOptionsLayoutContainer.Controls.Add(latestFollowedSinceLastFetchRButton, 0, 0);
            LatestWhoIFollowSinceOptionsLayoutContainer.Dock = DockStyle.Fill;
            LatestWhoIFollowSinceOptionsLayoutContainer.Location = new Point(63, 93);
            LatestWhoIFollowSinceOptionsLayoutContainer.Name = "LatestWhoIFollowSinceOptionsLayoutContainer";
            LatestWhoIFollowSinceOptionsLayoutContainer.RowCount = 1;
            LatestWhoIFollowSinceOptionsLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            LatestWhoIFollowSinceOptionsLayoutContainer.Size = new Size(626, 1);
            LatestWhoIFollowSinceOptionsLayoutContainer.TabIndex = 10;
            //
            // latestFollowedSince3MonthsRButton
            //
            latestFollowedSince3MonthsRButton.Anchor = AnchorStyles.None;
            latestFollowedSince3MonthsRButton.Appearance = Appearance.Button;
            latestFollowedSince3MonthsRButton.AutoSize = true;
            latestFollowedSince3MonthsRButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold, GraphicsUnit.Point, 0);
            latestFollowedSince3MonthsRButton.Location = new Point(525, 3);
            latestFollowedSince3MonthsRButton.MinimumSize = new Size(95, 0);
            latestFollowedSince3MonthsRButton.Name = "latestFollowedSince3MonthsRButton";
            latestFollowedSince3MonthsRButton.Size = new Size(95, 1);
            latestFollowedSince3MonthsRButton.TabIndex = 5;
            latestFollowedSince3MonthsRButton.Text = "3 months";
            latestFollowedSince3MonthsRButton.TextAlign = ContentAlignment.MiddleCenter;
            latestFollowedSince3MonthsRButton.UseVisualStyleBackColor = true;
            //
            // latestFollowedSince1MonthRButton
            //
            latestFollowedSince1MonthRButton.Anchor = AnchorStyles.None;
            latestFollowedSince1MonthRButton.Appearance = Appearance.Button;
            latestFollowedSince1MonthRButton.AutoSize = true;
            latestFollowedSince1MonthRButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold, GraphicsUnit.Point, 0);
            latestFollowedSince1MonthRButton.Location = new Point(420, 3);
            latestFollowedSince1MonthRButton.MinimumSize = new Size(95, 0);
            latestFollowedSince1MonthRButton.Name = "latestFollowedSince1MonthRButton";
            latestFollowedSince1MonthRButton.Size = new Size(95, 1);
            latestFollowedSince1MonthRButton.TabIndex = 4;
            latestFollowedSince1MonthRButton.Text = "1 month";
            latestFollowedSince1MonthRButton.TextAlign = ContentAlignment.MiddleCenter;
            latestFollowedSince1MonthRButton.UseVisualStyleBackColor = true;
            //
            // latestFollowedSince2WeeksRButton
            //
            latestFollowedSince2WeeksRButton.Anchor = AnchorStyles.None;
            latestFollowedSince2WeeksRButton.Appearance = Appearance.Button;
            latestFollowedSince2WeeksRButton.AutoSize = true;
            latestFollowedSince2WeeksRButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold, GraphicsUnit.Point, 0);
            latestFollowedSince2WeeksRButton.Location = new Point(316, 3);
            latestFollowedSince2WeeksRButton.MinimumSize = new Size(95, 0);
            latestFollowedSince2WeeksRButton.Name = "latestFollowedSince2WeeksRButton";
            latestFollowedSince2WeeksRButton.Size = new Size(95, 1);
            latestFollowedSince2WeeksRButton.TabIndex = 3;
            latestFollowedSince2WeeksRButton.Text = "2 weeks";
            latestFollowedSince2WeeksRButton.TextAlign = ContentAlignment.MiddleCenter;
            latestFollowedSince2WeeksRButton.UseVisualStyleBackColor = true;
            //
            // latestFollowedSince1WeekRButton
            //
            latestFollowedSince1WeekRButton.Anchor = AnchorStyles.None;
            latestFollowedSince1WeekRButton.Appearance = Appearance.Button;
            latestFollowedSince1WeekRButton.AutoSize = true;
            latestFollowedSince1WeekRButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold, GraphicsUnit.Point, 0);
            latestFollowedSince1WeekRButton.Location = new Point(212, 3);
            latestFollowedSince1WeekRButton.MinimumSize = new Size(95, 0);
            latestFollowedSince1WeekRButton.Name = "latestFollowedSince1WeekRButton";
            latestFollowedSince1WeekRButton.Size = new Size(95, 1);
            latestFollowedSince1WeekRButton.TabIndex = 2;
            latestFollowedSince1WeekRButton.Text = "1 week";
            latestFollowedSince1WeekRButton.TextAlign = ContentAlignment.MiddleCenter;
            latestFollowedSince1WeekRButton.UseVisualStyleBackColor = true;
            //
            // latestFollowedSince2DaysRButton
            //
            latestFollowedSince2DaysRButton.Anchor = AnchorStyles.None;
            latestFollowedSince2DaysRButton.Appearance = Appearance.Button;
            latestFollowedSince2DaysRButton.AutoSize = true;
            latestFollowedSince2DaysRButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold, GraphicsUnit.Point, 0);
            latestFollowedSince2DaysRButton.Location = new Point(108, 3);
            latestFollowedSince2DaysRButton.MinimumSize = new Size(95, 0);
            latestFollowedSince2DaysRButton.Name = "latestFollowedSince2DaysRButton";
            latestFollowedSince2DaysRButton.Size = new Size(95, 1);
            latestFollowedSince2DaysRButton.TabIndex = 1;
            latestFollowedSince2DaysRButton.Text = "2 days";
            latestFollowedSince2DaysRButton.TextAlign = ContentAlignment.MiddleCenter;
            latestFollowedSince2DaysRButton.UseVisualStyleBackColor = true;
            //
            // latestFollowedSinceLastFetchRButton
            //
            latestFollowedSinceLastFetchRButton.Anchor = AnchorStyles.None;
            latestFollowedSinceLastFetchRButton.Appearance = Appearance.Button;
            latestFollowedSinceLastFetchRButton.AutoSize = true;
            latestFollowedSinceLastFetchRButton.Checked = true;
            latestFollowedSinceLastFetchRButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold, GraphicsUnit.Point, 0);
            latestFollowedSinceLastFetchRButton.Location = new Point(3, 3);
            latestFollowedSinceLastFetchRButton.MinimumSize = new Size(95, 0);
            latestFollowedSinceLastFetchRButton.Name = "latestFollowedSinceLastFetchRButton";
            latestFollowedSinceLastFetchRButton.Size = new Size(97, 1);
            latestFollowedSinceLastFetchRButton.TabIndex = 0;
            latestFollowedSinceLastFetchRButton.TabStop = true;
            latestFollowedSinceLastFetchRButton.Text = "Last Fetch";
            latestFollowedSinceLastFetchRButton.TextAlign = ContentAlignment.MiddleCenter;
            latestFollowedSinceLastFetchRButton.UseVisualStyleBackColor = true;
            //
            // label6
            //
            label6.Anchor = AnchorStyles.Left;
            label6.AutoSize = true;
            label6.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label6.Location = new Point(3, 90);
            label6.Name = "label6";
            label6.Size = new Size(47, 1);
            label6.TabIndex = 13;
            label6.Text = "Since:";
            //
            // LatestWhoIFollowChangeLink
            //
            LatestWhoIFollowChangeLink.Anchor = AnchorStyles.Right;
            LatestWhoIFollowChangeLink.AutoSize = true;
            LatestWhoIFollowChangeLink.Location = new Point(586, -16);
            LatestWhoIFollowChangeLink.Name = "LatestWhoIFollowChangeLink";
            LatestWhoIFollowChangeLink.Size = new Size(103, 13);
            LatestWhoIFollowChangeLink.TabIndex = 14;
            LatestWhoIFollowChangeLink.TabStop = true;
            LatestWhoIFollowChangeLink.Text = "Change who I follow";
            LatestWhoIFollowChangeLink.LinkClicked += ChangeWhoIFollowLinkClicked;
            //
            // NavPaneSearch
            //
            NavPaneSearch.BackColor = Color.White;
            NavPaneSearch.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            NavPaneSearch.HeaderFont = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            NavPaneSearch.HeaderText = "Search";
            NavPaneSearch.ItemPanel.AutoScroll = true;
            NavPaneSearch.ItemPanel.Controls.Add(SearchLayoutContainer);
            NavPaneSearch.ItemPanel.Location = new Point(1, 30);
            NavPaneSearch.ItemPanel.Name = "ItemPanel";
            NavPaneSearch.ItemPanel.Size = new Size(692, 0);
            NavPaneSearch.ItemPanel.TabIndex = 1;
            NavPaneSearch.Location = new Point(0, 382);
            NavPaneSearch.Name = "NavPaneSearch";
            NavPaneSearch.Size = new Size(694, 30);
            NavPaneSearch.TabIndex = 6;
            NavPaneSearch.Text = "NavPaneSearch";
            NavPaneSearch.TooltipText = "Search";
            NavPaneSearch.Click += NavPaneSearchClick;
            //
            // SearchLayoutContainer
            //
            SearchLayoutContainer.ColumnCount = 2;
            SearchLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130F));
            SearchLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            SearchLayoutContainer.Controls.Add(label7, 0, 1);
            SearchLayoutContainer.Controls.Add(label10, 0, 0);
            SearchLayoutContainer.Controls.Add(SearchSourcesLabel, 1, 0);
            SearchLayoutContainer.Controls.Add(ArtistTextBox, 1, 1);
            SearchLayoutContainer.Controls.Add(label8, 0, 2);
            SearchLayoutContainer.Controls.Add(TitleTextBox, 1, 2);
            SearchLayoutContainer.Controls.Add(label9, 0, 3);
            SearchLayoutContainer.Controls.Add(PublishingLabelTextBox, 1, 3);
            SearchLayoutContainer.Controls.Add(SearchChangeSourcesLink, 1, 4);
            SearchLayoutContainer.Dock = DockStyle.Fill;
            SearchLayoutContainer.Location = new Point(0, 0);
            SearchLayoutContainer.Name = "SearchLayoutContainer";
            SearchLayoutContainer.RowCount = 5;
            SearchLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Absolute, 36F));
            SearchLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            SearchLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            SearchLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            SearchLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            SearchLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            SearchLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            SearchLayoutContainer.Size = new Size(692, 0);
            SearchLayoutContainer.TabIndex = 0;
            //
            // label7
            //
            label7.Anchor = AnchorStyles.Right;
            label7.AutoSize = true;
            label7.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label7.Location = new Point(88, 43);
            label7.Margin = new Padding(20, 0, 3, 0);
            label7.Name = "label7";
            label7.Size = new Size(39, 15);
            label7.TabIndex = 0;
            label7.Text = "Artist";
            //
            // label10
            //
            label10.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            label10.AutoSize = true;
            label10.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label10.Location = new Point(89, 10);
            label10.Margin = new Padding(3, 10, 3, 0);
            label10.Name = "label10";
            label10.Size = new Size(38, 13);
            label10.TabIndex = 6;
            label10.Text = "From:";
            //
            // SearchSourcesLabel
            //
            SearchSourcesLabel.BackColor = Color.White;
            SearchSourcesLabel.BorderStyle = BorderStyle.None;
            SearchSourcesLabel.Dock = DockStyle.Fill;
            SearchSourcesLabel.Location = new Point(133, 10);
            SearchSourcesLabel.Margin = new Padding(3, 10, 3, 3);
            SearchSourcesLabel.Multiline = true;
            SearchSourcesLabel.Name = "SearchSourcesLabel";
            SearchSourcesLabel.ReadOnly = true;
            SearchSourcesLabel.Size = new Size(556, 23);
            SearchSourcesLabel.TabIndex = 7;
            //
            // ArtistTextBox
            //
            ArtistTextBox.Anchor = AnchorStyles.Left;
            ArtistTextBox.Location = new Point(150, 41);
            ArtistTextBox.Margin = new Padding(20, 3, 3, 3);
            ArtistTextBox.Name = "ArtistTextBox";
            ArtistTextBox.Size = new Size(220, 20);
            ArtistTextBox.TabIndex = 2;
            //
            // label8
            //
            label8.Anchor = AnchorStyles.Right;
            label8.AutoSize = true;
            label8.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label8.Location = new Point(92, 73);
            label8.Margin = new Padding(20, 0, 3, 0);
            label8.Name = "label8";
            label8.Size = new Size(35, 15);
            label8.TabIndex = 1;
            label8.Text = "Title";
            //
            // TitleTextBox
            //
            TitleTextBox.Anchor = AnchorStyles.Left;
            TitleTextBox.Location = new Point(150, 71);
            TitleTextBox.Margin = new Padding(20, 3, 3, 3);
            TitleTextBox.Name = "TitleTextBox";
            TitleTextBox.Size = new Size(220, 20);
            TitleTextBox.TabIndex = 3;
            //
            // label9
            //
            label9.Anchor = AnchorStyles.Right;
            label9.AutoSize = true;
            label9.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label9.Location = new Point(23, 104);
            label9.Margin = new Padding(20, 0, 3, 0);
            label9.Name = "label9";
            label9.Size = new Size(104, 13);
            label9.TabIndex = 4;
            label9.Text = "Publishing  Label";
            //
            // PublishingLabelTextBox
            //
            PublishingLabelTextBox.Anchor = AnchorStyles.Left;
            PublishingLabelTextBox.Location = new Point(150, 101);
            PublishingLabelTextBox.Margin = new Padding(20, 3, 3, 3);
            PublishingLabelTextBox.Name = "PublishingLabelTextBox";
            PublishingLabelTextBox.Size = new Size(220, 20);
            PublishingLabelTextBox.TabIndex = 5;
            //
            // SearchChangeSourcesLink
            //
            SearchChangeSourcesLink.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            SearchChangeSourcesLink.AutoSize = true;
            SearchChangeSourcesLink.Location = new Point(593, 126);
            SearchChangeSourcesLink.Margin = new Padding(3, 0, 15, 6);
            SearchChangeSourcesLink.Name = "SearchChangeSourcesLink";
            SearchChangeSourcesLink.Size = new Size(84, 1);
            SearchChangeSourcesLink.TabIndex = 8;
            SearchChangeSourcesLink.TabStop = true;
            SearchChangeSourcesLink.Text = "Change sources";
            SearchChangeSourcesLink.LinkClicked += ChangeSourcesLinkClick;
            //
            // DigButton
            //
            DigButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            DigButton.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            DigButton.Location = new Point(580, 425);
            DigButton.Name = "DigButton";
            DigButton.Size = new Size(117, 30);
            DigButton.TabIndex = 4;
            DigButton.Text = "Get it!";
            DigButton.UseVisualStyleBackColor = true;
            DigButton.Click += DigButtonClick;
            //
            // CancelDigButton
            //
            CancelDigButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            CancelDigButton.Location = new Point(514, 435);
            CancelDigButton.Name = "CancelDigButton";
            CancelDigButton.Size = new Size(60, 20);
            CancelDigButton.TabIndex = 5;
            CancelDigButton.Text = "Cancel";
            CancelDigButton.UseVisualStyleBackColor = true;
            CancelDigButton.Click += CancelDigButtonClick;
            //
            // GetMoreByPublishingLabelLayoutContainer
            //
            GetMoreByPublishingLabelLayoutContainer.ColumnCount = 2;
            GetMoreByPublishingLabelLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            GetMoreByPublishingLabelLayoutContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            GetMoreByPublishingLabelLayoutContainer.Controls.Add(GetMoreByPublishingLabels, 0, 1);
            GetMoreByPublishingLabelLayoutContainer.Controls.Add(GetMoreByPublishingLabelShortlisted, 0, 0);
            GetMoreByPublishingLabelLayoutContainer.Controls.Add(GetMoreByPublishingLabelPurchased, 1, 0);
            GetMoreByPublishingLabelLayoutContainer.Dock = DockStyle.Fill;
            GetMoreByPublishingLabelLayoutContainer.Location = new Point(0, 0);
            GetMoreByPublishingLabelLayoutContainer.Name = "GetMoreByPublishingLabelLayoutContainer";
            GetMoreByPublishingLabelLayoutContainer.RowCount = 2;
            GetMoreByPublishingLabelLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            GetMoreByPublishingLabelLayoutContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            GetMoreByPublishingLabelLayoutContainer.Size = new Size(692, 171);
            GetMoreByPublishingLabelLayoutContainer.TabIndex = 1;
            //
            // GetMoreByPublishingLabelShortlisted
            //
            GetMoreByPublishingLabelShortlisted.Anchor = AnchorStyles.None;
            GetMoreByPublishingLabelShortlisted.AutoSize = true;
            GetMoreByPublishingLabelShortlisted.Checked = true;
            GetMoreByPublishingLabelShortlisted.Location = new Point(136, 3);
            GetMoreByPublishingLabelShortlisted.Name = "GetMoreByPublishingLabelShortlisted";
            GetMoreByPublishingLabelShortlisted.Size = new Size(74, 17);
            GetMoreByPublishingLabelShortlisted.TabIndex = 1;
            GetMoreByPublishingLabelShortlisted.TabStop = true;
            GetMoreByPublishingLabelShortlisted.Text = "Shortlisted";
            GetMoreByPublishingLabelShortlisted.UseVisualStyleBackColor = true;
            GetMoreByPublishingLabelShortlisted.CheckedChanged += GetMoreByPublishingLabelShortlisted_CheckedChanged;
            //
            // GetMoreByPublishingLabelPurchased
            //
            GetMoreByPublishingLabelPurchased.Anchor = AnchorStyles.None;
            GetMoreByPublishingLabelPurchased.AutoSize = true;
            GetMoreByPublishingLabelPurchased.Location = new Point(481, 3);
            GetMoreByPublishingLabelPurchased.Name = "GetMoreByPublishingLabelPurchased";
            GetMoreByPublishingLabelPurchased.Size = new Size(76, 17);
            GetMoreByPublishingLabelPurchased.TabIndex = 2;
            GetMoreByPublishingLabelPurchased.TabStop = true;
            GetMoreByPublishingLabelPurchased.Text = "Purchased";
            GetMoreByPublishingLabelPurchased.UseVisualStyleBackColor = true;
            GetMoreByPublishingLabelPurchased.CheckedChanged += GetMoreByPublishingLabelPurchased_CheckedChanged;
            //
            // GetMusicGUI
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(700, 458);
            Controls.Add(MainLayoutContainer);
            DoubleBuffered = true;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "GetMusicGUI";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Get Music";
            Activated += GetMusicGUI_Activated;
            Shown += GetMusicGUIShown;
            NavPaneGetPopular.ItemPanel.ResumeLayout(false);
            NavPaneGetPopular.ResumeLayout(false);
            PopularRightNowLayoutContainer.ResumeLayout(false);
            PopularRightNowLayoutContainer.PerformLayout();
            NavPaneGetFromCharts.ItemPanel.ResumeLayout(false);
            NavPaneGetFromCharts.ResumeLayout(false);
            ChartListLayoutContainer.ResumeLayout(false);
            ChartListLayoutContainer.PerformLayout();
            NavPaneGetMoreByArtist.ItemPanel.ResumeLayout(false);
            NavPaneGetMoreByArtist.ResumeLayout(false);
            GetMoreByArtistLayoutContainer.ResumeLayout(false);
            GetMoreByArtistLayoutContainer.PerformLayout();
            NavPaneGetMoreByLabel.ItemPanel.ResumeLayout(false);
            NavPaneGetMoreByLabel.ResumeLayout(false);
            MainLayoutContainer.ResumeLayout(false);
            AccordianNavPanel.ResumeLayout(false);
            NavPaneStoreCharts.ItemPanel.ResumeLayout(false);
            NavPaneStoreCharts.ResumeLayout(false);
            StoreChartsLayoutContainer.ResumeLayout(false);
            StoreChartsLayoutContainer.PerformLayout();
            NavPaneGetLatest.ItemPanel.ResumeLayout(false);
            NavPaneGetLatest.ResumeLayout(false);
            LatestLayoutContainer.ResumeLayout(false);
            LatestLayoutContainer.PerformLayout();
            LatestSinceOptionsLayoutContainer.ResumeLayout(false);
            LatestSinceOptionsLayoutContainer.PerformLayout();
            NavPaneGetLatestFollowed.ItemPanel.ResumeLayout(false);
            NavPaneGetLatestFollowed.ResumeLayout(false);
            LatestWhoIFollowLayoutContainer.ResumeLayout(false);
            LatestWhoIFollowLayoutContainer.PerformLayout();
            LatestWhoIFollowSinceOptionsLayoutContainer.ResumeLayout(false);
            LatestWhoIFollowSinceOptionsLayoutContainer.PerformLayout();
            NavPaneSearch.ItemPanel.ResumeLayout(false);
            NavPaneSearch.ResumeLayout(false);
            SearchLayoutContainer.ResumeLayout(false);
            SearchLayoutContainer.PerformLayout();
            GetMoreByPublishingLabelLayoutContainer.ResumeLayout(false);
            GetMoreByPublishingLabelLayoutContainer.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
