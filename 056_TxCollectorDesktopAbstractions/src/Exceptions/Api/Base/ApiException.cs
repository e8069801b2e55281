using System;
using TxCollector.Common.Errors;

namespace TxCollector.Desktop.Abstractions.Exceptions.Api.Base
{
	/// <summary>
	/// Error answered by the TxCollector API: the message, id and code come from its error body.
	/// </summary>
	public class ApiException : Exception
	{
		public ApiException(string message, int statusCode, Guid errorId, TxCollectorErrors error) : base(message)
		{
			StatusCode = statusCode;
			ErrorId = errorId;
			Error = error;
		}

		public int StatusCode { get; }

		public Guid ErrorId { get; }

		public TxCollectorErrors Error { get; }
	}
}
