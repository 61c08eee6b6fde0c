/*
 * Loads and saves the Spotify state through the data storage service under one fixed key and
 * encryption phrase. LoadState returns a fresh empty state when nothing is stored, so it never
 * returns null. SaveState refuses null and otherwise returns the storage service's result.
 */
using System.Reflection;
using Core.DataAccess;
using log4net;

namespace Core.ThirdPartyAPI {
	public class SpotifyStateManager : IStateManager<SpotifyState> {
		private IDataStorageService _dataStorageService;
		private string _storageKey = "SpotifyState";
		private string _encryptionPhrase = "ENCRYPTION_PHRASE_PLACEHOLDER";
		private static readonly ILog LogWriter =
			LogManager.GetLogger(MethodBase.GetCurrentMethod()
			                               .DeclaringType);
		public SpotifyStateManager(IDataStorageService dataStorageService) {
			_dataStorageService = dataStorageService;
		}

		public SpotifyState LoadState() {
			var storedState = _dataStorageService.RetrieveObject<SpotifyState>(_storageKey, _encryptionPhrase);
			if (storedState != null) {
				return storedState;
			}
			return new SpotifyState();
		}

		public bool SaveState(SpotifyState state) {
			if (state == null) return false;
			return _dataStorageService.StoreObject(state, _storageKey, _encryptionPhrase);
		}
	}
}
