/*
 * Keeps a static, in-memory queue of in-app messages for the running platform, loaded from and
 * written back through the data access manager. SetupManager must run first: it fixes the platform
 * from the environment's identifier and loads the stored queue. QueueMessages adds incoming
 * messages that fit this platform and code version, and GetMessage hands out the first one whose
 * display rule is met. The two Mark methods mark a message read, record the action, then drop read
 * one-time messages. The _queueChanged flag links these steps, so the queue is saved only after
 * something has set it.
 */
using System;
using System.Collections.Generic;
using Core.ActionTracking;

namespace Core.InAppMessaging
{
    internal static class InAppMessageManager
    {
        /// <summary>
        /// Shared by every caller for the life of the process; its order is the order GetMessage
        /// searches in.
        /// </summary>
        private static readonly List<APICommon.InAppMessaging.InAppMessage> MessageQueue = new List<APICommon.InAppMessaging.InAppMessage>();
        private static APICommon.InAppMessaging.TargetPlatforms _platform;
        private static DataAccessManager _dataAccessManager;
        private static ApplicationLogic _appLogic;

        /// <summary>
        /// Set by any change to the queue and cleared only by a save or by setup; CleanupQueue and
        /// SaveQueue do nothing while it is false.
        /// </summary>
        private static bool _queueChanged;

        /// <summary>
        /// The application logic and data access manager are stored before the platform check, so
        /// an unknown identifier throws after they are set but before any stored queue is loaded.
        /// </summary>
        public static void SetupManager(ApplicationLogic appLogic, DataAccessManager dataAccessManager)
        {
            _appLogic = appLogic;
            _dataAccessManager = dataAccessManager;

            switch (appLogic.EnvironmentSettings.PlatformIdentifier)
            {
                case "WIN":
                    _platform = APICommon.InAppMessaging.TargetPlatforms.WindowsDesktop;
                    break;
                case "MAC":
                    _platform = APICommon.InAppMessaging.TargetPlatforms.MacDesktop;
                    break;
                case "MAC-AppStore":
                    _platform = APICommon.InAppMessaging.TargetPlatforms.AppStoreMacDesktop;
                    break;
                case "iOS":
                    _platform = APICommon.InAppMessaging.TargetPlatforms.iOS;
                    break;
                case "ADMIN":
                    _platform = APICommon.InAppMessaging.TargetPlatforms.InternalAdmin;
                    break;
                default:
                    throw new Exception(string.Format("Unknown PlatformIdentifier [{0}]", appLogic.EnvironmentSettings.PlatformIdentifier));
            }

            // Appends rather than replaces, so the loaded items join whatever the queue already
            // holds; clearing the flag afterwards keeps this load from triggering a save.
            MessageQueue.AddRange(_dataAccessManager.LoadInAppMessageQueue());
            _queueChanged = false;
        }

        /// <summary>
        /// Every queued message with a matching ID is marked and logged, not just the first; if
        /// none matches, the flag is untouched and CleanupQueue neither removes nor saves.
        /// </summary>
        public static void MarkMessageRead(string messageID)
        {
            foreach(APICommon.InAppMessaging.InAppMessage i in MessageQueue)
            {
                if (i.MessageID.Equals(messageID))
                {
                    i.MarkRead();
                    _queueChanged = true;
                    ActionManager.SaveInAppMessageReadAction(i);
                }
            }

            CleanupQueue();
        }

        /// <summary>
        /// Same flow as MarkMessageRead, except that the logged action also carries the caller's
        /// actionTaken text.
        /// </summary>
        public static void MarkMessageActionTaken(string messageID, string actionTaken)
        {
            foreach(APICommon.InAppMessaging.InAppMessage i in MessageQueue)
            {
                if (i.MessageID.Equals(messageID))
                {
                    i.MarkRead();
                    _queueChanged = true;
                    ActionManager.SaveInAppMessageActionTaken(i, actionTaken);
                }
            }

            CleanupQueue();
        }

