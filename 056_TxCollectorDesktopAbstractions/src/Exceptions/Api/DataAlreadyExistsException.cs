/*
 * Adapts a GeneralInternalError to ApiException by forwarding ErrorText as the message, together
 * with the status code, ErrorId and Error.
 */
using TxCollector.Common.Errors;
using TxCollector.Common.Errors.Models;
using TxCollector.Desktop.Abstractions.Exceptions.Api.Base;

namespace TxCollector.Desktop.Abstractions.Exceptions.Api
{
	public class DataAlreadyExistsException : ApiException
	{
		public DataAlreadyExistsException(int statusCode, GeneralInternalError errorInfo) :
			base(errorInfo.ErrorText, statusCode, errorInfo.ErrorId, errorInfo.Error)
		{
		}
	}
}
