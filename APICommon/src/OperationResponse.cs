/*
 * Carries a server result as a success flag, a message and an error code.
 */
using System;

namespace APICommon
{
    /// <summary>
    /// Outcome of a server operation; Message carries the server's text or returned data.
    /// </summary>
    [Serializable]
    public class OperationResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public OperationResponseError ErrorCode { get; set; }

        /// <summary>
        /// The default reads as failure with NotInitialised, so a response never filled in is not
        /// taken as success.
        /// </summary>
        public OperationResponse()
            : this(false, "", OperationResponseError.NotInitialised)
        {
        }

        public OperationResponse(bool success, string message, OperationResponseError errorCode)
        {
            Success = success;
            Message = message;
            ErrorCode = errorCode;
        }

        public override string ToString()
        {
            // Text for the log.
            return string.Format("Success[{0}] ErrorCode[{1}] Message[{2}]", Success, ErrorCode, Message);
        }
    }
}
