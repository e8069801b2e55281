/*
 * An exception for a failed download, with an optional inner exception that keeps the underlying
 * error.
 */
using System;

namespace TA.SW.Abstractions.Exceptions.Crypto
{
    public class DownloadException : Exception
    {
        public DownloadException(string message) : base(message)
        {
        }

        public DownloadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
