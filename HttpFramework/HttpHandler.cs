using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Manager;

namespace HttpFramework
{
    /// <summary>
    /// Base of every page: answers at the path Routes gives its class, takes its public fields from
    /// the query string, and writes HTML from code (HttpHandler.Html.cs). Pages override
    /// Get/Post (or GetAsync/PostAsync for pages that await).
    /// </summary>
    public abstract partial class HttpHandler
    {
        static readonly ConcurrentDictionary<Guid, string> referrers = new ConcurrentDictionary<Guid, string>();

        /// <summary>Copies the public fields (but the key) one object shares by name and type with another: a template and its transaction.</summary>
        protected static void Copy(object source, object target)
        {
            foreach (var field in source.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(x => x.Name != "Key"))
                if (target.GetType().GetField(field.Name) is FieldInfo to && to.FieldType.IsAssignableFrom(field.FieldType))
                    to.SetValue(target, field.GetValue(source));
        }
        static readonly ObjectStore defaultObjects = new ObjectStore();

        readonly StringBuilder output = new StringBuilder();

        public HttpApplication Application { get; set; }
        public HttpRequest Request { get; set; }
        public HttpResponse Response { get; set; }
        public ObjectStore Objects => Application?.Objects ?? defaultObjects;

        /// <summary>The business the page works in.</summary>
        public Guid? FileID;
        /// <summary>The object the page shows or edits.</summary>
        public Guid? Key;
        /// <summary>The page to return to (see ToReferrer).</summary>
        public Guid? Referrer;

        public virtual void Get() { }

        public virtual void Post() => throw new HttpException(405);

        public virtual void Put() => throw new HttpException(405);

        public virtual void Delete() => throw new HttpException(405);

        public virtual Task GetAsync()
        {
            Get();
            return Task.CompletedTask;
        }

        public virtual Task PostAsync()
        {
            Post();
            return Task.CompletedTask;
        }

        public virtual Task ProcessRequest()
        {
            switch (Request.Method)
            {
                case "GET":
                case "HEAD":
                    return GetAsync();
                case "POST":
                    return PostAsync();
                case "PUT":
                    Put();
                    return Task.CompletedTask;
                case "DELETE":
                    Delete();
                    return Task.CompletedTask;
                default:
                    throw new HttpException(405);
            }
        }

        public void Write(string text)
        {
            (Response != null ? Response.Output : output).Append(text);
        }

        public void Write(object o) => Write(o?.ToString());

        /// <summary>Sends what was written so far.</summary>
        public Task Flush() => Response != null ? Response.FlushOutput() : Task.CompletedTask;

        /// <summary>Takes what was written so far as text (for a handler rendered inside another page).</summary>
        public string FlushToString()
        {
            var buffer = Response != null ? Response.Output : output;
            var text = buffer.ToString();
            buffer.Clear();
            return text;
        }

        /// <summary>The path of this page with its non-empty public fields as the query string.</summary>
        public string ToUrl()
        {
            var query = new List<string>();
            var seen = new HashSet<string>();
            for (var type = GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (!seen.Add(field.Name))
                        continue;
                    var text = ToQueryValue(field.GetValue(this));
                    if (text != null)
                        query.Add(Uri.EscapeDataString(field.Name) + "=" + Uri.EscapeDataString(text));
                }
            }
            var path = Routes.GetPath(GetType());
            return query.Count == 0 ? path : path + "?" + string.Join("&", query);
        }

        /// <summary>The same, leading back to the page whose address are these UTF-8 bytes.</summary>
        public string ToUrl(byte[] referrer)
        {
            if (referrer == null)
                return ToUrl();
            var saved = Referrer;
            Referrer = Guid.NewGuid();
            referrers[Referrer.Value] = Encoding.UTF8.GetString(referrer);
            try
            {
                return ToUrl();
            }
            finally
            {
                Referrer = saved;
            }
        }

        static string ToQueryValue(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case string s:
                    return s;
                case byte[] bytes:
                    return bytes.Length == 0 ? null : Serialization.BytesToUrlString(bytes);
                case bool b:
                    return b ? "true" : null;
                case Guid g:
                    return g == Guid.Empty ? null : g.ToString();
                case DateTime d:
                    return d == default ? null : d.ToString("yyyy-MM-dd");
                case Enum e:
                    return e.ToString();
                case IFormattable f:
                    return f.ToString(null, System.Globalization.CultureInfo.InvariantCulture);
                case Array a:
                    return a.Length == 0 ? null : string.Join(",", a.Cast<object>().Select(ToQueryValue));
                default:
                    return null;
            }
        }

        /// <summary>A key for the current page's address, so a page it links to can come back here.</summary>
        public Guid ToReferrer()
        {
            var key = Guid.NewGuid();
            referrers[key] = Request != null ? Request.Path + Request.QueryString.ToString() : ToUrl();
            return key;
        }

        public static string UrlFromGuid(Guid key) => referrers.TryGetValue(key, out var url) ? url : null;
    }
}
