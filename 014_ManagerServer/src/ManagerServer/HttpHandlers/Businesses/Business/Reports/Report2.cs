using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports
{
    /// <summary>
    /// The newer report pages: a view model of columns and rows (plain rows, groups of rows, totals of the rows above)
    /// shown as a printable sheet, each figure linking to the postings behind it, with a button leading to a form filled
    /// from the report (Data) where the report makes one.
    /// </summary>
    public abstract class Report2 : HtmlResource
    {
        public enum NumberStyle
        {
            Currency,
            Quantity,
            Percentage,
            DebitCredit,
            CurrencyParentheses,
        }

        public sealed class Column
        {
            public string Name;
            public NumberStyle NumberStyle;
            public bool IsBold;
            /// <summary>The total rows leave this column empty (a quantity, a price).</summary>
            public bool HideTotals;
        }

        public sealed class Cell
        {
            public decimal? Value;
            /// <summary>The page behind the figure (its postings), none: no link.</summary>
            public HttpFramework.HttpHandler HttpHandler;
        }

        public abstract class Row
        {
            public string Name;

            public abstract List<Cell> GetCells();
        }

        public sealed class SimpleRow : Row
        {
            public List<Cell> Cells = new List<Cell>();
            /// <summary>Left out when all its figures are zero.</summary>
            public bool ExcludeIfZero;

            public override List<Cell> GetCells() => Cells;
        }

        /// <summary>A heading over rows; a "Less:" group's figures are shown with their sign turned (they count as they are).</summary>
        public sealed class GroupRow : Row
        {
            public bool IsLess;
            public List<Row> Rows = new List<Row>();

            public override List<Cell> GetCells() => new List<Cell>();
        }

        /// <summary>The sum of the figures of every row above it (groups' rows included, other totals not).</summary>
        public sealed class TotalRow : Row
        {
            public override List<Cell> GetCells() => new List<Cell>();
        }

        /// <summary>A button leading to a form filled from Data (the object it makes, as protobuf).</summary>
        public sealed class FormButton
        {
            public string Name;
            public HttpFramework.HttpHandler HttpHandler;
            public byte[] Data;
        }

        public sealed class ViewModel
        {
            public string Title;
            public string Subtitle;
            public string Subtitle2;
            public string Footer;
            public List<Column> Columns = new List<Column>();
            public List<Row> Rows = new List<Row>();
            public FormButton CustomButton;
            /// <summary>Shown under the sheet (where the report makes no button).</summary>
            public string CustomMessage;
        }

        public abstract string Name { get; }

        public abstract ViewModel GetViewModel();

        public virtual HttpFramework.HttpHandler ParentHandler => null;

        public virtual HttpFramework.HttpHandler EditHandler => null;

        public override void Get()
        {
            var model = GetViewModel();
            // With nothing to show (an unknown report) the page goes back to its list, else to the business.
            if (model == null)
            {
                Response.Redirect((ParentHandler ?? new Start { FileID = FileID }).ToUrl());
                return;
            }
            using (new Template(this, Name))
                GetHtml(model);
        }

        /// <summary>The chart of accounts' categories asked for, each a group of its accounts with the balances the ledger
        /// holds, as the summary reads them (the postings up to `to`, a profit and loss account's from `from`), times sign,
        /// each figure leading to its postings signed as the summary shows them (a group taken less shows its figures negated);
        /// Equity with the retained earnings of the profit and loss accounts.</summary>
        protected List<GroupRow> Categories(DateTime? from, DateTime to, params (Manager.Model.Enums.ChartOfAccountsCategory Category, decimal Sign, bool Less)[] categories)
        {
            var accounts = Manager.Query.GeneralLedger.GeneralLedger.GetAccounts(Objects, FileID.Value);
            var ledger = Manager.Query.GeneralLedgerAccounts2.GetAccountsWithTransactions(Objects, FileID.Value, Manager.Model.Enums.AccountingBasis.Accrual).ToDictionary(x => x.Key);
            decimal Balance(Manager.Query.GeneralLedger.GeneralLedgerAccount a) => ledger.TryGetValue(a.Key, out var l)
                ? l.Transactions.Where(t => t.Date <= to && (from == null || !a.IsProfitAndLossAccount || t.Date >= from)).Sum(t => t.BaseAmount) : 0;
            return categories.Select(c =>
            {
                var rows = accounts.Where(a => a.Category == c.Category).Select(a => (Row)new SimpleRow
                {
                    Name = a.Name,
                    ExcludeIfZero = true,
                    Cells = { new Cell { Value = c.Sign * Balance(a), HttpHandler = new Summary.SummaryTransactions2 { FileID = FileID, Account = a.Key, From = a.IsProfitAndLossAccount ? from : null, To = to, Contra = c.Sign < 0 != c.Less } } },
                }).ToList();
                if (c.Category == Manager.Model.Enums.ChartOfAccountsCategory.Equity)
                    rows.Add(new SimpleRow { Name = "Retained earnings (current)", ExcludeIfZero = true, Cells = { new Cell { Value = c.Sign * accounts.Where(a => a.IsProfitAndLossAccount).Sum(Balance) } } });
                return new GroupRow { Name = c.Category.ToString(), IsLess = c.Less, Rows = rows };
            }).ToList();
        }

        public void GetHtml() => GetHtml(GetViewModel());

        void GetHtml(ViewModel model)
        {
            var baseCurrency = Manager.Query.BaseCurrency.GetBaseCurrency(Objects, FileID.Value);
            var columns = model.Columns;
            if (EditHandler != null)
                using (Div(style: "margin-bottom: 10px"))
                using (A(EditHandler.ToUrl(), @class: "btn btn-sm btn-default", style: "font-weight: bold"))
                    Write(ManagerServer.Globalization.Strings.Edit);
            using (Div(id: "printable-content", style: "background: #fff; padding: 30px; font-size: 12px; display: inline-block; min-width: 600px"))
            using (Table(style: "width: 100%; border-collapse: collapse"))
            {
                void Heading(string text, string size)
                {
                    if (!string.IsNullOrWhiteSpace(text))
                        using (Tr())
                        using (Th(style: "font-weight: bold; text-align: center; padding-bottom: 10px; font-size: " + size, colspan: columns.Count + 1))
                            Write(WebUtility.HtmlEncode(text));
                }
                Heading(Objects.GetBusinessName(FileID.Value), "16px");
                Heading(string.IsNullOrWhiteSpace(model.Title) ? Name : model.Title, "24px");
                Heading(model.Subtitle, "16px");
                Heading(model.Subtitle2, "16px");
                using (Tr())
                {
                    using (Th(style: "border-bottom: 1px solid #000"))
                    {
                    }
                    foreach (var column in columns)
                        using (Th(style: "border-bottom: 1px solid #000; font-weight: bold; padding: 3px; text-align: right; vertical-align: bottom"))
                            Write(WebUtility.HtmlEncode(column.Name));
                }

                var above = new List<Row>();
                void Line(Row row, List<Cell> cells, bool indent, bool less, string border)
                {
                    using (Tr())
                    {
                        using (Td(style: "padding: 3px" + (indent ? "; padding-left: 20px" : "") + border))
                            Write(WebUtility.HtmlEncode(row.Name ?? ""));
                        for (var i = 0; i < columns.Count; i++)
                            using (Td(style: "padding: 3px; text-align: right; white-space: nowrap" + (columns[i].IsBold ? "; font-weight: bold" : "") + border))
                            {
                                var cell = i < cells.Count ? cells[i] : null;
                                if (cell?.Value == null)
                                    continue;
                                // A zero shows as a dash.
                                var text = cell.Value.Value == 0 ? "-" : Format(cell.Value.Value * (less ? -1 : 1), columns[i].NumberStyle, baseCurrency);
                                if (cell.HttpHandler == null)
                                    Write(text);
                                else
                                    using (A(cell.HttpHandler.ToUrl()))
                                        Write(text);
                            }
                    }
                }
                foreach (var row in model.Rows)
                {
                    if (row is GroupRow group)
                    {
                        var shown = group.Rows.Where(x => !Excluded(x)).ToArray();
                        if (shown.Length > 0)
                        {
                            using (Tr())
                            using (Td(style: "padding: 3px; padding-top: 10px; font-weight: bold", colspan: columns.Count + 1))
                                Write(WebUtility.HtmlEncode((group.IsLess ? "Less: " : "") + group.Name));
                            foreach (var r in shown)
                                Line(r, r.GetCells(), true, group.IsLess, "");
                        }
                        above.AddRange(group.Rows);
                    }
                    else if (row is TotalRow)
                    {
                        // A total sums each column over the rows above it (but where the column hides its totals).
                        var totals = columns.Select((column, i) => new Cell
                        {
                            Value = column.HideTotals ? null : above.Sum(x => x.GetCells().ElementAtOrDefault(i)?.Value ?? 0),
                        }).ToList();
                        Line(row, totals, false, false, "; font-weight: bold; border-top: 1px solid #000; border-bottom: 1px solid #000");
                    }
                    else
                    {
                        if (!Excluded(row))
                            Line(row, row.GetCells(), false, false, "");
                        above.Add(row);
                    }
                }
            }
            if (!string.IsNullOrWhiteSpace(model.Footer))
                using (Div(style: "margin-top: 10px"))
                    Write(WebUtility.HtmlEncode(model.Footer));
            if (model.CustomButton != null)
            {
                var url = model.CustomButton.HttpHandler.ToUrl();
                if (model.CustomButton.Data != null)
                    url += (url.Contains("?") ? "&" : "?") + "Data=" + Uri.EscapeDataString(HttpFramework.Serialization.BytesToUrlString(model.CustomButton.Data));
                using (Div(style: "margin-top: 10px"))
                using (A(url, @class: "btn btn-primary", style: "font-weight: bold"))
                    Write(WebUtility.HtmlEncode(model.CustomButton.Name));
            }
            if (!string.IsNullOrWhiteSpace(model.CustomMessage))
                using (Div(style: "margin-top: 10px"))
                    Write(WebUtility.HtmlEncode(model.CustomMessage));
        }

        static bool Excluded(Row row) => row is SimpleRow simple && simple.ExcludeIfZero && simple.Cells.All(x => (x.Value ?? 0) == 0);

        static string Format(decimal value, NumberStyle style, Guid? baseCurrency) => style switch
        {
            NumberStyle.CurrencyParentheses => value.ToCurrencyStringWithParentheses(baseCurrency),
            NumberStyle.DebitCredit => value.ToCurrencyStringAsDrCr(baseCurrency),
            NumberStyle.Percentage => value.ToNumberString() + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.PercentSymbol,
            NumberStyle.Quantity => value.ToNumberString(),
            _ => value.ToCurrencyString(baseCurrency),
        };
    }

    /// <summary>A report page over a stored report of type T (its Key): its view model made from it.</summary>
    public abstract class Report2<T> : Report2 where T : Manager.Model.Object
    {
        public abstract ViewModel GetViewModel(T report);

        public override ViewModel GetViewModel()
        {
            var report = Key == null ? null : Objects.Get(FileID.Value).OfType<T>().SingleOrDefault(x => x.Key == Key.Value);
            return report == null ? null : GetViewModel(report);
        }
    }
}
