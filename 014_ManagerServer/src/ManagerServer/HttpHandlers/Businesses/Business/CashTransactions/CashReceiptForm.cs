/*
 * Builds the edit form for a cash receipt and prepares the receipt before it is shown and before
 * it is saved. For a new receipt, PreGet first fills defaults from the form's fields. A cloned
 * receipt and then a customer source can override those defaults, and Account and Invoice are
 * placed on the first line last. InnerGet lays out the inputs, whose names and binding expressions
 * refer to CashReceipt members such as Date, Reference and Description. BeforeCreateOrUpdate fills
 * in disbursement ids and a reference number before storage.
 */
namespace ManagerServer.HttpHandlers.Businesses.Business.CashTransactions
{
    using System;
    using System.Linq;
    using System.Web;
    using HttpFramework.Html;
    using ManagerServer.Extensions;
    using ManagerServer.Helpers.Forms;
    using ManagerServer.HttpHandlers.Businesses.Business.BankAccounts;
    using ManagerServer.HttpHandlers.Businesses.Business.Settings.InventoryLocations;
    using Manager;
    using ManagerServer.Globalization;
    using Manager.Model;
    using Manager.Query;

    class CashReceiptForm
        : Form<CashReceipt>
    {
        protected override string Text => Strings.Receipt;

        /// <summary>
        /// Optional seed values set by callers (CashReceiptView sets Clone); PreGet reads them only
        /// when Key is null.
        /// </summary>
        public Guid? CashAccount;
        public DateTime? Date;
        public Guid? Account;
        public Guid? Invoice;
        public Guid? Clone;
        public decimal Amount;
        public string Payer;
        public Guid? Source;

        protected override DateTime? GetTransactionDate(CashReceipt o) => o.Date;

        protected override void PreGet(CashReceipt o)
        {
            // A null Key means a new receipt. The order of the blocks below matters because each
            // later block overwrites what the earlier ones set.
            if (this.Key == null)
            {
                o.CustomFields = CustomFields.GetDefaultCustomFields(this.Objects, this.FileID.Value, typeof(CashReceipt));
                o.Date = this.Date ?? DateTimeWithTimeZone.Today;
                o.CashAccount = this.CashAccount;
                o.Payer = this.Payer;
                // Starts with one line carrying Amount, which is 0 unless a caller set it.
                o.Lines = new[] {
                    new TransactionLine
                    {
                        Amount = this.Amount,
                    },
                };

                if (this.Clone != null)
                {
                    // Single throws if no receipt has the Clone key. The date is copied too, so a
                    // clone keeps the original's date instead of today.
                    var c = this.Objects.Get(this.FileID.Value).OfType<CashReceipt>().Single(x =>
                        x.Key == this.Clone.Value);

                    o.CashAccount = c.CashAccount;
                    o.CustomFields = c.CustomFields;
                    o.Description = c.Description;
                    o.Date = c.Date;
                    o.Lines = c.Lines.Select(x => x.Clone()).ToArray();
                    o.Payer = c.Payer;

                    this.CashAccount = c.CashAccount;
                }

                if (this.Source != null)
                {
                    // Source may name any object in the file; only a Customer changes the receipt,
                    // and a missing key or any other type is ignored.
                    var i = this.Objects.Get(this.FileID.Value).SingleOrDefault(x => x.Key == this.Source.Value);

                    if (i != null && i is Customer)
                    {
                        var customer = (Customer)i;

                        o.Payer = customer.Name;
                        // Replaces all lines with one line for each of the customer's invoices
                        // that still has a balance due, with that balance as the amount, up to 100
                        // lines. Padding references with zeros to ten characters puts numeric
                        // references in numeric order: 9 becomes 0000000009 and sorts before 10,
                        // which becomes 0000000010.
                        o.Lines = this.GetSalesInvoices(customer.Key)
                            .Where(x => x.BalanceDue > 0)
                            .OrderBy(x => (x.Reference ?? "").PadLeft(10, '0'))
                            .Select(x => new TransactionLine
                            {
                                Account = customer.Key,
                                Invoice = x.Key,
                                Amount = x.BalanceDue,
                            })
                            .Take(100)
                            .ToArray();
                    }
                }

                // Account and Invoice go on the first line of whatever Lines the earlier steps
                // produced.
                if (this.Account != null)
                    o.Lines[0].Account = this.Account.Value;

                if (this.Invoice != null)
                    o.Lines[0].Invoice = this.Invoice.Value;
            }
            else
            {
                // An existing receipt with no lines gets a one-element array holding a null entry
                // in place of a missing or empty array.
                if (o.Lines == null || o.Lines.Length == 0)
                    o.Lines = new TransactionLine[1];
            }
        }

        protected override void InnerGet()
        {
            using (this.Table())
            {
                using (this.Tr())
                {
                    using (this.Td())
                    {
                        using (this.Div("form-group"))
                        {
                            using (this.Label())
                                this.Write(Strings.Date);

                            using (this.Div("controls"))
                                this.InputDate("Date");
                        }
                    }

                    using (this.Td(style: "padding-left: 10px"))
                    {
                        using (this.Div("form-group"))
                        {
                            using (this.Label())
                                this.Write(Strings.Reference);

                            using (this.Div("input-group"))
                            {
                                using (this.Span("input-group-addon"))
                                    this.Write("#");

                                this.InputText(null, "form-control input-sm", null, "width: 80px; text-align: center", null, null, false, Strings.Automatic, "value: Reference");
                            }
                        }
                    }
                }
            }

            #region Cash account
            using (this.Div("form-group"))
            {
                using (this.Label())
                    this.Write(Strings.CashAccount);

                // Options come from CashAccountAutocomplete, which lists only active accounts the
                // user is permitted to see.
                using (this.Div("controls"))
                    this.Select2WithAutocomplete("CashAccount", null, "width: 300px", new CashAccountAutocomplete { FileID = this.FileID }.ToUrl(), Strings.Suspense);
            }
            #endregion

            #region Payer
            using (this.Div("form-group"))
            {
                using (this.Label())
                    this.Write(Strings.Payer);

                using (this.Div("controls"))
                    this.InputStringAutocomplete("Payer", null, "width: 300px", null, new ContactAutocomplete { FileID = this.FileID }.ToUrl());
            }
            #endregion

            #region Description
            using (this.Div("form-group"))
            {
                using (this.Label())
                    this.Write(Strings.Description);

                this.InputText(null, "form-control input-sm", null, "width: 500px", null, null, false, null, "textInput: Description");
            }
            #endregion

            #region Table
            // The CashAccount().currency expression passed here links the lines table to the
            // currency of the selected cash account.
            this.DisplayLines("Lines", this.FileID,
                false, true, true, true, true, true, true, false, true, false,
                false, false, true, true, true, true, false, true, true, true,
                true, true, false, "CashAccount().currency", true, true, false, true, null);
            #endregion

            #region Location
            // The location picker appears only when the file has at least one inventory location.
            if (this.Objects.Get(this.FileID.Value).OfType<InventoryLocation>().Any())
            {
                using (this.Div("form-group"))
                {
                    using (this.Label())
                        this.Write(Strings.Location);

                    using (this.Div("controls"))
                        this.Select2WithAutocomplete("InventoryLocation", null, "width: 300px", new InventoryLocationAutocomplete { FileID = this.FileID }.ToUrl(), Strings.UnspecifiedLocation);
                }
            }
            #endregion

            #region Notes
            using (this.Div("form-group"))
            {
                using (this.Label())
                    this.Write(Strings.Notes);

                this.Textarea(null, "form-control input-sm", "width: 400px; height: 100px", null, null, null, null, "value: Notes", null, true);
            }
            #endregion
        }

        /// <summary>
        /// Lines posted to the billable expenses asset account get a new Disbursement id only when
        /// they have none, so an existing id survives later edits.
        /// </summary>
        protected override void BeforeCreateOrUpdate(CashReceipt o)
        {
            if (o.Lines != null)
            {
                foreach (var line in o.Lines)
                {
                    if (line.Account == Manager.Model.ChartOfAccounts.BillableExpensesAssetAccount && line.Disbursement == null)
                        line.Disbursement = Guid.NewGuid();
                }
            }

            // A blank or whitespace-only reference is replaced by the next number from
            // GetNextCashAccountReferenceNumber; a reference the user typed is kept.
            if (string.IsNullOrWhiteSpace(o.Reference))
                o.Reference = this.GetNextCashAccountReferenceNumber().ToString();
        }
    }
}
