/*
 * Shows a settings dialog where the user turns each track data source on or off for searching and
 * for rechecking prices, and picks which of its genres to include when getting latest tracks. On
 * load, the form takes working copies of the controller's suppressed-genre map and per-source
 * option map, then builds one tab per source. Checkbox handlers edit only those copies and enable
 * OK. OK passes both maps back to the controller in one call, and Cancel closes without passing
 * anything back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Core;
using APICommon.Common;

namespace Sollavan
{
	/// <summary>
	/// Dialog form built around an ApplicationLogic controller; all data-dependent controls are
	/// created in the Load handler, not in InitializeComponent.
	/// </summary>
	public class SourcesGUI : Form
	{
	    private readonly ApplicationLogic _applicationController;
	    /// <summary>
	    /// Working copy keyed by source name, then by genre key; true means the genre is
	    /// suppressed, so its checkbox shows unchecked.
	    /// </summary>
	    private APICommon.Common.SerializableDictionary<string, APICommon.Common.SerializableDictionary<string, bool>> _suppressedGenres;
	    /// <summary>
	    /// Working copy keyed by source name, then by the option keys "UseWhenSearching" and
	    /// "UseWhenRecheckingPrices"; true means the option is on.
	    /// </summary>
	    private APICommon.Common.SerializableDictionary<string, APICommon.Common.SerializableDictionary<string, bool>> _datasourceSettings;

	    private IContainer components;
	    private Button CancelFormButton;
	    private Button OkButton;
	    private TabControl DatasourceTabs;

		public SourcesGUI(ApplicationLogic applicationController)
		{
			// Only the static buttons and the empty tab control are created here; the controller
			// is stored afterwards and is first used when Load fires.
			InitializeComponent();
			_applicationController = applicationController;
		}

        private void OkButtonClick(object sender, EventArgs e)
        {
            // Both maps go back together; this handler is reachable only once a change has enabled
            // the OK button.
            _applicationController.SetDatasourceUserSettings(_datasourceSettings, _suppressedGenres);
			Close();
		}

	    private void SourcesWindowLoad(object sender, EventArgs e)
	    {
	        // The handlers edit only these XML clones, and only OkButtonClick passes them back to
	        // the controller.
	        _suppressedGenres = ObjectCopier.CloneViaXml(_applicationController.GetSupressedGenresState());
	        _datasourceSettings = ObjectCopier.CloneViaXml(_applicationController.GetDatasourceSettings());

	        foreach (TrackDatasource source in _applicationController.GetAllDatasources())
	        {
	            TabPage datasourceTab = new TabPage(source.GetLabel())
	            {
	                Padding = new Padding(10),
                    BackColor = Color.White
	            };
	           
	            // Two rows: the General group sits in row 0 and the Get Latest group in row 1.
	            TableLayoutPanel panel = new TableLayoutPanel { Dock = DockStyle.Fill, RowCount = 2 };
	            datasourceTab.Controls.Add(panel);

                GroupBox generalGroup = new GroupBox { Text = "General", Dock = DockStyle.Fill };
                panel.Controls.Add(generalGroup, 0, 0);

                FlowLayoutPanel generalFlowPanel = new FlowLayoutPanel
	            {
	                Dock = DockStyle.Fill,
                    BackColor = Color.White,
	                FlowDirection = FlowDirection.LeftToRight,
	                AutoScroll = true
	            };
                generalGroup.Controls.Add(generalFlowPanel);

	            // The Tag holds the source name, so one shared handler can tell which source's
	            // entry to update.
	            CheckBox generalSearchCheck1 = new CheckBox
	            {
	                Text = "Use When Searching",
	                AutoSize = true,
	                MinimumSize = new Size(400, 20),
	                Anchor = AnchorStyles.Left,
	                Margin = new Padding(20, 15, 5, 5),
	                Tag = source.GetName()
	            };
	            generalSearchCheck1.CheckedChanged += UseWhenSearchingCheckboxChanged;
	            generalFlowPanel.Controls.Add(generalSearchCheck1);
                if (source.CanSearch)
                {
                    // A stored value wins; a missing source or key defaults to checked. For
                    // example, a source with no entry is checked, which fires the handler and
                    // stores UseWhenSearching = true.
                    if (_datasourceSettings.ContainsKey(source.GetName()) && _datasourceSettings[source.GetName()].ContainsKey("UseWhenSearching"))
                    {
                        generalSearchCheck1.Checked = _datasourceSettings[source.GetName()]["UseWhenSearching"];
                    }
                    else
                    {
                        generalSearchCheck1.Checked = true;
                    }
                }
                else
                {
                    // False matches the checkbox's initial state, so no CheckedChanged fires and
                    // nothing is stored for sources that cannot search.
                    generalSearchCheck1.Checked = false;
                    generalSearchCheck1.Enabled = false;
                }

                CheckBox generalSearchCheck2 = new CheckBox
	            {
	                Text = "Use When Rechecking Prices",
	                AutoSize = true,
	                MinimumSize = new Size(400, 20),
	                Anchor = AnchorStyles.Left,
	                Margin = new Padding(20, 5, 5, 5),
	                Tag = source.GetName()
	            };
	            generalSearchCheck2.CheckedChanged += UseWhenRecheckingPricesCheckboxChanged;
	            generalFlowPanel.Controls.Add(generalSearchCheck2);
                // Same rules as the search option: stored value, else checked, else forced off and
                // disabled when unsupported.
                if (source.CanRecheckPrices)
                {
                    if (_datasourceSettings.ContainsKey(source.GetName()) && _datasourceSettings[source.GetName()].ContainsKey("UseWhenRecheckingPrices"))
                    {
                        generalSearchCheck2.Checked = _datasourceSettings[source.GetName()]["UseWhenRecheckingPrices"];
                    }
                    else
                    {
                        generalSearchCheck2.Checked = true;
                    }
                }
                else
                {
                    generalSearchCheck2.Checked = false;
                    generalSearchCheck2.Enabled = false;
                }

                GroupBox getLatestGroup = new GroupBox { Text = "Get Latest", Dock = DockStyle.Fill };
                panel.Controls.Add(getLatestGroup, 0, 1);

                TableLayoutPanel getLatestPanel = new TableLayoutPanel { Dock = DockStyle.Fill, RowCount = 2 };
                getLatestGroup.Controls.Add(getLatestPanel);

                // Only sources that support getting latest tracks get a genre list; the others get
                // an explanatory label in row 1 instead.
                if (source.CanGetLatest)
                {
                    // Starts unchecked whatever the genres' states are, so the first click checks
                    // every genre.
                    var checkAllCheckbox = new CheckBox
                    {
                        Text = "Check/Uncheck all",
                        AutoSize = true,
                        MinimumSize = new Size(180, 20),
                        Anchor = AnchorStyles.Left,
                        Margin = new Padding(20, 15, 5, 5)
                    };
                    checkAllCheckbox.CheckedChanged += CheckUncheckAllCheckboxChanged;
                    getLatestPanel.Controls.Add(checkAllCheckbox, 0, 0);

                    FlowLayoutPanel genreFlowPanel = new FlowLayoutPanel
                    {
                        Dock = DockStyle.Fill,
                        BackColor = Color.White,
                        FlowDirection = FlowDirection.LeftToRight,
                        AutoScroll = true
                    };

                    // Links the toggle to its own genre panel so the handler can reach exactly
                    // this source's genre checkboxes.
                    checkAllCheckbox.Tag = genreFlowPanel;

                    getLatestPanel.Controls.Add(genreFlowPanel, 0, 1);

                    // Initial genre states come from the source itself, not from the
                    // _suppressedGenres copy.
                    var suppressedGenres = source.GetSupressedGenres();

                    foreach (var genre in source.GetAllGenres().OrderBy(i => i.Key))
                    {
                        // A single & in WinForms text marks a mnemonic, so " & " is doubled to
                        // display literally; "Drum & Bass" becomes "Drum && Bass" on screen, while
                        // the unaltered key goes into the Tag.
                        CheckBox genreCheckBox = new CheckBox
                        {
                            Text = genre.Key.Replace(" & ", " && "),
                            AutoSize = true,
                            MinimumSize = new Size(230, 20),
                            Anchor = AnchorStyles.Left,
                            Margin = new Padding(20, 5, 5, 5)
                        };
                        // Suppressed true shows unchecked; a missing or false entry shows checked.
                        if (suppressedGenres.ContainsKey(genre.Key) && suppressedGenres[genre.Key])
                        {
                            genreCheckBox.Checked = false;
                        }
                        else
                        {
                            genreCheckBox.Checked = true;
                        }
                        genreCheckBox.Tag = new CheckboxGenreContext(source.GetName(), genre.Key);
                        // Attached after Checked is set, so building the list records no genre
                        // entries and does not enable OK.
                        genreCheckBox.CheckedChanged += CheckboxChanged;
                        genreFlowPanel.Controls.Add(genreCheckBox);
                    }
                }
                else
                {
                    Label noGetLatestLabel = new Label
                    {
                        Text = "This source doesn't support getting new tracks by genre at this time although new track information can still be obtained with the \"Use When Searching\" or \"Use When Rechecking Prices\" options",
                        AutoSize = false,
                        Dock = DockStyle.Fill
                    };
                    getLatestPanel.Controls.Add(noGetLatestLabel, 0, 1);
                }

                DatasourceTabs.TabPages.Add(datasourceTab);
	        }

	        // Must run after every tab is built, because the Checked assignments above have
	        // already fired handlers that enabled OK.
	        OkButton.Enabled = false;
	    }

	    /// <summary>
	    /// Creates the source's inner map if it is missing, then adds or overwrites the key with
	    /// the new state and enables OK.
	    /// </summary>
	    private void UseWhenSearchingCheckboxChanged(object sender, EventArgs e)
        {
            var checkbox = sender as CheckBox;
	        if (checkbox != null)
	        {
                bool isChecked = checkbox.Checked;
                // The cast relies on the Tag being the source-name string set in Load.
                string datasource = (string) checkbox.Tag;
                if (!_datasourceSettings.ContainsKey(datasource))
                {
                    _datasourceSettings.Add(datasource, new APICommon.Common.SerializableDictionary<string, bool>());
                }
                if (!_datasourceSettings[datasource].ContainsKey("UseWhenSearching"))
                {
                    _datasourceSettings[datasource].Add("UseWhenSearching", isChecked);
                }
                else
                {
                    _datasourceSettings[datasource]["UseWhenSearching"] = isChecked;
                }
                OkButton.Enabled = true;
            }
        }

        /// <summary>
        /// Same add-or-overwrite pattern as the search handler, under the "UseWhenRecheckingPrices"
        /// key.
        /// </summary>
        private void UseWhenRecheckingPricesCheckboxChanged(object sender, EventArgs e)
        {
            var checkbox = sender as CheckBox;
            if (checkbox != null)
            {
                bool isChecked = checkbox.Checked;
                string datasource = (string) checkbox.Tag;
                if (!_datasourceSettings.ContainsKey(datasource))
                {
                    _datasourceSettings.Add(datasource, new APICommon.Common.SerializableDictionary<string, bool>());
                }
                if (!_datasourceSettings[datasource].ContainsKey("UseWhenRecheckingPrices"))
                {
                    _datasourceSettings[datasource].Add("UseWhenRecheckingPrices", isChecked);
                }
                else
                {
                    _datasourceSettings[datasource]["UseWhenRecheckingPrices"] = isChecked;
                }
                OkButton.Enabled = true;
            }
        }

        /// <summary>
        /// Sets every checkbox in the linked panel. Each one that actually changes raises
        /// CheckboxChanged, which records its suppression and enables OK; this handler itself
        /// changes no settings.
        /// </summary>
        private void CheckUncheckAllCheckboxChanged(object sender, EventArgs e)
        {
            var checkAllCheckbox = sender as CheckBox;
            if (checkAllCheckbox != null)
            {
                bool isChecked = checkAllCheckbox.Checked;
                var genreFlowPanel = (FlowLayoutPanel) checkAllCheckbox.Tag;
                foreach (var control in genreFlowPanel.Controls)
                {
                    if (control is CheckBox)
                    {
                        (control as CheckBox).Checked = isChecked;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the inverse of Checked: unchecking "Rock" on source X sets
        /// _suppressedGenres["X"]["Rock"] = true, and checking it again sets the entry to false.
        /// </summary>
        private void CheckboxChanged(object sender, EventArgs e)
        {
            var checkbox = sender as CheckBox;
            if (checkbox != null)
            {
                // The as-cast skips any checkbox whose Tag is not a genre context.
                var context = checkbox.Tag as CheckboxGenreContext;
                if (context != null)
                {
                    if (!_suppressedGenres.ContainsKey(context.SelectedDatasourceName))
                    {
                        _suppressedGenres.Add(context.SelectedDatasourceName, new APICommon.Common.SerializableDictionary<string, bool>());
                    }
                    if (!_suppressedGenres[context.SelectedDatasourceName].ContainsKey(context.SelectedGenreName))
                    {
                        _suppressedGenres[context.SelectedDatasourceName].Add(context.SelectedGenreName, !checkbox.Checked);
                    }
                    else
                    {
                        _suppressedGenres[context.SelectedDatasourceName][context.SelectedGenreName] = !checkbox.Checked;
                    }
                    OkButton.Enabled = true;
                }
            }
        }

		/// <summary>
		/// Closes without calling the controller, so edits to the working copies are not passed
		/// back.
		/// </summary>
		void CancelFormButtonClick(object sender, EventArgs e)
		{
            Close();
		}

	    /// <summary>
	    /// Fires on every activation, so one open dialog can report several screen views when it
	    /// regains focus.
	    /// </summary>
	    private void SourcesGUI_Activated(object sender, EventArgs e)
	    {
	        Core.Analytics.AppClient.ViewScreen(Core.Analytics.Screen.SourceSettings);
	    }

	    /// <summary>
	    /// Disposes the designer container, when one exists, before the base form releases its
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
	    /// Builds the fixed-size dialog: the tab control on top with Cancel and OK at the bottom
	    /// right. It wires the Click, Load and Activated handlers, with layout suspended while the
	    /// controls are added.
	    /// </summary>
	    private void InitializeComponent()
	    {
	        CancelFormButton = new Button();
	        OkButton = new Button();
	        DatasourceTabs = new TabControl();
	        SuspendLayout();

	        CancelFormButton.Location = new Point(329, 406);
	        CancelFormButton.Name = "CancelFormButton";
	        CancelFormButton.Size = new Size(75, 23);
	        CancelFormButton.TabIndex = 0;
	        CancelFormButton.Text = "Cancel";
	        CancelFormButton.UseVisualStyleBackColor = true;
	        CancelFormButton.Click += CancelFormButtonClick;

	        OkButton.Location = new Point(410, 406);
	        OkButton.Name = "OkButton";
	        OkButton.Size = new Size(75, 23);
	        OkButton.TabIndex = 1;
	        OkButton.Text = "Ok";
	        OkButton.UseVisualStyleBackColor = true;
	        OkButton.Click += OkButtonClick;

	        DatasourceTabs.Location = new Point(11, 12);
	        DatasourceTabs.Name = "DatasourceTabs";
	        DatasourceTabs.SelectedIndex = 0;
	        DatasourceTabs.Size = new Size(474, 388);
	        DatasourceTabs.TabIndex = 2;

	        AutoScaleDimensions = new SizeF(6F, 13F);
	        AutoScaleMode = AutoScaleMode.Font;
	        ClientSize = new Size(494, 441);
	        Controls.Add(DatasourceTabs);
	        Controls.Add(OkButton);
	        Controls.Add(CancelFormButton);
	        FormBorderStyle = FormBorderStyle.FixedDialog;
	        MaximizeBox = false;
	        MinimizeBox = false;
	        Name = "SourcesGUI";
	        ShowIcon = false;
	        ShowInTaskbar = false;
	        StartPosition = FormStartPosition.CenterParent;
	        Text = " Sources";
	        Activated += SourcesGUI_Activated;
	        Load += SourcesWindowLoad;
	        ResumeLayout(false);
	    }
	}
}
