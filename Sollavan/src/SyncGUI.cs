using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using Core;
using Core.SyncLogic;

namespace Sollavan
{
    /// <summary>
    /// Sync interface.
    /// Start and stop sync tasks. 
    /// Provides information to the user about sync progress.
    /// </summary>
    public class SyncGUI : Form
    {
        #region Fields & Constructor

        /// <summary>
        /// Default sync direction is what we expect our user will be doing most.
        /// Overridden if an alternate starting direction is specified after construction.
        /// </summary>
        private SyncDirection _direction = SyncDirection.Send;

        /// <summary>
        /// Lock control state if sync in progress
        /// </summary>
        private bool _syncInProgress;

        private IContainer components;
        private GroupBox groupBox1;
        private TableLayoutPanel DataTypeOptions;
        private ComboBox Direction;
        private Label label1;
        private Label label2;
        private ComboBox TransferMethod;
        private ProgressBar SynchProgress;
        private Button SyncButton;
        private Button CancelSyncButton;
        private Label SyncProgressLabel;
        private FolderBrowserDialog ChooseDestinationFolder;
        private OpenFileDialog ChooseSourceArchive;

        public SyncGUI()
        {
            InitializeComponent();

            // Hook up handling of sync progress messages

            // Progress updates
            SyncHelper.SyncProgressUpdate += DisplaySyncProgressUpdate;

            // Plain messages
            SyncHelper.SyncMessageUpdate += DisplaySyncMessageUpdate;

            // Job result messages
            SyncHelper.ArchiveReceiveFailed += SyncJobFailed;
            SyncHelper.ArchiveSendFailed += SyncJobFailed;
            SyncHelper.ArchiveSentSuccessfully += SyncJobSuccess;
            SyncHelper.PackageArchivingFailed += SyncJobFailed;
            // Extraction success does not close the form. The import is a second step, chosen from
            // the data types shown by PackageExtractedGetActions.
            SyncHelper.PackageExtractedSuccessfully += PackageExtractedGetActions;
            SyncHelper.PackageCreationFailed += SyncJobFailed;
            SyncHelper.PackageExtractionFailed += SyncJobFailed;
            SyncHelper.PackageImportFailed += SyncJobFailed;
            SyncHelper.PackageImportedSuccessfully += SyncImportSuccess;
        }

        /// <summary>
        /// Takes effect only if called before the form loads. SynchGUILoad reads it to select the
        /// Direction entry.
        /// </summary>
        public void SetDirection(SyncDirection direction)
        {
            _direction = direction;
        }
        
        #endregion

        #region Sync Message Display

        /// <summary>
        /// Delegate to handle thread-safe method calls.
        /// </summary>
        /// <param name="message">The message.</param>
        private delegate void DisplaySyncMessageUpdateCallback(string message);

        /// <summary>
        /// Displaying a simple Synch message. Typically for user action notification.
        /// </summary>
        /// <param name="message">The message to display</param>
        private void DisplaySyncMessageUpdate(string message)
        {
            if (InvokeRequired)
            {
                var cb = new DisplaySyncMessageUpdateCallback(DisplaySyncMessageUpdate);
                // Invoke runs the handler on the UI thread and blocks the raising thread until it
                // returns, so the sync worker waits here.
                Invoke(cb, new object[] { message });
            }
            else if (!string.IsNullOrEmpty(message))
            {
                SyncProgressLabel.Text = message;
            }
        }

        /// <summary>
        /// Delegate to handle thread-safe method calls.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="percentComplete">Complete percentage of the sync job.</param>
        private delegate void DisplaySyncProgressUpdateCallback(string message, int percentComplete);

        /// <summary>
        /// Displaying a Synch progress message.
        /// </summary>
        /// <param name="message">The message to display</param>
        /// <param name="percentComplete">The percentage complete.</param>
        private void DisplaySyncProgressUpdate(string message, int percentComplete)
        {
            if (InvokeRequired)
            {
                var cb = new DisplaySyncProgressUpdateCallback(DisplaySyncProgressUpdate);
                Invoke(cb, new object[] { message, percentComplete });
            }
            else
            {
                if (!string.IsNullOrEmpty(message))
                {
                    SyncProgressLabel.Text = message;
                }

                // ProgressBar.Value throws ArgumentOutOfRangeException outside Minimum..Maximum,
                // so clamp first. With the default 0..100 range, -5 shows 0 and 130 shows 100.
                if (percentComplete < SynchProgress.Minimum)
                {
                    percentComplete = SynchProgress.Minimum;
                }

                if (percentComplete > SynchProgress.Maximum)
                {
                    percentComplete = SynchProgress.Maximum;
                }

                SynchProgress.Value = percentComplete;
            }
        }
        
