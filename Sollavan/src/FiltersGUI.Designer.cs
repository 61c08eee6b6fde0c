using System.Linq;
using APICommon.Common;
using Core.Analytics;

namespace Sollavan
{
    using System.ComponentModel;
    using System.Windows.Forms;
    using Core;

    public class FiltersGUI : Form
    {
        readonly ApplicationLogic _applicationController;
        ListView _activeListView;

        private IContainer components;
        private TabControl FilterTabsContainer;
        private TabPage ArtistTab;
        private TabPage RemixerTab;
        private TabPage LabelTab;
        private TabPage GenreTab;
        private Panel panel1;
        private Label label2;
        private Label label1;
        private Button RemoveButton;
        private Button ReplaceButton;
        private Button AddButton;
        private ComboBox TypeComboBox;
        private TextBox ValueEditBox;
        private Button OkButton;
        private Button FiltersCancelButton;
        private ListView ArtistListView;
        private ColumnHeader columnHeader7;
        private ColumnHeader columnHeader8;
        private ListView RemixerListView;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ListView LabelListView;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
        private ListView GenreListView;
        private ColumnHeader columnHeader5;
        private ColumnHeader columnHeader6;
        private ColumnHeader columnHeader9;
        private ColumnHeader columnHeader10;
        private ColumnHeader columnHeader11;
        private ColumnHeader columnHeader12;
        private ComboBox ActionComboBox;
        private Label label3;

        public FiltersGUI(ApplicationLogic applicationController)
        {
            InitializeComponent();
            ArtistListView.Columns[2].Width = -2;
            RemixerListView.Columns[2].Width = -2;
            LabelListView.Columns[2].Width = -2;
            GenreListView.Columns[2].Width = -2;

            _applicationController = applicationController;
            UpdateActiveListView();
            UpdateControls();
            OkButton.Enabled = false;
        }

        private void UpdateActiveListView()
        {
            switch (FilterTabsContainer.TabPages[FilterTabsContainer.SelectedIndex].Name)
            {
                case "ArtistTab":
                    _activeListView = ArtistListView;
                    break;
                case "RemixerTab":
                    _activeListView = RemixerListView;
                    break;
                case "LabelTab":
                    _activeListView = LabelListView;
                    break;
                case "GenreTab":
                    _activeListView = GenreListView;
                    break;
            }
        }

        private void FiltersCancelButtonClick(object sender, System.EventArgs e)
        {
            Close();
        }

        private void OkButtonClick(object sender, System.EventArgs e)
        {
            var filters = new System.Collections.Generic.List<TrackFilter>();

            foreach (ListViewItem item in ArtistListView.Items) filters.Add(item.Tag as TrackFilter);
            foreach (ListViewItem item in RemixerListView.Items) filters.Add(item.Tag as TrackFilter);
            foreach (ListViewItem item in LabelListView.Items) filters.Add(item.Tag as TrackFilter);
            foreach (ListViewItem item in GenreListView.Items) filters.Add(item.Tag as TrackFilter);

            _applicationController.RebuildFilters(filters);
            Close();
        }

        private int NewFilterCount
        {
            get
            { 
                return (ArtistListView.Items.Count + 
                        RemixerListView.Items.Count +
                        LabelListView.Items.Count + 
                        GenreListView.Items.Count);
            }
        }

        private void FiltersWindowLoad(object sender, System.EventArgs e)
        {
            foreach (TrackFilter filter in _applicationController.GetFilters())
            {
                if (filter.HasKey(FilterKey.Artist))
                    PopulateFilterList(ArtistListView, ObjectCopier.Clone(filter));
                if (filter.HasKey(FilterKey.Remixer))
                    PopulateFilterList(RemixerListView, ObjectCopier.Clone(filter));
                if (filter.HasKey(FilterKey.Label))
                    PopulateFilterList(LabelListView, ObjectCopier.Clone(filter));
                if (filter.HasKey(FilterKey.Genre))
                    PopulateFilterList(GenreListView, ObjectCopier.Clone(filter));
            }
        }

