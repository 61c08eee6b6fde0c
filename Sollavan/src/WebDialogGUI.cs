using System;
using System.Text;
using System.Windows.Forms;
using Core;
using Core.WebDialog;

namespace Sollavan
{
  /// <summary>
  /// Opens a web page for ApplicationLogic and, by the spec's Action, hands the pages it loads back:
  /// the Facebook login and logout and the Spotify authorisation close the dialog once
  /// ApplicationLogic has dealt with their result. Share, feedback and newsletter pages are only
  /// shown; a page that closes its own window closes the dialog.
  /// </summary>
  public partial class WebDialogGUI : Form
  {
    private readonly ApplicationLogic _applicationController;
    private readonly WebDialogSpec _webDialogSpec;

    public WebDialogGUI(ApplicationLogic applicationController, WebDialogSpec webDialogSpec)
    {
      _applicationController = applicationController;
      _webDialogSpec = webDialogSpec;
      InitializeComponent();
      Text = webDialogSpec.Title;
    }

    private void WebDialogGUIShown(object sender, EventArgs e)
    {
      if (string.IsNullOrEmpty(_webDialogSpec.URL)) return;
      // An empty PostData, as the Facebook logout has, means a plain GET.
      byte[] postData = string.IsNullOrEmpty(_webDialogSpec.PostData) ? null : Encoding.UTF8.GetBytes(_webDialogSpec.PostData);
      Browser.Navigate(new Uri(_webDialogSpec.URL), _webDialogSpec.TargetFrame, postData, _webDialogSpec.Headers);
    }

    private void BrowserDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
    {
      // The whole URL, fragment included: the Facebook token comes back in the fragment.
      string url = e.Url.ToString();
      switch (_webDialogSpec.Action)
      {
        case WebDialogActions.FacebookLogin:
          if (_applicationController.URLIsFacebookCancelLoginUrl(url) || _applicationController.LoginToFacebook(url)) Close();
          break;
        case WebDialogActions.FacebookLogout:
          if (_applicationController.PerformFacebookDisconnect(url)) Close();
          break;
        case WebDialogActions.SpotifyLogin:
          if (_applicationController.ProcessSpotifyAuthorisationResult(url, Browser.DocumentText).Processed) Close();
          break;
      }
    }

    private void BrowserWindowClosing(object source, WindowClosingEventArgs e)
    {
      Close();
    }

    private void WebDialogGUIFormClosed(object sender, FormClosedEventArgs e)
    {
      // The feedback page is the one way feedback is given, so having been through it counts.
      if (_webDialogSpec.Action == WebDialogActions.SendFeedback)
      {
        _applicationController.NewFeedbackSent();
      }
    }
  }
}
