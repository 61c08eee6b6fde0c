using System;
using System.Windows.Forms;
using APICommon;
using Core;

namespace Sollavan
{
  /// <summary>
  /// Sends an application report with the user's e-mail address and a description of the problem.
  /// The report goes out as a background job; the dialog stays open until
  /// SendAppReportFinishedEvent tells how it went.
  /// </summary>
  public partial class SendAppReportGUI : Form
  {
    private readonly ApplicationLogic _applicationController;
    private bool _sending;

    private delegate void SendAppReportFinishedCallback(SendCrashReportResult result);

    public SendAppReportGUI(ApplicationLogic applicationController)
    {
      _applicationController = applicationController;
      InitializeComponent();
      EmailAddressTextBox.Text = _applicationController.GetUserProfileEmailAddress();
    }

    private void SendButtonClick(object sender, EventArgs e)
    {
      string emailAddress = EmailAddressTextBox.Text.Trim();
      if (!_applicationController.SufficientApplicationReportContextInfo(emailAddress, DescriptionTextBox.Text))
      {
        GUIHelper.ShowMessage("Application report", "Please enter your e-mail address and a description of the problem (at least 10 characters) so support can get back to you",
          MessageType.Exclamation, MessageButtons.Ok);
        return;
      }
      // SendApplicationReportAsync starts nothing while another job runs, so the busy case stays here.
      if (BackgroundJobManager.IsProcessing(true)) return;

      _sending = true;
      UpdateControls();
      _applicationController.SendAppReportFinishedEvent += HandleSendAppReportFinishedEvent;
      _applicationController.SendApplicationReportAsync(emailAddress, DescriptionTextBox.Text);
    }

    private void HandleSendAppReportFinishedEvent(SendCrashReportResult result)
    {
      if (InvokeRequired)
      {
        SendAppReportFinishedCallback d = HandleSendAppReportFinishedEvent;
        Invoke(d, result);
        return;
      }

      _applicationController.SendAppReportFinishedEvent -= HandleSendAppReportFinishedEvent;
      _sending = false;
      if (result.Successful)
      {
        GUIHelper.ShowMessage("Application report", "The application report has been sent, thank you", MessageType.Information, MessageButtons.Ok);
        Close();
      }
      else
      {
        GUIHelper.ShowMessage("Application report", "Sending the application report failed: " + result.Message, MessageType.Error, MessageButtons.Ok);
        UpdateControls();
      }
    }

    private void UpdateControls()
    {
      EmailAddressTextBox.Enabled = !_sending;
      DescriptionTextBox.Enabled = !_sending;
      SendButton.Enabled = !_sending;
      SendButton.Text = _sending ? "Sending.." : "Send";
    }

    private void CancelReportButtonClick(object sender, EventArgs e)
    {
      Close();
    }

    private void SendAppReportGUIFormClosing(object sender, FormClosingEventArgs e)
    {
      // The dialog waits for the report job, which can't be cancelled half way.
      e.Cancel = _sending;
    }
  }
}
