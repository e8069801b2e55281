/*
 * Builds the create and edit page for a bank receipt and fixes up its lines before saving. PreGet
 * prepares the receipt before InnerGet writes the markup. For a new receipt it fills defaults from
 * the form's fields, then may copy a cloned receipt, then may replace the lines with a customer's
 * unpaid sales invoices, and finally sets the account and invoice on the first line. InnerGet
 * writes the inputs, and their data_bind names tie each input to a receipt property.
 * BeforeCreateOrUpdate gives disbursement keys to lines on the billable expenses asset account
 * before the receipt is stored.
 */
using System;
using System.Linq;
using HttpFramework;
using ManagerServer.Helpers.Forms;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankTransactions
{
        internal class BankReceiptForm : Form<Manager.Model.BankReceipt>
        {
                /// <summary>
                /// The fields from here down are read by PreGet only when Key has no value, that
                /// is, when a new receipt is being prepared.
                /// </summary>
                public Guid? BankAccount;
                public DateTime? Date;
                public Guid? Account;
                public Guid? Invoice;
                /// <summary>
                /// Key of an existing receipt to copy; Single at the lookup throws if the file
                /// holds no receipt with this key, or more than one.
                /// </summary>
                public Guid? Clone;
                /// <summary>
                /// Put on the one default line; it stays zero when not set.
                /// </summary>
                public decimal Amount;
                public string Payer;
                /// <summary>
                /// Null and true both leave the status Cleared; only an explicit false makes it
                /// Pending.
                /// </summary>
                public bool? Cleared;
                /// <summary>
                /// Key of any object in the file; it has an effect only when that object is a
                /// Customer.
                /// </summary>
                public Guid? Source;
                protected override string Text
                {
                        get { return ManagerServer.Globalization.Strings.Receipt; }
                }
                /// <summary>
                /// Hands the receipt's own date to the base form.
                /// </summary>
                protected override DateTime? GetTransactionDate(Manager.Model.BankReceipt o) => o.Date;
                protected override void PreGet(Manager.Model.BankReceipt o)
                {
                        // No key means a new receipt, so defaults are built; otherwise the stored
                        // receipt is only patched so it has at least one line.
                        if (!Key.HasValue)
                        {
                                o.CustomFields = Manager.Query.CustomFields.GetDefaultCustomFields(Objects, FileID.Value,
                                        typeof(Manager.Model.BankReceipt));
                                // A missing Date falls back to today in the time zone from
                                // Manager.DateTimeWithTimeZone.
                                o.Date = Date ?? Manager.DateTimeWithTimeZone.Today;
                                o.BankAccount = BankAccount;
                                o.Payer = Payer;
                                o.Lines = new[] { new Manager.Model.TransactionLine() { Amount = Amount } };
                                // Cleared is the default and is changed only by the explicit-false
                                // check below.
                                o.BankClearStatus = Manager.Model.Enums.BankClearStatus.Cleared;
                                if (Cleared.HasValue && !Cleared.Value)
                                        o.BankClearStatus = Manager.Model.Enums.BankClearStatus.Pending;
                                // Cloning runs after the defaults, so every value it copies
                                // overwrites the value set above.
                                if (Clone.HasValue)
                                {
                                        var source = Objects.Get(FileID.Value).OfType<Manager.Model.BankReceipt>()
                                                .Single(x => x.Key == Clone.Value);

                                        o.BankAccount = source.BankAccount;
                                        o.BankClearDate = source.BankClearDate;
                                        o.BankClearStatus = source.BankClearStatus;
                                        o.CustomFields = source.CustomFields;
                                        o.Description = source.Description;
                                        o.Date = source.Date;
                                        // Builds a new array of each line's Clone() result, so the
                                        // new receipt does not share the source's line array.
                                        o.Lines = source.Lines.Select(x => x.Clone()).ToArray();
                                        o.Payer = source.Payer;
                                        // Keeps the form's own BankAccount field in step with the
                                        // copied account.
                                        BankAccount = source.BankAccount;
                                }

                                if (Source.HasValue)
                                {
                                        // SingleOrDefault returns null when no object has the key,
                                        // and throws when several do.
                                        var source = Objects.Get(FileID.Value).SingleOrDefault(x => x.Key == Source.Value);
                                        if (source != null && source is Manager.Model.Customer)
                                        {
                                                var customer = (Manager.Model.Customer)source;

                                                o.Payer = customer.Name;

                                                // Unpaid invoices sort by reference left-padded with
                                                // zeros to ten characters. For example, "7" and "12"
                                                // become "0000000007" and "0000000012", so 7 sorts
                                                // before 12, where plain string order would put "12"
                                                // first. Each line carries the invoice's balance
                                                // due, the lines are capped at 100, and they replace
                                                // any lines set earlier.
                                                o.Lines = ManagerServer.Extensions.SalesInvoices.GetSalesInvoices(this, customer.Key)
                                                        .Where(x => x.BalanceDue > decimal.Zero)
                                                        .OrderBy(x => x.Reference.PadLeft(10, '0'))
                                                        .Select(x => new Manager.Model.TransactionLine()
                                                                {
                                                                        Account = customer.Key,
                                                                        Invoice = x.Key,
                                                                        Amount = x.BalanceDue,
                                                                })
                                                        .Take(100)
                                                        .ToArray();
                                        }
                                }

                                // Account and Invoice go onto whichever line is first after the
                                // clone and customer steps, which may be a copied line or the
                                // first invoice line.
                                if (Account.HasValue)
                                        o.Lines[0].Account = Account.Value;

                                if (Invoice.HasValue)
                                {
                                        o.Lines[0].Invoice = Invoice.Value;
                                }
                        }
                        else
                        {
                                // A stored receipt with no lines gets a one-element array whose
                                // only slot is null.
                                if (o.Lines == null || o.Lines.Length == 0)
                                        o.Lines = new Manager.Model.TransactionLine[1];
                        }
                }
                /// <summary>
                /// The Reference, status, description, notes and clear-date inputs bind through
                /// data_bind, while Date, BankAccount, Payer and InventoryLocation are passed by
                /// name to the helper methods.
                /// </summary>
                protected override void InnerGet()
                {
                        using (Table())
                        {
                                using (Tr())
                                {
                                        using (Td())
                                        {
                                                using (Div(classes: "form-group"))
                                                {
                                                        using (Label())
                                                                Write(ManagerServer.Globalization.Strings.Date);
                                                        using (Div(classes: "controls"))
                                                        {
                                                                InputDate("Date");
                                                        }
                                                }
                                        }

                                        using (Td(styles: "padding-left: 10px"))
                                        {
                                                using (Div(classes: "form-group"))
                                                {
                                                        using (Label())
                                                                Write(ManagerServer.Globalization.Strings.Reference);
                                                        using (Div(classes: "input-group"))
                                                        {
                                                                using (Span(classes: "input-group-addon"))
                                                                        Write("#");
                                                                InputText(classes: "form-control input-sm", styles: "width: 80px; text-align: center", data_bind: "value: Reference");
                                                        }
                                                }
                                        }
                                }
                        }

                        using (Table())
                        {
                                using (Tr())
                                {
                                        using (Td())
                                        {
                                                using (Div(classes: "form-group"))
                                                {
                                                        using (Label())
                                                                Write(ManagerServer.Globalization.Strings.BankAccount);
                                                        // The Suspense text is the placeholder shown while
                                                        // no bank account is chosen.
                                                        using (Div(classes: "controls"))
                                                                Select2WithAutocomplete("BankAccount",
                                                                        styles: "width: 300px",
                                                                        url: new BankAccountAutocomplete() { FileID = FileID }.ToUrl(),
                                                                        placeholder: ManagerServer.Globalization.Strings.Suspense);
                                                }
                                        }

                                        using (Td())
                                        {
                                                using (Div(classes: "form-group"))
                                                {
                                                        using (Label())
                                                                Write(ManagerServer.Globalization.Strings.Status);
                                                        using (Div(classes: "controls"))
                                                        {
                                                                using (Select(data_bind: "value: BankClearStatus, select2"))
                                                                {
                                                                        Option(value: Manager.Model.Enums.BankClearStatus.Cleared.ToString(), text: ManagerServer.Globalization.Strings.Cleared);
                                                                        Option(value: Manager.Model.Enums.BankClearStatus.Pending.ToString(), text: ManagerServer.Globalization.Strings.Pending);
                                                                }
                                                        }
                                                }
                                        }

                                        using (Td())
                                        {
                                                // The clear-date group is shown only while the
                                                // status equals Cleared.ToString(). It must match
                                                // the option value written above, or the date would
                                                // never appear.
                                                using (Div(classes: "form-group", data_bind: "visible: BankClearStatus() == '" + Manager.Model.Enums.BankClearStatus.Cleared.ToString() + "'"))
                                                {
                                                        using (Label())
                                                                Write("&nbsp;");
                                                        using (Div(classes: "controls"))
                                                                InputDate("BankClearDate", ManagerServer.Globalization.Strings.Date);
                                                }
                                        }
                                }
                        }

                        using (Div(classes: "form-group"))
                        {
                                using (Label())
                                        Write(ManagerServer.Globalization.Strings.Payer);
                                using (Div(classes: "controls"))
                                {
                                        InputStringAutocomplete("Payer", styles: "width: 300px",
                                                url: new BankAccounts.ContactAutocomplete() { FileID = FileID }.ToUrl());
                                }
                        }

                        using (Div(classes: "form-group"))
                        {
                                using (Label())
                                        Write(ManagerServer.Globalization.Strings.Description);
                                InputText(classes: "form-control input-sm", styles: "width: 500px", data_bind: "textInput: Description");
                        }

                        // The lines table reads its currency from the currency of the chosen bank
                        // account.
                        this.DisplayLines("Lines", FileID,
                                currencyExpression: "BankAccount().currency");

                        // The location picker is written only when the file holds at least one
                        // InventoryLocation.
                        if (Objects.Get(FileID.Value).OfType<Manager.Model.InventoryLocation>().Any())
                        {
                                using (Div(classes: "form-group"))
                                {
                                        using (Label())
                                                Write(ManagerServer.Globalization.Strings.Location);
                                        using (Div(classes: "controls"))
                                        {
                                                Select2WithAutocomplete("InventoryLocation",
                                                        styles: "width: 300px",
                                                        url: new Settings.InventoryLocations.InventoryLocationAutocomplete() { FileID = FileID }.ToUrl(),
                                                        placeholder: ManagerServer.Globalization.Strings.UnspecifiedLocation);
                                        }
                                }
                        }


                        using (Div(classes: "form-group"))
                        {
                                using (Label())
                                        Write(ManagerServer.Globalization.Strings.Notes);
                                Textarea(classes: "form-control input-sm", styles: "width: 400px; height: 100px", data_bind: "value: Notes");
                        }
                }

                /// <summary>
                /// Each line on the billable expenses asset account gets a new Disbursement key if
                /// it has none. An existing key is kept, so saving the receipt again does not
                /// change it. A null Lines array skips the loop.
                /// </summary>
                protected override void BeforeCreateOrUpdate(Manager.Model.BankReceipt o)
                {
                        if (o.Lines != null)
                        {
                                foreach (var x in o.Lines)
                                {
                                        if (x.Account == Manager.Model.ChartOfAccounts.BillableExpensesAssetAccount &&
                                            !x.Disbursement.HasValue)
                                                x.Disbursement = Guid.NewGuid();
                                }
                        }
                }
        }
}
