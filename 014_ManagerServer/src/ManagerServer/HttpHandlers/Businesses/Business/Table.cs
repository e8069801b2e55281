using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using ManagerServer.Extensions;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business
{
    public enum SpanLabelStyle
    {
        Default,
        Success,
        Warning,
        Danger,
    }

    /// <summary>A coloured label a list shows in a cell (a status).</summary>
    public sealed class SpanLabel
    {
        public string Text;
        public SpanLabelStyle Style;

        internal string ToHtml()
        {
            var colour = Style == SpanLabelStyle.Success ? "#5cb85c" : Style == SpanLabelStyle.Warning ? "#f0ad4e" : Style == SpanLabelStyle.Danger ? "#d9534f" : "#777";
            return "<span style=\"background-color: " + colour + "; color: #fff; padding: 2px 6px; border-radius: 3px; font-size: 12px\">" + WebUtility.HtmlEncode(Text) + "</span>";
        }
    }

    /// <summary>Carries a page's title from Template's GetTitle to the one the lists override.</summary>
    public abstract class TitledTemplate : Template
    {
        internal sealed override string GetTitle() => GetListTitle();

        private protected abstract string GetListTitle();
    }

    /// <summary>
    /// A list page of a business: its buttons, then one row per object with a cell per column,
    /// the links to edit or view each row, and the sums of the columns that ask for them.
    /// </summary>
    public abstract class Table : TitledTemplate
    {
        public sealed class Column
        {
            public Column()
            {
            }

            /// <summary>A column with its id (the name its optional columns are saved under).</summary>
            public Column(string id) => Id = id;

            public string Id;
            public string Name;
            public Type Type;
            public bool IsOptional;
            public bool Sum;
            public bool IsBold;
            public bool IsUnsortable;
            /// <summary>The column's total stands above the list (an account's balance).</summary>
            public bool Banner;
            /// <summary>A column beside it holds the running balance: its amounts summed from the oldest row (the last) up.</summary>
            public bool Balance;
            /// <summary>The column's width in pixels (1: as narrow as its values).</summary>
            public int? Size;
            /// <summary>Where the heading (ColumnAlign) and the values (TextAlign) stand, where not by the column's type.</summary>
            public TextAlign? ColumnAlign;
            public TextAlign? TextAlign;
        }

        public enum TextAlign
        {
            Left,
            Center,
            Right,
        }

        public sealed class Cell
        {
            public object Value;
            /// <summary>The cell's text as written, where it has no value.</summary>
            public string Text;
            /// <summary>A link the cell's text leads to.</summary>
            public HttpFramework.HttpHandler HttpHandler;
            /// <summary>A value that needs attention shows red.</summary>
            public bool IsFlagged;
        }

        /// <summary>An amount shown in its currency (none: no symbol).</summary>
        public sealed class CurrencyAmount
        {
            public readonly decimal Value;
            public readonly Guid? Currency;

            public CurrencyAmount(decimal value, Guid? currency)
            {
                Value = value;
                Currency = currency;
            }
        }

        public sealed class Row
        {
            public Cell[] Cells;
            public HttpFramework.HttpHandler Edit;
            public HttpFramework.HttpHandler View;
            /// <summary>An inactive object's row shows greyed.</summary>
            public bool Inactive;
            /// <summary>The row's object has attachments (marked beside its links).</summary>
            public bool Attachments;
        }

        /// <summary>The search term the rows are kept by, and the name of the column they are sorted by (none: as the list gives them).</summary>
        public string Term;
        public string SortBy;

        private protected sealed override string GetListTitle() => GetTitle();

        protected new abstract string GetTitle();

        protected abstract Column[] GetColumns();

        protected abstract IEnumerable<Row> GetRows();

        protected virtual TitleButton[] GetPrimaryButtons() => new TitleButton[0];

        /// <summary>The label the primary buttons stand under as a group (none by default).</summary>
        protected virtual string GetGroupButtonText() => null;

        /// <summary>The batch page the list links below itself (none by default); it gets the list's business.</summary>
        protected virtual BatchOperations GetBatchOperations() => null;

        protected virtual TitleButton[] GetFooterButtons()
        {
            if (GetBatchOperations() is not BatchOperations batch)
                return new TitleButton[0];
            batch.FileID ??= FileID;
            return new[] { new TitleButton { Name = Strings.BatchDelete, HttpHandler = batch } };
        }

        protected virtual bool Searchable() => true;

        protected virtual void PreGet()
        {
        }

        protected override void InnerGet()
        {
            PreGet();
            using (Div(style: "margin-bottom: 10px"))
            {
                using (Span(@class: "text-2xl font-bold", style: "margin-right: 20px"))
                    Write(WebUtility.HtmlEncode(GetTitle()));
                if (GetGroupButtonText() is string group)
                    using (Span(style: "margin-right: 10px; color: #666"))
                        Write(WebUtility.HtmlEncode(group) + ":");
                // A button without a page parts the others.
                foreach (var b in GetPrimaryButtons().Where(x => x.HttpHandler != null))
                    using (PrimaryLink(b.HttpHandler.ToUrl()))
                        Write(WebUtility.HtmlEncode(b.Name));
            }
            var columns = GetColumns();
            var all = GetRows().ToArray();
            var balances = new Dictionary<Row, decimal>[columns.Length];
            for (var i = 0; i < columns.Length; i++)
            {
                if (!columns[i].Balance && !columns[i].Banner)
                    continue;
                balances[i] = new Dictionary<Row, decimal>();
                var sum = 0m;
                foreach (var r in all.Reverse())
                    balances[i][r] = sum += Amount(r.Cells[i]?.Value);
                if (columns[i].Banner)
                    using (Div(style: "margin-bottom: 10px; font-weight: bold"))
                        Write(WebUtility.HtmlEncode(columns[i].Name) + ": " + Text(sum));
            }
            var rows = all.Where(r => !Searchable() || string.IsNullOrWhiteSpace(Term) || r.Cells.Any(c => c?.Value != null && Normalization.Search(Text(c.Value), Term))).ToArray();
            var sortBy = Array.FindIndex(columns, c => c.Name == SortBy);
            if (sortBy >= 0)
                rows = rows.OrderBy(r => r.Cells[sortBy]?.Value is CurrencyAmount a ? a.Value : r.Cells[sortBy]?.Value).ToArray();
            var links = rows.Any(x => x.Edit != null || x.View != null);
            using (Table(@class: "bg-white border border-neutral-300", style: "border-collapse: collapse; min-width: 600px"))
            {
                using (Tr())
                {
                    if (links)
                        using (Th())
                            Write("");
                    foreach (var c in columns)
                    {
                        using (Th(style: "padding: 6px; text-align: " + (c.ColumnAlign?.ToString().ToLowerInvariant() ?? Align(c)) + Width(c)))
                            Write(WebUtility.HtmlEncode(c.Name));
                        if (c.Balance)
                            using (Th(style: "padding: 6px; text-align: right"))
                                Write(Strings.Balance);
                    }
                }
                foreach (var r in rows)
                    using (Tr(style: r.Inactive ? "color: #999" : null))
                    {
                        if (links)
                            using (Td(style: "padding: 6px; white-space: nowrap"))
                            {
                                if (r.Edit != null)
                                    using (A(r.Edit.ToUrl(), style: "margin-right: 6px"))
                                        Write(Strings.Edit);
                                if (r.View != null)
                                    using (A(r.View.ToUrl()))
                                        Write(Strings.View);
                                if (r.Attachments)
                                    Write(" &#128206;");
                            }
                        for (var i = 0; i < columns.Length; i++)
                        {
                            var cell = r.Cells != null && i < r.Cells.Length ? r.Cells[i] : null;
                            using (Td(style: "padding: 6px; text-align: " + Align(columns[i]) + Width(columns[i]) + (columns[i].IsBold ? "; font-weight: bold" : "") + (cell?.IsFlagged == true ? "; color: #dc2626" : "")))
                            {
                                var text = cell?.Value == null && cell?.Text != null ? WebUtility.HtmlEncode(cell.Text) : Text(cell?.Value);
                                if (cell?.HttpHandler != null)
                                    using (A(cell.HttpHandler.ToUrl()))
                                        Write(text);
                                else
                                    Write(text);
                            }
                            if (columns[i].Balance)
                                using (Td(style: "padding: 6px; text-align: right"))
                                    Write(Text(balances[i][r]));
                        }
                    }
                if (columns.Any(x => x.Sum))
                    using (Tr(style: "font-weight: bold; border-top: 1px solid #ccc"))
                    {
                        if (links)
                            using (Td())
                                Write("");
                        for (var i = 0; i < columns.Length; i++)
                            using (Td(style: "padding: 6px; text-align: " + Align(columns[i]), colspan: columns[i].Balance ? 2 : null))
                                if (columns[i].Sum && rows.Select(x => x.Cells[i].Value).OfType<CurrencyAmount>().Select(x => x.Currency).Distinct().Count() > 1)
                                    // Amounts in several currencies (accounts in their own) are totalled a currency each.
                                    Write(string.Join(" ", rows.Select(x => x.Cells[i].Value).OfType<CurrencyAmount>().GroupBy(x => x.Currency).Select(g => Text(new CurrencyAmount(g.Sum(x => x.Value), g.Key)))));
                                else if (columns[i].Sum)
                                    // A count column sums as a count unless it holds quantities (decimals).
                                    Write(Text(columns[i].Type == typeof(int) && !rows.Any(x => x.Cells[i].Value is decimal) ? (object)rows.Sum(x => x.Cells[i].Value is int n ? n : 0) : rows.Sum(x => x.Cells[i].Value is decimal m ? m : x.Cells[i].Value is CurrencyAmount a ? a.Value : 0m)));
                    }
            }
            using (Div(style: "margin-top: 10px"))
                foreach (var b in GetFooterButtons())
                    using (DefaultLink(b.HttpHandler.ToUrl()))
                        Write(WebUtility.HtmlEncode(b.Name));
        }

        static decimal Amount(object value) => value is decimal m ? m : value is CurrencyAmount a ? a.Value : 0m;

        static string Align(Column c) => c.TextAlign?.ToString().ToLowerInvariant() ?? (c.Type == typeof(decimal) || c.Type == typeof(int) ? "right" : "left");

        static string Width(Column c) => c.Size == null ? "" : "; width: " + c.Size + "px" + (c.Size == 1 ? "; white-space: nowrap" : "");

        static string Text(object value)
        {
            switch (value)
            {
                case null:
                    return "";
                case decimal m:
                    return m.ToNumberString();
                case CurrencyAmount a:
                    return WebUtility.HtmlEncode(a.Value.ToCurrencyString(a.Currency));
                case DateTime d:
                    return d.ToLocalShortDisplayString();
                case SpanLabel l:
                    return l.ToHtml();
                default:
                    return WebUtility.HtmlEncode(value.ToString());
            }
        }
    }
}
