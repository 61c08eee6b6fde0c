// Stand-in for the SendBird chat service: one in-process store of users, channels, messages, read and typing state.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace SendBird
{
    /// <summary>
    /// Holds everything the chat service keeps. SendBirdClient and the channel objects work on it for
    /// the connected user; a stand-in of the chat REST API and the support side reach it through the
    /// public methods (PostMessage posts a reply into a conversation). SDK callbacks run in order on
    /// one worker thread.
    /// </summary>
    public static class ChatStore
    {
        private class ChannelRecord
        {
            public string Url;
            public string Name;
            public bool IsDistinct;
            public string CoverUrl;
            public string Data;
            public long Sequence;
            public readonly List<string> Members = new List<string>();
            public readonly List<UserMessage> Messages = new List<UserMessage>();
            public readonly Dictionary<string, long> ReadUpTo = new Dictionary<string, long>();
            public readonly List<string> Typing = new List<string>();
        }

        private static readonly object Lock = new object();
        private static readonly Dictionary<string, User> Users = new Dictionary<string, User>();
        private static readonly Dictionary<string, ChannelRecord> Channels = new Dictionary<string, ChannelRecord>();
        private static readonly BlockingCollection<Action> Callbacks = new BlockingCollection<Action>();
        private static long _sequence;

        static ChatStore()
        {
            new Thread(RunCallbacks) { IsBackground = true, Name = "SendBird callbacks" }.Start();
        }

        #region Service side (REST API stand-in, support)

        /// <summary>Returns the new user, or null when the ID is taken.</summary>
        public static User CreateUser(string userId, string nickname)
        {
            lock (Lock)
            {
                if (string.IsNullOrEmpty(userId) || Users.ContainsKey(userId))
                {
                    return null;
                }

                User user = new User { UserId = userId, Nickname = nickname ?? "", ConnectionStatus = User.UserConnectionStatus.NonAvailable };
                Users.Add(userId, user);
                return user.Copy();
            }
        }

        public static User GetUser(string userId)
        {
            lock (Lock)
            {
                User user;
                return userId != null && Users.TryGetValue(userId, out user) ? user.Copy() : null;
            }
        }

        /// <summary>
        /// A distinct channel with exactly these members is returned as it is instead of a new one.
        /// Every member must exist.
        /// </summary>
        public static GroupChannel CreateChannel(IEnumerable<string> userIds, bool isDistinct, string name, string coverUrl, string data)
        {
            List<string> members = userIds.Distinct().ToList();

            lock (Lock)
            {
                string missing = members.FirstOrDefault(id => id == null || !Users.ContainsKey(id));
                if (members.Count == 0 || missing != null)
                {
                    throw new SendBirdException(string.Format("User not found [{0}]", missing), 400201);
                }

                if (isDistinct)
                {
                    ChannelRecord existing = Channels.Values.FirstOrDefault(c => c.IsDistinct && c.Members.Count == members.Count && !c.Members.Except(members).Any());
                    if (existing != null)
                    {
                        return new GroupChannel(existing.Url);
                    }
                }

                ChannelRecord channel = new ChannelRecord
                {
                    Sequence = ++_sequence,
                    Name = name ?? "",
                    IsDistinct = isDistinct,
                    CoverUrl = coverUrl,
                    Data = data
                };
                channel.Url = string.Format("sendbird_group_channel_{0}_{1:N}", channel.Sequence, Guid.NewGuid());
                channel.Members.AddRange(members);
                Channels.Add(channel.Url, channel);
                return new GroupChannel(channel.Url);
            }
        }

        /// <summary>
        /// The channels of one member (all channels for null), latest activity first.
        /// </summary>
        public static List<GroupChannel> GetChannels(string memberUserId, bool includeEmpty = true)
        {
            lock (Lock)
            {
                return Channels.Values
                    .Where(c => (memberUserId == null || c.Members.Contains(memberUserId)) && (includeEmpty || c.Messages.Count > 0))
                    .OrderByDescending(c => c.Messages.Count > 0 ? c.Messages[c.Messages.Count - 1].MessageId : c.Sequence)
                    .Select(c => new GroupChannel(c.Url))
                    .ToList();
            }
        }

        public static int GetUnreadMessageCount(string channelUrl, string userId)
        {
            lock (Lock)
            {
                ChannelRecord channel = Find(channelUrl);
                if (channel == null || userId == null || !channel.Members.Contains(userId))
                {
                    return 0;
                }

                long readUpTo = ReadUpTo(channel, userId);
                return channel.Messages.Count(m => m.MessageId > readUpTo && m.Sender.UserId != userId);
            }
        }

        public static List<UserMessage> GetMessages(string channelUrl)
        {
            lock (Lock)
            {
                ChannelRecord channel = Find(channelUrl);
                return channel == null ? new List<UserMessage>() : channel.Messages.ToList();
            }
        }

        /// <summary>
        /// Posts a message into a channel as one of its members (the support side's reply); the
        /// connected user, if a member, receives it through the channel handlers.
        /// </summary>
        public static UserMessage PostMessage(string channelUrl, string senderUserId, string message)
        {
            SendBirdException error;
            UserMessage posted = AddMessage(channelUrl, senderUserId, message, out error);
            if (error != null)
            {
                throw error;
            }

            lock (Lock)
            {
                User sender = Users[senderUserId];
                sender.LastSeenAt = posted.CreatedAt;
                if (sender.ConnectionStatus == User.UserConnectionStatus.NonAvailable)
                {
                    sender.ConnectionStatus = User.UserConnectionStatus.Offline;
                }
            }

            return posted;
        }

        #endregion

        #region SDK side

        internal static void Dispatch(Action callback)
        {
            Callbacks.Add(callback);
        }

        internal static SendBirdException NotConnectedError()
        {
            return new SendBirdException("Connection must be made before you use this", 800101);
        }

        internal static User Connect(string userId)
        {
            lock (Lock)
            {
                User user;
                if (!Users.TryGetValue(userId, out user))
                {
                    user = new User { UserId = userId, Nickname = "" };
                    Users.Add(userId, user);
                }

                user.ConnectionStatus = User.UserConnectionStatus.Online;
                return user.Copy();
            }
        }

        internal static void Disconnect(string userId)
        {
            lock (Lock)
            {
                User user;
                if (Users.TryGetValue(userId, out user))
                {
                    user.ConnectionStatus = User.UserConnectionStatus.Offline;
                    user.LastSeenAt = Now();
                }

                foreach (ChannelRecord channel in Channels.Values)
                {
                    channel.Typing.Remove(userId);
                }
            }
        }

        internal static bool IsMember(string channelUrl, string userId)
        {
            lock (Lock)
            {
                ChannelRecord channel = Find(channelUrl);
                return channel != null && userId != null && channel.Members.Contains(userId);
            }
        }

        internal static string GetChannelName(string channelUrl)
        {
            lock (Lock)
            {
                ChannelRecord channel = Find(channelUrl);
                return channel == null ? null : channel.Name;
            }
        }

        internal static List<User> GetMembers(string channelUrl)
        {
            lock (Lock)
            {
                ChannelRecord channel = Find(channelUrl);
                return channel == null ? new List<User>() : channel.Members.Select(id => Users[id].Copy()).ToList();
            }
        }

        internal static List<User> GetTypingMembers(string channelUrl)
        {
            lock (Lock)
            {
                ChannelRecord channel = Find(channelUrl);
                return channel == null ? new List<User>() : channel.Typing.Select(id => Users[id].Copy()).ToList();
            }
        }

        /// <summary>
        /// On failure the unsent message comes back with the error, as the SDK hands it to the
        /// send handler.
        /// </summary>
        internal static UserMessage AddMessage(string channelUrl, string senderUserId, string text, out SendBirdException error)
        {
            UserMessage message = new UserMessage { ChannelUrl = channelUrl, Message = text, CreatedAt = Now() };
            bool stoppedTyping;

            lock (Lock)
            {
                User sender;
                message.Sender = senderUserId != null && Users.TryGetValue(senderUserId, out sender) ? sender.Copy() : new User { UserId = senderUserId };

                ChannelRecord channel = Find(channelUrl);
                if (senderUserId == null)
                {
                    error = NotConnectedError();
                    return message;
                }
                if (channel == null)
                {
                    error = new SendBirdException("Channel not found", 400201);
                    return message;
                }
                if (!channel.Members.Contains(senderUserId))
                {
                    error = new SendBirdException("Not a member of the channel", 400108);
                    return message;
                }

                message.MessageId = ++_sequence;
                channel.Messages.Add(message);
                channel.ReadUpTo[senderUserId] = message.MessageId;
                stoppedTyping = channel.Typing.Remove(senderUserId);
            }

            error = null;
            if (stoppedTyping)
            {
                NotifyTyping(channelUrl);
            }
            NotifyClient(channelUrl, senderUserId, (handler, channel) =>
            {
                if (handler.OnMessageReceived != null)
                {
                    handler.OnMessageReceived(channel, message);
                }
            });
            return message;
        }

        internal static void MarkAsRead(string channelUrl, string userId)
        {
            lock (Lock)
            {
                ChannelRecord channel = Find(channelUrl);
                if (channel != null && userId != null && channel.Members.Contains(userId) && channel.Messages.Count > 0)
                {
                    channel.ReadUpTo[userId] = channel.Messages[channel.Messages.Count - 1].MessageId;
                }
            }
        }

        /// <summary>The number of members, the sender aside, who have not read the message.</summary>
        internal static int GetReadReceipt(string channelUrl, UserMessage message)
        {
            lock (Lock)
            {
                ChannelRecord channel = Find(channelUrl);
                if (channel == null)
                {
                    return 0;
                }

                return channel.Members.Count(id => id != message.Sender.UserId && ReadUpTo(channel, id) < message.MessageId);
            }
        }

        internal static void SetTyping(string channelUrl, string userId, bool typing)
        {
            lock (Lock)
            {
                ChannelRecord channel = Find(channelUrl);
                if (channel == null || userId == null || !channel.Members.Contains(userId) || channel.Typing.Contains(userId) == typing)
                {
                    return;
                }

                if (typing)
                {
                    channel.Typing.Add(userId);
                }
                else
                {
                    channel.Typing.Remove(userId);
                }
            }

            NotifyTyping(channelUrl);
        }

        /// <summary>Messages before the given ID, oldest first, at most limit of them.</summary>
        internal static List<UserMessage> GetMessagesBefore(string channelUrl, long beforeMessageId, int limit)
        {
            lock (Lock)
            {
                ChannelRecord channel = Find(channelUrl);
                if (channel == null)
                {
                    return new List<UserMessage>();
                }

                List<UserMessage> older = channel.Messages.Where(m => m.MessageId < beforeMessageId).ToList();
                return older.Skip(Math.Max(0, older.Count - limit)).ToList();
            }
        }

        #endregion

        #region Private

        private static ChannelRecord Find(string channelUrl)
        {
            ChannelRecord channel;
            return channelUrl != null && Channels.TryGetValue(channelUrl, out channel) ? channel : null;
        }

        private static long ReadUpTo(ChannelRecord channel, string userId)
        {
            long readUpTo;
            return channel.ReadUpTo.TryGetValue(userId, out readUpTo) ? readUpTo : 0;
        }

        private static long Now()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        /// <summary>
        /// Raises an event on the connected user's channel handlers when that user is a member and
        /// did not cause it.
        /// </summary>
        private static void NotifyClient(string channelUrl, string actorUserId, Action<SendBirdClient.ChannelHandler, GroupChannel> raise)
        {
            string currentUserId = SendBirdClient.CurrentUserId;
            if (currentUserId == null || currentUserId == actorUserId || !IsMember(channelUrl, currentUserId))
            {
                return;
            }

            GroupChannel channel = new GroupChannel(channelUrl);
            foreach (SendBirdClient.ChannelHandler handler in SendBirdClient.GetChannelHandlers())
            {
                Dispatch(() => raise(handler, channel));
            }
        }

        private static void NotifyTyping(string channelUrl)
        {
            NotifyClient(channelUrl, null, (handler, channel) =>
            {
                if (handler.OnTypingStatusUpdated != null)
                {
                    handler.OnTypingStatusUpdated(channel);
                }
            });
        }

        private static void RunCallbacks()
        {
            foreach (Action callback in Callbacks.GetConsumingEnumerable())
            {
                try
                {
                    callback();
                }
                catch (Exception e)
                {
                    Trace.TraceError("SendBird callback failed: " + e);
                }
            }
        }

        #endregion
    }
}
