using System.Net;
using HttpFramework;

namespace ManagerServer.Extensions
{
    /// <summary>Text a user typed (a report's footer) as HTML: encoded, its line breaks as br tags.</summary>
    public static class HtmlSanitizer
    {
        public static string ReplaceNewLineWithBrTag(string text) =>
            WebUtility.HtmlEncode(text ?? "").Replace("\r\n", "\n").Replace("\n", "<br />");
    }

    /// <summary>The buttons beside a report's title: print the sheet in the browser.</summary>
    public static class PrintEmailButtons
    {
        public static void WritePrintEmailButtons(this HttpHandler httpHandler, string title)
        {
            using (httpHandler.Button(@class: "btn btn-sm btn-default", style: "font-weight: bold", title: title, attributes: new[] { System.Tuple.Create("onclick", "window.print()") }))
                httpHandler.Write(Globalization.Strings.Print);
        }
    }
}
