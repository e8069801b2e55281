/*
 * An exception carrying an AdobeReaderInstallErrorType, so handlers can branch on the failure kind
 * without parsing the message.
 */
using System;
using TA.SW.Abstractions.Enums.Adobe;

namespace TA.SW.Abstractions.Exceptions.Adobe
{
    public class AdobeReaderInstallException : Exception
    {
        public AdobeReaderInstallErrorType ErrorType { get; set; }
        public AdobeReaderInstallException(string message, AdobeReaderInstallErrorType errorType) : base(message)
        {
            ErrorType = errorType;
        }
    }
}
