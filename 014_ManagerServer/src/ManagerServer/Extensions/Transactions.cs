/*
 * Builds one file's full list of ledger transactions on either cash or accrual basis. It starts
 * from the lines produced by records that implement ITransaction and adds the entries the ledger
 * derives by itself. Sanitize checks each raw line and moves it to Suspense when a required
 * reference is missing or unknown; CalculateTaxes then splits it into a net line plus tax
 * liability lines. GetTransactions walks these lines by ascending date, keeps running invoice,
 * customer-credit and supplier-credit balances, and posts advance, overpayment and credit
 * allocation pairs. Later passes reshape invoice lines for cash basis, settle work in progress and
 * disbursements, revalue foreign currency, cost inventory with InventoryOnHand averages and clear
 * disposed assets, all on one shared list.
 */
using Manager.Extensions;
using Manager.Model;
using ManagerServer.Extensions;
using ManagerServer.Globalization;
using System;
using Enums = Manager.Model.Enums;
using Master = Manager.Model.Master;
using System.Collections.Generic;
using System.Linq;

namespace ManagerServer.Extensions
{
    /// <summary>
    /// Static helpers with no fields; all state lives in locals of GetTransactions and in the
    /// context objects passed in.
    /// </summary>
    public static class Transactions
    {
        /// <summary>
        /// Splits one line into a net line plus one TaxLiability line per nonzero tax component,
        /// changing the input object. Each component amount is subtracted from the line's
        /// TransactionAmount, so the returned lines still add up to the original amount. Example:
        /// if CalculatePayableTaxAmounts returns a single component of 10 for an amount of 110, the
        /// original becomes 100, a TaxLiability line of 10 is added and TransactionTaxAmounts
        /// becomes [10]. On every return path the input line is the first element.
        /// </summary>
        static Transaction[] CalculateTaxes(LedgerContext context, Transaction transaction)
        {
            // A line without a tax code passes through untouched as a one-element array.
            if (!transaction.Tax.HasValue) return new Transaction[] { transaction };
            // An unknown tax code is cleared rather than raising an error, so the line is posted
            // gross with no tax lines.
            if (!context.TaxCodes.ContainsKey(transaction.Tax.Value))
            {
                transaction.Tax = null;
                return new Transaction[] { transaction };
            }
            // Tax is never split off lines on these control, cash, payroll and system accounts.
            // Their tax code is also cleared, so later code sees these lines as untaxed.
            if (transaction.Account == ChartOfAccounts.AccountsPayable
                || transaction.Account == ChartOfAccounts.AccountsReceivable
                || transaction.Account == ChartOfAccounts.CashAtBank
                || transaction.Account == ChartOfAccounts.TaxLiability
                || transaction.Account == ChartOfAccounts.RetainedEarnings
                || transaction.Account == ChartOfAccounts.AccumulatedDepreciation
                || transaction.Account == ChartOfAccounts.CurrencyGainLoss
                || transaction.Account == ChartOfAccounts.CustomerCredits
                || transaction.Account == ChartOfAccounts.Depreciation
                || transaction.Account == ChartOfAccounts.CapitalAccounts
                || transaction.Account == ChartOfAccounts.SupplierCredits
                || transaction.Account == ChartOfAccounts.PayrollLiabilities
                || transaction.Account == ChartOfAccounts.WagesAndSalaries
                || transaction.Account == ChartOfAccounts.EmployeeClearingAccount
                || transaction.Account == ChartOfAccounts.CashOnHand
                )
            {
                transaction.Tax = null;
                return new Transaction[] { transaction };
            }
            // The key exists because of the ContainsKey check above.
            var taxCode = context.TaxCodes[transaction.Tax.Value];
            // A zero payable rate keeps the tax code on the line but adds no tax lines and leaves
            // TransactionTaxAmounts unset.
            if (taxCode.GetPayableRateRate() == 0) return new Transaction[] { transaction };

            // The original line goes first and is reduced in place by the loop below.
            var transactions = new List<Transaction>();
            transactions.Add(transaction);
            var taxAmounts = new List<decimal>();
            // Each tuple pairs a tax component (Item1) with its amount (Item2), computed from the
            // gross amount and the file's decimal digits. The argument is evaluated once before
            // the loop starts, so the subtractions inside do not change the amounts being split.
            foreach (var taxAmount in taxCode.CalculatePayableTaxAmounts(transaction.TransactionAmount, context.NumberDecimalDigits))
                if (taxAmount.Item2 != 0)
                {
                    transaction.TransactionAmount -= taxAmount.Item2;
                    taxAmounts.Add(taxAmount.Item2);
                    // The tax line copies the source line's key, date, description, reference,
                    // type, contact, currency and cash flag, so it is reported with the same
                    // document. It carries no Tax code of its own.
                    transactions.Add(new Transaction()
                    {
                        TaxComponent = taxAmount.Item1,
                        Key = transaction.Key,
                        IsTaxTransaction = true,
                        Account = ChartOfAccounts.TaxLiability,
                        TransactionAmount = taxAmount.Item2,
                        TransactionCurrency = transaction.TransactionCurrency,
                        Date = transaction.Date,
                        Description = transaction.Description,
                        Reference = transaction.Reference,
                        Type = transaction.Type,
                        Contact = transaction.Contact,
                        IsCashTransaction = transaction.IsCashTransaction,
                    });
                }
            // Only nonzero components are kept, in the order returned; the cash-basis pass later
            // scales these amounts by its multiplier.
            transaction.TransactionTaxAmounts = taxAmounts.ToArray();

            return transactions.ToArray();
        }

        /// <summary>
        /// Checks that the reference required by the line's account exists in the context, and
        /// moves the line to Suspense instead of failing when that reference is missing or unknown.
        /// Some branches also fill in a party: the payer name for expense claims, and the invoice's
        /// customer or supplier for receivables and payables. The same object is changed and
        /// returned, which lets it be used directly in a LINQ Select. Lines on accounts not listed
        /// here come back unchanged.
        /// </summary>
        static Transaction Sanitize(GeneralLedgerContext context, Transaction transaction)
        {
            // A cash at bank line stays on its account only with a known bank account; the
            // currency pass later reads BankAccount.Value for these lines.
            if (transaction.Account == ChartOfAccounts.CashAtBank)
            {
                if (!transaction.BankAccount.HasValue)
                    transaction.Account = ChartOfAccounts.Suspense;
                else if (!context.BankAccounts.ContainsKey(transaction.BankAccount.Value))
                    transaction.Account = ChartOfAccounts.Suspense;
            }
            else if (transaction.Account == ChartOfAccounts.CashOnHand)
            {
                if (!transaction.CashAccount.HasValue)
                    transaction.Account = ChartOfAccounts.Suspense;
                else if (!context.CashAccounts.ContainsKey(transaction.CashAccount.Value))
                    transaction.Account = ChartOfAccounts.Suspense;
            }
            else if (transaction.Account == ChartOfAccounts.ExpenseClaims)
            {
                // For a known payer, the payer's name overwrites any Contact already on the line.
                if (!transaction.ExpenseClaimPayer.HasValue)
                    transaction.Account = ChartOfAccounts.Suspense;
                else if (!context.ExpenseClaimsPayers.ContainsKey(transaction.ExpenseClaimPayer.Value))
                    transaction.Account = ChartOfAccounts.Suspense;
                else transaction.Contact = context.ExpenseClaimsPayers[transaction.ExpenseClaimPayer.Value].Name;
            }
            else if (transaction.Account == ChartOfAccounts.AccountsReceivable)
            {
                // A line that this branch leaves on AccountsReceivable always has a SalesInvoice
                // that is a key of context.SalesInvoices. GetTransactions relies on this when it
                // indexes the invoice without checking.
                if (!transaction.SalesInvoice.HasValue)
                    transaction.Account = ChartOfAccounts.Suspense;
                else if (!context.SalesInvoices.ContainsKey(transaction.SalesInvoice.Value))
                    transaction.Account = ChartOfAccounts.Suspense;
                else
                    transaction.Customer = context.SalesInvoices[transaction.SalesInvoice.Value].To;
            }
            else if (transaction.Account == ChartOfAccounts.AccountsPayable)
            {
                // Payables follow the same rule against context.PurchaseInvoices, and take the
                // supplier from the invoice's From.
                if (!transaction.PurchaseInvoice.HasValue)
                    transaction.Account = ChartOfAccounts.Suspense;
                else if (!context.PurchaseInvoices.ContainsKey(transaction.PurchaseInvoice.Value))
                    transaction.Account = ChartOfAccounts.Suspense;
                else
                    transaction.Supplier = context.PurchaseInvoices[transaction.PurchaseInvoice.Value].From;
            }
            else if (transaction.Account == ChartOfAccounts.InventoryOnHand
                || transaction.Account == ChartOfAccounts.SalesInventory
                || transaction.Account == ChartOfAccounts.PurchasesInventory)
            {
                // Inventory lines default to a quantity of one. The default and the sign rule
                // below apply even when the line ends up in Suspense.
                transaction.Qty ??= 1;

                if (!transaction.InventoryItem.HasValue)
                    transaction.Account = ChartOfAccounts.Suspense;
                else if (!context.InventoryItems.ContainsKey(transaction.InventoryItem.Value))
                    transaction.Account = ChartOfAccounts.Suspense;
                // The quantity's sign is forced to follow the amount's sign. An amount of 50 with
                // Qty -2 becomes Qty 2, an amount of -50 with Qty 2 becomes Qty -2, and a zero
                // amount leaves the quantity as given.
                if (transaction.TransactionAmount > 0 && transaction.Qty.Value < 0)
                    transaction.Qty = transaction.Qty * -1;
                if (transaction.TransactionAmount < 0 && transaction.Qty.Value > 0)
                    transaction.Qty = transaction.Qty * -1;
            }
            else if (transaction.Account == ChartOfAccounts.CustomerCredits)
            {
                // Customer credits, recoverable disbursements and work in progress each require a
                // customer that is a key of context.Customers.
                if (!transaction.Customer.HasValue)
                    transaction.Account = ChartOfAccounts.Suspense;
                else if (!context.Customers.ContainsKey(transaction.Customer.Value))
                    transaction.Account = ChartOfAccounts.Suspense;
            }
            else if (transaction.Account == ChartOfAccounts.DisbursementsRecoverable)
            {
                if (!transaction.Customer.HasValue)
                    transaction.Account = ChartOfAccounts.Suspense;
                else if (!context.Customers.ContainsKey(transaction.Customer.Value))
                    transaction.Account = ChartOfAccounts.Suspense;
            }
            else if (transaction.Account == ChartOfAccounts.WorkInProgress)
            {
                if (!transaction.Customer.HasValue)
                    transaction.Account = ChartOfAccounts.Suspense;
                else if (!context.Customers.ContainsKey(transaction.Customer.Value))
                    transaction.Account = ChartOfAccounts.Suspense;
            }
            else if (transaction.Account == ChartOfAccounts.SupplierCredits)
            {
                // Supplier credits require a known supplier.
                if (!transaction.Supplier.HasValue)
                    transaction.Account = ChartOfAccounts.Suspense;
                else if (!context.Suppliers.ContainsKey(transaction.Supplier.Value))
                    transaction.Account = ChartOfAccounts.Suspense;
            }
            else if (transaction.Account == ChartOfAccounts.FixedAssets)
            {
                // Fixed asset lines require a known asset.
                if (!transaction.FixedAsset.HasValue)
                    transaction.Account = ChartOfAccounts.Suspense;
                else if (!context.FixedAssets.ContainsKey(transaction.FixedAsset.Value))
                    transaction.Account = ChartOfAccounts.Suspense;
            }
            else if (transaction.Account == ChartOfAccounts.EmployeeClearingAccount)
            {
                // Employee clearing lines require a known employee; the currency pass later reads
                // Employee.Value for them.
                if (!transaction.Employee.HasValue)
                    transaction.Account = ChartOfAccounts.Suspense;
                else if (!context.Employees.ContainsKey(transaction.Employee.Value))
                    transaction.Account = ChartOfAccounts.Suspense;
            }
            else if (transaction.Account == ChartOfAccounts.CapitalAccounts)
            {
                // Retained earnings entries skip the member checks and stay on CapitalAccounts as
                // they are.
                if (transaction.Type != TransactionType.RetainedEarningsEntry)
                {
                    // Every other capital line needs both a member and a member sub-account, and
                    // the member must be a key of context.CapitalAccounts.
                    if (!transaction.Member.HasValue
                        || !transaction.MemberAccount.HasValue)
                    {
                        transaction.Account = ChartOfAccounts.Suspense;
                    }
                    else if (!context.CapitalAccounts.ContainsKey(transaction.Member.Value))
                    {
                        transaction.Account = ChartOfAccounts.Suspense;
                    }
                    else if (transaction.MemberAccount.Value != Master.CapitalAccounts.ExpenseClaims
                        && !context.CapitalSubaccounts.ContainsKey(transaction.MemberAccount.Value))
                    {
                        // The ExpenseClaims sub-account is accepted without a lookup; every other
                        // sub-account must be a key of context.CapitalSubaccounts.
                        transaction.Account = ChartOfAccounts.Suspense;
                    }
                }
            }

            return transaction;
        }