        #endregion

        #region Sync Job Feedback

        /// <summary>
        /// Delegate to handle thread-safe method calls.
        /// </summary>
        /// <param name="message">The message.</param>
        private delegate void SyncJobFailedCallback(string message);

        /// <summary>
        /// Sends a sync failure message to the GUI.
        /// </summary>
        /// <param name="message">The message to send.</param>
        private void SyncJobFailed(string message)
        {
            if (InvokeRequired)
            {
                var cb = new SyncJobFailedCallback(SyncJobFailed);
                Invoke(cb, new object[] { message });
            }
            else
            {
                // On failure the form stays open with controls re-enabled so the user can retry.
                // The label and progress bar end cleared.
                SyncProgressLabel.Text = "Finished";
                BackgroundJobManager.CleanupJob(); // Clear processing state

                // If we got a message passed in, display it
                if (!string.IsNullOrEmpty(message))
                {
                    GUIHelper.ShowMessage("Sync Error", message, MessageType.Error, MessageButtons.Ok);
                }

                // Reset states
                EnableAllControls();
                SynchProgress.Value = 0;
                SyncProgressLabel.Text = "";
            }
        }

        /// <summary>
        /// Delegate to handle thread-safe method calls.
        /// </summary>
        /// <param name="message">The message.</param>
        private delegate void SyncJobSuccessCallback(string message);

        /// <summary>
        /// Sends a SUCCESSFUL message to the GUI.
        /// The primary difference between this method and SyncJobFailed is
        /// that this method closes the Sync UI when its job is done.
        /// </summary>
        /// <param name="message">The message to send.</param>
        private void SyncJobSuccess(string message)
        {
            if (InvokeRequired)
            {
                var cb = new SyncJobSuccessCallback(SyncJobSuccess);
                Invoke(cb, new object[] { message });
            }
            else
            {
                SyncProgressLabel.Text = "Finished";
                BackgroundJobManager.CleanupJob(); // Clear processing state

                // If we got a message passed in, display it
                if (!string.IsNullOrEmpty(message))
                {
                    GUIHelper.ShowMessage("Synch Job", message, MessageType.Information, MessageButtons.Ok);
                }

                // Reset states
                EnableAllControls();
                SynchProgress.Value = 0;
                SyncProgressLabel.Text = "";
                // Must stay after CleanupJob, because SynchGUIFormClosing cancels closing whenever
                // IsProcessing(true) returns true.
                Close();
            }
        }

        /// <summary>
        /// Sends a SUCCESSFUL import job message to the GUI.
        /// </summary>
        /// <param name="message">The message to send.</param>
        private delegate void SyncImportSuccessCallback(string message);
        private void SyncImportSuccess(string message)
        {
            if (InvokeRequired)
            {
                var cb = new SyncImportSuccessCallback(SyncImportSuccess);
                Invoke(cb, new object[] { message });
            }
            else
            {
                SyncProgressLabel.Text = "Finished";
                // If we got a message passed in, display it
                if (!string.IsNullOrEmpty(message))
                {
                    GUIHelper.ShowMessage("Synch Job", message, MessageType.Information, MessageButtons.Ok);
                }

                // Reset states
                EnableAllControls();
                SynchProgress.Value = 0;
                SyncProgressLabel.Text = "";
                // Cleared before Close for the same reason as in SyncJobSuccess; the closing
                // handler would otherwise cancel the close.
                BackgroundJobManager.CleanupJob(); // Clear processing state
                Close();
            }
        }

        /// <summary>
        /// Delegate to handle thread-safe method calls.
        /// </summary>
        /// <param name="message">The message.</param>
        private delegate void PackageExtractedGetActionsCallback(string message);

