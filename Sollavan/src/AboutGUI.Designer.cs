namespace Sollavan
{
  partial class AboutGUI
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null)) components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      LogoPictureBox = new System.Windows.Forms.PictureBox();
      NameLabel = new System.Windows.Forms.Label();
      VersionLabel = new System.Windows.Forms.Label();
      DetailsTextBox = new System.Windows.Forms.TextBox();
      OkButton = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(LogoPictureBox)).BeginInit();
      SuspendLayout();
      // 
      // LogoPictureBox
      // 
      LogoPictureBox.Image = global::Sollavan.Properties.Resources.logo_withouttext_128x128;
      LogoPictureBox.Location = new System.Drawing.Point(12, 12);
      LogoPictureBox.Name = "LogoPictureBox";
      LogoPictureBox.Size = new System.Drawing.Size(128, 128);
      LogoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
      LogoPictureBox.TabIndex = 0;
      LogoPictureBox.TabStop = false;
      // 
      // NameLabel
      // 
      NameLabel.AutoSize = true;
      NameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Bold);
      NameLabel.Location = new System.Drawing.Point(156, 20);
      NameLabel.Name = "NameLabel";
      NameLabel.Size = new System.Drawing.Size(103, 26);
      NameLabel.TabIndex = 1;
      NameLabel.Text = "Sollavan";
      // 
      // VersionLabel
      // 
      VersionLabel.AutoSize = true;
      VersionLabel.Location = new System.Drawing.Point(158, 56);
      VersionLabel.Name = "VersionLabel";
      VersionLabel.Size = new System.Drawing.Size(42, 13);
      VersionLabel.TabIndex = 2;
      // 
      // DetailsTextBox
      // 
      DetailsTextBox.Location = new System.Drawing.Point(12, 152);
      DetailsTextBox.Multiline = true;
      DetailsTextBox.Name = "DetailsTextBox";
      DetailsTextBox.ReadOnly = true;
      DetailsTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      DetailsTextBox.Size = new System.Drawing.Size(376, 120);
      DetailsTextBox.TabIndex = 3;
      DetailsTextBox.TabStop = false;
      // 
      // OkButton
      // 
      OkButton.Location = new System.Drawing.Point(313, 284);
      OkButton.Name = "OkButton";
      OkButton.Size = new System.Drawing.Size(75, 23);
      OkButton.TabIndex = 4;
      OkButton.Text = "Ok";
      OkButton.UseVisualStyleBackColor = true;
      OkButton.Click += new System.EventHandler(OkButtonClick);
      // 
      // AboutGUI
      // 
      AcceptButton = OkButton;
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      ClientSize = new System.Drawing.Size(400, 319);
      Controls.Add(LogoPictureBox);
      Controls.Add(NameLabel);
      Controls.Add(VersionLabel);
      Controls.Add(DetailsTextBox);
      Controls.Add(OkButton);
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "AboutGUI";
      ShowIcon = false;
      ShowInTaskbar = false;
      StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      Text = "About Sollavan";
      Activated += new System.EventHandler(AboutGUIActivated);
      ((System.ComponentModel.ISupportInitialize)(LogoPictureBox)).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }

    private System.Windows.Forms.PictureBox LogoPictureBox;
    private System.Windows.Forms.Label NameLabel;
    private System.Windows.Forms.Label VersionLabel;
    private System.Windows.Forms.TextBox DetailsTextBox;
    private System.Windows.Forms.Button OkButton;
  }
}
