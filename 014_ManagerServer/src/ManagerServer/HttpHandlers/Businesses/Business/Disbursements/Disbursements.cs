/*
 * Builds the read-only list of disbursements for the current file. Rows come from
 * Manager.Query.Disbursements, are sorted newest first, and are turned into table rows. Each row's
 * edit link opens a DisbursementForm addressed by both the transaction key and the line key. The
 * amount cell links to whichever form owns the source transaction. All of these handlers receive
 * the same referrer. The one primary button starts a sales invoice by first asking for a customer.
 */
namespace ManagerServer.HttpHandlers.Businesses.Business.Disbursements
{
    using Manager.Model;
    using Manager.Query;
    using System;
    using System.Linq;
    // The list's receipt and payment forms are those the older pages name, which open a cash one in its own form.
    using ReceiptForm = ManagerServer.HttpHandlers.Businesses.Business.Receipts.ReceiptForm;
    using PaymentForm = ManagerServer.HttpHandlers.Businesses.Business.Payments.PaymentForm;

    sealed class Disbursements : Table
    {
        protected override string GetTitle()
        {
            return "Disbursements";
        }

        protected override Column[] GetColumns()
        {
            // The order of these five columns must match the order of the cells built in GetRows.
            // Sum on Amount asks the table to total that column.
            return new Column[]
            {
                new Column{ Name = Globalization.Strings.Date, Type = typeof(DateTime) },
                new Column{ Name = Globalization.Strings.Customer },
                new Column{ Name = Globalization.Strings.Description },
                new Column{ Name = Globalization.Strings.Amount, Type = typeof(decimal), Sum = true },
                new Column{ Name = Globalization.Strings.Status, Type = typeof(bool) },
            };
        }

        protected override TitleButton[] GetPrimaryButtons()
        {
            return new TitleButton[]
            {
                new TitleButton
                {
                    // The button is labelled as a new sales invoice, but it goes through the
                    // customer picker rather than straight to an invoice form.
                    Name = Globalization.Strings.NewSalesInvoice, 
                    HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.SalesInvoices.Generators.SelectCustomerForSalesInvoiceForm
                    { 
                        FileID = this.FileID, 
                    },
                },
            };
        }

        protected override Row[] GetRows()
        {
            // The referrer is computed once and shared by every handler built below, so each
            // opened form is given this list as its referrer.
            var referrer = this.ToReferrer();

            // The materialising ToArray runs the query before the projection. The amount cell's
            // link is chosen by transaction type: PurchaseInvoice, Receipt, Payment, ExpenseClaim
            // or JournalEntry each open their own form, and any other type leaves the cell without
            // a link. The HttpHandler cast on the last branch gives the nested conditional a
            // common type. The status maps Uninvoiced to a danger label, WrittenOff to a default
            // label and Invoiced to a success label. Any other value also shows as an Uninvoiced
            // danger label.
            return Manager.Query.Disbursements
                .GetDisbursements(this.Objects, this.FileID.Value)
                .OrderByDescending(x => x.Date)
                .ToArray()
                .Select(x => 
                    new Row
                    {
                        Edit = new DisbursementForm 
                        { 
                            FileID = this.FileID,
                            Transaction = x.TransactionKey,
                            Disbursement = x.LineKey,
                            Referrer = referrer,
                        },
                        Cells = new Cell[]
                        {
                            new Cell{ Value = x.Date },
                            new Cell{ Value = x.CustomerName },
                            new Cell{ Value = x.Description },
                            new Cell{ Value = new CurrencyAmount(x.Amount, x.Currency), HttpHandler = x.TransactionType == Manager.Query.Disbursements.TransactionType.PurchaseInvoice ? new ManagerServer.HttpHandlers.Businesses.Business.PurchaseInvoices.PurchaseInvoiceForm { Key = x.TransactionKey, FileID = this.FileID, Referrer = referrer } : x.TransactionType == Manager.Query.Disbursements.TransactionType.Receipt ? new ReceiptForm { Key = x.TransactionKey, FileID = this.FileID, Referrer = referrer } : x.TransactionType == Manager.Query.Disbursements.TransactionType.Payment ? new PaymentForm { Key = x.TransactionKey, FileID = this.FileID, Referrer = referrer } : x.TransactionType == Manager.Query.Disbursements.TransactionType.ExpenseClaim ? new ManagerServer.HttpHandlers.Businesses.Business.ExpenseClaims.ExpenseClaimForm { Key = x.TransactionKey, FileID = this.FileID, Referrer = referrer } : x.TransactionType == Manager.Query.Disbursements.TransactionType.JournalEntry ? (HttpHandler)new ManagerServer.HttpHandlers.Businesses.Business.JournalEntries.JournalEntryForm { Key = x.TransactionKey, FileID = this.FileID, Referrer = referrer } : null },
                            new Cell{ Value = x.Status == Manager.Query.Disbursements.ItemStatus.Uninvoiced ? new SpanLabel { Text = "Uninvoiced", Style = SpanLabelStyle.Danger } : x.Status == Manager.Query.Disbursements.ItemStatus.WrittenOff ? new SpanLabel { Text = "Written-off", Style = SpanLabelStyle.Default } : x.Status == Manager.Query.Disbursements.ItemStatus.Invoiced ? new SpanLabel { Text = "Invoiced", Style = SpanLabelStyle.Success } : new SpanLabel{ Text = "Uninvoiced", Style = SpanLabelStyle.Danger } },
                        },
                    })
                .ToArray();
        }
    }
}
