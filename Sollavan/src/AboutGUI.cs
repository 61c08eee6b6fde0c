using System;
using System.Windows.Forms;
using Core;
using Core.Analytics;
using Screen = Core.Analytics.Screen;

namespace Sollavan
{
  public partial class AboutGUI : Form
  {
    public AboutGUI()
    {
      InitializeComponent();
      VersionLabel.Text = "Version " + ApplicationLogic.GetCodeVersion();
      // The details are only collected once an account login has run, so they may still be empty.
      if (!string.IsNullOrEmpty(ApplicationLogic.DetailedVersionInformation))
      {
        DetailsTextBox.Lines = ApplicationLogic.DetailedVersionInformation.Split('\n');
      }
    }

    private void OkButtonClick(object sender, EventArgs e)
    {
      Close();
    }

    private void AboutGUIActivated(object sender, EventArgs e)
    {
      AppClient.ViewScreen(Screen.AboutApp);
    }
  }
}
