namespace Sollavan
{
  partial class SendAppReportGUI
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null)) components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      EmailAddressLabel = new System.Windows.Forms.Label();
      EmailAddressTextBox = new System.Windows.Forms.TextBox();
      DescriptionLabel = new System.Windows.Forms.Label();
      DescriptionTextBox = new System.Windows.Forms.TextBox();
      SendButton = new System.Windows.Forms.Button();
      CancelReportButton = new System.Windows.Forms.Button();
      SuspendLayout();
      // 
      // EmailAddressLabel
      // 
      EmailAddressLabel.AutoSize = true;
      EmailAddressLabel.Location = new System.Drawing.Point(12, 15);
      EmailAddressLabel.Name = "EmailAddressLabel";
      EmailAddressLabel.Size = new System.Drawing.Size(71, 13);
      EmailAddressLabel.TabIndex = 0;
      EmailAddressLabel.Text = "Your e-mail address";
      // 
      // EmailAddressTextBox
      // 
      EmailAddressTextBox.Location = new System.Drawing.Point(15, 33);
      EmailAddressTextBox.Name = "EmailAddressTextBox";
      EmailAddressTextBox.Size = new System.Drawing.Size(400, 20);
      EmailAddressTextBox.TabIndex = 1;
      // 
      // DescriptionLabel
      // 
      DescriptionLabel.AutoSize = true;
      DescriptionLabel.Location = new System.Drawing.Point(12, 64);
      DescriptionLabel.Name = "DescriptionLabel";
      DescriptionLabel.Size = new System.Drawing.Size(140, 13);
      DescriptionLabel.TabIndex = 2;
      DescriptionLabel.Text = "Describe the problem you had";
      // 
      // DescriptionTextBox
      // 
      DescriptionTextBox.AcceptsReturn = true;
      DescriptionTextBox.Location = new System.Drawing.Point(15, 82);
      DescriptionTextBox.Multiline = true;
      DescriptionTextBox.Name = "DescriptionTextBox";
      DescriptionTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      DescriptionTextBox.Size = new System.Drawing.Size(400, 150);
      DescriptionTextBox.TabIndex = 3;
      // 
      // SendButton
      // 
      SendButton.Location = new System.Drawing.Point(259, 245);
      SendButton.Name = "SendButton";
      SendButton.Size = new System.Drawing.Size(75, 23);
      SendButton.TabIndex = 4;
      SendButton.Text = "Send";
      SendButton.UseVisualStyleBackColor = true;
      SendButton.Click += new System.EventHandler(SendButtonClick);
      // 
      // CancelReportButton
      // 
      CancelReportButton.Location = new System.Drawing.Point(340, 245);
      CancelReportButton.Name = "CancelReportButton";
      CancelReportButton.Size = new System.Drawing.Size(75, 23);
      CancelReportButton.TabIndex = 5;
      CancelReportButton.Text = "Cancel";
      CancelReportButton.UseVisualStyleBackColor = true;
      CancelReportButton.Click += new System.EventHandler(CancelReportButtonClick);
      // 
      // SendAppReportGUI
      // 
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      ClientSize = new System.Drawing.Size(430, 280);
      Controls.Add(EmailAddressLabel);
      Controls.Add(EmailAddressTextBox);
      Controls.Add(DescriptionLabel);
      Controls.Add(DescriptionTextBox);
      Controls.Add(SendButton);
      Controls.Add(CancelReportButton);
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "SendAppReportGUI";
      ShowIcon = false;
      ShowInTaskbar = false;
      StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      Text = "Send Application Report";
      FormClosing += new System.Windows.Forms.FormClosingEventHandler(SendAppReportGUIFormClosing);
      ResumeLayout(false);
      PerformLayout();
    }

    private System.Windows.Forms.Label EmailAddressLabel;
    private System.Windows.Forms.TextBox EmailAddressTextBox;
    private System.Windows.Forms.Label DescriptionLabel;
    private System.Windows.Forms.TextBox DescriptionTextBox;
    private System.Windows.Forms.Button SendButton;
    private System.Windows.Forms.Button CancelReportButton;
  }
}
