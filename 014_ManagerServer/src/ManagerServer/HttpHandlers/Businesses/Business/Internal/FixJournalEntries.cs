/*
 * Rewrites transaction lines whose Account holds a customer or supplier key, so they post to the
 * Accounts receivable or Accounts payable control account instead. The original key is moved into
 * AccountsReceivableCustomer or AccountsPayableSupplier. Journal entries get only the customer
 * rewrite. Receipts and payments get both rewrites, and they also put back the stored key when it
 * is a profit and loss account. Customer, supplier and profit and loss keys are loaded into hash
 * sets first. Each scan stops once the change count equals 1000, and all changes are saved in one
 * Process call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Manager;
using Manager.Model;
using Manager.Model.Master;
using AccountKeys = Manager.Model.ChartOfAccounts;

namespace ManagerServer.HttpHandlers.Businesses.Business.Internal
{
    internal sealed class FixJournalEntries : BusinessTemplate
    {
        internal override string GetTitle()
        {
            return "FixJournalEntries";
        }

        protected override void InnerGet2()
        {
            using (Form())
            {
                InputSubmit();
            }
        }

        protected override Task InnerPost()
        {
            List<Manager.Model.Object> results = new List<Manager.Model.Object>();

            // These key sets are used for membership tests, to tell whether a line's Account holds
            // a customer, supplier or profit and loss key instead of a ledger account.
            HashSet<Guid> customers = new HashSet<Guid>(ApplicationData.Get(FileID).OfType<Customer>().Select(x => x.Key));
            HashSet<Guid> suppliers = new HashSet<Guid>(ApplicationData.Get(FileID).OfType<Supplier>().Select(x => x.Key));

            HashSet<Guid> profitAndLossStatementAccounts =
            new HashSet<Guid>(ApplicationData.Get(FileID).OfType<ProfitAndLossStatementAccount>().Select(x => x.Key));

            foreach (var x in ApplicationData.Get(FileID).OfType<JournalEntry>().ToArray())
            {
                if (x.Lines == null) continue;
                foreach (var y in x.Lines)
                {
                    if (y.Account.HasValue)
                    {
                        if (customers.Contains(y.Account.Value))
                        {
                            // The order matters: the customer key is copied out before Account is
                            // overwritten. For example, a line with Account = customer C ends with
                            // Account = AccountsReceivable and AccountsReceivableCustomer = C.
                            y.AccountsReceivableCustomer = y.Account;
                            y.Account = AccountKeys.AccountsReceivable;

                            // The entry is added once for each changed line, so results.Count and
                            // the 1000 limit below count changed lines. Distinct removes the
                            // repeats when saving.
                            results.Add(x);
                        }
                    }
                }

                // Checked after each whole entry, this ends the journal entry scan. The receipt
                // and payment scans still run and add to the same list.
                if (results.Count == 1000)
                {
                	break;
                }
            }

            foreach (var x in ApplicationData.Get(FileID).OfType<Receipt>().ToArray())
            {
                if (x.Lines == null) continue;
                foreach (var y in x.Lines)
                {
                    if (y.Account.HasValue)
                    {
                        if (customers.Contains(y.Account.Value))
                        {
                            y.AccountsReceivableCustomer = y.Account;
                            y.Account = AccountKeys.AccountsReceivable;

                            results.Add(x);
                        }

                        // This tests Account as it stands after the customer step above.
                        if (suppliers.Contains(y.Account.Value))
                        {
                            y.AccountsPayableSupplier = y.Account;
                            y.Account = AccountKeys.AccountsPayable;

                            results.Add(x);
                        }

                        // Repair broken combination 
                        if (y.Account == AccountKeys.AccountsPayable && profitAndLossStatementAccounts.Contains(y.AccountsPayableSupplier.Value))
                        {
                            // Undoes the move when the stored supplier key is a profit and loss
                            // account: Account gets that key back, while AccountsPayableSupplier
                            // keeps its value.
                            y.Account = y.AccountsPayableSupplier;
                            results.Add(x);
                        }

                        if (y.Account == AccountKeys.AccountsReceivable && profitAndLossStatementAccounts.Contains(y.AccountsReceivableCustomer.Value))
                        {
                            // The same undo for a stored customer key that is a profit and loss
                            // account.
                            y.Account = y.AccountsReceivableCustomer;
                            results.Add(x);
                        }

                    }
                }

                if (results.Count == 1000)
                {
                	break;
                }
            }

                // Payments go through the same customer, supplier and undo steps as receipts.
                foreach (var x in ApplicationData.Get(FileID).OfType<Payment>().ToArray())
                {
                    if (x.Lines == null) continue;
                    foreach (var y in x.Lines)
                    {
                        if (y.Account.HasValue)
                        {
                            if (customers.Contains(y.Account.Value))
                            {
                                y.AccountsReceivableCustomer = y.Account;
                                y.Account = AccountKeys.AccountsReceivable;

                                results.Add(x);
                            }

                            if (suppliers.Contains(y.Account.Value))
                            {
                                y.AccountsPayableSupplier = y.Account;
                                y.Account = AccountKeys.AccountsPayable;

                                results.Add(x);
                            }

                            // Repair broken combination 
                            if (y.Account == AccountKeys.AccountsPayable && profitAndLossStatementAccounts.Contains(y.AccountsPayableSupplier.Value))
                            {
                                y.Account = y.AccountsPayableSupplier;
                                results.Add(x);
                            }

                            if (y.Account == AccountKeys.AccountsReceivable && profitAndLossStatementAccounts.Contains(y.AccountsReceivableCustomer.Value))
                            {
                                y.Account = y.AccountsReceivableCustomer;
                                results.Add(x);
                            }
                        }
                    }

                    if (results.Count == 1000)
                    {
                    	break;
                    }
                }
            

            // Writes the number of adds, which can be larger than the number of distinct objects
            // saved.
            Write(results.Count.ToString());

            // Every changed entry is saved in one call, with entries that were added for several
            // lines collapsed by Distinct.
            ApplicationData.Process(FileID, results.Distinct().ToArray(), userName: "Jordan Sample", "Internal");

            return Task.CompletedTask;
        }
    }
}
