using System;
using System.Reflection;
using System.Threading.Tasks;
using Manager;
using Microsoft.AspNetCore.Http;

namespace HttpFramework
{
    /// <summary>
    /// The running application: which edition it is, its object store, and the handler classes
    /// (of one assembly) that answer its paths.
    /// </summary>
    public class HttpApplication
    {
        public Edition Edition = Edition.Current;
        public bool Whitelabel;
        public bool NoSubscription;
        /// <summary>Set while the server refuses new work because it is overloaded.</summary>
        public bool Overload;
        public readonly ObjectStore Objects = new ObjectStore();
        public readonly Assembly Handlers;
        /// <summary>Whether a page, its query read, may answer (the program's sign-in and permissions): false when it
        /// answered itself (a redirect); an HttpException refuses it.</summary>
        public Func<HttpHandler, bool> Authorize = page => true;

        public HttpApplication(Assembly handlers) { Handlers = handlers; }

        /// <summary>Answers one request with the handler its path names (404 when none).</summary>
        public async Task ProcessRequest(HttpContext context)
        {
            var type = Routes.Find(Handlers, context.Request.Path);
            if (type == null)
            {
                context.Response.StatusCode = 404;
                return;
            }
            var handler = (HttpHandler)Activator.CreateInstance(type);
            handler.Application = this;
            handler.Request = new HttpRequest(context.Request);
            handler.Response = new HttpResponse(context.Response);
            try
            {
                foreach (var pair in context.Request.Query)
                    Serialization.SetMember(handler, pair.Key, pair.Value, System.Globalization.CultureInfo.InvariantCulture);
                if (Authorize(handler))
                    await handler.ProcessRequest();
                await handler.Response.FlushOutput();
            }
            catch (HttpException e) when (!context.Response.HasStarted)
            {
                context.Response.StatusCode = e.StatusCode;
                if (e is HttpResponseException r && r.Content != null)
                {
                    context.Response.ContentType = r.ContentType;
                    await context.Response.WriteAsync(r.Content);
                }
            }
        }
    }
}
