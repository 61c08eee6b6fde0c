/*
 * Outcome of an authentication attempt: a success flag and an error code.
 */
using System;

namespace Core.ThirdPartyAPI {
	
	public class AuthenticationResult {
		public bool Successful { get; set; }
		public String ErrorCode { get; set; }
	}
}
