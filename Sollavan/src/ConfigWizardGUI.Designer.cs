namespace Sollavan
{
    partial class ConfigWizardGUI
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigWizardGUI));
            this.WizardSteps = new System.Windows.Forms.TabControl();
            this.CreateAccount = new System.Windows.Forms.TabPage();
            this.ContinueWithEmailButton = new System.Windows.Forms.Button();
            this.ContinueWithSpotifyButton = new System.Windows.Forms.Button();
            this.DontWantToSeeEverythingLinkLabel = new System.Windows.Forms.LinkLabel();
            this.ContinueWithFacebookButton = new System.Windows.Forms.Button();
            this.ConnectPictureBox = new System.Windows.Forms.PictureBox();
            this.Welcome = new System.Windows.Forms.TabPage();
            this.backToCreateAccountButton = new System.Windows.Forms.Button();
            this.WelcomePictureBox = new System.Windows.Forms.PictureBox();
            this.CancelButton4 = new System.Windows.Forms.Button();
            this.NextTo1 = new System.Windows.Forms.Button();
            this.Step1 = new System.Windows.Forms.TabPage();
            this.backToWelcomeButton = new System.Windows.Forms.Button();
            this.CancelButton1 = new System.Windows.Forms.Button();
            this.Step1InstructionsPanel = new System.Windows.Forms.Panel();
            this.Step1InstructionsText = new System.Windows.Forms.Label();
            this.DatasourcesContainer = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.DatasourcesList = new System.Windows.Forms.FlowLayoutPanel();
            this.SelectAllSourcesCheckBox = new System.Windows.Forms.CheckBox();
            this.NextTo2 = new System.Windows.Forms.Button();
            this.Step2 = new System.Windows.Forms.TabPage();
            this.backButton = new System.Windows.Forms.Button();
            this.CancelButton2 = new System.Windows.Forms.Button();
            this.GenresContainer = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.GenresList = new System.Windows.Forms.FlowLayoutPanel();
            this.SelectAllGenresCheckBox = new System.Windows.Forms.CheckBox();
            this.Step2InstructionsPanel = new System.Windows.Forms.Panel();
            this.Step2InstructionsText = new System.Windows.Forms.Label();
            this.NextTo3 = new System.Windows.Forms.Button();
            this.Step3 = new System.Windows.Forms.TabPage();
            this.backButton2 = new System.Windows.Forms.Button();
            this.CancelButton3 = new System.Windows.Forms.Button();
            this.QualityContainer = new System.Windows.Forms.GroupBox();
            this.QualityList = new System.Windows.Forms.FlowLayoutPanel();
            this.Step3InstructionsPanel = new System.Windows.Forms.Panel();
            this.Step3InstructionsText = new System.Windows.Forms.Label();
            this.NextTo4 = new System.Windows.Forms.Button();
            this.Step4 = new System.Windows.Forms.TabPage();
            this.backButton3 = new System.Windows.Forms.Button();
            this.Step4InstructionsPanel = new System.Windows.Forms.Panel();
            this.Step4InstructionsText = new System.Windows.Forms.Label();
            this.SkipButton = new System.Windows.Forms.Button();
            this.GetLatestMusicButton = new System.Windows.Forms.Button();
            this.WizardSteps.SuspendLayout();
            this.CreateAccount.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ConnectPictureBox)).BeginInit();
            this.Welcome.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.WelcomePictureBox)).BeginInit();
            this.Step1.SuspendLayout();
            this.Step1InstructionsPanel.SuspendLayout();
            this.DatasourcesContainer.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.Step2.SuspendLayout();
            this.GenresContainer.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.Step2InstructionsPanel.SuspendLayout();
            this.Step3.SuspendLayout();
            this.QualityContainer.SuspendLayout();
            this.Step3InstructionsPanel.SuspendLayout();
            this.Step4.SuspendLayout();
            this.Step4InstructionsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // WizardSteps
            // 
            this.WizardSteps.Controls.Add(this.CreateAccount);
            this.WizardSteps.Controls.Add(this.Welcome);
            this.WizardSteps.Controls.Add(this.Step1);
            this.WizardSteps.Controls.Add(this.Step2);
            this.WizardSteps.Controls.Add(this.Step3);
            this.WizardSteps.Controls.Add(this.Step4);
            this.WizardSteps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WizardSteps.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
            this.WizardSteps.Location = new System.Drawing.Point(0, 0);
            this.WizardSteps.Margin = new System.Windows.Forms.Padding(2, 12, 2, 2);
            this.WizardSteps.Name = "WizardSteps";
            this.WizardSteps.SelectedIndex = 0;
            this.WizardSteps.Size = new System.Drawing.Size(561, 433);
            this.WizardSteps.TabIndex = 0;
            this.WizardSteps.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.WizardStepsDrawItem);
            this.WizardSteps.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.WizardStepsSelecting);
            this.WizardSteps.SelectedIndexChanged += new System.EventHandler(this.WizardSteps_SelectedIndexChanged);
            // 
            // CreateAccount
            // 
            this.CreateAccount.Controls.Add(this.ContinueWithEmailButton);
            this.CreateAccount.Controls.Add(this.ContinueWithSpotifyButton);
            this.CreateAccount.Controls.Add(this.DontWantToSeeEverythingLinkLabel);
            this.CreateAccount.Controls.Add(this.ContinueWithFacebookButton);
            this.CreateAccount.Controls.Add(this.ConnectPictureBox);
            this.CreateAccount.Location = new System.Drawing.Point(4, 22);
            this.CreateAccount.Margin = new System.Windows.Forms.Padding(2);
            this.CreateAccount.Name = "CreateAccount";
            this.CreateAccount.Size = new System.Drawing.Size(553, 407);
            this.CreateAccount.TabIndex = 5;
            this.CreateAccount.Text = "Create Account";
            this.CreateAccount.UseVisualStyleBackColor = true;
            // 
            // ContinueWithEmailButton
            // 
            this.ContinueWithEmailButton.Image = ((System.Drawing.Image)(resources.GetObject("ContinueWithEmailButton.Image")));
            this.ContinueWithEmailButton.Location = new System.Drawing.Point(250, 240);
            this.ContinueWithEmailButton.Name = "ContinueWithEmailButton";
            this.ContinueWithEmailButton.Size = new System.Drawing.Size(58, 58);
            this.ContinueWithEmailButton.TabIndex = 4;
            this.ContinueWithEmailButton.UseVisualStyleBackColor = true;
            this.ContinueWithEmailButton.Click += new System.EventHandler(this.ContinueWithEmailButtonClick);
            // 
            // ContinueWithSpotifyButton
            // 
            this.ContinueWithSpotifyButton.Image = ((System.Drawing.Image)(resources.GetObject("ContinueWithSpotifyButton.Image")));
            this.ContinueWithSpotifyButton.Location = new System.Drawing.Point(156, 240);
            this.ContinueWithSpotifyButton.Name = "ContinueWithSpotifyButton";
            this.ContinueWithSpotifyButton.Size = new System.Drawing.Size(58, 58);
            this.ContinueWithSpotifyButton.TabIndex = 3;
            this.ContinueWithSpotifyButton.UseVisualStyleBackColor = true;
            this.ContinueWithSpotifyButton.Click += new System.EventHandler(this.ContinueWithSpotifyButtonClick);
            // 
            // DontWantToSeeEverythingLinkLabel
            // 
            this.DontWantToSeeEverythingLinkLabel.AutoSize = true;
            this.DontWantToSeeEverythingLinkLabel.LinkColor = System.Drawing.Color.Gray;
            this.DontWantToSeeEverythingLinkLabel.Location = new System.Drawing.Point(204, 375);
            this.DontWantToSeeEverythingLinkLabel.Name = "DontWantToSeeEverythingLinkLabel";
            this.DontWantToSeeEverythingLinkLabel.Size = new System.Drawing.Size(146, 13);
            this.DontWantToSeeEverythingLinkLabel.TabIndex = 2;
            this.DontWantToSeeEverythingLinkLabel.TabStop = true;
            this.DontWantToSeeEverythingLinkLabel.Text = "I don't want to see everything";
            this.DontWantToSeeEverythingLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.DontWantToSeeEverythingLinkLabelLinkClicked);
            // 
            // ContinueWithFacebookButton
            // 
            this.ContinueWithFacebookButton.Image = ((System.Drawing.Image)(resources.GetObject("ContinueWithFacebookButton.Image")));
            this.ContinueWithFacebookButton.Location = new System.Drawing.Point(339, 240);
            this.ContinueWithFacebookButton.Name = "ContinueWithFacebookButton";
            this.ContinueWithFacebookButton.Size = new System.Drawing.Size(58, 58);
            this.ContinueWithFacebookButton.TabIndex = 1;
            this.ContinueWithFacebookButton.UseVisualStyleBackColor = true;
            this.ContinueWithFacebookButton.Click += new System.EventHandler(this.ContinueWithFacebookButtonClick);
            // 
            // ConnectPictureBox
            // 
            this.ConnectPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("ConnectPictureBox.Image")));
            this.ConnectPictureBox.InitialImage = null;
            this.ConnectPictureBox.Location = new System.Drawing.Point(6, 6);
            this.ConnectPictureBox.Margin = new System.Windows.Forms.Padding(2);
            this.ConnectPictureBox.Name = "ConnectPictureBox";
            this.ConnectPictureBox.Size = new System.Drawing.Size(540, 220);
            this.ConnectPictureBox.TabIndex = 0;
            this.ConnectPictureBox.TabStop = false;
            // 
            // Welcome
            // 
            this.Welcome.Controls.Add(this.backToCreateAccountButton);
            this.Welcome.Controls.Add(this.WelcomePictureBox);
            this.Welcome.Controls.Add(this.CancelButton4);
            this.Welcome.Controls.Add(this.NextTo1);
            this.Welcome.Location = new System.Drawing.Point(4, 22);
            this.Welcome.Margin = new System.Windows.Forms.Padding(2);
            this.Welcome.Name = "Welcome";
            this.Welcome.Size = new System.Drawing.Size(553, 407);
            this.Welcome.TabIndex = 4;
            this.Welcome.Text = "Welcome";
            this.Welcome.UseVisualStyleBackColor = true;
            // 
            // backToCreateAccountButton
            // 
            this.backToCreateAccountButton.Location = new System.Drawing.Point(411, 380);
            this.backToCreateAccountButton.Name = "backToCreateAccountButton";
            this.backToCreateAccountButton.Size = new System.Drawing.Size(60, 20);
            this.backToCreateAccountButton.TabIndex = 14;
            this.backToCreateAccountButton.Text = "back";
            this.backToCreateAccountButton.UseVisualStyleBackColor = true;
            this.backToCreateAccountButton.Click += new System.EventHandler(this.BackButton5Click);
            // 
            // WelcomePictureBox
            // 
            this.WelcomePictureBox.Image = ((System.Drawing.Image)(resources.GetObject("WelcomePictureBox.Image")));
            this.WelcomePictureBox.Location = new System.Drawing.Point(6, 6);
            this.WelcomePictureBox.Margin = new System.Windows.Forms.Padding(2);
            this.WelcomePictureBox.Name = "WelcomePictureBox";
            this.WelcomePictureBox.Size = new System.Drawing.Size(540, 350);
            this.WelcomePictureBox.TabIndex = 13;
            this.WelcomePictureBox.TabStop = false;
            // 
            // CancelButton4
            // 
            this.CancelButton4.Location = new System.Drawing.Point(6, 380);
            this.CancelButton4.Margin = new System.Windows.Forms.Padding(2);
            this.CancelButton4.Name = "CancelButton4";
            this.CancelButton4.Size = new System.Drawing.Size(60, 20);
            this.CancelButton4.TabIndex = 11;
            this.CancelButton4.Text = "cancel";
            this.CancelButton4.UseVisualStyleBackColor = true;
            this.CancelButton4.Click += new System.EventHandler(this.CancelButtonClick);
            // 
            // NextTo1
            // 
            this.NextTo1.Location = new System.Drawing.Point(476, 370);
            this.NextTo1.Margin = new System.Windows.Forms.Padding(2);
            this.NextTo1.Name = "NextTo1";
            this.NextTo1.Size = new System.Drawing.Size(70, 30);
            this.NextTo1.TabIndex = 10;
            this.NextTo1.Text = "Next";
            this.NextTo1.UseVisualStyleBackColor = true;
            this.NextTo1.Click += new System.EventHandler(this.NextTo1Click);
            // 
            // Step1
            // 
            this.Step1.Controls.Add(this.backToWelcomeButton);
            this.Step1.Controls.Add(this.CancelButton1);
            this.Step1.Controls.Add(this.Step1InstructionsPanel);
            this.Step1.Controls.Add(this.DatasourcesContainer);
            this.Step1.Controls.Add(this.NextTo2);
            this.Step1.Location = new System.Drawing.Point(4, 22);
            this.Step1.Margin = new System.Windows.Forms.Padding(2);
            this.Step1.Name = "Step1";
            this.Step1.Padding = new System.Windows.Forms.Padding(2);
            this.Step1.Size = new System.Drawing.Size(553, 407);
            this.Step1.TabIndex = 0;
            this.Step1.Text = "Step 1 (Sources)";
            this.Step1.UseVisualStyleBackColor = true;
            this.Step1.Enter += new System.EventHandler(this.Step1Enter);
            // 
            // backToWelcomeButton
            // 
            this.backToWelcomeButton.Location = new System.Drawing.Point(411, 380);
            this.backToWelcomeButton.Name = "backToWelcomeButton";
            this.backToWelcomeButton.Size = new System.Drawing.Size(60, 20);
            this.backToWelcomeButton.TabIndex = 10;
            this.backToWelcomeButton.Text = "back";
            this.backToWelcomeButton.UseVisualStyleBackColor = true;
            this.backToWelcomeButton.Click += new System.EventHandler(this.BackButton4Click);
            // 
            // CancelButton1
            // 
            this.CancelButton1.Location = new System.Drawing.Point(6, 380);
            this.CancelButton1.Margin = new System.Windows.Forms.Padding(2);
            this.CancelButton1.Name = "CancelButton1";
            this.CancelButton1.Size = new System.Drawing.Size(60, 20);
            this.CancelButton1.TabIndex = 9;
            this.CancelButton1.Text = "cancel";
            this.CancelButton1.UseVisualStyleBackColor = true;
            this.CancelButton1.Click += new System.EventHandler(this.CancelButtonClick);
            // 
            // Step1InstructionsPanel
            // 
            this.Step1InstructionsPanel.Controls.Add(this.Step1InstructionsText);
            this.Step1InstructionsPanel.Location = new System.Drawing.Point(6, 6);
            this.Step1InstructionsPanel.Margin = new System.Windows.Forms.Padding(2);
            this.Step1InstructionsPanel.Name = "Step1InstructionsPanel";
            this.Step1InstructionsPanel.Padding = new System.Windows.Forms.Padding(8);
            this.Step1InstructionsPanel.Size = new System.Drawing.Size(540, 48);
            this.Step1InstructionsPanel.TabIndex = 4;
            // 
            // Step1InstructionsText
            // 
            this.Step1InstructionsText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Step1InstructionsText.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Step1InstructionsText.Location = new System.Drawing.Point(8, 8);
            this.Step1InstructionsText.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Step1InstructionsText.Name = "Step1InstructionsText";
            this.Step1InstructionsText.Size = new System.Drawing.Size(524, 32);
            this.Step1InstructionsText.TabIndex = 0;
            this.Step1InstructionsText.Text = "First choose where you would like to get your music from";
            // 
            // DatasourcesContainer
            // 
            this.DatasourcesContainer.Controls.Add(this.tableLayoutPanel1);
            this.DatasourcesContainer.Location = new System.Drawing.Point(6, 58);
            this.DatasourcesContainer.Margin = new System.Windows.Forms.Padding(2);
            this.DatasourcesContainer.Name = "DatasourcesContainer";
            this.DatasourcesContainer.Padding = new System.Windows.Forms.Padding(2);
            this.DatasourcesContainer.Size = new System.Drawing.Size(540, 308);
            this.DatasourcesContainer.TabIndex = 3;
            this.DatasourcesContainer.TabStop = false;
            this.DatasourcesContainer.Text = "Sources";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.DatasourcesList, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.SelectAllSourcesCheckBox, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(2, 15);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(536, 291);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // DatasourcesList
            // 
            this.DatasourcesList.AutoScroll = true;
            this.DatasourcesList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DatasourcesList.Location = new System.Drawing.Point(2, 27);
            this.DatasourcesList.Margin = new System.Windows.Forms.Padding(2);
            this.DatasourcesList.Name = "DatasourcesList";
            this.DatasourcesList.Padding = new System.Windows.Forms.Padding(8);
            this.DatasourcesList.Size = new System.Drawing.Size(532, 262);
            this.DatasourcesList.TabIndex = 0;
            // 
            // SelectAllSourcesCheckBox
            // 
            this.SelectAllSourcesCheckBox.AutoSize = true;
            this.SelectAllSourcesCheckBox.Location = new System.Drawing.Point(40, 3);
            this.SelectAllSourcesCheckBox.Margin = new System.Windows.Forms.Padding(40, 3, 3, 3);
            this.SelectAllSourcesCheckBox.Name = "SelectAllSourcesCheckBox";
            this.SelectAllSourcesCheckBox.Size = new System.Drawing.Size(70, 17);
            this.SelectAllSourcesCheckBox.TabIndex = 1;
            this.SelectAllSourcesCheckBox.Text = "Select All";
            this.SelectAllSourcesCheckBox.UseVisualStyleBackColor = true;
            this.SelectAllSourcesCheckBox.CheckedChanged += new System.EventHandler(this.SelectAllSourcesCheckBoxCheckedChanged);
            // 
            // NextTo2
            // 
            this.NextTo2.Location = new System.Drawing.Point(476, 370);
            this.NextTo2.Margin = new System.Windows.Forms.Padding(2);
            this.NextTo2.Name = "NextTo2";
            this.NextTo2.Size = new System.Drawing.Size(70, 30);
            this.NextTo2.TabIndex = 2;
            this.NextTo2.Text = "Next";
            this.NextTo2.UseVisualStyleBackColor = true;
            this.NextTo2.Click += new System.EventHandler(this.NextTo2Click);
            // 
            // Step2
            // 
            this.Step2.Controls.Add(this.backButton);
            this.Step2.Controls.Add(this.CancelButton2);
            this.Step2.Controls.Add(this.GenresContainer);
            this.Step2.Controls.Add(this.Step2InstructionsPanel);
            this.Step2.Controls.Add(this.NextTo3);
            this.Step2.Location = new System.Drawing.Point(4, 22);
            this.Step2.Margin = new System.Windows.Forms.Padding(2);
            this.Step2.Name = "Step2";
            this.Step2.Padding = new System.Windows.Forms.Padding(2);
            this.Step2.Size = new System.Drawing.Size(553, 407);
            this.Step2.TabIndex = 1;
            this.Step2.Text = "Step 2 (Genres)";
            this.Step2.UseVisualStyleBackColor = true;
            this.Step2.Enter += new System.EventHandler(this.Step2Enter);
            // 
            // backButton
            // 
            this.backButton.Location = new System.Drawing.Point(411, 380);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(60, 20);
            this.backButton.TabIndex = 9;
            this.backButton.Text = "back";
            this.backButton.UseVisualStyleBackColor = true;
            this.backButton.Click += new System.EventHandler(this.BackButtonClick);
            // 
            // CancelButton2
            // 
            this.CancelButton2.Location = new System.Drawing.Point(6, 380);
            this.CancelButton2.Margin = new System.Windows.Forms.Padding(2);
            this.CancelButton2.Name = "CancelButton2";
            this.CancelButton2.Size = new System.Drawing.Size(60, 20);
            this.CancelButton2.TabIndex = 8;
            this.CancelButton2.Text = "cancel";
            this.CancelButton2.UseVisualStyleBackColor = true;
            this.CancelButton2.Click += new System.EventHandler(this.CancelButtonClick);
            // 
            // GenresContainer
            // 
            this.GenresContainer.Controls.Add(this.tableLayoutPanel2);
            this.GenresContainer.Location = new System.Drawing.Point(6, 58);
            this.GenresContainer.Margin = new System.Windows.Forms.Padding(2);
            this.GenresContainer.Name = "GenresContainer";
            this.GenresContainer.Padding = new System.Windows.Forms.Padding(2);
            this.GenresContainer.Size = new System.Drawing.Size(540, 308);
            this.GenresContainer.TabIndex = 6;
            this.GenresContainer.TabStop = false;
            this.GenresContainer.Text = "Genres";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Controls.Add(this.GenresList, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.SelectAllGenresCheckBox, 0, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(2, 15);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(536, 291);
            this.tableLayoutPanel2.TabIndex = 1;
            // 
            // GenresList
            // 
            this.GenresList.AutoScroll = true;
            this.GenresList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GenresList.Location = new System.Drawing.Point(2, 27);
            this.GenresList.Margin = new System.Windows.Forms.Padding(2);
            this.GenresList.Name = "GenresList";
            this.GenresList.Padding = new System.Windows.Forms.Padding(4, 8, 8, 8);
            this.GenresList.Size = new System.Drawing.Size(532, 262);
            this.GenresList.TabIndex = 0;
            // 
            // SelectAllGenresCheckBox
            // 
            this.SelectAllGenresCheckBox.AutoSize = true;
            this.SelectAllGenresCheckBox.Location = new System.Drawing.Point(15, 3);
            this.SelectAllGenresCheckBox.Margin = new System.Windows.Forms.Padding(15, 3, 3, 3);
            this.SelectAllGenresCheckBox.Name = "SelectAllGenresCheckBox";
            this.SelectAllGenresCheckBox.Size = new System.Drawing.Size(70, 17);
            this.SelectAllGenresCheckBox.TabIndex = 1;
            this.SelectAllGenresCheckBox.Text = "Select All";
            this.SelectAllGenresCheckBox.UseVisualStyleBackColor = true;
            this.SelectAllGenresCheckBox.CheckedChanged += new System.EventHandler(this.SelectAllGenresCheckBoxCheckedChanged);
            // 
            // Step2InstructionsPanel
            // 
            this.Step2InstructionsPanel.Controls.Add(this.Step2InstructionsText);
            this.Step2InstructionsPanel.Location = new System.Drawing.Point(6, 6);
            this.Step2InstructionsPanel.Margin = new System.Windows.Forms.Padding(2);
            this.Step2InstructionsPanel.Name = "Step2InstructionsPanel";
            this.Step2InstructionsPanel.Padding = new System.Windows.Forms.Padding(8);
            this.Step2InstructionsPanel.Size = new System.Drawing.Size(540, 48);
            this.Step2InstructionsPanel.TabIndex = 5;
            // 
            // Step2InstructionsText
            // 
            this.Step2InstructionsText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Step2InstructionsText.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Step2InstructionsText.Location = new System.Drawing.Point(8, 8);
            this.Step2InstructionsText.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Step2InstructionsText.Name = "Step2InstructionsText";
            this.Step2InstructionsText.Size = new System.Drawing.Size(524, 32);
            this.Step2InstructionsText.TabIndex = 0;
            this.Step2InstructionsText.Text = "Now choose what genres of music you'd like to find";
            // 
            // NextTo3
            // 
            this.NextTo3.Enabled = false;
            this.NextTo3.Location = new System.Drawing.Point(476, 370);
            this.NextTo3.Margin = new System.Windows.Forms.Padding(2);
            this.NextTo3.Name = "NextTo3";
            this.NextTo3.Size = new System.Drawing.Size(70, 30);
            this.NextTo3.TabIndex = 1;
            this.NextTo3.Text = "Next";
            this.NextTo3.UseVisualStyleBackColor = true;
            this.NextTo3.Click += new System.EventHandler(this.NextTo3Click);
            // 
            // Step3
            // 
            this.Step3.Controls.Add(this.backButton2);
            this.Step3.Controls.Add(this.CancelButton3);
            this.Step3.Controls.Add(this.QualityContainer);
            this.Step3.Controls.Add(this.Step3InstructionsPanel);
            this.Step3.Controls.Add(this.NextTo4);
            this.Step3.Location = new System.Drawing.Point(4, 22);
            this.Step3.Margin = new System.Windows.Forms.Padding(2);
            this.Step3.Name = "Step3";
            this.Step3.Size = new System.Drawing.Size(553, 407);
            this.Step3.TabIndex = 3;
            this.Step3.Text = "Step 3 (Quality)";
            this.Step3.UseVisualStyleBackColor = true;
            this.Step3.Enter += new System.EventHandler(this.Step3Enter);
            // 
            // backButton2
            // 
            this.backButton2.Location = new System.Drawing.Point(411, 380);
            this.backButton2.Name = "backButton2";
            this.backButton2.Size = new System.Drawing.Size(60, 20);
            this.backButton2.TabIndex = 13;
            this.backButton2.Text = "back";
            this.backButton2.UseVisualStyleBackColor = true;
            this.backButton2.Click += new System.EventHandler(this.BackButton2Click);
            // 
            // CancelButton3
            // 
            this.CancelButton3.Location = new System.Drawing.Point(6, 380);
            this.CancelButton3.Margin = new System.Windows.Forms.Padding(2);
            this.CancelButton3.Name = "CancelButton3";
            this.CancelButton3.Size = new System.Drawing.Size(60, 20);
            this.CancelButton3.TabIndex = 12;
            this.CancelButton3.Text = "cancel";
            this.CancelButton3.UseVisualStyleBackColor = true;
            this.CancelButton3.Click += new System.EventHandler(this.CancelButtonClick);
            // 
            // QualityContainer
            // 
            this.QualityContainer.Controls.Add(this.QualityList);
            this.QualityContainer.Location = new System.Drawing.Point(6, 59);
            this.QualityContainer.Margin = new System.Windows.Forms.Padding(2);
            this.QualityContainer.Name = "QualityContainer";
            this.QualityContainer.Padding = new System.Windows.Forms.Padding(2);
            this.QualityContainer.Size = new System.Drawing.Size(540, 307);
            this.QualityContainer.TabIndex = 11;
            this.QualityContainer.TabStop = false;
            this.QualityContainer.Text = "Quality";
            // 
            // QualityList
            // 
            this.QualityList.AutoScroll = true;
            this.QualityList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.QualityList.Location = new System.Drawing.Point(2, 15);
            this.QualityList.Margin = new System.Windows.Forms.Padding(2);
            this.QualityList.Name = "QualityList";
            this.QualityList.Padding = new System.Windows.Forms.Padding(4, 8, 8, 8);
            this.QualityList.Size = new System.Drawing.Size(536, 290);
            this.QualityList.TabIndex = 0;
            // 
            // Step3InstructionsPanel
            // 
            this.Step3InstructionsPanel.Controls.Add(this.Step3InstructionsText);
            this.Step3InstructionsPanel.Location = new System.Drawing.Point(6, 6);
            this.Step3InstructionsPanel.Margin = new System.Windows.Forms.Padding(2);
            this.Step3InstructionsPanel.Name = "Step3InstructionsPanel";
            this.Step3InstructionsPanel.Padding = new System.Windows.Forms.Padding(8);
            this.Step3InstructionsPanel.Size = new System.Drawing.Size(540, 48);
            this.Step3InstructionsPanel.TabIndex = 10;
            // 
            // Step3InstructionsText
            // 
            this.Step3InstructionsText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Step3InstructionsText.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Step3InstructionsText.Location = new System.Drawing.Point(8, 8);
            this.Step3InstructionsText.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Step3InstructionsText.Name = "Step3InstructionsText";
            this.Step3InstructionsText.Size = new System.Drawing.Size(524, 32);
            this.Step3InstructionsText.TabIndex = 0;
            this.Step3InstructionsText.Text = "Choose the quality of the recordings are you interested in (this is used to show you the correct prices)";
            // 
            // NextTo4
            // 
            this.NextTo4.Enabled = false;
            this.NextTo4.Location = new System.Drawing.Point(476, 370);
            this.NextTo4.Margin = new System.Windows.Forms.Padding(2);
            this.NextTo4.Name = "NextTo4";
            this.NextTo4.Size = new System.Drawing.Size(70, 30);
            this.NextTo4.TabIndex = 9;
            this.NextTo4.Text = "Next";
            this.NextTo4.UseVisualStyleBackColor = true;
            this.NextTo4.Click += new System.EventHandler(this.NextTo4Click);
            // 
            // Step4
            // 
            this.Step4.Controls.Add(this.backButton3);
            this.Step4.Controls.Add(this.Step4InstructionsPanel);
            this.Step4.Controls.Add(this.SkipButton);
            this.Step4.Controls.Add(this.GetLatestMusicButton);
            this.Step4.Location = new System.Drawing.Point(4, 22);
            this.Step4.Margin = new System.Windows.Forms.Padding(2);
            this.Step4.Name = "Step4";
            this.Step4.Size = new System.Drawing.Size(553, 407);
            this.Step4.TabIndex = 2;
            this.Step4.Text = "Step 4 (Dig)";
            this.Step4.UseVisualStyleBackColor = true;
            this.Step4.Enter += new System.EventHandler(this.Step4Enter);
            // 
            // backButton3
            // 
            this.backButton3.Location = new System.Drawing.Point(344, 379);
            this.backButton3.Name = "backButton3";
            this.backButton3.Size = new System.Drawing.Size(60, 20);
            this.backButton3.TabIndex = 8;
            this.backButton3.Text = "back";
            this.backButton3.UseVisualStyleBackColor = true;
            this.backButton3.Click += new System.EventHandler(this.BackButton3Click);
            // 
            // Step4InstructionsPanel
            // 
            this.Step4InstructionsPanel.Controls.Add(this.Step4InstructionsText);
            this.Step4InstructionsPanel.Location = new System.Drawing.Point(7, 69);
            this.Step4InstructionsPanel.Margin = new System.Windows.Forms.Padding(2);
            this.Step4InstructionsPanel.Name = "Step4InstructionsPanel";
            this.Step4InstructionsPanel.Size = new System.Drawing.Size(540, 48);
            this.Step4InstructionsPanel.TabIndex = 6;
            // 
            // Step4InstructionsText
            // 
            this.Step4InstructionsText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Step4InstructionsText.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Step4InstructionsText.Location = new System.Drawing.Point(0, 0);
            this.Step4InstructionsText.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Step4InstructionsText.Name = "Step4InstructionsText";
            this.Step4InstructionsText.Padding = new System.Windows.Forms.Padding(8);
            this.Step4InstructionsText.Size = new System.Drawing.Size(540, 48);
            this.Step4InstructionsText.TabIndex = 0;
            this.Step4InstructionsText.Text = "And finally, click Dig to get some tracks now.";
            // 
            // SkipButton
            // 
            this.SkipButton.Location = new System.Drawing.Point(6, 379);
            this.SkipButton.Margin = new System.Windows.Forms.Padding(2);
            this.SkipButton.Name = "SkipButton";
            this.SkipButton.Size = new System.Drawing.Size(81, 22);
            this.SkipButton.TabIndex = 7;
            this.SkipButton.Text = "Just Save";
            this.SkipButton.UseVisualStyleBackColor = true;
            this.SkipButton.Click += new System.EventHandler(this.SkipButtonClick);
            // 
            // GetLatestMusicButton
            // 
            this.GetLatestMusicButton.Location = new System.Drawing.Point(409, 370);
            this.GetLatestMusicButton.Margin = new System.Windows.Forms.Padding(2);
            this.GetLatestMusicButton.Name = "GetLatestMusicButton";
            this.GetLatestMusicButton.Size = new System.Drawing.Size(137, 30);
            this.GetLatestMusicButton.TabIndex = 0;
            this.GetLatestMusicButton.Text = "Dig";
            this.GetLatestMusicButton.UseVisualStyleBackColor = true;
            this.GetLatestMusicButton.Click += new System.EventHandler(this.GetLatestMusicButtonClick);
            // 
            // ConfigWizardGUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(561, 433);
            this.Controls.Add(this.WizardSteps);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigWizardGUI";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Settings Wizard";
            this.Activated += new System.EventHandler(this.ConfigWizardGUI_Activated);
            this.Load += new System.EventHandler(this.ConfigWizardGUILoad);
            this.WizardSteps.ResumeLayout(false);
            this.CreateAccount.ResumeLayout(false);
            this.CreateAccount.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ConnectPictureBox)).EndInit();
            this.Welcome.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.WelcomePictureBox)).EndInit();
            this.Step1.ResumeLayout(false);
            this.Step1InstructionsPanel.ResumeLayout(false);
            this.DatasourcesContainer.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.Step2.ResumeLayout(false);
            this.GenresContainer.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.Step2InstructionsPanel.ResumeLayout(false);
            this.Step3.ResumeLayout(false);
            this.QualityContainer.ResumeLayout(false);
            this.Step3InstructionsPanel.ResumeLayout(false);
            this.Step4.ResumeLayout(false);
            this.Step4InstructionsPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TabControl WizardSteps;
        private System.Windows.Forms.TabPage Step1;
        private System.Windows.Forms.TabPage Step2;
        private System.Windows.Forms.TabPage Step4;
        private System.Windows.Forms.Button GetLatestMusicButton;
        private System.Windows.Forms.Button NextTo2;
        private System.Windows.Forms.Button NextTo3;
        private System.Windows.Forms.Panel Step1InstructionsPanel;
        private System.Windows.Forms.Label Step1InstructionsText;
        private System.Windows.Forms.GroupBox DatasourcesContainer;
        private System.Windows.Forms.GroupBox GenresContainer;
        private System.Windows.Forms.Panel Step2InstructionsPanel;
        private System.Windows.Forms.Label Step2InstructionsText;
        private System.Windows.Forms.Panel Step4InstructionsPanel;
        private System.Windows.Forms.Label Step4InstructionsText;
        private System.Windows.Forms.FlowLayoutPanel DatasourcesList;
        private System.Windows.Forms.FlowLayoutPanel GenresList;
        private System.Windows.Forms.Button SkipButton;
        private System.Windows.Forms.Button CancelButton1;
        private System.Windows.Forms.Button CancelButton2;
        private System.Windows.Forms.TabPage Step3;
        private System.Windows.Forms.Button CancelButton3;
        private System.Windows.Forms.GroupBox QualityContainer;
        private System.Windows.Forms.FlowLayoutPanel QualityList;
        private System.Windows.Forms.Panel Step3InstructionsPanel;
        private System.Windows.Forms.Label Step3InstructionsText;
        private System.Windows.Forms.Button NextTo4;
        private System.Windows.Forms.TabPage Welcome;
        private System.Windows.Forms.Button CancelButton4;
        private System.Windows.Forms.Button NextTo1;
        private System.Windows.Forms.PictureBox WelcomePictureBox;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.CheckBox SelectAllSourcesCheckBox;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.CheckBox SelectAllGenresCheckBox;
        private System.Windows.Forms.Button backButton;
        private System.Windows.Forms.Button backButton2;
        private System.Windows.Forms.Button backButton3;
        private System.Windows.Forms.TabPage CreateAccount;
        private System.Windows.Forms.PictureBox ConnectPictureBox;
        private System.Windows.Forms.Button ContinueWithFacebookButton;
        private System.Windows.Forms.LinkLabel DontWantToSeeEverythingLinkLabel;
        private System.Windows.Forms.Button backToCreateAccountButton;
        private System.Windows.Forms.Button backToWelcomeButton;
        private System.Windows.Forms.Button ContinueWithEmailButton;
        private System.Windows.Forms.Button ContinueWithSpotifyButton;
    }
}
