/*
 * Runs a two-way synchronisation of application data as a chain of steps, reporting progress and
 * outcome through events. Sending builds a package folder with PackageImportExportManager, zips it
 * into one archive and hands it to the selected ITransferMethod; receiving fetches an archive
 * through that method and extracts it into a package, which a later ImportPackage call applies.
 * The steps share the _package, _archive and _errorMessage fields, so each step reads what the
 * step before it left there. SetSynchDirection and SetTransferMethod should be called before a job
 * starts, since they set the progress weights and the transfer method used. Progress from the
 * helper objects is mapped onto one overall percentage for the whole job.
 */
using System;
using System.Collections.Generic;
using log4net;

namespace Core.SyncLogic
{
    internal class SyncManager
    {
        private static readonly ILog LogWriter = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Static, so every SyncManager instance shares it; it is set true when a send or receive
        /// starts and cleared only by Cleanup, not when a job ends or fails.
        /// </summary>
        private static bool _synchInProgress;

        #region SynchProgress

        public delegate void SynchManagerMessageEventHandler(string message);
        /// <summary>
        /// When this class raises it, percentComplete is the whole-job figure; the transfer methods
        /// and package manager raise the same type with a 0 to 100 figure for their own step only.
        /// </summary>
        public delegate void SynchManagerProgressEventHandler(string message, int percentComplete);

        /// <summary>
        /// One-based number of the task now running within the job; 0 means no task has started
        /// yet, and it never goes past the number of weights.
        /// </summary>
        private int _synchJobCurrentTask;
        /// <summary>
        /// Share of the overall 100% given to each task in order, set by SetSynchDirection; while
        /// it is null every progress report goes out as 0%.
        /// </summary>
        private List<int> _synchJobTotalTaskSteps;

        #endregion

        private readonly List<SyncDirection> _synchDirections;
        private SyncDirection _selectedSyncDirection;

        private readonly List<ITransferMethod> _transferMethods;
        private ITransferMethod _selectedTransferMethod;

        private readonly List<SyncDataType> _synchDataTypes;

        private readonly PackageImportExportManager _packageImportExportManager;
        private readonly ApplicationLogic _applicationLogic;
        private SynchPackage _package;
        private SynchArchive _archive;

        public static bool SynchInProgress
        {
            get { return SyncManager._synchInProgress; }
        }

        public SyncManager(ApplicationLogic applicationLogic, IEnvironmentSettings environmentSettings)
        {
            _applicationLogic = applicationLogic;

            _synchDirections = new List<SyncDirection> { SyncDirection.Send, SyncDirection.Receive };

            // Both transfer methods use the same temp location for archives; this list order is
            // the order GetTransferMethodOptions returns.
            _transferMethods = new List<ITransferMethod>
                {
                    new TransferMethodFileSystem(environmentSettings.SynchPackageTempLocation), 
                    new TransferMethodNetwork(environmentSettings.SynchPackageTempLocation) 
                };

            _synchDataTypes = new List<SyncDataType>
                {
                    SyncDataType.Playlist, 
                    SyncDataType.Shortlist,
                    SyncDataType.Preload,
                    SyncDataType.History,
                    SyncDataType.Filters,
                    SyncDataType.Settings
                };

            _packageImportExportManager = new PackageImportExportManager(_applicationLogic, environmentSettings.SynchPackageTempLocation, 
                environmentSettings.PreloadDirectory);
            // Progress from the package manager, and from each transfer method below, arrives as a
            // percentage of the current step only and is rescaled by UpdateTaskProgress into the
            // job total.
            _packageImportExportManager.SynchProgressUpdate += UpdateProgressFromChainedEvent;
            _packageImportExportManager.SynchMessageUpdate += PackageImportExportManagerSynchMessageUpdate;

            foreach (var transferMethod in _transferMethods)
            {
                transferMethod.SynchProgressUpdate += UpdateProgressFromChainedEvent;
            }
        }