        private void PopulateFilterList(ListView listToPopulate, TrackFilter filterToAdd)
        {
            listToPopulate.Items.Add(CreateUIFilterItem(filterToAdd));
        }

        private ListViewItem CreateUIFilterItem(TrackFilter filter)
        {
            return new ListViewItem(GetUserFriendlyActionString(filter.GetActionString()))
            {
                UseItemStyleForSubItems = false,
                Tag = filter,
                SubItems =
                {
                    CommonHelper.GetEnumDescription(filter.GetFilterType()),
                    filter.GetValue()
                }
            };
        }

        private void UpdateControls()
        {
            if (!ActionComboBox.Text.Equals("") 
                 && !TypeComboBox.Text.Equals("") 
                 && !ValueEditBox.Text.Equals("")
                 && !SelectedValueMatches()
                 && NewFilterCount < 5000)
                AddButton.Enabled = true;
            else
                AddButton.Enabled = false;

            ReplaceButton.Enabled = (_activeListView.SelectedItems.Count > 0 && 
                                     SelectedValueMatches());
            RemoveButton.Enabled = _activeListView.SelectedItems.Count > 0;          
        }

        private bool SelectedValueMatches()
        {
            if (_activeListView.SelectedItems.Count > 0)
            {
                var listFilter = _activeListView.SelectedItems[0].Tag as TrackFilter;
                if (listFilter != null && listFilter.Value.Equals(ValueEditBox.Text))
                {
                    return true;
                }
            }
            return false;
        }

        private string GetUserFriendlyActionString(string actionString)
        {
            return actionString.Equals(FilterMode.Exclude.ToString()) ? "Ignore" : "Follow";
        }

        private string ConvertFromUserFriendlyActionString(string ufActionString)
        {
            return ufActionString.Equals("Ignore") ? "Exclude" : "Include";
        }

        private void ListViewSelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (_activeListView.SelectedItems.Count > 0)
            {
                var filter = _activeListView.SelectedItems[0].Tag as TrackFilter;
                if (filter != null)
                {
                    ValueEditBox.Text = filter.GetValue();
                    TypeComboBox.Text = CommonHelper.GetEnumDescription(filter.GetFilterType());
                    ActionComboBox.Text = GetUserFriendlyActionString(filter.GetActionString());
                }
            }
            else
            {
                ValueEditBox.Text = "";
                TypeComboBox.Text = "";
                ActionComboBox.Text = "";
            }
            UpdateControls();
        }

        private void FilterTabsContainerSelectedIndexChanged(object sender, System.EventArgs e)
        {
            UpdateActiveListView();
            _activeListView.SelectedItems.Clear();
            UpdateControls();
        }

        private void RemoveButtonClick(object sender, System.EventArgs e)
        {
            ListViewItem selectedItem = _activeListView.SelectedItems[0];
            _activeListView.Items.Remove(selectedItem);
            OkButton.Enabled = true;
        }

        private void ReplaceButtonClick(object sender, System.EventArgs e)
        {
            try
            {
                ListViewItem selectedItem = _activeListView.SelectedItems[0];
                var listFilter = selectedItem.Tag as TrackFilter;
                if (listFilter != null)
                {
                    listFilter.SetAction(ConvertFromUserFriendlyActionString(ActionComboBox.Text));
                    listFilter.SetValue(ValueEditBox.Text);
                    listFilter.SetFilterType(CommonHelper.GetValueFromEnumDescription<FilterType>(TypeComboBox.Text));
                }
                selectedItem.Text = ActionComboBox.Text;
                selectedItem.SubItems[1].Text = TypeComboBox.Text;
                selectedItem.SubItems[2].Text = ValueEditBox.Text;
                OkButton.Enabled = true;
                UpdateControls();
            }
            catch (System.Exception)
            {
                GUIHelper.ShowMessage("Error", "Problem with replacing filter, please contact support", MessageType.Error, MessageButtons.Ok);
            }
        }

