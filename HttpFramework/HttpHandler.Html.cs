using System;
using System.Linq;
using System.Net;
using System.Text;
using HttpFramework.Html;

namespace HttpFramework.Html
{
    /// <summary>An open tag; disposing it writes the closing tag.</summary>
    public sealed class Element : IDisposable
    {
        readonly HttpHandler handler;
        readonly string tag;

        internal Element(HttpHandler handler, string tag)
        {
            this.handler = handler;
            this.tag = tag;
        }

        string close = "";

        public void Dispose() => handler.Write(close + "</" + tag + ">");

        /// <summary>Shows the element's content only while the knockout condition holds (written after its opening tag): a virtual `ko if` around it.</summary>
        public Element DataCondition(string condition)
        {
            handler.Write("<!-- ko if: " + condition + " -->");
            close = "<!-- /ko -->";
            return this;
        }

        /// <summary>Writes the element's content (markup, like the page's Write) and closes it: Label().Write("Name").</summary>
        public void Write(string content)
        {
            handler.Write(content);
            Dispose();
        }

        internal HttpHandler Handler => handler;

        // The element-level writers (t.Tr(), r.Td(), d.InputText(…)): the same tags, written by the page.
        public Element Tr(string style = null) => handler.Tr(style: style);

        public Element Td(string style = null) => handler.Td(style: style);

        public void InputText(string className = null, string style = null, bool? readOnly = null, string value = null, string placeHolder = null, string dataBind = null) =>
            handler.InputText(className: className, style: style, @readonly: readOnly, value: value, placeHolder: placeHolder, dataBind: dataBind);

        /// <summary>An option of the optgroup (group.Option(value: …, label: …)): label is its text.</summary>
        public void Option(string value = null, string label = null) => handler.Option(value: value, innerText: label ?? "");
    }

    /// <summary>A tag's attributes, chained as the newer pages write them: Div(H.Class("panel").Style("margin: 0")).</summary>
    public static class H
    {
        public static Attributes Class(string value) => new Attributes().Class(value);

        public static Attributes Style(string value) => new Attributes().Style(value);

        public sealed class Attributes
        {
            internal string ClassName, StyleText, ValueText;

            public Attributes Class(string value) { ClassName = value; return this; }

            public Attributes Style(string value) { StyleText = value; return this; }

            public Attributes Value(string value) { ValueText = value; return this; }
        }
    }

    /// <summary>A select some pages hold to write its options (select.Option(value: …, text: …)).</summary>
    public sealed class Select : IDisposable
    {
        readonly Element e;
        Select(Element e) { this.e = e; }
        public void Dispose() => e.Dispose();
        public static implicit operator Select(Element e) => new Select(e);
        public void Option(string value = null, string text = null, bool? selected = null) => e.Handler.Option(value: value, text: text ?? "", selected: selected);
    }

    /// <summary>The method a form is sent by.</summary>
    public enum Method { Get, Post }

    /// <summary>A tag already closed when it was written.</summary>
    public sealed class Closed : IDisposable { public static readonly Closed Instance = new Closed(); public void Dispose() { } }

    // The typed tags some pages declare (using (Div div = Div(...))): each closes as its Element.
    public sealed class Div : IDisposable { readonly Element e; Div(Element e) { this.e = e; } public void Dispose() => e.Dispose(); public static implicit operator Div(Element e) => new Div(e); }
    public sealed class Table : IDisposable { readonly Element e; Table(Element e) { this.e = e; } public void Dispose() => e.Dispose(); public static implicit operator Table(Element e) => new Table(e); }
    public sealed class Tr : IDisposable { readonly Element e; Tr(Element e) { this.e = e; } public void Dispose() => e.Dispose(); public static implicit operator Tr(Element e) => new Tr(e); }
    public sealed class Td : IDisposable { readonly Element e; Td(Element e) { this.e = e; } public void Dispose() => e.Dispose(); public static implicit operator Td(Element e) => new Td(e); }
    public sealed class Form : IDisposable { readonly Element e; Form(Element e) { this.e = e; } public void Dispose() => e.Dispose(); public static implicit operator Form(Element e) => new Form(e); }
    public sealed class Label : IDisposable { readonly Element e; Label(Element e) { this.e = e; } public void Dispose() => e.Dispose(); public static implicit operator Label(Element e) => new Label(e); }
    public sealed class Span : IDisposable { readonly Element e; Span(Element e) { this.e = e; } public void Dispose() => e.Dispose(); public static implicit operator Span(Element e) => new Span(e); }
}

