/*
 * A tabbed settings wizard that walks the user through connecting an account and a welcome page,
 * then choosing datasources, genres and a recording quality, and hands the result to the
 * application controller. Navigation is kept to the page buttons: only the current page is
 * enabled, Selecting cancels any move to a disabled page, and
 * MoveToNextTabPage/MoveToPreviousTabPage swap which page is enabled before shifting
 * SelectedIndex. Each step's Enter handler builds its list of checkboxes or radio buttons from the
 * controller, and _pageEntered and _movedBack decide whether it rebuilds or keeps the user's
 * ticks. Step2 reads the sources ticked on Step1, so the pages depend on being visited in order.
 * Activation and page changes report a screen view by page name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Core;
using Core.Analytics;
using Screen = Core.Analytics.Screen;

namespace Sollavan
{
	public partial class ConfigWizardGUI : Form
    {
        /// <summary>
        /// Supplies the datasource, genre and quality options, answers the account-connection
        /// checks and receives the saved preferences.
        /// </summary>
        private readonly ApplicationLogic _applicationController;
        /// <summary>
        /// Set by every back button from Step1 on and cleared by the next Enter handler that runs
        /// (the account and welcome pages have none, so it waits for Step1). The Enter
        /// handler then keeps the page's existing controls and the user's ticks instead of
        /// rebuilding them.
        /// </summary>
        private bool _movedBack;
        /// <summary>
        /// Cleared on every page move and set by the first Enter handler that runs, so a page is
        /// built at most once a visit however often its Enter is raised.
        /// </summary>
        private bool _pageEntered;

        /// <summary>
        /// Set to true only by the Dig button, just before Close; the owner of the form reads it
        /// after the form closes.
        /// </summary>
        public bool OpenDigUIOnClose;
        /// <summary>
        /// Snapshot of the app's current selection, taken once in the constructor and not refreshed
        /// while the wizard is open; its keys pre-tick Step1 and it is passed to GenreManager to
        /// pre-tick Step2.
        /// </summary>
        private SortedDictionary<string, List<string>> _activeDatasourcesAndGenresInApp;

        /// <summary>
        /// With showFirstUseTabs false, the CreateAccount and Welcome pages are removed, so Step1
        /// becomes index 0 and its back button is hidden and disabled because no earlier page
        /// remains.
        /// </summary>
        public ConfigWizardGUI(ApplicationLogic applicationController, bool showFirstUseTabs)
		{
			InitializeComponent();
            _applicationController = applicationController;
            if(!showFirstUseTabs)
            {
                WizardSteps.TabPages.Remove(CreateAccount);
                WizardSteps.TabPages.Remove(Welcome);
                this.backToWelcomeButton.Visible = false;
                this.backToWelcomeButton.Enabled = false;
            }
            this._activeDatasourcesAndGenresInApp = _applicationController.GetSelectedDatasourcesAndGenres();
		}

        /// <summary>
        /// Disables every page from index 1 on, leaving only the first page selectable. Only
        /// TabPage.Enabled is set here; the pages' child controls are switched recursively later by
        /// EnableTabPage when a page is moved to.
        /// </summary>
        private void ConfigWizardGUILoad(object sender, EventArgs e)
        {
            for (int i = 1; i < WizardSteps.TabPages.Count; i++)
            {
                WizardSteps.TabPages[i].Enabled = false;
            }
        }

        /// <summary>
        /// Saves first, then flags the owner to open the dig view, then closes.
        /// </summary>
        private void GetLatestMusicButtonClick(object sender, EventArgs e)
        {
            this.SaveSettings();

            OpenDigUIOnClose = true;
            Close();
        }

        private void NextTo1Click(object sender, EventArgs e)
        {
            MoveToNextTabPage();
        }

        /// <summary>
        /// SelectAllSourcesCheckBox sits in tableLayoutPanel1, not in DatasourcesList, so it never
        /// counts as a chosen source.
        /// </summary>
        private void NextTo2Click(object sender, EventArgs e)
        {
            if (!AtLeastOneCheckboxSelected(DatasourcesList.Controls))
            {
                GUIHelper.ShowMessage("Problem", "You must choose at least one source", MessageType.Exclamation, MessageButtons.Ok);
                return;
            }
            MoveToNextTabPage();
        }

        /// <summary>
        /// NextTo3 starts disabled in the designer and becomes clickable once MoveToNextTabPage
        /// recursively enables Step2's controls.
        /// </summary>
        private void NextTo3Click(object sender, EventArgs e)
        {
            if (!AtLeastOneCheckboxSelected(GenresList.Controls))
            {
                GUIHelper.ShowMessage("Problem", "You must choose at least one genre", MessageType.Exclamation, MessageButtons.Ok);
                return;
            }
            MoveToNextTabPage();
        }

        private void NextTo4Click(object sender, EventArgs e)
        {
            MoveToNextTabPage();
        }

        /// <summary>
        /// Controls that are not CheckBoxes, such as Step2's spacer labels, are skipped; an empty
        /// collection gives false.
        /// </summary>
        private static bool AtLeastOneCheckboxSelected(IEnumerable ctls)
        {
            foreach (Control c in ctls)
            {
                var checkBox = c as CheckBox;
                if (checkBox != null && checkBox.Checked) return true;
            }
            return false;
        }

        /// <summary>
        /// Precondition: a next page must exist, since SelectedIndex + 1 is indexed directly. The
        /// target is enabled before SelectedIndex changes so WizardStepsSelecting lets the move
        /// through, and _pageEntered is cleared first so the new page's Enter handler builds it.
        /// Example: with first-use tabs, from Step1 at index 2, Step2 at 3 is enabled, Step1
        /// disabled, and the index becomes 3.
        /// </summary>
        private void MoveToNextTabPage()
        {
            var currentTabPage = WizardSteps.TabPages[WizardSteps.SelectedIndex];
            EnableTabPage(WizardSteps.TabPages[WizardSteps.SelectedIndex + 1], true);
            EnableTabPage(currentTabPage, false);
            _pageEntered = false;
            WizardSteps.SelectedIndex++;
        }

        /// <summary>
        /// Mirror of MoveToNextTabPage; precondition: SelectedIndex is above 0. It leaves
        /// _movedBack alone, so callers that want the earlier page kept set it beforehand.
        /// </summary>
        private void MoveToPreviousTabPage()
        {
            var currentTabPage = WizardSteps.TabPages[WizardSteps.SelectedIndex];
            EnableTabPage(WizardSteps.TabPages[WizardSteps.SelectedIndex-1], true);
            EnableTabPage(currentTabPage, false);
            _pageEntered = false;
            WizardSteps.SelectedIndex--;
        }

        /// <summary>
        /// Cancels any switch to a disabled page, so clicking a tab header cannot skip or revisit
        /// steps outside the buttons.
        /// </summary>
        private void WizardStepsSelecting(object sender, TabControlCancelEventArgs e)
        {
            if (!e.TabPage.Enabled) e.Cancel = true;
        }

        /// <summary>
        /// Tabs are owner-drawn, so this paints only the header text, 3 pixels in from the tab
        /// bounds: in GrayText for disabled pages and in the page's ForeColor otherwise.
        /// </summary>
        private void WizardStepsDrawItem(object sender, DrawItemEventArgs e)
        {
            var tc = sender as TabControl;
            if (tc == null) return;

            var tp = tc.TabPages[e.Index];
            if(!tp.Enabled)
                using (var backBrush = new SolidBrush(SystemColors.GrayText))
                    e.Graphics.DrawString(tp.Text, tp.Font, backBrush, e.Bounds.X + 3, e.Bounds.Y + 3);
            else
                using (var backBrush = new SolidBrush(tp.ForeColor))
                    e.Graphics.DrawString(tp.Text, tp.Font, backBrush, e.Bounds.X + 3, e.Bounds.Y + 3);
        }

        /// <summary>
        /// Sets the page and, recursively, every descendant control, which is also what enables the
        /// Next buttons that the designer starts disabled.
        /// </summary>
        public static void EnableTabPage(TabPage page, bool enable)
        {
            page.Enabled = enable;
            EnableControls(page.Controls, enable);
        }

        private static void EnableControls(IEnumerable ctls, bool enable)
        {
            foreach (Control ctl in ctls)
            {
                ctl.Enabled = enable;
                EnableControls(ctl.Controls, enable);
            }
        }

        /// <summary>
        /// Builds one large checkbox per available datasource, showing the pair's value and tagging
        /// it with the key that GetChosenDatasources and SaveSettings read; a box starts ticked
        /// when the app's snapshot already contains that key.
        /// </summary>
        private void Step1Enter(object sender, EventArgs e)
        {
            if (_pageEntered) return;
            _pageEntered = true;
            if (!_movedBack)
            {
                DatasourcesList.Controls.Clear();
                foreach(var datasource in this._applicationController.GetAvailableDatasourceNames())
                {
                    var checkBox = new CheckBox
                {
                    Text = datasource.Value,
                    Tag = datasource.Key,
                    AutoSize = false,
                    Width = 300,
                    Height = 40,
                    Margin = new Padding(40, 0, 0, 5),
                    Font = new Font(FontFamily.GenericSansSerif, 13f, FontStyle.Bold),
                    Checked = _activeDatasourcesAndGenresInApp.ContainsKey(datasource.Key)
                };
                DatasourcesList.Controls.Add(checkBox);
                }
            }
            else
                _movedBack = false;
        }

        /// <summary>
        /// Genres come from the sources ticked on Step1 at the moment of entry. Trace: Back from
        /// Step2 sets _movedBack, Step1Enter keeps the source ticks and clears it, and the next
        /// Next makes this handler rebuild the genres for the new sources; Back from Step3 instead
        /// keeps the genre ticks here.
        /// </summary>
        private void Step2Enter(object sender, EventArgs e)
        {
            if (_pageEntered) return;
            _pageEntered = true;
            if (!_movedBack)
            {
                GenresList.Controls.Clear();
                // Unticking select-all raises its CheckedChanged, but after the Clear above the
                // list is empty, so nothing else changes.
                SelectAllGenresCheckBox.Checked = false;

                var allGenres = this._applicationController.GetAvailableGenresForSpecifiedDatasources(GetChosenDatasources());
                var chosenDatasources = GetChosenDatasources();
                foreach (var genre in allGenres)
                {
                    // The text doubles each ampersand so it shows literally rather than as a
                    // mnemonic marker; the Tag keeps the raw genre name for saving.
                    var checkBox = new CheckBox
                    {
                        Text = genre.Replace("&", "&&"),
                        Tag = genre,
                        AutoSize = false,
                        Width = 150,
                        Height = 34,
                        Margin = new Padding(15, 1, 0, 0),
                        Font = new Font(FontFamily.GenericSansSerif, 7f, FontStyle.Bold),
                        Checked = GenreManager.GenreIsSelectedInADatasource(genre, chosenDatasources, this._activeDatasourcesAndGenresInApp)
                    };
                    GenresList.Controls.Add(checkBox);
                }

                // Three empty fixed-size labels follow the genre boxes in the flow; not being
                // CheckBoxes, they are ignored by the tick counting, select-all and tag collection
                // helpers.
                var lbl1 = new Label { Size = new Size(150, 15), Margin = new Padding(15, 1, 0, 0), AutoSize = false };
                var lbl2 = new Label { Size = new Size(150, 15), Margin = new Padding(15, 1, 0, 0), AutoSize = false };
                var lbl3 = new Label { Size = new Size(150, 15), Margin = new Padding(15, 1, 0, 0), AutoSize = false };
                GenresList.Controls.Add(lbl1);
                GenresList.Controls.Add(lbl2);
                GenresList.Controls.Add(lbl3);
            }
            else
                _movedBack = false;
        }

        /// <summary>
        /// Builds one radio button per quality option, with the option's key as text and its value
        /// as tag, and checks the first, so a format is chosen whenever at least one option exists;
        /// with no options the list stays empty and GetChosenQualityFormat returns null.
        /// </summary>
        private void Step3Enter(object sender, EventArgs e)
        {
            if (_pageEntered) return;
            _pageEntered = true;
            if (!_movedBack)
            {
                QualityList.Controls.Clear();
                var qualityOptions = this._applicationController.GetRecordingQualityOptions();

                for(int i=0;i<qualityOptions.Count;i++)
                {
                    var radioButton = new RadioButton
                    {
                        Text = qualityOptions.Keys.ElementAt(i),
                        Tag = qualityOptions[qualityOptions.Keys.ElementAt(i)],
                        AutoSize = false,
                        Width = 300,
                        Height = 34,
                        Margin = new Padding(40, 5, 0, 0),
                        Font = new Font(FontFamily.GenericSansSerif, 13f, FontStyle.Bold)
                    };
                    if (i == 0)
                        radioButton.Checked = true;
                    
                    QualityList.Controls.Add(radioButton);
                }
            }
            else
                _movedBack = false;
        }

        /// <summary>
        /// Step4 has nothing to build; this only clears the back flag.
        /// </summary>
        private void Step4Enter(object sender, EventArgs e)
        {
            _movedBack = false;
        }

        private List<string> GetChosenDatasources()
        {
            return GetTagValuesFromCheckedCheckboxes(DatasourcesList.Controls);
        }

        private List<string> GetChosenGenres()
        {
            return GetTagValuesFromCheckedCheckboxes(GenresList.Controls);
        }

        /// <summary>
        /// Null when no radio button in QualityList is checked.
        /// </summary>
        private string GetChosenQualityFormat()
        {
            return (string)GetTagValueFromSelectedRadioButton(QualityList.Controls);
        }

        /// <summary>
        /// Collects, in control order, the string tags of ticked checkboxes; unticked boxes, other
        /// controls and non-string tags are skipped, and nothing ticked gives an empty list.
        /// </summary>
        private static List<string> GetTagValuesFromCheckedCheckboxes(IEnumerable ctls)
        {
            var result = new List<string>();
            foreach (Control c in ctls)
            {
                var checkBox = c as CheckBox;
                if (checkBox != null && (checkBox).Checked && c.Tag is string)
                    result.Add((string)c.Tag);
            }
            return result;
        }

        /// <summary>
        /// Returns the tag of the first checked radio button found, or null if none is checked.
        /// </summary>
        private static object GetTagValueFromSelectedRadioButton(IEnumerable ctls)
        {
            foreach (Control c in ctls)
            {
                var radioButton = c as RadioButton;
                if (radioButton != null && (radioButton).Checked)
                    return c.Tag;
            }
            return null;
        }

        /// <summary>
        /// The "Just Save" button: saves and closes without setting OpenDigUIOnClose.
        /// </summary>
        private void SkipButtonClick(object sender, EventArgs e)
        {
            this.SaveSettings();
            Close();
        }

        /// <summary>
        /// Shared by every cancel button; closes without saving anything.
        /// </summary>
        private void CancelButtonClick(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Reached only from Step4's buttons, by which point Step1 to Step3 have each been built at
        /// least once, so all three lists hold the user's choices.
        /// </summary>
        private void SaveSettings()
        {
            this._applicationController.SetPreferredDatasourceGenres(this.GetChosenDatasources(), this.GetChosenGenres());
            this._applicationController.SetPreferredMusicFormat(this.GetChosenQualityFormat());
        }

        /// <summary>
        /// Each change raises that checkbox's CheckedChanged; non-checkbox controls are left
        /// untouched.
        /// </summary>
        private static void SetAllCheckboxState(IEnumerable ctls, bool selected)
        {
            foreach (Control ctl in ctls)
            {
                var checkBox = ctl as CheckBox;
                if (checkBox != null)
                    (checkBox).Checked = selected;
            }
        }

        /// <summary>
        /// Unticking select-all also unticks every source the user ticked by hand.
        /// </summary>
        private void SelectAllSourcesCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            SetAllCheckboxState(DatasourcesList.Controls, this.SelectAllSourcesCheckBox.Checked);
        }

        private void SelectAllGenresCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            SetAllCheckboxState(GenresList.Controls, this.SelectAllGenresCheckBox.Checked);
        }

        /// <summary>
        /// Back from Step2; Step3 and Step4 use the matching handlers below, and each sets
        /// _movedBack first so the earlier page keeps its choices.
        /// </summary>
        private void BackButtonClick(object sender, EventArgs e)
        {
            this._movedBack = true;
            MoveToPreviousTabPage();
        }

        private void BackButton2Click(object sender, EventArgs e)
        {
            this._movedBack = true;
            MoveToPreviousTabPage();
        }

        private void BackButton3Click(object sender, EventArgs e)
        {
            this._movedBack = true;
            MoveToPreviousTabPage();
        }

        private void BackButton4Click(object sender, EventArgs e)
        {
            this._movedBack = true;
            this.MoveToPreviousTabPage();
        }

        /// <summary>
        /// Back from Welcome to CreateAccount; it does not set _movedBack.
        /// </summary>
        private void BackButton5Click(object sender, EventArgs e)
        {
            this.MoveToPreviousTabPage();
        }

        /// <summary>
        /// When not yet connected this only starts the connection and stays on the page; when
        /// already connected it confirms and moves on past the account page.
        /// </summary>
        private void ContinueWithFacebookButtonClick(object sender, EventArgs e)
        {
            if (!this._applicationController.IsConnectedToFacebook(doSollavanApiLogin: true))
                this._applicationController.ConnectToFacebook();
            else
            {
                GUIHelper.ShowMessage("Good to go", "You're already connected to Facebook, so you're good to go!", MessageType.Information, MessageButtons.Ok);
                this.MovePastCreateAccountStepIfActive();
            }
        }

        private void ContinueWithSpotifyButtonClick(object sender, EventArgs e)
        {
            if (!this._applicationController.IsConnectedToSpotify(doSollavanApiLogin: true))
                this._applicationController.ConnectToSpotify();
            else
            {
                GUIHelper.ShowMessage("Good to go", "You're already connected to Spotify, so you're good to go!", MessageType.Information, MessageButtons.Ok);
                this.MovePastCreateAccountStepIfActive();
            }

        }

        private void ContinueWithEmailButtonClick(object sender, EventArgs e)
        {
            if (!this._applicationController.IsConnectedToEmailAccount(doSollavanApiLogin: true))
                this._applicationController.ConnectToEmail();
            else
            {
                GUIHelper.ShowMessage("Good to go", "You're already connected to an email address, so you're good to go!", MessageType.Information, MessageButtons.Ok);
                this.MovePastCreateAccountStepIfActive();
            }

        }

        /// <summary>
        /// Ok moves to the Welcome page; Cancel stays on the account page. This path leaves
        /// Welcome's back button in place.
        /// </summary>
        private void DontWantToSeeEverythingLinkLabelLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var result = GUIHelper.ShowMessageAndGetResponse("Skipping account creation", 
                "You can connect to Facebook using the Account menu at the top when you'd like to try out the account based features, they're all free.\n\nOr click Cancel to do it now.",
                MessageType.Information, MessageButtons.OkCancel);
            if (result == MessageResult.Ok)
                this.MoveToNextTabPage();
        }

        private delegate void MovePastCreateAccountStepIfActiveCallback();

        /// <summary>
        /// Public and marshalled onto the UI thread with a synchronous Invoke, so it can be called
        /// from outside that thread. It acts only while the account page is current, then hides and
        /// disables Welcome's back button so the user cannot return to that page; with the
        /// first-use tabs removed the name never matches and nothing happens.
        /// </summary>
        public void MovePastCreateAccountStepIfActive()
        {
            if (this.InvokeRequired)
            {
                MovePastCreateAccountStepIfActiveCallback move  = MovePastCreateAccountStepIfActive;
                this.Invoke(move, new object[] { });
            }
            else
            {
                if (WizardSteps.TabPages[WizardSteps.SelectedIndex].Name.Equals("CreateAccount"))
                {
                    MoveToNextTabPage();
                    backToCreateAccountButton.Visible = false;
                    backToCreateAccountButton.Enabled = false;
                }
            }

        }

        /// <summary>
        /// Reports the current page each time the form is activated, so the same screen can be
        /// reported more than once along with page changes.
        /// </summary>
        private void ConfigWizardGUI_Activated(object sender, EventArgs e)
        {
            this.SendScreenView(this.WizardSteps.TabPages[this.WizardSteps.SelectedIndex].Name);
        }

        /// <summary>
        /// Matches page names rather than indexes, so it works whether or not the first-use pages
        /// were removed; unknown names report nothing.
        /// </summary>
        private void SendScreenView(string tabPageName)
        {
            switch (tabPageName)
            {
                case "CreateAccount":
                    AppClient.ViewScreen(Screen.ConfigWizardCreateAccount);
                    break;
                case "Welcome":
                    AppClient.ViewScreen(Screen.ConfigWizardWelcome);
                    break;
                case "Step1":
                    AppClient.ViewScreen(Screen.ConfigWizardSources);
                    break;
                case "Step2":
                    AppClient.ViewScreen(Screen.ConfigWizardGenres);
                    break;
                case "Step3":
                    AppClient.ViewScreen(Screen.ConfigWizardQuality);
                    break;
                case "Step4":
                    AppClient.ViewScreen(Screen.ConfigWizardDig);
                    break;
            }
        }

        private void WizardSteps_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SendScreenView(this.WizardSteps.TabPages[this.WizardSteps.SelectedIndex].Name);
        }

    }
}
