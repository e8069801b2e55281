/*
 * Reports a file name clash by passing status 409 and the FileNameConflict code to ApiException;
 * diagnosticNum is optional.
 */
using TxCollector.Common.Errors.Base;

namespace TxCollector.Common.Errors.Exceptions
{
    public class FileNameConflictException : ApiException
    {
        public FileNameConflictException(string message, string diagnosticNum = null)
            : base(message, 409, TxCollectorErrors.FileNameConflict, diagnosticNum)
        {
        }
    }
}
