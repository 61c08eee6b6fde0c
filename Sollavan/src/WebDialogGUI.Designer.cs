namespace Sollavan
{
  partial class WebDialogGUI
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null)) components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      Browser = new Sollavan.ExtendedWebBrowser();
      SuspendLayout();
      // 
      // Browser
      // 
      Browser.Dock = System.Windows.Forms.DockStyle.Fill;
      Browser.Location = new System.Drawing.Point(0, 0);
      Browser.MinimumSize = new System.Drawing.Size(20, 20);
      Browser.Name = "Browser";
      Browser.Size = new System.Drawing.Size(640, 520);
      Browser.TabIndex = 0;
      Browser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(BrowserDocumentCompleted);
      Browser.WindowClosing += new Sollavan.ExtendedWebBrowser.WindowClosingEventHandler(BrowserWindowClosing);
      // 
      // WebDialogGUI
      // 
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      ClientSize = new System.Drawing.Size(640, 520);
      Controls.Add(Browser);
      MinimizeBox = false;
      Name = "WebDialogGUI";
      ShowIcon = false;
      ShowInTaskbar = false;
      StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      Shown += new System.EventHandler(WebDialogGUIShown);
      FormClosed += new System.Windows.Forms.FormClosedEventHandler(WebDialogGUIFormClosed);
      ResumeLayout(false);
    }

    private Sollavan.ExtendedWebBrowser Browser;
  }
}
