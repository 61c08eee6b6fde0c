namespace Sollavan
{
  partial class InAppMessageGUI
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null)) components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      MessageBrowser = new System.Windows.Forms.WebBrowser();
      ButtonsPanel = new System.Windows.Forms.FlowLayoutPanel();
      CloseMessageButton = new System.Windows.Forms.Button();
      ButtonsPanel.SuspendLayout();
      SuspendLayout();
      // 
      // MessageBrowser
      // 
      MessageBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
      MessageBrowser.Location = new System.Drawing.Point(0, 0);
      MessageBrowser.MinimumSize = new System.Drawing.Size(20, 20);
      MessageBrowser.Name = "MessageBrowser";
      MessageBrowser.Size = new System.Drawing.Size(600, 400);
      MessageBrowser.TabIndex = 0;
      // 
      // ButtonsPanel
      // 
      ButtonsPanel.Controls.Add(CloseMessageButton);
      ButtonsPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
      ButtonsPanel.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
      ButtonsPanel.Location = new System.Drawing.Point(0, 400);
      ButtonsPanel.Name = "ButtonsPanel";
      ButtonsPanel.Padding = new System.Windows.Forms.Padding(6);
      ButtonsPanel.Size = new System.Drawing.Size(600, 40);
      ButtonsPanel.TabIndex = 1;
      // 
      // CloseMessageButton
      // 
      CloseMessageButton.Name = "CloseMessageButton";
      CloseMessageButton.Size = new System.Drawing.Size(75, 23);
      CloseMessageButton.TabIndex = 0;
      CloseMessageButton.Text = "Close";
      CloseMessageButton.UseVisualStyleBackColor = true;
      CloseMessageButton.Click += new System.EventHandler(CloseMessageButtonClick);
      // 
      // InAppMessageGUI
      // 
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      CancelButton = CloseMessageButton;
      ClientSize = new System.Drawing.Size(600, 440);
      Controls.Add(MessageBrowser);
      Controls.Add(ButtonsPanel);
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "InAppMessageGUI";
      ShowIcon = false;
      ShowInTaskbar = false;
      StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      Text = "Sollavan";
      Shown += new System.EventHandler(InAppMessageGUIShown);
      FormClosed += new System.Windows.Forms.FormClosedEventHandler(InAppMessageGUIFormClosed);
      ButtonsPanel.ResumeLayout(false);
      ResumeLayout(false);
    }

    private System.Windows.Forms.WebBrowser MessageBrowser;
    private System.Windows.Forms.FlowLayoutPanel ButtonsPanel;
    private System.Windows.Forms.Button CloseMessageButton;
  }
}
