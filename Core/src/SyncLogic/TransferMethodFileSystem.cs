/*
 * Moves sync archives between file system paths for SyncManager. Sending copies the archive into
 * the Destination directory under its own file name; receiving copies the Source file into the
 * package temp location under a fixed name and returns it as a new archive. SetSource and
 * SetDestination should be called first, since both operations read those properties. Progress is
 * raised as 50 before and 100 after each copy, and SyncManager rescales it into the job total.
 */
using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using System.Reflection;
using APICommon.Common;

namespace Core.SyncLogic
{
    internal class TransferMethodFileSystem : ITransferMethod
    {
        private static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public string PackageTempLocation { get; private set; }

        public string Label { get; private set; }
        public SyncTransferMethod Type { get; private set; }

        /// <summary>
        /// Supports all six data types that SyncManager offers.
        /// </summary>
        private readonly List<SyncDataType> _dataTypeCapabilities = new List<SyncDataType>
            {
                SyncDataType.History,
                SyncDataType.Playlist,
                SyncDataType.Preload,
                SyncDataType.Settings,
                SyncDataType.Shortlist,
                SyncDataType.Filters
            };

        public List<SyncDataType> DataTypeCapabilities
        {
            get
            {
                return _dataTypeCapabilities;
            }
        }

        public string Source { get; private set; }
        public void SetSource(string source)
        {
            Source = source;
        }

        public string Destination { get; private set; }
        public void SetDestination(string destination)
        {
            this.Destination = destination;
        }

        public event SyncManager.SynchManagerProgressEventHandler SynchProgressUpdate;

        public TransferMethodFileSystem(string packageTempLocation)
        {
            this.Label = "Filesystem";
            this.Type = SyncTransferMethod.Filesystem;
            PackageTempLocation = packageTempLocation;
        }

        internal delegate void SynchManagerProgressEventHandler(ITransferMethod l, string message, int percentComplete);

        public bool SendSynchArchive(SynchArchive synchArchive)
        {
            bool sent;

            // Needs an archive and an existing destination directory; otherwise a SyncException is
            // thrown with both values dumped into its message.
            if (synchArchive != null && Destination != null && Directory.Exists(Destination))
            {
                try
                {
                    FileInfo archiveFileInfo = new FileInfo(synchArchive.Path);
                    string destinationFile = Path.Combine(Destination, archiveFileInfo.Name);
                    // An existing file of the same name is deleted first, because CopyTo without
                    // the overwrite flag throws when the target already exists.
                    if (File.Exists(destinationFile))
                    {
                        File.Delete(destinationFile);
                    }

                    UpdateProgress(null, 50);

                    archiveFileInfo.CopyTo(destinationFile); 

                    UpdateProgress(null, 100);

                    sent = true;
                }
                catch (Exception e)
                {
                    LogWriter.Error(
                        ErrorHandler.ExtractExceptionInfo(e, "Failed sending archive to [" + Destination + "]", false));

                    // Rethrown after logging so SyncManager.SendArchive can catch it and report
                    // its message through ArchiveSendFailed.
                    throw;
                }
            }
            else
            {
                var error = "Missing critical data to send archive SynchPackage[" + Utils.SafeDumpObjectToString(synchArchive) + "] Destination[" + Utils.SafeDumpObjectToString(Destination) + "] or destination is invalid";

                LogWriter.Error(error);
                throw new SyncException(error);
            }

            // Every path that reaches here has set sent to true; failures leave by exception.
            return sent;
        }

        /// <summary>
        /// Returns null rather than throwing when Source is missing or the copy fails; SyncManager
        /// then reports the receive as "unknown error".
        /// </summary>
        public SynchArchive ReceiveSynchArchive()
        {
            if (Source != null && File.Exists(Source))
            {
                try
                {
                    FileInfo archiveFileInfo = new FileInfo(Source);
                    // The received copy always gets the same name in the temp location, so each
                    // receive replaces the previous one.
                    string destinationFile = Path.Combine(PackageTempLocation, "SollavanExport.ths");

                    UpdateProgress(null, 50);

                    //copy in the force overwrite mode
                    archiveFileInfo.CopyTo(destinationFile, true);

                    UpdateProgress(null, 100);

                    return new SynchArchive(destinationFile);
                }
                catch (Exception e)
                {
                    LogWriter.Error(
                        ErrorHandler.ExtractExceptionInfo(e, "Failed receiving archive from [" + Source + "]", false));
                }
            }

            return null;
        }

        /// <summary>
        /// Raises SynchProgressUpdate only when it has a subscriber; SyncManager subscribes to
        /// every transfer method in its constructor.
        /// </summary>
        private void UpdateProgress(string message, int percentageComplete)
        {
            if(this.SynchProgressUpdate != null)
            {
                this.SynchProgressUpdate(message, percentageComplete);
            }
        }
    }
}
