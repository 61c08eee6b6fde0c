/*
 * A dialog for viewing, replacing or removing the stored username and password for one wallet key.
 * The constructor loads the credential record through ApplicationLogic and fills the title,
 * description and username from it. If no record comes back, the form closes itself as soon as it
 * loads. OK saves the entered pair through the controller, and Remove deletes the record after a
 * Yes/No confirmation; both then close the dialog. The password field is never prefilled, so OK
 * stays disabled until a password is typed.
 */
namespace Sollavan
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using Core;
    using Core.Authentication;

    public class ManageCredentialsGUI : Form
    {
        private readonly ApplicationLogic _applicationController;

        /// <summary>
        /// Assigned once in the constructor; when the lookup returns null, the form closes on Load.
        /// </summary>
        private PublicCredentialModel _credentialsToManage;

        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Button OkButton;
        private Button CancelUIButton;
        private Label label1;
        private TextBox UsernameTextField;
        private Label label2;
        private TextBox PasswordTextField;
        private Label label3;
        private Label WalletDescriptionLabel;
        private Button RemoveButton;

        /// <summary>
        /// InitializeComponent must run first because the rest of the constructor writes to the
        /// controls it creates.
        /// </summary>
        public ManageCredentialsGUI(ApplicationLogic applicationController, string walletKey)
        {
            this.InitializeComponent();

            this._applicationController = applicationController;
            this._credentialsToManage = this._applicationController.GetManagedCredentialsData(walletKey);

            if (this._credentialsToManage != null)
            {
                if ((this._credentialsToManage.WalletInfo != null) && !string.IsNullOrEmpty(this._credentialsToManage.WalletInfo.Label))
                {
                    this.Text = "Manage " + this._credentialsToManage.WalletInfo.Label + " Credentials";
                }

                if ((this._credentialsToManage.WalletInfo != null) && !string.IsNullOrEmpty(this._credentialsToManage.WalletInfo.Description))
                {
                    this.WalletDescriptionLabel.Text = this._credentialsToManage.WalletInfo.Description;
                }

                // Setting the username raises TextChanged, which calls UpdateControls; that method
                // reads _credentialsToManage, so the record has to be assigned before this line.
                if (!string.IsNullOrEmpty(this._credentialsToManage.Username))
                {
                    this.UsernameTextField.Text = this._credentialsToManage.Username;
                }

                this.UpdateControls();
            }
            else
            {
                // Closing is deferred to the Load event because the form is not shown yet while
                // the constructor runs.
                this.Load += (sender, e) => this.Close();
            }
        }

        private void UpdateControls()
        {
            this.OkButton.Enabled = !string.IsNullOrEmpty(this.UsernameTextField.Text) && !string.IsNullOrEmpty(this.PasswordTextField.Text);
            // Remove depends on the username in the loaded record, not on the text field. For
            // example, if the stored username is empty and the user types one, OK can become
            // enabled while Remove stays disabled.
            this.RemoveButton.Enabled = !string.IsNullOrEmpty(this._credentialsToManage.Username);
        }

        private void CancelButtonClick(Object sender, EventArgs e)
        {
            this.Close();
        }

        private void OkButtonClick(Object sender, EventArgs e)
        {
            // Repeats the enabled-state check, so saving happens only when both fields are
            // non-empty.
            if (!string.IsNullOrEmpty(this.UsernameTextField.Text) && !string.IsNullOrEmpty(this.PasswordTextField.Text))
            {
                this._applicationController.UpdateManagedCredentials(this._credentialsToManage.WalletKey, this.UsernameTextField.Text, this.PasswordTextField.Text);
                this.Close();
            }
        }

        private void TextFieldTextChanged(Object sender, EventArgs e)
        {
            this.UpdateControls();
        }

        private void RemoveButtonClick(Object sender, EventArgs e)
        {
            // When WalletInfo is null the prompt uses an empty label, giving "remove your
            // credentials?".
            MessageResult response = GUIHelper.ShowMessageAndGetResponse("Remove credentials", "Are you sure you want to completely remove your " + (this._credentialsToManage.WalletInfo != null ? this._credentialsToManage.WalletInfo.Label : string.Empty) + " credentials?", MessageType.Question, MessageButtons.YesNo);

            if (response == MessageResult.Yes)
            {
                this._applicationController.RemoveManagedCredentials(this._credentialsToManage.WalletKey);
                this.Close();
            }
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The description label sits in the 100% row and takes whatever height the fixed-size rows
        /// leave.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.OkButton = new Button();
            this.CancelUIButton = new Button();
            this.label1 = new Label();
            this.UsernameTextField = new TextBox();
            this.label2 = new Label();
            this.PasswordTextField = new TextBox();
            this.label3 = new Label();
            this.WalletDescriptionLabel = new Label();
            this.RemoveButton = new Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 180F));
            this.tableLayoutPanel1.Controls.Add(this.OkButton, 1, 6);
            this.tableLayoutPanel1.Controls.Add(this.CancelUIButton, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.UsernameTextField, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.PasswordTextField, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.WalletDescriptionLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.RemoveButton, 1, 5);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Margin = new Padding(6, 6, 6, 6);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 7;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 96F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 58F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 58F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 58F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 77F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 96F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 38F));
            this.tableLayoutPanel1.Size = new Size(642, 602);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // OkButton
            // 
            this.OkButton.Anchor = AnchorStyles.Right;
            this.OkButton.Location = new Point(472, 532);
            this.OkButton.Margin = new Padding(6, 6, 20, 6);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new Size(150, 44);
            this.OkButton.TabIndex = 0;
            this.OkButton.Text = "Ok";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += this.OkButtonClick;
            // 
            // CancelUIButton
            // 
            this.CancelUIButton.Anchor = AnchorStyles.Right;
            this.CancelUIButton.Location = new Point(292, 532);
            this.CancelUIButton.Margin = new Padding(6, 6, 20, 6);
            this.CancelUIButton.Name = "CancelUIButton";
            this.CancelUIButton.Size = new Size(150, 44);
            this.CancelUIButton.TabIndex = 1;
            this.CancelUIButton.Text = "Cancel";
            this.CancelUIButton.UseVisualStyleBackColor = true;
            this.CancelUIButton.Click += this.CancelButtonClick;
            // 
            // label1
            // 
            this.label1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new Point(20, 281);
            this.label1.Margin = new Padding(20, 0, 6, 6);
            this.label1.Name = "label1";
            this.label1.Size = new Size(121, 26);
            this.label1.TabIndex = 2;
            this.label1.Text = "Username";
            // 
            // UsernameTextField
            // 
            this.UsernameTextField.Location = new Point(20, 319);
            this.UsernameTextField.Margin = new Padding(20, 6, 6, 6);
            this.UsernameTextField.MaxLength = 100;
            this.UsernameTextField.Name = "UsernameTextField";
            this.UsernameTextField.Size = new Size(396, 31);
            this.UsernameTextField.TabIndex = 3;
            this.UsernameTextField.TextChanged += this.TextFieldTextChanged;
            // 
            // label2
            // 
            this.label2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new Point(20, 397);
            this.label2.Margin = new Padding(20, 0, 6, 6);
            this.label2.Name = "label2";
            this.label2.Size = new Size(116, 26);
            this.label2.TabIndex = 4;
            this.label2.Text = "Password";
            // 
            // PasswordTextField
            // 
            this.PasswordTextField.Location = new Point(20, 435);
            this.PasswordTextField.Margin = new Padding(20, 6, 6, 6);
            this.PasswordTextField.MaxLength = 100;
            this.PasswordTextField.Name = "PasswordTextField";
            this.PasswordTextField.PasswordChar = '*';
            this.PasswordTextField.Size = new Size(396, 31);
            this.PasswordTextField.TabIndex = 5;
            this.PasswordTextField.TextChanged += this.TextFieldTextChanged;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.label3, 2);
            this.label3.Dock = DockStyle.Fill;
            this.label3.Location = new Point(20, 178);
            this.label3.Margin = new Padding(20, 19, 20, 19);
            this.label3.Name = "label3";
            this.label3.Size = new Size(602, 58);
            this.label3.TabIndex = 7;
            this.label3.Text = "These credentials are encrypted and stored locally but are not synched across your devices.";
            // 
            // WalletDescriptionLabel
            // 
            this.WalletDescriptionLabel.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.WalletDescriptionLabel, 2);
            this.WalletDescriptionLabel.Dock = DockStyle.Fill;
            this.WalletDescriptionLabel.Location = new Point(20, 19);
            this.WalletDescriptionLabel.Margin = new Padding(20, 19, 20, 19);
            this.WalletDescriptionLabel.Name = "WalletDescriptionLabel";
            this.WalletDescriptionLabel.Size = new Size(602, 121);
            this.WalletDescriptionLabel.TabIndex = 8;
            // 
            // RemoveButton
            // 
            this.RemoveButton.Anchor = AnchorStyles.None;
            this.RemoveButton.Location = new Point(470, 445);
            this.RemoveButton.Margin = new Padding(6, 6, 20, 6);
            this.RemoveButton.Name = "RemoveButton";
            this.RemoveButton.Size = new Size(150, 44);
            this.RemoveButton.TabIndex = 9;
            this.RemoveButton.Text = "Remove";
            this.RemoveButton.UseVisualStyleBackColor = true;
            this.RemoveButton.Click += this.RemoveButtonClick;
            // 
            // ManageCredentialsGUI
            // 
            this.AutoScaleDimensions = new SizeF(12F, 25F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(642, 602);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Margin = new Padding(6, 6, 6, 6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ManageCredentialsGUI";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Manage Credentials";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
