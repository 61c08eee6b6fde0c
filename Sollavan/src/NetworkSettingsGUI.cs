/*
 * Loads the proxy settings from ApplicationLogic into the form, lets the user edit them, and
 * writes them back only when Ok is pressed with something changed. The checkbox decides, through
 * UpdateControls, whether the three text fields can be edited. Cancel closes without touching the
 * settings, and each activation reports the screen to AppClient.
 */
using System;
using System.Windows.Forms;
using APICommon.Common;
using Core;
using Core.Analytics;
using Screen = Core.Analytics.Screen;

namespace Sollavan
{
  /// <summary>
  /// Edits the proxy settings that ApplicationLogic.SetupProxy reads. The opener applies them when
  /// NetworkSettingsChanged is set.
  /// </summary>
  public partial class NetworkSettingsGUI : Form
  {
    private readonly ApplicationLogic _applicationController;

    public bool NetworkSettingsChanged { get; private set; }

    public NetworkSettingsGUI(ApplicationLogic applicationController)
    {
      _applicationController = applicationController;
      // The controls exist only after InitializeComponent, so the settings are copied in after it.
      InitializeComponent();
      DLL_Settings settings = _applicationController.GetApplicationSettings();
      UseProxyCheckBox.Checked = settings.UseProxy;
      ProxyAddressTextBox.Text = settings.ProxyAddress;
      ProxyUsernameTextBox.Text = settings.ProxyUsername;
      ProxyPasswordTextBox.Text = settings.ProxyPassword;
      // Setting Checked to false raises no CheckedChanged, because the box already starts
      // unchecked, so this call is what disables the fields for a stored UseProxy of false.
      UpdateControls();
    }

    private void UseProxyCheckBoxCheckedChanged(object sender, EventArgs e)
    {
      UpdateControls();
    }

    private void UpdateControls()
    {
      ProxyAddressTextBox.Enabled = UseProxyCheckBox.Checked;
      ProxyUsernameTextBox.Enabled = UseProxyCheckBox.Checked;
      ProxyPasswordTextBox.Enabled = UseProxyCheckBox.Checked;
    }

    private void OkButtonClick(object sender, EventArgs e)
    {
      // Only the address is trimmed; the username and password are stored and compared exactly as
      // typed.
      string address = ProxyAddressTextBox.Text.Trim();
      // An address of "   " trims to "" and is refused only while the proxy is on; the form stays
      // open for a correction.
      if (UseProxyCheckBox.Checked && address.Length == 0)
      {
        GUIHelper.ShowMessage("Proxy", "Please enter the address of the proxy server", MessageType.Exclamation, MessageButtons.Ok);
        return;
      }

      DLL_Settings settings = _applicationController.GetApplicationSettings();
      // The trimmed address is compared, so a stored "host:8080" against a typed " host:8080 "
      // counts as unchanged and nothing is saved.
      if (settings.UseProxy != UseProxyCheckBox.Checked || settings.ProxyAddress != address
          || settings.ProxyUsername != ProxyUsernameTextBox.Text || settings.ProxyPassword != ProxyPasswordTextBox.Text)
      {
        settings.UseProxy = UseProxyCheckBox.Checked;
        settings.ProxyAddress = address;
        settings.ProxyUsername = ProxyUsernameTextBox.Text;
        settings.ProxyPassword = ProxyPasswordTextBox.Text;
        _applicationController.SaveApplicationSettings();
        // This stays false when nothing differed, so the opener skips reapplying.
        NetworkSettingsChanged = true;
      }
      Close();
    }

    private void CancelSettingsButtonClick(object sender, EventArgs e)
    {
      Close();
    }

    private void NetworkSettingsGUIActivated(object sender, EventArgs e)
    {
      AppClient.ViewScreen(Screen.NetworkSettings);
    }
  }
}