namespace HttpFramework
{
    /// <summary>
    /// The HTML writers of a page. Each opens its tag at once and closes it when disposed, so pages
    /// nest them with using blocks. The pages were written against two orders of parameters and
    /// several spellings of the same attribute (class, cssClass, class_, …): every spelling is
    /// accepted and the first one given is written.
    /// </summary>
    public abstract partial class HttpHandler
    {
        protected static string Pick(params string[] values) => values.FirstOrDefault(x => x != null);

        /// <summary>The style of a field kept on one line (the supplier statements form's select).</summary>
        protected const string WrapNoWrap = "white-space: nowrap";

        /// <summary>The settings a select2 field reads (placeholder, width, autocomplete, an option's currency), written as data- attributes.</summary>
        static Tuple<string, string>[] Data(Tuple<string, string>[] attributes) => attributes?.Select(x => x == null ? null : Tuple.Create("data-" + x.Item1, x.Item2)).ToArray();

        static string Attributes(string id, string @class, string style, string title, string dataBind, Tuple<string, string>[] attributes, (string, object)[] more)
        {
            var sb = new StringBuilder();
            void Add(string name, object value)
            {
                if (value == null || value is false)
                    return;
                sb.Append(' ').Append(name);
                if (value is true)
                    return;
                sb.Append("=\"").Append(WebUtility.HtmlEncode(value.ToString())).Append('"');
            }
            Add("id", id);
            Add("class", @class);
            Add("style", style);
            Add("title", title);
            Add("data-bind", dataBind);
            foreach (var (name, value) in more)
                Add(name, value);
            foreach (var a in attributes ?? new Tuple<string, string>[0])
                if (a != null)
                    Add(a.Item1, a.Item2);
            return sb.ToString();
        }

        /// <summary>Writes the opening tag and returns what closes it.</summary>
        public Element Open(string tag, string id, string @class, string style, string title, string dataBind, Tuple<string, string>[] attributes, params (string, object)[] more)
        {
            Write("<" + tag + Attributes(id, @class, style, title, dataBind, attributes, more) + ">");
            return new Element(this, tag);
        }

        void Void(string tag, string id, string @class, string style, string title, string dataBind, Tuple<string, string>[] attributes, params (string, object)[] more)
        {
            Write("<" + tag + Attributes(id, @class, style, title, dataBind, attributes, more) + " />");
        }

        void Input(string type, string id, string @class, string name, string style, string value, bool? disabled, string placeholder, string dataBind, bool? autofocus, int? tabIndex, Tuple<string, string>[] attributes, params (string, object)[] more)
        {
            // The settings pages pass the knockout binding as the name (`name: "textInput: Name"`): it is the data-bind.
            if (dataBind == null && name != null && name.Contains(": "))
                (dataBind, name) = (name, null);
            Void("input", id, @class, style, null, dataBind, attributes, new (string, object)[] { ("type", type), ("name", name), ("value", value), ("disabled", disabled), ("placeholder", placeholder), ("autofocus", autofocus), ("tabindex", tabIndex) }.Concat(more).ToArray());
        }

        public Element Html(string id = null, string @class = null, string dir = null, string lang = null)
        {
            Write("<!DOCTYPE html>");
            return Open("html", id, @class, null, null, null, null, ("dir", dir), ("lang", lang));
        }

        public Element Head() => Open("head", null, null, null, null, null, null);

        public Element Body(string style = null, string @class = null, string id = null) => Open("body", id, @class, style, null, null, null);

        /// <summary>The page title, written as markup like Write (the strings may hold character references).</summary>
        public void Title(string text)
        {
            using (Open("title", null, null, null, null, null, null))
                Write(text ?? "");
        }

        public Element Style() => Open("style", null, null, null, null, null, null);

