/*
 * Maps progress within one step of a job onto an overall percentage: SetupFlags fixes where the
 * step starts and how many points it spans, and the overloads scale the step's own percentage into
 * that span.
 */
using System;

namespace Core.SyncLogic
{
    internal class JobProgressHelper
    {
        private int _progressBaseline;
        private int _progressChunkAmount;

        public void SetupFlags(int baseline, int chunkAmount)
        {
            _progressBaseline = baseline;
            _progressChunkAmount = chunkAmount;
        }

        /// <summary>
        /// Example: baseline 40 and chunk 20 with the step at 50 percent gives 0.5 × 20 + 40 = 50
        /// overall; Convert.ToInt32 rounds halves to the nearest even integer.
        /// </summary>
        internal int GetTotalProgressComplete(int percentCompleteForCurrentChunk)
        {
            return
                Convert.ToInt32(((percentCompleteForCurrentChunk / 100.00) * _progressChunkAmount) + _progressBaseline);
        }

        internal int GetTotalProgressComplete(int totalItems, int itemsProcessed)
        {
            return GetTotalProgressComplete(CalculatePercentCompleteForCurrentTask(totalItems, itemsProcessed));
        }

        /// <summary>
        /// Example: 200 items with 50 processed gives 200 / 50 = 4, then 100 / 4 = 25 percent; a
        /// zero or negative count returns 0 instead of dividing by zero.
        /// </summary>
        internal static int CalculatePercentCompleteForCurrentTask(int totalItems, int itemsProcessed)
        {
            if (totalItems > 0 && itemsProcessed > 0)
            {
                double itemsPerPercent = totalItems / (double)itemsProcessed;
                return Convert.ToInt32(100 / itemsPerPercent);
            }
            return 0;
        }
    }
}