        /// <summary>
        /// Ends a job: clears the static in-progress flag and deletes any archive file and package
        /// folder still held, so the next send or receive starts without leftovers.
        /// </summary>
        public void Cleanup()
        {
            _synchInProgress = false;
            CleanupArchiveAndPackage();
        }

        /// <summary>
        /// Passes plain status messages from the package manager straight through to
        /// SynchMessageUpdate subscribers.
        /// </summary>
        private void PackageImportExportManagerSynchMessageUpdate(string message)
        {
            if (SynchMessageUpdate != null)
            {
                SynchMessageUpdate(message);
            }
        }
        
        #region SynchProgress

        /// <summary>
        /// Replaces the weight list and restarts task numbering at 0.
        /// </summary>
        private void InitialiseJobProgressCounters(List<int> jobTaskSteps)
        {
            _synchJobTotalTaskSteps = jobTaskSteps;
            _synchJobCurrentTask = 0;
        }

        /// <summary>
        /// Keeps the weights from SetSynchDirection but restarts task numbering, so the first
        /// StartNextJobProgressTask of a job becomes task 1.
        /// </summary>
        private void ResetCurrentJobProgressCounters()
        {
            _synchJobCurrentTask = 0;
        }

        private void StartNextJobProgressTask(string message)
        {
            // Stops advancing once the counter reaches the number of weights, so any extra step
            // keeps reporting within the last task's share.
            if (_synchJobTotalTaskSteps != null && _synchJobTotalTaskSteps.Count > _synchJobCurrentTask)
            {
                 _synchJobCurrentTask++;   
                // With 0 the report is the sum of the earlier tasks' weights, e.g. starting the
                // archive step of a send reports 40%.
                UpdateTaskProgress(message, 0);
            }
        }

        /// <summary>
        /// Turns a percentage within the current task into one for the whole job: the weights of
        /// all finished tasks plus the current task's weight scaled by percentageComplete. For a
        /// send ({40, 20, 40}) at task 2 with 90, that is 40 + 20 × 0.9 = 58.
        /// </summary>
        private void UpdateTaskProgress(string message, double percentageComplete)
        {
            double percentComplete = 0;

            if (_synchJobTotalTaskSteps != null && _synchJobTotalTaskSteps.Count >= _synchJobCurrentTask)
            {
                //let's work out the actual percentage based on current job
                for (int i = 0; i < (_synchJobCurrentTask-1); i++)
                {
                    percentComplete = percentComplete + _synchJobTotalTaskSteps[i];
                }

                // Zero skips the scaling, so a call with 0 reports exactly the total of the
                // finished tasks.
                if (percentageComplete > 0)
                {
                    percentComplete = percentComplete + (_synchJobTotalTaskSteps[_synchJobCurrentTask - 1] * (percentageComplete / 100.0));
                }
            }

            // Convert.ToInt32 rounds to the nearest whole number, with halves going to the even
            // one, e.g. 42.5 becomes 42.
            UpdateProgress(message, Convert.ToInt32(percentComplete));
        }

        #endregion

        /// <summary>
        /// Returns the manager's own list rather than a copy, so changes made by a caller alter
        /// what later calls return.
        /// </summary>
        public List<SyncDataType> GetSynchDataTypes()
        {
            return _synchDataTypes;
        }

        public List<SyncDirection> GetSynchDirectionOptions()
        {
            return _synchDirections;
        }

        public SyncDirection Direction
        {
            get { return _selectedSyncDirection; }
        }

        /// <summary>
        /// Also sets the progress weights for the chosen direction; any other value leaves the
        /// previous weights in place. For a receive, the third task started is the import in
        /// ImportPackage, so it gets the last 50%.
        /// </summary>
        public void SetSynchDirection(SyncDirection direction)
        {
            _selectedSyncDirection = direction;

            if (_selectedSyncDirection.Equals(SyncDirection.Send))
            {
                //create package = 40%, archive package, 20%, send = 40%
                InitialiseJobProgressCounters(new List<int> { 40, 20, 40 });
            }
            else if (_selectedSyncDirection.Equals(SyncDirection.Receive))
            {
                //receive archive = 30%, extract package = 20%, 50%
                InitialiseJobProgressCounters(new List<int> { 30, 20, 50 });
            }
        }

