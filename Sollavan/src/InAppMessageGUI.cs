using System;
using System.Windows.Forms;
using APICommon.InAppMessaging;
using Core;

namespace Sollavan
{
  /// <summary>
  /// Shows an in-app message page with a button for each of its actions. Closing the dialog
  /// reports the message read; an action button reports that action instead and opens its target.
  /// </summary>
  public partial class InAppMessageGUI : Form
  {
    private readonly ApplicationLogic _applicationController;
    private readonly InAppMessage _message;
    private bool _actionTaken;

    public InAppMessageGUI(ApplicationLogic applicationController, InAppMessage message)
    {
      _applicationController = applicationController;
      _message = message;
      InitializeComponent();

      if (_message.ActionButtons != null)
      {
        // The panel fills from the right, after Close, so the buttons go in from the last one to
        // read in the message's order.
        for (int i = _message.ActionButtons.Count - 1; i >= 0; i--)
        {
          InAppMessageActionButton actionButton = _message.ActionButtons[i];
          var button = new Button { Text = actionButton.Text, AutoSize = true, Tag = actionButton, UseVisualStyleBackColor = true };
          button.Click += ActionButtonClick;
          ButtonsPanel.Controls.Add(button);
        }
      }
    }

    private void InAppMessageGUIShown(object sender, EventArgs e)
    {
      MessageBrowser.Navigate(_message.MessageURL);
    }

    private void ActionButtonClick(object sender, EventArgs e)
    {
      var actionButton = (InAppMessageActionButton)((Button)sender).Tag;
      _actionTaken = true;
      _applicationController.MarkInAppMessageActionTaken(_message, actionButton.Text);
      // Targets may come without a protocol, e.g. www.sollavan.example/Podcast.
      NetworkHelper.OpenURLInBrowser(StringHelper.EnsureUrlHasHttpProtocol(actionButton.Target), ApplicationLogic.ApplicationInstanceId);
      Close();
    }

    private void CloseMessageButtonClick(object sender, EventArgs e)
    {
      Close();
    }

    private void InAppMessageGUIFormClosed(object sender, FormClosedEventArgs e)
    {
      if (!_actionTaken)
      {
        _applicationController.MarkInAppMessageRead(_message);
      }
    }
  }
}