        private void AddButtonClick(object sender, System.EventArgs e)
        {
            try
            {
                var filterKey = FilterKey.None;
                switch (FilterTabsContainer.TabPages[FilterTabsContainer.SelectedIndex].Name)
                {
                    case "ArtistTab":
                        filterKey = FilterKey.Artist;
                        break;
                    case "RemixerTab":
                        filterKey = FilterKey.Remixer;
                        break;
                    case "LabelTab":
                        filterKey = FilterKey.Label;
                        break;
                    case "GenreTab":
                        filterKey = FilterKey.Genre;
                        break;
                }
                ListViewItem newUIFilter =
                    CreateUIFilterItem(new TrackFilter(
                                             filterKey,
                                             ConvertFromUserFriendlyActionString(ActionComboBox.Text),
                                             ValueEditBox.Text,
                                             CommonHelper.GetValueFromEnumDescription<FilterType>(TypeComboBox.Text)));
                _activeListView.Items.Add(newUIFilter);
                ValueEditBox.Text = "";
                TypeComboBox.Text = "";
                ActionComboBox.Text = "";
                OkButton.Enabled = true;
                UpdateControls();
            }
            catch (System.Exception)
            {
                GUIHelper.ShowMessage("Error", "Problem with adding filter, please contact support", MessageType.Error, MessageButtons.Ok);
            }
        }

        private void TypeComboBoxSelectedIndexChanged(object sender, System.EventArgs e)
        {
            UpdateControls();
        }

        private void ValueEditBoxTextChanged(object sender, System.EventArgs e)
        {
            UpdateControls();
        }

        private void ActionComboBoxSelectedIndexChanged(object sender, System.EventArgs e)
        {
            UpdateControls();
        }

