/*
 * Carries one action for an application instance, together with its date, code, status and untyped
 * payload. XmlInclude lists the payload types that XmlSerializer may meet behind the object-typed
 * Data.
 */
using APICommon.Common;
using APICommon.InAppMessaging;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace APICommon.ActionTracking
{
    [Serializable]
    [XmlInclude(typeof(DLL_Track))]
    [XmlInclude(typeof(List<DLL_Track>))]
    [XmlInclude(typeof(InAppMessage))]
    public class RemoteAction
    {
        public string ApplicationInstanceID { get; set; }
        public DateTime Date { get; set; }
        public ActionCode Code { get; set; }
        public ActionStatus Status { get; set; }
        /// <summary>
        /// The runtime type should match Code, for example List&lt;DLL_Track&gt; for
        /// AddToSollavanCart.
        /// </summary>
        public object Data { get; set; }

        public RemoteAction() { }
        public RemoteAction(string applicationInstanceId, DateTime date, ActionCode code, ActionStatus status, object data)
        {
            ApplicationInstanceID = applicationInstanceId;
            Date = date;
            Code = code;
            Status = status;
            Data = data;
        }
    }
}
