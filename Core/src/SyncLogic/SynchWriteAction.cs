/*
 * How synced data is written: overwrite, or append-or-skip.
 */
namespace Core.SyncLogic
{
    public enum SynchWriteAction
    {
        Overwrite,
        AppendOrSkip
    }
}
