/*
 * Exception for an HTTP response with an abnormal status code, keeping the path, status and
 * response text both in its message and as properties.
 */
using System;
using System.Net;

namespace TA.OS.Abstractions.Exceptions;

public class OSApiNotNormalCodeException : Exception
{
	/// <summary>
	/// The message shows the status both by name and by number, e.g. NotFound/404.
	/// </summary>
	public OSApiNotNormalCodeException(string path, HttpStatusCode httpStatusCode, string responseMessage)
		: base($"При попытке обращения по адресу [{path}] получили статус код отличный от нормального [{httpStatusCode}/{(int)httpStatusCode}]. Ответ при этом был [{responseMessage}]")
	{
		Path = path;
		HttpStatusCode = httpStatusCode;
		ResponseMessage = responseMessage;
	}

	public string Path { get; }
	public HttpStatusCode HttpStatusCode { get; }
	public string ResponseMessage { get; }
}
