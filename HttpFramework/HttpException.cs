using System;

namespace HttpFramework
{
    /// <summary>Ends a request with the given status code and message.</summary>
    public class HttpException : Exception
    {
        public readonly int StatusCode;

        public HttpException(int statusCode, string message = null) : base(message) { StatusCode = statusCode; }
    }

    /// <summary>Ends a request with a response already prepared (status, content type, body).</summary>
    public class HttpResponseException : HttpException
    {
        public readonly string ContentType;
        public readonly string Content;

        public HttpResponseException(int statusCode, string content = null, string contentType = "text/plain") : base(statusCode, content)
        {
            Content = content;
            ContentType = contentType;
        }
    }
}
