using System.Drawing;
using System.Windows.Forms;

namespace Sollavan.ShoppingCart
{
    partial class StoreShoppingCartUI
    {
        /// <summary>
        /// Designer variable used to keep track of non-visual components.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes resources used by the control.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.MainLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.InstructionsLabel = new System.Windows.Forms.Label();
            this.AddTracksButton = new System.Windows.Forms.Button();
            this.ViewCartButton = new System.Windows.Forms.Button();
            this.StoreBrowser = new System.Windows.Forms.WebBrowser();
            this.OpenInButton = new System.Windows.Forms.Button();
            this.DoneButton = new System.Windows.Forms.Button();
            this.MessageClearTimer = new System.Windows.Forms.Timer(this.components);
            this.MainLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainLayoutPanel
            // 
            this.MainLayoutPanel.ColumnCount = 5;
            this.MainLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.MainLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 81F));
            this.MainLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 61F));
            this.MainLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 93F));
            this.MainLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 57F));
            this.MainLayoutPanel.Controls.Add(this.InstructionsLabel, 0, 1);
            this.MainLayoutPanel.Controls.Add(this.AddTracksButton, 1, 1);
            this.MainLayoutPanel.Controls.Add(this.ViewCartButton, 2, 1);
            this.MainLayoutPanel.Controls.Add(this.StoreBrowser, 0, 0);
            this.MainLayoutPanel.Controls.Add(this.OpenInButton, 3, 1);
            this.MainLayoutPanel.Controls.Add(this.DoneButton, 4, 1);
            this.MainLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.MainLayoutPanel.Margin = new System.Windows.Forms.Padding(2);
            this.MainLayoutPanel.Name = "MainLayoutPanel";
            this.MainLayoutPanel.RowCount = 2;
            this.MainLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.MainLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 65F));
            this.MainLayoutPanel.Size = new System.Drawing.Size(806, 489);
            this.MainLayoutPanel.TabIndex = 0;
            // 
            // InstructionsLabel
            // 
            this.InstructionsLabel.AutoSize = true;
            this.InstructionsLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.InstructionsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.InstructionsLabel.ForeColor = System.Drawing.Color.Maroon;
            this.InstructionsLabel.Location = new System.Drawing.Point(2, 424);
            this.InstructionsLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.InstructionsLabel.Name = "InstructionsLabel";
            this.InstructionsLabel.Size = new System.Drawing.Size(510, 65);
            this.InstructionsLabel.TabIndex = 4;
            this.InstructionsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // AddTracksButton
            // 
            this.AddTracksButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.AddTracksButton.Location = new System.Drawing.Point(516, 436);
            this.AddTracksButton.Margin = new System.Windows.Forms.Padding(2);
            this.AddTracksButton.Name = "AddTracksButton";
            this.AddTracksButton.Size = new System.Drawing.Size(77, 41);
            this.AddTracksButton.TabIndex = 2;
            this.AddTracksButton.Text = "Put Tracks in Cart";
            this.AddTracksButton.UseVisualStyleBackColor = true;
            this.AddTracksButton.Click += new System.EventHandler(this.AddTracksButtonClick);
            // 
            // ViewCartButton
            // 
            this.ViewCartButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.ViewCartButton.Location = new System.Drawing.Point(598, 436);
            this.ViewCartButton.Margin = new System.Windows.Forms.Padding(2);
            this.ViewCartButton.Name = "ViewCartButton";
            this.ViewCartButton.Size = new System.Drawing.Size(56, 41);
            this.ViewCartButton.TabIndex = 5;
            this.ViewCartButton.Text = "View Cart";
            this.ViewCartButton.UseVisualStyleBackColor = true;
            this.ViewCartButton.Click += new System.EventHandler(this.ViewCartButtonClick);
            // 
            // StoreBrowser
            // 
            this.StoreBrowser.AllowWebBrowserDrop = false;
            this.MainLayoutPanel.SetColumnSpan(this.StoreBrowser, 5);
            this.StoreBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.StoreBrowser.Location = new System.Drawing.Point(2, 2);
            this.StoreBrowser.Margin = new System.Windows.Forms.Padding(2);
            this.StoreBrowser.MinimumSize = new System.Drawing.Size(15, 16);
            this.StoreBrowser.Name = "StoreBrowser";
            this.StoreBrowser.ScriptErrorsSuppressed = true;
            this.StoreBrowser.Size = new System.Drawing.Size(802, 420);
            this.StoreBrowser.TabIndex = 6;
            this.StoreBrowser.WebBrowserShortcutsEnabled = false;
            // 
            // OpenInButton
            // 
            this.OpenInButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.OpenInButton.Location = new System.Drawing.Point(674, 436);
            this.OpenInButton.Margin = new System.Windows.Forms.Padding(2);
            this.OpenInButton.Name = "OpenInButton";
            this.OpenInButton.Size = new System.Drawing.Size(56, 41);
            this.OpenInButton.TabIndex = 7;
            this.OpenInButton.Text = "Open in Browser";
            this.OpenInButton.UseVisualStyleBackColor = true;
            this.OpenInButton.Click += new System.EventHandler(this.OpenInButtonClick);
            // 
            // DoneButton
            // 
            this.DoneButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.DoneButton.Location = new System.Drawing.Point(752, 436);
            this.DoneButton.Margin = new System.Windows.Forms.Padding(2);
            this.DoneButton.Name = "DoneButton";
            this.DoneButton.Size = new System.Drawing.Size(52, 41);
            this.DoneButton.TabIndex = 0;
            this.DoneButton.Text = "Done";
            this.DoneButton.UseVisualStyleBackColor = true;
            this.DoneButton.Click += new System.EventHandler(this.DoneButtonClick);
            // 
            // MessageClearTimer
            // 
            this.MessageClearTimer.Interval = 8000;
            this.MessageClearTimer.Tick += new System.EventHandler(this.MessageClearTimerTick);
            // 
            // StoreShoppingCartUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(806, 489);
            this.Controls.Add(this.MainLayoutPanel);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MinimizeBox = false;
            this.Name = "StoreShoppingCartUI";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Buy at Store";
            this.Load += new System.EventHandler(this.StoreShoppingCartUILoad);
            this.Shown += new System.EventHandler(this.StoreShoppingCartUIShown);
            this.MainLayoutPanel.ResumeLayout(false);
            this.MainLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel MainLayoutPanel;
        private System.Windows.Forms.Button DoneButton;
        private System.Windows.Forms.Button AddTracksButton;
        private System.Windows.Forms.Label InstructionsLabel;
        private System.Windows.Forms.Button ViewCartButton;
        private System.Windows.Forms.WebBrowser StoreBrowser;
        private System.Windows.Forms.Button OpenInButton;
        private System.Windows.Forms.Timer MessageClearTimer;
    }
}
