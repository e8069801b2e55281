/*
 * Builds an ApiException from a GeneralInternalError and a status code, taking the message from
 * ErrorText and forwarding ErrorId and Error.
 */
using TxCollector.Common.Errors;
using TxCollector.Common.Errors.Models;
using TxCollector.Desktop.Abstractions.Exceptions.Api.Base;

namespace TxCollector.Desktop.Abstractions.Exceptions.Api
{
	public class FileNameConflictException : ApiException
	{
		public FileNameConflictException(int statusCode, GeneralInternalError errorInfo) :
			base(errorInfo.ErrorText, statusCode, errorInfo.ErrorId, errorInfo.Error)
		{
		}
	}
}
