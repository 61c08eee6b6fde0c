namespace Sollavan
{
  partial class SearchGUI
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null)) components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      ArtistLabel = new System.Windows.Forms.Label();
      ArtistTextBox = new System.Windows.Forms.TextBox();
      TitleLabel = new System.Windows.Forms.Label();
      TitleTextBox = new System.Windows.Forms.TextBox();
      PublishingLabelLabel = new System.Windows.Forms.Label();
      PublishingLabelTextBox = new System.Windows.Forms.TextBox();
      SourcesLabel = new System.Windows.Forms.Label();
      SearchSourcesTextBox = new System.Windows.Forms.TextBox();
      SearchButton = new System.Windows.Forms.Button();
      CancelSearchButton = new System.Windows.Forms.Button();
      SuspendLayout();
      // 
      // ArtistLabel
      // 
      ArtistLabel.AutoSize = true;
      ArtistLabel.Location = new System.Drawing.Point(12, 15);
      ArtistLabel.Name = "ArtistLabel";
      ArtistLabel.Size = new System.Drawing.Size(30, 13);
      ArtistLabel.TabIndex = 0;
      ArtistLabel.Text = "Artist";
      // 
      // ArtistTextBox
      // 
      ArtistTextBox.Location = new System.Drawing.Point(110, 12);
      ArtistTextBox.Name = "ArtistTextBox";
      ArtistTextBox.Size = new System.Drawing.Size(260, 20);
      ArtistTextBox.TabIndex = 1;
      // 
      // TitleLabel
      // 
      TitleLabel.AutoSize = true;
      TitleLabel.Location = new System.Drawing.Point(12, 44);
      TitleLabel.Name = "TitleLabel";
      TitleLabel.Size = new System.Drawing.Size(27, 13);
      TitleLabel.TabIndex = 2;
      TitleLabel.Text = "Title";
      // 
      // TitleTextBox
      // 
      TitleTextBox.Location = new System.Drawing.Point(110, 41);
      TitleTextBox.Name = "TitleTextBox";
      TitleTextBox.Size = new System.Drawing.Size(260, 20);
      TitleTextBox.TabIndex = 3;
      // 
      // PublishingLabelLabel
      // 
      PublishingLabelLabel.AutoSize = true;
      PublishingLabelLabel.Location = new System.Drawing.Point(12, 73);
      PublishingLabelLabel.Name = "PublishingLabelLabel";
      PublishingLabelLabel.Size = new System.Drawing.Size(84, 13);
      PublishingLabelLabel.TabIndex = 4;
      PublishingLabelLabel.Text = "Publishing label";
      // 
      // PublishingLabelTextBox
      // 
      PublishingLabelTextBox.Location = new System.Drawing.Point(110, 70);
      PublishingLabelTextBox.Name = "PublishingLabelTextBox";
      PublishingLabelTextBox.Size = new System.Drawing.Size(260, 20);
      PublishingLabelTextBox.TabIndex = 5;
      // 
      // SourcesLabel
      // 
      SourcesLabel.AutoSize = true;
      SourcesLabel.Location = new System.Drawing.Point(12, 102);
      SourcesLabel.Name = "SourcesLabel";
      SourcesLabel.Size = new System.Drawing.Size(85, 13);
      SourcesLabel.TabIndex = 6;
      SourcesLabel.Text = "Sources to search";
      // 
      // SearchSourcesTextBox
      // 
      SearchSourcesTextBox.Location = new System.Drawing.Point(110, 99);
      SearchSourcesTextBox.Multiline = true;
      SearchSourcesTextBox.Name = "SearchSourcesTextBox";
      SearchSourcesTextBox.ReadOnly = true;
      SearchSourcesTextBox.Size = new System.Drawing.Size(260, 48);
      SearchSourcesTextBox.TabIndex = 7;
      SearchSourcesTextBox.TabStop = false;
      // 
      // SearchButton
      // 
      SearchButton.Location = new System.Drawing.Point(214, 160);
      SearchButton.Name = "SearchButton";
      SearchButton.Size = new System.Drawing.Size(75, 23);
      SearchButton.TabIndex = 8;
      SearchButton.Text = "Search";
      SearchButton.UseVisualStyleBackColor = true;
      SearchButton.Click += new System.EventHandler(SearchButtonClick);
      // 
      // CancelSearchButton
      // 
      CancelSearchButton.Location = new System.Drawing.Point(295, 160);
      CancelSearchButton.Name = "CancelSearchButton";
      CancelSearchButton.Size = new System.Drawing.Size(75, 23);
      CancelSearchButton.TabIndex = 9;
      CancelSearchButton.Text = "Cancel";
      CancelSearchButton.UseVisualStyleBackColor = true;
      CancelSearchButton.Click += new System.EventHandler(CancelSearchButtonClick);
      // 
      // SearchGUI
      // 
      AcceptButton = SearchButton;
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      CancelButton = CancelSearchButton;
      ClientSize = new System.Drawing.Size(384, 195);
      Controls.Add(ArtistLabel);
      Controls.Add(ArtistTextBox);
      Controls.Add(TitleLabel);
      Controls.Add(TitleTextBox);
      Controls.Add(PublishingLabelLabel);
      Controls.Add(PublishingLabelTextBox);
      Controls.Add(SourcesLabel);
      Controls.Add(SearchSourcesTextBox);
      Controls.Add(SearchButton);
      Controls.Add(CancelSearchButton);
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "SearchGUI";
      ShowIcon = false;
      ShowInTaskbar = false;
      StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      Text = "Search";
      Activated += new System.EventHandler(SearchGUIActivated);
      ResumeLayout(false);
      PerformLayout();
    }

    private System.Windows.Forms.Label ArtistLabel;
    private System.Windows.Forms.TextBox ArtistTextBox;
    private System.Windows.Forms.Label TitleLabel;
    private System.Windows.Forms.TextBox TitleTextBox;
    private System.Windows.Forms.Label PublishingLabelLabel;
    private System.Windows.Forms.TextBox PublishingLabelTextBox;
    private System.Windows.Forms.Label SourcesLabel;
    private System.Windows.Forms.TextBox SearchSourcesTextBox;
    private System.Windows.Forms.Button SearchButton;
    private System.Windows.Forms.Button CancelSearchButton;
  }
}
