/*
 * Carries a GeneralInternalError as an ApiException, taking the message from ErrorText and
 * forwarding the status code, ErrorId and Error.
 */
using TxCollector.Common.Errors;
using TxCollector.Common.Errors.Models;
using TxCollector.Desktop.Abstractions.Exceptions.Api.Base;

namespace TxCollector.Desktop.Abstractions.Exceptions.Api
{
	public class RequestEntityTooLargeException : ApiException
	{
		public RequestEntityTooLargeException(int statusCode, GeneralInternalError errorInfo) :
			base(errorInfo.ErrorText, statusCode, errorInfo.ErrorId, errorInfo.Error)
		{
		}
	}
}
