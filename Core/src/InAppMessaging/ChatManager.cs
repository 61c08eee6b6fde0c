/*
 * Wraps the SendBird client in static, process-wide chat state. Init stores sanitized user IDs,
 * starts the client and connects. Each later result (connection, channel binding, history, sends,
 * status, typing) comes back through an SDK callback that updates the shared fields and raises one
 * of the public events. A caller normally runs Init and waits for
 * ChatClientConnectionFinishedEvent, then binds with BindToChannel or BindToMyChannel and waits
 * for ChatChannelConnectionFinishedEvent; sending and loading history require Connected. Incoming
 * and historical messages become ChatMessage objects and, in background mode, wait in a display
 * queue drained by TakeQueuedMessages. Two timers drive periodic status refreshes and the
 * automatic end of typing, while REST calls carrying an API token header create and look up users
 * and channel lists, and Cleanup stops typing and disconnects.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Text;
using System.Timers;
using APICommon;
using APICommon.Common;
using Newtonsoft.Json;
using SendBird;
using log4net;
using SendBirdClient = SendBird.SendBirdClient;

namespace Core.InAppMessaging
{
	public static class ChatManager
	{
		#region Variables

        //
        // Service control
        //

        private const string PlatformApiRootUrl = "https://api.sendbird.com/v3";
        /// <summary>
        /// AppID is passed to SendBirdClient.Init; ApiToken goes out as the Api-Token header on
        /// every REST call made through SendRestRequest.
        /// </summary>
        private const string AppID = "YOUR_SENDBIRD_APP_ID";
        private const string ApiToken = "YOUR_SENDBIRD_API_TOKEN";

        /// <summary>
        /// GetSafeUserId keeps only the last 80 characters of a longer ID, so a 90-character ID
        /// loses its first 10.
        /// </summary>
        private const int MaxIdLength = 80;

        //
        // Message sending
        //

        private const int MaxMessageCharacterLength = 1000;
        /// <summary>
        /// Sliding-window limits checked by SendingThrottled; reaching any one of them blocks
        /// SendMessage, e.g. four sends within the last ten seconds block a fifth.
        /// </summary>
        private const int MaxMessagesPerTenSeconds = 4;
        private const int MaxMessagesPerMinute = 15;
        private const int MaxMessagesPerTenMinutes = 30;

        //
        // Message receiving
        //

        public const int DefaultMessageCount = 100;

        //
        // Status monitoring
        //

        private const int StatusRefreshSeconds = 10;

        //
        // Typing status
        //

        private const int SendTypingStoppedAfterSeconds = 5;

        //
        // Display information
        //

        public const string DefaultNickname = "Sollavan User";

        //
        // Event handler
        //

        public const string ChannelListenerKey = "ChannelListener1";

        //
        // General information / states
        //

        private static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	    public const string ChatAdminUserID     = "Chat Admin";

	    /// <summary>
	    /// Own ID after GetSafeUserId; compared with member, sender and typing IDs to pick out this
	    /// user.
	    /// </summary>
	    private static string _userId;
	    /// <summary>
	    /// True between a StartTyping call and the next SetNotTyping, so a run of keystrokes sends
	    /// StartTyping only once.
	    /// </summary>
	    private static bool _userIdIsTyping;

	    /// <summary>
	    /// Set by the connect, reconnect and disconnect callbacks; combined with
	    /// _connectedToChannel it forms Connected.
	    /// </summary>
	    private static bool _connectedToService;
	    /// <summary>
	    /// Channel set by HandleChannelCreation or HandleMyGroupChannelListQueryResult; null until
	    /// then and after a failed creation.
	    /// </summary>
	    private static GroupChannel _connectedToChannel;

        /// <summary>
        /// Sanitized partner ID; when set it names the channel and is added as a member in
        /// BindToChannel.
        /// </summary>
        private static string _otherUserId;

        /// <summary>
        /// Times of dispatched messages, newest at index 0; entries are only added, and
        /// SendingThrottled counts those inside each window.
        /// </summary>
        private static readonly List<DateTime> MessageSendTimes = new List<DateTime>();

        /// <summary>
        /// StatusRefreshTimer drives periodic channel refreshes and TypingStoppedTimer ends typing
        /// after a pause; both are System.Timers timers, so their handlers run on thread-pool
        /// threads.
        /// </summary>
        private static readonly Timer StatusRefreshTimer = new Timer();
        private static readonly Timer TypingStoppedTimer = new Timer();

        /// <summary>
        /// Messages waiting for display: live ones are inserted at the front, while history and
        /// QueueMessages input are appended at the end; TakeQueuedMessages empties it.
        /// </summary>
        private static readonly List<ChatMessage> MessageDisplayQueue = new List<ChatMessage>();

	    /// <summary>
	    /// While true, received and loaded messages are also added to MessageDisplayQueue; it stays
	    /// true until BackgroundMode(false) is called.
	    /// </summary>
	    private static bool _backgroundMode = true;
		#endregion

		#region Constructor

        /// <summary>
        /// Wires both timer handlers once; the typing timer gets a fixed five-second interval here,
        /// while the status timer's interval is set by MonitorStatus and its own handler.
        /// </summary>
        static ChatManager()
        {
            StatusRefreshTimer.Elapsed += HandleStatusRefreshTimerElapsed;
            TypingStoppedTimer.Elapsed += HandleTypingStoppedTimerElapsed;
            TypingStoppedTimer.Interval = SendTypingStoppedAfterSeconds * 1000;
        }

		#endregion

		#region Events

		/// <summary>
		/// Raised from HandleConnectionEvent with both IDs on success and with two nulls on
		/// failure.
		/// </summary>
		public delegate void ChatClientConnectionFinishedEventHandler(string userId, string otherUserId);
		public static event ChatClientConnectionFinishedEventHandler ChatClientConnectionFinishedEvent;

		/// <summary>
		/// Receives the bound channel's name, or null when creation or the channel lookup failed or
		/// found no channel.
		/// </summary>
		public delegate void ChatChannelConnectionFinishedEventHandler(string channelName);
		public static event ChatChannelConnectionFinishedEventHandler ChatChannelConnectionFinishedEvent;

        /// <summary>
        /// Receives the converted history list, or null when loading failed.
        /// </summary>
        public delegate void MessageHistoryRequestFinishedEventHandler(List<ChatMessage> messages);
        public static event MessageHistoryRequestFinishedEventHandler MessageHistoryRequestFinishedEvent;

        public delegate void SendMessageFinishedEventHandler(ChatMessage message, bool successful);
        public static event SendMessageFinishedEventHandler SendMessageFinishedEvent;

        public delegate void MessageReceivedEventHandler(ChatMessage message);
        public static event MessageReceivedEventHandler MessageReceivedEvent;

        /// <summary>
        /// initialMessageLoad is true when history was queued, and false with a count of 1 for a
        /// single live message.
        /// </summary>
        public delegate void MessagesInQueueEventHandler(bool initialMessageLoad, int messageCount);
        public static event MessagesInQueueEventHandler MessagesInQueueEvent;

        /// <summary>
        /// Receives a status line built from the other members, or null when the refresh failed.
        /// </summary>
        public delegate void StatusReceivedEventHandler(string status);
        public static event StatusReceivedEventHandler StatusReceivedEvent;

        /// <summary>
        /// Receives "Name is typing.." or an empty string when nobody else is typing.
        /// </summary>
        public delegate void TypingStatusChangedEventHandler(string typingStatus);
        public static event TypingStatusChangedEventHandler TypingStatusChangedEvent;

		#endregion

        #region Properties

        /// <summary>
        /// True only when the service is connected and a channel is bound; SendMessage,
        /// RequestMessageHistory and MarkMessagesAsRead depend on it.
        /// </summary>
        public static bool Connected
        {
            get { return _connectedToService && _connectedToChannel != null; }
        }

        public static bool ConnectedToService
        {
            get { return _connectedToService; }
            private set { _connectedToService = value; }
        }

        /// <summary>
        /// Reads the bound channel's own counter, or 0 when no channel is bound.
        /// </summary>
        public static int UnreadMessageCount
        {
            get { return _connectedToChannel == null ? 0 : _connectedToChannel.UnreadMessageCount; }
        }

        public static int QueuedMessageCount
        {
            get { return MessageDisplayQueue.Count; }
        }

        /// <summary>
        /// Member count of the bound channel, or 0 unless Connected.
        /// </summary>
        public static int UserCountInChannel
        {
            get { return Connected ? _connectedToChannel.MemberCount : 0; }
        }

        #endregion

        #region Public

        /// <summary>
        /// Starting with a one-millisecond interval makes the first refresh run almost at once, and
        /// the elapsed handler then switches to StatusRefreshSeconds. Stopping first restarts that
        /// cycle if the timer was already running.
        /// </summary>
        public static void MonitorStatus(bool active)
        {
            if (active)
            {
                if (StatusRefreshTimer.Enabled)
                {
                    StatusRefreshTimer.Stop();
                }

                StatusRefreshTimer.AutoReset = true;
                StatusRefreshTimer.Interval = 1;
                StatusRefreshTimer.Start();
            }
            else
            {
                StatusRefreshTimer.Stop();
            }
        }

        public static void BackgroundMode(bool inBackground)
        {
            _backgroundMode = inBackground;
        }

        /// <summary>
        /// Negative once the text passes 1000 characters, e.g. 1005 characters gives -5; a null
        /// message throws.
        /// </summary>
        public static int MessageCharactersRemaining(string message)
        {
            return MaxMessageCharacterLength - message.Length;
        }

        /// <summary>
        /// Returns true only when the GET answers 200 and the returned user_id equals the sanitized
        /// ID; any exception is logged and gives false.
        /// </summary>
        public static bool DoesUserExist(string userId)
        {
            LogWriter.Debug("Checking if userId[" + userId + "] exists");

            // The lookup uses the same transformed ID that CreateUser registers.
            userId = GetSafeUserId(userId);

            try
            {
                // /users/{user_id}

                RestResponse restResponse = SendRestRequest(PlatformApiRootUrl + string.Format("/users/{0}", userId), "GET", "");

                Dictionary<string, string> jsonVariables = JSONHelper.JSONToDictionary(restResponse.asString);

                if (restResponse.statusCode == HttpStatusCode.OK
                    && jsonVariables.ContainsKey("user_id")
                    && jsonVariables["user_id"].Equals(userId))
                {
                    LogWriter.Debug("Exists");

                    return true;
                }
            }
            catch (Exception e)
            {
                LogWriter.Error("Failed checking if user exists", e);

                return false;
            }

            LogWriter.Debug("Doesn't exist");
            
            return false;
        }

        /// <summary>
        /// Maps '+' to a space and '/' to '_', keeps the last MaxIdLength characters, then replaces
        /// one leading and one trailing space with '_'. Example: " x+" becomes " x " and then
        /// "_x_".
        /// </summary>
        public static string GetSafeUserId(string suggestedId)
        {
            suggestedId = suggestedId.Replace('+', ' ');
            suggestedId = suggestedId.Replace('/', '_');

            if (suggestedId.Length > MaxIdLength)
            {
                LogWriter.Debug(string.Format("UserId length exceeds maximum of [{0}], using last characters", MaxIdLength));

                // Starting at Length - 80 keeps the tail, e.g. a 100-character ID keeps characters
                // 20 through 99.
                suggestedId = suggestedId.Substring(suggestedId.Length - MaxIdLength, MaxIdLength);
            }

            if (suggestedId.StartsWith(" "))
            {
                suggestedId = "_" + suggestedId.Substring(1, suggestedId.Length - 1);
            }
            
            if (suggestedId.EndsWith(" "))
            {
                suggestedId = suggestedId.Substring(0, suggestedId.Length - 1) + "_";
            }

            return suggestedId;
        }

        /// <summary>
        /// Replaces every space with '+' and every underscore with '/', e.g. "a b_c" becomes
        /// "a+b/c".
        /// </summary>
        public static string GetOriginalIdFromSafeUserId(string safeUserId)
        {
            safeUserId = safeUserId.Replace(' ', '+');
            safeUserId = safeUserId.Replace('_','/');

            return safeUserId;
        }

        /// <summary>
        /// Copies the queue with ObjectCopier.Clone before clearing it, so each queued message is
        /// handed to one caller.
        /// </summary>
        public static List<ChatMessage> TakeQueuedMessages()
        {
            List<ChatMessage> returnMessages = ObjectCopier.Clone(MessageDisplayQueue);

            MessageDisplayQueue.Clear();

            return returnMessages;
        }

        /// <summary>
        /// Appends caller-supplied messages at the end without raising MessagesInQueueEvent.
        /// </summary>
        public static void QueueMessages(List<ChatMessage> messages)
        {
            MessageDisplayQueue.AddRange(messages);
        }

        /// <summary>
        /// Sends StartTyping only on the first call of a burst and only with a bound channel, but
        /// restarts the five-second timer on every call. For example, keystrokes one second apart
        /// keep the indicator on until five seconds after the last one.
        /// </summary>
        public static void SetIsTyping()
        {
            if (!_userIdIsTyping
                && _connectedToChannel != null)
            {
                _connectedToChannel.StartTyping();
                _userIdIsTyping = true;
            }

            TypingStoppedTimer.Stop();
            TypingStoppedTimer.Start();
        }

        /// <summary>
        /// Clears the flag and sends EndTyping whenever a channel is bound, even if no StartTyping
        /// went out, and stops the timer so it cannot fire again.
        /// </summary>
        public static void SetNotTyping()
        {
            if (_userIdIsTyping)
            {
                _userIdIsTyping = false;
            }

            if (_connectedToChannel != null)
            {
                _connectedToChannel.EndTyping();
            }
                
            TypingStoppedTimer.Stop();
        }

        /// <summary>
        /// Posts the sanitized ID as the user_id of a CreateUserRequestBody. Only a 200 response
        /// gives true; other statuses are logged with the response body, exceptions are logged, and
        /// both give false.
        /// </summary>
        public static bool CreateUser(string suggestedUserId)
        {
            try
            {
                suggestedUserId = GetSafeUserId(suggestedUserId);

                CreateUserRequestBody userData = new CreateUserRequestBody {user_id = suggestedUserId};

                string payload = JsonConvert.SerializeObject(userData);

                RestResponse restResponse = SendRestRequest("https://api.sendbird.com/v3/users", "POST", payload);

                if (restResponse.statusCode == HttpStatusCode.OK)
                {
                    return true;
                }

                LogWriter.Error(string.Format("Failed creating user [{0}] Code[{1}] Response[{2}]", suggestedUserId, restResponse.statusCode.ToString(), restResponse.asString));
            }
            catch (Exception e)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Failed creating chat user", false));

                return false;
            }

            return false;
        }

        /// <summary>
        /// Has three outcomes: the parsed channels on 200, an empty list for any other status, and
        /// null when the request or the JSON parsing throws. A 200 body without a channels field
        /// can also yield null.
        /// </summary>
        public static List<ChatChannel> GetChannels(string userId = null)
        {
            try
            {
                // Documentation: "List my group channels" if user ID is provided, "List channels" if not

                string url = !string.IsNullOrEmpty(userId) ? string.Format("{0}/users/{1}/my_group_channels", PlatformApiRootUrl, userId) : string.Format(PlatformApiRootUrl + "/group_channels");

                RestResponse restResponse = SendRestRequest(url, "GET", "");

                if (restResponse.statusCode == HttpStatusCode.OK)
                {
                    string response = restResponse.asString;

                    try
                    {
                        return JsonConvert.DeserializeObject<GetChannelsResponse>(response).channels;
                    }
                    catch (Exception jsonException)
                    {
                        LogWriter.Error(ErrorHandler.ExtractExceptionInfo(jsonException, "Exception raised while trying to parse JSON GetChannels data", false));

                        return null;
                    }
                }
            }
            catch (Exception exception)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(exception, "Exception raised while trying to request GetChannels data", false));

                return null;
            }

            return new List<ChatChannel>();
        }

        /// <summary>
        /// Initialise control of the SendBird service
        /// </summary>

        public static void Init(string userId, string otherUserId = null)
        {
			// Stores both IDs sanitized, with a null or empty ID leaving the previous value in
			// place, then starts the client, registers the reconnect handlers and connects; the
			// outcome arrives later through ChatClientConnectionFinishedEvent.
			LogWriter.Info("Initialising Chat Manager");

			SetUserId(userId);
            SetOtherUserId(otherUserId);

            SendBirdClient.ConnectionHandler ThisUserConnectionHandler = new SendBirdClient.ConnectionHandler
            {
                OnReconnectFailed    = HandleReconnectFailedEvent,
                OnReconnectStarted   = HandleReconnectStartedEvent,
                OnReconnectSucceeded = HandleReconnectSucceededEvent
            };

            SendBirdClient.Init(AppID);
            // Registered before ConnectUser so that reconnect events for this connection reach the
            // handlers.
            SendBirdClient.AddConnectionHandler("ThisUserConnectionHandler", ThisUserConnectionHandler);

            ConnectUser();
        }

        /// <summary>
        /// Names the channel after the partner when one was given, otherwise after this user's own
        /// ID. It must run after a successful connection, because the private overload reads
        /// SendBirdClient.CurrentUser.
        /// </summary>
        public static void BindToChannel()
        {
            BindToChannel(!string.IsNullOrEmpty(_otherUserId) ? _otherUserId : _userId);
        }

        /// <summary>
        /// Takes the first channel from the first page of this user's channels, empty ones
        /// included; the result arrives through ChatChannelConnectionFinishedEvent.
        /// </summary>
        public static void BindToMyChannel()
        {
            // Bind to the first available channel for the user

            GroupChannelListQuery query     = GroupChannel.CreateMyGroupChannelListQuery();
                                  query.IncludeEmpty = true;
        
                                  // Next fetches one page asynchronously, and
                                  // HandleMyGroupChannelListQueryResult binds its first entry.
                                  query.Next(HandleMyGroupChannelListQueryResult);
        }

        /// <summary>
        /// Stop typing, disconnect user, and unbind event handlers
        /// </summary>

        public static void Cleanup()
        {
            // Ending typing first means EndTyping is sent before the client disconnects.
            SetNotTyping();
            DisconnectUser();
        }

        /// <summary>
        /// Attempt to send a new chat message
        /// </summary>

        public static bool SendMessage(string messageContent)
        {
            // Rejects the message unless the text is valid, a channel is bound on a live
            // connection and no send window is full; otherwise it ends typing and dispatches. A
            // true result only means the send was started, and the outcome comes through
            // SendMessageFinishedEvent.
            if (MessageContentIsValid(messageContent)
                && Connected
                && !SendingThrottled())
            {
                SetNotTyping();

                _connectedToChannel.SendUserMessage(messageContent, HandleSendMessageResult);

                // Inserted at index 0 so the list stays newest first for SendingThrottled.
                MessageSendTimes.Insert(0, DateTime.Now);
                
                return true;
            }
            
            return false;
        }

        public static bool MessageContentIsValid(string messageContent)
        {
            // Whitespace-only text is rejected, but the length limit uses the untrimmed text: 1000
            // characters pass and 1001 fail. A null argument throws on Trim.
            return !string.IsNullOrEmpty(messageContent.Trim()) && MessageCharactersRemaining(messageContent) >= 0;
        }

        /// <summary>
        /// Load the most recent messages saved for the channel
        /// </summary>

        public static bool RequestMessageHistory(int messageCount = DefaultMessageCount)
        {
            // Returns false with no event when nothing is bound. Otherwise the list arrives
            // through MessageHistoryRequestFinishedEvent and, in background mode, also in the
            // queue.
            if (!Connected)
            {
                return false;
            }

            _connectedToChannel.CreatePreviousMessageListQuery().Load(messageCount, true, HandleLoadPreviousMessageListResult);

            return true;
        }

        public static bool MarkMessagesAsRead()
        {
            // Marks the channel as read for this user; returns false when not Connected.
            if (Connected)
            {
                _connectedToChannel.MarkAsRead();

                return true;
            }

            return false;
        }

        public static bool IsMe(ChatUser user)
        {
            // Compares with the sanitized own ID; a null user or user ID throws.
            return user.UserId.Equals(_userId);
        }

        /// <summary>
        /// Chooses in this order: null for no user, "Me" for this user, the nickname if set,
        /// otherwise DefaultNickname.
        /// </summary>
        public static string GetDisplayName(ChatUser user)
        {
            if (user == null)
            {
                return null;
            }

            if (user.UserId.Equals(_userId))
            {
                return "Me";
            }

            if (!string.IsNullOrEmpty(user.Nickname))
            {
                return user.Nickname;
            }
            
            return DefaultNickname;
        }

        #endregion

        #region Protected

        private static void RaiseChatStatusReceivedEvent(string status)
        {
            if (StatusReceivedEvent != null)
            {
                StatusReceivedEvent(status);
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Walks the send times newest first and counts those inside each window, stopping as soon
        /// as one count reaches its limit. Example: with sends 2, 5, 8 and 9 seconds ago, the
        /// ten-second count reaches 4 and the next send is throttled. With only three such sends,
        /// the next send is allowed unless older sends fill the minute or ten-minute window.
        /// </summary>
        private static bool SendingThrottled()
        {
            bool throttled = false;

            int countPerTenSeconds = 0;
            int countPerMinute     = 0;
            int countPerTenMinutes = 0;

            DateTime timeNow = DateTime.Now;

            foreach (DateTime messageTime in MessageSendTimes)
            {
                if (messageTime >= timeNow.AddSeconds(-10))
                {
                    countPerTenSeconds++;
                }

                if (messageTime >= timeNow.AddMinutes(-1))
                {
                    countPerMinute++;
                }

                if (messageTime >= timeNow.AddMinutes(-10))
                {
                    countPerTenMinutes++;
                }

                if (countPerTenSeconds >= MaxMessagesPerTenSeconds
                    || countPerMinute >= MaxMessagesPerMinute
                    || countPerTenMinutes >= MaxMessagesPerTenMinutes)
                {
                    throttled = true;

                    break;
                }
            }

            return throttled;
        }

        /// <summary>
        /// Wraps an SDK User so that status text follows the same naming rules as ChatUser.
        /// </summary>
        private static string GetDisplayName(User user)
        {
            ChatUser chatUser = new ChatUser(user);
 
            return GetDisplayName(chatUser);
        }

		/// <summary>
		/// GET requests go through SendGetRestRequest with the body passed as given, while every
		/// other verb sends the body as UTF-8 bytes; both attach the API token header.
		/// </summary>
		private static RestResponse SendRestRequest(string url, string type, string body)
		{
			if (type.ToLower().Equals("get"))
			{
				return ApiUtils.SendGetRestRequest(url, body, "application / json, charset = utf8", new Dictionary<string, string> { { "Api-Token", ApiToken } });
			}
		   
		    return ApiUtils.SendRestRequest(url, type, Encoding.UTF8.GetBytes(body), "application / json, charset = utf8", new Dictionary<string, string> { { "Api-Token", ApiToken } });
		}

		/// <summary>
		/// Null or empty input leaves the current _userId unchanged; SetOtherUserId below does the
		/// same for the partner.
		/// </summary>
		private static void SetUserId(string userId)
	    {
	        if (!string.IsNullOrEmpty(userId))
	        {
	            _userId = GetSafeUserId(userId);
	        }

	    }

        private static void SetOtherUserId(string userId)
        {
            if (!string.IsNullOrEmpty(userId))
            {
                _otherUserId = GetSafeUserId(userId);
            }
        }
        
		/// <summary>
		/// Does nothing without a stored ID. Otherwise it starts an asynchronous connect whose
		/// result goes to HandleConnectionEvent, and it is also reused after a failed reconnect.
		/// </summary>
		private static void ConnectUser()
        {
        	if (!string.IsNullOrEmpty(_userId))
        	{
				LogWriter.Debug(string.Format("Connecting using UserId[{0}]", _userId));

				// Connect by _userId

				SendBirdClient.Connect(_userId, HandleConnectionEvent);
			}
		}

        /// <summary>
        /// Discover or create a Channel the given another UserId
        /// </summary>
        
		private static void BindToChannel(string channelName)
        {
			// Members are the connected user plus the partner when one is set. Creation is
			// asynchronous and HandleChannelCreation records the channel; an empty name only logs
			// and creates nothing.
			LogWriter.Debug(string.Format("Binding to channel [{0}]", channelName));

			// Find or create channel for the name

			if (!string.IsNullOrEmpty(channelName))
			{
			    List<string> partnerUserIds = new List<string> { SendBirdClient.CurrentUser.UserId };

			    if (!string.IsNullOrEmpty(_otherUserId))
			    {
			        partnerUserIds.Add(_otherUserId);
			    }
			    
				GroupChannel.CreateChannelWithUserIds(partnerUserIds, true, channelName, null, null, HandleChannelCreation);
			}
		}

        /// <summary>
        /// Disconnect control from Chat service
        /// </summary>

		private static void DisconnectUser()
        {
            // Disconnects only while the service is marked connected. The channel handler is
            // removed first under the key it was registered with, and HandleDisconnectionEvent
            // later clears the flag.
            if (_connectedToService)
            {
                SendBirdClient.RemoveChannelHandler(ChannelListenerKey);

                SendBirdClient.Disconnect(HandleDisconnectionEvent);
            }
        }

        /// <summary>
        /// Live messages go to the front and report one new entry, not an initial load.
        /// </summary>
        private static void AddMessageToQueue(ChatMessage message)
        {
            MessageDisplayQueue.Insert(0, message);

            RaiseMessagesInQueueEvent(false, 1);
        }

	    /// <summary>
	    /// History is appended behind whatever is already queued and reported with its count and
	    /// the initial-load flag.
	    /// </summary>
	    private static void AddMessagesToQueue(IReadOnlyCollection<ChatMessage> messages, bool initialLoad)
	    {
	        MessageDisplayQueue.AddRange(messages);

	        RaiseMessagesInQueueEvent(initialLoad, messages.Count);
	    }

        private static void RaiseChatClientConnectionFinishedEvent(string userId, string otherUserId)
		{
			if (ChatClientConnectionFinishedEvent != null)
			{
				ChatClientConnectionFinishedEvent(userId, otherUserId);
			}
        }

        private static void RaiseChatChannelConnectionFinishedEvent(string channelName)
        {
            // The channel handler is added only when a channel is bound, under ChannelListenerKey
            // and before subscribers are told, so messages and typing updates are handled from
            // then on. DisconnectUser removes it by the same key.
            if (_connectedToChannel != null)
            {
                SendBirdClient.ChannelHandler connectionHandler = new SendBirdClient.ChannelHandler
                {
                    OnMessageReceived   = HandleMessageReceivedEvent,
                    OnTypingStatusUpdated = HandleTypingStatusUpdatedEvent
                };

                SendBirdClient.AddChannelHandler(ChannelListenerKey, connectionHandler);
            }

			if (ChatChannelConnectionFinishedEvent != null)
			{
				ChatChannelConnectionFinishedEvent(channelName);
			}
        }

        private static void RaiseTypingStatusChangedEvent(string typingStatus)
        {
            if (TypingStatusChangedEvent != null)
            {
                TypingStatusChangedEvent(typingStatus);
            }
        }

        private static void RaiseMessageReceivedEvent(ChatMessage message)
        {
            if (MessageReceivedEvent != null)
            {
                MessageReceivedEvent(message);
            }
        }

        private static void RaiseMessagesInQueueEvent(bool initialMessageLoad, int messageCount)
        {
            if (MessagesInQueueEvent != null)
            {
                MessagesInQueueEvent(initialMessageLoad, messageCount);
            }
        }

        private static void RaiseSendMessageFinishedEvent(ChatMessage message, bool successful)
        {
            if (SendMessageFinishedEvent != null)
            {
                SendMessageFinishedEvent(message, successful);
            }
        }

        /// <summary>
        /// Skips all work when nobody listens and background mode is off. A null list, from a
        /// failed load, reaches subscribers as null and queues nothing.
        /// </summary>
        private static void RaiseMessageHistoryRequestFinishedEvent(IEnumerable<BaseMessage> messages)
        {
            if (MessageHistoryRequestFinishedEvent != null || _backgroundMode)
            {
                if (messages == null)
                {
                    if (MessageHistoryRequestFinishedEvent != null)
                    {
                        MessageHistoryRequestFinishedEvent(null);
                    }
                }
                else
                {
                    List<ChatMessage> messageList = new List<ChatMessage>();

                    foreach (BaseMessage baseMessage in messages)
                    {
                        // Keeps only objects whose runtime type is exactly UserMessage and drops
                        // every other message kind. Each kept message takes the bound channel's
                        // read-receipt value as its unread count.
                        if (baseMessage.GetType() == typeof(UserMessage) && baseMessage is UserMessage)
                        {
                            UserMessage userMessage = baseMessage as UserMessage;
                            int unreadCount = _connectedToChannel.GetReadReceipt(userMessage);

                            ChatMessage message = new ChatMessage(userMessage, unreadCount);

                            messageList.Add(message);
                        }
                    }

                    // The queue and the event receive the same list, and queueing happens first.
                    if (_backgroundMode)
                    {
                        AddMessagesToQueue(messageList, true);
                    }

                    if (MessageHistoryRequestFinishedEvent != null)
                    {
                        MessageHistoryRequestFinishedEvent(messageList);
                    }
                }
            }
        }

		#region SendBird Handlers

		/// <summary>
		/// Sets the connection flag and reports both IDs on success, or two nulls on failure,
		/// through ChatClientConnectionFinishedEvent.
		/// </summary>
		private static void HandleConnectionEvent(User user, SendBirdException e)
		{
			if (e != null)
			{
				LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Chat connect failed", false));

				ConnectedToService = false;

				RaiseChatClientConnectionFinishedEvent(null, null);
			}
			else
			{
				LogWriter.Info("Chat connected to service successfully");
			    LogWriter.Debug(string.Format("ChatManagerUserID[{0}]", _userId));
			    LogWriter.Debug(string.Format("SendBirdUserID[{0}]", user.UserId));

			    ConnectedToService = true;

				RaiseChatClientConnectionFinishedEvent(_userId, _otherUserId);
			}
		}

        /// <summary>
        /// On failure the bound channel is cleared, so Connected turns false, and subscribers get
        /// null; on success they get the channel name.
        /// </summary>
        private static void HandleChannelCreation(GroupChannel channel, SendBirdException e)
        {
            if (e != null)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Failed creating channel", false));

				_connectedToChannel = null;

				RaiseChatChannelConnectionFinishedEvent(null);
            }
            else
            {
                _connectedToChannel = channel;

				LogWriter.Info(string.Format("Channel [{0}] created successfully", _connectedToChannel.Name));

				RaiseChatChannelConnectionFinishedEvent(_connectedToChannel.Name);
			}
        }

	    /// <summary>
	    /// Builds one status line from the members other than this user, and when several others
	    /// exist the last one in Members sets the text. Connection states outside the three handled
	    /// leave the text unchanged, and an empty result becomes "Waiting for status". A failed
	    /// refresh reports null.
	    /// </summary>
	    private static void HandleGroupChannelRefreshEvent(SendBirdException e)
	    {
	        if (e != null)
	        {
	            LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Channel refresh failed", false));

                RaiseChatStatusReceivedEvent(null);
	        }
	        else
	        {
	            string statusString = null;

	            if (_connectedToChannel != null)
	            {
	                foreach (User user in _connectedToChannel.Members)
	                {
	                    if (!user.UserId.Equals(_userId))
	                    {
	                        switch (user.ConnectionStatus)
	                        {
	                            case User.UserConnectionStatus.NonAvailable:

	                                statusString = string.Format("{0} status is unavailable", GetDisplayName(user));

	                                break;

	                            case User.UserConnectionStatus.Offline:

	                                // LastSeenAt is read as epoch milliseconds, converted to UTC,
	                                // then to local time, and turned into a time-since string.
	                                statusString = string.Format("{0} is offline [last seen {1}]", GetDisplayName(user), GeneralHelper.ConvertDateToTimeSinceString(GeneralHelper.ConvertEpochMillisecondsToUtcDateTime(user.LastSeenAt).ToLocalTime()));

	                                break;

	                            case User.UserConnectionStatus.Online:

	                                statusString = string.Format("{0} is online", GetDisplayName(user));

	                                break;
	                        }
	                    }
	                }
	            }

	            if (string.IsNullOrEmpty(statusString))
	            {
	                statusString = "Waiting for status";
	            }

                RaiseChatStatusReceivedEvent(statusString);
            }
	    }

	    /// <summary>
	    /// Ignores messages from channels whose name differs from the bound one, and any non-user
	    /// message. Accepted messages are queued in background mode and then raised.
	    /// </summary>
	    private static void HandleMessageReceivedEvent(BaseChannel baseChannel, BaseMessage baseMessage)
	    {
	        if (baseChannel.Name.Equals(_connectedToChannel.Name))
	        {
	            LogWriter.Debug(string.Format("Message Received [{0}]", _connectedToChannel.Name));

	            ChatMessage message;

	            if (baseMessage.GetType() == typeof(UserMessage) && baseMessage is UserMessage)
	            {
	                UserMessage userMessage = baseMessage as UserMessage;
                    int unreadCount         = _connectedToChannel.GetReadReceipt(userMessage);

                    message = new ChatMessage(userMessage, unreadCount);
                }
	            else
	            {
	                return;
	            }

				if (_backgroundMode)
				{
					AddMessageToQueue(message);
				}

				RaiseMessageReceivedEvent(message);
			}
	    }

        /// <summary>
        /// Matches the channel by URL. The first typing member other than this user produces the
        /// text, and an empty string clears it when only this user, or nobody, is typing.
        /// </summary>
        private static void HandleTypingStatusUpdatedEvent(GroupChannel groupChannel)
        {
            if (_connectedToChannel.Url.Equals(groupChannel.Url))
            {
                foreach (User user in groupChannel.TypingMembers)
                {
                    if (!user.UserId.Equals(_userId))
                    {
                        RaiseTypingStatusChangedEvent(string.Format("{0} is typing..", GetDisplayName(new ChatUser(user))));

                        return;
                    }
                }

                RaiseTypingStatusChangedEvent("");
            }
        }

        /// <summary>
        /// The count passed as unread is the member count minus one on success, e.g. 1 in a
        /// two-member channel, and the full member count on failure.
        /// </summary>
        private static void HandleSendMessageResult(UserMessage message, SendBirdException e)
        {
            if (e != null)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Failed sending message", false));

                RaiseSendMessageFinishedEvent(new ChatMessage(message, _connectedToChannel.MemberCount), false);
            }
            else
            {
                LogWriter.Debug(string.Format("Message [{0}] sent successfully", message.Message));

                RaiseSendMessageFinishedEvent(new ChatMessage(message, _connectedToChannel.MemberCount - 1), true);
            }
        }

        /// <summary>
        /// Passes null on failure, so subscribers can tell it apart from an empty history.
        /// </summary>
        private static void HandleLoadPreviousMessageListResult(List<BaseMessage> messages, SendBirdException e)
        {
            if (e != null)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Failed getting previous messages", false));

                RaiseMessageHistoryRequestFinishedEvent(null);
            }
            else
            {
                LogWriter.Debug(string.Format("Loaded [{0}] previous messages successfully", messages.Count));

                RaiseMessageHistoryRequestFinishedEvent(messages);
            }
        }

        /// <summary>
        /// An error and an empty list both report null; otherwise the first channel returned is
        /// bound and its name reported.
        /// </summary>
        private static void HandleMyGroupChannelListQueryResult(List<GroupChannel> channels, SendBirdException e)
        {
            if (e != null)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Failed getting \"my\" group channels", false));

                RaiseChatChannelConnectionFinishedEvent(null);
            }
            else
            {
                LogWriter.Debug(string.Format("Loaded [{0}] \"my\" group channels successfully", channels.Count));

                if (channels.Count > 0)
                {
                    _connectedToChannel = channels[0];

                    RaiseChatChannelConnectionFinishedEvent(_connectedToChannel.Name);

                    LogWriter.Debug(string.Format("Bound to channel [{0}]", _connectedToChannel.Name));
                }
                else
                {
                    // Raised only when no channel was returned.
                    RaiseChatChannelConnectionFinishedEvent(null);
                }
            }
        }
        
		/// <summary>
		/// Clears only the service flag; the bound channel stays set, so Connected turns false
		/// through the flag alone.
		/// </summary>
		private static void HandleDisconnectionEvent()
		{
			LogWriter.Info("Chat disconnected");

		    ConnectedToService = false;
        }

		/// <summary>
		/// Starts a new connect with the stored ID, so its result goes through
		/// HandleConnectionEvent and ChatClientConnectionFinishedEvent again.
		/// </summary>
		private static void HandleReconnectFailedEvent()
		{
			ConnectUser();
		}

		/// <summary>
		/// The service flag tracks reconnection: it is false while reconnecting and true once
		/// reconnection succeeds, and neither change raises an event.
		/// </summary>
		private static void HandleReconnectStartedEvent()
		{
		    ConnectedToService = false;
        }

		private static void HandleReconnectSucceededEvent()
		{
		    ConnectedToService = true;
        }

		#endregion

        #region Timers

        /// <summary>
        /// Fires five seconds after the last SetIsTyping; because SetNotTyping stops the timer, it
        /// fires once per pause.
        /// </summary>
        private static void HandleTypingStoppedTimerElapsed(object sender, ElapsedEventArgs e)
        {
            SetNotTyping();
        }

        /// <summary>
        /// Each tick sets the interval to StatusRefreshSeconds, replacing the one-millisecond start
        /// from MonitorStatus. The refresh is asynchronous, and its status reaches
        /// StatusReceivedEvent through HandleGroupChannelRefreshEvent; without a bound channel a
        /// tick does nothing.
        /// </summary>
        private static void HandleStatusRefreshTimerElapsed(object sender, ElapsedEventArgs e)
        {
            StatusRefreshTimer.Interval = StatusRefreshSeconds * 1000;

            if (_connectedToChannel != null)
            {
                _connectedToChannel.Refresh(HandleGroupChannelRefreshEvent);
            }
        }

        #endregion

        #endregion
    }
}
