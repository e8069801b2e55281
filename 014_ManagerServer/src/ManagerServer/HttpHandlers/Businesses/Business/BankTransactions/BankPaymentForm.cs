/*
 * Builds the create and edit form for a bank payment. PreGet runs before rendering and shapes the
 * payment. For a new payment it seeds values from the handler's fields, optionally copies another
 * payment, and then links an invoice or account to the first line. For an existing payment it only
 * makes sure there is a line slot. InnerGet writes the markup, where strings such as "value:
 * Reference" are client-side binding expressions tied to the payment's properties.
 * BeforeCreateOrUpdate gives disbursement ids to billable-expense lines before the payment is
 * saved.
 */
using System;
using System.Linq;
using HttpFramework;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;
using Manager.Query;
using ManagerServer.HttpHandlers.Businesses.Business.BankAccounts;
using ManagerServer.Helpers.Forms;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankTransactions
{
    internal class BankPaymentForm : Form<BankPayment>
    {
        protected override string Text => Strings.Payment;
        /// <summary>
        /// Seed values, read only when creating (Key null). Clone names an existing payment whose
        /// fields are copied.
        /// </summary>
        public Guid? BankAccount, Invoice, Account, Clone;
        public DateTime? Date;
        public decimal Amount;
        public string Payee;
        public bool? Cleared;

        protected override DateTime? GetTransactionDate(BankPayment o)
        {
            return o.Date;
        }

        protected override void PreGet(BankPayment o)
        {
            // A null Key means a new payment. Every seed value below is applied only in this case.
            if (Key == null)
            {
                o.CustomFields = CustomFields.GetDefaultCustomFields(Objects, FileID.Value, typeof(BankPayment));
                o.Date = Date ?? DateTimeWithTimeZone.Today;
                o.BankAccount = BankAccount;
                o.Payee = Payee;
                o.Lines = new[] { new TransactionLine { Amount = Amount } };
                // New payments default to Cleared. Only an explicit Cleared=false makes them
                // Pending; leaving Cleared unset keeps them Cleared.
                o.BankClearStatus = BankClearStatus.Cleared;

                if (Cleared != null && !Cleared.Value)
                {
                    o.BankClearStatus = BankClearStatus.Pending;
                }

                // Cloning runs after the defaults, so it overwrites the date, bank account,
                // status, payee, custom fields and lines seeded above. The Amount line is then
                // replaced by the copied lines. Single throws unless exactly one payment has the
                // Clone key.
                if (Clone != null)
                {
                    var payment = Objects.Get(FileID.Value).OfType<BankPayment>().Single(x => x.Key == Clone.Value);

                    o.BankAccount = payment.BankAccount;
                    o.BankClearDate = payment.BankClearDate;
                    o.BankClearStatus = payment.BankClearStatus;
                    o.CustomFields = payment.CustomFields;
                    o.Description = payment.Description;
                    o.Date = payment.Date;
                    // Each line goes through its Clone method rather than sharing the source
                    // payment's line objects in the new array.
                    o.Lines = payment.Lines.Select(x => x.Clone()).ToArray();
                    o.Payee = payment.Payee;

                    // Keeps the handler's own BankAccount field in step with the copied payment.
                    BankAccount = payment.BankAccount;
                }

                // Invoice and Account are applied after any cloning, so they override the first
                // line even of a copied payment.
                if (Invoice != null)
                {
                    o.Lines[0].Invoice = Invoice.Value;
                }

                if (Account != null)
                {
                    o.Lines[0].Account = Account.Value;
                }
            }
            else
            {
                // An existing payment with no lines gets a one-element array whose entry is null,
                // leaving the line editor one empty slot.
                if (o.Lines == null || o.Lines.Length == 0)
                    o.Lines = new TransactionLine[1];
            }
        }

        protected override void InnerGet()
        {
            using (Table())
            using (Tr())
            {
                using (Td())
                using (Div(null, "form-group"))
                {
                    using (Label())
                        Write(Strings.Date);

                    using (Div(null, "controls"))
                    {
                        InputDate(nameof(Date));
                    }
                }

                using (Td("padding-left: 10px"))
                using (Div(null, "form-group"))
                {
                    using (Label())
                        Write(Strings.Reference);

                    using (Div(null, "input-group"))
                    {
                        using (Span(null, "input-group-addon"))
                            Write("#");

                        InputText(null, "form-control input-sm", null, "width: 80px; text-align: center",
                            null, null, false, null, "value: Reference");
                    }
                }
            }

            using (Table())
            using (Tr())
            {
                using (Td())
                using (Div(null, "form-group"))
                {
                    using (Label())
                        Write(Strings.BankAccount);


                    using (Div(null, "controls"))
                    {
                        // The options come from BankAccountAutocomplete for the same business. The
                        // empty choice is labelled as Suspense.
                        Select2WithAutocomplete(nameof(BankAccount), null, "width: 300px",
                            new BankAccountAutocomplete { FileID = FileID }.ToUrl(), Strings.Suspense);
                    }
                }

                using (Td())
                using (Div(null, "form-group"))
                {
                    using (Label())
                        Write(Strings.Status);

                    using (Div(null, "controls"))
                    {
                        using (Select(null, null, null, "value: BankClearStatus, select2"))
                        {
                            Option(null, null, null, BankClearStatus.Cleared.ToString(), null, Strings.Cleared);
                            Option(null, null, null, BankClearStatus.Pending.ToString(), null, Strings.Pending);
                        }
                    }
                }

                // The clear-date group shows on the client only while the bound BankClearStatus
                // equals the Cleared enum name.
                using (Td())
                using (Div(null, "form-group", null, "visible: BankClearStatus() == '" + BankClearStatus.Cleared + "'"))
                {
                    using (Label())
                        Write("&nbsp;");

                    using (Div(null, "controls"))
                    {
                        InputDate("BankClearDate", Strings.Date);
                    }
                }
            }

            using (Div(null, "form-group"))
            {
                using (Label())
                    Write(Strings.Payee);

                using (Div(null, "controls"))
                {
                    InputStringAutocomplete("Payee", null, "width: 300px", null, new ContactAutocomplete { FileID = FileID }.ToUrl());
                }
            }

            using (Div(null, "form-group"))
            {
                using (Label())
                    Write(Strings.Description);

                InputText(null, "form-control input-sm", null, "width: 500px",
                    null, null, false, null, "textInput: Description");
            }

            // Line amounts are computed in the selected bank account's currency, through the
            // client expression BankAccount().currency.
            DisplayLines(nameof(BankPayment.Lines), FileID, hiddenColumns: false,
                disbursement: true, numbers: false, description: true, locations: true, quantity: false, unit: false, positiveUnits: false,
                allocation: false, amounts: true, amountSort: false, requireRate:false, invoices: true, contacts: true, reveneues: false, accounts: true,
                enableAccountCreation: true, displayAmountInAccountCurrency: true, lastColumnPadding:false, currencyCalculation: "BankAccount().currency");

            // The location picker is rendered only when the business has at least one
            // InventoryLocation.
            if (Objects.Get(FileID.Value).OfType<InventoryLocation>().Any())
            {
                using (Div(null, "form-group"))
                {
                    using (Label())
                        Write(Strings.Location);

                    using (Div(null, "controls"))
                    {
                        Select2WithAutocomplete(nameof(InventoryLocation), null, "width: 300px",
                            new Settings.InventoryLocations.InventoryLocationAutocomplete { FileID = FileID }.ToUrl(),
                            Strings.UnspecifiedLocation);
                    }
                }
            }

            using (Div(null, "form-group"))
            {
                using (Label())
                    Write(Strings.Notes);

                Textarea(null, "form-control input-sm",
                    "width: 400px; height: 100px", null, null, null,
                    null, "value: Notes");
            }
        }

        protected override void BeforeCreateOrUpdate(BankPayment o)
        {
            if (o.Lines != null)
            {
                // Lines posted to the billable expenses asset account need a disbursement id, so a
                // new Guid is assigned only where none exists. Ids already set are kept, so saving
                // an edited payment does not replace them.
                foreach (var line in o.Lines)
                    if (line.Account == ChartOfAccounts.BillableExpensesAssetAccount && line.Disbursement == null)
                        line.Disbursement = Guid.NewGuid();
            }
        }
    }
}
