namespace Sollavan
{
  partial class SyncNetworkDestinationDialog
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null)) components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.TargetAddressInput = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.OkButton = new System.Windows.Forms.Button();
      this.CancelTargetButton = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // TargetAddressInput
      // 
      this.TargetAddressInput.Location = new System.Drawing.Point(15, 40);
      this.TargetAddressInput.Name = "TargetAddressInput";
      this.TargetAddressInput.Size = new System.Drawing.Size(255, 22);
      this.TargetAddressInput.TabIndex = 0;
      this.TargetAddressInput.TextChanged += new System.EventHandler(this.TargetAddressInputTextChanged);
      this.TargetAddressInput.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TargetAddressInputKeyPress);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(12, 20);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(132, 17);
      this.label1.TabIndex = 1;
      this.label1.Text = "Target (IP Address)";
      // 
      // OkButton
      // 
      this.OkButton.Enabled = false;
      this.OkButton.Location = new System.Drawing.Point(195, 81);
      this.OkButton.Name = "OkButton";
      this.OkButton.Size = new System.Drawing.Size(75, 27);
      this.OkButton.TabIndex = 2;
      this.OkButton.Text = "Ok";
      this.OkButton.UseVisualStyleBackColor = true;
      this.OkButton.Click += new System.EventHandler(this.OkButtonClick);
      // 
      // CancelTargetButton
      // 
      this.CancelTargetButton.Location = new System.Drawing.Point(114, 81);
      this.CancelTargetButton.Name = "CancelTargetButton";
      this.CancelTargetButton.Size = new System.Drawing.Size(75, 27);
      this.CancelTargetButton.TabIndex = 3;
      this.CancelTargetButton.Text = "Cancel";
      this.CancelTargetButton.UseVisualStyleBackColor = true;
      this.CancelTargetButton.Click += new System.EventHandler(this.CancelTargetButtonClick);
      // 
      // SyncNetworkDestinationDialog
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(282, 119);
      this.Controls.Add(this.CancelTargetButton);
      this.Controls.Add(this.OkButton);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.TargetAddressInput);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SyncNetworkDestinationDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Choose Target";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.TextBox TargetAddressInput;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button OkButton;
    private System.Windows.Forms.Button CancelTargetButton;
  }
}
