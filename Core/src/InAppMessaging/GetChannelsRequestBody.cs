/*
 * Request body holding a single token string, serialized under that name.
 */
namespace Core.InAppMessaging
{
	public class GetChannelsRequestBody
	{
		public string token;
	}
}
