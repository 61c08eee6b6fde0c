// Stand-in for SendBird's SendBirdClient: the process's one connection to the in-process ChatStore.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SendBird
{
    public static class SendBirdClient
    {
        /// <summary>
        /// Kept for the connection's life; the in-process connection never drops, so no reconnect
        /// is ever reported through it.
        /// </summary>
        public class ConnectionHandler
        {
            public Action OnReconnectStarted;
            public Action OnReconnectSucceeded;
            public Action OnReconnectFailed;
        }

        /// <summary>
        /// Only these two callbacks exist here; the SDK's ChannelHandler also carries others, such
        /// as OnReadReceiptUpdated and OnUserJoined, which this stub never raises.
        /// </summary>
        public class ChannelHandler
        {
            public Action<BaseChannel, BaseMessage> OnMessageReceived;
            public Action<GroupChannel> OnTypingStatusUpdated;
        }

        public delegate void ConnectHandler(User user, SendBirdException e);
        public delegate void DisconnectHandler();

        private static readonly object Lock = new object();
        private static readonly Dictionary<string, ConnectionHandler> ConnectionHandlers = new Dictionary<string, ConnectionHandler>();
        private static readonly Dictionary<string, ChannelHandler> ChannelHandlers = new Dictionary<string, ChannelHandler>();
        private static string _appId;
        private static volatile string _currentUserId;

        public static User CurrentUser
        {
            get { return ChatStore.GetUser(_currentUserId); }
        }

        internal static string CurrentUserId
        {
            get { return _currentUserId; }
        }

        public static void Init(string appId)
        {
            _appId = appId;
        }

        /// <summary>
        /// A user not yet known to the service is created on connecting. Connecting as another user
        /// ends the current connection first.
        /// </summary>
        public static void Connect(string userId, ConnectHandler handler)
        {
            User user = null;
            SendBirdException error = null;

            if (string.IsNullOrEmpty(_appId))
            {
                error = new SendBirdException("SendBirdClient.Init must be called before connecting", 800100);
            }
            else if (string.IsNullOrEmpty(userId))
            {
                error = new SendBirdException("A user ID is required to connect", 400100);
            }
            else
            {
                lock (Lock)
                {
                    if (_currentUserId != null && _currentUserId != userId)
                    {
                        ChatStore.Disconnect(_currentUserId);
                    }

                    user = ChatStore.Connect(userId);
                    _currentUserId = userId;
                }
            }

            ChatStore.Dispatch(() => handler(user, error));
        }

        public static void Disconnect(DisconnectHandler handler)
        {
            lock (Lock)
            {
                if (_currentUserId != null)
                {
                    ChatStore.Disconnect(_currentUserId);
                    _currentUserId = null;
                }
            }

            if (handler != null)
            {
                ChatStore.Dispatch(() => handler());
            }
        }

        public static void AddConnectionHandler(string identifier, ConnectionHandler handler)
        {
            lock (Lock)
            {
                ConnectionHandlers[identifier] = handler;
            }
        }

        public static void AddChannelHandler(string identifier, ChannelHandler handler)
        {
            lock (Lock)
            {
                ChannelHandlers[identifier] = handler;
            }
        }

        public static void RemoveChannelHandler(string identifier)
        {
            lock (Lock)
            {
                ChannelHandlers.Remove(identifier);
            }
        }

        internal static List<ChannelHandler> GetChannelHandlers()
        {
            lock (Lock)
            {
                return ChannelHandlers.Values.ToList();
            }
        }
    }
}
