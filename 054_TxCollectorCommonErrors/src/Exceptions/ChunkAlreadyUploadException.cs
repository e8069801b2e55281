/*
 * Signals a chunk that was already uploaded by passing status 409 and the ChunkAlreadyUpload code
 * to ApiException.
 */
using TxCollector.Common.Errors.Base;

namespace TxCollector.Common.Errors.Exceptions
{
    public class ChunkAlreadyUploadException : ApiException
    {
        public ChunkAlreadyUploadException(string message, string diagnosticNum = null)
            : base(message, 409, TxCollectorErrors.ChunkAlreadyUpload, diagnosticNum)
        {
        }
    }
}
