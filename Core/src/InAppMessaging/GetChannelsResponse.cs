/*
 * Target GetChannels deserializes into; its channels list becomes the result.
 */
using System.Collections.Generic;

namespace Core.InAppMessaging
{
	public class GetChannelsResponse
	{
		public List<ChatChannel> channels;
	}
}
