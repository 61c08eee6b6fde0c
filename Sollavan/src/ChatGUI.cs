/*
 * Shows a chat window driven by the static ChatManager, whose events may be raised off the UI
 * thread. The constructor subscribes to those events and, if a user id is given and the service is
 * not connected, starts ChatManager.Init. Connection then proceeds through the event handlers:
 * client connected, bind channel, channel connected, request history, then history rendered into
 * the panel. ShowDialog marks the window visible, leaves background mode, renders queued messages
 * and starts status monitoring; FormClosing reverses those steps. Dispose unsubscribes from the
 * static events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Forms;
using Core;
using Core.Analytics;
using Core.InAppMessaging;

namespace Sollavan
{
  public class ChatGUI : Form
  {
    delegate void ClearMessageHistoryPanelCallback();
    delegate void ClearMessageToSendControlCallback();
    delegate void ToggleSendMessageControlsCallback(bool enabled);
    delegate void UpdateMessageHistoryPanelCallback(List<ChatMessage> messages, bool markMessagesRead = false);
    delegate void UpdateStatusLabelCallback(string status);
    delegate void UpdateTypingStatusLabelCallback(string status);

    private readonly string _userId;
    /// <summary>
    /// Gates rendering: history results and received messages are drawn only while this is true.
    /// ShowDialog sets it and FormClosing clears it.
    /// </summary>
    private bool _chatUiVisible;
    /// <summary>
    /// Holds the timestamp of the last rendered entry. A date header is inserted whenever the next
    /// message falls on a later calendar day. MinValue ensures the first message always gets one.
    /// </summary>
    private DateTime _lastMessageDateRendered = DateTime.MinValue;

    [SuppressMessage("ReSharper", "InvokeAsExtensionMethod")]
    public ChatGUI( string userId )
    {
      _userId = userId;

      InitializeComponent();

      ChatManager.ChatClientConnectionFinishedEvent += HandleChatClientConnectionFinishedEvent;
      ChatManager.ChatChannelConnectionFinishedEvent += HandleChatChannelConnectionFinishedEvent;
      ChatManager.MessageHistoryRequestFinishedEvent += HandleMessageHistoryRequestFinishedEvent;
      ChatManager.SendMessageFinishedEvent += HandleSendMessageFinishedEvent;
      ChatManager.MessageReceivedEvent += HandleMessageReceivedEvent;
      ChatManager.StatusReceivedEvent += HandleStatusReceivedEvent;
      ChatManager.TypingStatusChangedEvent += HandleTypingStatusChangedEvent;

      // With no user id, no connection is attempted; only the hint message is shown.
      if (!string.IsNullOrEmpty(_userId))
      {
        // The connect check avoids calling Init again when a later window opens while the service
        // is still connected.
        if (! ChatManager.ConnectedToService)
        {
          ShowSystemMessage("Connecting..");
          ChatManager.Init(_userId, null);
        }
      }
      else
      {
        ShowSystemMessage("Connect Sollavan to Facebook to use the chat");
      }

      ToggleSendMessageControls(ChatManager.Connected);
    }

    /// <summary>
    /// Because this uses 'new' rather than override, the setup runs only when the call goes through
    /// a ChatGUI-typed reference. A call through a Form reference goes straight to base.ShowDialog.
    /// </summary>
    public new DialogResult ShowDialog()
    {
      _chatUiVisible = true;

      ChatManager.BackgroundMode(false);

      RefreshMessageHistoryPanel();
      ToggleSendMessageControls(ChatManager.Connected);
      ChatManager.MonitorStatus(true);
      return base.ShowDialog();
    }

    public void RefreshMessageHistoryPanel()
    {
      if (ChatManager.QueuedMessageCount > 0)
      {
        // Passing true marks these messages as read once they are drawn.
        UpdateMessageHistoryPanel(ChatManager.TakeQueuedMessages(), true);
      }
    }

    private void ClearMessageHistoryPanel()
    {
      if (InvokeRequired)
      {
        var d = new ClearMessageHistoryPanelCallback(ClearMessageHistoryPanel);
        Invoke(d);
      }
      else
      {
        MessageHistoryPanel.Controls.Clear();
        // Resetting the date makes the first message after a clear get its date header again.
        _lastMessageDateRendered = DateTime.MinValue;
      }
    }

    private void UpdateMessageHistoryPanel( List<ChatMessage> messages, bool markMessagesRead = false )
    {

      if (InvokeRequired)
      {
        var d = new UpdateMessageHistoryPanelCallback(UpdateMessageHistoryPanel);
        Invoke(d, messages, markMessagesRead);
      }
      else
      {
        if (messages != null)
        {
          if (messages.Count == 0)
          {
            ShowSystemMessage("No messages yet");
          }
          else
          {
            // Reverse changes the caller's list in place. Entries are therefore drawn in the
            // opposite order to how the list arrived; a one-item list is unaffected.
            messages.Reverse();

            foreach (var message in messages)
            {
              // Only the calendar date is compared. For example, after a message on day 4, a
              // message on day 5 adds a header, while a second day-5 message does not.
              if (message.UtcDateTimeSent.Date > _lastMessageDateRendered.Date)
              {
                MessageHistoryPanel.Controls.Add(CreateChatMessageDateControl(message.UtcDateTimeSent));
              }

              var control = CreateChatMessageControl(message);

              MessageHistoryPanel.Controls.Add(control);
              // Each entry is scrolled into view, so the panel ends on the newest one drawn.
              MessageHistoryPanel.ScrollControlIntoView(control);

              _lastMessageDateRendered = message.UtcDateTimeSent;
            }

            if (markMessagesRead)
            {
              ChatManager.MarkMessagesAsRead();
            }
          }
        }
      }
    }

    private void ToggleSendMessageControls(bool enabled)
    {
      if (InvokeRequired)
      {
        var d = new ToggleSendMessageControlsCallback(ToggleSendMessageControls);
        Invoke(d, enabled);
      }
      else
      {
        MessageToSend.Enabled = enabled;
        SendMessageButton.Enabled = enabled;
      }
    }

    private void ClearMessageToSendControl()
    {
      if (InvokeRequired)
      {
        var d = new ClearMessageToSendControlCallback(ClearMessageToSendControl);
        Invoke(d);
      }
      else
      {
        MessageToSend.Text = "";
      }
    }

    private void UpdateStatusLabel(string status)
    {
      if (InvokeRequired)
      {
        var d = new UpdateStatusLabelCallback(UpdateStatusLabel);
        Invoke(d, status);
      }
      else
      {
        OtherUserStatusLabel.Text = status;
      }
    }

    private void UpdateTypingStatusLabel(string status)
    {
      if (InvokeRequired)
      {
        var d = new UpdateTypingStatusLabelCallback(UpdateTypingStatusLabel);
        Invoke(d, status);
      }
      else
      {
        OtherUserTypingStatusLabel.Text = status;
      }
    }

    private void HandleChatClientConnectionFinishedEvent( string userId, string otherUserId )
    {
      // A null user id means the client did not connect, so no channel binding is attempted.
      if (userId != null)
      {
        ShowSystemMessage("Finding channel..");
        ChatManager.BindToMyChannel();
      }
    }

    private void HandleChatChannelConnectionFinishedEvent( string channelName )
    {
      if (!string.IsNullOrEmpty(channelName) && ChatManager.Connected)
      {
        ShowSystemMessage("Getting messages..");
        ChatManager.RequestMessageHistory(100);
        // Monitoring starts here only when the window is already open; otherwise ShowDialog starts
        // it later.
        if (_chatUiVisible)
        {
          ChatManager.MonitorStatus(true);
        }
      }
    }

    private void HandleMessageHistoryRequestFinishedEvent( List<ChatMessage> messages )
    {
      if (messages != null && _chatUiVisible)
      {
        // A history result replaces the panel's contents rather than appending to them, and only
        // while the window is visible.
        ClearMessageHistoryPanel();
        UpdateMessageHistoryPanel(messages, true);
      }
      // Send controls follow the connection state whether or not history arrived. This is where a
      // fresh connection first enables them.
      ToggleSendMessageControls(ChatManager.Connected);
    }

    private void HandleSendMessageFinishedEvent( ChatMessage message, bool successful )
    {
      if (successful)
      {
        UpdateMessageHistoryPanel(new List<ChatMessage> {message});
        // The input is cleared only on success, so after a failure the text stays for another try.
        ClearMessageToSendControl();
      }
      else
      {
        GUIHelper.ShowMessage("Chat", "Failed sending message", MessageType.Error, MessageButtons.Ok);
      }
      // This re-enables the controls that the send click disabled, in both the success and failure
      // cases.
      ToggleSendMessageControls(ChatManager.Connected);
    }

    private void HandleMessageReceivedEvent( ChatMessage message )
    {
      if (_chatUiVisible)
      {
        UpdateMessageHistoryPanel(new List<ChatMessage> {message}, true);
      }
    }

    private void HandleTypingStatusChangedEvent( string typingStatus )
    {
      UpdateTypingStatusLabel(typingStatus);
    }

    private void HandleStatusReceivedEvent( string status )
    {
      UpdateStatusLabel(status);
    }

    private void HandleSendMessageButtonClick( object sender, EventArgs e )
    {
      if (ChatManager.SendMessage(MessageToSend.Text))
      {
        // Controls are disabled only when ChatManager accepts the send; SendMessageFinishedEvent
        // turns them back on.
        ToggleSendMessageControls(false);
      }
    }

    private void HandleChatGUIFormClosing( object sender, FormClosingEventArgs e )
    {
      _chatUiVisible = false;

      ChatManager.BackgroundMode(true);
      ChatManager.MonitorStatus(false);
    }

    private void HandleMessageToSendTextChanged( object sender, EventArgs e )
    {
      // Every non-empty edit reports typing, so clearing the box does not.
      if (!string.IsNullOrEmpty(MessageToSend.Text))
      {
        ChatManager.SetIsTyping();
      }
    }

    private static Control CreateChatMessageDateControl( DateTime date )
    {
      // The header text uses the current culture's long date format.
      var text = date.ToLongDateString();

      return new Label
      {
        Text = text,
        Width = 300,
        AutoSize = true,
        Margin = new Padding(2, 2, 2, 5)
      };
    }

    [SuppressMessage("ReSharper", "RedundantStringFormatCall")]
    private static Control CreateChatMessageControl( ChatMessage message )
    {
      string time, sender;

      // System messages carry DateTime.Now, which has Local kind, so ToLocalTime leaves it
      // unchanged. The "t" short time is lowercased, so "3:05 PM" becomes "3:05 pm".
      time = message.UtcDateTimeSent.ToLocalTime().ToString("t", CultureInfo.CurrentUICulture).ToLower();
      sender = "";

      // Messages with no sender, such as system messages, render as "3:05 pm - Connecting.." with
      // no name prefix.
      if (message.FromUser != null)
      {
        sender = string.Format("{0}: ", ChatManager.GetDisplayName(message.FromUser));
      }

      return new Label
      {
        Text = string.Format("{0} - {1}{2}", time, sender, message.MessageContent),
        Width = 300,
        AutoSize = true,
        Margin = new Padding(2, 2, 2, 5)
      };
    }

    private void ShowSystemMessage( string messageContent )
    {
      ChatMessage message = new ChatMessage
      {
        UtcDateTimeSent = DateTime.Now,
        Type = ChatMessageType.Info,
        FromUser = null,
        MessageContent = messageContent
      };

      // This routes through UpdateMessageHistoryPanel, so it is safe to call from event handlers
      // on any thread. It also moves the date tracking like a normal message.
      UpdateMessageHistoryPanel(new List<ChatMessage> { message });
    }

    private void ChatGUI_Activated( object sender, EventArgs e )
    {
      // An analytics screen view is recorded on every activation, not only the first.
      AppClient.ViewScreen( Core.Analytics.Screen.Chat );
    }

    #region Component Designer generated code

    private IContainer components;
    private TableLayoutPanel ChatLayoutPanel;
    private TextBox MessageToSend;
    private Button SendMessageButton;
    private FlowLayoutPanel MessageHistoryPanel;
    private Label OtherUserStatusLabel;
    private Label OtherUserTypingStatusLabel;

    private void InitializeComponent()
    {
      this.ChatLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.MessageToSend = new System.Windows.Forms.TextBox();
      this.SendMessageButton = new System.Windows.Forms.Button();
      this.MessageHistoryPanel = new System.Windows.Forms.FlowLayoutPanel();
      this.OtherUserStatusLabel = new System.Windows.Forms.Label();
      this.OtherUserTypingStatusLabel = new System.Windows.Forms.Label();
      this.ChatLayoutPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // ChatLayoutPanel
      // 
      this.ChatLayoutPanel.ColumnCount = 2;
      this.ChatLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.ChatLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
      this.ChatLayoutPanel.Controls.Add(this.MessageToSend, 0, 3);
      this.ChatLayoutPanel.Controls.Add(this.SendMessageButton, 1, 3);
      this.ChatLayoutPanel.Controls.Add(this.MessageHistoryPanel, 0, 1);
      this.ChatLayoutPanel.Controls.Add(this.OtherUserStatusLabel, 0, 0);
      this.ChatLayoutPanel.Controls.Add(this.OtherUserTypingStatusLabel, 0, 2);
      this.ChatLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ChatLayoutPanel.Location = new System.Drawing.Point(0, 0);
      this.ChatLayoutPanel.Name = "ChatLayoutPanel";
      this.ChatLayoutPanel.RowCount = 4;
      this.ChatLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
      this.ChatLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 70F));
      this.ChatLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
      this.ChatLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 30F));
      this.ChatLayoutPanel.Size = new System.Drawing.Size(405, 310);
      this.ChatLayoutPanel.TabIndex = 0;
      // 
      // MessageToSend
      // 
      this.MessageToSend.Dock = System.Windows.Forms.DockStyle.Fill;
      this.MessageToSend.Location = new System.Drawing.Point(3, 238);
      this.MessageToSend.Multiline = true;
      this.MessageToSend.Name = "MessageToSend";
      this.MessageToSend.Size = new System.Drawing.Size(309, 69);
      this.MessageToSend.TabIndex = 0;
      this.MessageToSend.TextChanged += new System.EventHandler(this.HandleMessageToSendTextChanged);
      // 
      // SendMessageButton
      // 
      this.SendMessageButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.SendMessageButton.Location = new System.Drawing.Point(327, 261);
      this.SendMessageButton.Name = "SendMessageButton";
      this.SendMessageButton.Size = new System.Drawing.Size(75, 23);
      this.SendMessageButton.TabIndex = 1;
      this.SendMessageButton.Text = "Send";
      this.SendMessageButton.UseVisualStyleBackColor = true;
      this.SendMessageButton.Click += new System.EventHandler(this.HandleSendMessageButtonClick);
      // 
      // MessageHistoryPanel
      // 
      this.MessageHistoryPanel.AutoScroll = true;
      this.MessageHistoryPanel.BackColor = System.Drawing.Color.White;
      this.ChatLayoutPanel.SetColumnSpan(this.MessageHistoryPanel, 2);
      this.MessageHistoryPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.MessageHistoryPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
      this.MessageHistoryPanel.Location = new System.Drawing.Point(3, 33);
      this.MessageHistoryPanel.Name = "MessageHistoryPanel";
      this.MessageHistoryPanel.Size = new System.Drawing.Size(399, 169);
      this.MessageHistoryPanel.TabIndex = 2;
      this.MessageHistoryPanel.WrapContents = false;
      // 
      // OtherUserStatusLabel
      // 
      this.OtherUserStatusLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.OtherUserStatusLabel.AutoSize = true;
      this.OtherUserStatusLabel.Location = new System.Drawing.Point(3, 8);
      this.OtherUserStatusLabel.Name = "OtherUserStatusLabel";
      this.OtherUserStatusLabel.Size = new System.Drawing.Size(0, 13);
      this.OtherUserStatusLabel.TabIndex = 3;
      // 
      // OtherUserTypingStatusLabel
      // 
      this.OtherUserTypingStatusLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.OtherUserTypingStatusLabel.AutoSize = true;
      this.OtherUserTypingStatusLabel.Location = new System.Drawing.Point(3, 213);
      this.OtherUserTypingStatusLabel.Name = "OtherUserTypingStatusLabel";
      this.OtherUserTypingStatusLabel.Size = new System.Drawing.Size(0, 13);
      this.OtherUserTypingStatusLabel.TabIndex = 4;
      // 
      // ChatGUI
      // 
      this.ClientSize = new System.Drawing.Size(405, 310);
      this.Controls.Add(this.ChatLayoutPanel);
      this.MinimizeBox = false;
      this.Name = "ChatGUI";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Chat";
      this.Activated += new System.EventHandler(this.ChatGUI_Activated);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HandleChatGUIFormClosing);
      this.ChatLayoutPanel.ResumeLayout(false);
      this.ChatLayoutPanel.PerformLayout();
      this.ResumeLayout(false);
    }

    protected override void Dispose( bool disposing )
    {
      // ChatManager's events are static, so without these removals they would keep this form
      // reachable and keep calling its handlers after disposal.
      if (disposing)
      {
        ChatManager.ChatClientConnectionFinishedEvent -= HandleChatClientConnectionFinishedEvent;
        ChatManager.ChatChannelConnectionFinishedEvent -= HandleChatChannelConnectionFinishedEvent;
        ChatManager.MessageHistoryRequestFinishedEvent -= HandleMessageHistoryRequestFinishedEvent;
        ChatManager.SendMessageFinishedEvent -= HandleSendMessageFinishedEvent;
        ChatManager.MessageReceivedEvent -= HandleMessageReceivedEvent;
        ChatManager.StatusReceivedEvent -= HandleStatusReceivedEvent;
        ChatManager.TypingStatusChangedEvent -= HandleTypingStatusChangedEvent;
      }
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion
  }
}
