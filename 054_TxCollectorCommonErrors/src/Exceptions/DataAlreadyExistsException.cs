/*
 * Reports data that already exists by handing status 409 and the DataAlreadyExists code to
 * ApiException.
 */
using TxCollector.Common.Errors.Base;

namespace TxCollector.Common.Errors.Exceptions
{
    public class DataAlreadyExistsException : ApiException
    {
        public DataAlreadyExistsException(string message, string diagnosticNum = null)
            : base(message, 409, TxCollectorErrors.DataAlreadyExists, diagnosticNum)
        {
        }
    }
}
