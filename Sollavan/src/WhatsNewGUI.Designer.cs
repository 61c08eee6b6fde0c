namespace Sollavan
{
  partial class WhatsNewGUI
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null)) components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.OkButton = new System.Windows.Forms.Button();
      this.WhatsNewTextBox = new System.Windows.Forms.RichTextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.PreviousVersionLabel = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // OkButton
      // 
      this.OkButton.Location = new System.Drawing.Point(451, 323);
      this.OkButton.Margin = new System.Windows.Forms.Padding(2);
      this.OkButton.Name = "OkButton";
      this.OkButton.Size = new System.Drawing.Size(56, 38);
      this.OkButton.TabIndex = 0;
      this.OkButton.Text = "Ok";
      this.OkButton.UseVisualStyleBackColor = true;
      this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
      // 
      // WhatsNewTextBox
      // 
      this.WhatsNewTextBox.Location = new System.Drawing.Point(21, 19);
      this.WhatsNewTextBox.Margin = new System.Windows.Forms.Padding(2);
      this.WhatsNewTextBox.Name = "WhatsNewTextBox";
      this.WhatsNewTextBox.ReadOnly = true;
      this.WhatsNewTextBox.Size = new System.Drawing.Size(476, 287);
      this.WhatsNewTextBox.TabIndex = 1;
      this.WhatsNewTextBox.Text = "";
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(39, 330);
      this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(88, 13);
      this.label1.TabIndex = 2;
      this.label1.Text = "Previous version:";
      // 
      // PreviousVersionLabel
      // 
      this.PreviousVersionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.PreviousVersionLabel.Location = new System.Drawing.Point(131, 330);
      this.PreviousVersionLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this.PreviousVersionLabel.Name = "PreviousVersionLabel";
      this.PreviousVersionLabel.Size = new System.Drawing.Size(75, 19);
      this.PreviousVersionLabel.TabIndex = 3;
      this.PreviousVersionLabel.Text = "?";
      // 
      // WhatsNewGUI
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(516, 371);
      this.Controls.Add(this.PreviousVersionLabel);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.WhatsNewTextBox);
      this.Controls.Add(this.OkButton);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Margin = new System.Windows.Forms.Padding(2);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "WhatsNewGUI";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "What\'s New";
      this.Activated += new System.EventHandler(this.WhatsNewGUI_Activated);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.Button OkButton;
    private System.Windows.Forms.RichTextBox WhatsNewTextBox;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label PreviousVersionLabel;
  }
}
