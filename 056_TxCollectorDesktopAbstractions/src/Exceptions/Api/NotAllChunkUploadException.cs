/*
 * Turns a GeneralInternalError and status code into an ApiException whose message is ErrorText,
 * also forwarding ErrorId and Error.
 */
using TxCollector.Common.Errors;
using TxCollector.Common.Errors.Models;
using TxCollector.Desktop.Abstractions.Exceptions.Api.Base;

namespace TxCollector.Desktop.Abstractions.Exceptions.Api
{
	public class NotAllChunkUploadException : ApiException
	{
		public NotAllChunkUploadException(int statusCode, GeneralInternalError errorInfo) :
			base(errorInfo.ErrorText, statusCode, errorInfo.ErrorId, errorInfo.Error)
		{
		}
	}
}
