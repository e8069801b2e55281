/*
 * Reports an oversized request with status 413 and the RequestEntityToLarge code; diagnosticNum
 * defaults to null.
 */
using TxCollector.Common.Errors.Base;

namespace TxCollector.Common.Errors.Exceptions
{
    public class RequestEntityTooLargeException : ApiException
    {
        public RequestEntityTooLargeException(string message, string diagnosticNum = null)
            : base(message, 413, TxCollectorErrors.RequestEntityToLarge, diagnosticNum)
        {
        }
    }
}
