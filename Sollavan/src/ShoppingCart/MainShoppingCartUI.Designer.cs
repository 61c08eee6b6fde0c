namespace Sollavan.ShoppingCart
{
    partial class MainShoppingCartUI
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainShoppingCartUI));
            this.CartUILayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.ScrollUpButton = new System.Windows.Forms.Button();
            this.ScrollDownButton = new System.Windows.Forms.Button();
            this.CartCollectionLayoutPanel = new System.Windows.Forms.Panel();
            this.DoneButton = new System.Windows.Forms.Button();
            this.TipsRichTextBox = new System.Windows.Forms.RichTextBox();
            this.CartItemContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.StoreCartContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.CartUILayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // CartUILayoutPanel
            // 
            this.CartUILayoutPanel.AllowDrop = true;
            this.CartUILayoutPanel.ColumnCount = 2;
            this.CartUILayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.CartUILayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            this.CartUILayoutPanel.Controls.Add(this.ScrollUpButton, 0, 0);
            this.CartUILayoutPanel.Controls.Add(this.ScrollDownButton, 0, 2);
            this.CartUILayoutPanel.Controls.Add(this.CartCollectionLayoutPanel, 0, 1);
            this.CartUILayoutPanel.Controls.Add(this.DoneButton, 1, 3);
            this.CartUILayoutPanel.Controls.Add(this.TipsRichTextBox, 0, 3);
            this.CartUILayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CartUILayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.CartUILayoutPanel.Margin = new System.Windows.Forms.Padding(2);
            this.CartUILayoutPanel.Name = "CartUILayoutPanel";
            this.CartUILayoutPanel.RowCount = 4;
            this.CartUILayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.CartUILayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.CartUILayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.CartUILayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 81F));
            this.CartUILayoutPanel.Size = new System.Drawing.Size(971, 615);
            this.CartUILayoutPanel.TabIndex = 0;
            // 
            // ScrollUpButton
            // 
            this.ScrollUpButton.AllowDrop = true;
            this.ScrollUpButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.CartUILayoutPanel.SetColumnSpan(this.ScrollUpButton, 2);
            this.ScrollUpButton.Location = new System.Drawing.Point(410, 5);
            this.ScrollUpButton.Margin = new System.Windows.Forms.Padding(2);
            this.ScrollUpButton.Name = "ScrollUpButton";
            this.ScrollUpButton.Size = new System.Drawing.Size(150, 6);
            this.ScrollUpButton.TabIndex = 3;
            this.ScrollUpButton.UseVisualStyleBackColor = true;
            this.ScrollUpButton.DragOver += new System.Windows.Forms.DragEventHandler(this.ScrollUpControlDragOver);
            // 
            // ScrollDownButton
            // 
            this.ScrollDownButton.AllowDrop = true;
            this.ScrollDownButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.CartUILayoutPanel.SetColumnSpan(this.ScrollDownButton, 2);
            this.ScrollDownButton.Location = new System.Drawing.Point(410, 523);
            this.ScrollDownButton.Margin = new System.Windows.Forms.Padding(2);
            this.ScrollDownButton.Name = "ScrollDownButton";
            this.ScrollDownButton.Size = new System.Drawing.Size(150, 6);
            this.ScrollDownButton.TabIndex = 4;
            this.ScrollDownButton.Text = "button1";
            this.ScrollDownButton.UseVisualStyleBackColor = true;
            this.ScrollDownButton.DragOver += new System.Windows.Forms.DragEventHandler(this.ScrollDownControlDragOver);
            // 
            // CartCollectionLayoutPanel
            // 
            this.CartCollectionLayoutPanel.AutoScroll = true;
            this.CartUILayoutPanel.SetColumnSpan(this.CartCollectionLayoutPanel, 2);
            this.CartCollectionLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CartCollectionLayoutPanel.Location = new System.Drawing.Point(2, 18);
            this.CartCollectionLayoutPanel.Margin = new System.Windows.Forms.Padding(2);
            this.CartCollectionLayoutPanel.Name = "CartCollectionLayoutPanel";
            this.CartCollectionLayoutPanel.Size = new System.Drawing.Size(967, 498);
            this.CartCollectionLayoutPanel.TabIndex = 5;
            // 
            // DoneButton
            // 
            this.DoneButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.DoneButton.Location = new System.Drawing.Point(913, 558);
            this.DoneButton.Margin = new System.Windows.Forms.Padding(2);
            this.DoneButton.Name = "DoneButton";
            this.DoneButton.Size = new System.Drawing.Size(56, 33);
            this.DoneButton.TabIndex = 1;
            this.DoneButton.Text = "Done";
            this.DoneButton.UseVisualStyleBackColor = true;
            this.DoneButton.Click += new System.EventHandler(this.DoneButtonClick);
            // 
            // TipsRichTextBox
            // 
            this.TipsRichTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.TipsRichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TipsRichTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TipsRichTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TipsRichTextBox.Location = new System.Drawing.Point(15, 536);
            this.TipsRichTextBox.Margin = new System.Windows.Forms.Padding(15, 2, 2, 2);
            this.TipsRichTextBox.Name = "TipsRichTextBox";
            this.TipsRichTextBox.Size = new System.Drawing.Size(894, 77);
            this.TipsRichTextBox.TabIndex = 6;
            this.TipsRichTextBox.Text = resources.GetString("TipsRichTextBox.Text");
            // 
            // CartItemContextMenuStrip
            // 
            this.CartItemContextMenuStrip.Name = "CartItemContextMenuStrip";
            this.CartItemContextMenuStrip.Size = new System.Drawing.Size(61, 4);
            this.CartItemContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.CartItemContextMenuStripOpening);
            // 
            // StoreCartContextMenuStrip
            // 
            this.StoreCartContextMenuStrip.Name = "StoreCartContextMenuStrip";
            this.StoreCartContextMenuStrip.Size = new System.Drawing.Size(61, 4);
            this.StoreCartContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.StoreCartContextMenuStripOpening);
            // 
            // MainShoppingCartUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(971, 615);
            this.Controls.Add(this.CartUILayoutPanel);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MinimizeBox = false;
            this.Name = "MainShoppingCartUI";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Buy Shortlist Tracks";
            this.Activated += new System.EventHandler(this.MainShoppingCartUI_Activated);
            this.Shown += new System.EventHandler(this.MainShoppingCartUIShown);
            this.CartUILayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel CartUILayoutPanel;
        private System.Windows.Forms.Button DoneButton;
        private System.Windows.Forms.Button ScrollUpButton;
        private System.Windows.Forms.Button ScrollDownButton;
        private System.Windows.Forms.ContextMenuStrip CartItemContextMenuStrip;
        private System.Windows.Forms.Panel CartCollectionLayoutPanel;
        private System.Windows.Forms.RichTextBox TipsRichTextBox;
        private System.Windows.Forms.ContextMenuStrip StoreCartContextMenuStrip;
    }
}
