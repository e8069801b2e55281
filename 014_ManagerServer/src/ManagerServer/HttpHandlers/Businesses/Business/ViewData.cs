using System;
using System.Collections.Generic;
using System.Net;

namespace ManagerServer.HttpHandlers.Businesses.Business
{
    /// <summary>
    /// What a transaction view shows (its title, recipient, fields, lines and totals), filled by
    /// the view's UpdateViewData and written by the view as one sheet.
    /// </summary>
    public sealed class ViewData
    {
        public sealed class Recipient
        {
            public string code;
            public string name;
            public string address;
            public string email;
            public string identifier;
            public string telephone;
        }

        public sealed class Field
        {
            public string label;
            public string text;
        }

        public sealed class CustomField
        {
            public string label;
            public string text;
        }

        public sealed class Column
        {
            public string label;
            public bool nowrap;
            public string align;
        }

        public sealed class Cell
        {
            public string text;
            public bool number;
        }

        public sealed class Row
        {
            public List<Cell> cells = new List<Cell>();
        }

        public sealed class Total
        {
            public string label;
            public string text;
            /// <summary>The amount the text shows (for a theme to compute with).</summary>
            public decimal? number;
            public bool emphasis;
        }

        public sealed class Table
        {
            public List<Column> columns = new List<Column>();
            public List<Row> rows = new List<Row>();
            public List<Total> totals = new List<Total>();
        }

        /// <summary>The address of the business's logo, shown above the sheet (none: no logo).</summary>
        public string logo;
        public string title;
        public string reference;
        public string description;
        public Recipient recipient = new Recipient();
        public List<Field> fields = new List<Field>();
        public List<CustomField> custom_fields = new List<CustomField>();
        public Table table = new Table();
        /// <summary>The footer texts written at the bottom of the sheet.</summary>
        public List<string> footers = new List<string>();

        /// <summary>Writes the plain sheet: title, recipient and fields, lines and totals, custom fields, footers.</summary>
        internal void Write(HttpFramework.HttpHandler page)
        {
            var o = this;
            if (o.logo != null)
                page.Img(o.logo, style: "max-width: 300px; max-height: 150px; margin-bottom: 10px");
            using (page.Div(style: "font-size: 24px; font-weight: bold"))
                page.Write(WebUtility.HtmlEncode(o.title ?? ""));
            using (page.Table(style: "width: 100%; margin: 10px 0"))
            using (page.Tr())
            {
                using (page.Td(style: "vertical-align: top"))
                {
                    using (page.Div(style: "font-weight: bold"))
                        page.Write(WebUtility.HtmlEncode(o.recipient.name ?? ""));
                    page.Write(WebUtility.HtmlEncode(o.recipient.address ?? "").Replace("\n", "<br />"));
                }
                using (page.Td(style: "vertical-align: top; text-align: right"))
                    foreach (var f in o.fields)
                        using (page.Div())
                            page.Write("<b>" + WebUtility.HtmlEncode(f.label) + "</b> " + WebUtility.HtmlEncode(f.text ?? ""));
            }
            if (!string.IsNullOrWhiteSpace(o.description))
                using (page.Div(style: "margin: 10px 0"))
                    page.Write(WebUtility.HtmlEncode(o.description));
            using (page.Table(style: "width: 100%; border-collapse: collapse"))
            {
                using (page.Tr())
                    foreach (var c in o.table.columns)
                        using (page.Th(style: "border-bottom: 1px solid #000; text-align: " + (c.align ?? "left") + (c.nowrap ? "; white-space: nowrap" : "")))
                            page.Write(WebUtility.HtmlEncode(c.label));
                foreach (var r in o.table.rows)
                    using (page.Tr())
                        for (var i = 0; i < r.cells.Count; i++)
                            using (page.Td(style: "text-align: " + (i < o.table.columns.Count ? o.table.columns[i].align ?? "left" : "left")))
                                page.Write(WebUtility.HtmlEncode(r.cells[i].text ?? ""));
                foreach (var t in o.table.totals)
                    using (page.Tr())
                    {
                        using (page.Td(colspan: Math.Max(1, o.table.columns.Count - 1), style: "text-align: right" + (t.emphasis ? "; font-weight: bold" : "")))
                            page.Write(WebUtility.HtmlEncode(t.label));
                        using (page.Td(style: "text-align: right" + (t.emphasis ? "; font-weight: bold" : "")))
                            page.Write(WebUtility.HtmlEncode(t.text ?? ""));
                    }
            }
            foreach (var f in o.custom_fields)
                using (page.Div(style: "margin-top: 10px"))
                    page.Write("<b>" + WebUtility.HtmlEncode(f.label) + "</b><br />" + WebUtility.HtmlEncode(f.text ?? "").Replace("\n", "<br />"));
            foreach (var f in o.footers)
                using (page.Div(style: "margin-top: 20px"))
                    page.Write(WebUtility.HtmlEncode(f).Replace("\n", "<br />"));
        }
    }
}