        private static void CleanupQueue()
        {
            // Remove items from the list which have been displayed and are supposed to expire after one time of use
            if (_queueChanged)
            {
                // Removals are collected first and applied after the scan, since removing from a
                // List while enumerating it with foreach throws.
                List<APICommon.InAppMessaging.InAppMessage> itemsToRemove = new List<APICommon.InAppMessaging.InAppMessage>();
                foreach(APICommon.InAppMessaging.InAppMessage i in MessageQueue)
                {
                    if (i.ExpirationCriteria.Equals(APICommon.InAppMessaging.ExpirationCriterias.Read) && i.DateDisplayed > DateTime.MinValue)
                    {
                        itemsToRemove.Add(i);
                    }
                }

                foreach(APICommon.InAppMessaging.InAppMessage i in itemsToRemove)
                {
                    MessageQueue.Remove(i);
                }

                // Saves even when nothing was removed, since the flag already shows that a marked
                // message changed.
                SaveQueue();
            }
        }

        private static void SaveQueue()
        {
            if (_queueChanged)
            {
                _dataAccessManager.SaveInAppMessageQueue(MessageQueue);
                _queueChanged = false;
            }
        }

        /// <summary>
        /// The flag is set before filtering, so the queue is saved even if every incoming message
        /// is skipped. Duplicates are detected with List.Contains, which relies on the message
        /// type's Equals.
        /// </summary>
        public static void QueueMessages(List<APICommon.InAppMessaging.InAppMessage> messages)
        {
            _queueChanged = true;

            foreach (APICommon.InAppMessaging.InAppMessage message in messages)
            {
                if (!MessageQueue.Contains(message))
                {
                    if (MessageTargettedForThisPlatform(message) && MessageTargettedForThisVersion(message))
                    {
                        MessageQueue.Add(message);
                    }
                }
            }

            SaveQueue();
        }

        private static bool MessageTargettedForThisPlatform(APICommon.InAppMessaging.InAppMessage message)
        {
            if (message.TargetPlatform.Equals(APICommon.InAppMessaging.TargetPlatforms.All))
            {
                return true;
            }

            // Desktop also matches WindowsDesktop, so desktop messages reach both Mac builds and Windows,
            // but never iOS or ADMIN.
            if (message.TargetPlatform.Equals(APICommon.InAppMessaging.TargetPlatforms.Desktop))
            {
                if (_platform.Equals(APICommon.InAppMessaging.TargetPlatforms.MacDesktop) 
                        || _platform.Equals(APICommon.InAppMessaging.TargetPlatforms.AppStoreMacDesktop) 
                        || _platform.Equals(APICommon.InAppMessaging.TargetPlatforms.WindowsDesktop))
                {
                    return true;
                }
            }

            if (message.TargetPlatform.Equals(_platform))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A null target version matches any build; otherwise the message is kept only when its
        /// target is at or below the running code version, so a message aimed at a newer version
        /// than this build is dropped.
        /// </summary>
        private static bool MessageTargettedForThisVersion(APICommon.InAppMessaging.InAppMessage message)
        {
            if (message.TargetVersion == null)
            {
                return true;
            }

            return message.TargetVersion <= ApplicationLogic.GetCodeVersion();
        }

        /// <summary>
        /// Returns the first message in queue order that should display, or null when none does; it
        /// changes nothing, so the same message keeps being returned until it is marked.
        /// </summary>
        public static APICommon.InAppMessaging.InAppMessage GetMessage()
        {
            foreach(APICommon.InAppMessaging.InAppMessage i in MessageQueue)
            {
                if (MessageShouldBeDisplayed(i))
                {
                    return i;
                }
            }

            return null;
        }

        /// <summary>
        /// Read messages never display. An unread Scheduled message shows once its MessageDate is
        /// at or before local now. After15Times needs a remote profile: with NoOfTimesUsed at 14 it
        /// stays hidden, and at 15 it shows; with no profile it stays hidden. Any other display
        /// criterion yields false.
        /// </summary>
        private static bool MessageShouldBeDisplayed(APICommon.InAppMessaging.InAppMessage message)
        {
            if (!message.IsRead())
            {
                switch (message.DisplayCriteria)
                {
                    case APICommon.InAppMessaging.DisplayCriterias.Immediate:
                        return true;

                    case APICommon.InAppMessaging.DisplayCriterias.Scheduled:
                        if (message.MessageDate <= DateTime.Now)
                        {
                            return true;
                        }

                        break;

                    case APICommon.InAppMessaging.DisplayCriterias.After15Times:
                        if (_appLogic.RemoteAppProfile != null)
                        {
                            if (_appLogic.RemoteAppProfile.NoOfTimesUsed >= 15)
                            {
                                return true;
                            }
                        }

                        break;
                }
            }

            return false;
        }
    }
}
