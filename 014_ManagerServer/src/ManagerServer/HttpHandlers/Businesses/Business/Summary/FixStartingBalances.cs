/*
 * Offers a one-off conversion of starting balances from accrual to cash basis, for businesses with
 * an obsolete StartDate record. A GET shows a preview table built by Recalculate(isPost: false).
 * The form's POST runs Recalculate(isPost: true), which rebuilds the same journal lines from the
 * general ledger, rewrites invoices issued before the start date, and saves a journal entry plus
 * the flagged StartDate in a single Process call. The POST then redirects back to the GET, which
 * finds the flag set and prints only the success message.
 */
using HttpFramework.Html;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Obsolete.Obsolete72;
using Manager.Query.GeneralLedger;
using ManagerServer.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ManagerServer.HttpHandlers.Businesses.Business.Summary
{
    internal sealed class FixStartingBalances : BusinessTemplate
    {
        internal override string GetTitle()
        {
            return "Fix Starting Balances";
        }

        protected override void InnerGet2()
        {
            var startDate = Manager.ApplicationData.Get(FileID).Single<Manager.Model.Obsolete.Obsolete72.StartDate>();

            // Without a start date there is nothing before it to convert, so the page stops here.
            if (!startDate.Date.HasValue)
            {
                Write("Start date was not set which means this tool is not applicable.");
                return;
            }

            // StartingBalancesFixed is set by the POST path, so once a conversion has been posted
            // this message replaces the tool.
            if (startDate.StartingBalancesFixed)
            {
                Write("Success. Starting balances have been converted from accrual to cash-basis.");
                return;
            }

            using (P())
            {
                Write("Starting balances are required to be entered on cash-basis.");
            }
            using (P())
            {
                Write("If you have entered your starting balances on accrual-basis, this screen re-calculates what it thinks your starting balances should be on cash-basis.");
            }

            // In preview mode Recalculate writes its rows straight into the output. It must
            // therefore be called inside this table, after the header row.
            using (var table = Table(@class: "table bordered-table", style: "width: auto; border: 1px solid #ccc"))
            {
                using (Tr())
                {
                    using (Td(style: "font-weight: bold; background-color: #eee"))
                        Write("Date");
                    using (Td(style: "font-weight: bold; background-color: #eee"))
                        Write("Account");
                    using (Td(style: "font-weight: bold; background-color: #eee; text-align: right"))
                        Write("Debit");
                    using (Td(style: "font-weight: bold; background-color: #eee; text-align: right"))
                        Write("Credit");
                }

                Recalculate(isPost: false);
            }

            using (P())
            {
                Write("Click <b>Update</b> button to accept the calculation which will adjust your starting balances.");
            }
            // The Update button posts back to this same page, which is handled by InnerPost.
            using (Form())
            {
                InputSubmit(class_: "btn btn-primary", style: "font-weight: bold", value: "Update");
            }
        }

        /// <summary>
        /// Builds a journal entry that reverses, per balance sheet account, the net effect of
        /// pre-start receipts, payments and invoice transactions, and balances it against retained
        /// earnings. In preview mode it renders each line as a table row. In post mode it renders
        /// nothing and saves the changes.
        /// </summary>
        private void Recalculate(bool isPost)
        {
            List<Manager.Model.Object> objects = new List<Manager.Model.Object>();
            var startDate = ApplicationData.Get(FileID).Single<Manager.Model.Obsolete.Obsolete72.StartDate>();
            var query = new Manager.Query.GeneralLedger.GeneralLedger(BusinessKey);
            // Only transactions dated strictly before the start date that come from a receipt, a
            // payment, or an invoice treated as a transaction are used.
            var transactions = query.Where(x => x.Date < startDate.Date.Value).Where(x => x.Receipt != null || x.Payment != null || x.SalesInvoiceAsTransaction != null || x.PurchaseInvoiceAsTransaction != null).ToArray();

            // The Key is a fixed GUID, so every run builds the journal entry with the same
            // identity.
            var journalEntry = new Manager.Model.JournalEntry
            {
                Key = new Guid("a7379f29-0853-4e40-baab-25fd03f051b5"),
                Date = startDate.Date!.Value,
                Narration = "Adjusting starting balances"
            };
            var lines = new List<Manager.Model.JournalEntry.Line>();


            foreach (var group in transactions.GroupBy(x => x.GeneralLedgerAccount))
            {
                // Profit and loss, payables, receivables, cash and retained earnings accounts get
                // no line. Retained earnings receives only the balancing line added further down.
                if (group.Key.IsProfitAndLossAccount ||
                    group.Key.IsAccountsPayable ||
                    group.Key.IsAccountsReceivable ||
                    group.Key.IsCashAtBank ||
                    group.Key.IsCashOnHand ||
                    group.Key.Key == Manager.Model.Object.GetGuidByType(typeof(Manager.Model.BalanceSheetRetainedEarningsAccount)))
                    continue;

                if (group.Key.IsInventoryOnHand)
                {
                    // Inventory on hand is split per inventory item, so each item gets its own
                    // line with InventoryItem set.
                    foreach (var subGroup in group.GroupBy(x => x.InventoryItem))
                    {
                        // The net amount is negated to reverse it. For example, transactions
                        // summing to 150 give -150, which becomes a credit of 150.
                        var value = subGroup.Sum(x => x.BaseAmount) * -1M;
                        if (value == 0)
                            continue;
                        lines.Add(new JournalEntry.Line
                        {
                            Account = group.Key.Key,
                            InventoryItem = subGroup.Key.Key,
                            Debit = GetDebitAmount(value) ?? 0,
                            Credit = GetCreditAmount(value) ?? 0,
                        });
                        if (!isPost)
                        {
                            using (Tr())
                            {
                                using (Td())
                                    Write(startDate.Date.Value.ToLocalShortDisplayString());
                                using (Td())
                                    Write(group.Key.GetName() + " - " + subGroup.Key.GetName());
                                using (Td(style: "text-align: right"))
                                    Write(GetDebitAmount(value).ToNumberString());
                                using (Td(style: "text-align: right"))
                                    Write(GetCreditAmount(value).ToNumberString());
                            }
                        }
                    }
                }
                else
                {
                    var value = group.Sum(x => x.BaseAmount) * -1M;
                    // Accounts whose transactions net to zero produce neither a line nor a preview
                    // row.
                    if (value == 0)
                        continue;
                    lines.Add(new JournalEntry.Line
                    {
                        Account = group.Key.Key,
                        Debit = GetDebitAmount(value) ?? 0,
                        Credit = GetCreditAmount(value) ?? 0,
                    });
                    if (!isPost)
                    {
                        using (Tr())
                        {
                            using (Td())
                                Write(startDate.Date.Value.ToLocalShortDisplayString());
                            using (Td())
                                Write(group.Key.GetName());
                            using (Td(style: "text-align: right"))
                                Write(GetDebitAmount(value).ToNumberString());
                            using (Td(style: "text-align: right"))
                                Write(GetCreditAmount(value).ToNumberString());
                        }
                    }
                }
            }

            if (lines.Any())
            {
                // Credits minus debits. For example, a credit line of 150 and a debit line of 40
                // give 110, which is added as a retained earnings debit of 110, so both sides
                // total 150.
                var sum = lines.Sum(x => x.Credit ?? 0) - lines.Sum(x => x.Debit ?? 0);
                if (sum != 0)
                {
                    lines.Add(new JournalEntry.Line
                    {
                        Account = Manager.Model.Object.GetGuidByType(typeof(Manager.Model.BalanceSheetRetainedEarningsAccount)),
                        Debit = GetDebitAmount(sum) ?? 0,
                        Credit = GetCreditAmount(sum) ?? 0,
                    });
                    if (!isPost)
                    {
                        using (Tr())
                        {
                            using (Td())
                                Write(startDate.Date.Value.ToLocalShortDisplayString());
                            using (Td())
                                Write(Strings.Retained_earnings);
                            using (Td(style: "text-align: right"))
                                Write(GetDebitAmount(sum).ToNumberString());
                            using (Td(style: "text-align: right"))
                                Write(GetCreditAmount(sum).ToNumberString());
                        }
                    }
                }
            }
            else if (!isPost)
            {
                using (Tr())
                {
                    using (Td(colspan: 5))
                        Write("It looks like your starting balances on cash-basis and accrual-basis are the same so no change to your starting balances required.");
                }
            }

            // The invoice rewrites below happen only when posting, never in the preview.
            if (isPost)
            {

                foreach (var item in ApplicationData.Get(FileID).OfType<Manager.Model.PurchaseInvoice>().Where(x => x.IssueDate < startDate.Date!.Value))
                {
                    if (item.Lines != null)
                    {
                        foreach (var line in item.Lines)
                        {
                            // Quantity is folded into the unit price. For example, Qty 3 at 20
                            // becomes a price of 60 with Qty cleared. The invoice is added once
                            // per changed line, and Distinct later drops repeats.
                            if (line.Qty.HasValue)
                            {
                                line.PurchaseUnitPrice *= line.Qty.Value;
                                line.Qty = null;
                                objects.Add(item);
                            }
                        }
                    }
                }

                foreach (var item in ApplicationData.Get(FileID).OfType<Manager.Model.SalesInvoice>().Where(x => x.IssueDate < startDate.Date!.Value))
                {
                    if (item.Lines != null)
                    {
                        foreach (var line in item.Lines)
                        {
                            // Lines whose Item does not resolve to an inventory item are left
                            // unchanged. Matching lines lose the item and post to that item's
                            // income account instead.
                            var inventoryItem = ApplicationData.Get(FileID).SingleOrDefault<InventoryItem>(line.Item);
                            if (inventoryItem == null)
                                continue;

                            line.Item = null;
                            line.Account = inventoryItem.GetIncomeAccount();
                            objects.Add(item);
                        }
                    }
                }

                // The journal entry is saved only when at least one line was produced.
                if (lines.Any())
                {
                    journalEntry.Lines = lines.ToArray();
                    objects.Add(journalEntry);
                }

                // The flag is set even when no lines were needed, so the page shows success
                // afterwards either way.
                startDate.StartingBalancesFixed = true;
                objects.Add(startDate);

                // All changed invoices, the journal entry and StartDate go through a single
                // Process call, made under the current user's name.
                Manager.ApplicationData.Process(FileID, objects.Distinct<Manager.Model.Object>().ToArray(), GetUserName()!, null);
            }
        }

        /// <summary>
        /// Positive values are debits and are returned unchanged. Zero and negative values return
        /// null.
        /// </summary>
        public decimal? GetDebitAmount(decimal value)
        {
            if (value > 0)
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Negative values are credits and are returned as their absolute value, so -25 gives 25.
        /// Zero and positive values return null.
        /// </summary>
        public decimal? GetCreditAmount(decimal value)
        {
            if (value < 0)
            {
                return value * -1M;
            }
            return null;
        }

        protected override Task InnerPost()
        {
            Recalculate(isPost: true);

            // Redirecting to the GET makes the page reread StartDate, so it shows the success
            // message rather than a fresh preview.
            Response.Redirect(ToUrl());
            return Task.CompletedTask;
        }
    }
}
