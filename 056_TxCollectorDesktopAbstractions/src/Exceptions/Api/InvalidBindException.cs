/*
 * Maps a GeneralInternalError onto ApiException, taking the message from ErrorText and passing the
 * status code, ErrorId and Error through.
 */
using TxCollector.Common.Errors;
using TxCollector.Common.Errors.Models;
using TxCollector.Desktop.Abstractions.Exceptions.Api.Base;

namespace TxCollector.Desktop.Abstractions.Exceptions.Api
{
	public class InvalidBindException : ApiException
	{
		public InvalidBindException(int statusCode, GeneralInternalError errorInfo) :
			base(errorInfo.ErrorText, statusCode, errorInfo.ErrorId, errorInfo.Error)
		{
		}
	}
}
