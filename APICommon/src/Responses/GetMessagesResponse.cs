/*
 * Operation response that also carries in-app messages; XmlInclude registers the message and
 * button list types for XML serialization. The parameterless constructor starts with an empty
 * list, and the other uses the caller's list as given.
 */
using System;
using System.Collections.Generic;
using APICommon.InAppMessaging;
using System.Xml.Serialization;
namespace APICommon.Responses
{
    [XmlInclude(typeof(List<InAppMessage>)), XmlInclude(typeof(List<InAppMessageActionButton>))]
    public class GetMessagesResponse : OperationResponse
    {
        public List<InAppMessage> Messages { get; set; }
        public GetMessagesResponse()
        {
            Messages = new List<InAppMessage>();
        }
        public GetMessagesResponse(bool success, String message, OperationResponseError errorCode, List<InAppMessage> messages) : base(success, message, errorCode)
        {
            Messages = messages;
        }
    }
}