        public void Link(string rel, string type, string href) => Void("link", null, null, null, null, null, null, ("rel", rel), ("type", type), ("href", href));

        public void LinkStylesheet(string href) => Link("stylesheet", "text/css", href);

        /// <summary>A script block to write into.</summary>
        public Element Script() => Open("script", null, null, null, null, null, null);

        /// <summary>A script loaded from src (written whole; the pages that dispose it close nothing more).</summary>
        public IDisposable Script(string src)
        {
            using (Open("script", null, null, null, null, null, null, ("src", src)))
            {
            }
            return HttpFramework.Html.Closed.Instance;
        }

        /// <summary>A script loaded from src with its data- attributes (the card checkout button).</summary>
        public void Script(string src, string @class, Tuple<string, string>[] data)
        {
            using (Open("script", null, @class, null, null, null, data?.Select(x => Tuple.Create("data-" + x.Item1, x.Item2)).ToArray(), ("src", src)))
            {
            }
        }

        public void Br() => Write("<br />");

        public void Hr(string style = null, string @class = null) => Void("hr", null, @class, style, null, null, null);

        public Element PrimaryLink(string url) => Open("a", null, "inline-block rounded px-4 py-2 font-bold text-white bg-blue-600 hover:bg-blue-700", null, null, null, null, ("href", url));

        public Element SuccessLink(string url) => Open("a", null, "inline-block rounded px-4 py-2 font-bold text-white bg-green-600 hover:bg-green-700", null, null, null, null, ("href", url));

        public Element DefaultLink(string url) => Open("a", null, "inline-block rounded px-4 py-2 font-bold border border-neutral-300 bg-white hover:bg-neutral-100", null, null, null, null, ("href", url));

        public Element PrimaryButton(string name = null, string value = null, string type = "submit") => Open("button", null, "inline-block rounded px-4 py-2 font-bold text-white bg-blue-600 hover:bg-blue-700", null, null, null, null, ("type", type), ("name", name), ("value", value));

        /// <summary>A white bordered panel (the newer pages' card).</summary>
        public Element Panel(string @class = null, string style = null) => Open("div", null, ("bg-white border border-neutral-300 shadow rounded " + @class).Trim(), style, null, null, null);

        /// <summary>A plain button; positions: id, class, style, name, title, value, onclick, data-bind, type.</summary>
        public void InputButton(string id = null, string @class = null, string style = null, string name = null, string title = null, string value = null, string onclick = null, string dataBind = null, string type = null) =>
            Input(type ?? "button", id, @class, name, style, value, null, null, dataBind, null, null, title == null ? null : new[] { Tuple.Create("title", title) }, ("onclick", onclick));

        /// <summary>The newer pages' text box: name, placeholder, autofocus, value, style, disabled.</summary>
        public void InputText2(string name, string placeholder = null, bool autofocus = false, string value = null, string style = null, bool disabled = false) =>
            Input("text", null, "w-full rounded border border-neutral-300 px-3 py-2", name, style, value, disabled, placeholder, null, autofocus, null, null);

        /// <summary>The newer pages' text area: name, class, style, read-only.</summary>
        public Element Textarea2(string name, string @class = null, string style = null, bool IsReadOnly = false) =>
            Open("textarea", null, @class, style, null, null, null, ("name", name), ("readonly", IsReadOnly));

