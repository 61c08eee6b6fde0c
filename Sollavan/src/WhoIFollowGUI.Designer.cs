namespace Sollavan
{
  partial class WhoIFollowGUI
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null)) components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      OkButton = new System.Windows.Forms.Button();
      MainLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      ControlsPanel = new System.Windows.Forms.Panel();
      ControlsLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      NameOfWhatToFollow = new System.Windows.Forms.TextBox();
      RemoveButton = new System.Windows.Forms.Button();
      AddButton = new System.Windows.Forms.Button();
      FollowListsTabControl = new System.Windows.Forms.TabControl();
      Artists = new System.Windows.Forms.TabPage();
      ArtistsFollowListView = new System.Windows.Forms.ListView();
      Labels = new System.Windows.Forms.TabPage();
      LabelsFollowListView = new System.Windows.Forms.ListView();
      MainLayoutPanel.SuspendLayout();
      ControlsPanel.SuspendLayout();
      ControlsLayoutPanel.SuspendLayout();
      FollowListsTabControl.SuspendLayout();
      Artists.SuspendLayout();
      Labels.SuspendLayout();
      SuspendLayout();
      // 
      // OkButton
      // 
      OkButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
      OkButton.Location = new System.Drawing.Point(223, 402);
      OkButton.Name = "OkButton";
      OkButton.Size = new System.Drawing.Size(75, 23);
      OkButton.TabIndex = 0;
      OkButton.Text = "Ok";
      OkButton.UseVisualStyleBackColor = true;
      OkButton.Click += new System.EventHandler(OkButtonClick);
      // 
      // MainLayoutPanel
      // 
      MainLayoutPanel.ColumnCount = 1;
      MainLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      MainLayoutPanel.Controls.Add(OkButton, 0, 2);
      MainLayoutPanel.Controls.Add(ControlsPanel, 0, 1);
      MainLayoutPanel.Controls.Add(FollowListsTabControl, 0, 0);
      MainLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      MainLayoutPanel.Location = new System.Drawing.Point(0, 0);
      MainLayoutPanel.Margin = new System.Windows.Forms.Padding(10);
      MainLayoutPanel.Name = "MainLayoutPanel";
      MainLayoutPanel.RowCount = 3;
      MainLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      MainLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 72F));
      MainLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
      MainLayoutPanel.Size = new System.Drawing.Size(301, 429);
      MainLayoutPanel.TabIndex = 1;
      // 
      // ControlsPanel
      // 
      ControlsPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      ControlsPanel.Controls.Add(ControlsLayoutPanel);
      ControlsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      ControlsPanel.Location = new System.Drawing.Point(3, 330);
      ControlsPanel.Name = "ControlsPanel";
      ControlsPanel.Size = new System.Drawing.Size(295, 66);
      ControlsPanel.TabIndex = 1;
      // 
      // ControlsLayoutPanel
      // 
      ControlsLayoutPanel.ColumnCount = 2;
      ControlsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      ControlsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70F));
      ControlsLayoutPanel.Controls.Add(NameOfWhatToFollow, 0, 1);
      ControlsLayoutPanel.Controls.Add(RemoveButton, 1, 0);
      ControlsLayoutPanel.Controls.Add(AddButton, 1, 1);
      ControlsLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      ControlsLayoutPanel.Location = new System.Drawing.Point(0, 0);
      ControlsLayoutPanel.Name = "ControlsLayoutPanel";
      ControlsLayoutPanel.RowCount = 2;
      ControlsLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      ControlsLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      ControlsLayoutPanel.Size = new System.Drawing.Size(293, 64);
      ControlsLayoutPanel.TabIndex = 1;
      // 
      // NameOfWhatToFollow
      // 
      NameOfWhatToFollow.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      NameOfWhatToFollow.Location = new System.Drawing.Point(3, 38);
      NameOfWhatToFollow.Name = "NameOfWhatToFollow";
      NameOfWhatToFollow.Size = new System.Drawing.Size(217, 20);
      NameOfWhatToFollow.TabIndex = 0;
      NameOfWhatToFollow.TextChanged += new System.EventHandler(NameOfWhatToFollowTextChanged);
      NameOfWhatToFollow.KeyUp += new System.Windows.Forms.KeyEventHandler(NameOfWhatToFollowKeyUp);
      // 
      // RemoveButton
      // 
      RemoveButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
      RemoveButton.Location = new System.Drawing.Point(230, 6);
      RemoveButton.Name = "RemoveButton";
      RemoveButton.Size = new System.Drawing.Size(60, 20);
      RemoveButton.TabIndex = 1;
      RemoveButton.Text = "Remove";
      RemoveButton.UseVisualStyleBackColor = true;
      RemoveButton.Click += new System.EventHandler(RemoveButtonClick);
      // 
      // AddButton
      // 
      AddButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
      AddButton.Location = new System.Drawing.Point(230, 38);
      AddButton.Name = "AddButton";
      AddButton.Size = new System.Drawing.Size(60, 20);
      AddButton.TabIndex = 2;
      AddButton.Text = "Add";
      AddButton.UseVisualStyleBackColor = true;
      AddButton.Click += new System.EventHandler(AddButtonClick);
      // 
      // FollowListsTabControl
      // 
      FollowListsTabControl.Controls.Add(Artists);
      FollowListsTabControl.Controls.Add(Labels);
      FollowListsTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
      FollowListsTabControl.Location = new System.Drawing.Point(3, 3);
      FollowListsTabControl.Name = "FollowListsTabControl";
      FollowListsTabControl.SelectedIndex = 0;
      FollowListsTabControl.Size = new System.Drawing.Size(295, 321);
      FollowListsTabControl.TabIndex = 2;
      FollowListsTabControl.SelectedIndexChanged += new System.EventHandler(FollowListsTabControlSelectedIndexChanged);
      // 
      // Artists
      // 
      Artists.Controls.Add(ArtistsFollowListView);
      Artists.Location = new System.Drawing.Point(4, 22);
      Artists.Name = "Artists";
      Artists.Padding = new System.Windows.Forms.Padding(3);
      Artists.Size = new System.Drawing.Size(287, 295);
      Artists.TabIndex = 0;
      Artists.Text = "Artists";
      Artists.UseVisualStyleBackColor = true;
      // 
      // ArtistsFollowListView
      // 
      ArtistsFollowListView.Dock = System.Windows.Forms.DockStyle.Fill;
      ArtistsFollowListView.HideSelection = false;
      ArtistsFollowListView.Location = new System.Drawing.Point(3, 3);
      ArtistsFollowListView.MultiSelect = false;
      ArtistsFollowListView.Name = "ArtistsFollowListView";
      ArtistsFollowListView.Size = new System.Drawing.Size(281, 289);
      ArtistsFollowListView.TabIndex = 0;
      ArtistsFollowListView.UseCompatibleStateImageBehavior = false;
      ArtistsFollowListView.View = System.Windows.Forms.View.List;
      ArtistsFollowListView.SelectedIndexChanged += new System.EventHandler(FollowListViewSelectedIndexChanged);
      // 
      // Labels
      // 
      Labels.Controls.Add(LabelsFollowListView);
      Labels.Location = new System.Drawing.Point(4, 22);
      Labels.Name = "Labels";
      Labels.Padding = new System.Windows.Forms.Padding(3);
      Labels.Size = new System.Drawing.Size(287, 295);
      Labels.TabIndex = 1;
      Labels.Text = "Labels";
      Labels.UseVisualStyleBackColor = true;
      // 
      // LabelsFollowListView
      // 
      LabelsFollowListView.Dock = System.Windows.Forms.DockStyle.Fill;
      LabelsFollowListView.HideSelection = false;
      LabelsFollowListView.Location = new System.Drawing.Point(3, 3);
      LabelsFollowListView.MultiSelect = false;
      LabelsFollowListView.Name = "LabelsFollowListView";
      LabelsFollowListView.Size = new System.Drawing.Size(281, 289);
      LabelsFollowListView.TabIndex = 0;
      LabelsFollowListView.UseCompatibleStateImageBehavior = false;
      LabelsFollowListView.View = System.Windows.Forms.View.List;
      LabelsFollowListView.SelectedIndexChanged += new System.EventHandler(FollowListViewSelectedIndexChanged);
      // 
      // WhoIFollowGUI
      // 
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      ClientSize = new System.Drawing.Size(301, 429);
      Controls.Add(MainLayoutPanel);
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "WhoIFollowGUI";
      ShowIcon = false;
      StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      Text = "Who I Follow";
      Activated += new System.EventHandler(WhoIFollowGUI_Activated);
      MainLayoutPanel.ResumeLayout(false);
      ControlsPanel.ResumeLayout(false);
      ControlsLayoutPanel.ResumeLayout(false);
      ControlsLayoutPanel.PerformLayout();
      FollowListsTabControl.ResumeLayout(false);
      Artists.ResumeLayout(false);
      Labels.ResumeLayout(false);
      ResumeLayout(false);

    }

    private System.Windows.Forms.Button OkButton;
    private System.Windows.Forms.TableLayoutPanel MainLayoutPanel;
    private System.Windows.Forms.Panel ControlsPanel;
    private System.Windows.Forms.TextBox NameOfWhatToFollow;
    private System.Windows.Forms.TableLayoutPanel ControlsLayoutPanel;
    private System.Windows.Forms.Button RemoveButton;
    private System.Windows.Forms.Button AddButton;
    private System.Windows.Forms.TabControl FollowListsTabControl;
    private System.Windows.Forms.TabPage Artists;
    private System.Windows.Forms.ListView ArtistsFollowListView;
    private System.Windows.Forms.TabPage Labels;
    private System.Windows.Forms.ListView LabelsFollowListView;


  }
}
