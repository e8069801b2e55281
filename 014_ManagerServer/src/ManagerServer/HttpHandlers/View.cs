/*
 * Serves a standalone, printable page for one business object. The query string holds this same
 * class encoded as URL-safe protobuf, and decoding it supplies Business, Key and Language. After
 * the language is set and the object is found, reflection picks the view class built for the
 * object's runtime type. The page wraps that view's HTML with Bootstrap and Font Awesome styling.
 * Any failed step writes the same "Invalid parameter" text and ends the request.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Manager;
using ManagerServer.Globalization;
using ProtoBuf;

namespace ManagerServer.HttpHandlers;

/// <summary>
/// The public fields double as the encoded request payload, so tags 1 to 3 must stay stable or
/// links that were already encoded will no longer decode.
/// </summary>
[ProtoContract]
internal sealed class View : HttpHandler
{
	[ProtoMember(1)]
	public String Business;
	[ProtoMember(2)]
	public Guid Key;
	[ProtoMember(3)]
	public String Language;

	public override Task GetAsync()
	{
		var query = this.Request.QueryString.ToString();
		// An empty or whitespace-only query string gives no payload to decode.
		if (string.IsNullOrWhiteSpace(query))
		{
			this.Write("Invalid parameter");
			return Task.CompletedTask;
		}
		// Substring(1) skips the first character of the query text before the rest is converted
		// back to bytes.
		using (var stream = new MemoryStream(HttpFramework.Serialization.UrlStringToBytes(query.Substring(1))))
		{
			try
			{
				// A separate instance is deserialized and its three fields are copied onto this
				// handler. Malformed bytes raise ProtoException, which ends the request.
				var requestObject = ProtoBuf.Serializer.Deserialize<ManagerServer.HttpHandlers.View>(stream);
				this.Business = requestObject.Business;
				this.Key = requestObject.Key;
				this.Language = requestObject.Language;
			}
			catch (ProtoException)
			{
				this.Write("Invalid parameter");
				return Task.CompletedTask;
			}
		}
		// The language is set before any rendering, so Strings, the font lookup and the
		// right-to-left checks below all use it.
		Languages.SetLanguage(this.Language);
		if (!ApplicationData.Exists(this.Business))
		{
			this.Write("Invalid parameter");
			return Task.CompletedTask;
		}
		var o = ApplicationData.Get(this.Business).SingleOrDefault(this.Key);
		// A null result is treated as an unknown key.
		if (o == null)
		{
			this.Write("Invalid parameter");
			return Task.CompletedTask;
		}
		// Matching is by exact base type: for an object of runtime type T, only a class deriving
		// directly from View<T> qualifies. If two classes qualify, SingleOrDefault throws.
		Type type = Assembly.GetExecutingAssembly().GetTypes().SingleOrDefault<Type>(x => x.BaseType == typeof(HttpHandlers.Businesses.Business.View<>).MakeGenericType(o.GetType()));
		if (type == null)
		{
			this.Write("Invalid parameter");
			return Task.CompletedTask;
		}
		var view = Activator.CreateInstance(type) as HttpHandlers.Businesses.Business.BaseView;
		// The business name is passed as UTF-8 bytes, the form that business handlers decode
		// FileID from.
		view.FileID = Encoding.UTF8.GetBytes(this.Business);
		view.Key = this.Key;
		using (var x = base.Html(null, null, Languages.IsRightToLeft() ? "rtl" : null, null))
		{
			using (base.Head())
			{
				this.Write("<meta charset=\"utf-8\" />");
				this.Title("Customer Portal");
				this.Link("shortcut icon", "image/x-icon", "favicon.ico");
				if (Languages.IsRightToLeft())
					this.Link("stylesheet", "text/css", "/resources/bootstrap5/css/bootstrap-rtl.css?" + typeof(Template).Assembly.GetName().Version.ToString());
				else
					this.Link("stylesheet", "text/css", "/resources/bootstrap5/css/bootstrap.css?" + typeof(Template).Assembly.GetName().Version.ToString());
				this.Link("stylesheet", "text/css", "/resources/fontawesome/css/fontawesome.css?" + typeof(Template).Assembly.GetName().Version.ToString());
				this.Link("stylesheet", "text/css", "/resources/fontawesome/css/solid.css?" + typeof(Template).Assembly.GetName().Version.ToString());
			}
			var style = "padding: 20px";
			// If the current language has no configured font family, a Helvetica/Arial stack is
			// used instead.
			var fontFamily = FontFamilies.GetFontFamily(Strings.CurrentLanguage.Value);
			if (!string.IsNullOrWhiteSpace(fontFamily))
				style += "; font-family: " + fontFamily;
			else
				style += "; font-family: 'Helvetica Neue', Helvetica, Arial, sans-serif";
			using (base.Body(style, null))
			{
				using (base.Style())
				{
					this.Write(@".text-right { text-align: right }");
					this.Write(@".border-start { border-color: #000 !important }");
					this.Write(@".border-end { border-color: #000 !important }");
					this.Write(@"table { width: 100% }");
					this.Write(@"table td { vertical-align: top }");
					// When printing, .d-print-reset strips the framing borders, padding and
					// shadows, leaving only the view content.
					this.Write(@"@media print { .d-print-reset { border: none !important; padding: 0px !important; margin: 0px !important; box-shadow: none !important; min-width: none !important; background-color: none !important } }");
				}
				// This title bar holds the print button, and d-print-none leaves it out of printed
				// output.
				using (base.Div(null, null, null, null, null, null, "rounded-top p-3 border fw-bold d-print-none", "background-color: #f5f5f5; box-shadow: inset 1px 1px 0px #fff; border-color: #ddd; color: #ccc; text-shadow: 1px 1px 0 #FFFFFF; font-size: .875rem", null))
				{
					this.Write(view.GetTitle());
					using (base.A("javascript:window.print()", null, null, "btn btn-light border bg-white btn-sm ms-3 fw-bold"))
						this.Write(Strings.Print);
				}
				using (base.Div(null, null, null, null, null, null, "p-4 d-print-reset", "background-color: #f5f5f5; box-shadow: inset 0 1px 1px rgba(0, 0, 0, 0.05); border: 1px solid #ddd; border-top: none", null))
				{
					using (base.Div(null, null, null, null, null, null, "bg-white p-4 d-print-reset", "box-shadow: 0 1px 3px rgba(0, 0, 0, 0.1); border: 1px solid #ddd; width: 800px; font-size: .75rem", null))
					{
						// The view renders on its own, and its output, taken with FlushToString,
						// is written into the 800px-wide card.
						view.GetHtml();
						this.Write(view.FlushToString());
					}
				}
			}
		}
		return Task.CompletedTask;
	}
}
