/*
 * Reports a size mismatch in the result file by forwarding status 409 and the
 * ResultFileSizeNotEqual code to ApiException.
 */
using TxCollector.Common.Errors.Base;

namespace TxCollector.Common.Errors.Exceptions
{
    public class ResultFileSizeNotEqualException : ApiException
    {
        public ResultFileSizeNotEqualException(string message, string diagnosticNum = null)
            : base(message, 409, TxCollectorErrors.ResultFileSizeNotEqual, diagnosticNum)
        {
        }
    }
}
