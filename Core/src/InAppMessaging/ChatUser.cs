/*
 * Serializable copy of an SDK user's ID and nickname, used for display names.
 */
using System;
using SendBird;

namespace Core.InAppMessaging
{
    [Serializable]
    public class ChatUser
    {
		public string UserId;
		public string Nickname;

		public ChatUser()
		{
		}

	    public ChatUser(User user)
		{
			UserId   = user.UserId;
			Nickname = user.Nickname;
		}
	}
}