        /// <summary>
        /// Sends a SUCCESSFUL package extraction and ready to get import actions message to the GUI.
        /// </summary>
        /// <param name="message">The message to send.</param>
        private void PackageExtractedGetActions(string message)
        {
            if (InvokeRequired)
            {
                var cb = new PackageExtractedGetActionsCallback(PackageExtractedGetActions);
                Invoke(cb, new object[] { message });
            }
            else
            {
                SyncProgressLabel.Text = "Archive received and extracted";

                // Preselects every data type found in the package. DisplayDataTypeOptions enables
                // them only because direction is Import and PackageCreated is now set.
                DisplayDataTypeOptions(SyncHelper.GetDataTypesFromSelectedPackage(), true);

                // If we got a message passed in, display it
                if (!string.IsNullOrEmpty(message))
                {
                    GUIHelper.ShowMessage("Synch Task", message, MessageType.Information, MessageButtons.Ok);
                }

                // Reset states
                EnableAllControls();
                SyncProgressLabel.Text = "";
                // Unlike the success handlers this leaves the form open and the progress bar as it
                // is, so the user can pick actions and click Sync again.
                BackgroundJobManager.CleanupJob(); // Clear processing state
            }
        }

        /// <summary>
        /// Cancels the synch operation.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void CancelButtonClick(object sender, EventArgs e)
        {
            // While a job runs, Cancel only requests a stop and stays disabled until a job result
            // handler calls EnableAllControls. Otherwise it closes the form.
            if (BackgroundJobManager.IsProcessing(false))
            {
                CancelSyncButton.Enabled = false;
                BackgroundJobManager.MarkToStop();
            }
            else
            {
                Close();
            }
        }
        #endregion

        #region GUI Interaction

        /// <summary>
        /// Prepares the controls for use by populating the dropdowns.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void SynchGUILoad(object sender, EventArgs e)
        {
            // The Items.Count guards keep a repeated Load from adding items or attaching handlers
            // twice.
            if (Direction.Items.Count == 0)
            {
                // Setup direction types
                List<SyncDirection> directions = SyncHelper.GetSyncDirectionOptions();
                foreach (var dir in directions)
                {
                    Direction.Items.Add(dir);
                }
                Direction.SelectedIndexChanged += DirectionSelectedIndexChanged;
                Direction.SelectedIndexChanged += UpdateControls;
            }

            if (TransferMethod.Items.Count == 0)
            {
                // Setup transfer methods
                var methods = SyncHelper.AvailableTransferMethods;
                foreach (var method in methods)
                {
                    TransferMethod.Items.Add(method);
                }
                TransferMethod.SelectedIndexChanged += TransferMethodSelectionChanged;
                TransferMethod.SelectedIndexChanged += UpdateControls;
            }

            PopulateDataTypeOptions();

            // Select the direction based on what was clicked somewhere else to open this form.
            for (int i = 0; i < Direction.Items.Count; i++)
            {
                if (Direction.Items[i].Equals(_direction))
                {
                    Direction.SelectedIndex = i;
                }
            }
            // AvailableTransferMethods must supply at least one entry, because setting index 0 on
            // an empty list throws ArgumentOutOfRangeException.
            TransferMethod.SelectedIndex = 0;

            SyncProgressLabel.Text = "";
            SynchProgress.Value = 0;
        }

        /// <summary>
        /// Populates the data type options.
        /// </summary>
        private void PopulateDataTypeOptions()
        {
            // Setup the different data types
            if (DataTypeOptions.Controls.Count == 0)
            {
                List<SyncDataType> allSyncDataTypes = SyncHelper.GetAllSyncDataTypes();
                foreach (var type in allSyncDataTypes)
                {
                    // Each data type fills two cells of the two-column table: its data-type box,
                    // then its Overwrite box. GetSelectedImportActions depends on that order. All
                    // boxes start disabled until DisplayDataTypeOptions enables those the
                    // direction and transfer method support.
                    var dataTypeCheckbox = new CheckBox() { Text = type.ToString(), Margin = new Padding(50, 0, 0, 0), Enabled = false, Tag = type };
                    dataTypeCheckbox.CheckedChanged += UpdateControls;
                    DataTypeOptions.Controls.Add(dataTypeCheckbox);

                    // Name carries the data type so DisplayDataTypeOptions can match this
                    // Overwrite box, whose Text is the same on every row.
                    var overwriteCheckbox = new CheckBox() { Name = type.ToString(), Text = @"Overwrite", Enabled = false, Tag = type };
                    if (type.Equals(SyncDataType.Settings))
                    {
                        overwriteCheckbox.Checked = true; // This checkbox is locked to checked always
                    }
                    DataTypeOptions.Controls.Add(overwriteCheckbox);
                }
            }
        }

