/*
 * Wraps an archive folder path and recomputes its size in megabytes on each read, or 0 when the
 * path is null.
 */
using System.IO;
using APICommon;
using APICommon.Common;
using log4net;

namespace Core.SyncLogic
{
    public class SynchArchive
    {
        public string Path { get; private set; }

        public double SizeInMb => Path != null ? Utils.CalculateFolderSize(Path) : 0;

        public SynchArchive(string path)
        {
            Path = path;
        }
    }
}
