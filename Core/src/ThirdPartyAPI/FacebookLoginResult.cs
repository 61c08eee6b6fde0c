/*
 * The outcome of a login attempt: whether it succeeded, plus an error code string.
 */
using System;

namespace Core.ThirdPartyAPI {
	public class FacebookLoginResult {
		public bool LoginSuccessful { get; set; }
		public String ErrorCode { get; set; }
	}
}
