/*
 * Exception type that wraps an underlying cause with a message.
 */
using System;

namespace Core
{
    public class MediaPlayerException : Exception
    {
        /// <summary>
        /// Both arguments pass unchanged to the base Exception constructor.
        /// </summary>
        public MediaPlayerException(string message, Exception innerException) : base(message, innerException) { }
    }
}
