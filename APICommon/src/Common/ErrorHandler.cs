using System;
using log4net;

namespace APICommon.Common
{
    /// <summary>
    /// ErrorHandling under the name used across the program, plus an instance form that writes to
    /// a given log.
    /// </summary>
    public class ErrorHandler
    {
        private readonly ILog _logWriter;

        public ErrorHandler(ILog logWriter)
        {
            _logWriter = logWriter;
        }

        /// <summary>
        /// Writes the exception to this handler's log as an error.
        /// </summary>
        public void CaptureExceptionInfo(Exception exception, string message)
        {
            _logWriter.Error(ExtractExceptionInfo(exception, message));
        }

        public static string ExtractExceptionInfo(Exception exception, bool includeStackTrace)
        {
            return ErrorHandling.ExtractExceptionInfo(exception, includeStackTrace);
        }

        public static string ExtractExceptionInfo(Exception exception, string message = "", bool includeStackTrace = true)
        {
            return ErrorHandling.ExtractExceptionInfo(exception, message, includeStackTrace);
        }
    }
}