        /// <summary>
        /// Indicating the direction has changed, makes necessary updates to the gui.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void DirectionSelectedIndexChanged(object sender, EventArgs e)
        {
            if (Direction.SelectedItem != null)
            {
                SyncHelper.SetSyncDirection((SyncDirection)Direction.SelectedItem);
            }
            // A direction change made before any transfer method is set only records the
            // direction.
            if (SyncHelper.IsTransferMethodSet)
            {
                List<SyncDataType> dataTypes = SyncHelper.GetDataTypeCapabilitiesOfTransferMethod();
                DisplayDataTypeOptions(dataTypes, false);
            }
        }

        /// <summary>
        /// Updates the options if the transfer method has changed.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void TransferMethodSelectionChanged(object sender, EventArgs e)
        {
            if (TransferMethod.SelectedItem != null)
            {
                SyncHelper.SetTransferMethod((SyncTransferMethod)TransferMethod.SelectedItem);
                if (Direction.SelectedItem != null)
                {
                    List<SyncDataType> dataTypes = SyncHelper.GetDataTypeCapabilitiesOfTransferMethod();
                    DisplayDataTypeOptions(dataTypes, false);
                }
            }
        }

        /// <summary>
        /// Updates the state of the synch button based on the current data.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void UpdateControls(object sender, EventArgs e)
        {
            UpdateSyncButtonState();
        }

        /// <summary>
        /// Updates the state of the sync button based on current conditions
        /// </summary>
        private void UpdateSyncButtonState()
        {
            if (Direction.SelectedItem != null && TransferMethod.SelectedItem != null)
            {
                // On Import no data type needs to be checked. The first click only receives and
                // extracts the package, and its types are unknown until then.
                if (_syncInProgress || !(DataTypeSelected() || SyncHelper.Direction.Equals(SyncDirection.Receive)))
                {
                    SyncButton.Enabled = false;
                }
                else
                {
                    SyncButton.Enabled = true;
                }
            }
            else
            {
                SyncButton.Enabled = false;
            }
        }

        /// <summary>
        /// Determines whether any data type is selected .
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if date type selected; otherwise, <c>false</c>.
        /// </returns>
        private bool DataTypeSelected()
        {
            foreach (var control in DataTypeOptions.Controls)
            {
                if (control == null) continue;
                var cb = control as CheckBox;
                // Overwrite boxes and a box labelled "Preload" don't count, so checking only
                // Preload leaves Sync disabled on Export.
                if (cb == null || cb.Text.Equals("Overwrite") || cb.Text.Equals("Preload")) continue;
                if (cb.Checked) return true;
            }
            return false;
        }

        #endregion

        #region Sync Starting Logic

