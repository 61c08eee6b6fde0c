/*
 * Channel summary filled from channel-list JSON; field names match its keys.
 */
namespace Core.InAppMessaging
{
	public class ChatChannel
	{
		public int    unread_message_count;
		public string name;
		public string channel_url;
	}
}
