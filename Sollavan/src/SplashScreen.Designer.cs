namespace Sollavan
{
  partial class SplashScreen
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null)) components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      StatusLabel = new System.Windows.Forms.Label();
      SuspendLayout();
      // 
      // StatusLabel
      // 
      StatusLabel.BackColor = System.Drawing.Color.Transparent;
      StatusLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
      StatusLabel.Location = new System.Drawing.Point(0, 276);
      StatusLabel.Name = "StatusLabel";
      StatusLabel.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
      StatusLabel.Size = new System.Drawing.Size(500, 24);
      StatusLabel.TabIndex = 0;
      StatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // SplashScreen
      // 
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      BackgroundImage = global::Sollavan.Properties.Resources.SplashBackground;
      BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
      ClientSize = new System.Drawing.Size(500, 300);
      Controls.Add(StatusLabel);
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      Name = "SplashScreen";
      ShowIcon = false;
      ShowInTaskbar = false;
      StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      Text = "Sollavan";
      Shown += new System.EventHandler(SplashScreenShown);
      FormClosed += new System.Windows.Forms.FormClosedEventHandler(SplashScreenFormClosed);
      ResumeLayout(false);
    }

    private System.Windows.Forms.Label StatusLabel;
  }
}