        /// <summary>
        /// Begins the synch task for the user.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void SyncButtonClick(object sender, EventArgs e)
        {
            // Controls are disabled before any dialog or job so a second click can't start a
            // second job. Every path that starts nothing reaches EnableAllControls.
            DisableAllControls();
            if (SyncHelper.Direction == SyncDirection.Send)
            {
                if (SyncHelper.TransferMethodType.Equals(SyncTransferMethod.Filesystem))
                {
                    if (ChooseDestinationFolder.ShowDialog() == DialogResult.Cancel)
                    {
                        EnableAllControls();
                        return;
                    }

                    if (!BackgroundJobManager.IsProcessing(true))
                    {
                        BackgroundJobManager.StartJob(() => DoSendSynch(ChooseDestinationFolder.SelectedPath), @"Sending..");
                        return;
                    }
                }
                else if (SyncHelper.TransferMethodType.Equals(SyncTransferMethod.Network))
                {
                    if (!BackgroundJobManager.IsProcessing(true))
                    {
                        var destinationDialog = new SyncNetworkDestinationDialog(SyncHelper.LastNetworkSyncTarget);
                        destinationDialog.ShowDialog();
                        // Only a non-empty TargetAddress starts the send. Otherwise control falls
                        // through to EnableAllControls.
                        if (destinationDialog.TargetAddress.Length > 0)
                        {
                            SyncHelper.LastNetworkSyncTarget = destinationDialog.TargetAddress;
                            BackgroundJobManager.StartJob(() => DoSendSynch(destinationDialog.TargetAddress), @"Sending..");
                            return;
                        }
                    }
                }
            }
            else if (SyncHelper.Direction == SyncDirection.Receive)
            {
                if (SyncHelper.TransferMethodType.Equals(SyncTransferMethod.Filesystem))
                {
                    // Import over File takes two clicks. While no package exists the archive is
                    // received and extracted, and PackageExtractedGetActions then enables its data
                    // types. The next click imports the chosen ones.
                    if (!SyncHelper.PackageCreated)
                    {
                        if (ChooseSourceArchive.ShowDialog() == DialogResult.Cancel)
                        {
                            EnableAllControls();
                            return;
                        }

                        if (!BackgroundJobManager.IsProcessing(true))
                        {
                            BackgroundJobManager.StartJob(() => DoReceiveAndExtract(ChooseSourceArchive.FileName),
                                                          @"Receiving..");
                            return;
                        }
                    }
                    else
                    {
                        if (!BackgroundJobManager.IsProcessing(true))
                        {
                            BackgroundJobManager.StartJob(DoImport, @"Importing..");
                            return;
                        }
                    }
                }
                else if (SyncHelper.TransferMethodType.Equals(SyncTransferMethod.Network))
                {
                    if (!BackgroundJobManager.IsProcessing(true))
                    {
                        if (!SyncHelper.PackageCreated)
                        {
                            // Network import passes no source path.
                            BackgroundJobManager.StartJob(() => DoReceiveAndExtract(null), @"Receiving..");
                            return;
                        }
                        else
                        {
                            BackgroundJobManager.StartJob(DoImport, @"Importing..");
                            return;
                        }
                    }
                }
            }
            
            // Reached when a job is already processing or no network address was given. Restores
            // the controls disabled at the top.
            EnableAllControls();
        }

        /// <summary>
        /// Does the synch sending.
        /// </summary>
        /// <param name="destination">The destination.</param>
        private void DoSendSynch(string destination)
        {
            var dataTypes = GetSelectedDataTypes();
            SyncHelper.SendSync(dataTypes, destination);
        }

        /// <summary>
        /// Does the synch receiving and extracting.
        /// </summary>
        /// <param name="source">The source.</param>
        private static void DoReceiveAndExtract(string source)
        {
            SyncHelper.ReceiveAndExtractSync(source);
        }

        /// <summary>
        /// Does the import of selected data types and actions.
        /// </summary>
        private void DoImport()
        {
            var syncActions = GetSelectedImportActions();
            SyncHelper.ImportPackage(syncActions);
        }

        /// <summary>
        /// Retrieve a list of the selected data types.
        /// </summary>
        /// <returns>A populated list of selected data types.</returns>
        private List<SyncDataType> GetSelectedDataTypes()
        {
            var types = new List<SyncDataType>();
            foreach (var control in DataTypeOptions.Controls)
            {
                var cb = control as CheckBox;
                // Overwrite boxes are skipped. The list is empty when no data-type box is checked.
                if (cb == null || cb.Tag == null || cb.Text.Equals("Overwrite")) continue;
                if (cb.Checked)
                {
                    types.Add((SyncDataType)cb.Tag);
                }
            }
            return types;
        }
        /// <summary>
        /// Determines the actions to take for each datatype.
        /// </summary>
        /// <returns>A <see cref="SyncImportAction"/></returns>
        public List<SyncImportAction> GetSelectedImportActions()
        {
            var syncActions = new List<SyncImportAction>();
            // Placeholders only. An action is added only after a checked data type and its
            // Overwrite box have both been seen.
            SyncDataType actionType = SyncDataType.Preload;
            bool datatypeFound = false;
            SynchWriteAction action = SynchWriteAction.Overwrite;
            bool overwriteFound = false;
            // Relies on PopulateDataTypeOptions adding each data-type box immediately before its
            // Overwrite box. A checked data-type box arms a pair and clears any earlier Overwrite
            // flag, and the next Overwrite box supplies the action and completes the pair. An
            // unchecked data-type box disarms, so its Overwrite box is read but adds nothing.
            // Example: A checked with its Overwrite unchecked, then B unchecked, yields one
            // action: A with AppendOrSkip.
            foreach (var control in DataTypeOptions.Controls)
            {
                var cb = control as CheckBox;
                if (cb != null)
                {
                    if (cb.Text.Equals("Overwrite"))
                    {
                        // Get overwrite setting
                        action = cb.Checked ? SynchWriteAction.Overwrite : SynchWriteAction.AppendOrSkip;
                        overwriteFound = true;
                    }
                    else
                    {
                        // Determine whether this is the action relevant datatype or something else
                        SyncDataType dataType;
                        if (cb.Checked)
                        {
                            dataType = (SyncDataType)cb.Tag;// Get datatype
                            actionType = dataType;
                            datatypeFound = true;
                            overwriteFound = false;
                        }
                        else
                        {
                            datatypeFound = false;
                        }
                    }

                    if (datatypeFound && overwriteFound)
                    {
                        syncActions.Add(new SyncImportAction(actionType, action));
                        datatypeFound = false;
                        overwriteFound = false;
                    }
                }
            }

            return syncActions;
        }

