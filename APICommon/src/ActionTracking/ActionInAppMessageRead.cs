/*
 * Records that an in-app message was read. The InAppMessage goes into the inherited Data and the
 * response text into ActionTaken, and XmlInclude lets XmlSerializer handle the InAppMessage held
 * behind Data.
 */
using APICommon.InAppMessaging;
using System;
using System.Xml.Serialization;

namespace APICommon.ActionTracking
{
    [Serializable]
    [XmlInclude(typeof(InAppMessage))]
    public class ActionInAppMessageRead : Action
    {
        /// <summary>
        /// This value sits beside Data rather than inside it, and ActionTrackingHelper reads
        /// InAppMessageRead data only as an InAppMessage.
        /// </summary>
        public string ActionTaken { get; set; }

        public ActionInAppMessageRead() { }
        public ActionInAppMessageRead(InAppMessage message, string actionTaken)
            : base(ActionCode.InAppMessageRead)
        {
            Data = message;
            ActionTaken = actionTaken;
        }

        public ActionInAppMessageRead(long id, DateTime date, ActionStatus status, InAppMessage message, string actionTaken)
            : base(ActionCode.InAppMessageRead)
        {
            ID = id;
            Date = date;
            Status = status;
            Data = message;
            ActionTaken = actionTaken;
        }
    }
}
