/*
 * Internal serializable exception that only passes its message to Exception.
 */
using System;

namespace Core
{
    [Serializable]
    class LoginExpiredException : Exception
    {
        public LoginExpiredException(string message) : base(message)
        {
        }
    }
}
