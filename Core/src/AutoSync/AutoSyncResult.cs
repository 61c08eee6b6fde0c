/*
 * Records when an auto-sync run started and finished, and whether it added tracks.
 */
using System;

namespace Core.AutoSync
{
    public class AutoSyncResult
    {
        public DateTime TimeStarted { get; set; }
        public DateTime TimeFinished { get; set; }
        public bool TracksWereAdded { get; set; }
    }
}
