/*
 * Reports a rejected file name by passing status 409 and the InvalidFileName code to ApiException;
 * diagnosticNum is optional.
 */
using TxCollector.Common.Errors.Base;

namespace TxCollector.Common.Errors.Exceptions
{
    public class InvalidFileNameException : ApiException
    {
        public InvalidFileNameException(string message, string diagnosticNum = null)
            : base(message, 409, TxCollectorErrors.InvalidFileName, diagnosticNum)
        {
        }
    }
}
