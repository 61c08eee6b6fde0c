// Stand-in for the SendBird chat SDK (users, messages, errors); state lives in ChatStore.
using System;

namespace SendBird
{
    public class SendBirdException : Exception
    {
        public int Code { get; private set; }

        public SendBirdException(string message, int code) : base(message)
        {
            Code = code;
        }
    }

    [Serializable]
    public class User
    {
        public enum UserConnectionStatus
        {
            NonAvailable,
            Online,
            Offline
        }

        public string UserId { get; internal set; }
        public string Nickname { get; internal set; }
        public UserConnectionStatus ConnectionStatus { get; internal set; }
        /// <summary>Epoch milliseconds of the last disconnect or post; 0 when never seen.</summary>
        public long LastSeenAt { get; internal set; }

        internal User Copy()
        {
            return (User)MemberwiseClone();
        }
    }

    [Serializable]
    public abstract class BaseMessage
    {
        public long MessageId { get; internal set; }
        public string ChannelUrl { get; internal set; }
        /// <summary>Epoch milliseconds.</summary>
        public long CreatedAt { get; internal set; }
    }

    [Serializable]
    public class UserMessage : BaseMessage
    {
        public string Message { get; internal set; }
        public User Sender { get; internal set; }
    }

    public abstract class BaseChannel
    {
        public string Url { get; internal set; }

        public string Name
        {
            get { return ChatStore.GetChannelName(Url); }
        }

        public delegate void SendUserMessageHandler(UserMessage message, SendBirdException e);

        /// <summary>The handler gets the message, and on failure the unsent message with the error.</summary>
        public void SendUserMessage(string message, SendUserMessageHandler handler)
        {
            string userId = SendBirdClient.CurrentUserId;
            SendBirdException error;
            UserMessage sent = ChatStore.AddMessage(Url, userId, message, out error);
            ChatStore.Dispatch(() => handler(sent, error));
        }
    }
}
