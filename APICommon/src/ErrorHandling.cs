using System;
using System.Text;

namespace APICommon
{
    /// <summary>
    /// Turns an exception, with its inner exceptions, into one line of text for the log.
    /// </summary>
    public static class ErrorHandling
    {
        public static string ExtractExceptionInfo(this Exception exception, bool includeStackTrace)
        {
            return ExtractExceptionInfo(exception, "", includeStackTrace);
        }

        /// <summary>
        /// Gives the message, then type and message of the exception and of each inner exception,
        /// then the stack trace when asked for.
        /// </summary>
        public static string ExtractExceptionInfo(this Exception exception, string message = "", bool includeStackTrace = true)
        {
            var info = new StringBuilder();
            if (!string.IsNullOrEmpty(message))
            {
                info.Append(message).Append(' ');
            }

            for (Exception current = exception; current != null; current = current.InnerException)
            {
                info.AppendFormat("{0}[{1}] Message[{2}]", current == exception ? "Exception" : " InnerException",
                    current.GetType().FullName, current.Message);
            }

            if (includeStackTrace)
            {
                info.AppendFormat(" StackTrace[{0}]", exception.StackTrace);
            }

            return info.ToString();
        }
    }
}
