namespace Sollavan
{
  partial class SettingsGUI
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null)) components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      PlayerGroupBox = new System.Windows.Forms.GroupBox();
      PlayerSkipPercentLabel = new System.Windows.Forms.Label();
      PlayerSkipPercentUpDown = new System.Windows.Forms.NumericUpDown();
      SkipSameArtistCheckBox = new System.Windows.Forms.CheckBox();
      SkipMixesCheckBox = new System.Windows.Forms.CheckBox();
      DontStreamCheckBox = new System.Windows.Forms.CheckBox();
      WarnOnStreamingCheckBox = new System.Windows.Forms.CheckBox();
      ShowPlaybackErrorsCheckBox = new System.Windows.Forms.CheckBox();
      FastPreviewGroupBox = new System.Windows.Forms.GroupBox();
      FastPreviewSecondsLabel = new System.Windows.Forms.Label();
      FastPreviewSecondsUpDown = new System.Windows.Forms.NumericUpDown();
      FastPreviewSkipPercentLabel = new System.Windows.Forms.Label();
      FastPreviewSkipPercentUpDown = new System.Windows.Forms.NumericUpDown();
      MusicFormatGroupBox = new System.Windows.Forms.GroupBox();
      MusicFormatLabel = new System.Windows.Forms.Label();
      MusicFormatComboBox = new System.Windows.Forms.ComboBox();
      InternationalGroupBox = new System.Windows.Forms.GroupBox();
      CountryLabel = new System.Windows.Forms.Label();
      CountryComboBox = new System.Windows.Forms.ComboBox();
      CurrencyLabel = new System.Windows.Forms.Label();
      CurrencyComboBox = new System.Windows.Forms.ComboBox();
      TaggingGroupBox = new System.Windows.Forms.GroupBox();
      DeleteOriginalCheckBox = new System.Windows.Forms.CheckBox();
      RemoveFromShortlistCheckBox = new System.Windows.Forms.CheckBox();
      MoveFileLocationLabel = new System.Windows.Forms.Label();
      MoveFileLocationTextBox = new System.Windows.Forms.TextBox();
      BrowseMoveLocationButton = new System.Windows.Forms.Button();
      MoveFileFolderDialog = new System.Windows.Forms.FolderBrowserDialog();
      OkButton = new System.Windows.Forms.Button();
      CancelSettingsButton = new System.Windows.Forms.Button();
      PlayerGroupBox.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(PlayerSkipPercentUpDown)).BeginInit();
      FastPreviewGroupBox.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(FastPreviewSecondsUpDown)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(FastPreviewSkipPercentUpDown)).BeginInit();
      MusicFormatGroupBox.SuspendLayout();
      InternationalGroupBox.SuspendLayout();
      TaggingGroupBox.SuspendLayout();
      SuspendLayout();
      // 
      // PlayerGroupBox
      // 
      PlayerGroupBox.Controls.Add(PlayerSkipPercentLabel);
      PlayerGroupBox.Controls.Add(PlayerSkipPercentUpDown);
      PlayerGroupBox.Controls.Add(SkipSameArtistCheckBox);
      PlayerGroupBox.Controls.Add(SkipMixesCheckBox);
      PlayerGroupBox.Controls.Add(DontStreamCheckBox);
      PlayerGroupBox.Controls.Add(WarnOnStreamingCheckBox);
      PlayerGroupBox.Controls.Add(ShowPlaybackErrorsCheckBox);
      PlayerGroupBox.Location = new System.Drawing.Point(12, 12);
      PlayerGroupBox.Name = "PlayerGroupBox";
      PlayerGroupBox.Size = new System.Drawing.Size(436, 166);
      PlayerGroupBox.TabIndex = 0;
      PlayerGroupBox.TabStop = false;
      PlayerGroupBox.Text = "Player";
      // 
      // PlayerSkipPercentLabel
      // 
      PlayerSkipPercentLabel.AutoSize = true;
      PlayerSkipPercentLabel.Location = new System.Drawing.Point(12, 24);
      PlayerSkipPercentLabel.Name = "PlayerSkipPercentLabel";
      PlayerSkipPercentLabel.Text = "Skip button moves on by (% of the track)";
      // 
      // PlayerSkipPercentUpDown
      // 
      PlayerSkipPercentUpDown.Location = new System.Drawing.Point(340, 21);
      PlayerSkipPercentUpDown.Minimum = new decimal(new int[] { 10, 0, 0, 0 });
      PlayerSkipPercentUpDown.Maximum = new decimal(new int[] { 90, 0, 0, 0 });
      PlayerSkipPercentUpDown.Name = "PlayerSkipPercentUpDown";
      PlayerSkipPercentUpDown.Size = new System.Drawing.Size(80, 20);
      PlayerSkipPercentUpDown.TabIndex = 0;
      // 
      // SkipSameArtistCheckBox
      // 
      SkipSameArtistCheckBox.AutoSize = true;
      SkipSameArtistCheckBox.Location = new System.Drawing.Point(15, 50);
      SkipSameArtistCheckBox.Name = "SkipSameArtistCheckBox";
      SkipSameArtistCheckBox.TabIndex = 1;
      SkipSameArtistCheckBox.Text = "Skip tracks by the same artist as the track before";
      // 
      // SkipMixesCheckBox
      // 
      SkipMixesCheckBox.AutoSize = true;
      SkipMixesCheckBox.Location = new System.Drawing.Point(15, 72);
      SkipMixesCheckBox.Name = "SkipMixesCheckBox";
      SkipMixesCheckBox.TabIndex = 2;
      SkipMixesCheckBox.Text = "Skip other mixes of the same track";
      // 
      // DontStreamCheckBox
      // 
      DontStreamCheckBox.AutoSize = true;
      DontStreamCheckBox.Location = new System.Drawing.Point(15, 94);
      DontStreamCheckBox.Name = "DontStreamCheckBox";
      DontStreamCheckBox.TabIndex = 3;
      DontStreamCheckBox.Text = "Only play previews loaded for offline listening";
      // 
      // WarnOnStreamingCheckBox
      // 
      WarnOnStreamingCheckBox.AutoSize = true;
      WarnOnStreamingCheckBox.Location = new System.Drawing.Point(15, 116);
      WarnOnStreamingCheckBox.Name = "WarnOnStreamingCheckBox";
      WarnOnStreamingCheckBox.TabIndex = 4;
      WarnOnStreamingCheckBox.Text = "Tell me when a preview plays from the internet";
      // 
      // ShowPlaybackErrorsCheckBox
      // 
      ShowPlaybackErrorsCheckBox.AutoSize = true;
      ShowPlaybackErrorsCheckBox.Location = new System.Drawing.Point(15, 138);
      ShowPlaybackErrorsCheckBox.Name = "ShowPlaybackErrorsCheckBox";
      ShowPlaybackErrorsCheckBox.TabIndex = 5;
      ShowPlaybackErrorsCheckBox.Text = "Show a message when a preview fails to play";
      // 
      // FastPreviewGroupBox
      // 
      FastPreviewGroupBox.Controls.Add(FastPreviewSecondsLabel);
      FastPreviewGroupBox.Controls.Add(FastPreviewSecondsUpDown);
      FastPreviewGroupBox.Controls.Add(FastPreviewSkipPercentLabel);
      FastPreviewGroupBox.Controls.Add(FastPreviewSkipPercentUpDown);
      FastPreviewGroupBox.Location = new System.Drawing.Point(12, 184);
      FastPreviewGroupBox.Name = "FastPreviewGroupBox";
      FastPreviewGroupBox.Size = new System.Drawing.Size(436, 78);
      FastPreviewGroupBox.TabIndex = 1;
      FastPreviewGroupBox.TabStop = false;
      FastPreviewGroupBox.Text = "Fast Listen";
      // 
      // FastPreviewSecondsLabel
      // 
      FastPreviewSecondsLabel.AutoSize = true;
      FastPreviewSecondsLabel.Location = new System.Drawing.Point(12, 24);
      FastPreviewSecondsLabel.Name = "FastPreviewSecondsLabel";
      FastPreviewSecondsLabel.Text = "Seconds each track plays";
      // 
      // FastPreviewSecondsUpDown
      // 
      FastPreviewSecondsUpDown.Location = new System.Drawing.Point(340, 21);
      FastPreviewSecondsUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
      FastPreviewSecondsUpDown.Maximum = new decimal(new int[] { 300, 0, 0, 0 });
      FastPreviewSecondsUpDown.Name = "FastPreviewSecondsUpDown";
      FastPreviewSecondsUpDown.Size = new System.Drawing.Size(80, 20);
      FastPreviewSecondsUpDown.TabIndex = 0;
      // 
      // FastPreviewSkipPercentLabel
      // 
      FastPreviewSkipPercentLabel.AutoSize = true;
      FastPreviewSkipPercentLabel.Location = new System.Drawing.Point(12, 50);
      FastPreviewSkipPercentLabel.Name = "FastPreviewSkipPercentLabel";
      FastPreviewSkipPercentLabel.Text = "Start each track this far in (%)";
      // 
      // FastPreviewSkipPercentUpDown
      // 
      FastPreviewSkipPercentUpDown.Location = new System.Drawing.Point(340, 47);
      FastPreviewSkipPercentUpDown.Maximum = new decimal(new int[] { 90, 0, 0, 0 });
      FastPreviewSkipPercentUpDown.Name = "FastPreviewSkipPercentUpDown";
      FastPreviewSkipPercentUpDown.Size = new System.Drawing.Size(80, 20);
      FastPreviewSkipPercentUpDown.TabIndex = 1;
      // 
      // MusicFormatGroupBox
      // 
      MusicFormatGroupBox.Controls.Add(MusicFormatLabel);
      MusicFormatGroupBox.Controls.Add(MusicFormatComboBox);
      MusicFormatGroupBox.Location = new System.Drawing.Point(12, 268);
      MusicFormatGroupBox.Name = "MusicFormatGroupBox";
      MusicFormatGroupBox.Size = new System.Drawing.Size(436, 52);
      MusicFormatGroupBox.TabIndex = 2;
      MusicFormatGroupBox.TabStop = false;
      MusicFormatGroupBox.Text = "Music format";
      // 
      // MusicFormatLabel
      // 
      MusicFormatLabel.AutoSize = true;
      MusicFormatLabel.Location = new System.Drawing.Point(12, 23);
      MusicFormatLabel.Name = "MusicFormatLabel";
      MusicFormatLabel.Text = "Format to buy in";
      // 
      // MusicFormatComboBox
      // 
      MusicFormatComboBox.DisplayMember = "Key";
      MusicFormatComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      MusicFormatComboBox.Location = new System.Drawing.Point(180, 20);
      MusicFormatComboBox.Name = "MusicFormatComboBox";
      MusicFormatComboBox.Size = new System.Drawing.Size(240, 21);
      MusicFormatComboBox.TabIndex = 0;
      // 
      // InternationalGroupBox
      // 
      InternationalGroupBox.Controls.Add(CountryLabel);
      InternationalGroupBox.Controls.Add(CountryComboBox);
      InternationalGroupBox.Controls.Add(CurrencyLabel);
      InternationalGroupBox.Controls.Add(CurrencyComboBox);
      InternationalGroupBox.Location = new System.Drawing.Point(12, 326);
      InternationalGroupBox.Name = "InternationalGroupBox";
      InternationalGroupBox.Size = new System.Drawing.Size(436, 78);
      InternationalGroupBox.TabIndex = 3;
      InternationalGroupBox.TabStop = false;
      InternationalGroupBox.Text = "International";
      // 
      // CountryLabel
      // 
      CountryLabel.AutoSize = true;
      CountryLabel.Location = new System.Drawing.Point(12, 23);
      CountryLabel.Name = "CountryLabel";
      CountryLabel.Text = "Country";
      // 
      // CountryComboBox
      // 
      CountryComboBox.DisplayMember = "Name";
      CountryComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      CountryComboBox.Location = new System.Drawing.Point(180, 20);
      CountryComboBox.Name = "CountryComboBox";
      CountryComboBox.Size = new System.Drawing.Size(240, 21);
      CountryComboBox.TabIndex = 0;
      // 
      // CurrencyLabel
      // 
      CurrencyLabel.AutoSize = true;
      CurrencyLabel.Location = new System.Drawing.Point(12, 50);
      CurrencyLabel.Name = "CurrencyLabel";
      CurrencyLabel.Text = "Show prices in";
      // 
      // CurrencyComboBox
      // 
      CurrencyComboBox.DisplayMember = "Name";
      CurrencyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      CurrencyComboBox.Location = new System.Drawing.Point(180, 47);
      CurrencyComboBox.Name = "CurrencyComboBox";
      CurrencyComboBox.Size = new System.Drawing.Size(240, 21);
      CurrencyComboBox.TabIndex = 1;
      // 
      // TaggingGroupBox
      // 
      TaggingGroupBox.Controls.Add(DeleteOriginalCheckBox);
      TaggingGroupBox.Controls.Add(RemoveFromShortlistCheckBox);
      TaggingGroupBox.Controls.Add(MoveFileLocationLabel);
      TaggingGroupBox.Controls.Add(MoveFileLocationTextBox);
      TaggingGroupBox.Controls.Add(BrowseMoveLocationButton);
      TaggingGroupBox.Location = new System.Drawing.Point(12, 410);
      TaggingGroupBox.Name = "TaggingGroupBox";
      TaggingGroupBox.Size = new System.Drawing.Size(436, 100);
      TaggingGroupBox.TabIndex = 4;
      TaggingGroupBox.TabStop = false;
      TaggingGroupBox.Text = "Tagging";
      // 
      // DeleteOriginalCheckBox
      // 
      DeleteOriginalCheckBox.AutoSize = true;
      DeleteOriginalCheckBox.Location = new System.Drawing.Point(15, 22);
      DeleteOriginalCheckBox.Name = "DeleteOriginalCheckBox";
      DeleteOriginalCheckBox.TabIndex = 0;
      DeleteOriginalCheckBox.Text = "Delete the WAV file once it is converted to AIFF";
      // 
      // RemoveFromShortlistCheckBox
      // 
      RemoveFromShortlistCheckBox.AutoSize = true;
      RemoveFromShortlistCheckBox.Location = new System.Drawing.Point(15, 44);
      RemoveFromShortlistCheckBox.Name = "RemoveFromShortlistCheckBox";
      RemoveFromShortlistCheckBox.TabIndex = 1;
      RemoveFromShortlistCheckBox.Text = "Remove the track from the Shortlist once it is tagged";
      // 
      // MoveFileLocationLabel
      // 
      MoveFileLocationLabel.AutoSize = true;
      MoveFileLocationLabel.Location = new System.Drawing.Point(12, 71);
      MoveFileLocationLabel.Name = "MoveFileLocationLabel";
      MoveFileLocationLabel.Text = "Move tagged files to";
      // 
      // MoveFileLocationTextBox
      // 
      MoveFileLocationTextBox.Location = new System.Drawing.Point(130, 68);
      MoveFileLocationTextBox.Name = "MoveFileLocationTextBox";
      MoveFileLocationTextBox.Size = new System.Drawing.Size(250, 20);
      MoveFileLocationTextBox.TabIndex = 2;
      // 
      // BrowseMoveLocationButton
      // 
      BrowseMoveLocationButton.Location = new System.Drawing.Point(386, 67);
      BrowseMoveLocationButton.Name = "BrowseMoveLocationButton";
      BrowseMoveLocationButton.Size = new System.Drawing.Size(34, 22);
      BrowseMoveLocationButton.TabIndex = 3;
      BrowseMoveLocationButton.Text = "..";
      BrowseMoveLocationButton.UseVisualStyleBackColor = true;
      BrowseMoveLocationButton.Click += new System.EventHandler(BrowseMoveLocationButtonClick);
      // 
      // MoveFileFolderDialog
      // 
      MoveFileFolderDialog.Description = "Choose the folder tagged files are moved to";
      // 
      // OkButton
      // 
      OkButton.Location = new System.Drawing.Point(292, 522);
      OkButton.Name = "OkButton";
      OkButton.Size = new System.Drawing.Size(75, 23);
      OkButton.TabIndex = 5;
      OkButton.Text = "Ok";
      OkButton.UseVisualStyleBackColor = true;
      OkButton.Click += new System.EventHandler(OkButtonClick);
      // 
      // CancelSettingsButton
      // 
      CancelSettingsButton.Location = new System.Drawing.Point(373, 522);
      CancelSettingsButton.Name = "CancelSettingsButton";
      CancelSettingsButton.Size = new System.Drawing.Size(75, 23);
      CancelSettingsButton.TabIndex = 6;
      CancelSettingsButton.Text = "Cancel";
      CancelSettingsButton.UseVisualStyleBackColor = true;
      CancelSettingsButton.Click += new System.EventHandler(CancelSettingsButtonClick);
      // 
      // SettingsGUI
      // 
      AcceptButton = OkButton;
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      CancelButton = CancelSettingsButton;
      ClientSize = new System.Drawing.Size(460, 557);
      Controls.Add(PlayerGroupBox);
      Controls.Add(FastPreviewGroupBox);
      Controls.Add(MusicFormatGroupBox);
      Controls.Add(InternationalGroupBox);
      Controls.Add(TaggingGroupBox);
      Controls.Add(OkButton);
      Controls.Add(CancelSettingsButton);
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "SettingsGUI";
      ShowIcon = false;
      ShowInTaskbar = false;
      StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      Text = "General Settings";
      Activated += new System.EventHandler(SettingsGUIActivated);
      PlayerGroupBox.ResumeLayout(false);
      PlayerGroupBox.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(PlayerSkipPercentUpDown)).EndInit();
      FastPreviewGroupBox.ResumeLayout(false);
      FastPreviewGroupBox.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(FastPreviewSecondsUpDown)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(FastPreviewSkipPercentUpDown)).EndInit();
      MusicFormatGroupBox.ResumeLayout(false);
      MusicFormatGroupBox.PerformLayout();
      InternationalGroupBox.ResumeLayout(false);
      InternationalGroupBox.PerformLayout();
      TaggingGroupBox.ResumeLayout(false);
      TaggingGroupBox.PerformLayout();
      ResumeLayout(false);
    }

    private System.Windows.Forms.GroupBox PlayerGroupBox;
    private System.Windows.Forms.Label PlayerSkipPercentLabel;
    private System.Windows.Forms.NumericUpDown PlayerSkipPercentUpDown;
    private System.Windows.Forms.CheckBox SkipSameArtistCheckBox;
    private System.Windows.Forms.CheckBox SkipMixesCheckBox;
    private System.Windows.Forms.CheckBox DontStreamCheckBox;
    private System.Windows.Forms.CheckBox WarnOnStreamingCheckBox;
    private System.Windows.Forms.CheckBox ShowPlaybackErrorsCheckBox;
    private System.Windows.Forms.GroupBox FastPreviewGroupBox;
    private System.Windows.Forms.Label FastPreviewSecondsLabel;
    private System.Windows.Forms.NumericUpDown FastPreviewSecondsUpDown;
    private System.Windows.Forms.Label FastPreviewSkipPercentLabel;
    private System.Windows.Forms.NumericUpDown FastPreviewSkipPercentUpDown;
    private System.Windows.Forms.GroupBox MusicFormatGroupBox;
    private System.Windows.Forms.Label MusicFormatLabel;
    private System.Windows.Forms.ComboBox MusicFormatComboBox;
    private System.Windows.Forms.GroupBox InternationalGroupBox;
    private System.Windows.Forms.Label CountryLabel;
    private System.Windows.Forms.ComboBox CountryComboBox;
    private System.Windows.Forms.Label CurrencyLabel;
    private System.Windows.Forms.ComboBox CurrencyComboBox;
    private System.Windows.Forms.GroupBox TaggingGroupBox;
    private System.Windows.Forms.CheckBox DeleteOriginalCheckBox;
    private System.Windows.Forms.CheckBox RemoveFromShortlistCheckBox;
    private System.Windows.Forms.Label MoveFileLocationLabel;
    private System.Windows.Forms.TextBox MoveFileLocationTextBox;
    private System.Windows.Forms.Button BrowseMoveLocationButton;
    private System.Windows.Forms.FolderBrowserDialog MoveFileFolderDialog;
    private System.Windows.Forms.Button OkButton;
    private System.Windows.Forms.Button CancelSettingsButton;
  }
}
