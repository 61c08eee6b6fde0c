namespace Sollavan
{
    partial class TaggingGUI
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.TagButton = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.CopyGenreToClipboard = new System.Windows.Forms.Button();
            this.CopyYearToClipboard = new System.Windows.Forms.Button();
            this.FetchCoverArt = new System.Windows.Forms.Button();
            this.CopyLabelToClipboard = new System.Windows.Forms.Button();
            this.CopyRemixerToClipboard = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.Artist = new System.Windows.Forms.TextBox();
            this.CopyArtistToClipboard = new System.Windows.Forms.Button();
            this.CopyTitleToClipboard = new System.Windows.Forms.Button();
            this.CoverArt = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.Genre = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.Year = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.PublishingLabel = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.Remixer = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.Title = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.FileToTag = new System.Windows.Forms.TextBox();
            this.ChooseFileButton = new System.Windows.Forms.Button();
            this.TagFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.CancelTagButton = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.CoverArtAvatar = new System.Windows.Forms.PictureBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CoverArtAvatar)).BeginInit();
            this.SuspendLayout();
            // 
            // TagButton
            // 
            this.TagButton.Location = new System.Drawing.Point(466, 388);
            this.TagButton.Name = "TagButton";
            this.TagButton.Size = new System.Drawing.Size(96, 23);
            this.TagButton.TabIndex = 0;
            this.TagButton.Text = "Tag";
            this.TagButton.UseVisualStyleBackColor = true;
            this.TagButton.Click += new System.EventHandler(this.TagButtonClick);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.CopyGenreToClipboard);
            this.groupBox1.Controls.Add(this.CopyYearToClipboard);
            this.groupBox1.Controls.Add(this.FetchCoverArt);
            this.groupBox1.Controls.Add(this.CopyLabelToClipboard);
            this.groupBox1.Controls.Add(this.CopyRemixerToClipboard);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.Artist);
            this.groupBox1.Controls.Add(this.CopyArtistToClipboard);
            this.groupBox1.Controls.Add(this.CopyTitleToClipboard);
            this.groupBox1.Controls.Add(this.CoverArt);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.Genre);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.Year);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.PublishingLabel);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.Remixer);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.Title);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(206, 22);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(356, 270);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Tag Data";
            // 
            // CopyGenreToClipboard
            // 
            this.CopyGenreToClipboard.Location = new System.Drawing.Point(320, 199);
            this.CopyGenreToClipboard.Name = "CopyGenreToClipboard";
            this.CopyGenreToClipboard.Size = new System.Drawing.Size(28, 20);
            this.CopyGenreToClipboard.TabIndex = 20;
            this.CopyGenreToClipboard.Text = "..";
            this.CopyGenreToClipboard.UseVisualStyleBackColor = true;
            this.CopyGenreToClipboard.Click += new System.EventHandler(this.CopyGenreToClipboardClick);
            // 
            // CopyYearToClipboard
            // 
            this.CopyYearToClipboard.Location = new System.Drawing.Point(143, 198);
            this.CopyYearToClipboard.Name = "CopyYearToClipboard";
            this.CopyYearToClipboard.Size = new System.Drawing.Size(28, 20);
            this.CopyYearToClipboard.TabIndex = 19;
            this.CopyYearToClipboard.Text = "..";
            this.CopyYearToClipboard.UseVisualStyleBackColor = true;
            this.CopyYearToClipboard.Click += new System.EventHandler(this.CopyYearToClipboardClick);
            // 
            // FetchCoverArt
            // 
            this.FetchCoverArt.Image = global::Sollavan.Properties.Resources.download_coverart;
            this.FetchCoverArt.Location = new System.Drawing.Point(320, 237);
            this.FetchCoverArt.Name = "FetchCoverArt";
            this.FetchCoverArt.Size = new System.Drawing.Size(28, 20);
            this.FetchCoverArt.TabIndex = 18;
            this.FetchCoverArt.UseVisualStyleBackColor = true;
            this.FetchCoverArt.Click += new System.EventHandler(this.DownloadCoverArt);
            // 
            // CopyLabelToClipboard
            // 
            this.CopyLabelToClipboard.Location = new System.Drawing.Point(320, 161);
            this.CopyLabelToClipboard.Name = "CopyLabelToClipboard";
            this.CopyLabelToClipboard.Size = new System.Drawing.Size(28, 20);
            this.CopyLabelToClipboard.TabIndex = 17;
            this.CopyLabelToClipboard.Text = "..";
            this.CopyLabelToClipboard.UseVisualStyleBackColor = true;
            this.CopyLabelToClipboard.Click += new System.EventHandler(this.CopyLabelToClipboardClick);
            // 
            // CopyRemixerToClipboard
            // 
            this.CopyRemixerToClipboard.Location = new System.Drawing.Point(320, 119);
            this.CopyRemixerToClipboard.Name = "CopyRemixerToClipboard";
            this.CopyRemixerToClipboard.Size = new System.Drawing.Size(28, 20);
            this.CopyRemixerToClipboard.TabIndex = 16;
            this.CopyRemixerToClipboard.Text = "..";
            this.CopyRemixerToClipboard.UseVisualStyleBackColor = true;
            this.CopyRemixerToClipboard.Click += new System.EventHandler(this.CopyRemixerToClipboardClick);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(20, 27);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(30, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Artist";
            // 
            // Artist
            // 
            this.Artist.Location = new System.Drawing.Point(22, 43);
            this.Artist.Name = "Artist";
            this.Artist.Size = new System.Drawing.Size(291, 20);
            this.Artist.TabIndex = 3;
            // 
            // CopyArtistToClipboard
            // 
            this.CopyArtistToClipboard.Location = new System.Drawing.Point(320, 81);
            this.CopyArtistToClipboard.Name = "CopyArtistToClipboard";
            this.CopyArtistToClipboard.Size = new System.Drawing.Size(28, 20);
            this.CopyArtistToClipboard.TabIndex = 15;
            this.CopyArtistToClipboard.Text = "..";
            this.CopyArtistToClipboard.UseVisualStyleBackColor = true;
            this.CopyArtistToClipboard.Click += new System.EventHandler(this.CopyArtistToClipboardClick);
            // 
            // CopyTitleToClipboard
            // 
            this.CopyTitleToClipboard.Location = new System.Drawing.Point(320, 43);
            this.CopyTitleToClipboard.Name = "CopyTitleToClipboard";
            this.CopyTitleToClipboard.Size = new System.Drawing.Size(28, 20);
            this.CopyTitleToClipboard.TabIndex = 14;
            this.CopyTitleToClipboard.Text = "..";
            this.CopyTitleToClipboard.UseVisualStyleBackColor = true;
            this.CopyTitleToClipboard.Click += new System.EventHandler(this.CopyTitleToClipboardClick);
            // 
            // CoverArt
            // 
            this.CoverArt.Location = new System.Drawing.Point(23, 237);
            this.CoverArt.Name = "CoverArt";
            this.CoverArt.Size = new System.Drawing.Size(291, 20);
            this.CoverArt.TabIndex = 13;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(21, 220);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(51, 13);
            this.label7.TabIndex = 12;
            this.label7.Text = "Cover Art";
            // 
            // Genre
            // 
            this.Genre.FormattingEnabled = true;
            this.Genre.Location = new System.Drawing.Point(179, 199);
            this.Genre.Name = "Genre";
            this.Genre.Size = new System.Drawing.Size(134, 21);
            this.Genre.TabIndex = 11;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(177, 182);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(36, 13);
            this.label6.TabIndex = 10;
            this.label6.Text = "Genre";
            // 
            // Year
            // 
            this.Year.Location = new System.Drawing.Point(22, 199);
            this.Year.Name = "Year";
            this.Year.Size = new System.Drawing.Size(116, 20);
            this.Year.TabIndex = 9;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(20, 182);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(72, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "Release Date";
            // 
            // PublishingLabel
            // 
            this.PublishingLabel.Location = new System.Drawing.Point(22, 161);
            this.PublishingLabel.Name = "PublishingLabel";
            this.PublishingLabel.Size = new System.Drawing.Size(291, 20);
            this.PublishingLabel.TabIndex = 7;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(20, 141);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(33, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Label";
            // 
            // Remixer
            // 
            this.Remixer.Location = new System.Drawing.Point(22, 119);
            this.Remixer.Name = "Remixer";
            this.Remixer.Size = new System.Drawing.Size(291, 20);
            this.Remixer.TabIndex = 5;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(20, 102);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(45, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Remixer";
            // 
            // Title
            // 
            this.Title.Location = new System.Drawing.Point(22, 81);
            this.Title.Name = "Title";
            this.Title.Size = new System.Drawing.Size(291, 20);
            this.Title.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(21, 65);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(27, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Title";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.FileToTag);
            this.groupBox2.Controls.Add(this.ChooseFileButton);
            this.groupBox2.Location = new System.Drawing.Point(12, 309);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(550, 60);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "File";
            // 
            // FileToTag
            // 
            this.FileToTag.Location = new System.Drawing.Point(23, 28);
            this.FileToTag.Name = "FileToTag";
            this.FileToTag.Size = new System.Drawing.Size(483, 20);
            this.FileToTag.TabIndex = 1;
            this.FileToTag.TextChanged += new System.EventHandler(this.FileToTagTextChanged);
            // 
            // ChooseFileButton
            // 
            this.ChooseFileButton.Location = new System.Drawing.Point(514, 23);
            this.ChooseFileButton.Name = "ChooseFileButton";
            this.ChooseFileButton.Size = new System.Drawing.Size(28, 23);
            this.ChooseFileButton.TabIndex = 0;
            this.ChooseFileButton.Text = "..";
            this.ChooseFileButton.UseVisualStyleBackColor = true;
            this.ChooseFileButton.Click += new System.EventHandler(this.ChooseFileButtonClick);
            // 
            // TagFileDialog
            // 
            this.TagFileDialog.Filter = "Convertable Files|*.wav|Taggable Files|*.aiff;*.aif";
            this.TagFileDialog.SupportMultiDottedExtensions = true;
            this.TagFileDialog.Title = "Choose file to tag";
            // 
            // CancelTagButton
            // 
            this.CancelTagButton.Location = new System.Drawing.Point(385, 388);
            this.CancelTagButton.Name = "CancelTagButton";
            this.CancelTagButton.Size = new System.Drawing.Size(75, 23);
            this.CancelTagButton.TabIndex = 3;
            this.CancelTagButton.Text = "Cancel";
            this.CancelTagButton.UseVisualStyleBackColor = true;
            this.CancelTagButton.Click += new System.EventHandler(this.CancelTagButtonClick);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.CoverArtAvatar);
            this.groupBox3.Location = new System.Drawing.Point(12, 22);
            this.groupBox3.Margin = new System.Windows.Forms.Padding(2);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Padding = new System.Windows.Forms.Padding(2);
            this.groupBox3.Size = new System.Drawing.Size(172, 205);
            this.groupBox3.TabIndex = 4;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Cover Art";
            // 
            // CoverArtAvatar
            // 
            this.CoverArtAvatar.Location = new System.Drawing.Point(16, 27);
            this.CoverArtAvatar.Margin = new System.Windows.Forms.Padding(2);
            this.CoverArtAvatar.Name = "CoverArtAvatar";
            this.CoverArtAvatar.Size = new System.Drawing.Size(140, 152);
            this.CoverArtAvatar.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.CoverArtAvatar.TabIndex = 0;
            this.CoverArtAvatar.TabStop = false;
            this.CoverArtAvatar.WaitOnLoad = true;
            // 
            // TaggingGUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(572, 420);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.CancelTagButton);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.TagButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "TaggingGUI";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = " Tag";
            this.Activated += new System.EventHandler(this.TaggingGUI_Activated);
            this.Shown += new System.EventHandler(this.TaggingGUIShown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.CoverArtAvatar)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button TagButton;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox CoverArt;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox Genre;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox Year;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox PublishingLabel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox Remixer;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox Artist;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox Title;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button CopyTitleToClipboard;
        private System.Windows.Forms.Button CopyGenreToClipboard;
        private System.Windows.Forms.Button CopyYearToClipboard;
        private System.Windows.Forms.Button FetchCoverArt;
        private System.Windows.Forms.Button CopyLabelToClipboard;
        private System.Windows.Forms.Button CopyRemixerToClipboard;
        private System.Windows.Forms.Button CopyArtistToClipboard;
        private System.Windows.Forms.Button ChooseFileButton;
        private System.Windows.Forms.OpenFileDialog TagFileDialog;
        private System.Windows.Forms.TextBox FileToTag;
        private System.Windows.Forms.Button CancelTagButton;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.PictureBox CoverArtAvatar;
    }
}
