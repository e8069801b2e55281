/*
 * Renders a report page for one general ledger account over a date window and accounting basis.
 * When the account is a control account and no subaccount is chosen, each row is a subaccount with
 * its net balance, linking to a copy of this handler narrowed to that subaccount. Otherwise each
 * row is a transaction with debit and credit split, plus a running balance when the table is
 * neither sorted nor searched. PreGet builds the breadcrumb back to the summary page and, for a
 * subaccount view, to the whole-account view. Contra negates balances and quantities so figures
 * read from the opposite side.
 */
using HttpFramework.Html;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;
using Manager.Query;
using ManagerServer.Extensions;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using Model = Manager.Model;
using Query = Manager.Query;

namespace ManagerServer.HttpHandlers.Businesses.Business.Summary
{
    class SummaryTransactions2 : Table
    {
        public AccountingBasis AccountingBasis;
        /// <summary>
        /// Optional inclusive lower bound on transaction date; null lists everything up to To.
        /// </summary>
        public DateTime? From;
        /// <summary>
        /// Inclusive upper bound; the running balance in GetRows starts from the total at this
        /// date.
        /// </summary>
        public DateTime To;
        public Guid Account;
        /// <summary>
        /// Only narrows the rows when Account is a control account; it also switches the layout
        /// from subaccount totals to transactions.
        /// </summary>
        public Guid? Subaccount;
        /// <summary>
        /// When set, balances and quantities are multiplied by -1 before display.
        /// </summary>
        public bool Contra;
        /// <summary>
        /// When not blank it replaces the account name as the page title.
        /// </summary>
        public string Name;

        /// <summary>
        /// First breadcrumb entry, a link to the Summary page of the same file; overridable so
        /// other pages can supply a different parent.
        /// </summary>
        protected virtual void MakeParent()
        {
            using (Li())
            {
                var summary = new Summary { FileID = this.FileID };

                var url = summary.ToUrl();
                using (A(url))
                    Write(Strings.Summary);
            }
        }

        protected override void PreGet()
        {
            using (Ol(@class: "breadcrumb"))
            {
                MakeParent();

                if (Subaccount != null)
                {
                    // MemberwiseClone copies every field, so the link keeps the same period, basis
                    // and Contra; clearing Subaccount and Name turns it into the whole-account
                    // view titled by the account name.
                    var parent = (SummaryTransactions2)MemberwiseClone();

                    parent.Subaccount = null;
                    parent.Name = null;

                    using (Li())
                    using (A(parent.ToUrl()))
                        Write(GetAccountName());
                }

                using (Li(@class: "active"))
                    Write(GetTitle());
            }
        }

        /// <summary>
        /// Falls back to the account name, which is empty if Account is not among the file's
        /// accounts.
        /// </summary>
        protected override string GetTitle()
        {
            if (!string.IsNullOrWhiteSpace(Name))
                return Name;
            return GetAccountName();
        }

        protected override Column[] GetColumns()
        {
            // This test must agree with the one in GetRows so each row has as many cells as there
            // are columns: two for the subaccount layout, nine or ten for the transaction layout.
            var account = GeneralLedgerAccounts2.GetAccounts(Objects, FileID.Value).SingleOrDefault(x => x.Key == Account);

            var columns = new List<Column>();

            if (account != null && account.ControlAccountType != null && Subaccount == null)
            {
                columns.Add(new Column { Name = Strings.Name });
                columns.Add(new Column { Name = Strings.Balance, Type = typeof(decimal), IsBold = true, Sum = true });
            }
            else
            {
                columns.Add(new Column { Name = Strings.Date, Type = typeof(DateTime) });
                columns.Add(new Column { Name = Strings.Transaction, Type = typeof(int) });
                columns.Add(new Column { Name = "#", Type = typeof(int), IsOptional = true });
                columns.Add(new Column { Name = Strings.Description });
                columns.Add(new Column { Name = Strings.Contact, IsOptional = true });
                columns.Add(new Column { Name = Strings.Tax, Type = typeof(int), IsOptional = true });
                columns.Add(new Column { Name = Strings.Qty, Type = typeof(int), IsOptional = true });
                columns.Add(new Column { Name = Strings.Debit, Type = typeof(decimal), IsBold = true, Sum = true });
                columns.Add(new Column { Name = Strings.Credit, Type = typeof(decimal), IsBold = true, Sum = true });

                // Same condition as the running-balance cell in GetRows; a sorted or searched list
                // would make a running balance meaningless.
                if (SortBy == null && string.IsNullOrWhiteSpace(Term))
                    columns.Add(new Column { Name = Strings.Balance, Type = typeof(decimal), IsUnsortable = true });
            }

            return columns.ToArray();
        }

