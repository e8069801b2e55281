using System;
using System.Net;
using System.Net.Http;

namespace TA.SW.Abstractions.Exceptions;

/// <summary>
/// The download address lies outside the allowed download prefix.
/// </summary>
public class InvalidJalmevoUriException : Exception
{
}

/// <summary>
/// An HTTP answer without a success status; the status travels with it.
/// </summary>
public class StatusedHttpRequestException : HttpRequestException
{
    public StatusedHttpRequestException(string message, HttpStatusCode statusCode) : base(message, null, statusCode)
    {
    }
}
