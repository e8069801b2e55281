using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using Manager.Model.Attributes;

namespace ManagerServer.HttpHandlers.Businesses.Business
{
    /// <summary>
    /// Base of the read-only pages of one object: GetHtml writes the object's sheet, shown in the
    /// business frame or inside another page (the customer portal, HttpHandlers.View).
    /// </summary>
    public abstract class BaseView : BusinessTemplate
    {
        protected override void InnerGet2() => GetHtml();

        public abstract void GetHtml();

        /// <summary>The stored object of the business this view shows, or null.</summary>
        protected Manager.Model.Object GetStoredObject() => Key == null ? null : Objects.Get(BusinessKey).SingleOrDefault(Key.Value);

        /// <summary>Text of a field value: a referenced object by its name, a date by the business's format.</summary>
        protected string Display(FieldInfo field, object value)
        {
            if (value == null)
                return "";
            if (field.GetCustomAttribute<ReferencesAttribute>() != null && value is Guid g)
                return Objects.Get(BusinessKey).SingleOrDefault(g)?.ToString() ?? "";
            if (value is DateTime d)
                return ManagerServer.Extensions.DecimalExtensions.ToLocalShortDisplayString(d);
            if (value is decimal m)
                return ManagerServer.Extensions.DecimalExtensions.ToNumberString(m);
            return value.ToString();
        }
    }

    /// <summary>The view of a transaction of type T: UpdateViewData fills what the sheet shows.</summary>
    public abstract class View<T> : BaseView where T : Manager.Model.Object
    {
        protected T Object => GetStoredObject() as T;

        protected abstract void UpdateViewData(ViewData o);

        public override void GetHtml()
        {
            var o = new ViewData();
            UpdateViewData(o);
            using (Div(style: "font-size: 24px; font-weight: bold"))
                Write(WebUtility.HtmlEncode(o.title ?? ""));
            using (Table(style: "width: 100%; margin: 10px 0"))
            using (Tr())
            {
                using (Td(style: "vertical-align: top"))
                {
                    using (Div(style: "font-weight: bold"))
                        Write(WebUtility.HtmlEncode(o.recipient.name ?? ""));
                    Write(WebUtility.HtmlEncode(o.recipient.address ?? "").Replace("\n", "<br />"));
                }
                using (Td(style: "vertical-align: top; text-align: right"))
                    foreach (var f in o.fields)
                        using (Div())
                            Write("<b>" + WebUtility.HtmlEncode(f.label) + "</b> " + WebUtility.HtmlEncode(f.text ?? ""));
            }
            if (!string.IsNullOrWhiteSpace(o.description))
                using (Div(style: "margin: 10px 0"))
                    Write(WebUtility.HtmlEncode(o.description));
            using (Table(style: "width: 100%; border-collapse: collapse"))
            {
                using (Tr())
                    foreach (var c in o.table.columns)
                        using (Th(style: "border-bottom: 1px solid #000; text-align: " + (c.align ?? "left") + (c.nowrap ? "; white-space: nowrap" : "")))
                            Write(WebUtility.HtmlEncode(c.label));
                foreach (var r in o.table.rows)
                    using (Tr())
                        for (var i = 0; i < r.cells.Count; i++)
                            using (Td(style: "text-align: " + (i < o.table.columns.Count ? o.table.columns[i].align ?? "left" : "left")))
                                Write(WebUtility.HtmlEncode(r.cells[i].text ?? ""));
                foreach (var t in o.table.totals)
                    using (Tr())
                    {
                        using (Td(colspan: Math.Max(1, o.table.columns.Count - 1), style: "text-align: right" + (t.emphasis ? "; font-weight: bold" : "")))
                            Write(WebUtility.HtmlEncode(t.label));
                        using (Td(style: "text-align: right" + (t.emphasis ? "; font-weight: bold" : "")))
                            Write(WebUtility.HtmlEncode(t.text ?? ""));
                    }
            }
            foreach (var f in o.custom_fields)
                using (Div(style: "margin-top: 10px"))
                    Write("<b>" + WebUtility.HtmlEncode(f.label) + "</b><br />" + WebUtility.HtmlEncode(f.text ?? "").Replace("\n", "<br />"));
            foreach (var f in o.footers)
                using (Div(style: "margin-top: 20px"))
                    Write(WebUtility.HtmlEncode(f).Replace("\n", "<br />"));
        }
    }

    /// <summary>A view built from its model: the object's public fields, one row each.</summary>
    public abstract class NakedView<T> : BaseView where T : Manager.Model.Object
    {
        public override void GetHtml()
        {
            if (!(GetStoredObject() is T o))
                return;
            using (Table())
                foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance).Where(x => x.Name != nameof(Manager.Model.Object.Key) && !x.FieldType.IsArray && !typeof(System.Collections.IDictionary).IsAssignableFrom(x.FieldType)))
                    using (Tr())
                    {
                        using (Th(style: "text-align: left; padding-right: 20px"))
                            Write(WebUtility.HtmlEncode(Business.Form.Words(field.Name)));
                        using (Td())
                            Write(WebUtility.HtmlEncode(Display(field, field.GetValue(o))));
                    }
        }
    }
}
