namespace Sollavan
{
  partial class ManageDevicesGUI
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null)) components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      DevicesListView = new System.Windows.Forms.ListView();
      DeviceColumn = new System.Windows.Forms.ColumnHeader();
      PlatformColumn = new System.Windows.Forms.ColumnHeader();
      VersionColumn = new System.Windows.Forms.ColumnHeader();
      TimesUsedColumn = new System.Windows.Forms.ColumnHeader();
      LastUsedColumn = new System.Windows.Forms.ColumnHeader();
      PlatformImageList = new System.Windows.Forms.ImageList(components);
      StatusLabel = new System.Windows.Forms.Label();
      RemoveButton = new System.Windows.Forms.Button();
      CloseDevicesButton = new System.Windows.Forms.Button();
      SuspendLayout();
      // 
      // DevicesListView
      // 
      DevicesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { DeviceColumn, PlatformColumn, VersionColumn, TimesUsedColumn, LastUsedColumn });
      DevicesListView.FullRowSelect = true;
      DevicesListView.HideSelection = false;
      DevicesListView.Location = new System.Drawing.Point(12, 12);
      DevicesListView.MultiSelect = false;
      DevicesListView.Name = "DevicesListView";
      DevicesListView.Size = new System.Drawing.Size(660, 220);
      DevicesListView.SmallImageList = PlatformImageList;
      DevicesListView.TabIndex = 0;
      DevicesListView.UseCompatibleStateImageBehavior = false;
      DevicesListView.View = System.Windows.Forms.View.Details;
      DevicesListView.SelectedIndexChanged += new System.EventHandler(DevicesListViewSelectedIndexChanged);
      DeviceColumn.Text = "Device";
      DeviceColumn.Width = 330;
      PlatformColumn.Text = "Platform";
      PlatformColumn.Width = 80;
      VersionColumn.Text = "Version";
      VersionColumn.Width = 70;
      TimesUsedColumn.Text = "Times used";
      TimesUsedColumn.Width = 70;
      LastUsedColumn.Text = "Last used";
      LastUsedColumn.Width = 105;
      // 
      // PlatformImageList
      // 
      PlatformImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
      PlatformImageList.ImageSize = new System.Drawing.Size(16, 16);
      PlatformImageList.Images.Add("Windows", global::Sollavan.Properties.Resources.PlatformIcon_Windows);
      PlatformImageList.Images.Add("Mac", global::Sollavan.Properties.Resources.PlatformIcon_Mac);
      PlatformImageList.Images.Add("iOS", global::Sollavan.Properties.Resources.PlatformIcon_iOS);
      PlatformImageList.Images.Add("Unknown", global::Sollavan.Properties.Resources.PlatformIcon_Unknown);
      // 
      // StatusLabel
      // 
      StatusLabel.AutoEllipsis = true;
      StatusLabel.Location = new System.Drawing.Point(12, 245);
      StatusLabel.Name = "StatusLabel";
      StatusLabel.Size = new System.Drawing.Size(490, 18);
      StatusLabel.TabIndex = 1;
      // 
      // RemoveButton
      // 
      RemoveButton.Location = new System.Drawing.Point(516, 241);
      RemoveButton.Name = "RemoveButton";
      RemoveButton.Size = new System.Drawing.Size(75, 23);
      RemoveButton.TabIndex = 2;
      RemoveButton.Text = "Remove";
      RemoveButton.UseVisualStyleBackColor = true;
      RemoveButton.Click += new System.EventHandler(RemoveButtonClick);
      // 
      // CloseDevicesButton
      // 
      CloseDevicesButton.Location = new System.Drawing.Point(597, 241);
      CloseDevicesButton.Name = "CloseDevicesButton";
      CloseDevicesButton.Size = new System.Drawing.Size(75, 23);
      CloseDevicesButton.TabIndex = 3;
      CloseDevicesButton.Text = "Close";
      CloseDevicesButton.UseVisualStyleBackColor = true;
      CloseDevicesButton.Click += new System.EventHandler(CloseDevicesButtonClick);
      // 
      // ManageDevicesGUI
      // 
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      CancelButton = CloseDevicesButton;
      ClientSize = new System.Drawing.Size(684, 276);
      Controls.Add(DevicesListView);
      Controls.Add(StatusLabel);
      Controls.Add(RemoveButton);
      Controls.Add(CloseDevicesButton);
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "ManageDevicesGUI";
      ShowIcon = false;
      ShowInTaskbar = false;
      StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      Text = "Manage Devices";
      Activated += new System.EventHandler(ManageDevicesGUIActivated);
      VisibleChanged += new System.EventHandler(ManageDevicesGUIVisibleChanged);
      ResumeLayout(false);
    }

    private System.Windows.Forms.ListView DevicesListView;
    private System.Windows.Forms.ColumnHeader DeviceColumn;
    private System.Windows.Forms.ColumnHeader PlatformColumn;
    private System.Windows.Forms.ColumnHeader VersionColumn;
    private System.Windows.Forms.ColumnHeader TimesUsedColumn;
    private System.Windows.Forms.ColumnHeader LastUsedColumn;
    private System.Windows.Forms.ImageList PlatformImageList;
    private System.Windows.Forms.Label StatusLabel;
    private System.Windows.Forms.Button RemoveButton;
    private System.Windows.Forms.Button CloseDevicesButton;
  }
}
