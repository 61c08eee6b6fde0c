// Stand-in for SendBird's GroupChannel and its list queries: views of channels kept in ChatStore.
using System.Collections.Generic;
using System.Linq;

namespace SendBird
{
    public class GroupChannel : BaseChannel
    {
        public delegate void GroupChannelCreateHandler(GroupChannel channel, SendBirdException e);
        public delegate void GroupChannelRefreshHandler(SendBirdException e);

        internal GroupChannel(string url)
        {
            Url = url;
        }

        public List<User> Members
        {
            get { return ChatStore.GetMembers(Url); }
        }

        public int MemberCount
        {
            get { return ChatStore.GetMembers(Url).Count; }
        }

        public List<User> TypingMembers
        {
            get { return ChatStore.GetTypingMembers(Url); }
        }

        /// <summary>Unread for the connected user.</summary>
        public int UnreadMessageCount
        {
            get { return ChatStore.GetUnreadMessageCount(Url, SendBirdClient.CurrentUserId); }
        }

        public static GroupChannelListQuery CreateMyGroupChannelListQuery()
        {
            return new GroupChannelListQuery();
        }

        /// <summary>
        /// The connected user joins the members. With isDistinct an existing distinct channel of the
        /// same members is handed back instead of a new one.
        /// </summary>
        public static void CreateChannelWithUserIds(List<string> userIds, bool isDistinct, string name, string coverUrl, string data, GroupChannelCreateHandler handler)
        {
            GroupChannel channel = null;
            SendBirdException error = null;
            string currentUserId = SendBirdClient.CurrentUserId;

            if (currentUserId == null)
            {
                error = ChatStore.NotConnectedError();
            }
            else
            {
                try
                {
                    channel = ChatStore.CreateChannel(userIds.Concat(new[] { currentUserId }), isDistinct, name, coverUrl, data);
                }
                catch (SendBirdException e)
                {
                    error = e;
                }
            }

            ChatStore.Dispatch(() => handler(channel, error));
        }

        /// <summary>
        /// Refresh here only checks that the connected user is still a member and updates nothing,
        /// because Members, TypingMembers and the counts read ChatStore on every access; the SDK's
        /// Refresh reloads the channel's cached fields from the server.
        /// </summary>
        public void Refresh(GroupChannelRefreshHandler handler)
        {
            SendBirdException error = null;

            if (SendBirdClient.CurrentUserId == null)
            {
                error = ChatStore.NotConnectedError();
            }
            else if (!ChatStore.IsMember(Url, SendBirdClient.CurrentUserId))
            {
                error = new SendBirdException("Channel not found", 400201);
            }

            ChatStore.Dispatch(() => handler(error));
        }

        public void StartTyping()
        {
            ChatStore.SetTyping(Url, SendBirdClient.CurrentUserId, true);
        }

        public void EndTyping()
        {
            ChatStore.SetTyping(Url, SendBirdClient.CurrentUserId, false);
        }

        public void MarkAsRead()
        {
            ChatStore.MarkAsRead(Url, SendBirdClient.CurrentUserId);
        }

        /// <summary>The number of members, the sender aside, who have not read the message.</summary>
        public int GetReadReceipt(UserMessage message)
        {
            return ChatStore.GetReadReceipt(Url, message);
        }

        public PreviousMessageListQuery CreatePreviousMessageListQuery()
        {
            return new PreviousMessageListQuery(Url);
        }
    }

    /// <summary>Pages through the connected user's channels, latest activity first.</summary>
    public class GroupChannelListQuery
    {
        public delegate void GroupChannelListQueryResultHandler(List<GroupChannel> channels, SendBirdException e);

        /// <summary>
        /// The page size is fixed at 20 here, while the SDK's GroupChannelListQuery lets the caller
        /// set Limit before calling Next and exposes a HasNext property, which this stub lacks.
        /// </summary>
        private const int Limit = 20;
        private int _offset;

        public bool IncludeEmpty { get; set; }

        internal GroupChannelListQuery()
        {
        }

        public void Next(GroupChannelListQueryResultHandler handler)
        {
            List<GroupChannel> page = null;
            SendBirdException error = null;
            string currentUserId = SendBirdClient.CurrentUserId;

            if (currentUserId == null)
            {
                error = ChatStore.NotConnectedError();
            }
            else
            {
                page = ChatStore.GetChannels(currentUserId, IncludeEmpty).Skip(_offset).Take(Limit).ToList();
                _offset += page.Count;
            }

            ChatStore.Dispatch(() => handler(page, error));
        }
    }

    /// <summary>Each Load goes further back from the oldest message loaded so far.</summary>
    public class PreviousMessageListQuery
    {
        public delegate void MessageListQueryResultHandler(List<BaseMessage> messages, SendBirdException e);

        private readonly string _channelUrl;
        private long _beforeMessageId = long.MaxValue;

        internal PreviousMessageListQuery(string channelUrl)
        {
            _channelUrl = channelUrl;
        }

        /// <summary>reverse gives the newest message first.</summary>
        public void Load(int limit, bool reverse, MessageListQueryResultHandler handler)
        {
            List<BaseMessage> messages = null;
            SendBirdException error = null;

            if (SendBirdClient.CurrentUserId == null)
            {
                error = ChatStore.NotConnectedError();
            }
            else if (!ChatStore.IsMember(_channelUrl, SendBirdClient.CurrentUserId))
            {
                error = new SendBirdException("Not a member of the channel", 400108);
            }
            else
            {
                List<UserMessage> page = ChatStore.GetMessagesBefore(_channelUrl, _beforeMessageId, limit);
                if (page.Count > 0)
                {
                    _beforeMessageId = page[0].MessageId;
                }
                if (reverse)
                {
                    page.Reverse();
                }
                messages = page.Cast<BaseMessage>().ToList();
            }

            ChatStore.Dispatch(() => handler(messages, error));
        }
    }
}
