/*
 * Wraps an InvalidModelInternalError as an ApiException and keeps its Arguments list, but takes
 * the message from the caller rather than from the error.
 */
using System.Collections.Generic;
using TxCollector.Desktop.Abstractions.Exceptions.Api.Base;
using TxCollector.Common.Errors.Models;

namespace TxCollector.Desktop.Abstractions.Exceptions.Api
{
	public class NotNormalParamsException : ApiException
	{
		public NotNormalParamsException(string message, int statusCode, InvalidModelInternalError errorInfo) :
			base(message, statusCode, errorInfo.ErrorId, errorInfo.Error)
		{
			// Exposes the error's Arguments so callers can see which parameters were rejected.
			ErrorArguments = errorInfo.Arguments;
		}

		public IEnumerable<string> ErrorArguments { get; }
	}
}
