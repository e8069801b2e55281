/*
 * Reports mismatched file sizes by forwarding status 409 and the NotEqualSizesOfFile code to
 * ApiException; diagnosticNum is optional.
 */
using TxCollector.Common.Errors.Base;

namespace TxCollector.Common.Errors.Exceptions
{
    public class NotEqualSizesOfFileException : ApiException
    {
        public NotEqualSizesOfFileException(string message, string diagnosticNum = null)
            : base(message, 409, TxCollectorErrors.NotEqualSizesOfFile, diagnosticNum)
        {
        }
    }
}
