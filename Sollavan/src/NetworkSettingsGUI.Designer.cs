namespace Sollavan
{
  partial class NetworkSettingsGUI
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null)) components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      UseProxyCheckBox = new System.Windows.Forms.CheckBox();
      AddressLabel = new System.Windows.Forms.Label();
      ProxyAddressTextBox = new System.Windows.Forms.TextBox();
      UsernameLabel = new System.Windows.Forms.Label();
      ProxyUsernameTextBox = new System.Windows.Forms.TextBox();
      PasswordLabel = new System.Windows.Forms.Label();
      ProxyPasswordTextBox = new System.Windows.Forms.TextBox();
      OkButton = new System.Windows.Forms.Button();
      CancelSettingsButton = new System.Windows.Forms.Button();
      SuspendLayout();
      // 
      // UseProxyCheckBox
      // 
      UseProxyCheckBox.AutoSize = true;
      UseProxyCheckBox.Location = new System.Drawing.Point(15, 15);
      UseProxyCheckBox.Name = "UseProxyCheckBox";
      UseProxyCheckBox.Size = new System.Drawing.Size(136, 17);
      UseProxyCheckBox.TabIndex = 0;
      UseProxyCheckBox.Text = "Connect through a proxy";
      UseProxyCheckBox.UseVisualStyleBackColor = true;
      UseProxyCheckBox.CheckedChanged += new System.EventHandler(UseProxyCheckBoxCheckedChanged);
      // 
      // AddressLabel
      // 
      AddressLabel.AutoSize = true;
      AddressLabel.Location = new System.Drawing.Point(12, 47);
      AddressLabel.Name = "AddressLabel";
      AddressLabel.Size = new System.Drawing.Size(45, 13);
      AddressLabel.TabIndex = 1;
      AddressLabel.Text = "Address";
      // 
      // ProxyAddressTextBox
      // 
      ProxyAddressTextBox.Location = new System.Drawing.Point(90, 44);
      ProxyAddressTextBox.Name = "ProxyAddressTextBox";
      ProxyAddressTextBox.Size = new System.Drawing.Size(230, 20);
      ProxyAddressTextBox.TabIndex = 2;
      // 
      // UsernameLabel
      // 
      UsernameLabel.AutoSize = true;
      UsernameLabel.Location = new System.Drawing.Point(12, 76);
      UsernameLabel.Name = "UsernameLabel";
      UsernameLabel.Size = new System.Drawing.Size(55, 13);
      UsernameLabel.TabIndex = 3;
      UsernameLabel.Text = "Username";
      // 
      // ProxyUsernameTextBox
      // 
      ProxyUsernameTextBox.Location = new System.Drawing.Point(90, 73);
      ProxyUsernameTextBox.Name = "ProxyUsernameTextBox";
      ProxyUsernameTextBox.Size = new System.Drawing.Size(230, 20);
      ProxyUsernameTextBox.TabIndex = 4;
      // 
      // PasswordLabel
      // 
      PasswordLabel.AutoSize = true;
      PasswordLabel.Location = new System.Drawing.Point(12, 105);
      PasswordLabel.Name = "PasswordLabel";
      PasswordLabel.Size = new System.Drawing.Size(53, 13);
      PasswordLabel.TabIndex = 5;
      PasswordLabel.Text = "Password";
      // 
      // ProxyPasswordTextBox
      // 
      ProxyPasswordTextBox.Location = new System.Drawing.Point(90, 102);
      ProxyPasswordTextBox.Name = "ProxyPasswordTextBox";
      ProxyPasswordTextBox.Size = new System.Drawing.Size(230, 20);
      ProxyPasswordTextBox.TabIndex = 6;
      ProxyPasswordTextBox.UseSystemPasswordChar = true;
      // 
      // OkButton
      // 
      OkButton.Location = new System.Drawing.Point(164, 140);
      OkButton.Name = "OkButton";
      OkButton.Size = new System.Drawing.Size(75, 23);
      OkButton.TabIndex = 7;
      OkButton.Text = "Ok";
      OkButton.UseVisualStyleBackColor = true;
      OkButton.Click += new System.EventHandler(OkButtonClick);
      // 
      // CancelSettingsButton
      // 
      CancelSettingsButton.Location = new System.Drawing.Point(245, 140);
      CancelSettingsButton.Name = "CancelSettingsButton";
      CancelSettingsButton.Size = new System.Drawing.Size(75, 23);
      CancelSettingsButton.TabIndex = 8;
      CancelSettingsButton.Text = "Cancel";
      CancelSettingsButton.UseVisualStyleBackColor = true;
      CancelSettingsButton.Click += new System.EventHandler(CancelSettingsButtonClick);
      // 
      // NetworkSettingsGUI
      // 
      AcceptButton = OkButton;
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      CancelButton = CancelSettingsButton;
      ClientSize = new System.Drawing.Size(334, 175);
      Controls.Add(UseProxyCheckBox);
      Controls.Add(AddressLabel);
      Controls.Add(ProxyAddressTextBox);
      Controls.Add(UsernameLabel);
      Controls.Add(ProxyUsernameTextBox);
      Controls.Add(PasswordLabel);
      Controls.Add(ProxyPasswordTextBox);
      Controls.Add(OkButton);
      Controls.Add(CancelSettingsButton);
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "NetworkSettingsGUI";
      ShowIcon = false;
      ShowInTaskbar = false;
      StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      Text = "Network Settings";
      Activated += new System.EventHandler(NetworkSettingsGUIActivated);
      ResumeLayout(false);
      PerformLayout();
    }

    private System.Windows.Forms.CheckBox UseProxyCheckBox;
    private System.Windows.Forms.Label AddressLabel;
    private System.Windows.Forms.TextBox ProxyAddressTextBox;
    private System.Windows.Forms.Label UsernameLabel;
    private System.Windows.Forms.TextBox ProxyUsernameTextBox;
    private System.Windows.Forms.Label PasswordLabel;
    private System.Windows.Forms.TextBox ProxyPasswordTextBox;
    private System.Windows.Forms.Button OkButton;
    private System.Windows.Forms.Button CancelSettingsButton;
  }
}
