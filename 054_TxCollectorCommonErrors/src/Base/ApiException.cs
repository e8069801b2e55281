/*
 * Carries an API error's status code, error kind, optional diagnostic number and failing field
 * names on an exception, and gives each instance built with these details a new identifier.
 */
using System;
using System.Collections.Generic;

namespace TxCollector.Common.Errors.Base
{
    public class ApiException: Exception
    {
        public TxCollectorErrors Error { get; private set; }
        public int StatusCode { get; private set; }
        public Guid ErrorId { get; private set; }
        public string DiagnosticNum { get; private set; }
        public List<string> ErrorFields { get; private set; }

        public ApiException(string errorMsg, int statusCode, TxCollectorErrors error, string diagnosticNum = null, List<string> errorFields = null)
            : base(errorMsg)
        {
            Error = error;
            // Each construction draws a new Guid, so two exceptions with identical details still
            // get distinct ids.
            ErrorId = Guid.NewGuid();
            StatusCode = statusCode;
            DiagnosticNum = diagnosticNum;
            ErrorFields = errorFields; 
        }

        /// <summary>
        /// Leaves StatusCode at 0, ErrorId as Guid.Empty and the other properties at their
        /// defaults.
        /// </summary>
        public ApiException(string message) : base(message)
        {
        }

        public ApiException(string message, Exception innerException) : base(message, innerException)
        {
        }

    }
}
