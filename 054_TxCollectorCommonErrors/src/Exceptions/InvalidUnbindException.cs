/*
 * Reports a rejected unbind by passing status 409 and the InvalidUnbind code to ApiException;
 * diagnosticNum is optional.
 */
using TxCollector.Common.Errors.Base;

namespace TxCollector.Common.Errors.Exceptions
{
    public class InvalidUnbindException : ApiException
    {
        public InvalidUnbindException(string message, string diagnosticNum = null)
            : base(message, 409, TxCollectorErrors.InvalidUnbind, diagnosticNum)
        {
        }
    }
}
