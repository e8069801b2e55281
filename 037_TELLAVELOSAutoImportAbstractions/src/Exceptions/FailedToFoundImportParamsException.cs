/*
 * Exception type derived from OSAutoImportBaseException; each constructor only passes a message,
 * an optional inner exception, or serialization data on to the base.
 */
using System;
using System.Runtime.Serialization;

namespace TA.OS.AutoImport.Abstractions.Exceptions
{
    [Serializable]
    public class FailedToFoundImportParamsException : OSAutoImportBaseException
    {
        public FailedToFoundImportParamsException(string message) : base(message)
        {
        }

        public FailedToFoundImportParamsException(string message, Exception innerException) : base(message, innerException)
        {
        }
        
        /// <summary>
        /// Lets the runtime rebuild a serialized instance of this [Serializable] type.
        /// </summary>
        protected FailedToFoundImportParamsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
