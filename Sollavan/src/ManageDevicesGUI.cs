/*
 * Shows the account's devices in a list and lets the user remove the selected one. Showing the
 * form runs RefreshDevices, which clears the list and, when connected, asks ApplicationLogic for
 * the devices. The reply comes back through the subscribed event handler, which moves to the UI
 * thread, fills the rows and sets the status text. Removal asks for confirmation, passes the ID
 * kept in the row's Tag to RemoveDeviceFromAccount, and reloads the list on success.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using APICommon.Devices;
using Core;
using Core.Analytics;
using Screen = Core.Analytics.Screen;

namespace Sollavan
{
  /// <summary>
  /// Lists the devices tied to the account and removes them from it. MainGUI keeps one instance,
  /// so the list is fetched again each time the dialog is shown; the devices arrive through
  /// GetAccountDevicesEndedEvent on a worker thread.
  /// </summary>
  public partial class ManageDevicesGUI : Form
  {
    private readonly ApplicationLogic _applicationController;

    /// <summary>
    /// Has the same signature as the event handler, so the handler can pass itself to Invoke.
    /// </summary>
    private delegate void GetAccountDevicesEndedCallback(int responseCode, List<ProfileDevicesDataModel> devices);

    public ManageDevicesGUI(ApplicationLogic applicationController)
    {
      _applicationController = applicationController;
      _applicationController.GetAccountDevicesEndedEvent += HandleGetAccountDevicesEndedEvent;
      InitializeComponent();
    }

    private void RefreshDevices()
    {
      DevicesListView.Items.Clear();
      if (_applicationController.IsConnectedToSollavanAPI(false))
      {
        StatusLabel.Text = "Getting your devices..";
        _applicationController.GetAccountDevices();
      }
      else
      {
        StatusLabel.Text = "Connect to your account from the Account menu to manage its devices";
      }
      UpdateControls();
    }

    private void HandleGetAccountDevicesEndedEvent(int responseCode, List<ProfileDevicesDataModel> devices)
    {
      if (InvokeRequired)
      {
        // Invoke runs this same method again on the UI thread with the same arguments; the return
        // stops the worker-thread call from touching controls.
        GetAccountDevicesEndedCallback d = HandleGetAccountDevicesEndedEvent;
        Invoke(d, responseCode, devices);
        return;
      }

      DevicesListView.Items.Clear();
      // 200 is the only code that carries a device list; 0 means the request itself failed.
      if (responseCode != 200)
      {
        StatusLabel.Text = "Couldn't get your devices, please check your connection and try again";
        UpdateControls();
        return;
      }

      // Each device ID is compared with this app's own ID so that one row gets the " (this
      // device)" suffix.
      string thisDevice = _applicationController.GetAppInstanceID();
      foreach (ProfileDevicesDataModel device in devices)
      {
        var item = new ListViewItem(new[] {
          device.AppInstanceID == thisDevice ? device.AppInstanceID + " (this device)" : device.AppInstanceID,
          device.Platform, device.Version, device.TimesUsed.ToString(), device.LastUsed.ToString("g") });
        item.ImageKey = PlatformImageKey(device.Platform);
        // The raw ID goes in Tag because the first column may carry the suffix; RemoveButtonClick
        // sends Tag, not Text, to the server.
        item.Tag = device.AppInstanceID;
        DevicesListView.Items.Add(item);
      }
      // For example, 1 gives "1 device on your account" and 3 gives "3 devices on your account".
      StatusLabel.Text = devices.Count + (devices.Count == 1 ? " device" : " devices") + " on your account";
      UpdateControls();
    }

    /// <summary>
    /// The platforms are the identifiers the applications report (EnvironmentSettings.PlatformIdentifier).
    /// </summary>
    private static string PlatformImageKey(string platform)
    {
      switch (platform)
      {
        case "WIN":
          return "Windows";
        case "MAC":
        // Both Mac identifiers share one icon.
        case "MAC-AppStore":
          return "Mac";
        case "iOS":
          return "iOS";
        default:
          return "Unknown";
      }
    }

    private void RemoveButtonClick(object sender, EventArgs e)
    {
      if (DevicesListView.SelectedItems.Count == 0) return;
      ListViewItem item = DevicesListView.SelectedItems[0];
      if (GUIHelper.ShowMessageAndGetResponse("Remove device", "Are you sure you want to remove " + item.Text + " from your account?",
            MessageType.Question, MessageButtons.YesNo) == MessageResult.Yes)
      {
        if (_applicationController.RemoveDeviceFromAccount((string)item.Tag))
        {
          // The reload clears the list, so the removed row and the selection go away until the new
          // reply arrives.
          RefreshDevices();
        }
        else
        {
          GUIHelper.ShowMessage("Remove device", "The device couldn't be removed, please check your connection and try again", MessageType.Error, MessageButtons.Ok);
        }
      }
      UpdateControls();
    }

    private void UpdateControls()
    {
      RemoveButton.Enabled = DevicesListView.SelectedItems.Count > 0;
    }

    private void DevicesListViewSelectedIndexChanged(object sender, EventArgs e)
    {
      UpdateControls();
    }

    private void CloseDevicesButtonClick(object sender, EventArgs e)
    {
      Close();
    }

    private void ManageDevicesGUIVisibleChanged(object sender, EventArgs e)
    {
      // VisibleChanged also fires when the form is hidden, so the list is only reloaded when it is
      // shown.
      if (Visible) RefreshDevices();
    }

    private void ManageDevicesGUIActivated(object sender, EventArgs e)
    {
      AppClient.ViewScreen(Screen.ManageDevices);
    }
  }
}
