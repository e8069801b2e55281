using System.Linq;
using Manager.Model;
using Manager.Query.GeneralLedger;
using ManagerServer.Extensions;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.SalesInvoices
{
    /// <summary>The sales invoice as the customer sees it: lines, total and the balance still due.</summary>
    internal sealed class SalesInvoiceView : View<SalesInvoice>
    {
        internal override string GetTitle() => Strings.SalesInvoice;

        protected override void UpdateViewData(ViewData o)
        {
            var invoice = Object;
            if (invoice == null)
                return;
            var objects = Objects.Get(BusinessKey);
            var customer = objects.OfType<Customer>().SingleOrDefault(x => x.Key == invoice.To);
            var currency = invoice.Currency ?? customer?.Currency ?? objects.OfType<BaseCurrency>().SingleOrDefault()?.Currency;
            o.title = Strings.SalesInvoice;
            var logo = objects.OfType<Logo>().FirstOrDefault();
            if (logo != null)
                o.logo = new Settings.Logo.BusinessLogo { FileID = BusinessKey, Key = logo.Key }.ToUrl();
            o.reference = invoice.Reference;
            o.description = invoice.Description;
            o.recipient.name = customer?.Name;
            o.recipient.address = invoice.BillingAddress ?? customer?.BillingAddress;
            o.fields.Add(new ViewData.Field { label = Strings.Date, text = invoice.IssueDate.ToLocalShortDisplayString() });
            if (!string.IsNullOrWhiteSpace(invoice.Reference))
                o.fields.Add(new ViewData.Field { label = Strings.Reference, text = invoice.Reference });
            o.table.columns.Add(new ViewData.Column { label = Strings.Description });
            o.table.columns.Add(new ViewData.Column { label = Strings.Qty, nowrap = true, align = "center" });
            o.table.columns.Add(new ViewData.Column { label = Strings.Amount, nowrap = true, align = "right" });
            foreach (var line in invoice.Lines ?? new TransactionLine[0])
            {
                var row = new ViewData.Row();
                row.cells.Add(new ViewData.Cell { text = line.Description });
                row.cells.Add(new ViewData.Cell { text = line.Qty?.ToString() });
                row.cells.Add(new ViewData.Cell { text = GeneralLedger.LineTotal(line).ToCurrencyString(currency, CurrencySymbol.None), number = true });
                o.table.rows.Add(row);
            }
            // The total as the ledger posts it: the lines' with the tax of their tax codes.
            var lines = (invoice.Lines ?? new TransactionLine[0]).Sum(GeneralLedger.LineTotal);
            var total = GeneralLedger.GetTransactions(Objects, BusinessKey).Where(x => x.Source == invoice.Key && x.IsBalancing).Sum(x => x.AccountAmount);
            var due = GeneralLedger.GetBalancesDue(Objects, BusinessKey).GetValueOrDefault(invoice.Key);
            if (total != lines)
                o.table.totals.Add(new ViewData.Total { label = Strings.TaxAmount, text = (total - lines).ToCurrencyString(currency, CurrencySymbol.Short), number = total - lines });
            o.table.totals.Add(new ViewData.Total { label = Strings.Total, text = total.ToCurrencyString(currency, CurrencySymbol.Short), number = total });
            o.table.totals.Add(new ViewData.Total { label = Strings.BalanceDue, text = due.ToCurrencyString(currency, CurrencySymbol.Short), number = due, emphasis = true });
            if (!string.IsNullOrWhiteSpace(invoice.Notes))
                o.custom_fields.Add(new ViewData.CustomField { label = Strings.Notes, text = invoice.Notes });
            var footer = objects.OfType<SalesInvoiceFooter>().SingleOrDefault(x => x.Key == invoice.Footer);
            if (footer != null)
                o.footers.Add(footer.Content);
        }
    }
}
