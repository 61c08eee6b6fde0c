/*
 * How a sync archive travels: through the filesystem or the network.
 */
namespace Core.SyncLogic
{
    public enum SyncTransferMethod
    {
        Filesystem, 
        Network
    }
}
