/*
 * Reports a rejected bind by passing status 409 and the InvalidBind code to ApiException;
 * diagnosticNum defaults to null.
 */
using TxCollector.Common.Errors.Base;

namespace TxCollector.Common.Errors.Exceptions
{
    public class InvalidBindException : ApiException
    {
        public InvalidBindException(string message, string diagnosticNum = null)
            : base(message, 409, TxCollectorErrors.InvalidBind, diagnosticNum)
        {
        }
    }
}
