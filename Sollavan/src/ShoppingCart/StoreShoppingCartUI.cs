/*
 * Hosts the store in an embedded WebBrowser and links it to the static ShoppingCartHelper, which
 * drives the buying flow. Load subscribes to the browser's events and to the helper's three static
 * events, and Disposed unsubscribes from the helper's events again. Shown then starts the buy
 * process. After each page finishes loading, the form passes the page's cookies, domain and HTML
 * to the helper. The helper replies through its events: navigate by GET or POST, set cookies,
 * replace the HTML, or show a message that MessageClearTimer later clears. All three handlers
 * re-invoke themselves on the UI thread when raised from another thread.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using Core.ShoppingCartLogic;
using Core;
using System.Runtime.InteropServices;

namespace Sollavan.ShoppingCart
{
    public partial class StoreShoppingCartUI : Form
    {
        // See:http://www.codeproject.com/KB/cs/mshtml_javascript.aspx
        // http://stackoverflow.com/questions/4241262/how-to-read-cookies-for-webbrowser-object/18942710#18942710
        // http://support.microsoft.com/default.aspx?scid=kb;en-us;Q318503

        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool InternetGetCookieEx(string pchURL, string pchCookieName, StringBuilder pchCookieData, ref System.UInt32 pcchCookieData, int dwFlags, IntPtr lpReserved);
        /// <summary>
        /// InternetGetCookieEx flag that also returns HttpOnly cookies, which Document.Cookie
        /// cannot see.
        /// </summary>
        private const Int32 InternetCookieHttponly = 0x00002000;

        /// <summary>
        /// These delegates match the three helper handlers, so Control.Invoke can call those
        /// handlers again on the UI thread.
        /// </summary>
        private delegate void HandleModifyBrowserEventCallback(BrowserModifyType type, object data);
        private delegate void HandleNavigateBrowserEventCallback(string url, string postData, string customHeaders);
        private delegate void HandleShowMessageEventCallback(string message);

        public StoreShoppingCartUI()
        {
            InitializeComponent();
            StoreBrowser.ScriptErrorsSuppressed = true;
        }

        private void DoneButtonClick(object sender, EventArgs e)
        {
            Close();
        }

        void StoreShoppingCartUILoad(object sender, EventArgs e)
        {
            InstructionsLabel.Text = "";
            StoreBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(ProcessStoreBrowserDocument);
            StoreBrowser.Navigated += new WebBrowserNavigatedEventHandler(StoreBrowserNavigated);

            // The helper's events are static, so they keep a reference to this form until Disposed
            // removes the handlers. Removing them with new delegate instances works because
            // delegates compare equal by target and method.
            ShoppingCartHelper.NavigateBrowser += new ShoppingCartHelper.NavigateBrowserEventHandler(HandleNavigateBrowserEvent);
            ShoppingCartHelper.ShowMessage += new ShoppingCartHelper.ShowMessageEventHandler(HandleShowMessageEvent);
            ShoppingCartHelper.ModifyBrowser += new ShoppingCartHelper.ModifyBrowserEventHandler(HandleModifyBrowserEvent);
            Disposed += delegate
            {
                ShoppingCartHelper.NavigateBrowser -= new ShoppingCartHelper.NavigateBrowserEventHandler(HandleNavigateBrowserEvent);
                ShoppingCartHelper.ShowMessage -= new ShoppingCartHelper.ShowMessageEventHandler(HandleShowMessageEvent);
                ShoppingCartHelper.ModifyBrowser -= new ShoppingCartHelper.ModifyBrowserEventHandler(HandleModifyBrowserEvent);
            };
        }

        private void StoreBrowserNavigated(object sender, WebBrowserNavigatedEventArgs e) {
            bool no_error = StoreBrowser.Document != null;
        }

        public static string GetGlobalCookies(string uri)
        {
            // The size is in characters and passed by reference, so wininet can report the length
            // it needs. Cookie data longer than 2048 characters makes the call fail, and the
            // method then returns null.
            uint datasize = 2048;
            StringBuilder cookieData = new StringBuilder((int)datasize);
            if (InternetGetCookieEx(uri, null, cookieData, ref datasize, InternetCookieHttponly, IntPtr.Zero) && cookieData.Length > 0)
            {
                return cookieData.ToString();
            }
            else
            {
                return null;
            }
        }

        private void ProcessStoreBrowserDocument(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (StoreBrowser.Document != null)
            {
                // Pass cookies to ShoppingCartHelper
                try
                {
                    // When the URL is known, the wininet result replaces document.cookie, even
                    // when that result is null. Any exception here is swallowed, and response
                    // processing below still runs.
                    string store_cookies = StoreBrowser.Document.Cookie;
                    if (StoreBrowser.Document.Url != null)
                    {
                        store_cookies = GetGlobalCookies(StoreBrowser.Document.Url.AbsoluteUri);
                    }
                    ShoppingCartHelper.SetCookiesAndDomain(store_cookies, StoreBrowser.Document.Domain);
                }
                catch (Exception) { /* There may be some security or something here */ }

                // Process response
                if (StoreBrowser.DocumentText != null)
                {
                    // Tells the helper whether the browser's current URL equals the loaded
                    // document's URL.
                    bool final_page = StoreBrowser.Url.Equals(StoreBrowser.Document.Url);
                    ShoppingCartHelper.ProcessBrowserResponse(StoreBrowser.DocumentText, final_page);
                }
            }
        }

        // NOTE: This is called from ShoppingCartHelper (in Core)
        void HandleModifyBrowserEvent(BrowserModifyType type, object data)
        {
            // Invoke blocks the helper's thread until this handler has run on the UI thread.
            if (this.InvokeRequired)
            {
                HandleModifyBrowserEventCallback d = new HandleModifyBrowserEventCallback(HandleModifyBrowserEvent);
                Invoke(d, new object[] { type, data });
            }
            else {

                // Cookies are written only once a document exists. Data that is not a List<string>
                // throws on the cast, and the catch swallows it. Each string is assigned
                // separately because the document.cookie setter adds one cookie per assignment.
                if (type.Equals(BrowserModifyType.Cookies) && StoreBrowser.Document != null)  // Adding cookies
                {
                    try
                    {
                        List<string> cookies = (List<string>)data;
                        foreach (string cookie in cookies)
                        {
                            StoreBrowser.Document.Cookie = cookie;
                        }
                    }
                    catch (Exception) { /* There may be some security or something here */ }
                }

                // Data that is not a string is ignored. Setting DocumentText loads a new document,
                // so ProcessStoreBrowserDocument runs again for it.
                if (type.Equals(BrowserModifyType.HtmlContent))
                {
                    string html = data as string;
                    if (html != null)
                    {
                        StoreBrowser.DocumentText = html;
                    }
                }
            }
        }

        // NOTE: This is called from ShoppingCartHelper (in Core)
        void HandleShowMessageEvent(String message)
        {
            // See: http://www.codeproject.com/script/Forums/View.aspx?fid=1651891&select=3643842
            if (this.InvokeRequired)
            {
                HandleShowMessageEventCallback d = new HandleShowMessageEventCallback(HandleShowMessageEvent);
                Invoke(d, new object[] { message });
            }
            else
            {
                InstructionsLabel.Text = message;
                // Stop then Start restarts the countdown, so a message stays 8 seconds after the
                // latest one. The empty message sent from the timer does not restart it.
                if (!string.IsNullOrEmpty(message))
                {
                    MessageClearTimer.Stop();
                    MessageClearTimer.Start();
                }
            }
        }

        // NOTE: This is called from ShoppingCartHelper (in Core)
        void HandleNavigateBrowserEvent(String url, String postData, String customHeaders)
        {
            // See: http://www.codeproject.com/script/Forums/View.aspx?fid=1651891&select=3643842
            if (this.InvokeRequired)
            {
                HandleNavigateBrowserEventCallback d = new HandleNavigateBrowserEventCallback(HandleNavigateBrowserEvent);
                Invoke(d, new object[] { url, postData, customHeaders });
            } else {
                // A null postData means a plain GET. Any other value, including "", is sent as a
                // POST with the given headers.
                if (postData == null)
                {
                    StoreBrowser.Url = new Uri(url);
                }
                else {
                    string csrf = ShoppingCartHelper.GetCsrfToken();
                    if (!String.IsNullOrEmpty(csrf)) {
                        // Each header line must end with CRLF. If customHeaders is null, the
                        // concatenation yields just this header.
                        customHeaders += "X-CSRFToken:" + csrf + "\r\n";
                    }

                    // For example, "" becomes " ", which UTF-8 encodes to one byte.
                    if (postData.Equals("")){ // Need to post non-empty content to set Content-Type (even though API responds ok if we leave out Content-Type) 
                        postData = " ";
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(postData);
                    // The empty target frame name loads the response into this browser instead of
                    // a new window.
                    StoreBrowser.Navigate(new Uri(url), "", bytes, customHeaders);
                }
            }
        }

        private void AddTracksButtonClick(object sender, EventArgs e)
        {
            ShoppingCartHelper.AddTracksToStoreCart();
        }

        private void ViewCartButtonClick(object sender, EventArgs e)
        {
            ShoppingCartHelper.ViewCart();
        }

        void StoreShoppingCartUIShown(object sender, EventArgs e)
        {
            // Shown fires after Load, so the helper's events are already subscribed when the buy
            // process starts raising them.
            ShoppingCartHelper.StartBuyProcess();
        }

        void OpenInButtonClick(object sender, EventArgs e)
        {
            // Before the browser has loaded anything its Url is null, so the view-cart URL opens
            // instead.
            String url = (StoreBrowser.Url ?? new Uri(ShoppingCartHelper.GetViewCartURL())).ToString();
            NetworkHelper.OpenURLInBrowser(url, ApplicationLogic.ApplicationInstanceId);
        }

        void MessageClearTimerTick(object sender, EventArgs e)
        {
            // Stopping the timer makes it fire once per message. The empty message clears the
            // label without restarting the timer.
            MessageClearTimer.Stop();
            HandleShowMessageEvent("");
        }
    }
}