        /// <summary>
        /// Delegate to handle thread-safe method calls.
        /// </summary>
        /// <param name="dataTypes">The data types.</param>
        /// <param name="dataTypeChecked">Whether the data types are preselected.</param>
        private delegate void DisplayDataTypeOptionsCallback(List<SyncDataType> dataTypes, bool dataTypeChecked);

        /// <summary>
        /// Displays the list of available data types.
        /// </summary>
        /// <param name="dataTypes">The data types.</param>
        /// <param name="preselectTheDataTypes">Whether the available data types get checked.</param>
        private void DisplayDataTypeOptions(List<SyncDataType> dataTypes, bool preselectTheDataTypes)
        {
            if (InvokeRequired)
            {
                var cb = new DisplayDataTypeOptionsCallback(DisplayDataTypeOptions);
                Invoke(cb, new object[] { dataTypes, preselectTheDataTypes });
            }
            else if (dataTypes != null)
            {
                // Disable checkboxes that don't have a datatype supported by our package.
                foreach (var control in DataTypeOptions.Controls)
                {
                    var cb = control as CheckBox;
                    if (cb != null)
                    {
                        var cbText = cb.Text;
                        var cbName = cb.Name;
                        var foundIt = false;
                        foreach (var d in dataTypes)
                        {
                            // correctDirection does not depend on d. On Import before a package is
                            // extracted nothing matches, so every box is disabled and unchecked.
                            bool correctDirection = (SyncHelper.Direction.Equals(SyncDirection.Receive) && SyncHelper.PackageCreated)
                                || SyncHelper.Direction.Equals(SyncDirection.Send);
                            // Data-type boxes are matched by Text. Overwrite boxes are matched by
                            // Name, which PopulateDataTypeOptions sets to the data type's string
                            // only on Overwrite boxes.
                            bool correctText = cbText.Equals(d.ToString());
                            bool correctOverwriteText = (cbText.Equals("Overwrite") && cbName.Equals(d.ToString()));
                            // The Settings Overwrite box never matches, so it stays disabled. The
                            // check before unchecking also skips it, so it keeps the checked state
                            // set in PopulateDataTypeOptions.
                            bool designateDataMatch = (cbText.Equals("Overwrite") && cbName.Equals(SyncDataType.Settings.ToString()));
                            // On Export no Overwrite box matches, so each is disabled and
                            // unchecked. Write actions are read only for import.
                            bool overwriteExportDirection = (cbText.Equals("Overwrite") && SyncHelper.Direction.Equals(SyncDirection.Send));
                            if (correctDirection && !designateDataMatch && !overwriteExportDirection &&
                                (correctText || correctOverwriteText))
                            {
                                foundIt = true;
                            }
                        }

                        if (foundIt)
                        {
                            cb.Enabled = true;
                            // Preselection checks only data-type boxes. Overwrite choices stay as
                            // the user left them.
                            if (preselectTheDataTypes && !cbText.Equals("Overwrite"))
                            {
                                cb.Checked = true;
                            }
                        }
                        else
                        {
                            // Every unmatched box is unchecked except the Settings Overwrite box.
                            if (!cbText.Equals("Overwrite") || !cbName.Equals(SyncDataType.Settings.ToString()))
                            {
                                cb.Checked = false;
                            }
                            cb.Enabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Delegate to handle thread-safe method calls.
        /// </summary>
        private delegate void DisableAllControlsCallback();

        /// <summary>
        /// Disables all controls.
        /// </summary>
        private void DisableAllControls()
        {
            if (InvokeRequired)
            {
                var cb = new DisableAllControlsCallback(DisableAllControls);
                Invoke(cb, new object[] { });
            }
            else
            {
                // Set first so UpdateSyncButtonState keeps Sync disabled for the whole job.
                // CancelSyncButton is left enabled so a running job can be stopped.
                _syncInProgress = true;

                TransferMethod.Enabled = false; // Disable now, update after sync job
                foreach (var control in DataTypeOptions.Controls)
                {
                    var cb = control as CheckBox;
                    if (cb != null)
                    {
                        cb.Enabled = false;
                    }
                }
                SyncButton.Enabled = false;
            }
        }

        /// <summary>
        /// Delegate to handle thread-safe method calls.
        /// </summary>
        private delegate void EnableAllControlsCallback();

        /// <summary>
        /// Enables all controls.
        /// </summary>
        private void EnableAllControls()
        {
            if (InvokeRequired)
            {
                var cb = new EnableAllControlsCallback(EnableAllControls);
                Invoke(cb, new object[] { });
            }
            else
            {
                _syncInProgress = false;
                TransferMethod.Enabled = true; // Update control state like normal

                // Restore the data-type boxes that DisableAllControls turned off
                if (SyncHelper.Direction.Equals(SyncDirection.Receive) && SyncHelper.PackageCreated)
                {
                    DisplayDataTypeOptions(SyncHelper.GetDataTypesFromSelectedPackage(), false);
                }
                else if (SyncHelper.IsTransferMethodSet && Direction.SelectedItem != null)
                {
                    DisplayDataTypeOptions(SyncHelper.GetDataTypeCapabilitiesOfTransferMethod(), false);
                }

                UpdateSyncButtonState();

                CancelSyncButton.Enabled = true;
            }
        }
        #endregion

        #region Form Closing

        /// <summary>
        /// Prevent form closing while a task is still queued or in progress
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The <see cref="FormClosingEventArgs"/> instance containing the event data.</param>
        private void SynchGUIFormClosing(object sender, FormClosingEventArgs e)
        {
            // Covers every way of closing, including the title-bar button. Temporary files are
            // removed only once no job is processing.
            if (BackgroundJobManager.IsProcessing(true))
            {
                e.Cancel = true;
            }
            else
            {
                // Cleanup temporary files
                SyncHelper.Cleanup();
            }
        }
        #endregion

        #region Designer

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SyncHelper.SyncProgressUpdate -= DisplaySyncProgressUpdate;
                SyncHelper.SyncMessageUpdate -= DisplaySyncMessageUpdate;
                SyncHelper.ArchiveReceiveFailed -= SyncJobFailed;
                SyncHelper.ArchiveSendFailed -= SyncJobFailed;
                SyncHelper.ArchiveSentSuccessfully -= SyncJobSuccess;
                SyncHelper.PackageArchivingFailed -= SyncJobFailed;
                SyncHelper.PackageExtractedSuccessfully -= PackageExtractedGetActions;
                SyncHelper.PackageCreationFailed -= SyncJobFailed;
                SyncHelper.PackageExtractionFailed -= SyncJobFailed;
                SyncHelper.PackageImportFailed -= SyncJobFailed;
                SyncHelper.PackageImportedSuccessfully -= SyncImportSuccess;
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls of the form.
        /// </summary>
        private void InitializeComponent()
        {
            groupBox1 = new GroupBox();
            DataTypeOptions = new TableLayoutPanel();
            Direction = new ComboBox();
            label1 = new Label();
            label2 = new Label();
            TransferMethod = new ComboBox();
            SynchProgress = new ProgressBar();
            SyncButton = new Button();
            CancelSyncButton = new Button();
            SyncProgressLabel = new Label();
            ChooseDestinationFolder = new FolderBrowserDialog();
            ChooseSourceArchive = new OpenFileDialog();
            groupBox1.SuspendLayout();
            SuspendLayout();

            // groupBox1
            groupBox1.Controls.Add(DataTypeOptions);
            groupBox1.Location = new Point(21, 91);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(404, 247);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            groupBox1.Text = "Data";

            // DataTypeOptions
            DataTypeOptions.AutoScroll = true;
            DataTypeOptions.ColumnCount = 2;
            DataTypeOptions.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            DataTypeOptions.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            DataTypeOptions.Dock = DockStyle.Fill;
            DataTypeOptions.Location = new Point(3, 18);
            DataTypeOptions.Name = "DataTypeOptions";
            DataTypeOptions.RowCount = 5;
            DataTypeOptions.RowStyles.Add(new RowStyle());
            DataTypeOptions.RowStyles.Add(new RowStyle());
            DataTypeOptions.RowStyles.Add(new RowStyle());
            DataTypeOptions.RowStyles.Add(new RowStyle());
            DataTypeOptions.RowStyles.Add(new RowStyle());
            DataTypeOptions.Size = new Size(398, 226);
            DataTypeOptions.TabIndex = 0;

            // Direction
            Direction.DropDownStyle = ComboBoxStyle.DropDownList;
            Direction.Enabled = false;
            Direction.FormattingEnabled = true;
            Direction.Location = new Point(163, 24);
            Direction.Name = "Direction";
            Direction.Size = new Size(121, 24);
            Direction.TabIndex = 0;

            // label1
            label1.AutoSize = true;
            label1.Location = new Point(82, 27);
            label1.Name = "label1";
            label1.Size = new Size(64, 17);
            label1.TabIndex = 1;
            label1.Text = "Direction";

            // label2
            label2.AutoSize = true;
            label2.Location = new Point(33, 64);
            label2.Name = "label2";
            label2.Size = new Size(113, 17);
            label2.TabIndex = 2;
            label2.Text = "Transfer Method";

            // TransferMethod
            TransferMethod.DropDownStyle = ComboBoxStyle.DropDownList;
            TransferMethod.FormattingEnabled = true;
            TransferMethod.Location = new Point(163, 61);
            TransferMethod.Name = "TransferMethod";
            TransferMethod.Size = new Size(121, 24);
            TransferMethod.TabIndex = 3;

            // SynchProgress
            SynchProgress.Location = new Point(21, 367);
            SynchProgress.Name = "SynchProgress";
            SynchProgress.Size = new Size(404, 23);
            SynchProgress.TabIndex = 4;

            // SyncButton
            SyncButton.Enabled = false;
            SyncButton.Location = new Point(358, 401);
            SyncButton.Name = "SyncButton";
            SyncButton.Size = new Size(75, 36);
            SyncButton.TabIndex = 5;
            SyncButton.Text = "Sync";
            SyncButton.UseVisualStyleBackColor = true;
            SyncButton.Click += SyncButtonClick;

            // CancelSyncButton
            CancelSyncButton.Location = new Point(277, 401);
            CancelSyncButton.Name = "CancelSyncButton";
            CancelSyncButton.Size = new Size(75, 36);
            CancelSyncButton.TabIndex = 6;
            CancelSyncButton.Text = "Cancel";
            CancelSyncButton.UseVisualStyleBackColor = true;
            CancelSyncButton.Click += CancelButtonClick;

            // SyncProgressLabel
            SyncProgressLabel.Location = new Point(24, 343);
            SyncProgressLabel.Name = "SyncProgressLabel";
            SyncProgressLabel.Size = new Size(398, 23);
            SyncProgressLabel.TabIndex = 7;

            // ChooseDestinationFolder
            ChooseDestinationFolder.Description = "Choose export location";

            // ChooseSourceArchive
            ChooseSourceArchive.Filter = "Synch Archives |*.ths";
            ChooseSourceArchive.Title = "Choose Synch Archive To Import";

            // SyncGUI
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(446, 447);
            Controls.Add(SyncProgressLabel);
            Controls.Add(CancelSyncButton);
            Controls.Add(SyncButton);
            Controls.Add(SynchProgress);
            Controls.Add(label2);
            Controls.Add(TransferMethod);
            Controls.Add(groupBox1);
            Controls.Add(label1);
            Controls.Add(Direction);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "SyncGUI";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Sync Data";
            FormClosing += SynchGUIFormClosing;
            Load += SynchGUILoad;
            groupBox1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
