/*
 * Reports an unknown upload file id with status 404 and the UploadFileIdNotFound code;
 * diagnosticNum is optional.
 */
using TxCollector.Common.Errors.Base;

namespace TxCollector.Common.Errors.Exceptions
{
    public class UploadFileIdNotFoundException : ApiException
    {
        public UploadFileIdNotFoundException(string message, string diagnosticNum = null)
            : base(message, 404, TxCollectorErrors.UploadFileIdNotFound, diagnosticNum)
        {
        }
    }
}
