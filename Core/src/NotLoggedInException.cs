/*
 * Internal serializable exception that only passes its message to Exception.
 */
using System;

namespace Core
{
    [Serializable]
    class NotLoggedInException : Exception
    {
        public NotLoggedInException(string message) : base(message)
        {
        }
    }
}
