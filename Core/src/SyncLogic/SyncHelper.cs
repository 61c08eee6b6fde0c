/*
 * Exposes the sync workflow through one static facade that forwards every query and command to a
 * single SyncManager and re-raises that manager's events as its own static events. SetAppLogic
 * must run first: it stores the application logic and environment settings, builds the
 * SyncManager, and wires each of the manager's eleven events to a private handler here. Until it
 * runs, every member that reads these fields would dereference null. The public methods cover
 * choosing a transfer method and direction, sending, receiving and extracting, importing with
 * per-type write actions, and Cleanup.
 */
using System.Collections.Generic;
using APICommon;

namespace Core.SyncLogic
{
    public static class SyncHelper
    {
        /// <summary>
        /// Process-wide shared state; all three fields stay null until SetAppLogic assigns them.
        /// </summary>
        private static ApplicationLogic _sollavanApp;
        private static SyncManager _syncManager;
        private static IEnvironmentSettings _environmentSettings;

        public delegate void SyncHelperMessageEventHandler(string message);

        public delegate void SyncHelperProgressEventHandler(string message, int percentComplete);
        /// <summary>
        /// Read from the environment settings rather than from the SyncManager, unlike
        /// GetTransferMethodOptions further down.
        /// </summary>
        public static List<SyncTransferMethod> AvailableTransferMethods => _environmentSettings.SyncTransferMethods;

        /// <summary>
        /// Reads and writes through the application settings object on every access, so the value
        /// is not cached in this class.
        /// </summary>
        public static string LastNetworkSyncTarget
        {
            get => _sollavanApp.GetApplicationSettings().LastNetworkSynchTarget;
            set => _sollavanApp.GetApplicationSettings().LastNetworkSynchTarget = value;
        }

        /// <summary>
        /// Dereferences TransferMethod, so check IsTransferMethodSet first; before a transfer
        /// method has been set this read throws.
        /// </summary>
        public static SyncTransferMethod TransferMethodType => _syncManager.TransferMethod.Type;

        public static bool IsTransferMethodSet => _syncManager.TransferMethod != null;

        public static SyncDirection Direction => _syncManager.Direction;

        public static bool PackageCreated => _syncManager.PackageCreated;

        public static event SyncHelperMessageEventHandler ArchiveSentSuccessfully;

        public static event SyncHelperMessageEventHandler ArchiveSendFailed;

        public static event SyncHelperMessageEventHandler ArchiveReceiveFailed;

        public static event SyncHelperMessageEventHandler PackageCreationFailed;

        public static event SyncHelperMessageEventHandler PackageExtractedSuccessfully;

        public static event SyncHelperMessageEventHandler PackageExtractionFailed;

        public static event SyncHelperMessageEventHandler PackageArchivingFailed;

        public static event SyncHelperMessageEventHandler PackageImportedSuccessfully;

        public static event SyncHelperMessageEventHandler PackageImportFailed;

        public static event SyncHelperProgressEventHandler SyncProgressUpdate;
        public static event SyncHelperMessageEventHandler SyncMessageUpdate;

        /// <summary>
        /// Each Handle method re-raises one SyncManager event to this class's subscribers; the null
        /// check turns the call into a no-op when nobody has subscribed, because invoking a null
        /// event would throw.
        /// </summary>
        private static void HandlePackageImportedSuccessfully(string message)
        {
            if (PackageImportedSuccessfully != null)
            {
                PackageImportedSuccessfully(message);
            }
        }

        private static void HandlePackageImportFailed(string message)
        {
            if (PackageImportFailed != null)
            {
                PackageImportFailed(message);
            }
        }

        private static void HandlePackageExtractionFailed(string message)
        {
            if (PackageExtractionFailed != null)
            {
                PackageExtractionFailed(message);
            }
        }

        private static void HandlePackageCreationFailed(string message)
        {
            if (PackageCreationFailed != null)
            {
                PackageCreationFailed(message);
            }
        }

        private static void HandlePackageExtractedSuccessfully(string message)
        {
            if (PackageExtractedSuccessfully != null)
            {
                PackageExtractedSuccessfully(message);
            }
        }

        private static void HandlePackageArchivingFailed(string message)
        {
            if (PackageArchivingFailed != null)
            {
                PackageArchivingFailed(message);
            }
        }

        private static void HandleArchiveSentSuccessfully(string message)
        {
            if (ArchiveSentSuccessfully != null)
            {
                ArchiveSentSuccessfully(message);
            }
        }

