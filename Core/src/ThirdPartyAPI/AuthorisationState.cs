/*
 * Serializable OAuth token record; Expires starts at DateTime.MinValue, so a fresh record holds no
 * future expiry.
 */
using System;

namespace Core.ThirdPartyAPI {
	[Serializable]
	public class AuthorisationState {
		public DateTime Expires { get; set; } = DateTime.MinValue;
		public string AuthorisationCode { get; set; }
		public string AccessToken { get; set; }
		public string RefreshToken { get; set; }
	}
}
