/*
 * Holds one immutable pairing of a sync data type with its write action, the unit that
 * ImportPackage receives as a list.
 */
namespace Core.SyncLogic
{
    public class SyncImportAction
    {
        private readonly SyncDataType _dataType;
        private readonly SynchWriteAction _writeAction;

        public SyncDataType DataType => _dataType;

        public SynchWriteAction WriteAction => _writeAction;

        public SyncImportAction(SyncDataType dataType, SynchWriteAction writeAction)
        {
            _dataType = dataType;
            _writeAction = writeAction;
        }
    }
}
