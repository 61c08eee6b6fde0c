/*
 * Records a CustomEvent as an Action with code CustomEvent and stores the enum member's name
 * string in Data.
 */
using System;

namespace APICommon.ActionTracking
{
    [Serializable]
    public class ActionCustomEvent : Action
    {
        public ActionCustomEvent() { }
        public ActionCustomEvent(CustomEvent customEvent)
            : base(ActionCode.CustomEvent)
        {
            // ToString gives the member name, so Startup is stored as "Startup" rather than 13.
            Data = customEvent.ToString();
        }

        public ActionCustomEvent(long id, DateTime date, ActionStatus status, CustomEvent customEvent)
            : base(ActionCode.CustomEvent)
        {
            ID = id;
            Date = date;
            Status = status;
            Data = customEvent.ToString();
        }
    }
}
