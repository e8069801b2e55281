/*
 * Reports an incomplete chunk upload by passing status 409 and the NotAllChunkUpload code to
 * ApiException.
 */
using TxCollector.Common.Errors.Base;

namespace TxCollector.Common.Errors.Exceptions
{
    public class NotAllChunkUploadException : ApiException
    {
        public NotAllChunkUploadException(string message, string diagnosticNum = null)
            : base(message, 409, TxCollectorErrors.NotAllChunkUpload, diagnosticNum)
        {
        }
    }
}
