/*
 * Immutable result of processing tracks against listening history: the remaining tracks plus
 * counts of tracks removed and tracks listened, all set once in the constructor.
 */
using System.Collections.Generic;
using APICommon.Common;

namespace Core.OperationResults {
	internal class ProcessTracksForListeningHistoryResult {
		public readonly List<DLL_Track> TracksAfterProcessing;
		public readonly int NoOfTracksRemoved;
		public readonly int NoOfTracksListened;

		public ProcessTracksForListeningHistoryResult(List<DLL_Track> tracksAfterProcessing, int noOfTracksRemoved, int noOfTracksListened) {
			TracksAfterProcessing = tracksAfterProcessing;
			NoOfTracksRemoved = noOfTracksRemoved;
			NoOfTracksListened = noOfTracksListened;
		}
	}
}
