/*
 * A Windows Forms dialog where a user requests a temporary login code for an email address and
 * then logs in with that code. Button clicks start requests on ApplicationLogic, which reports
 * back through two finished events that the form subscribes to in its constructor and unsubscribes
 * from in Dispose. The _processing flag is set before each request and cleared when it finishes or
 * is refused. UpdateUIControls derives both buttons' enabled state from that flag and the two text
 * boxes. The handlers check InvokeRequired, so every control update goes through a helper that
 * marshals onto the UI thread with Invoke when needed.
 */
namespace Sollavan
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using APICommon;
    using APICommon.Login;
    using Core;

    public class GetStartedWithEmailGUI : Form
    {
        private readonly ApplicationLogic _applicationController;

        /// <summary>
        /// True while a code request or login is outstanding; it disables both buttons so a second
        /// request cannot start until a finished event or a refused start clears it.
        /// </summary>
        private bool _processing;

        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label1;
        private TextBox EmailAddress;
        private Label label2;
        private TextBox LoginCode;
        private Button GetCodeButton;
        private Button CancelGetStartedButton;
        private Button LoginButton;
        private TextBox LoginResultMessageBox;
        private TextBox GetCodeResultMessageBox;
        private Label InstructionsLabel;

        #region Delegates

        /// <summary>
        /// Each delegate lets the matching method call itself again on the UI thread through Invoke
        /// when it is reached from another thread.
        /// </summary>
        private delegate void CloseWindowCallback();

        private delegate void UpdateGetCodeResultMessageBoxCallback(string message);

        private delegate void UpdateLoginResultMessageBoxCallback(string message);

        private delegate void UpdateUIControlsCallback();

        #endregion

        /// <summary>
        /// These subscriptions are paired with the removals in Dispose; without those removals the
        /// controller's events would keep the closed form reachable.
        /// </summary>
        public GetStartedWithEmailGUI(ApplicationLogic applicationController)
        {
            this._applicationController = applicationController;

            this._applicationController.GenerateLoginCodeFinishedEvent += this.HandleGenerateLoginCodeFinishedEvent;
            this._applicationController.LoginWithEmailFinishedEvent += this.HandleLoginWithEmailFinishedEvent;

            this.InitializeComponent();
        }

        #region Event Handling

        /// <summary>
        /// Any response other than the three named cases gets the generic problem text. Afterwards
        /// _processing is cleared and the buttons are refreshed, so the user can request a code
        /// again.
        /// </summary>
        private void HandleGenerateLoginCodeFinishedEvent(GenerateLoginCodeFromEmailResponse result)
        {
            switch (result)
            {
                case GenerateLoginCodeFromEmailResponse.New:
                    this.UpdateGetCodeResultMessageBox(SollavanApiLoginManager.CodeRequestNewAccountSuccessText);
                    break;
                case GenerateLoginCodeFromEmailResponse.ExistingSameEmail:
                    this.UpdateGetCodeResultMessageBox(SollavanApiLoginManager.CodeRequestExistingAccountSuccessText);
                    break;
                case GenerateLoginCodeFromEmailResponse.ExistingDifferentEmail:
                    this.UpdateGetCodeResultMessageBox("This device is already tied to an account with a different email address, please use that email address to login.");
                    break;
                default:
                    this.UpdateGetCodeResultMessageBox(SollavanApiLoginManager.ProblemWithRequestText);
                    break;
            }

            this._processing = false;
            this.UpdateUIControls();
        }

        /// <summary>
        /// _processing is cleared before the result is used. On success the dialog closes; on
        /// failure it stays open with the buttons re-enabled and the failed-login text shown.
        /// </summary>
        private void HandleLoginWithEmailFinishedEvent(bool result)
        {
            this._processing = false;

            this.UpdateUIControls();

            if (result)
            {
                this.CloseWindow();
            }
            else
            {
                this.UpdateLoginResultMessageBox(SollavanApiLoginManager.LoginFailed);
            }
        }

        #endregion

        #region Control Events

        private void CancelButton_Click(Object sender, EventArgs e)
        {
            this.CloseWindow();
        }

        #endregion

        #region Thread-Safe UI Updates

        /// <summary>
        /// Invoke is synchronous, so a background caller waits until Close has run on the UI
        /// thread.
        /// </summary>
        private void CloseWindow()
        {
            if (this.InvokeRequired)
            {
                CloseWindowCallback call = CloseWindow;
                Invoke(call);
            }
            else
            {
                this.Close();
            }
        }

        private void UpdateUIControls()
        {
            if (this.InvokeRequired)
            {
                UpdateUIControlsCallback call = this.UpdateUIControls;
                Invoke(call);
            }
            else
            {
                // Get Code needs only a valid email, while Login also needs a code that is not
                // just whitespace. For example, a valid email with code "  " enables Get Code and
                // leaves Login disabled.
                bool valid = GeneralHelper.IsValidEmail(this.EmailAddress.Text);

                this.GetCodeButton.Enabled = valid && !this._processing;
                this.LoginButton.Enabled = !string.IsNullOrWhiteSpace(this.LoginCode.Text) && valid && !this._processing;
            }
        }

        #endregion

        /// <summary>
        /// Shared TextChanged handler for both the email and code boxes, so the buttons track every
        /// edit.
        /// </summary>
        private void TextboxTextChanged(Object sender, EventArgs e)
        {
            this.UpdateUIControls();
        }

        private void GetCodeButton_Click(Object sender, EventArgs e)
        {
            if (GeneralHelper.IsValidEmail(this.EmailAddress.Text))
            {
                // Clears any earlier login message so it does not sit beside the new code-request
                // result.
                this.UpdateLoginResultMessageBox("");

                // False means the request was not started, for example because a job is already
                // running. No finished event follows, so _processing is set back to false.
                this._processing = true;
                if (this._applicationController.GenerateLoginCodeFromEmailAddress(this.EmailAddress.Text))
                {
                    this.UpdateGetCodeResultMessageBox("Requesting login code...");
                }
                else
                {
                    this.UpdateGetCodeResultMessageBox("There was a problem trying to request a login code, if there is a job already running then please stop it first. If this problem persists please generate a report in the help menu and send it to support.");
                    this._processing = false;
                }
            }
            else
            {
                this.UpdateGetCodeResultMessageBox("Invalid email address");
            }

            // After a refused start this refresh re-enables the buttons; after a started request
            // it disables them while _processing is true.
            this.UpdateUIControls();
        }

        private void UpdateGetCodeResultMessageBox(string message)
        {
            if (this.InvokeRequired)
            {
                UpdateGetCodeResultMessageBoxCallback call = UpdateGetCodeResultMessageBox;
                // The message travels to the UI thread as the single element of Invoke's argument
                // array.
                Invoke(call, new object[] { message });
            }
            else
            {
                GetCodeResultMessageBox.Text = message;
            }
        }

        private void UpdateLoginResultMessageBox(string message)
        {
            if (this.InvokeRequired)
            {
                UpdateLoginResultMessageBoxCallback call = UpdateLoginResultMessageBox;
                Invoke(call, new object[] { message });
            }
            else
            {
                LoginResultMessageBox.Text = message;
            }
        }

        private void LoginButton_Click(Object sender, EventArgs e)
        {
            // Clears the code-request message so only the login outcome is shown.
            this.UpdateGetCodeResultMessageBox("");

            if (GeneralHelper.IsValidEmail(this.EmailAddress.Text) && !string.IsNullOrWhiteSpace(this.LoginCode.Text))
            {
                this._processing = true;
                // As with the code request, false means no finished event will arrive, so
                // _processing is reset in the else branch.
                if (this._applicationController.LoginWithEmailAddress(this.EmailAddress.Text, this.LoginCode.Text))
                {
                    this.UpdateLoginResultMessageBox("Logging in...");
                }
                else
                {
                    this.UpdateLoginResultMessageBox("There was a problem trying to login, if there is a job already running then please stop it first. If this problem persists please generate a report in the help menu and send it to support.");
                    this._processing = false;
                }
            }
            else
            {
                this.UpdateLoginResultMessageBox("Invalid email address or login code");
            }

            this.UpdateUIControls();
        }

        private void GetStartedWithEmailGUI_Load(Object sender, EventArgs e)
        {
            this.InstructionsLabel.Text = "Create or login to your account by entering your email address and temporary login code.";
            // Prefills the address saved in the application settings. The explicit refresh
            // afterwards covers an empty or unchanged value, for which TextChanged does not fire.
            this.EmailAddress.Text = this._applicationController.GetApplicationSettings().EmailAddress;
            this.UpdateUIControls();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The two event subscriptions are removed only when disposing is true, matching the
        /// additions in the constructor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            if (disposing)
            {
                this._applicationController.GenerateLoginCodeFinishedEvent -= this.HandleGenerateLoginCodeFinishedEvent;
                this._applicationController.LoginWithEmailFinishedEvent -= this.HandleLoginWithEmailFinishedEvent;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// A nine-row table holds the controls. Both message boxes sit in the 50% rows, which split
        /// whatever height the fixed rows leave.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.label1 = new Label();
            this.EmailAddress = new TextBox();
            this.label2 = new Label();
            this.LoginCode = new TextBox();
            this.GetCodeButton = new Button();
            this.LoginButton = new Button();
            this.CancelGetStartedButton = new Button();
            this.LoginResultMessageBox = new TextBox();
            this.GetCodeResultMessageBox = new TextBox();
            this.InstructionsLabel = new Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 65.78947F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 34.21053F));
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.EmailAddress, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.LoginCode, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.GetCodeButton, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.LoginButton, 1, 8);
            this.tableLayoutPanel1.Controls.Add(this.CancelGetStartedButton, 0, 8);
            this.tableLayoutPanel1.Controls.Add(this.LoginResultMessageBox, 0, 7);
            this.tableLayoutPanel1.Controls.Add(this.GetCodeResultMessageBox, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.InstructionsLabel, 0, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Margin = new Padding(4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 9;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 58F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 96F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 76F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 58F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 96F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 58F));
            this.tableLayoutPanel1.Size = new Size(608, 755);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(4, 133);
            this.label1.Margin = new Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(150, 25);
            this.label1.TabIndex = 0;
            this.label1.Text = "Email Address";
            // 
            // EmailAddress
            // 
            this.EmailAddress.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.tableLayoutPanel1.SetColumnSpan(this.EmailAddress, 2);
            this.EmailAddress.Location = new Point(4, 190);
            this.EmailAddress.Margin = new Padding(4);
            this.EmailAddress.Name = "EmailAddress";
            this.EmailAddress.Size = new Size(600, 31);
            this.EmailAddress.TabIndex = 1;
            this.EmailAddress.TextChanged += this.TextboxTextChanged;
            // 
            // label2
            // 
            this.label2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.label2.AutoSize = true;
            this.label2.Location = new Point(6, 469);
            this.label2.Margin = new Padding(6, 0, 6, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(122, 25);
            this.label2.TabIndex = 2;
            this.label2.Text = "Login Code";
            // 
            // LoginCode
            // 
            this.LoginCode.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.tableLayoutPanel1.SetColumnSpan(this.LoginCode, 2);
            this.LoginCode.Location = new Point(6, 526);
            this.LoginCode.Margin = new Padding(6);
            this.LoginCode.Name = "LoginCode";
            this.LoginCode.Size = new Size(596, 31);
            this.LoginCode.TabIndex = 3;
            this.LoginCode.TextChanged += this.TextboxTextChanged;
            // 
            // GetCodeButton
            // 
            this.GetCodeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.GetCodeButton.Location = new Point(452, 260);
            this.GetCodeButton.Margin = new Padding(6);
            this.GetCodeButton.Name = "GetCodeButton";
            this.GetCodeButton.Size = new Size(150, 44);
            this.GetCodeButton.TabIndex = 4;
            this.GetCodeButton.Text = "Get Code";
            this.GetCodeButton.UseVisualStyleBackColor = true;
            this.GetCodeButton.Click += this.GetCodeButton_Click;
            // 
            // LoginButton
            // 
            this.LoginButton.Anchor = AnchorStyles.Right;
            this.LoginButton.Location = new Point(452, 703);
            this.LoginButton.Margin = new Padding(6);
            this.LoginButton.Name = "LoginButton";
            this.LoginButton.Size = new Size(150, 44);
            this.LoginButton.TabIndex = 6;
            this.LoginButton.Text = "Login";
            this.LoginButton.UseVisualStyleBackColor = true;
            this.LoginButton.Click += this.LoginButton_Click;
            // 
            // CancelGetStartedButton
            // 
            this.CancelGetStartedButton.Anchor = AnchorStyles.Right;
            this.CancelGetStartedButton.Location = new Point(243, 703);
            this.CancelGetStartedButton.Margin = new Padding(6);
            this.CancelGetStartedButton.Name = "CancelGetStartedButton";
            this.CancelGetStartedButton.Size = new Size(150, 44);
            this.CancelGetStartedButton.TabIndex = 5;
            this.CancelGetStartedButton.Text = "Cancel";
            this.CancelGetStartedButton.UseVisualStyleBackColor = true;
            this.CancelGetStartedButton.Click += this.CancelButton_Click;
            // 
            // LoginResultMessageBox
            // 
            this.LoginResultMessageBox.BorderStyle = BorderStyle.None;
            this.tableLayoutPanel1.SetColumnSpan(this.LoginResultMessageBox, 2);
            this.LoginResultMessageBox.Dock = DockStyle.Fill;
            this.LoginResultMessageBox.Location = new Point(3, 593);
            this.LoginResultMessageBox.Multiline = true;
            this.LoginResultMessageBox.Name = "LoginResultMessageBox";
            this.LoginResultMessageBox.ReadOnly = true;
            this.LoginResultMessageBox.Size = new Size(602, 100);
            this.LoginResultMessageBox.TabIndex = 7;
            this.LoginResultMessageBox.TextAlign = HorizontalAlignment.Center;
            // 
            // GetCodeResultMessageBox
            // 
            this.GetCodeResultMessageBox.BorderStyle = BorderStyle.None;
            this.tableLayoutPanel1.SetColumnSpan(this.GetCodeResultMessageBox, 2);
            this.GetCodeResultMessageBox.Dock = DockStyle.Fill;
            this.GetCodeResultMessageBox.Location = new Point(3, 333);
            this.GetCodeResultMessageBox.Multiline = true;
            this.GetCodeResultMessageBox.Name = "GetCodeResultMessageBox";
            this.GetCodeResultMessageBox.ReadOnly = true;
            this.GetCodeResultMessageBox.Size = new Size(602, 100);
            this.GetCodeResultMessageBox.TabIndex = 8;
            this.GetCodeResultMessageBox.TextAlign = HorizontalAlignment.Center;
            // 
            // InstructionsLabel
            // 
            this.InstructionsLabel.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.InstructionsLabel, 2);
            this.InstructionsLabel.Dock = DockStyle.Fill;
            this.InstructionsLabel.Location = new Point(3, 0);
            this.InstructionsLabel.Name = "InstructionsLabel";
            this.InstructionsLabel.Size = new Size(602, 100);
            this.InstructionsLabel.TabIndex = 9;
            this.InstructionsLabel.Text = "InstructionsLabel";
            this.InstructionsLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // GetStartedWithEmailGUI
            // 
            this.AutoScaleDimensions = new SizeF(12F, 25F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(608, 755);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Margin = new Padding(4);
            this.Name = "GetStartedWithEmailGUI";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Get Started with Email";
            this.Load += this.GetStartedWithEmailGUI_Load;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