        /// <summary>
        /// Running totals for one foreign currency account, kept in two forms: its balance in the
        /// account's own currency and the same balance in base currency.
        /// </summary>
        internal class Balance
        {
            /// <summary>
            /// Sum of AccountAmount for the account.
            /// </summary>
            public decimal AccountBalance;
            /// <summary>
            /// Sum of BaseAmount for the account. When AccountBalance is back to zero and this is
            /// not, the difference is posted as a currency adjustment and this is reset.
            /// </summary>
            public decimal BaseBalance;
        }

        /// <summary>
        /// Produces the file's complete transaction list for the given basis. The first pass posts
        /// credit advances, overpayments and automatic allocations date by date. Later passes then
        /// do the cash-basis splitting or the accrual work-in-progress and disbursement settlement,
        /// followed by currency revaluation, inventory costing, asset disposals and equity labels.
        /// Several passes read lines that earlier passes added, so the order of the passes matters.
        /// </summary>
        internal static Transaction[] GetTransactions(this HttpHandler httpHandler, Enums.AccountingBasis accountingBasis)
        {
            // The single output list; every later pass appends to it or changes its entries in
            // place.
            var transactions = new List<Transaction>();
            
            // FileID must have a value. The file's records are loaded once and shared by the
            // context and by the later manufacturing and write-off passes.
            var records = httpHandler.Objects.Get(httpHandler.FileID.Value);
            // Built from the records and the active tax codes. Its dictionaries of invoices,
            // parties, accounts and tax codes are the lookups that every step below indexes into.
            var context = new LedgerContext(records, httpHandler.GetActiveTaxCodes());
            // Automatic credit allocation is on unless a settings record with the
            // AutomaticCreditAllocations key exists and has Enabled set to false. A missing record
            // and a null Enabled both mean on, and more than one matching record makes
            // SingleOrDefault throw.
            var automaticCreditAllocation = (records.OfType<AutomaticCreditAllocations>().SingleOrDefault(x => x.Key == Manager.Serialization.AutomaticCreditAllocations)
                 ?? new AutomaticCreditAllocations()).Enabled ?? true;

            // Running AccountsReceivable balance per sales invoice, counting only lines dated on
            // or after the invoice's issue date. A positive value is still open and a negative one
            // is treated as an overpayment.
            var salesAllocations = context.SalesInvoices.ToDictionary(x => x.Key, x => 0m);
            // The same balance per purchase invoice for AccountsPayable, with the signs reversed:
            // a positive balance is the overpaid case and a negative one is still open.
            var purchaseAllocations = context.PurchaseInvoices.ToDictionary(x => x.Key, x => 0m);
            // Amounts posted against a sales invoice before its issue date. Those lines are parked
            // on CustomerCredits and moved back on the issue date; purchaseAllocationsAccount
            // plays the same role for purchases.
            var salesAllocationsAccount = context.SalesInvoices.ToDictionary(x => x.Key, x => 0m);
            var purchaseAllocationsAccount = context.PurchaseInvoices.ToDictionary(x => x.Key, x => 0m);
            // Running CustomerCredits balance per known customer; a negative value is credit that
            // can be allocated.
            var customerAllocations = context.Customers.ToDictionary(x => x.Key, x => 0m);
            // Running SupplierCredits balance per known supplier; a positive value is credit that
            // can be allocated.
            var supplierAllocations = context.Suppliers.ToDictionary(x => x.Key, x => 0m);
            // Invoices grouped by issue date, used to release parked advances on the day each
            // invoice is issued.
            var salesInvoicesByDate = context.SalesInvoices
                .GroupBy(x => x.Value.IssueDate)
                .ToDictionary(
                    x => x.Key,
                    x => x.ToArray()
                );
            var purchaseInvoicesByDate = context.PurchaseInvoices
                .GroupBy(x => x.Value.IssueDate)
                .ToDictionary(
                    x => x.Key,
                    x => x.ToArray()
                );
            // Each customer's invoices in allocation order: earliest due date first (the issue
            // date when there is no due date), with ties broken by reference. Invoices without a
            // customer are left out.
            var customerSalesInvoices = context.SalesInvoices.Values
                .Where(x => x.To.HasValue)
                .GroupBy(x => x.To.Value)
                .ToDictionary(
                    x => x.Key,
                    x => x
                    .OrderBy(y => y.DueDate ?? y.IssueDate)
                    .ThenBy(y => y.Reference)
                    .ToArray()
                );
            // The same ordering for each supplier's purchase invoices.
            var supplierPurchaseInvoices = context.PurchaseInvoices.Values
                .Where(x => x.From.HasValue)
                .GroupBy(x => x.From.Value)
                .ToDictionary(
                    x => x.Key,
                    x => x
                    .OrderBy(y => y.DueDate ?? y.IssueDate)
                    .ThenBy(y => y.Reference)
                    .ToArray()
                );

            // The raw-line pipeline. Every ITransaction record except form defaults yields its
            // lines, with null counting as none. Each line is sanitized, split for tax and given
            // its account amount, and the lines are then grouped by date in ascending order. The
            // query is deferred and runs when the loop below enumerates it.
            var transactionsByDate = records.OfType<ITransaction>().Where(x => !((Manager.Model.Object)x).IsFormDefault()).SelectMany(x => x.GetTransactions(context) ?? new Transaction[0])
                .Select(x => Sanitize(context, x))
                .SelectMany(x => CalculateTaxes(context, x))
                .Select(x => context.PopulateAccountAmount(x))
                .GroupBy(x => x.Date)
                .OrderBy(x => x.Key);

            foreach (var dateGroup in transactionsByDate)
            {
                // A date group before the file's start date is skipped whole: its lines are not
                // output, and none of the allocation steps below run for that date.
                if (context.StartDate.HasValue && context.StartDate.Value > dateGroup.Key)
                    continue;
                foreach (var transaction in dateGroup)
                {
                    // On cash basis, sales invoice write-offs and work-in-progress adjustments are
                    // dropped before they can affect any running balance.
                    if (accountingBasis == Enums.AccountingBasis.Cash 
                        && (transaction.Type == TransactionType.WriteOffSalesInvoice
                        || transaction.Type == TransactionType.WorkInProgressAdjustment))
                        continue;
                    // The line is added first; the branches below may still change its account and
                    // party on the same object.
                    transactions.Add(transaction);
                    // The invoice lookup relies on Sanitize having left only known invoices on
                    // this account.
                    if (transaction.Account == ChartOfAccounts.AccountsReceivable)
                    {
                        var salesInvoice = context.SalesInvoices[transaction.SalesInvoice.Value];
                        if (dateGroup.Key >= salesInvoice.IssueDate)
                        {
                            salesAllocations[transaction.SalesInvoice.Value] = salesAllocations[transaction.SalesInvoice.Value] + transaction.AccountAmount;
                        }
                        else
                        {
                            // A receivable line dated before its invoice's issue date is moved to
                            // CustomerCredits for the invoice's customer. Its amount goes into
                            // salesAllocationsAccount, not customerAllocations. Example: a -100
                            // line on the 1st against an invoice issued on the 5th becomes a -100
                            // customer credit that is released on the 5th.
                            transaction.Account = ChartOfAccounts.CustomerCredits;
                            transaction.Customer = salesInvoice.To;
                            salesAllocationsAccount[salesInvoice.Key] = salesAllocationsAccount[salesInvoice.Key] + transaction.AccountAmount;
                        }
                    }
                    else if (transaction.Account == ChartOfAccounts.AccountsPayable)
                    {
                        var purchaseInvoice = context.PurchaseInvoices[transaction.PurchaseInvoice.Value];
                        if (dateGroup.Key >= purchaseInvoice.IssueDate)
                        {
                            purchaseAllocations[transaction.PurchaseInvoice.Value] = purchaseAllocations[transaction.PurchaseInvoice.Value] + transaction.AccountAmount;
                        }
                        else
                        {
                            // Payable lines dated before the purchase invoice's issue date are
                            // parked on SupplierCredits in the same way.
                            transaction.Account = ChartOfAccounts.SupplierCredits;
                            transaction.Supplier = purchaseInvoice.From;
                            purchaseAllocationsAccount[purchaseInvoice.Key] = purchaseAllocationsAccount[purchaseInvoice.Key] + transaction.AccountAmount;
                        }
                    }
                    else if (transaction.Account == ChartOfAccounts.CustomerCredits)
                    {
                        // Only lines that were already on CustomerCredits reach this branch. Lines
                        // moved there by the branch above are not counted here, because this is an
                        // else-if on the same pass.
                        customerAllocations[transaction.Customer.Value] = customerAllocations[transaction.Customer.Value] + transaction.AccountAmount;
                    }
                    else if (transaction.Account == ChartOfAccounts.SupplierCredits)
                    {
                        supplierAllocations[transaction.Supplier.Value] = supplierAllocations[transaction.Supplier.Value] + transaction.AccountAmount;
                    }
                }

                // On an invoice's issue date, any amount parked before issue is moved back. The
                // receivable line gets the parked amount, CustomerCredits gets the opposite, and
                // the invoice balance grows by it. Example: parked -100 gives AccountsReceivable
                // -100, CustomerCredits +100 and an invoice balance lower by 100. This runs only
                // on dates that have a group in transactionsByDate.
                if (salesInvoicesByDate.ContainsKey(dateGroup.Key))
                    foreach (var item in salesInvoicesByDate[dateGroup.Key])
                    {
                        var currentCredit = salesAllocationsAccount[item.Key];
                        if (currentCredit == 0) continue;

                        // The currency is the invoice's foreign currency account when it has one,
                        // otherwise the base currency. Both lines use it as transaction and
                        // account currency.
                        Guid? predefinedCurrency = context.BaseCurrency;
                        if (context.ForeignCurrencyAccounts.ContainsKey(item.Key))
                            predefinedCurrency = context.ForeignCurrencyAccounts[item.Key];

                        var salesInvoice = context.SalesInvoices[item.Key];

                        var description = "Advance payment for sales invoice #" + salesInvoice.Reference + " allocated from customer credit account";
                        var transaction = new Transaction()
                        {
                            Account = ChartOfAccounts.AccountsReceivable,
                            SalesInvoice = item.Key,
                            Customer = salesInvoice.To,
                            TransactionAmount = currentCredit,
                            AccountAmount = currentCredit,
                            TransactionCurrency = predefinedCurrency,
                            AccountCurrency = predefinedCurrency,
                            Description = description,
                            Date = dateGroup.Key,
                            IsAutomaticEntry = true,
                            Type = TransactionType.AutoCustomerCreditAdvance
                        };
                        var oppositeTransaction = new Transaction()
                        {
                            Account = ChartOfAccounts.CustomerCredits,
                            Customer = salesInvoice.To,
                            TransactionAmount = currentCredit * -1,
                            AccountAmount = currentCredit * -1,
                            TransactionCurrency = predefinedCurrency,
                            AccountCurrency = predefinedCurrency,
                            Description = description,
                            Date = dateGroup.Key,
                            IsAutomaticEntry = true,
                            Type = TransactionType.AutoCustomerCreditAdvance
                        };
                        transactions.Add(transaction);
                        transactions.Add(oppositeTransaction);
                        // Clearing the parked amount means each release happens once.
                        salesAllocationsAccount[item.Key] = 0;
                        salesAllocations[item.Key] = salesAllocations[item.Key] + currentCredit;
                    }

                // Parked purchase amounts are released on the purchase invoice's issue date in the
                // same way, against SupplierCredits.
                if (purchaseInvoicesByDate.ContainsKey(dateGroup.Key))
                    foreach (var item in purchaseInvoicesByDate[dateGroup.Key])
                    {
                        var currentCredit = purchaseAllocationsAccount[item.Key];
                        if (currentCredit == 0) continue;

                        Guid? predefinedCurrency = context.BaseCurrency;
                        if (context.ForeignCurrencyAccounts.ContainsKey(item.Key))
                            predefinedCurrency = context.ForeignCurrencyAccounts[item.Key];

                        var purchaseInvoice = context.PurchaseInvoices[item.Key];
                        var description = "Advance payment for purchase invoice #" + purchaseInvoice.Reference + " allocated from supplier credit account";
                        var transaction = new Transaction()
                        {
                            Account = ChartOfAccounts.AccountsPayable,
                            PurchaseInvoice = item.Key,
                            Supplier = purchaseInvoice.From,
                            TransactionAmount = currentCredit,
                            AccountAmount = currentCredit,
                            TransactionCurrency = predefinedCurrency,
                            AccountCurrency = predefinedCurrency,
                            Description = description,
                            Date = dateGroup.Key,
                            IsAutomaticEntry = true,
                            Type = TransactionType.AutoSupplierCreditAdvance
                        };
                        var oppositeTransaction = new Transaction()
                        {
                            Account = ChartOfAccounts.SupplierCredits,
                            Supplier = purchaseInvoice.From,
                            TransactionAmount = currentCredit * -1,
                            AccountAmount = currentCredit * -1,
                            TransactionCurrency = predefinedCurrency,
                            AccountCurrency = predefinedCurrency,
                            Description = description,
                            Date = dateGroup.Key,
                            IsAutomaticEntry = true,
                            Type = TransactionType.AutoSupplierCreditAdvance
                        };
                        transactions.Add(transaction);
                        transactions.Add(oppositeTransaction);
                        purchaseAllocationsAccount[item.Key] = 0;
                        purchaseAllocations[item.Key] = purchaseAllocations[item.Key] + currentCredit;
                    }

                // Sales invoices whose balance has gone negative are overpaid, and the excess is
                // moved to the customer's credit. Example: a balance of -20 gives an amount of 20,
                // a receivable line of +20 that brings the invoice to zero, and a CustomerCredits
                // line of -20 added to the customer's balance. Invoices without a known customer
                // keep their negative balance. ToArray takes a snapshot so the dictionary can be
                // written inside the loop.
                foreach (var item in salesAllocations.Where(x => x.Value < 0).ToArray())
                {
                    var salesInvoice = context.SalesInvoices[item.Key];
                    if (salesInvoice.To.HasValue && customerAllocations.ContainsKey(salesInvoice.To.Value))
                    {
                        Guid? predefinedCurrency = context.BaseCurrency;
                        if (context.ForeignCurrencyAccounts.ContainsKey(item.Key))
                            predefinedCurrency = context.ForeignCurrencyAccounts[item.Key];

                        var description = "Overpayment on sales invoice #" + salesInvoice.Reference + " automatically transfered to customer credit account";
                        var amount = item.Value * -1;
                        var transaction = new Transaction()
                        {
                            Account = ChartOfAccounts.AccountsReceivable,
                            SalesInvoice = item.Key,
                            Customer = salesInvoice.To,
                            TransactionAmount = amount,
                            AccountAmount = amount,
                            TransactionCurrency = predefinedCurrency,
                            AccountCurrency = predefinedCurrency,
                            Description = description,
                            Date = dateGroup.Key,
                            IsAutomaticEntry = true,
                            Type = TransactionType.AutoSalesInvoiceOverpaymentToCustomerCredit
                        };
                        var oppositeTransaction = new Transaction()
                        {
                            Account = ChartOfAccounts.CustomerCredits,
                            Customer = salesInvoice.To,
                            TransactionAmount = amount * -1,
                            AccountAmount = amount * -1,
                            TransactionCurrency = predefinedCurrency,
                            AccountCurrency = predefinedCurrency,
                            Description = description,
                            Date = dateGroup.Key,
                            IsAutomaticEntry = true,
                            Type = TransactionType.AutoSalesInvoiceOverpaymentToCustomerCredit
                        };
                        transactions.Add(transaction);
                        transactions.Add(oppositeTransaction);
                        customerAllocations[salesInvoice.To.Value] += oppositeTransaction.AccountAmount;
                        salesAllocations[item.Key] = 0;
                    }
                }

                // Purchase balances above zero are overpaid. AccountsPayable gets -amount,
                // bringing the invoice to zero, and SupplierCredits gets +amount, raising the
                // supplier's credit. Example: a balance of 30 gives AccountsPayable -30 and
                // SupplierCredits +30.
                foreach (var item in purchaseAllocations.Where(x => x.Value > 0).ToArray())
                {
                    var purchaseInvoice = context.PurchaseInvoices[item.Key];
                    if (purchaseInvoice.From.HasValue && supplierAllocations.ContainsKey(purchaseInvoice.From.Value))
                    {
                        Guid? predefinedCurrency = context.BaseCurrency;
                        if (context.ForeignCurrencyAccounts.ContainsKey(item.Key))
                            predefinedCurrency = context.ForeignCurrencyAccounts[item.Key];

                        var description = "Overpayment on purchase invoice #" + purchaseInvoice.Reference + " automatically transfered to supplier credit account";
                        var amount = item.Value;
                        var transaction = new Transaction()
                        {
                            Account = ChartOfAccounts.AccountsPayable,
                            PurchaseInvoice = item.Key,
                            Supplier = purchaseInvoice.From,
                            TransactionAmount = amount * -1,
                            AccountAmount = amount * -1,
                            TransactionCurrency = predefinedCurrency,
                            AccountCurrency = predefinedCurrency,
                            Description = description,
                            Date = dateGroup.Key,
                            IsAutomaticEntry = true,
                            Type = TransactionType.AutoPurchaseInvoiceOverpaymentToSupplierCredit
                        };
                        var oppositeTransaction = new Transaction()
                        {
                            Account = ChartOfAccounts.SupplierCredits,
                            Supplier = purchaseInvoice.From,
                            TransactionAmount = amount,
                            AccountAmount = amount,
                            TransactionCurrency = predefinedCurrency,
                            AccountCurrency = predefinedCurrency,
                            Description = description,
                            Date = dateGroup.Key,
                            IsAutomaticEntry = true,
                            Type = TransactionType.AutoPurchaseInvoiceOverpaymentToSupplierCredit
                        };
                        transactions.Add(transaction);
                        transactions.Add(oppositeTransaction);
                        supplierAllocations[purchaseInvoice.From.Value] += oppositeTransaction.AccountAmount;
                        purchaseAllocations[item.Key] = 0;
                    }
                }

                // With allocation on, each customer with a negative credit balance has it applied
                // to their open invoices in the order of customerSalesInvoices. This happens after
                // the same day's advances and overpayments. The currency is the customer's own
                // when the file has a base currency and the customer has a currency set; otherwise
                // it is the base currency.
                if (automaticCreditAllocation)
                    foreach (var customerKey in customerAllocations.Where(x => x.Value < 0).Select(x => x.Key).ToArray())
                    {
                        var predefinedCurrency = context.BaseCurrency;
                        if (context.BaseCurrency.HasValue)
                        {
                            var customer = context.Customers[customerKey];
                            if (customer.Currency.HasValue)
                                predefinedCurrency = customer.Currency;
                        }
                        var balance = customerAllocations[customerKey];
                        if (customerSalesInvoices.ContainsKey(customerKey))
                            foreach (var invoice in customerSalesInvoices[customerKey])
                            {
                                // Stops as soon as the credit is used up.
                                if (balance == 0)
                                    break;
                                // Invoices already at zero are skipped.
                                var invoiceBalance = salesAllocations[invoice.Key];
                                if (invoiceBalance == 0) continue;
                                var allocation = 0m;
                                // The allocation is the smaller of the invoice balance and the
                                // available credit. Example: a credit of -50 and invoices of 30
                                // then 40 give allocations of 30 and then 20. Each pair lowers the
                                // invoice by the allocation and moves the credit toward zero,
                                // leaving -20 after the first invoice and 0 after the second.
                                if (invoiceBalance > balance * -1)
                                    allocation = balance * -1;
                                else
                                    allocation = invoiceBalance;

                                var description = "Automatic credit allocation to sales invoice #" + invoice.Reference;
                                var transaction = new Transaction()
                                {
                                    Account = ChartOfAccounts.AccountsReceivable,
                                    SalesInvoice = invoice.Key,
                                    Customer = customerKey,
                                    TransactionAmount = allocation * -1,
                                    TransactionCurrency = predefinedCurrency,
                                    AccountAmount = allocation * -1,
                                    AccountCurrency = predefinedCurrency,
                                    Description = description,
                                    Date = dateGroup.Key,
                                    Type = TransactionType.AutoCustomerCreditAllocation,
                                    IsAutomaticEntry = true
                                };
                                var oppositeTransaction = new Transaction()
                                {
                                    Account = ChartOfAccounts.CustomerCredits,
                                    Customer = customerKey,
                                    TransactionAmount = allocation,
                                    TransactionCurrency = predefinedCurrency,
                                    AccountAmount = allocation,
                                    AccountCurrency = predefinedCurrency,
                                    Description = description,
                                    Date = dateGroup.Key,
                                    Type = TransactionType.AutoCustomerCreditAllocation,
                                    IsAutomaticEntry = true
                                };
                                transactions.Add(transaction);
                                transactions.Add(oppositeTransaction);
                                salesAllocations[invoice.Key] += transaction.AccountAmount;
                                balance += oppositeTransaction.AccountAmount;

                            }
                        // The remaining credit is written back and carries forward to later date
                        // groups.
                        customerAllocations[customerKey] = balance;
                    }

                // Suppliers get the same allocation with the signs reversed: the supplier's credit
                // is positive, and each invoice's open amount is its negated payable balance. The
                // loop variable named customerKey holds a supplier key here.
                if (automaticCreditAllocation)
                    foreach (var customerKey in supplierAllocations.Where(x => x.Value > 0).Select(x => x.Key).ToArray())
                    {
                        var predefinedCurrency = context.BaseCurrency;
                        if (context.BaseCurrency.HasValue)
                        {
                            var supplier = context.Suppliers[customerKey];
                            if (supplier.Currency.HasValue)
                                predefinedCurrency = supplier.Currency.Value;
                        }
                        var balance = supplierAllocations[customerKey];
                        if (supplierPurchaseInvoices.ContainsKey(customerKey))
                            foreach (var invoice in supplierPurchaseInvoices[customerKey])
                            {
                                if (balance == 0)
                                    break;
                                // Negated so that an open purchase invoice, which has a negative
                                // payable balance, gives a positive open amount that can be
                                // compared with the positive credit.
                                var invoiceBalance = purchaseAllocations[invoice.Key] * -1;
                                if (invoiceBalance == 0) continue;
                                var allocation = 0m;
                                // The allocation is the smaller of the open amount and the credit.
                                // The AccountsPayable line of +allocation reduces the open
                                // balance, and the SupplierCredits line of -allocation reduces the
                                // credit.
                                if (invoiceBalance > balance)
                                    allocation = balance;
                                else
                                    allocation = invoiceBalance;

                                var description = "Automatic credit allocation to purchase invoice #" + invoice.Reference;
                                var transaction = new Transaction()
                                {
                                    Account = ChartOfAccounts.AccountsPayable,
                                    PurchaseInvoice = invoice.Key,
                                    Supplier = customerKey,
                                    TransactionAmount = allocation,
                                    TransactionCurrency = predefinedCurrency,
                                    AccountAmount = allocation,
                                    AccountCurrency = predefinedCurrency,
                                    Description = description,
                                    Date = dateGroup.Key,
                                    Type = TransactionType.AutoSupplierCreditAllocation,
                                    IsAutomaticEntry = true
                                };
                                var oppositeTransaction = new Transaction()
                                {
                                    Account = ChartOfAccounts.SupplierCredits,
                                    Supplier = customerKey,
                                    TransactionAmount = allocation * -1,
                                    TransactionCurrency = predefinedCurrency,
                                    AccountAmount = allocation * -1,
                                    AccountCurrency = predefinedCurrency,
                                    Description = description,
                                    Date = dateGroup.Key,
                                    Type = TransactionType.AutoSupplierCreditAllocation,
                                    IsAutomaticEntry = true
                                };
                                transactions.Add(transaction);
                                transactions.Add(oppositeTransaction);
                                purchaseAllocations[invoice.Key] += transaction.AccountAmount;
                                balance += oppositeTransaction.AccountAmount;

                            }
                        supplierAllocations[customerKey] = balance;
                    }
            }

            // Cash basis: invoice, credit note and debit note lines are removed unless they are
            // opening balances. Every receivable and payable line still in the list, including the
            // automatic entries above, is then replaced by a share of its invoice's item lines.
            if (accountingBasis == Enums.AccountingBasis.Cash)
            {
                transactions = transactions
                    .Where(x => x.IsOpeningBalance
                        || (x.Type != TransactionType.SalesInvoice
                        && x.Type != TransactionType.PurchaseInvoice
                        && x.Type != TransactionType.CreditNote
                        && x.Type != TransactionType.DebitNote))
                    .ToList();
                // Lines are grouped by sales invoice, and ToArray takes a snapshot so lines can be
                // removed and added while looping. Every line still on this account carries a
                // SalesInvoice, as Sanitize and the automatic entries above both ensure.
                foreach (var invoiceTransactionGroup in transactions.ToArray().Where(x => x.Account == ChartOfAccounts.AccountsReceivable).GroupBy(x => x.SalesInvoice.Value))
                {
                    var salesInvoice = context.SalesInvoices[invoiceTransactionGroup.Key];
                    var customer = salesInvoice.To.HasValue
                        && context.Customers.ContainsKey(salesInvoice.To.Value)
                        ? context.Customers[salesInvoice.To.Value] : null;

                    // The invoice's own lines are generated again from the record, sanitized and
                    // split for tax. Only its non-receivable, nonzero lines are kept; these are
                    // the items each payment is spread over.
                    var salesInvoiceTransactions = salesInvoice.GetTransactions(context) ?? new Transaction[0];
                    var itemTransactions = salesInvoiceTransactions.Select(x => Sanitize(context, x))
                        .Where(x => x.Account != ChartOfAccounts.AccountsReceivable)
                        .Where(x => x.TransactionAmount != 0);

                    var itemTransactionsWithTax = itemTransactions.SelectMany(x => CalculateTaxes(context, x)).ToArray();
                    // An invoice with no item lines leaves its receivable lines untouched.
                    if (!itemTransactionsWithTax.Any()) continue;

                    // The sum of the item and tax lines, used as the divisor for each payment's
                    // share.
                    var totalAmount = itemTransactionsWithTax.Sum(x => x.TransactionAmount);

                    foreach (var invoiceTransaction in invoiceTransactionGroup.ToArray())
                    {
                        // A zero total cannot be divided, so the receivable lines move to Suspense
                        // and stay in the list.
                        if (totalAmount == 0) invoiceTransaction.Account = ChartOfAccounts.Suspense;
                        else
                        {
                            transactions.Remove(invoiceTransaction);
                            // Each receivable line is removed and replaced by every item line
                            // scaled by its share. Example: if the item lines are -100 income and
                            // -10 tax, totalling -110, and the receivable line is -55, the
                            // multiplier is 0.5 and the new lines are -50 and -5, each rounded by
                            // context.Round.
                            var multiplier = invoiceTransaction.TransactionAmount / totalAmount;
                            foreach (var itemTransaction in itemTransactionsWithTax)
                            {
                                if (itemTransaction == null) continue;
                                // The copy takes its account, item, parties, asset, tracking code
                                // and tax data from the item line. It takes its date, key, type,
                                // reference, description, opening-balance flag, cash flag and
                                // currency from the receivable line. Quantity is scaled and
                                // rounded to four decimals away from zero, with one used when the
                                // item line has none. AccountAmount is not set here; the currency
                                // pass below calls PopulateBaseAmount on every line.
                                transactions.Add(new Transaction()
                                {
                                    IsCashTransaction = invoiceTransaction.IsCashTransaction,
                                    Contact = customer?.Name,

                                    Account = itemTransaction.Account,
                                    Item = itemTransaction.Item,
                                    InventoryItem = itemTransaction.InventoryItem,
                                    FixedAsset = itemTransaction.FixedAsset,
                                    Customer = itemTransaction.Customer,
                                    Supplier = itemTransaction.Supplier,
                                    Employee = itemTransaction.Employee,
                                    IsTaxTransaction = itemTransaction.IsTaxTransaction,
                                    Date = invoiceTransaction.Date,
                                    IsOpeningBalance = invoiceTransaction.IsOpeningBalance,
                                    Description = invoiceTransaction.Description,
                                    Reference = invoiceTransaction.Reference,
                                    TrackingCode = itemTransaction.TrackingCode,
                                    Key = invoiceTransaction.Key,
                                    Type = invoiceTransaction.Type,
                                    Tax = itemTransaction.Tax,
                                    Qty = Math.Round((itemTransaction.Qty ?? 1) * multiplier, 4, MidpointRounding.AwayFromZero),
                                    TransactionAmount =  context.Round(itemTransaction.TransactionAmount * multiplier),
                                    TransactionTaxAmounts = itemTransaction.TransactionTaxAmounts?.Select(x => context.Round(x * multiplier)).ToArray(),
                                    TransactionCurrency = invoiceTransaction.TransactionCurrency
                                });
                            }

                        }
                    }

                }
                // Payables are converted the same way, using the purchase invoice's lines and the
                // supplier's name as contact.
                foreach (var invoiceTransactionGroup in transactions.ToArray().Where(x => x.Account == ChartOfAccounts.AccountsPayable).GroupBy(x => x.PurchaseInvoice.Value))
                {
                    var purchaseInvoice = context.PurchaseInvoices[invoiceTransactionGroup.Key];
                    var supplier = purchaseInvoice.From.HasValue
                        && context.Suppliers.ContainsKey(purchaseInvoice.From.Value)
                        ? context.Suppliers[purchaseInvoice.From.Value] : null;

                    var invoiceTransactions = purchaseInvoice.GetTransactions(context) ?? new Transaction[0];
                    var itemTransactions = invoiceTransactions.Select(x => Sanitize(context, x))
                        .Where(x => x.Account != ChartOfAccounts.AccountsPayable)
                        .Where(x => x.TransactionAmount != 0);

                    var itemTransactionsWithTax = itemTransactions.SelectMany(x => CalculateTaxes(context, x)).ToArray();
                    if (!itemTransactionsWithTax.Any()) continue;

                    var totalAmount = itemTransactionsWithTax.Sum(x => x.TransactionAmount);

                    foreach (var invoiceTransaction in invoiceTransactionGroup.ToArray())
                    {
                        if (totalAmount == 0) invoiceTransaction.Account = ChartOfAccounts.Suspense;
                        else
                        {
                            transactions.Remove(invoiceTransaction);
                            var multiplier = invoiceTransaction.TransactionAmount / totalAmount;
                            foreach (var itemTransaction in itemTransactionsWithTax)
                            {
                                if (itemTransaction == null) continue;
                                transactions.Add(new Transaction()
                                {
                                    IsCashTransaction = invoiceTransaction.IsCashTransaction,
                                    Contact = supplier?.Name,

                                    Account = itemTransaction.Account,
                                    Item = itemTransaction.Item,
                                    InventoryItem = itemTransaction.InventoryItem,
                                    FixedAsset = itemTransaction.FixedAsset,
                                    Customer = itemTransaction.Customer,
                                    Supplier = itemTransaction.Supplier,
                                    Employee = itemTransaction.Employee,
                                    IsTaxTransaction = itemTransaction.IsTaxTransaction,
                                    Date = invoiceTransaction.Date,
                                    IsOpeningBalance = invoiceTransaction.IsOpeningBalance,
                                    Description = invoiceTransaction.Description,
                                    Reference = invoiceTransaction.Reference,
                                    TrackingCode = itemTransaction.TrackingCode,
                                    Key = invoiceTransaction.Key,
                                    Type = invoiceTransaction.Type,
                                    Tax = itemTransaction.Tax,
                                    Qty = Math.Round((itemTransaction.Qty ?? 1) * multiplier, 4, MidpointRounding.AwayFromZero),
                                    TransactionAmount = context.Round(itemTransaction.TransactionAmount * multiplier),
                                    TransactionTaxAmounts = itemTransaction.TransactionTaxAmounts?.Select(x => context.Round(x * multiplier)).ToArray(),
                                    TransactionCurrency = invoiceTransaction.TransactionCurrency,
                                });
                            }

                        }
                    }

                }
            }

            // Accrual basis: work in progress billed on a sales invoice is settled against earlier
            // write-off entries for the same invoice.
            if (accountingBasis == Enums.AccountingBasis.Accrual)
            {

                // WorkInProgress write-off lines, grouped by sales invoice.
                var salesAllocationsWithWorkInProgress = transactions.Where(x => x.Type == TransactionType.WriteOffSalesInvoice
                        && x.SalesInvoice.HasValue && x.Account == ChartOfAccounts.WorkInProgress)
                        .GroupBy(x => x.SalesInvoice.Value)
                        .ToDictionary(x => x.Key);

                // WorkInProgressIncome lines from sales invoices, grouped by the line's Key, which
                // is then used as the sales invoice key. Key must have a value on these lines.
                var salesAllocationsWithWorkInProgressIncome = transactions.Where(x => x.Type == TransactionType.SalesInvoice
                        && x.Account == ChartOfAccounts.WorkInProgressIncome)
                        .GroupBy(x => x.Key.Value)
                        .ToDictionary(x => x.Key);

                foreach (var invoiceKey in salesAllocationsWithWorkInProgressIncome)
                {
                    Func<Transaction, bool> filter = null;

                    // Uses the invoice's foreign currency account when the file has a base
                    // currency and the invoice has such an account.
                    Guid? predefinedCurrency = context.BaseCurrency;
                    if (context.BaseCurrency.HasValue)
                        if (context.ForeignCurrencyAccounts.ContainsKey(invoiceKey.Key))
                            predefinedCurrency = context.ForeignCurrencyAccounts[invoiceKey.Key];

                    // The first income line's date stands for the invoice date. Only write-offs
                    // dated on or before it count toward currentBalance.
                    var salesInvoiceDate = invoiceKey.Value.First().Date;
                    var currentBalance = 0m;
                    if (salesAllocationsWithWorkInProgress.ContainsKey(invoiceKey.Key))
                    {
                        var prevSalesEntries = salesAllocationsWithWorkInProgress[invoiceKey.Key];
                        filter ??= x => x.Date <= salesInvoiceDate;
                        currentBalance = prevSalesEntries.Where(filter).Sum(x => x.AccountAmount);
                    }
                    // balance is the total booked to WorkInProgressIncome for the invoice. A
                    // nonzero total is posted to WorkInProgress, with the opposite on
                    // WorkInProgressMovement, on the issue date.
                    var balance = invoiceKey.Value.Sum(x => x.TransactionAmount);
                    if (balance != 0)
                    {
                        var salesInvoice = context.SalesInvoices[invoiceKey.Key];
                        transactions.Add(new Transaction()
                        {
                            Account = ChartOfAccounts.WorkInProgress,
                            Customer = salesInvoice.To,
                            Description = Strings.SalesInvoice + " #" + salesInvoice.Reference,
                            AccountAmount = balance,
                            TransactionAmount = balance,
                            Date = salesInvoice.IssueDate,
                            Key = invoiceKey.Key,
                            Type = TransactionType.SalesInvoice,
                            SalesInvoice = invoiceKey.Key,
                            TransactionCurrency = predefinedCurrency,
                            AccountCurrency = predefinedCurrency,
                        });
                        transactions.Add(new Transaction()
                        {
                            Account = ChartOfAccounts.WorkInProgressMovement,
                            Customer = salesInvoice.To,
                            Description = Strings.SalesInvoice + " #" + salesInvoice.Reference,
                            TransactionAmount = balance * -1,
                            Date = salesInvoice.IssueDate,
                            Key = invoiceKey.Key,
                            Type = TransactionType.SalesInvoice,
                            SalesInvoice = invoiceKey.Key,
                            TransactionCurrency = predefinedCurrency
                        });
                    }
                    // Whatever is left after netting the invoiced amount against earlier
                    // write-offs is reversed out of work in progress. It is labelled a write-off,
                    // or a write-on when negative. Example: a balance of -300 and a currentBalance
                    // of 250 give a writeOff of -50, labelled write-on, with WorkInProgress +50
                    // and WorkInProgressMovement -50.
                    var writeOff = balance + currentBalance;
                    if (writeOff != 0)
                    {
                        var salesInvoice = context.SalesInvoices[invoiceKey.Key];
                        var description = Strings.WriteOff;
                        if (writeOff < 0) description = Strings.WriteOn;
                        // The customer name is joined on with the HTML entity for a minus sign.
                        if (salesInvoice.To.HasValue && context.Customers.ContainsKey(salesInvoice.To.Value))
                            description += " &minus; " + context.Customers[salesInvoice.To.Value].Name;
                        transactions.Add(new Transaction()
                        {
                            Account = ChartOfAccounts.WorkInProgress,
                            Customer = salesInvoice.To,
                            Description = description,
                            AccountAmount = writeOff * -1,
                            TransactionAmount = writeOff * -1,
                            Date = salesInvoice.IssueDate,
                            Key = invoiceKey.Key,
                            Type = TransactionType.WorkInProgressAdjustment,
                            SalesInvoice = invoiceKey.Key,
                            TransactionCurrency = predefinedCurrency,
                            AccountCurrency = predefinedCurrency
                        });
                        transactions.Add(new Transaction()
                        {
                            Account = ChartOfAccounts.WorkInProgressMovement,
                            Customer = salesInvoice.To,
                            Description = description,
                            TransactionAmount = writeOff,
                            Date = salesInvoice.IssueDate,
                            Key = invoiceKey.Key,
                            Type = TransactionType.WorkInProgressAdjustment,
                            SalesInvoice = invoiceKey.Key,
                            TransactionCurrency = predefinedCurrency
                        });
                    }
                }
            }

            // On both bases, a recoverable disbursement that is authorised to invoice and has a
            // write-off date is reversed and charged to UnrecoverableDisbursements. Both lines are
            // dated on the later of the write-off date and the line's own date. Example: a line of
            // 40 dated the 10th with a write-off date of the 3rd gives Recoverable -40 and
            // Unrecoverable +40 on the 10th.
            foreach (var item in transactions.Where(x => x.Account == ChartOfAccounts.DisbursementsRecoverable
                && x.DisbursementStatus == Enums.DisbursementStatus.AuthorisedToInvoice
                && x.DisbursementWriteOffDate.HasValue).ToArray())
            {
                var adjustmentDate = item.DisbursementWriteOffDate.Value;
                if (item.Date > adjustmentDate) adjustmentDate = item.Date;

                transactions.Add(new Transaction()
                {
                    Account = ChartOfAccounts.DisbursementsRecoverable,
                    Customer = item.Customer,
                    Date = adjustmentDate,
                    Description = item.Description,
                    AccountAmount = item.AccountAmount * -1,
                    TransactionAmount = item.TransactionAmount * -1,
                    TransactionCurrency = item.TransactionCurrency,
                    Type = TransactionType.ChargeableDisbursementsAdjustment
                });
                transactions.Add(new Transaction()
                {
                    Account = ChartOfAccounts.UnrecoverableDisbursements,
                    Customer = item.Customer,
                    Date = adjustmentDate,
                    Description = item.Description,
                    TransactionAmount = item.TransactionAmount,
                    TransactionCurrency = item.TransactionCurrency,
                    Type = TransactionType.ChargeableDisbursementsAdjustment
                });
            }

            // Accrual basis: disbursements invoiced to a customer are cleared against the
            // disbursement income on that invoice.
            if (accountingBasis == Enums.AccountingBasis.Accrual)
            {
                // Negated sum of DisbursementsIncome amounts on sales invoice lines, per invoice
                // Key.
                var salesInvoicesWithDisbursementIncome = transactions.Where(x => x.Type == TransactionType.SalesInvoice
                        && x.Account == ChartOfAccounts.DisbursementsIncome)
                        .GroupBy(x => x.Key.Value)
                        .ToDictionary(x => x.Key, x => x.Sum(y => y.TransactionAmount) * -1);

                // Invoiced recoverable disbursements, summed by AccountAmount, but only for
                // invoices that appear in the income dictionary above.
                var salesAllocationsWithDisbursementClearing = transactions.Where(x =>
                        x.Account == ChartOfAccounts.DisbursementsRecoverable
                        && x.DisbursementStatus == Enums.DisbursementStatus.Invoiced
                        && x.DisbursementSalesInvoice.HasValue
                        && salesInvoicesWithDisbursementIncome.ContainsKey(x.DisbursementSalesInvoice.Value)
                        )
                        .GroupBy(x => x.DisbursementSalesInvoice.Value)
                        .ToDictionary(x => x.Key, x => x.Sum(y => y.AccountAmount));


                foreach (var item in salesAllocationsWithDisbursementClearing)
                {
                    var balance = item.Value;
                    var disbursementIncome = salesInvoicesWithDisbursementIncome[item.Key];
                    var salesInvoice = context.SalesInvoices[item.Key];
                    // The invoice must have a customer that is a key of context.Customers. The
                    // customer's currency is used when the file has a base currency and the
                    // customer has one set.
                    var customer = context.Customers[salesInvoice.To.Value];
                    Guid? predefinedCurrency = context.BaseCurrency;
                    if (predefinedCurrency.HasValue && customer.Currency.HasValue)
                        predefinedCurrency = customer.Currency.Value;
                    // toWriteOn compares the income with the recoverable balance. Example: income
                    // 100 and a balance of 80 give 20, so Recoverable -80 and DisbursementsIncome
                    // +80. Income 100 and a balance of 120 give -20, so Recoverable -120,
                    // DisbursementsIncome +100 and UnrecoverableDisbursements +20. In both cases
                    // the added lines sum to zero.
                    var toWriteOn = disbursementIncome - balance;
                    transactions.Add(new Transaction()
                    {
                        Account = ChartOfAccounts.DisbursementsRecoverable,
                        Customer = salesInvoice.To,
                        Date = salesInvoice.IssueDate,
                        AccountAmount = balance * -1,
                        TransactionAmount = balance * -1,
                        TransactionCurrency = predefinedCurrency,
                        Type = TransactionType.ChargeableDisbursementsAdjustment
                    });
                    if (toWriteOn >= 0)
                        transactions.Add(new Transaction()
                        {
                            Account = ChartOfAccounts.DisbursementsIncome,
                            Customer = salesInvoice.To,
                            Date = salesInvoice.IssueDate,
                            TransactionAmount = balance,
                            TransactionCurrency = predefinedCurrency,
                            Type = TransactionType.ChargeableDisbursementsAdjustment
                        });
                    else
                    {
                        transactions.Add(new Transaction()
                        {
                            Account = ChartOfAccounts.DisbursementsIncome,
                            Customer = salesInvoice.To,
                            Date = salesInvoice.IssueDate,
                            TransactionAmount = disbursementIncome,
                            TransactionCurrency = predefinedCurrency,
                            Type = TransactionType.ChargeableDisbursementsAdjustment
                        });
                        transactions.Add(new Transaction()
                        {
                            Account = ChartOfAccounts.UnrecoverableDisbursements,
                            Customer = salesInvoice.To,
                            Date = salesInvoice.IssueDate,
                            TransactionAmount = toWriteOn * -1,
                            TransactionCurrency = predefinedCurrency,
                            Type = TransactionType.ChargeableDisbursementsAdjustment
                        });
                    }
                }

            }

            // Reused for each currency adjustment below.
            Guid? defaultCurrency;

            // One Balance per foreign currency account whose currency differs from the base
            // currency, keyed as in ForeignCurrencyAccounts. BaseCurrency.Value is read here, so a
            // base currency must be set whenever any foreign currency accounts exist.
            var currencyBalances = context.ForeignCurrencyAccounts.Where(x => x.Value != context.BaseCurrency.Value).ToDictionary(
                x => x.Key,
                x => new Balance()
            );

            // Groups are built from a snapshot and follow the order in which each date first
            // appears in the list. Balances carry over from one group to the next, and lines added
            // in this loop are not revisited.
            foreach (var transDate in transactions.ToArray().GroupBy(x => x.Date))
            {
                var currencyGain = 0m;
                foreach (var trans in transDate)
                {
                    // Every line, including lines from earlier passes, gets its base amount here.
                    // A line already in base currency whose base amount differs is forced to equal
                    // its account amount and is flagged as a conversion.
                    context.PopulateBaseAmount(trans);
                    if (context.BaseCurrency.HasValue && trans.AccountCurrency.HasValue)
                        if (trans.AccountCurrency == context.BaseCurrency.Value
                            && trans.AccountAmount != trans.BaseAmount)
                        {
                            trans.BaseAmount = trans.AccountAmount;
                            trans.CurrencyConversion = true;
                        }
                    // The gain (loss) balances the day: what its lines leave over is booked with the opposite sign.
                    currencyGain -= trans.BaseAmount;
                    // The control account is replaced by the matching reference so that balances
                    // are tracked per invoice, supplier, customer, employee, cash account or bank
                    // account. Lines on these accounts must carry that reference. Lines on any
                    // other account keep the account key and match only if that key is in
                    // currencyBalances.
                    var key = trans.Account;
                    if (key == ChartOfAccounts.AccountsPayable) key = trans.PurchaseInvoice.Value;
                    if (key == ChartOfAccounts.AccountsReceivable) key = trans.SalesInvoice.Value;
                    if (key == ChartOfAccounts.SupplierCredits) key = trans.Supplier.Value;
                    if (key == ChartOfAccounts.CustomerCredits) key = trans.Customer.Value;
                    if (key == ChartOfAccounts.DisbursementsRecoverable) key = trans.Customer.Value;
                    if (key == ChartOfAccounts.EmployeeClearingAccount) key = trans.Employee.Value;
                    if (key == ChartOfAccounts.CashOnHand) key = trans.CashAccount.Value;
                    if (key == ChartOfAccounts.CashAtBank) key = trans.BankAccount.Value;
                    if (key == ChartOfAccounts.WorkInProgress) key = trans.Customer.Value;
                    if (currencyBalances.ContainsKey(key))
                    {
                        currencyBalances[key].AccountBalance += trans.AccountAmount;
                        currencyBalances[key].BaseBalance += trans.BaseAmount;
                    }
                }
                // An account whose foreign balance is back to exactly zero while its base balance
                // is not has a revaluation difference. That difference is posted back onto the
                // account with AccountAmount 0, and the base balance is cleared. Example: an
                // invoice of 100 raised at base 150 and paid at base 160 leaves a base balance of
                // -10, so a +10 base line is posted to its receivable and currencyGain moves by
                // -10.
                foreach (var balance in currencyBalances.Where(x => x.Value.AccountBalance == 0 && x.Value.BaseBalance != 0).ToArray())
                {
                    var key = balance.Key;
                    Guid? salesInvoice = null;
                    Guid? purchaseInvoice = null;
                    Guid? customer = null;
                    Guid? supplier = null;
                    Guid? cashAccount = null;
                    Guid? bankAccount = null;
                    Guid? employee = null;
                    // The key is mapped back to its control account by checking the context
                    // dictionaries in turn, and each match fills the matching reference field.
                    // After a match, key holds an account key, so the later checks look up that
                    // account key.
                    if (context.SalesInvoices.ContainsKey(key))
                    {
                        key = ChartOfAccounts.AccountsReceivable;
                        salesInvoice = balance.Key;
                    }
                    if (context.PurchaseInvoices.ContainsKey(key))
                    {
                        key = ChartOfAccounts.AccountsPayable;
                        purchaseInvoice = balance.Key;
                    }
                    if (context.Customers.ContainsKey(key))
                    {
                        key = ChartOfAccounts.CustomerCredits;
                        customer = balance.Key;
                    }
                    if (context.Suppliers.ContainsKey(key))
                    {
                        key = ChartOfAccounts.SupplierCredits;
                        supplier = balance.Key;
                    }
                    if (context.CashAccounts.ContainsKey(key))
                    {
                        key = ChartOfAccounts.CashOnHand;
                        cashAccount = balance.Key;
                    }
                    if (context.BankAccounts.ContainsKey(key))
                    {
                        key = ChartOfAccounts.CashAtBank;
                        bankAccount = balance.Key;
                    }
                    if (context.Employees.ContainsKey(key))
                    {
                        key = ChartOfAccounts.EmployeeClearingAccount;
                        employee = balance.Key;
                    }
                    // The adjustment's account currency is the account's foreign currency when the
                    // file has a base currency; its transaction currency is always the base
                    // currency.
                    defaultCurrency = context.BaseCurrency;
                    if (defaultCurrency.HasValue)
                        if (context.ForeignCurrencyAccounts.ContainsKey(balance.Key))
                            defaultCurrency = context.ForeignCurrencyAccounts[balance.Key];
                    transactions.Add(new Transaction()
                    {
                        Account = key,
                        SalesInvoice = salesInvoice,
                        PurchaseInvoice = purchaseInvoice,
                        Customer = customer,
                        Supplier = supplier,
                        Employee = employee,
                        CashAccount = cashAccount,
                        BankAccount = bankAccount,
                        BaseAmount = balance.Value.BaseBalance * -1,
                        TransactionAmount = balance.Value.BaseBalance * -1,
                        AccountAmount = 0,
                        AccountCurrency = defaultCurrency,
                        TransactionCurrency = context.BaseCurrency,
                        Type = TransactionType.AutoCurrencyAdjustment,
                        IsAutomaticEntry = true,
                        Date = transDate.Key
                    });
                    // Counters the adjustment's base amount so that the day's CurrencyGainLoss
                    // line absorbs it.
                    currencyGain += balance.Value.BaseBalance;
                    balance.Value.BaseBalance = 0;
                }
                // A nonzero remainder for the day is posted to CurrencyGainLoss in base currency;
                // a day whose lines already net to zero gets no line.
                if (currencyGain != 0)
                    transactions.Add(new Transaction()
                    {
                        Account = ChartOfAccounts.CurrencyGainLoss,
                        Date = transDate.Key,
                        Description = "Automatic currency gain (loss) adjustment",
                        BaseAmount = currencyGain,
                        TransactionAmount = currencyGain,
                        TransactionCurrency = context.BaseCurrency
                    });
            }

            // Running quantity and value on hand per inventory item, used to cost every reduction
            // at average cost.
            var inventoryOnHand = new Dictionary<Guid, InventoryOnHand>();
            // Manufacturing orders and inventory write-offs are read from the raw records by date,
            // and their lines are generated here rather than by the records.
            var manufacturingOrderByDate = records.OfType<Manager.Model.ManufacturingOrder>().GroupBy(x => x.Date).ToDictionary(x => x.Key);

            var inventoryWriteOffByDate = records.OfType<Manager.Model.InventoryWriteOff>().GroupBy(x => x.Date).ToDictionary(x => x.Key);



            foreach (var item in context.InventoryItems)
                inventoryOnHand.Add(item.Key, new InventoryOnHand());

            // Inventory-on-hand and sales-inventory lines by date, held as arrays fixed at this
            // point. The loop below reads these arrays, so the lines it appends are not processed
            // again.
            var inventoryTransactionsByDate = transactions.Where(x => x.Account == ChartOfAccounts.InventoryOnHand
                    || x.Account == ChartOfAccounts.SalesInventory)
                .GroupBy(x => x.Date).ToDictionary(x => x.Key, x => x.ToArray());

            // Dates that only have manufacturing orders or write-offs still get an empty entry, so
            // the loop visits them.
            foreach (var item in manufacturingOrderByDate)
                if (!inventoryTransactionsByDate.ContainsKey(item.Key))
                    inventoryTransactionsByDate.Add(item.Key, new Transaction[0]);

            foreach (var item in inventoryWriteOffByDate)
                if (!inventoryTransactionsByDate.ContainsKey(item.Key))
                    inventoryTransactionsByDate.Add(item.Key, new Transaction[0]);

            // Dates are processed in ascending order. Within each date the order is: on-hand
            // lines, then manufacturing orders, then write-offs, then cost of sales.
            foreach (var dateGroup in inventoryTransactionsByDate.OrderBy(x => x.Key))
            {
                // Lines with a non-negative base amount sort first because false orders before
                // true, so receipts are applied before reductions on the same date. The item must
                // be a key of context.InventoryItems.
                foreach (var transaction in dateGroup.Value.Where(x => x.Account == ChartOfAccounts.InventoryOnHand).OrderBy(x => x.BaseAmount < 0))
                {
                    // Quantity defaults to one, and the value changes by the base amount set in
                    // the currency pass.
                    var modifier = transaction.Qty ?? 1;
                    inventoryOnHand[transaction.InventoryItem.Value].QtyOnHand += modifier;
                    inventoryOnHand[transaction.InventoryItem.Value].ValueOnHand += transaction.BaseAmount;
                    // If the value on hand falls below zero, it is reset to zero and the shortfall
                    // is posted as a cost adjustment: InventoryOnHand +shortfall and
                    // PurchasesInventory -shortfall, both with quantity zero.
                    if (inventoryOnHand[transaction.InventoryItem.Value].ValueOnHand < 0)
                    {
                        var amount = inventoryOnHand[transaction.InventoryItem.Value].ValueOnHand * -1;
                        inventoryOnHand[transaction.InventoryItem.Value].ValueOnHand = 0;
                        transactions.Add(new Transaction()
                        {
                            Account = ChartOfAccounts.InventoryOnHand,
                            Contact = transaction.Contact,
                            Qty = 0,
                            BaseAmount = amount,
                            TransactionAmount = amount,
                            AccountAmount = amount,
                            InventoryItem = transaction.InventoryItem,
                            Date = transaction.Date,
                            Type = transaction.Type,
                            Key = transaction.Key,
                            Description = "Cost adjustment to recover from negative inventory",
                            TransactionCurrency = context.BaseCurrency
                        });
                        transactions.Add(new Transaction()
                        {
                            Account = ChartOfAccounts.PurchasesInventory,
                            Contact = transaction.Contact,
                            Qty = 0,
                            BaseAmount = amount * -1,
                            TransactionAmount = amount * -1,
                            AccountAmount = amount * -1,
                            InventoryItem = transaction.InventoryItem,
                            Date = transaction.Date,
                            Type = transaction.Type,
                            Key = transaction.Key,
                            Description = "Cost adjustment to recover from negative inventory",
                            TransactionCurrency = context.BaseCurrency
                        });
                    }
                    // A receipt into stock that was zero or negative before this line has part of
                    // its cost moved to purchases. adjustmentQty is the shortfall, capped at the
                    // receipt quantity. Example: with -2 on hand before, a receipt of 5 units for
                    // 50 gives adjustmentQty 2 and amount -round(50/5*2) = -20. That posts
                    // InventoryOnHand -20 and PurchasesInventory +20 and leaves 30 in value. With
                    // -10 before, the cap gives 5 and the full -50.
                    if (modifier > 0
                        && inventoryOnHand[transaction.InventoryItem.Value].QtyOnHand - modifier <= 0
                        )
                    {
                        var adjustmentQty = (inventoryOnHand[transaction.InventoryItem.Value].QtyOnHand - modifier) * -1;
                        if (adjustmentQty > modifier)
                            adjustmentQty = modifier;
                        // A receipt that falls wholly into the shortfall is reversed in full; a
                        // partial one is pro-rated by quantity.
                        var amount = transaction.BaseAmount * -1;
                        if (adjustmentQty != modifier)
                            amount = context.Round(transaction.BaseAmount / modifier * adjustmentQty) * -1;

                        // A zero amount adds nothing. A receipt onto exactly zero stock ends here,
                        // because adjustmentQty is then zero.
                        if (amount != 0)
                        {
                            transactions.Add(new Transaction()
                            {
                                Account = ChartOfAccounts.InventoryOnHand,
                                Contact = transaction.Contact,
                                Qty = 0,
                                BaseAmount = amount,
                                TransactionAmount = amount,
                                AccountAmount = amount,
                                InventoryItem = transaction.InventoryItem,
                                Date = transaction.Date,
                                Type = transaction.Type,
                                Key = transaction.Key,
                                Description = "Cost adjustment to recover from negative inventory",
                                TransactionCurrency = context.BaseCurrency
                            });
                            transactions.Add(new Transaction()
                            {
                                Account = ChartOfAccounts.PurchasesInventory,
                                Contact = transaction.Contact,
                                Qty = 0,
                                BaseAmount = amount * -1,
                                TransactionAmount = amount * -1,
                                AccountAmount = amount * -1,
                                InventoryItem = transaction.InventoryItem,
                                Date = transaction.Date,
                                Type = transaction.Type,
                                Key = transaction.Key,
                                Description = "Cost adjustment to recover from negative inventory",
                                TransactionCurrency = context.BaseCurrency
                            });
                            inventoryOnHand[transaction.InventoryItem.Value].ValueOnHand += amount;
                        }
                    }
                }

                // A manufacturing order with a known output item and a positive quantity (default
                // one) consumes each known input at its current average cost and puts the summed
                // cost onto the output. Inputs with an unknown item or a quantity that is not
                // positive are skipped.
                if (manufacturingOrderByDate.ContainsKey(dateGroup.Key))
                    foreach (var item in manufacturingOrderByDate[dateGroup.Key])
                        if (item.OutputInventoryItem.HasValue)
                        {
                            var modifier = item.Qty ?? 1;
                            if (modifier > 0 && context.InventoryItems.ContainsKey(item.OutputInventoryItem.Value))
                            {

                                var totalAmount = 0m;
                                if (item.InputItems != null)
                                    foreach (var input in item.InputItems)
                                        if (input.InventoryItem.HasValue && context.InventoryItems.ContainsKey(input.InventoryItem.Value))
                                        {
                                            var inputModifier = input.Qty ?? 1;
                                            if (inputModifier <= 0) continue;
                                            // The cost comes from the input's running average
                                            // before this consumption. The state is reduced
                                            // straight after, so a later input of the same item
                                            // sees the lower balance.
                                            var amount = inventoryOnHand[input.InventoryItem.Value].GetCostPrice(inputModifier);
                                            transactions.Add(new Transaction()
                                            {
                                                Account = ChartOfAccounts.InventoryOnHand,
                                                Qty = inputModifier * -1,
                                                BaseAmount = amount * -1,
                                                AccountAmount = amount * -1,
                                                TransactionAmount = amount * -1,
                                                InventoryItem = input.InventoryItem,
                                                Date = item.Date,
                                                Type = TransactionType.ManufacturingOrder,
                                                Key = item.Key,
                                                Description = item.Description,
                                                TransactionCurrency = context.BaseCurrency
                                            });
                                            inventoryOnHand[input.InventoryItem.Value].QtyOnHand -= inputModifier;
                                            inventoryOnHand[input.InventoryItem.Value].ValueOnHand -= amount;
                                            totalAmount += amount;
                                        }
                                // The output line carries the total input cost, so within
                                // InventoryOnHand the order nets to zero.
                                transactions.Add(new Transaction()
                                {
                                    Account = ChartOfAccounts.InventoryOnHand,
                                    Qty = modifier,
                                    BaseAmount = totalAmount,
                                    AccountAmount = totalAmount,
                                    TransactionAmount = totalAmount,
                                    InventoryItem = item.OutputInventoryItem,
                                    Date = item.Date,
                                    Type = TransactionType.ManufacturingOrder,
                                    Key = item.Key,
                                    Description = item.Description,
                                    TransactionCurrency = context.BaseCurrency
                                });
                                inventoryOnHand[item.OutputInventoryItem.Value].QtyOnHand += modifier;
                                inventoryOnHand[item.OutputInventoryItem.Value].ValueOnHand += totalAmount;
                            }
                        }
                // Each known write-off item with a positive quantity (default one) is removed at
                // average cost. The removal posts InventoryOnHand -amount against the write-off's
                // account, or against Suspense when none is set.
                if (inventoryWriteOffByDate.ContainsKey(dateGroup.Key))
                    foreach (var writeOff in inventoryWriteOffByDate[dateGroup.Key])
                    {
                        if (writeOff.Items != null)
                            foreach (var item in writeOff.Items)
                            {

                                if (item.InventoryItem.HasValue && context.InventoryItems.ContainsKey(item.InventoryItem.Value))
                                {
                                    var inputModifier = item.Qty ?? 1;
                                    if (inputModifier <= 0) continue;
                                    var amount = inventoryOnHand[item.InventoryItem.Value].GetCostPrice(inputModifier);
                                    transactions.Add(new Transaction()
                                    {
                                        Account = ChartOfAccounts.InventoryOnHand,
                                        Qty = inputModifier * -1,
                                        BaseAmount = amount * -1,
                                        AccountAmount = amount * -1,
                                        TransactionAmount = amount * -1,
                                        InventoryItem = item.InventoryItem,
                                        Date = writeOff.Date,
                                        Type = TransactionType.InventoryWriteOff,
                                        Key = writeOff.Key,
                                        Description = writeOff.Description,
                                        TransactionCurrency = context.BaseCurrency
                                    });
                                    transactions.Add(new Transaction()
                                    {
                                        Account = writeOff.Account ?? ChartOfAccounts.Suspense,
                                        Qty = inputModifier,
                                        BaseAmount = amount,
                                        AccountAmount = amount,
                                        TransactionAmount = amount,
                                        InventoryItem = item.InventoryItem,
                                        Date = writeOff.Date,
                                        Type = TransactionType.InventoryWriteOff,
                                        Key = writeOff.Key,
                                        Description = writeOff.Description,
                                        TransactionCurrency = context.BaseCurrency
                                    });
                                    inventoryOnHand[item.InventoryItem.Value].QtyOnHand -= inputModifier;
                                    inventoryOnHand[item.InventoryItem.Value].ValueOnHand -= amount;
                                }
                            }
                    }

                // Each sales-inventory line draws its cost from stock. The quantity is negated, so
                // a missing quantity counts as one unit. Example: Qty -3 gives modifier 3; with 4
                // on hand worth 10 and two currency decimal digits, the amount is 7.50, posted as
                // PurchasesInventory +7.50 and InventoryOnHand -7.50.
                foreach (var transaction in dateGroup.Value.Where(x => x.Account == ChartOfAccounts.SalesInventory))
                {
                    var modifier = (transaction.Qty ?? -1) * -1;
                    var amount = inventoryOnHand[transaction.InventoryItem.Value].GetCostPrice(modifier);
                    // The pair is posted unless both the amount and the quantity are zero; the
                    // on-hand state is reduced afterwards in either case.
                    if (amount != 0 || modifier != 0)
                    {
                        transactions.Add(new Transaction()
                        {
                            Account = ChartOfAccounts.PurchasesInventory,
                            Contact = transaction.Contact,
                            Qty = modifier,
                            BaseAmount = amount,
                            TransactionAmount = amount,
                            AccountAmount = amount,
                            InventoryItem = transaction.InventoryItem,
                            Date = transaction.Date,
                            Type = transaction.Type,
                            Key = transaction.Key,
                            Description = transaction.Description,
                            TrackingCode = transaction.TrackingCode,
                            IsCashTransaction = transaction.IsCashTransaction,
                            TransactionCurrency = context.BaseCurrency
                        });
                        transactions.Add(new Transaction()
                        {
                            Account = ChartOfAccounts.InventoryOnHand,
                            Contact = transaction.Contact,
                            Qty = modifier * -1,
                            BaseAmount = amount * -1,
                            TransactionAmount = amount * -1,
                            AccountAmount = amount * -1,
                            InventoryItem = transaction.InventoryItem,
                            Date = transaction.Date,
                            Type = transaction.Type,
                            Key = transaction.Key,
                            Description = transaction.Description,
                            TrackingCode = transaction.TrackingCode,
                            IsCashTransaction = transaction.IsCashTransaction,
                            TransactionCurrency = context.BaseCurrency
                        });
                    }
                    inventoryOnHand[transaction.InventoryItem.Value].QtyOnHand -= modifier;
                    inventoryOnHand[transaction.InventoryItem.Value].ValueOnHand -= amount;
                }
            }

            // For each disposed asset with a disposal date, its base-amount cost and accumulated
            // depreciation up to that date are cleared, and the net goes to GainLossOnDisposal.
            // Example: cost 1000 and depreciation -600 give FixedAssets -1000,
            // AccumulatedDepreciation +600 and GainLossOnDisposal +400. When the two balances sum
            // to zero, no lines are added.
            foreach (var item in context.FixedAssets.Values.Where(x => x.IsDisposed && x.DisposalDate.HasValue))
            {
                var date = item.DisposalDate.Value;
                var assetBalance = transactions.Where(x => x.Account == ChartOfAccounts.FixedAssets
                        && x.FixedAsset.HasValue && x.FixedAsset.Value == item.Key
                        && x.Date <= date
                        ).Sum(x => x.BaseAmount);

                var depreciationBalance = transactions.Where(x => x.Account == ChartOfAccounts.AccumulatedDepreciation
                        && x.FixedAsset.HasValue && x.FixedAsset.Value == item.Key
                        && x.Date <= date
                        ).Sum(x => x.BaseAmount);

                var gainOrLossOnDisposal = assetBalance + depreciationBalance;
                if (gainOrLossOnDisposal == 0) continue;

                transactions.Add(new Transaction()
                {
                    Account = ChartOfAccounts.FixedAssets,
                    BaseAmount = assetBalance * -1,
                    AccountAmount = assetBalance * -1,
                    TransactionAmount = assetBalance * -1,
                    FixedAsset = item.Key,
                    Date = date,
                    Type = TransactionType.FixedAssetDisposal,
                    Key = item.Key,
                    TransactionCurrency = context.BaseCurrency
                });
                transactions.Add(new Transaction()
                {
                    Account = ChartOfAccounts.AccumulatedDepreciation,
                    BaseAmount = depreciationBalance * -1,
                    AccountAmount = depreciationBalance * -1,
                    TransactionAmount = depreciationBalance * -1,
                    FixedAsset = item.Key,
                    Date = date,
                    Type = TransactionType.FixedAssetDisposal,
                    Key = item.Key,
                    TransactionCurrency = context.BaseCurrency
                });
                transactions.Add(new Transaction()
                {
                    Account = ChartOfAccounts.GainLossOnDisposal,
                    BaseAmount = gainOrLossOnDisposal,
                    AccountAmount = gainOrLossOnDisposal,
                    TransactionAmount = gainOrLossOnDisposal,
                    FixedAsset = item.Key,
                    Date = date,
                    Type = TransactionType.FixedAssetDisposal,
                    Key = item.Key,
                    TransactionCurrency = context.BaseCurrency
                });

            }

            // Capital account lines with a member sub-account are labelled with the sub-account's
            // name, or with the expense claims label for that sub-account. Any other sub-account
            // must be a key of context.CapitalSubaccounts.
            foreach (var transactionGroup in transactions.Where(x => x.Account == ChartOfAccounts.CapitalAccounts && x.MemberAccount.HasValue).GroupBy(x => x.MemberAccount.Value))
            {
                var equityDescription = Strings.ExpenseClaims;
                if (transactionGroup.Key != Master.CapitalAccounts.ExpenseClaims)
                    equityDescription = context.CapitalSubaccounts[transactionGroup.Key].Name;
                foreach (var transaction in transactionGroup)
                    transaction.EquityDescription = equityDescription;
            }

            return transactions.ToArray();
        }

