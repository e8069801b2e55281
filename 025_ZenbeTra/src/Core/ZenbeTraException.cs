using System;

namespace ZenbeTra.Core
{
    /// <summary>
    /// Base ZenbeTra exception
    /// </summary>
    public abstract class ZenbeTraException : Exception
    {
        /// <summary>
        /// Message will be shown to end-user with /u, which means error is a user fault
        /// </summary>
        public abstract string UserFriendlyMessage { get; }

        /// <summary>
        /// The class is abstract, so these constructors serve only derived types, which also supply
        /// UserFriendlyMessage apart from Message.
        /// </summary>
        public ZenbeTraException(
            string message) : base(message)
        {
        }

        public ZenbeTraException(
            string message,
            Exception innerException
        ) : base(message, innerException)
        {
        }
    }
}
