/*
 * Extends the general error body with a list of argument messages.
 */
using System.Collections.Generic;

namespace TxCollector.Common.Errors.Models
{
    public class InvalidModelInternalError : GeneralInternalError
    {
        public List<string> Arguments { get; set; }
    }
}
