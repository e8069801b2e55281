/*
 * Reports status 404 with the DiagNumNotFound code; unlike the sibling exceptions, the diagnostic
 * number must be passed explicitly.
 */
using TxCollector.Common.Errors.Base;

namespace TxCollector.Common.Errors.Exceptions
{
    public class DiagNumNotFoundException : ApiException
    {
        public DiagNumNotFoundException(string message, string diagnosticNum)
            : base(message, 404, TxCollectorErrors.DiagNumNotFound, diagnosticNum)
        {
        }
    }
}
