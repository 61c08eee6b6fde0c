/*
 * Serializable Spotify user profile plus its token record, which starts as a new empty
 * AuthorisationState rather than null.
 */
using System;

namespace Core.ThirdPartyAPI {
	[Serializable]
	public class SpotifyState {
		public string DisplayName { get; set; }
		public string Email { get; set; }
		public string Id { get; set; }
		public string Product { get; set; }
		public string Avatar { get; set; }
		public AuthorisationState AuthorisationState { get; set; } = new AuthorisationState();
	}
}