        /// <summary>
        /// Lists the Type of each transfer method in constructor order, filesystem first.
        /// </summary>
        public List<SyncTransferMethod> GetTransferMethodOptions()
        {
            var transferMethods = new List<SyncTransferMethod>();

            foreach (var method in _transferMethods)
            {
                transferMethods.Add(method.Type);
            }

            return transferMethods;
        }

        public event SynchManagerMessageEventHandler TransferMethodChanged;

        public ITransferMethod TransferMethod
        {
            get { return _selectedTransferMethod; }
        }

        /// <summary>
        /// Selects the first transfer method whose Type equals the argument and raises
        /// TransferMethodChanged with its Label; when none matches it returns false and the
        /// previous selection stays.
        /// </summary>
        public bool SetTransferMethod(SyncTransferMethod transferMethodToSet)
        {
            foreach (var transferMethod in _transferMethods)
            {
                if (transferMethod.Type.Equals(transferMethodToSet))
                {
                    _selectedTransferMethod = transferMethod;

                    if (TransferMethodChanged != null)
                    {
                        TransferMethodChanged(_selectedTransferMethod.Label);
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// With no method selected it returns a new empty list rather than null.
        /// </summary>
        public List<SyncDataType> GetDataTypeCapabilitiesOfTransferMethod()
        {
            if (_selectedTransferMethod == null)
            {
                return new List<SyncDataType>();
            }

            return _selectedTransferMethod.DataTypeCapabilities;
        }

        #region SendSynch

        /// <summary>
        /// Runs create, archive and send in that order, stopping at the first step that fails; each
        /// failing step has already raised its own failure event. A null destination sends to
        /// whatever destination the transfer method already holds, while a non-null one is set
        /// first and the local archive is deleted after a successful send. Returns true only when
        /// the send succeeds.
        /// </summary>
        public bool SendSynch(List<SyncDataType> dataTypes, string destination)
        {
            ResetCurrentJobProgressCounters();

            _synchInProgress = true;
            
            if (CreatePackage(dataTypes))
            {
                if (ArchivePackage())
                {
                    if(destination == null)
                    {
                        return SendArchive();
                    }
                    else
                    {
                        return SendArchiveToDestination(destination);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Starts task 1 of a send. An exception from the package manager raises
        /// PackageCreationFailed with its message; a null package without an exception returns
        /// false with no event.
        /// </summary>
        private bool CreatePackage(List<SyncDataType> dataTypes)
        {
            StartNextJobProgressTask("Creating synch package..");

            if (_packageImportExportManager != null)
            {
                try
                {
                    _package = _packageImportExportManager.CreatePackage(dataTypes);
                }
                catch (Exception e)
                {
                    _errorMessage = e.Message;

                    if (PackageCreationFailed != null)
                    {
                        PackageCreationFailed("Package creation failed, " + _errorMessage);
                    }

                    return false;
                }

                if (_package != null)
                {
                    return true;
                }
            }

            return false;
        }

        private void UpdateProgress(string message, int percentageComplete)
        {
            if(SynchProgressUpdate != null)
            {
                SynchProgressUpdate(message, percentageComplete);
            }
        }

        /// <summary>
        /// Rescales a helper's own 0 to 100 figure into the job total, e.g. the filesystem sender
        /// reporting 50 during send task 3 gives 40 + 20 + 40 × 0.5 = 80%.
        /// </summary>
        private void UpdateProgressFromChainedEvent(string message, int percentageComplete)
        {
            UpdateTaskProgress(message, percentageComplete);
        }

        public bool PackageCreated
        {
            get { return _package != null; }
        }

        /// <summary>
        /// Starts task 2 of a send: zips the package folder into an archive beside it, deletes the
        /// folder and keeps the archive for SendArchive. Progress inside the 20% slot goes 20, 90
        /// and 100, which gives 44, 58 and 60 overall.
        /// </summary>
        private bool ArchivePackage()
        {
            StartNextJobProgressTask("Compressing package into archive..");

            if (_package != null)
            {
                UpdateTaskProgress(null, 20);

                string packageFolderToBeArchived = _package.RootFolder;

                // The archive is written to the parent directory of the package root under a fixed
                // file name, so each send replaces the previous archive.
                string archivePath = System.IO.Path.Combine(System.IO.Directory.GetParent(_package.RootFolder).FullName, "SollavanExport.ths");

                //remove file if exists
                if (System.IO.File.Exists(archivePath))
                {
                    // A delete failure here is only logged and archiving carries on.
                    try
                    {
                        System.IO.File.Delete(archivePath);
                    }
                    catch (Exception e)
                    {
                        LogWriter.Error(
                            APICommon.Common.ErrorHandler.ExtractExceptionInfo(e, "Failed removing existing synch archive", false));
                    }
                }

                var fastZip = new ICSharpCode.SharpZipLib.Zip.FastZip();
                bool recurse = true;   // Include sub-directories
                string filter = null;  // Include all files

                try
                {
                    fastZip.CreateZip(archivePath, packageFolderToBeArchived, recurse, filter);
                }
                catch (Exception e)
                {
                    LogWriter.Error(
                        APICommon.Common.ErrorHandler.ExtractExceptionInfo(e, "Failed creating synch archive [" + archivePath + "]", false));

                    _errorMessage = "Failed creating synch archive [" + archivePath + "]";

                    return ReportArchivingFailed();
                }

                UpdateTaskProgress(null, 90); 

                //cleanup folders and contents
                try
                {
                    // Removing the source folder and clearing _package makes PackageCreated read
                    // false after a successful archive; if the delete fails the archive file
                    // exists but the step is still reported as failed.
                    System.IO.Directory.Delete(packageFolderToBeArchived, true);
                    _package = null;
                }
                catch (Exception e)
                {
                    LogWriter.Error(
                        APICommon.Common.ErrorHandler.ExtractExceptionInfo(e, "Failed deleting synch package source directory post archive [" + packageFolderToBeArchived + "]", false));

                    _errorMessage = "Failed deleting synch package source after archiving";

                    return ReportArchivingFailed();
                }

                UpdateTaskProgress(null, 100); 

                // _archive is set only after every step above has succeeded.
                _archive = new SynchArchive(archivePath);

                if(PackageArchivedSuccessfully != null)
                {
                    PackageArchivedSuccessfully("Archived successfully");
                }

                return true;
            }

            // Reached when no package exists; the failure message then carries whatever
            // _errorMessage the last failure left, which may be null.
            return ReportArchivingFailed();
        }

        /// <summary>
        /// Raises PackageArchivingFailed with the current _errorMessage appended and always returns
        /// false, so callers can return its result directly.
        /// </summary>
        private bool ReportArchivingFailed()
        {
            if (PackageArchivingFailed != null)
            {
                PackageArchivingFailed("Archiving failed, " + _errorMessage);
            }
           
            return false;
        }

        /// <summary>
        /// Sets the destination on the selected method before sending, then removes the local
        /// archive file once the send succeeds; a failed delete is logged and still counts as
        /// success.
        /// </summary>
        private bool SendArchiveToDestination(string destination)
        {
            if(_selectedTransferMethod != null) 
            {
                _selectedTransferMethod.SetDestination(destination);
            }

            if(SendArchive())
            {
                try
                {
                    if (_archive != null)
                    {
                        System.IO.File.Delete(_archive.Path);
                    }
                }
                catch (Exception e)
                {
                    LogWriter.Error(
                        APICommon.Common.ErrorHandler.ExtractExceptionInfo(e, "Failed cleaning up archive after sending", false));

                }

                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Starts task 3 of a send. Exceptions from the transfer method are caught and their
        /// message used; a false return with no exception reports whatever _errorMessage an earlier
        /// failure left.
        /// </summary>
        private bool SendArchive()
        {
            StartNextJobProgressTask("Sending archive..");

            if (_selectedTransferMethod != null)
            {
                try
                {
                    var sent = _selectedTransferMethod.SendSynchArchive(_archive);

                    if (sent)
                    {
                        // As the third task of a send, 100 here maps to 100% overall.
                        UpdateTaskProgress("Done", 100);

                        if (ArchiveSentSuccessfully != null)
                        {
                            ArchiveSentSuccessfully("Sent successfully");
                        }

                        return true;
                    }

                }
                catch (Exception e)
                {
                    _errorMessage = e.Message;
                }
            }
            

            if (ArchiveSendFailed != null)
            {
                ArchiveSendFailed("Send failed, " + _errorMessage);
            }

            return false;
        }

        #endregion

        #region ReceiveSynch

        /// <summary>
        /// Runs receive then extract; a null source uses the source the transfer method already
        /// holds. On success the extracted package stays in _package for
        /// GetDataTypesFromSelectedPackage and a later ImportPackage call.
        /// </summary>
        public bool ReceiveAndExtractSynch(string source)
        {
            ResetCurrentJobProgressCounters();

            _synchInProgress = true;
            if ((source == null ? ReceiveArchive() : ReceiveArchiveFromSource(source)))
            {
                if (ArchiveCreated)
                {
                    return ExtractPackage();
                }
            }

            return false;
        }

        /// <summary>
        /// The source is passed on only when the selected method is the filesystem one; for any
        /// other method the argument is ignored and ReceiveArchive runs as usual.
        /// </summary>
        private bool ReceiveArchiveFromSource(string source)
        {
            if (_selectedTransferMethod != null)
            {
                if (_selectedTransferMethod.Type.Equals(SyncTransferMethod.Filesystem))
                {               
                    _selectedTransferMethod.SetSource(source);
                }            
            }

            return ReceiveArchive();
        }

        /// <summary>
        /// Starts task 1 of a receive. A null archive or one with an empty path counts as failure
        /// with "unknown error"; an exception supplies its own message.
        /// </summary>
        private bool ReceiveArchive()
        {
            StartNextJobProgressTask("Receiving synch package..");

            if (_selectedTransferMethod != null)
            {
                try
                {
                    _archive = _selectedTransferMethod.ReceiveSynchArchive();
                    
                    if (_archive != null && !String.IsNullOrEmpty(_archive.Path))
                    {
                        if (ArchiveReceivedSuccessfully != null)
                        {
                            ArchiveReceivedSuccessfully("Received successfully");
                        }

                        return true;
                    }

                    _errorMessage = "unknown error";
                }
                catch (Exception e)
                {
                    _errorMessage = e.Message;
                }
            }

            if (ArchiveReceiveFailed != null)
            {
                ArchiveReceiveFailed("Receive failed, " + _errorMessage);
            }

            return false;
        }

        public bool ArchiveCreated
        {
            get { return _archive != null; }
        }

        /// <summary>
        /// Task 2 of a receive, started only when the package manager and an archive with a path
        /// exist. On success _archive is cleared, so ArchiveCreated reads false, and the package
        /// stays for import.
        /// </summary>
        private bool ExtractPackage()
        {
            if (_packageImportExportManager != null && (_archive != null && !String.IsNullOrEmpty(_archive.Path)))
            {
                StartNextJobProgressTask("Extracting package from archive..");

                try
                {
                    // If this throws, _package is cleared, so the null check below fails.
                    _package = _packageImportExportManager.ExtractPackage(_archive);
                }
                catch (Exception e)
                {
                    _errorMessage = e.Message;
                    _package = null;
                }

                if (_package != null)
                {
                    _archive = null;

                    if (PackageExtractedSuccessfully != null)
                    {
                        PackageExtractedSuccessfully("Package extracted successfully, now choose which items to import and click Synch again");
                    }

                    return true;
                }
            }

            if (PackageExtractionFailed != null)
            {
                PackageExtractionFailed("Extraction failed, " + _errorMessage);
            }

            return false;
        }

        /// <summary>
        /// Returns the data types in the package currently held, or null when there is none, so
        /// callers must check for null.
        /// </summary>
        public List<SyncDataType> GetDataTypesFromSelectedPackage()
        {
            if(_package != null)
            {
                return _package.Contents;
            }

            return null;
        }
        #endregion
        
        #region Archive and Package Handling

        /// <summary>
        /// Deletes the archive file and package folder if they are still on disk; delete failures
        /// are only logged, and both fields are cleared either way so later calls see no archive or
        /// package.
        /// </summary>
        private void CleanupArchiveAndPackage()
        {
            if (_archive != null)
            {
                var archivePath = _archive.Path;
                if (System.IO.File.Exists(archivePath))
                {
                    //remove archive
                    try
                    {
                        System.IO.File.Delete(archivePath);
                    }
                    catch (Exception e)
                    {
                        LogWriter.Error(
                            APICommon.Common.ErrorHandler.ExtractExceptionInfo(e, "Failed cleaning up Archive [" + archivePath + "]", false));

                    }
                }

                _archive = null;
            }

            if (_package != null)
            {
                var packageRootFolder = _package.RootFolder;

                //remove extracted files
                if (System.IO.Directory.Exists(packageRootFolder))
                {
                    try
                    {
                        System.IO.Directory.Delete(packageRootFolder, true);
                       
                    }
                    catch (Exception e)
                    {
                        LogWriter.Error(
                            APICommon.Common.ErrorHandler.ExtractExceptionInfo(e, "Failed cleaning up Archive [" + packageRootFolder + "]", false));

                    }
                }

                _package = null;
            }
        }
        #endregion

        #region Import

        /// <summary>
        /// Last failure reason, shared by every step and appended to the failure events; nothing
        /// clears it between jobs.
        /// </summary>
        private string _errorMessage;

        /// <summary>
        /// Applies the package left by ExtractPackage using the caller's chosen actions; without a
        /// package it fails at once. In a receive this is the third task and holds the last 50% of
        /// progress.
        /// </summary>
        public bool ImportPackage(List<SyncImportAction> importActions)
        {
            if(_packageImportExportManager != null && _package != null)
            {
                StartNextJobProgressTask("Importing package..");
                try
                {
                    if (_packageImportExportManager.ImportPackage(_package, importActions))
                    {
                        UpdateTaskProgress("Done", 100);

                        if (PackageImportedSuccessfully != null)
                        {
                            PackageImportedSuccessfully("Imported successfully");
                        }

                        return true;
                    }

                    _errorMessage = "unknown error";
                }
                catch (Exception e)
                {
                    _errorMessage = e.Message;
                }
            }

            if (PackageImportFailed != null)
            {
                // Leftover files are removed before subscribers are told, so by the time they run
                // PackageCreated and ArchiveCreated both read false.
                CleanupArchiveAndPackage();

                PackageImportFailed("Import failed, " + _errorMessage);
            }

            return false;
        }


        #endregion

        /// <summary>
        /// Failure events get a message naming the step and ending with _errorMessage; success
        /// events get a fixed text.
        /// </summary>
        public event SynchManagerMessageEventHandler ArchiveSentSuccessfully;
        public event SynchManagerMessageEventHandler ArchiveSendFailed;
        public event SynchManagerMessageEventHandler ArchiveReceivedSuccessfully;
        public event SynchManagerMessageEventHandler ArchiveReceiveFailed;
        public event SynchManagerMessageEventHandler PackageCreationFailed;
        public event SynchManagerMessageEventHandler PackageExtractedSuccessfully;
        public event SynchManagerMessageEventHandler PackageExtractionFailed;
        public event SynchManagerMessageEventHandler PackageArchivedSuccessfully;
        public event SynchManagerMessageEventHandler PackageArchivingFailed;
        public event SynchManagerMessageEventHandler PackageImportedSuccessfully;
        public event SynchManagerMessageEventHandler PackageImportFailed;
        public event SynchManagerProgressEventHandler SynchProgressUpdate;
        public event SynchManagerMessageEventHandler SynchMessageUpdate;
    }
}
