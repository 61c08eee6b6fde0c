/*
 * Shows release notes as RTF next to the previous version, and reports a screen view to analytics
 * each time the window is activated.
 */
using System;
using System.Windows.Forms;
using Core.Analytics;
using Screen = Core.Analytics.Screen;

namespace Sollavan
{
  public partial class WhatsNewGUI : Form
  {
    
    public WhatsNewGUI(string whatsNewText, string previousVersion)
    {
      InitializeComponent();
      PreviousVersionLabel.Text = previousVersion;
      WhatsNewTextBox.Rtf = whatsNewText;
    }

    private void OkButton_Click(object sender, EventArgs e)
    {
      Close();
    }

    private void WhatsNewGUI_Activated(object sender, EventArgs e)
    {
      AppClient.ViewScreen(Screen.WhatsNew);
    }
  }
}
