namespace Sollavan
{
  partial class StatsGUI
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null)) components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      HistoryGroupBox = new System.Windows.Forms.GroupBox();
      ListenedCountLabel = new System.Windows.Forms.Label();
      ListenedCountValue = new System.Windows.Forms.Label();
      OldestListenedLabel = new System.Windows.Forms.Label();
      OldestListenedValue = new System.Windows.Forms.Label();
      MostRecentListenedLabel = new System.Windows.Forms.Label();
      MostRecentListenedValue = new System.Windows.Forms.Label();
      LastAutoSyncLabel = new System.Windows.Forms.Label();
      LastAutoSyncValue = new System.Windows.Forms.Label();
      LastFetchGroupBox = new System.Windows.Forms.GroupBox();
      LastFetchListView = new System.Windows.Forms.ListView();
      SourceColumn = new System.Windows.Forms.ColumnHeader();
      LastFetchColumn = new System.Windows.Forms.ColumnHeader();
      AgeColumn = new System.Windows.Forms.ColumnHeader();
      OkButton = new System.Windows.Forms.Button();
      HistoryGroupBox.SuspendLayout();
      LastFetchGroupBox.SuspendLayout();
      SuspendLayout();
      // 
      // HistoryGroupBox
      // 
      HistoryGroupBox.Controls.Add(ListenedCountLabel);
      HistoryGroupBox.Controls.Add(ListenedCountValue);
      HistoryGroupBox.Controls.Add(OldestListenedLabel);
      HistoryGroupBox.Controls.Add(OldestListenedValue);
      HistoryGroupBox.Controls.Add(MostRecentListenedLabel);
      HistoryGroupBox.Controls.Add(MostRecentListenedValue);
      HistoryGroupBox.Controls.Add(LastAutoSyncLabel);
      HistoryGroupBox.Controls.Add(LastAutoSyncValue);
      HistoryGroupBox.Location = new System.Drawing.Point(12, 12);
      HistoryGroupBox.Name = "HistoryGroupBox";
      HistoryGroupBox.Size = new System.Drawing.Size(460, 112);
      HistoryGroupBox.TabIndex = 0;
      HistoryGroupBox.TabStop = false;
      HistoryGroupBox.Text = "Listening history";
      // 
      // ListenedCountLabel
      // 
      ListenedCountLabel.AutoSize = true;
      ListenedCountLabel.Location = new System.Drawing.Point(12, 22);
      ListenedCountLabel.Name = "ListenedCountLabel";
      ListenedCountLabel.Size = new System.Drawing.Size(100, 13);
      ListenedCountLabel.TabIndex = 0;
      ListenedCountLabel.Text = "Tracks listened to";
      // 
      // ListenedCountValue
      // 
      ListenedCountValue.AutoSize = true;
      ListenedCountValue.Location = new System.Drawing.Point(150, 22);
      ListenedCountValue.Name = "ListenedCountValue";
      ListenedCountValue.Size = new System.Drawing.Size(13, 13);
      ListenedCountValue.TabIndex = 1;
      // 
      // OldestListenedLabel
      // 
      OldestListenedLabel.AutoSize = true;
      OldestListenedLabel.Location = new System.Drawing.Point(12, 44);
      OldestListenedLabel.Name = "OldestListenedLabel";
      OldestListenedLabel.Size = new System.Drawing.Size(80, 13);
      OldestListenedLabel.TabIndex = 2;
      OldestListenedLabel.Text = "First listened";
      // 
      // OldestListenedValue
      // 
      OldestListenedValue.AutoSize = true;
      OldestListenedValue.Location = new System.Drawing.Point(150, 44);
      OldestListenedValue.Name = "OldestListenedValue";
      OldestListenedValue.Size = new System.Drawing.Size(13, 13);
      OldestListenedValue.TabIndex = 3;
      // 
      // MostRecentListenedLabel
      // 
      MostRecentListenedLabel.AutoSize = true;
      MostRecentListenedLabel.Location = new System.Drawing.Point(12, 66);
      MostRecentListenedLabel.Name = "MostRecentListenedLabel";
      MostRecentListenedLabel.Size = new System.Drawing.Size(80, 13);
      MostRecentListenedLabel.TabIndex = 4;
      MostRecentListenedLabel.Text = "Last listened";
      // 
      // MostRecentListenedValue
      // 
      MostRecentListenedValue.AutoSize = true;
      MostRecentListenedValue.Location = new System.Drawing.Point(150, 66);
      MostRecentListenedValue.Name = "MostRecentListenedValue";
      MostRecentListenedValue.Size = new System.Drawing.Size(13, 13);
      MostRecentListenedValue.TabIndex = 5;
      // 
      // LastAutoSyncLabel
      // 
      LastAutoSyncLabel.AutoSize = true;
      LastAutoSyncLabel.Location = new System.Drawing.Point(12, 88);
      LastAutoSyncLabel.Name = "LastAutoSyncLabel";
      LastAutoSyncLabel.Size = new System.Drawing.Size(80, 13);
      LastAutoSyncLabel.TabIndex = 6;
      LastAutoSyncLabel.Text = "Last AutoSync";
      // 
      // LastAutoSyncValue
      // 
      LastAutoSyncValue.AutoSize = true;
      LastAutoSyncValue.Location = new System.Drawing.Point(150, 88);
      LastAutoSyncValue.Name = "LastAutoSyncValue";
      LastAutoSyncValue.Size = new System.Drawing.Size(13, 13);
      LastAutoSyncValue.TabIndex = 7;
      // 
      // LastFetchGroupBox
      // 
      LastFetchGroupBox.Controls.Add(LastFetchListView);
      LastFetchGroupBox.Location = new System.Drawing.Point(12, 132);
      LastFetchGroupBox.Name = "LastFetchGroupBox";
      LastFetchGroupBox.Size = new System.Drawing.Size(460, 220);
      LastFetchGroupBox.TabIndex = 1;
      LastFetchGroupBox.TabStop = false;
      LastFetchGroupBox.Text = "Last fetched";
      // 
      // LastFetchListView
      // 
      LastFetchListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { SourceColumn, LastFetchColumn, AgeColumn });
      LastFetchListView.Dock = System.Windows.Forms.DockStyle.Fill;
      LastFetchListView.FullRowSelect = true;
      LastFetchListView.Name = "LastFetchListView";
      LastFetchListView.TabIndex = 0;
      LastFetchListView.UseCompatibleStateImageBehavior = false;
      LastFetchListView.View = System.Windows.Forms.View.Details;
      SourceColumn.Text = "Source";
      SourceColumn.Width = 240;
      LastFetchColumn.Text = "Last fetch";
      LastFetchColumn.Width = 120;
      AgeColumn.Text = "Age";
      AgeColumn.Width = 70;
      // 
      // OkButton
      // 
      OkButton.Location = new System.Drawing.Point(397, 362);
      OkButton.Name = "OkButton";
      OkButton.Size = new System.Drawing.Size(75, 23);
      OkButton.TabIndex = 2;
      OkButton.Text = "Ok";
      OkButton.UseVisualStyleBackColor = true;
      OkButton.Click += new System.EventHandler(OkButtonClick);
      // 
      // StatsGUI
      // 
      AcceptButton = OkButton;
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      ClientSize = new System.Drawing.Size(484, 396);
      Controls.Add(HistoryGroupBox);
      Controls.Add(LastFetchGroupBox);
      Controls.Add(OkButton);
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "StatsGUI";
      ShowIcon = false;
      ShowInTaskbar = false;
      StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      Text = "Statistics";
      Activated += new System.EventHandler(StatsGUIActivated);
      HistoryGroupBox.ResumeLayout(false);
      HistoryGroupBox.PerformLayout();
      LastFetchGroupBox.ResumeLayout(false);
      ResumeLayout(false);
    }

    private System.Windows.Forms.GroupBox HistoryGroupBox;
    private System.Windows.Forms.Label ListenedCountLabel;
    private System.Windows.Forms.Label ListenedCountValue;
    private System.Windows.Forms.Label OldestListenedLabel;
    private System.Windows.Forms.Label OldestListenedValue;
    private System.Windows.Forms.Label MostRecentListenedLabel;
    private System.Windows.Forms.Label MostRecentListenedValue;
    private System.Windows.Forms.Label LastAutoSyncLabel;
    private System.Windows.Forms.Label LastAutoSyncValue;
    private System.Windows.Forms.GroupBox LastFetchGroupBox;
    private System.Windows.Forms.ListView LastFetchListView;
    private System.Windows.Forms.ColumnHeader SourceColumn;
    private System.Windows.Forms.ColumnHeader LastFetchColumn;
    private System.Windows.Forms.ColumnHeader AgeColumn;
    private System.Windows.Forms.Button OkButton;
  }
}
