/*
 * Raised when more chunks arrive than needed; it forwards status 409 and the ChunkMoreThanRequired
 * code to ApiException.
 */
using TxCollector.Common.Errors.Base;

namespace TxCollector.Common.Errors.Exceptions
{
    public class ChunkMoreThanRequiredException : ApiException
    {
        public ChunkMoreThanRequiredException(string message, string diagnosticNum = null)
            : base(message, 409, TxCollectorErrors.ChunkMoreThanRequired, diagnosticNum)
        {
        }
    }
}
