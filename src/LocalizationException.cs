/*
 * Exception types for the localization code. The serialization constructors let them be rebuilt by
 * runtime serialization. FontConfiguration throws LocalizationNotInitializedException when used
 * before Initialize outside design time, and when initialization ends with no language at all.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Evvonex.Localization
{
    [Serializable]
    public class LocalizationException : System.ApplicationException
    {
        public LocalizationException() { }
        public LocalizationException(string message) : base(message) { }
        public LocalizationException(string message, System.Exception inner) : base(message, inner) { }

        /// <summary>
        /// Used by runtime serialization to rebuild the exception from SerializationInfo.
        /// </summary>
        protected LocalizationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class LocalizationNotInitializedException : LocalizationException
    {
        public LocalizationNotInitializedException() { }
        public LocalizationNotInitializedException(string message) : base(message) { }
        public LocalizationNotInitializedException(string message, System.Exception inner) : base(message, inner) { }

        protected LocalizationNotInitializedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
