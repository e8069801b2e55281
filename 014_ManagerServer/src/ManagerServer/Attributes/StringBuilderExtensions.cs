/*
 * Writes HTML tags straight into a StringBuilder. Each extension method opens a tag and returns an
 * HtmlElement, and disposing that element writes the matching close tag. Nested using blocks
 * therefore produce nested elements, closed in the order they are disposed.
 */
using System.Text;

namespace ManagerServer.Attributes;

internal static class StringBuilderExtensions
{
    public static HtmlElement Div(this StringBuilder sb, string? @class = null) => new (sb, "div", @class);

    public static HtmlElement Span(this StringBuilder sb, string? @class = null) => new(sb, "span", @class);

    public static HtmlElement Summary(this StringBuilder sb, string? @class = null) => new(sb, "summary", @class);

    public static HtmlElement Details(this StringBuilder sb, string? @class = null) => new(sb, "details", @class);

    public sealed class HtmlElement : IDisposable
    {
        StringBuilder sb;
        string name;

        public HtmlElement(StringBuilder sb, string name, string? @class = null)
        {
            this.sb = sb;
            this.name = name;

            sb.Append($"<{name}");

            // Every details element is written already open, and a null or whitespace class adds
            // no class attribute.
            if (name == "details")
                sb.Append(" open");
            
            if (!string.IsNullOrWhiteSpace(@class))
                sb.Append($" class=\"{@class}\"");

            sb.Append(">");
        }

        public void Dispose()
        {
            sb.Append($"</{name}>");
        }
    }
}