        protected override IEnumerable<Row> GetRows()
        {
            var baseCurrency = this.GetBaseCurrencyGuid();

            // Passed to each transaction's edit link so editing can return to this page.
            var parent = ToReferrer();

            var rows = new List<Row>();

            var taxes = this.GetActiveTaxCodes().ToDictionary(x => x.Key, x => x.Name);
            var items = Objects.Get(FileID.Value).OfType<Model.InventoryItem>().ToDictionary(x => x.Key);

            var account = GeneralLedgerAccounts2.GetAccountsWithTransactions(Objects, FileID.Value, AccountingBasis).SingleOrDefault(x => x.Key == Account);

            if (account != null)
            {
                // Both date bounds are inclusive; an empty result yields an empty table, not an
                // error.
                var transactions = account.Transactions.Where(x => x.Date <= To).ToArray();
                if (From != null)
                    transactions = transactions.Where(x => x.Date >= From.Value).ToArray();

                if (account.ControlAccountType != null && Subaccount == null)
                {
                    // Maps subaccount keys to display labels. Dictionary.Add throws if the same
                    // key occurs under two of these object types.
                    var names = new Dictionary<Guid, string>();
                    foreach (var item in Objects.Get(FileID.Value).OfType<Model.SalesInvoice>())
                        names.Add(item.Key, Strings.Invoice + " #" + item.Reference);
                    foreach (var item in Objects.Get(FileID.Value).OfType<Model.PurchaseInvoice>())
                        names.Add(item.Key, Strings.Invoice + " #" + item.Reference);
                    foreach (var item in Objects.Get(FileID.Value).OfType<Model.Customer>())
                        names.Add(item.Key, item.Name);
                    foreach (var item in Objects.Get(FileID.Value).OfType<Model.Supplier>())
                        names.Add(item.Key, item.Name);
                    foreach (var item in Objects.Get(FileID.Value).OfType<Model.Employee>())
                        names.Add(item.Key, item.Name);
                    foreach (var item in Objects.Get(FileID.Value).OfType<Model.CapitalAccount>())
                        names.Add(item.Key, item.Name);
                    foreach (var item in Objects.Get(FileID.Value).OfType<Model.BankAccount>())
                        names.Add(item.Key, item.Name);
                    foreach (var item in Objects.Get(FileID.Value).OfType<Model.CashAccount>())
                        names.Add(item.Key, item.Name);
                    foreach (var item in Objects.Get(FileID.Value).OfType<Model.InventoryItem>())
                        names.Add(item.Key, (item.Code + " " + item.Name).Trim());
                    foreach (var item in Objects.Get(FileID.Value).OfType<Model.FixedAsset>())
                        names.Add(item.Key, item.Name);
                    foreach (var item in Objects.Get(FileID.Value).OfType<Model.IntangibleAsset>())
                        names.Add(item.Key, item.Name);
                    foreach (var item in Objects.Get(FileID.Value).OfType<Model.ExpenseClaimsPayer>())
                        names.Add(item.Key, item.Name);
                    foreach (var item in Objects.Get(FileID.Value).OfType<Model.SpecialAccount>())
                        names.Add(item.Key, item.Name);

                    // Groups by the subaccount key, labels unknown keys with the Guid text, and
                    // drops groups that net to zero, e.g. entries of 100 and -100 for one customer
                    // produce no row.
                    foreach (var subaccount in transactions.GroupBy(x => x.Account)
                        .Select(x => new { Key = x.Key, Name = names.ContainsKey(x.Key) ? names[x.Key] : x.Key.ToString(), Balance = x.Sum(y => y.BaseAmount) })
                        .Where(x => x.Balance != 0).OrderBy(x => x.Name).ToArray())
                    {
                        // The clone keeps period, basis and Contra; clearing Term keeps the
                        // current search from carrying into the subaccount page.
                        var url = (SummaryTransactions2)MemberwiseClone();
                        url.Name = subaccount.Name;
                        url.Term = null;
                        url.Subaccount = subaccount.Key;

                        var balance = subaccount.Balance;
                        if (Contra)
                            balance = balance * -1;

                        // The balance cell links to the subaccount view and is flagged when
                        // negative after the Contra flip.
                        rows.Add(new Row
                        {
                            Cells = new Cell[]
                            {
                                new Cell { Value = subaccount.Name },
                                new Cell { Value = new CurrencyAmount(balance, baseCurrency), HttpHandler = url, IsFlagged = balance < 0 }
                            }
                        });
                    }
                }
                else
                {
                    // Narrows the rows to the chosen subaccount's entries; the balance below then
                    // covers that subaccount alone.
                    if (account.ControlAccountType != null && Subaccount != null)
                        transactions = transactions.Where(x => x.Account == Subaccount.Value).ToArray();

                    // The closing balance at To, including intra-account entries that are not
                    // listed as rows; rows run newest first, so the running balance is walked
                    // backwards from here.
                    var balance = transactions.Sum(x => x.BaseAmount);
                    if (Contra)
                        balance = balance * -1;

                    foreach (var transaction in transactions.Where(x => x.IntraAccountTransaction == false).OrderByDescending(x => x.Date).ThenByDescending(x => x.Reference).ToArray())
                    {
                        var amount = transaction.BaseAmount;

                        decimal? qty = null;
                        // Quantity is shown only for the two inventory accounts or fixed asset
                        // transactions, and only when the transaction carries one.
                        if (Account == ChartOfAccounts.InventoryOnHand ||
                            Account == ChartOfAccounts.InventorySales ||
                            transaction.Type == Query.TransactionType.FixedAsset)
                        {
                            if (transaction.Qty != null)
                            {
                                qty = transaction.Qty.Value;

                                if (Contra)
                                    qty *= -1;
                            }
                        }

                        var cells = new List<Cell>();
                        cells.Add(new Cell { Value = transaction.Date });
                        cells.Add(new Cell { Value = transaction.GetTypeDisplayName() });
                        cells.Add(new Cell { Value = transaction.Reference });
                        cells.Add(new Cell { Value = transaction.Description });
                        cells.Add(new Cell { Value = transaction.Contact });
                        cells.Add(new Cell { Value = transaction.Tax != null && taxes.ContainsKey(transaction.Tax.Value) ? taxes[transaction.Tax.Value] : null });
                        cells.Add(new Cell { Value = qty });
                        // Positive amounts go in the debit column and negative ones in the credit
                        // column as a positive figure, e.g. -50 shows as a credit of 50.
                        cells.Add(new Cell { Value = amount > 0 ? new CurrencyAmount(amount, baseCurrency) : null });
                        cells.Add(new Cell { Value = amount < 0 ? new CurrencyAmount(amount * -1, baseCurrency) : null });

                        // For performance/simplicity's sake
                        if (SortBy == null && string.IsNullOrWhiteSpace(Term))
                        {
                            // Shows the balance after this transaction, then removes its amount to
                            // get the balance before it for the next, older row. Example: closing
                            // 300 and a newest amount of 100 give 300 on this row and 200 on the
                            // next; with Contra the balance starts at -300 and adding 100 gives
                            // -200.
                            cells.Add(new Cell { Value = new CurrencyAmount(balance, baseCurrency), IsFlagged = balance < 0 });
                            if (Contra)
                                balance = balance + amount;
                            else
                                balance = balance - amount;
                        }

                        // Edit carries the referrer so the editor can come back here; View opens
                        // the transaction read-only.
                        var row = new Row
                        {
                            Edit = transaction.GetUrl(FileID.Value, parent),
                            View = transaction.GetViewUrl(FileID.Value),
                            Cells = cells.ToArray()
                        };
                        rows.Add(row);
                    }
                }
            }

            return rows.ToArray();
        }

        private string GetAccountName()
        {
            // Uses the full account list rather than the one behind GetColumns; ToDictionary
            // throws on a repeated key, and a missing Account gives an empty name.
            var accounts = GeneralLedgerAccounts.GetAllGeneralLedgerAccounts(Objects, FileID.Value).ToDictionary(x => x.Key, x => x.Name);
            if (!accounts.ContainsKey(Account))
                return string.Empty;

            return accounts[Account];
        }
    }
}
