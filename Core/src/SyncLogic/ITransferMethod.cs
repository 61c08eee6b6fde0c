/*
 * Contract for a transport that sends or receives a SynchArchive between a set source and
 * destination, reports progress by event and lists the data types it carries.
 */
using System.Collections.Generic;

namespace Core.SyncLogic
{
    interface ITransferMethod
    {
        List<SyncDataType> DataTypeCapabilities { get; }
        string Label { get; }
        SyncTransferMethod Type { get; }

        string PackageTempLocation { get; }
        event SyncManager.SynchManagerProgressEventHandler SynchProgressUpdate;

        void SetSource(string source);
        void SetDestination(string destination);

        bool SendSynchArchive(SynchArchive synchArchive);
        SynchArchive ReceiveSynchArchive();
    }
}
