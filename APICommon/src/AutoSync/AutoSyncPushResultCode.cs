/*
 * Defines two result codes for an auto-sync push, with Success at zero.
 */
using System;

namespace APICommon.AutoSync
{
    [Serializable]
    public enum AutoSyncPushResultCode
    {
        Success = 0,
        QueueFull = 1
    }
}