        private static void HandleArchiveSendFailed(string message)
        {
            if (ArchiveSendFailed != null)
            {
                ArchiveSendFailed(message);
            }
        }

        private static void HandleArchiveReceiveFailed(string message)
        {
            if (ArchiveReceiveFailed != null)
            {
                ArchiveReceiveFailed(message);
            }
        }

        private static void HandleSyncMessageUpdate(string message)
        {
            if (SyncMessageUpdate != null)
            {
                SyncMessageUpdate(message);
            }
        }

        private static void HandleSyncProgressUpdate(string message, int percentComplete)
        {
            if (SyncProgressUpdate != null)
            {
                SyncProgressUpdate(message, percentComplete);
            }
        }

        /// <summary>
        /// Builds a new SyncManager on every call; subscriptions made on this class's events
        /// survive because they are held by SyncHelper, not by the manager.
        /// </summary>
        internal static void SetAppLogic(ApplicationLogic appLogic, IEnvironmentSettings environmentSettings)
        {
            _sollavanApp = appLogic;
            _syncManager = new SyncManager(appLogic, environmentSettings);
            _environmentSettings = environmentSettings;

            // Each line routes one manager event to the matching Handle method, even where the
            // manager's name is spelled Synch; an event left out here would never reach
            // SyncHelper's subscribers.
            _syncManager.SynchProgressUpdate += HandleSyncProgressUpdate;
            _syncManager.SynchMessageUpdate += HandleSyncMessageUpdate;
            _syncManager.ArchiveReceiveFailed += HandleArchiveReceiveFailed;
            _syncManager.ArchiveSendFailed += HandleArchiveSendFailed;
            _syncManager.ArchiveSentSuccessfully += HandleArchiveSentSuccessfully;
            _syncManager.PackageArchivingFailed += HandlePackageArchivingFailed;
            _syncManager.PackageExtractedSuccessfully += HandlePackageExtractedSuccessfully;
            _syncManager.PackageCreationFailed += HandlePackageCreationFailed;
            _syncManager.PackageExtractionFailed += HandlePackageExtractionFailed;
            _syncManager.PackageImportFailed += HandlePackageImportFailed;
            _syncManager.PackageImportedSuccessfully += HandlePackageImportedSuccessfully;
        }

        /// <summary>
        /// Unlike GetAllSyncDataTypes, which lists every type the manager knows, this returns the
        /// manager's answer for its selected package.
        /// </summary>
        public static List<SyncDataType> GetDataTypesFromSelectedPackage()
        {
            return _syncManager.GetDataTypesFromSelectedPackage();
        }

        public static List<SyncDirection> GetSyncDirectionOptions()
        {
            return _syncManager.GetSynchDirectionOptions();
        }

        public static List<SyncDataType> GetAllSyncDataTypes()
        {
            return _syncManager.GetSynchDataTypes();
        }

        public static void SetSyncDirection(SyncDirection direction)
        {
            _syncManager.SetSynchDirection(direction);
        }

        public static List<SyncDataType> GetDataTypeCapabilitiesOfTransferMethod()
        {
            return _syncManager.GetDataTypeCapabilitiesOfTransferMethod();
        }

        /// <summary>
        /// Returns the manager's result unchanged; the meaning of false is decided inside
        /// SyncManager.
        /// </summary>
        public static bool SetTransferMethod(SyncTransferMethod transferMethodToSet)
        {
            return _syncManager.SetTransferMethod(transferMethodToSet);
        }

        public static bool SendSync(List<SyncDataType> dataTypes, string destination)
        {
            return _syncManager.SendSynch(dataTypes, destination);
        }

        /// <summary>
        /// The source is passed through as given; receiving and extraction outcomes also arrive
        /// through the re-raised events when the manager raises them.
        /// </summary>
        public static bool ReceiveAndExtractSync(string source)
        {
            return _syncManager.ReceiveAndExtractSynch(source);
        }

        /// <summary>
        /// Each SyncImportAction pairs a data type with the write action to apply when importing
        /// that type.
        /// </summary>
        public static bool ImportPackage(List<SyncImportAction> importActions)
        {
            return _syncManager.ImportPackage(importActions);
        }

        /// <summary>
        /// Delegates to SyncManager.Cleanup only; the manager and all event wiring stay in place
        /// afterwards.
        /// </summary>
        public static void Cleanup()
        {
            _syncManager.Cleanup();
        }

        public static List<SyncTransferMethod> GetTransferMethodOptions()
        {
            return _syncManager.GetTransferMethodOptions();
        }
    }
}
