/*
 * Converts a GeneralInternalError into an ApiException, using ErrorText as the message and passing
 * the status code, ErrorId and Error.
 */
using TxCollector.Common.Errors;
using TxCollector.Common.Errors.Models;
using TxCollector.Desktop.Abstractions.Exceptions.Api.Base;

namespace TxCollector.Desktop.Abstractions.Exceptions.Api
{
	public class UploadFileIdNotFoundException : ApiException
	{
		public UploadFileIdNotFoundException(int statusCode, GeneralInternalError errorInfo) :
			base(errorInfo.ErrorText, statusCode, errorInfo.ErrorId, errorInfo.Error)
		{
		}
	}
}
