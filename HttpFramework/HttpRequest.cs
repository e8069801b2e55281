using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using AspNet = Microsoft.AspNetCore.Http;

namespace HttpFramework
{
    /// <summary>The ASP.NET Core request as every member passes it on.</summary>
    public abstract class RequestBase : AspNet.HttpRequest
    {
        protected readonly AspNet.HttpRequest Inner;

        protected RequestBase(AspNet.HttpRequest inner) { Inner = inner; }

        public override HttpContext HttpContext => Inner.HttpContext;
        public override string Method { get => Inner.Method; set => Inner.Method = value; }
        public override string Scheme { get => Inner.Scheme; set => Inner.Scheme = value; }
        public override bool IsHttps { get => Inner.IsHttps; set => Inner.IsHttps = value; }
        public override HostString Host { get => Inner.Host; set => Inner.Host = value; }
        public override PathString PathBase { get => Inner.PathBase; set => Inner.PathBase = value; }
        public override PathString Path { get => Inner.Path; set => Inner.Path = value; }
        public override QueryString QueryString { get => Inner.QueryString; set => Inner.QueryString = value; }
        public override IQueryCollection Query { get => Inner.Query; set => Inner.Query = value; }
        public override string Protocol { get => Inner.Protocol; set => Inner.Protocol = value; }
        public override IHeaderDictionary Headers => Inner.Headers;
        public override IRequestCookieCollection Cookies { get => Inner.Cookies; set => Inner.Cookies = value; }
        public override long? ContentLength { get => Inner.ContentLength; set => Inner.ContentLength = value; }
        public override string ContentType { get => Inner.ContentType; set => Inner.ContentType = value; }
        public override Stream Body { get => Inner.Body; set => Inner.Body = value; }
        public override bool HasFormContentType => Inner.HasFormContentType;
        public override IFormCollection Form { get => Inner.HasFormContentType ? Inner.Form : FormCollection.Empty; set => Inner.Form = value; }
        public override System.IO.Pipelines.PipeReader BodyReader => Inner.BodyReader;
        public override Microsoft.AspNetCore.Routing.RouteValueDictionary RouteValues { get => Inner.RouteValues; set => Inner.RouteValues = value; }
        public override Task<IFormCollection> ReadFormAsync(CancellationToken cancellationToken = default) => Inner.ReadFormAsync(cancellationToken);
    }

    /// <summary>The request a handler reads: ASP.NET Core's, with the cookies, files and URL in the forms the older pages read them.</summary>
    public sealed class HttpRequest : RequestBase
    {
        public HttpRequest(AspNet.HttpRequest inner) : base(inner) { }

        public new CookieReader Cookies => new CookieReader(Inner.Cookies);

        public Uri Url => new Uri(Inner.Scheme + "://" + Inner.Host + Inner.PathBase + Inner.Path + Inner.QueryString);

        public System.Collections.Generic.List<PostedFile> Files => HasFormContentType ? Form.Files.Select(x => new PostedFile(x)).ToList() : new System.Collections.Generic.List<PostedFile>();

        public sealed class CookieReader
        {
            readonly IRequestCookieCollection cookies;

            internal CookieReader(IRequestCookieCollection cookies) { this.cookies = cookies; }

            public Cookie this[string name] => cookies.TryGetValue(name, out var value) ? new Cookie(name, value) : null;
        }

        public sealed class PostedFile
        {
            public PostedFile(IFormFile file)
            {
                FileName = file.FileName;
                ContentType = file.ContentType;
                using (var ms = new MemoryStream())
                {
                    file.CopyTo(ms);
                    Content = ms.ToArray();
                }
            }

            public string FileName { get; }
            public string ContentType { get; }
            public byte[] Content { get; }
        }
    }
}
