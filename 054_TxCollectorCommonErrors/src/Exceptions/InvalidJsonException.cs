/*
 * Reports malformed JSON with status 400 rather than 409, plus the InvalidJson code; diagnosticNum
 * defaults to null.
 */
using TxCollector.Common.Errors.Base;

namespace TxCollector.Common.Errors.Exceptions
{
    public class InvalidJsonException : ApiException
    {
        public InvalidJsonException(string message, string diagnosticNum = null)
            : base(message, 400, TxCollectorErrors.InvalidJson, diagnosticNum)
        {
        }
    }
}
