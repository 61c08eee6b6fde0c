/*
 * Serializable chat message copied from an SDK UserMessage, holding the sender, text, type, send
 * time and an unread count. The send time is kept both as a UTC DateTime and as epoch
 * milliseconds, and setting either property recomputes the other, so the two stay in step.
 */
using System;
using APICommon;
using SendBird;

namespace Core.InAppMessaging
{
    [Serializable]
    public class ChatMessage
    {
        private DateTime _utcDateTimeSent;
        private long     _utcEpochSent;

        public ChatMessageType Type;
        public ChatUser FromUser;

        public string MessageContent;

        public DateTime UtcDateTimeSent
        {
            get 
            {
                return _utcDateTimeSent; 
            }

            set 
            {
                _utcDateTimeSent = value;
                _utcEpochSent    = GeneralHelper.ConvertUtcDateTimeToEpochMilliseconds(value);
            }
        }

        public long UtcEpochSent
        {
            get 
            {
                return _utcEpochSent; 
            }

            set 
            {
                _utcEpochSent    = value;
                _utcDateTimeSent = GeneralHelper.ConvertEpochMillisecondsToUtcDateTime(value);
            }
        }

        /// <summary>
        /// Stays -1 unless set, e.g. for messages built with the parameterless constructor.
        /// </summary>
        public int UnreadCount = -1;

        public ChatMessage()
        {
        }

	    public ChatMessage(UserMessage message, int unreadCount)
		{
			UtcEpochSent = message.CreatedAt;
			Type         = ChatMessageType.User;
			FromUser     = new ChatUser(message.Sender);
			MessageContent   = message.Message;
	        UnreadCount  = unreadCount;
		}
    }
}
