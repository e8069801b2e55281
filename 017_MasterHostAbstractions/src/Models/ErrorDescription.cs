/*
 * Error payload pairing an ErrorType with a title and details; it is filled by the constructor,
 * and its properties stay settable for serialization.
 */
using MasterHost.Abstractions.Enums;
using System.Text.Json.Serialization;

namespace MasterHost.Abstractions.Models
{
	public class ErrorDescription
	{
		[JsonConverter(typeof(JsonStringEnumMemberConverter))]
		public ErrorType Error { get; set; }
		public string Title { get; set; }
		public string ErrorInfo { get; set; }

		public ErrorDescription(ErrorType error, string title, string errorInfo)
		{
			Error = error;
			Title = title;
			ErrorInfo = errorInfo;
		}
	}
}
