/*
 * An exception that carries a message and, optionally, the inner exception that caused it; it is
 * marked serializable.
 */
using System;

namespace Core.SyncLogic
{
    [Serializable]
    public class SyncException : Exception
    {
        public SyncException(string message) : base(message)
        {
        }

        public SyncException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
