using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using AspNet = Microsoft.AspNetCore.Http;

namespace HttpFramework
{
    /// <summary>The ASP.NET Core response as every member passes it on.</summary>
    public abstract class ResponseBase : AspNet.HttpResponse
    {
        protected readonly AspNet.HttpResponse Inner;

        protected ResponseBase(AspNet.HttpResponse inner) { Inner = inner; }

        public override HttpContext HttpContext => Inner.HttpContext;
        public override int StatusCode { get => Inner.StatusCode; set => Inner.StatusCode = value; }
        public override IHeaderDictionary Headers => Inner.Headers;
        public override Stream Body { get => Inner.Body; set => Inner.Body = value; }
        public override long? ContentLength { get => Inner.ContentLength; set => Inner.ContentLength = value; }
        public override string ContentType { get => Inner.ContentType; set => Inner.ContentType = value; }
        public override IResponseCookies Cookies => Inner.Cookies;
        public override bool HasStarted => Inner.HasStarted;
        public override void OnStarting(Func<object, Task> callback, object state) => Inner.OnStarting(callback, state);
        public override void OnCompleted(Func<object, Task> callback, object state) => Inner.OnCompleted(callback, state);
        public override void Redirect(string location, bool permanent) => Inner.Redirect(location, permanent);
        public override System.IO.Pipelines.PipeWriter BodyWriter => Inner.BodyWriter;
        public override Task StartAsync(System.Threading.CancellationToken cancellationToken = default) => Inner.StartAsync(cancellationToken);
        public override Task CompleteAsync() => Inner.CompleteAsync();
        public override void RegisterForDispose(IDisposable disposable) => Inner.RegisterForDispose(disposable);
        public override void RegisterForDisposeAsync(IAsyncDisposable disposable) => Inner.RegisterForDisposeAsync(disposable);
    }

    /// <summary>
    /// The response a handler writes: HTML written through the handler is kept in Output until the
    /// handler is done (or flushes); cookies and redirects also take the forms the older pages use.
    /// </summary>
    public sealed class HttpResponse : ResponseBase
    {
        public HttpResponse(AspNet.HttpResponse inner) : base(inner) { }

        public readonly StringBuilder Output = new StringBuilder();

        /// <summary>Bytes a handler writes (a file), sent when the handler is done.</summary>
        public readonly MemoryStream OutputStream = new MemoryStream();

        /// <summary>Adds text to what the response sends (the older pages write errors this way).</summary>
        public void Write(string text) => Output.Append(text);

        public new CookieWriter Cookies => new CookieWriter(Inner.Cookies);

        public string RedirectLocation
        {
            get => Inner.Headers.Location;
            set => Inner.Redirect(value);
        }

        /// <summary>Sends what was written so far.</summary>
        public async Task FlushOutput()
        {
            if (OutputStream.Length > 0)
            {
                await Inner.Body.WriteAsync(OutputStream.ToArray());
                OutputStream.SetLength(0);
            }
            if (Output.Length == 0)
                return;
            if (!Inner.HasStarted && string.IsNullOrEmpty(Inner.ContentType))
                Inner.ContentType = "text/html; charset=utf-8";
            var bytes = Encoding.UTF8.GetBytes(Output.ToString());
            Output.Clear();
            await Inner.Body.WriteAsync(bytes, 0, bytes.Length);
        }

        public sealed class CookieWriter
        {
            readonly IResponseCookies cookies;

            internal CookieWriter(IResponseCookies cookies) { this.cookies = cookies; }

            public void Add(Cookie cookie) =>
                cookies.Append(cookie.Name, cookie.Value, new CookieOptions
                {
                    Expires = cookie.Expires == DateTime.MinValue ? null : cookie.Expires,
                    HttpOnly = cookie.HttpOnly,
                    Path = string.IsNullOrEmpty(cookie.Path) ? "/" : cookie.Path,
                });
        }
    }
}