        /// <summary>
        /// Running quantity and value of one inventory item. GetTransactions updates both fields
        /// directly and calls GetCostPrice to cost each reduction.
        /// </summary>
        internal sealed class InventoryOnHand
        {
            public decimal QtyOnHand;
            public decimal ValueOnHand;

            /// <summary>
            /// Returns the cost of qty units at average cost, rounded away from zero to the current
            /// culture's currency decimal digits and capped at the value on hand. Example: with 4
            /// units worth 10, asking for 1 gives 10/4*1 = 2.5, which is 2.50 with two digits;
            /// asking for 4 or more returns the whole 10.
            /// </summary>
            public decimal GetCostPrice(decimal qty)
            {
                // Requesting nothing, or having no value on hand, costs nothing.
                if (qty == 0) return 0;
                if (ValueOnHand == 0) return 0;
                if (QtyOnHand == 0) return ValueOnHand; //prevent from divde by 0 when qtyOnHand = 0
                if (qty >= QtyOnHand && qty > 0) return ValueOnHand; //qty is greater than qtyOnHand, return valueOnHand
                var value = (ValueOnHand / QtyOnHand) * qty;

                // The rounding depends on the current thread's culture, so the same data can be
                // costed with a different number of digits under a different culture.
                if (value != 0) value = Math.Round(value,
                   System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalDigits, MidpointRounding.AwayFromZero);
                if (value > ValueOnHand) return ValueOnHand; //should not occucured, return valueOnHand
                return value;
            }
        }
    }
}
