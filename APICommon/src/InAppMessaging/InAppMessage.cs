/*
 * Serializable in-app message models. A message carries targeting, expiry and display settings, a
 * content URL and action buttons; a button holds label text and a target; and a read record pairs
 * a message with an action string. Each type has a public parameterless constructor for
 * serializers alongside one that sets every property. Read state is held only in DateDisplayed.
 */
using System;
using System.Collections.Generic;
using APICommon.Common;
namespace APICommon.InAppMessaging
{
    [Serializable]
    public class InAppMessage
    {
        public string MessageID { get; set; }
        public DateTime MessageDate { get; set; }
        public TargetPlatforms TargetPlatform { get; set; }
        public Version TargetVersion { get; set; }
        public ExpirationCriterias ExpirationCriteria { get; set; }
        public DisplayCriterias DisplayCriteria { get; set; }
        public string MessageURL { get; set; }
        public DateTime DateDisplayed { get; set; }
        public List<InAppMessageActionButton> ActionButtons { get; set; }
        public InAppMessage()
        {
        }
        public InAppMessage(
            string messageID,
            DateTime messageDate,
            TargetPlatforms targetPlatform,
            Version targetVersion,
            ExpirationCriterias expirationCriteria,
            DisplayCriterias displayCriteria,
            string messageURL,
            DateTime dateDisplayed,
            List<InAppMessageActionButton> actionButtons)
        {
            MessageID = messageID;
            MessageDate = messageDate;
            TargetPlatform = targetPlatform;
            TargetVersion = targetVersion;
            ExpirationCriteria = expirationCriteria;
            DisplayCriteria = displayCriteria;
            MessageURL = messageURL;
            DateDisplayed = dateDisplayed;
            ActionButtons = actionButtons;
        }
        /// <summary>
        /// Stores local time, which IsRead then counts as read as long as it is later than
        /// ApiUtils.MinimumAllowedDateTime.
        /// </summary>
        public void MarkRead()
        {
            DateDisplayed = DateTime.Now;
        }
        /// <summary>
        /// Read means DateDisplayed is strictly later than ApiUtils.MinimumAllowedDateTime; a
        /// default DateTime, being the smallest value, always counts as unread.
        /// </summary>
        public bool IsRead()
        {
            return DateDisplayed > ApiUtils.MinimumAllowedDateTime;
        }
    }
    [Serializable]
    public class InAppMessageActionButton
    {
        public string Text { get; set; }
        public string Target { get; set; }
        public InAppMessageActionButton()
        {
        }
        public InAppMessageActionButton(string text, string target)
        {
            Text = text;
            Target = target;
        }
    }
    [Serializable]
    public class InAppMessageRead
    {
        public InAppMessage Message { get; set; }
        public string Action { get; set; }
        public InAppMessageRead()
        {
        }
        public InAppMessageRead(InAppMessage message, string action)
        {
            Message = message;
            Action = action;
        }
    }
}
