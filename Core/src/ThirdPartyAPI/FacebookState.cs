/*
 * A serializable profile, avatar path and access token; Expires defaults to DateTime.MinValue, so
 * a new instance holds no unexpired token.
 */
using System;

namespace Core.ThirdPartyAPI {
	[Serializable]
	public class FacebookState {
		public string DisplayName { get; set; }
		public string Email { get; set; }
		public string Id { get; set; }
		public string Avatar { get; set; }
		public string AccessToken { get; set; }
		public DateTime Expires { get; set; } = DateTime.MinValue;
	}
}
