// Stand-in for Kendo.Mvc.UI (the Kendo UI server wrappers for ASP.NET Core), which NuGet does not
// serve here. Only the builders and members the LandeRix views call. Each widget writes a plain
// HTML element and a script that turns it into the widget of wwwroot/kendo.js.
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Kendo.Mvc.UI
{
    public static class HtmlHelperExtension
    {
        public static WidgetFactory Kendo(this IHtmlHelper helper) => new WidgetFactory();
    }

    public enum ThemeColor { Base, Primary, Secondary, Tertiary, Info, Success, Warning, Error, Dark, Light, Inverse }

    public enum SliderTickPlacement { None, Both, TopLeft, BottomRight }

    public class WidgetFactory
    {
        public DropDownListBuilder DropDownList() => new DropDownListBuilder();
        public TextBoxBuilder TextBox() => new TextBoxBuilder();
        public NumericTextBoxBuilder NumericTextBox() => new NumericTextBoxBuilder();
        public CheckBoxBuilder CheckBox() => new CheckBoxBuilder();
        public ButtonBuilder Button() => new ButtonBuilder();
        public WindowBuilder Window() => new WindowBuilder();
        public MenuBuilder Menu() => new MenuBuilder();
        public ButtonGroupBuilder ButtonGroup() => new ButtonGroupBuilder();
        public SliderBuilder Slider() => new SliderBuilder();
        public SwitchBuilder Switch() => new SwitchBuilder();
    }

    /// <summary>JavaScript written as it is (a handler name or a function), not as a string.</summary>
    public sealed class RawJs
    {
        public string Code { get; }
        public RawJs(string code) => Code = code;
    }

    public class EventBuilder
    {
        internal readonly Dictionary<string, object> Handlers = new Dictionary<string, object>();
        private EventBuilder On(string name, string handler) { Handlers[name] = new RawJs(handler); return this; }
        public EventBuilder Change(string handler) => On("change", handler);
        public EventBuilder DataBound(string handler) => On("dataBound", handler);
        public EventBuilder Spin(string handler) => On("spin", handler);
        public EventBuilder Slide(string handler) => On("slide", handler);
        public EventBuilder Open(string handler) => On("open", handler);
        public EventBuilder Select(string handler) => On("select", handler);
    }

    public abstract class WidgetBuilder<T> : IHtmlContent where T : WidgetBuilder<T>
    {
        protected string name = "";
        protected readonly Dictionary<string, object> Options = new Dictionary<string, object>();
        protected readonly Dictionary<string, string> Attributes = new Dictionary<string, string>();

        /// <summary>The jQuery plugin of kendo.js, or null for an element without a script.</summary>
        protected abstract string Plugin { get; }
        protected abstract void WriteElement(TextWriter writer, HtmlEncoder encoder);

        public T Name(string value) { name = value; return (T)this; }

        public T HtmlAttributes(object attributes)
        {
            foreach (var p in attributes.GetType().GetProperties())
                Attributes[p.Name.Replace('_', '-')] = Convert.ToString(p.GetValue(attributes), CultureInfo.InvariantCulture);
            return (T)this;
        }

        public T Events(Action<EventBuilder> configure)
        {
            var events = new EventBuilder();
            configure(events);
            foreach (var e in events.Handlers) Options[e.Key] = e.Value;
            return (T)this;
        }

        protected T Set(string option, object value) { Options[option] = value; return (T)this; }

        protected void WriteAttributes(TextWriter writer, HtmlEncoder encoder, string cssClass)
        {
            writer.Write($" id=\"{encoder.Encode(name)}\" name=\"{encoder.Encode(name)}\"");
            var attributes = new Dictionary<string, string>(Attributes);
            attributes["class"] = (cssClass + " " + (attributes.TryGetValue("class", out var c) ? c : "")).Trim();
            foreach (var a in attributes) writer.Write($" {a.Key}=\"{encoder.Encode(a.Value ?? "")}\"");
        }

        public void WriteTo(TextWriter writer, HtmlEncoder encoder)
        {
            WriteElement(writer, encoder);
            if (Plugin == null) return;
            writer.Write($"<script>kendo.syncReady(function(){{jQuery(\"#{name}\").{Plugin}({Js.Write(Options)});}});</script>");
        }
    }

    /// <summary>Writes option values as JavaScript: RawJs as it is, everything else as JSON.</summary>
    public static class Js
    {
        public static string Write(object value)
        {
            switch (value)
            {
                case null: return "null";
                case RawJs raw: return raw.Code;
                case string s: return JsonSerializer.Serialize(s);
                case bool b: return b ? "true" : "false";
                case IDictionary<string, object> map:
                    return "{" + string.Join(",", map.Select(kv => JsonSerializer.Serialize(kv.Key) + ":" + Write(kv.Value))) + "}";
                case IEnumerable list:
                    return "[" + string.Join(",", list.Cast<object>().Select(Write)) + "]";
                case IFormattable number: return number.ToString(null, CultureInfo.InvariantCulture);
                default: return JsonSerializer.Serialize(value);
            }
        }
    }

    public class DataSourceBuilder
    {
        internal readonly Dictionary<string, object> Read_ = new Dictionary<string, object>();
        public DataSourceBuilder Read(Action<CrudOperationBuilder> configure)
        {
            var read = new CrudOperationBuilder(Read_);
            configure(read);
            return this;
        }
    }

    public class CrudOperationBuilder
    {
        private readonly Dictionary<string, object> _read;
        internal CrudOperationBuilder(Dictionary<string, object> read) => _read = read;
        public CrudOperationBuilder Action(string action, string controller) { _read["url"] = $"/{controller}/{action}"; return this; }
        public CrudOperationBuilder Data(string handler) { _read["data"] = new RawJs(handler); return this; }
    }

    public class ListItemFactory
    {
        internal readonly List<ListItemBuilder> Items = new List<ListItemBuilder>();
        public ListItemBuilder Add() { var item = new ListItemBuilder(); Items.Add(item); return item; }
    }

    public class ListItemBuilder
    {
        internal string text = "", value;
        internal bool selected;
        public ListItemBuilder Text(string v) { text = v; return this; }
        public ListItemBuilder Value(string v) { value = v; return this; }
        public ListItemBuilder Selected(bool v) { selected = v; return this; }
    }

    public class DropDownListBuilder : WidgetBuilder<DropDownListBuilder>
    {
        protected override string Plugin => "kendoDropDownList";
        public DropDownListBuilder DataTextField(string v) => Set("dataTextField", v);
        public DropDownListBuilder DataValueField(string v) => Set("dataValueField", v);
        public DropDownListBuilder OptionLabel(string v) => Set("optionLabel", v);
        public DropDownListBuilder AutoBind(bool v) => Set("autoBind", v);
        public DropDownListBuilder Value(string v) => Set("value", v);
        public DropDownListBuilder Height(int v) => Set("height", v);

        public DropDownListBuilder DataSource(Action<DataSourceBuilder> configure)
        {
            var ds = new DataSourceBuilder();
            configure(ds);
            return Set("dataSource", new Dictionary<string, object> { ["transport"] = new Dictionary<string, object> { ["read"] = ds.Read_ } });
        }

        public DropDownListBuilder BindTo(IEnumerable<SelectListItem> items) =>
            Set("dataSource", new Dictionary<string, object> { ["data"] = items.Select(i => new Dictionary<string, object> { ["Text"] = i.Text, ["Value"] = i.Value }).ToList() });

        public DropDownListBuilder Items(Action<ListItemFactory> configure)
        {
            var items = new ListItemFactory();
            configure(items);
            Options.TryAdd("dataTextField", "text");
            Options.TryAdd("dataValueField", "value");
            return Set("dataSource", new Dictionary<string, object> { ["data"] = items.Items.Select(i => new Dictionary<string, object> { ["text"] = i.text, ["value"] = i.value ?? i.text }).ToList() });
        }

        protected override void WriteElement(TextWriter writer, HtmlEncoder encoder)
        {
            writer.Write("<select");
            WriteAttributes(writer, encoder, "k-dropdownlist");
            writer.Write("></select>");
        }
    }

    public class TextBoxBuilder : WidgetBuilder<TextBoxBuilder>
    {
        private string _value = "";
        private bool _enabled = true;
        protected override string Plugin => null;
        public TextBoxBuilder Value(string v) { _value = v; return this; }
        public TextBoxBuilder Enable(bool v) { _enabled = v; return this; }

        protected override void WriteElement(TextWriter writer, HtmlEncoder encoder)
        {
            writer.Write("<input type=\"text\"");
            WriteAttributes(writer, encoder, "k-textbox");
            writer.Write($" value=\"{encoder.Encode(_value ?? "")}\"{(_enabled ? "" : " disabled")} />");
        }
    }

    public class NumericTextBoxBuilder : WidgetBuilder<NumericTextBoxBuilder>
    {
        protected override string Plugin => "kendoNumericTextBox";
        public NumericTextBoxBuilder Min(double v) => Set("min", v);
        public NumericTextBoxBuilder Max(double v) => Set("max", v);
        public NumericTextBoxBuilder Value(double? v) => Set("value", v);
        public NumericTextBoxBuilder Step(double v) => Set("step", v);
        public NumericTextBoxBuilder Format(string v) => Set("format", v);
        public NumericTextBoxBuilder Decimals(int v) => Set("decimals", v);
        public NumericTextBoxBuilder Spinners(bool v) => Set("spinners", v);

        protected override void WriteElement(TextWriter writer, HtmlEncoder encoder)
        {
            writer.Write("<input type=\"number\"");
            WriteAttributes(writer, encoder, "k-numerictextbox");
            writer.Write(" />");
        }
    }

    public class CheckBoxBuilder : WidgetBuilder<CheckBoxBuilder>
    {
        private string _label = "";
        protected override string Plugin => null;
        public CheckBoxBuilder Label(string v) { _label = v; return this; }

        protected override void WriteElement(TextWriter writer, HtmlEncoder encoder)
        {
            writer.Write("<input type=\"checkbox\"");
            WriteAttributes(writer, encoder, "k-checkbox");
            writer.Write($" /><label for=\"{encoder.Encode(name)}\" class=\"k-checkbox-label\">{encoder.Encode(_label)}</label>");
        }
    }

    public class ButtonBuilder : WidgetBuilder<ButtonBuilder>
    {
        private string _content = "", _icon;
        private UI.ThemeColor _theme = UI.ThemeColor.Base;
        protected override string Plugin => "kendoButton";
        public ButtonBuilder Content(string v) { _content = v; return this; }
        public ButtonBuilder Icon(string v) { _icon = v; return this; }
        public ButtonBuilder ThemeColor(UI.ThemeColor v) { _theme = v; return this; }

        protected override void WriteElement(TextWriter writer, HtmlEncoder encoder)
        {
            writer.Write("<button type=\"button\"");
            WriteAttributes(writer, encoder, "k-button k-button-" + _theme.ToString().ToLowerInvariant());
            writer.Write(">");
            if (_icon != null) writer.Write($"<span class=\"k-icon k-i-{encoder.Encode(_icon)}\"></span>");
            writer.Write(encoder.Encode(_content));
            writer.Write("</button>");
        }
    }

    public class ResizableBuilder
    {
        internal bool enabled = true;
        public ResizableBuilder Enabled(bool v) { enabled = v; return this; }
    }

    public class WindowActionsBuilder
    {
        internal readonly List<string> Actions = new List<string>();
        public WindowActionsBuilder Close() { Actions.Add("Close"); return this; }
    }

    public class WindowBuilder : WidgetBuilder<WindowBuilder>
    {
        private Func<object, object> _content;
        protected override string Plugin => "kendoWindow";
        public WindowBuilder Title(string v) => Set("title", v);
        public WindowBuilder Visible(bool v) => Set("visible", v);
        public WindowBuilder Modal(bool v) => Set("modal", v);
        public WindowBuilder Draggable(bool v) => Set("draggable", v);
        public WindowBuilder Width(int v) => Set("width", v);
        public WindowBuilder Height(int v) => Set("height", v);
        public WindowBuilder Content(Func<object, object> template) { _content = template; return this; }

        public WindowBuilder Resizable(Action<ResizableBuilder> configure)
        {
            var resizable = new ResizableBuilder();
            configure(resizable);
            return Set("resizable", resizable.enabled);
        }

        public WindowBuilder Actions(Action<WindowActionsBuilder> configure)
        {
            var actions = new WindowActionsBuilder();
            configure(actions);
            return Set("actions", actions.Actions);
        }

        protected override void WriteElement(TextWriter writer, HtmlEncoder encoder)
        {
            writer.Write("<div");
            WriteAttributes(writer, encoder, "k-window-content");
            writer.Write(" style=\"display:none\">");
            if (_content?.Invoke(null) is IHtmlContent content) content.WriteTo(writer, encoder);
            writer.Write("</div>");
        }
    }

    public class MenuItemFactory
    {
        internal readonly List<MenuItemBuilder> Items = new List<MenuItemBuilder>();
        public MenuItemBuilder Add() { var item = new MenuItemBuilder(); Items.Add(item); return item; }
    }

    public class MenuItemBuilder
    {
        internal string text = "";
        internal bool encoded = true, separator;
        internal object attributes;
        internal MenuItemFactory children;
        public MenuItemBuilder Text(string v) { text = v; return this; }
        public MenuItemBuilder Encoded(bool v) { encoded = v; return this; }
        public MenuItemBuilder Separator(bool v) { separator = v; return this; }
        public MenuItemBuilder HtmlAttributes(object v) { attributes = v; return this; }
        public MenuItemBuilder Items(Action<MenuItemFactory> configure) { children = new MenuItemFactory(); configure(children); return this; }
    }

    public class MenuBuilder : WidgetBuilder<MenuBuilder>
    {
        private readonly MenuItemFactory _items = new MenuItemFactory();
        protected override string Plugin => "kendoMenu";
        public MenuBuilder OpenOnClick(bool v) => Set("openOnClick", v);
        public MenuBuilder Items(Action<MenuItemFactory> configure) { configure(_items); return this; }

        protected override void WriteElement(TextWriter writer, HtmlEncoder encoder)
        {
            writer.Write("<ul");
            WriteAttributes(writer, encoder, "k-menu");
            writer.Write(">");
            WriteItems(writer, encoder, _items);
            writer.Write("</ul>");
        }

        private static void WriteItems(TextWriter writer, HtmlEncoder encoder, MenuItemFactory items)
        {
            foreach (var item in items.Items)
            {
                if (item.separator) { writer.Write("<li class=\"k-separator\"></li>"); continue; }
                string css = "k-item";
                if (item.attributes?.GetType().GetProperty("class")?.GetValue(item.attributes) is string extra) css += " " + extra;
                writer.Write($"<li class=\"{encoder.Encode(css)}\"><span class=\"k-link\">{(item.encoded ? encoder.Encode(item.text) : item.text)}</span>");
                if (item.children != null)
                {
                    writer.Write("<ul class=\"k-menu-group\">");
                    WriteItems(writer, encoder, item.children);
                    writer.Write("</ul>");
                }
                writer.Write("</li>");
            }
        }
    }

    public class ButtonGroupBuilder : WidgetBuilder<ButtonGroupBuilder>
    {
        private readonly ListItemFactory _items = new ListItemFactory();
        protected override string Plugin => "kendoButtonGroup";
        public ButtonGroupBuilder Items(Action<ListItemFactory> configure) { configure(_items); return this; }

        protected override void WriteElement(TextWriter writer, HtmlEncoder encoder)
        {
            writer.Write("<span");
            WriteAttributes(writer, encoder, "k-button-group");
            writer.Write(">");
            foreach (var item in _items.Items)
                writer.Write($"<button type=\"button\" class=\"k-button{(item.selected ? " k-selected" : "")}\">{encoder.Encode(item.text)}</button>");
            writer.Write("</span>");
        }
    }

    public class SliderBuilder : WidgetBuilder<SliderBuilder>
    {
        protected override string Plugin => "kendoSlider";
        public SliderBuilder Min(double v) => Set("min", v);
        public SliderBuilder Max(double v) => Set("max", v);
        public SliderBuilder SmallStep(double v) => Set("smallStep", v);
        public SliderBuilder LargeStep(double v) => Set("largeStep", v);
        public SliderBuilder ShowButtons(bool v) => Set("showButtons", v);
        public SliderBuilder TickPlacement(SliderTickPlacement v) => Set("tickPlacement", v.ToString());

        protected override void WriteElement(TextWriter writer, HtmlEncoder encoder)
        {
            writer.Write("<input type=\"range\"");
            WriteAttributes(writer, encoder, "k-slider");
            writer.Write(" />");
        }
    }

    public class SwitchBuilder : WidgetBuilder<SwitchBuilder>
    {
        protected override string Plugin => "kendoSwitch";

        protected override void WriteElement(TextWriter writer, HtmlEncoder encoder)
        {
            writer.Write("<input type=\"checkbox\"");
            WriteAttributes(writer, encoder, "k-switch");
            writer.Write(" />");
        }
    }
}
