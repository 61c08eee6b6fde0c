/*
 * Whether a sync operation sends data out or receives it.
 */
namespace Core.SyncLogic
{
    public enum SyncDirection
    {
        Send,
        Receive
    }
}
