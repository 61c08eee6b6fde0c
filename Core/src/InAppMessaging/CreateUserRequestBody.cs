/*
 * JSON body posted by CreateUser; only user_id is set there.
 */
namespace Core.InAppMessaging
{
	public class CreateUserRequestBody
	{
		public string user_id;
		public bool   issue_access_token;
		public string nickname    = "";
		public string profile_url = "";
	}
}
