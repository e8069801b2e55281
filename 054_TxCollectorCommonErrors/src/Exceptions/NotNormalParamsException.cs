/*
 * Hands a list of parameter errors to ApiException with status 400, the NotNormalParamets code and
 * a null diagnostic number.
 */
using System.Collections.Generic;
using TxCollector.Common.Errors.Base;

namespace TxCollector.Common.Errors.Exceptions
{
    public class NotNormalParamsException : ApiException
    {
        public NotNormalParamsException(string message, List<string> errors)
            : base(message, 400, TxCollectorErrors.NotNormalParamets, null, errors)
        {
        }
    }
}
