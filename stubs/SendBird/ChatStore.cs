// Stand-in for the SendBird chat service: one in-process store of users, channels, messages, read and typing state.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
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
        [Serializable]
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
        /// <summary>
        /// Users, channels and messages live only in this process's memory, and in the temp file
        /// once ShareState has run, unlike the SendBird service, which keeps them on its own
        /// servers.
        /// </summary>
        private static readonly Dictionary<string, User> Users = new Dictionary<string, User>();
        private static readonly Dictionary<string, ChannelRecord> Channels = new Dictionary<string, ChannelRecord>();
        private static readonly BlockingCollection<Action> Callbacks = new BlockingCollection<Action>();
        private static long _sequence;
        private static string _sharedPath;
        private static DateTime _sharedWriteTime;
        private static Timer _sharedPoll;

        static ChatStore()
        {
            new Thread(RunCallbacks) { IsBackground = true, Name = "SendBird callbacks" }.Start();
            if (APICommon.ApiUtils.StandInRootUrl != null)
            {
                ShareState(APICommon.ApiUtils.StandInRootUrl);
            }
        }

        #region Service side (REST API stand-in, support)

        /// <summary>Returns the new user, or null when the ID is taken.</summary>
        public static User CreateUser(string userId, string nickname)
        {
            using (Open(true))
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
            using (Open(false))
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

            using (Open(true))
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
            using (Open(false))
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
            using (Open(false))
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
            using (Open(false))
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

            using (Open(true))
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

        /// <summary>
        /// Keeps the store in a file shared by every process pointed at the same stand-in root (the program
        /// and the stand-in of the chat REST API); what another process posts reaches this one's handlers.
        /// </summary>
        public static void ShareState(string standInRoot)
        {
            using (Open(false))
            {
                _sharedPath = Path.Combine(Path.GetTempPath(), "sendbird-stand-in-" + new Uri(standInRoot).Port + ".state");
                Load(false);
            }

            _sharedPoll = new Timer(_ => { using (Open(false)) { } }, null, 1000, 1000);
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

        /// <summary>
        /// Connecting here cannot fail and needs no network or access token: an unknown ID simply
        /// becomes a new user with an empty nickname and is marked Online at once.
        /// </summary>
        internal static User Connect(string userId)
        {
            using (Open(true))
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
            using (Open(true))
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
            using (Open(false))
            {
                ChannelRecord channel = Find(channelUrl);
                return channel != null && userId != null && channel.Members.Contains(userId);
            }
        }

        internal static string GetChannelName(string channelUrl)
        {
            using (Open(false))
            {
                ChannelRecord channel = Find(channelUrl);
                return channel == null ? null : channel.Name;
            }
        }

        internal static List<User> GetMembers(string channelUrl)
        {
            using (Open(false))
            {
                ChannelRecord channel = Find(channelUrl);
                return channel == null ? new List<User>() : channel.Members.Select(id => Users[id].Copy()).ToList();
            }
        }

        internal static List<User> GetTypingMembers(string channelUrl)
        {
            using (Open(false))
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

            using (Open(true))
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
            using (Open(true))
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
            using (Open(false))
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
            using (Open(true))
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
            using (Open(false))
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

        [Serializable]
        private class SharedState
        {
            public Dictionary<string, User> Users;
            public Dictionary<string, ChannelRecord> Channels;
            public long Sequence;
        }

        private sealed class Access : IDisposable
        {
            private readonly bool _write;

            public Access(bool write)
            {
                _write = write;
            }

            public void Dispose()
            {
                try
                {
                    if (_write && _sharedPath != null)
                    {
                        var temporary = _sharedPath + "." + Process.GetCurrentProcess().Id;
                        using (var stream = File.Create(temporary))
                        {
                            new BinaryFormatter().Serialize(stream, new SharedState { Users = Users, Channels = Channels, Sequence = _sequence });
                        }

                        File.Copy(temporary, _sharedPath, true);
                        File.Delete(temporary);
                        _sharedWriteTime = File.GetLastWriteTimeUtc(_sharedPath);
                    }
                }
                finally
                {
                    Monitor.Exit(Lock);
                }
            }
        }

        /// <summary>Takes the store's lock, first reading what another process changed in the shared file.</summary>
        private static Access Open(bool write)
        {
            Monitor.Enter(Lock);
            Load(true);
            return new Access(write);
        }

        private static void Load(bool notify)
        {
            if (_sharedPath == null || !File.Exists(_sharedPath) || File.GetLastWriteTimeUtc(_sharedPath) == _sharedWriteTime)
            {
                return;
            }

            SharedState state;
            try
            {
                _sharedWriteTime = File.GetLastWriteTimeUtc(_sharedPath);
                using (var stream = File.OpenRead(_sharedPath))
                {
                    state = (SharedState)new BinaryFormatter().Deserialize(stream);
                }
            }
            catch (Exception e)
            {
                Trace.TraceError("SendBird shared state unreadable: " + e.Message);
                return;
            }

            var known = new HashSet<long>(Channels.Values.SelectMany(c => c.Messages).Select(m => m.MessageId));
            Users.Clear();
            Channels.Clear();
            foreach (var user in state.Users)
            {
                Users.Add(user.Key, user.Value);
            }

            foreach (var channel in state.Channels)
            {
                Channels.Add(channel.Key, channel.Value);
            }

            _sequence = state.Sequence;
            foreach (var channel in Channels.Values.Where(c => notify))
            {
                foreach (var message in channel.Messages.Where(m => !known.Contains(m.MessageId)))
                {
                    NotifyClient(channel.Url, message.Sender.UserId, (handler, groupChannel) =>
                    {
                        if (handler.OnMessageReceived != null)
                        {
                            handler.OnMessageReceived(groupChannel, message);
                        }
                    });
                }
            }
        }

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
            // Events reach only the handlers registered in this process for its connected user.
            // Without a shared file, nothing posted by another process ever arrives, whereas the
            // real service pushes such events to every connected client.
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