        private void FiltersGUI_Activated(object sender, System.EventArgs e)
        {
            AppClient.ViewScreen(Core.Analytics.Screen.FilterSettings);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.FilterTabsContainer = new TabControl();
            this.ArtistTab = new TabPage();
            this.ArtistListView = new ListView();
            this.columnHeader9 = new ColumnHeader();
            this.columnHeader7 = new ColumnHeader();
            this.columnHeader8 = new ColumnHeader();
            this.RemixerTab = new TabPage();
            this.RemixerListView = new ListView();
            this.columnHeader10 = new ColumnHeader();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.LabelTab = new TabPage();
            this.LabelListView = new ListView();
            this.columnHeader11 = new ColumnHeader();
            this.columnHeader3 = new ColumnHeader();
            this.columnHeader4 = new ColumnHeader();
            this.GenreTab = new TabPage();
            this.GenreListView = new ListView();
            this.columnHeader12 = new ColumnHeader();
            this.columnHeader5 = new ColumnHeader();
            this.columnHeader6 = new ColumnHeader();
            this.panel1 = new Panel();
            this.ActionComboBox = new ComboBox();
            this.label3 = new Label();
            this.label2 = new Label();
            this.label1 = new Label();
            this.RemoveButton = new Button();
            this.ReplaceButton = new Button();
            this.AddButton = new Button();
            this.TypeComboBox = new ComboBox();
            this.ValueEditBox = new TextBox();
            this.OkButton = new Button();
            this.FiltersCancelButton = new Button();
            this.FilterTabsContainer.SuspendLayout();
            this.ArtistTab.SuspendLayout();
            this.RemixerTab.SuspendLayout();
            this.LabelTab.SuspendLayout();
            this.GenreTab.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // FilterTabsContainer
            // 
            this.FilterTabsContainer.Controls.Add(this.ArtistTab);
            this.FilterTabsContainer.Controls.Add(this.RemixerTab);
            this.FilterTabsContainer.Controls.Add(this.LabelTab);
            this.FilterTabsContainer.Controls.Add(this.GenreTab);
            this.FilterTabsContainer.Location = new System.Drawing.Point(12, 26);
            this.FilterTabsContainer.Name = "FilterTabsContainer";
            this.FilterTabsContainer.SelectedIndex = 0;
            this.FilterTabsContainer.Size = new System.Drawing.Size(470, 281);
            this.FilterTabsContainer.TabIndex = 0;
            this.FilterTabsContainer.SelectedIndexChanged += new System.EventHandler(this.FilterTabsContainerSelectedIndexChanged);
            // 
            // ArtistTab
            // 
            this.ArtistTab.Controls.Add(this.ArtistListView);
            this.ArtistTab.Location = new System.Drawing.Point(4, 22);
            this.ArtistTab.Name = "ArtistTab";
            this.ArtistTab.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.ArtistTab.Size = new System.Drawing.Size(462, 255);
            this.ArtistTab.TabIndex = 0;
            this.ArtistTab.Text = "Artist";
            this.ArtistTab.UseVisualStyleBackColor = true;
            // 
            // ArtistListView
            // 
            this.ArtistListView.Columns.AddRange(new ColumnHeader[] {
            this.columnHeader9,
            this.columnHeader7,
            this.columnHeader8});
            this.ArtistListView.FullRowSelect = true;
            this.ArtistListView.HideSelection = false;
            this.ArtistListView.Location = new System.Drawing.Point(6, 12);
            this.ArtistListView.MultiSelect = false;
            this.ArtistListView.Name = "ArtistListView";
            this.ArtistListView.Size = new System.Drawing.Size(450, 230);
            this.ArtistListView.TabIndex = 2;
            this.ArtistListView.UseCompatibleStateImageBehavior = false;
            this.ArtistListView.View = View.Details;
            this.ArtistListView.SelectedIndexChanged += new System.EventHandler(this.ListViewSelectedIndexChanged);
            // 
            // columnHeader9
            // 
            this.columnHeader9.Text = "Action";
            this.columnHeader9.Width = 80;
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "Match Type";
            this.columnHeader7.Width = 90;
            // 
            // columnHeader8
            // 
            this.columnHeader8.Text = "Value";
            this.columnHeader8.Width = 373;
            // 
            // RemixerTab
            // 
            this.RemixerTab.Controls.Add(this.RemixerListView);
            this.RemixerTab.Location = new System.Drawing.Point(4, 22);
            this.RemixerTab.Name = "RemixerTab";
            this.RemixerTab.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.RemixerTab.Size = new System.Drawing.Size(462, 255);
            this.RemixerTab.TabIndex = 1;
            this.RemixerTab.Text = "Remixer";
            this.RemixerTab.UseVisualStyleBackColor = true;
            // 
            // RemixerListView
            // 
            this.RemixerListView.Columns.AddRange(new ColumnHeader[] {
            this.columnHeader10,
            this.columnHeader1,
            this.columnHeader2});
            this.RemixerListView.FullRowSelect = true;
            this.RemixerListView.HideSelection = false;
            this.RemixerListView.Location = new System.Drawing.Point(6, 12);
            this.RemixerListView.MultiSelect = false;
            this.RemixerListView.Name = "RemixerListView";
            this.RemixerListView.Size = new System.Drawing.Size(450, 230);
            this.RemixerListView.TabIndex = 1;
            this.RemixerListView.UseCompatibleStateImageBehavior = false;
            this.RemixerListView.View = View.Details;
            this.RemixerListView.SelectedIndexChanged += new System.EventHandler(this.ListViewSelectedIndexChanged);
            // 
            // columnHeader10
            // 
            this.columnHeader10.Text = "Action";
            this.columnHeader10.Width = 80;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Match Type";
            this.columnHeader1.Width = 90;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Value";
            this.columnHeader2.Width = 370;
            // 
            // LabelTab
            // 
            this.LabelTab.Controls.Add(this.LabelListView);
            this.LabelTab.Location = new System.Drawing.Point(4, 22);
            this.LabelTab.Name = "LabelTab";
            this.LabelTab.Size = new System.Drawing.Size(462, 255);
            this.LabelTab.TabIndex = 2;
            this.LabelTab.Text = "Label";
            this.LabelTab.UseVisualStyleBackColor = true;
            // 
            // LabelListView
            // 
            this.LabelListView.Columns.AddRange(new ColumnHeader[] {
            this.columnHeader11,
            this.columnHeader3,
            this.columnHeader4});
            this.LabelListView.FullRowSelect = true;
            this.LabelListView.HideSelection = false;
            this.LabelListView.Location = new System.Drawing.Point(6, 12);
            this.LabelListView.MultiSelect = false;
            this.LabelListView.Name = "LabelListView";
            this.LabelListView.Size = new System.Drawing.Size(450, 230);
            this.LabelListView.TabIndex = 1;
            this.LabelListView.UseCompatibleStateImageBehavior = false;
            this.LabelListView.View = View.Details;
            this.LabelListView.SelectedIndexChanged += new System.EventHandler(this.ListViewSelectedIndexChanged);
            // 
            // columnHeader11
            // 
            this.columnHeader11.Text = "Action";
            this.columnHeader11.Width = 80;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Match Type";
            this.columnHeader3.Width = 90;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Value";
            this.columnHeader4.Width = 370;
            // 
            // GenreTab
            // 
            this.GenreTab.Controls.Add(this.GenreListView);
            this.GenreTab.Location = new System.Drawing.Point(4, 22);
            this.GenreTab.Name = "GenreTab";
            this.GenreTab.Size = new System.Drawing.Size(462, 255);
            this.GenreTab.TabIndex = 3;
            this.GenreTab.Text = "Genre";
            this.GenreTab.UseVisualStyleBackColor = true;
            // 
            // GenreListView
            // 
            this.GenreListView.Columns.AddRange(new ColumnHeader[] {
            this.columnHeader12,
            this.columnHeader5,
            this.columnHeader6});
            this.GenreListView.FullRowSelect = true;
            this.GenreListView.HideSelection = false;
            this.GenreListView.Location = new System.Drawing.Point(6, 12);
            this.GenreListView.MultiSelect = false;
            this.GenreListView.Name = "GenreListView";
            this.GenreListView.Size = new System.Drawing.Size(450, 230);
            this.GenreListView.TabIndex = 1;
            this.GenreListView.UseCompatibleStateImageBehavior = false;
            this.GenreListView.View = View.Details;
            this.GenreListView.SelectedIndexChanged += new System.EventHandler(this.ListViewSelectedIndexChanged);
            // 
            // columnHeader12
            // 
            this.columnHeader12.Text = "Action";
            this.columnHeader12.Width = 80;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Match Type";
            this.columnHeader5.Width = 90;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "Value";
            this.columnHeader6.Width = 370;
            // 
            // panel1
            // 
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.ActionComboBox);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.RemoveButton);
            this.panel1.Controls.Add(this.ReplaceButton);
            this.panel1.Controls.Add(this.AddButton);
            this.panel1.Controls.Add(this.TypeComboBox);
            this.panel1.Controls.Add(this.ValueEditBox);
            this.panel1.Location = new System.Drawing.Point(22, 311);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(450, 90);
            this.panel1.TabIndex = 1;
            // 
            // ActionComboBox
            // 
            this.ActionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ActionComboBox.FormattingEnabled = true;
            this.ActionComboBox.Items.AddRange(new object[] {
            "Ignore",
            "Follow"});
            this.ActionComboBox.Location = new System.Drawing.Point(16, 35);
            this.ActionComboBox.Name = "ActionComboBox";
            this.ActionComboBox.Size = new System.Drawing.Size(68, 21);
            this.ActionComboBox.TabIndex = 8;
            this.ActionComboBox.SelectedIndexChanged += new System.EventHandler(this.ActionComboBoxSelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(14, 13);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(37, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Action";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(161, 13);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(34, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Value";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(86, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(31, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Type";
            // 
            // RemoveButton
            // 
            this.RemoveButton.Location = new System.Drawing.Point(370, 61);
            this.RemoveButton.Name = "RemoveButton";
            this.RemoveButton.Size = new System.Drawing.Size(75, 23);
            this.RemoveButton.TabIndex = 4;
            this.RemoveButton.Text = "Remove";
            this.RemoveButton.UseVisualStyleBackColor = true;
            this.RemoveButton.Click += new System.EventHandler(this.RemoveButtonClick);
            // 
            // ReplaceButton
            // 
            this.ReplaceButton.Location = new System.Drawing.Point(370, 32);
            this.ReplaceButton.Name = "ReplaceButton";
            this.ReplaceButton.Size = new System.Drawing.Size(75, 23);
            this.ReplaceButton.TabIndex = 3;
            this.ReplaceButton.Text = "Replace";
            this.ReplaceButton.UseVisualStyleBackColor = true;
            this.ReplaceButton.Click += new System.EventHandler(this.ReplaceButtonClick);
            // 
            // AddButton
            // 
            this.AddButton.Location = new System.Drawing.Point(370, 3);
            this.AddButton.Name = "AddButton";
            this.AddButton.Size = new System.Drawing.Size(75, 23);
            this.AddButton.TabIndex = 2;
            this.AddButton.Text = "Add";
            this.AddButton.UseVisualStyleBackColor = true;
            this.AddButton.Click += new System.EventHandler(this.AddButtonClick);
            // 
            // TypeComboBox
            // 
            this.TypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.TypeComboBox.FormattingEnabled = true;
            this.TypeComboBox.Items.AddRange(new object[] {
            "contains",
            "is only"});
            this.TypeComboBox.Location = new System.Drawing.Point(88, 35);
            this.TypeComboBox.Name = "TypeComboBox";
            this.TypeComboBox.Size = new System.Drawing.Size(70, 21);
            this.TypeComboBox.TabIndex = 1;
            this.TypeComboBox.SelectedIndexChanged += new System.EventHandler(this.TypeComboBoxSelectedIndexChanged);
            // 
            // ValueEditBox
            // 
            this.ValueEditBox.Location = new System.Drawing.Point(164, 35);
            this.ValueEditBox.Name = "ValueEditBox";
            this.ValueEditBox.Size = new System.Drawing.Size(191, 20);
            this.ValueEditBox.TabIndex = 0;
            this.ValueEditBox.TextChanged += new System.EventHandler(this.ValueEditBoxTextChanged);
            // 
            // OkButton
            // 
            this.OkButton.Location = new System.Drawing.Point(403, 413);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(75, 23);
            this.OkButton.TabIndex = 2;
            this.OkButton.Text = "Ok";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButtonClick);
            // 
            // FiltersCancelButton
            // 
            this.FiltersCancelButton.Location = new System.Drawing.Point(322, 413);
            this.FiltersCancelButton.Name = "FiltersCancelButton";
            this.FiltersCancelButton.Size = new System.Drawing.Size(75, 23);
            this.FiltersCancelButton.TabIndex = 3;
            this.FiltersCancelButton.Text = "Cancel";
            this.FiltersCancelButton.UseVisualStyleBackColor = true;
            this.FiltersCancelButton.Click += new System.EventHandler(this.FiltersCancelButtonClick);
            // 
            // FiltersGUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(493, 448);
            this.Controls.Add(this.FiltersCancelButton);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.FilterTabsContainer);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FiltersGUI";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = " Filters";
            this.Activated += new System.EventHandler(this.FiltersGUI_Activated);
            this.Load += new System.EventHandler(this.FiltersWindowLoad);
            this.FilterTabsContainer.ResumeLayout(false);
            this.ArtistTab.ResumeLayout(false);
            this.RemixerTab.ResumeLayout(false);
            this.LabelTab.ResumeLayout(false);
            this.GenreTab.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
