/*
 * Wraps a GeneralInternalError as an ApiException, passing its ErrorText as the message, the HTTP
 * status code, and its ErrorId and Error values.
 */
using TxCollector.Common.Errors;
using TxCollector.Common.Errors.Models;
using TxCollector.Desktop.Abstractions.Exceptions.Api.Base;

namespace TxCollector.Desktop.Abstractions.Exceptions.Api
{
	public class ChunkAlreadyUploadException : ApiException
	{
		public ChunkAlreadyUploadException(int statusCode, GeneralInternalError errorInfo) :
			base(errorInfo.ErrorText, statusCode, errorInfo.ErrorId, errorInfo.Error)
		{
		}
	}
}
