/*
 * Base exception for the auto-import abstractions, so one catch block for this type also handles
 * every subclass, such as FailedToFoundImportParamsException.
 */
using System;
using System.Runtime.Serialization;

namespace TA.OS.AutoImport.Abstractions.Exceptions
{
    [Serializable]
    public class OSAutoImportBaseException : Exception
    {
        public OSAutoImportBaseException(string message) : base(message)
        {
        }

        public OSAutoImportBaseException(string message, Exception innerException) : base(message, innerException)
        {
        }
        
        /// <summary>
        /// Lets serialized instances be rebuilt; subclass serialization constructors chain to it.
        /// </summary>
        protected OSAutoImportBaseException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }
}