        public Element Span(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("span", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element P(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("p", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element H1(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("h1", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element H2(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("h2", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element H3(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("h3", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element H4(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("h4", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element H5(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("h5", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element Ul(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("ul", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element Ol(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("ol", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element Li(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("li", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element THead(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("thead", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element TBody(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("tbody", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element TFoot(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("tfoot", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element Nav(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("nav", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element Small(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("small", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element Strong(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("strong", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element B(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("b", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        /// <summary>An icon: the element written whole (the pages write it as a statement).</summary>
        public void I(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            Open("i", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes).Dispose();
        }

        public Element U(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("u", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element Pre(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("pre", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element Code(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("code", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element Button(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("button", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element Section(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("section", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element Header(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("header", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element Footer(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("footer", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element Main(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("main", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element Dl(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("dl", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element Dt(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("dt", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element Dd(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("dd", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element Blockquote(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("blockquote", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element Fieldset(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("fieldset", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element Legend(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("legend", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element Caption(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("caption", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        /// <summary>Positions 1-5 are the older pages' order (id, class, style, data-bind, title); the newer pages pass nine, with the class 7th and the style 8th.</summary>
        /// <summary>Every page that gives a div one argument gives its class (`Div("form-group")`), not its id.</summary>
        public Element Div(string @class) => Div(null, @class);

        public Element Div(string id = null, string @class = null, string style = null, string dataBind = null, string title = null, string role = null, string class7 = null, string style8 = null, string dir = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("div", id, Pick(@class, class7, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style8, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element Table(string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("table", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element Label(string id = null, string @class = null, string style = null, string @for = null, string title = null, string dataBind = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("label", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes);
        }

        public Element Tr(string id = null, string @class = null, string style = null, string title = null, string[] classes2 = null, string cssClass = null, string class_ = null, string Class = null, string style_ = null, string Style = null, string bind = null, string dataBind = null, string data_bind = null)
        {
            return Open("tr", id, Pick(@class, cssClass, class_, Class, classes2 == null || classes2.Length == 0 ? null : string.Join(" ", classes2)), Pick(style, style_, Style), title, Pick(dataBind, bind, data_bind), null);
        }

        public Element Td(string id = null, string @class = null, string style = null, string title = null, int? colspan = null, int? rowspan = null, int? ColSpan = null, int? colspan_ = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, string dataBind = null, Tuple<string, string>[] attributes = null)
        {
            return Open("td", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes, ("colspan", colspan ?? ColSpan ?? colspan_), ("rowspan", rowspan));
        }

        public Element Th(string id = null, string @class = null, string style = null, string title = null, int? colspan = null, int? rowspan = null, int? ColSpan = null, int? colspan_ = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, string dataBind = null, Tuple<string, string>[] attributes = null)
        {
            return Open("th", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes, ("colspan", colspan ?? ColSpan ?? colspan_), ("rowspan", rowspan));
        }

        /// <summary>A link; the 17 positions are href, id, class, style, title, data-bind, onclick, rel, target, then unused ones.</summary>
        public Element A(string href = null, string id = null, string @class = null, string style = null, string title = null, string dataBind = null, string onclick = null, string rel = null, string target = null, string p10 = null, string p11 = null, string p12 = null, string p13 = null, string p14 = null, string p15 = null, string p16 = null, string p17 = null, string url = null, string download = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attributes = null)
        {
            return Open("a", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes, ("href", href ?? url), ("onclick", onclick), ("rel", rel), ("target", target), ("download", download));
        }

        public void Img(string src = null, string style = null, string alt = null, string id = null, string @class = null, string title = null, string width = null, string height = null, string url = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, string dataBind = null)
        {
            Void("img", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), title, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), null, ("src", src ?? url), ("alt", alt), ("width", width), ("height", height));
        }

        /// <summary>A form; positions: action, id, method, enctype, target, name, class, role, style, onsubmit.</summary>
        public Element Form(string action = null, string id = null, string method = null, string enctype = null, string target = null, string name = null, string @class = null, string role = null, string style = null, string onsubmit = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, string dataBind = null, Tuple<string, string>[] attributes = null, string Method = null, string mode = null, string validate = null, string accept = null)
        {
            return Open("form", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), null, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), attributes, ("action", action), ("method", method ?? Method ?? mode ?? "POST"), ("enctype", enctype), ("target", target), ("name", name), ("role", role), ("onsubmit", onsubmit), ("validate", validate), ("accept", accept));
        }

        public Element PostForm(string action = null, string id = null, string enctype = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, string style = null, string @class = null, string dataBind = null)
        {
            return Form(action, id, "POST", enctype, @class: Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), style: Pick(style, style_, Style, styles), dataBind: Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes));
        }

        /// <summary>A text box; positions: id, class, name, style, width (px), value, disabled, placeholder, data-bind, maxlength, autofocus, then unused ones.</summary>
        public void InputText(string id = null, string @class = null, string name = null, string style = null, int? width = null, string value = null, bool? disabled = null, string placeholder = null, string dataBind = null, string maxlength = null, bool? autofocus = null, string p12 = null, string p13 = null, string p14 = null, string p15 = null, string p16 = null, int? tabIndex = null, bool? @readonly = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, Tuple<string, string>[] attribs = null, string Name = null, string Value = null, string Placeholder = null, string placeHolder = null, int? tabindex = null, bool? required = null, string attributes = null)
        {
            dataBind = dataBind ?? attributes;
            name = name ?? Name;
            value = value ?? Value;
            placeholder = placeholder ?? Placeholder ?? placeHolder;
            tabIndex = tabIndex ?? tabindex;
            Input("text", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), name, Pick(style, style_, Style, styles) is string st && width != null ? "width: " + width + "px; " + st : width != null ? "width: " + width + "px" : Pick(style, style_, Style, styles), value, disabled, placeholder, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), autofocus, tabIndex, attribs, ("maxlength", maxlength), ("readonly", @readonly), ("required", required));
        }

        /// <summary>The billing pages' order: id, class, data-bind, style, name, value, autofocus, placeholder, maxlength, title, disabled, attributes.
        /// All twelve are given, or the first five (as the billing pages give them): with defaults it won over the
        /// first order's positional calls, writing their data-bind (ninth) as the maxlength.</summary>
        public void InputText(string id, string @class, string dataBind, string style, string name, string value, bool autofocus, string placeholder, string maxlength, string title, bool disabled, Tuple<string, string>[] attributes)
        {
            Input("text", id, @class, name, style, value, disabled, placeholder, dataBind, autofocus, null, attributes, ("maxlength", maxlength), ("title", title));
        }

        public void InputText(string id, string @class, string dataBind, string style, string name) => InputText(id, @class, dataBind, style, name, null, false, null, null, null, false, null);

        /// <summary>The same, to the placeholder (the uncategorized receipts' search box).</summary>
        public void InputText(string id, string @class, string dataBind, string style, string name, string value, bool autofocus, string placeholder) => InputText(id, @class, dataBind, style, name, value, autofocus, placeholder, null, null, false, null);

        /// <summary>The newer pages' short form: id, name, value, autofocus.</summary>
        public void InputText(string id, string name, string value, bool autofocus)
        {
            Input("text", id, null, name, null, value, null, null, null, autofocus, null, null);
        }

        public void InputPassword(string id = null, string @class = null, string name = null, string style = null, string value = null, string placeholder = null, int? tabIndex = null, bool? autofocus = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, string dataBind = null)
        {
            Input("password", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), name, Pick(style, style_, Style, styles), value, null, placeholder, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), autofocus, tabIndex, null);
        }

        public void InputHidden(string id = null, string name = null, string value = null, string style = null, string dataBind = null, Tuple<string, string>[] attribs = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, string Name = null, string Value = null)
        {
            Input("hidden", id, Pick(cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), name ?? Name, Pick(style, style_, Style, styles), value ?? Value, null, null, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), null, null, Data(attribs));
        }

        /// <summary>A submit button; positions: id, class, style, name, title, value.</summary>
        public void InputSubmit(string id = null, string @class = null, string style = null, string name = null, string title = null, string value = null, string text = null, int? tabIndex = null, bool? disabled = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, string dataBind = null, string Value = null, int? tabindex = null, int? width = null, string onclick = null)
        {
            var st = Pick(style, style_, Style, styles);
            if (width != null)
                st = "width: " + width + "px" + (st == null ? "" : "; " + st);
            Input("submit", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), name, st, Pick(value, text, Value), disabled, null, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), null, tabIndex ?? tabindex, title == null ? null : new[] { Tuple.Create("title", title) }, ("onclick", onclick));
        }

        public void InputFile(string id = null, string name = null, string accept = null, bool? multiple = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, string style = null, string @class = null)
        {
            Input("file", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), name, Pick(style, style_, Style, styles), null, null, null, null, null, null, null, ("accept", accept), ("multiple", multiple));
        }

        public void InputCheckbox(string id = null, string name = null, string value = null, bool? checked_ = null, bool? disabled = null, string style = null, string @class = null, bool? @checked = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, string dataBind = null, string Name = null, string Value = null, string attributes = null)
        {
            dataBind = dataBind ?? attributes;
            Input("checkbox", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), name ?? Name, Pick(style, style_, Style, styles), value ?? Value, disabled, null, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), null, null, null, ("checked", checked_ ?? @checked));
        }

        public void InputRadio(string id = null, string name = null, string value = null, bool? checked_ = null, bool? disabled = null, string style = null, string @class = null, bool? @checked = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, string dataBind = null)
        {
            Input("radio", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), name, Pick(style, style_, Style, styles), value, disabled, null, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), null, null, null, ("checked", checked_ ?? @checked));
        }

        /// <summary>A checkbox bound to the view model's field named by checked_ (the summary's customize form); the pages that
        /// give it positionally (InputCheckbox("checkAll")) check every row by script through its id, so it is written as both.</summary>
        public void InputCheckbox(string checked_) => InputCheckbox(id: checked_, dataBind: "checked: " + checked_);

        /// <summary>A checkbox whose value is a flag (the pending early payment discounts' and late payment fees' rows).</summary>
        public void InputCheckbox(bool value, bool? @checked = null) => InputCheckbox(value: value.ToString(), @checked: @checked);

        /// <summary>The settings pages' positional form: id, class, style, name, value, title, checked, data-bind, then unused ones.</summary>
        public void InputCheckbox(string id, string @class, string style, string name, string value, string title = null, bool? @checked = null, string dataBind = null, string p9 = null, string p10 = null)
        {
            Input("checkbox", id, @class, name, style, value, null, null, dataBind, null, null, title == null ? null : new[] { Tuple.Create("title", title) }, ("checked", @checked));
        }

        /// <summary>The same, all eight given (the uncategorized receipts' check-all box gives them as nulls).</summary>
        public void InputCheckbox(string id, string @class, string style, string name, string value, string title, bool? @checked, string dataBind) => InputCheckbox(id, @class, style, name, value, title, @checked, dataBind, null, null);

        /// <summary>The customize pages' form: the same eight, then disabled.</summary>
        public void InputCheckbox(string id, string @class, string style, string name, string value, string title, bool? @checked, string dataBind, bool? disabled)
        {
            Input("checkbox", id, @class, name, style, value, disabled, null, dataBind, null, null, title == null ? null : new[] { Tuple.Create("title", title) }, ("checked", @checked));
        }

        /// <summary>The older pages' positional form: id, class, style, name, value, data-bind, checked.</summary>
        public void InputRadio(string id, string @class, string style, string name, string value, string dataBind, bool @checked)
        {
            Input("radio", id, @class, name, style, value, null, null, dataBind, null, null, null, ("checked", @checked ? (bool?)true : null));
        }

        public Element Select(string id = null, string @class = null, string style = null, string name = null, bool? multiple = null, bool? disabled = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, string dataBind = null, Tuple<string, string>[] attributes = null, Tuple<string, string>[] placeholders = null, string data_disabled = null)
        {
            if (dataBind == null && name != null && name.Contains(": "))
                (dataBind, name) = (name, null);
            // The supplier statements form passes its binding second, where the class stands.
            if (dataBind == null && @class != null && @class.Contains(": "))
                (dataBind, @class) = (@class, null);
            // Bound to a field by its name alone (the language form), it posts its value under that name.
            if (name == null && bind != null && !bind.Contains(':'))
                (name, bind) = (bind, null);
            return Open("select", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), null, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), Data(attributes ?? placeholders), ("name", name), ("multiple", multiple), ("disabled", disabled), ("data-disabled", data_disabled));
        }

        /// <summary>The older pages' positional form: id, class, style, data-bind, title, name, multiple, attributes
        /// (the settings pages pass their select2 binding fourth).</summary>
        public Element Select(string id, string @class, string style, string dataBind, string title, string name, bool multiple = false, params Tuple<string, string>[] attributes)
        {
            return Open("select", id, @class, style, title, dataBind, Data(attributes), ("name", name), ("multiple", multiple ? (bool?)true : null));
        }

        /// <summary>An option; its text is display (or text, else the value), written as markup like Write.</summary>
        public void Option(string id = null, string @class = null, string style = null, string value = null, bool? selected = null, string display = null, string data = null, string text = null, bool? disabled = null, string innerText = null, string innerHtml = null, string content = null, string title = null, string onclick = null, string data_selected = null, string data_hasqtip = null, string data_qtip = null, string @this = null, string name = null, string key = null)
        {
            // @this and key: the value, as the disbursement form and the invoice payment pages name it.
            using (Open("option", id, @class, style, title, null, null, ("value", value ?? @this ?? key), ("selected", selected), ("disabled", disabled), ("data", data), ("onclick", onclick), ("data-selected", data_selected), ("data-hasqtip", data_hasqtip), ("data-qtip", data_qtip), ("name", name)))
                Write(display ?? text ?? innerHtml ?? content ?? (innerText == null ? null : System.Net.WebUtility.HtmlEncode(innerText)) ?? value ?? "");
        }

        /// <summary>The supplier statements form's short form: value, text.</summary>
        public void Option(string value, string text) => Option(null, null, null, value, null, text);

        public Element OptGroup(string label = null, string id = null, string @class = null, string style = null)
        {
            return Open("optgroup", id, @class, style, null, null, null, ("label", label));
        }

        /// <summary>The older pages' positional form: id, class, style, title, label.</summary>
        public Element OptGroup(string id, string @class, string style, string title, string label) => Open("optgroup", id, @class, style, title, null, null, ("label", label));

        // The tags the newer pages write with H's attributes.
        Element Open(string tag, H.Attributes a, params (string, object)[] more) => Open(tag, null, a?.ClassName, a?.StyleText, null, null, null, more);

        public Element Div(H.Attributes attributes) => Open("div", attributes);

        public Element Span(H.Attributes attributes) => Open("span", attributes);

        public Element Ol(H.Attributes attributes) => Open("ol", attributes);

        public Element Li(H.Attributes attributes) => Open("li", attributes);

        public Element Table(H.Attributes attributes) => Open("table", attributes);

        public Element Th(H.Attributes attributes) => Open("th", attributes);

        public Element Td(H.Attributes attributes) => Open("td", attributes);

        public Element A(string href, H.Attributes attributes) => Open("a", attributes, ("href", href));

        public void InputCheckbox(H.Attributes attributes, string name = null, string value = null) => Input("checkbox", null, attributes?.ClassName, name, attributes?.StyleText, value ?? attributes?.ValueText, null, null, null, null, null, null);

        public void InputSubmit(H.Attributes attributes) => Input("submit", null, attributes?.ClassName, null, attributes?.StyleText, attributes?.ValueText, null, null, null, null, null, null);

        /// <summary>A form sent by the method given (the newer pages name it by the Method enum).</summary>
        public Element Form(string action, Method method) => Form(action, method: method.ToString().ToUpperInvariant());

        /// <summary>A whole text area holding value (the pages write it as one statement).</summary>
        public void Textarea(string id = null, string @class = null, string name = null, string style = null, int? rows = null, string placeholder = null, string cssClass = null, string classes = null, string class_ = null, string cls = null, string Class = null, string classNames = null, string className = null, string css = null, string _class = null, string css_class = null, string style_ = null, string Style = null, string styles = null, string bind = null, string databind = null, string data_bind = null, string bindTo = null, string data = null, string attr = null, string htmlAttributes = null, string dataBind = null, bool? @readonly = null, bool? required = null, bool? spellCheck = null, bool? resizable = null, string value = null)
        {
            // resizable: a text area is resizable unless its style says otherwise.
            using (Open("textarea", id, Pick(@class, cssClass, classes, class_, cls, Class, classNames, className, css, _class, css_class), Pick(style, style_, Style, styles), null, Pick(dataBind, bind, databind, data_bind, bindTo, data, attr, htmlAttributes), null, ("name", name), ("rows", rows), ("placeholder", placeholder), ("readonly", @readonly), ("required", required), ("spellcheck", spellCheck == null ? null : spellCheck.Value ? "true" : "false")))
                Write(WebUtility.HtmlEncode(value ?? ""));
        }

    }
}
