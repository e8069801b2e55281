using System;
using System.Collections.Generic;
using System.Linq;
using Manager.Model;
using Manager.Model.Enums;

namespace Manager.Query.GeneralLedger
{
    using TransactionType = Manager.Model.Enums.TransactionType;

    /// <summary>One posting: a debit (positive) or credit (negative) to an account, and to a sub-account
    /// (the bank account, the customer) where the account is a control account.</summary>
    public sealed class GeneralLedgerTransaction
    {
        public Guid Source;
        public TransactionType TransactionType;
        public DateTime Date;
        public Guid Account;
        public Guid? Subaccount;
        public Guid? MemberAccount;
        public string Description;
        public decimal Amount;
        /// <summary>The tracking code of the line the posting comes from (none for the bank or control account side).</summary>
        public Guid? TrackingCode;
        /// <summary>On an inventory posting: the quantity of the item (its sub-account) moved in (out when negative).</summary>
        public decimal? Qty;
        /// <summary>The posting that balances a transaction's lines (an invoice's receivable or payable).</summary>
        public bool IsBalancing;
        /// <summary>The amount in the transaction's currency (none: the base currency); postings are made in it.</summary>
        public decimal TransactionAmount { get; internal set; }
        public Guid? TransactionCurrency;
        /// <summary>The amount in the currency of the posting's account (a bank or cash account's own); Amount is in the base currency.</summary>
        public decimal AccountAmount;
        /// <summary>On a disbursement's posting to disbursements recoverable: its key, status and the customer it is recharged to.</summary>
        public Guid? Disbursement;
        public DisbursementStatus DisbursementStatus;
        public Guid? Customer;
    }

    /// <summary>An account as the summary lists it, with its balance.</summary>
    public interface IGeneralLedgerAccount
    {
        Guid Key { get; }
        string Name { get; }
        ChartOfAccountsCategory Category { get; }
    }

    public sealed class GeneralLedgerAccount : IGeneralLedgerAccount
    {
        public Guid Key { get; set; }
        public string Name { get; set; }
        public ChartOfAccountsCategory Category { get; set; }
        public decimal Balance;
        /// <summary>The kind of a control account, whose postings name sub-accounts (bank accounts, customers, …); none otherwise.</summary>
        public ControlAccountType? ControlAccountType;
    }

    /// <summary>The ledger of one business: every posting its transactions make, in double entry.</summary>
    public static class GeneralLedger
    {
        // The built-in accounts the transactions post to.
        public static readonly Guid CashAtBank = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f01");
        public static readonly Guid CashOnHand = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f02");
        public static readonly Guid AccountsReceivable = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f03");
        public static readonly Guid AccountsPayable = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f04");
        public static readonly Guid Suspense = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f05");
        public static readonly Guid RetainedEarnings = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f06");
        public static readonly Guid CapitalAccounts = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f07");
        public static readonly Guid TaxPayable = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f08");
        public static readonly Guid InventoryOnHand = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f09");

        /// <summary>A transaction moving a bank or cash account in a foreign currency (a world currency the business keeps as a
        /// foreign currency, by its code) is made in that currency: each posting's Amount is converted to the base currency at the
        /// rate in force on its date (GeneralLedgerContext), the account's own amount kept as AccountAmount. A transfer between
        /// accounts in different currencies holds one amount: it stays as entered.</summary>
        public static IEnumerable<GeneralLedgerTransaction> GetTransactions(IEnumerable<Model.Object> objects)
        {
            var all = objects.ToArray();
            var (context, foreign) = (GeneralLedgerContext.GetGeneralLedgerContext(all), all.OfType<ForeignCurrency>().ToArray());
            Guid? Foreign(Guid? currency) => currency == null ? null : foreign.FirstOrDefault(x => x.Key == currency || x.Code != null && x.Code == Model.Master.Currencies.All.FirstOrDefault(c => c.Key == currency)?.Code)?.Key;
            var currencies = all.OfType<BankAccount>().Select(x => (x.Key, x.Currency)).Concat(all.OfType<CashAccount>().Select(x => (x.Key, x.Currency))).DistinctBy(x => x.Key).ToDictionary(x => x.Key, x => Foreign(x.Currency));
            foreach (var transaction in Postings(all).GroupBy(x => x.Source))
            {
                var currency = transaction.Where(x => x.Subaccount != null && currencies.ContainsKey(x.Subaccount.Value)).Select(x => currencies[x.Subaccount.Value]).Distinct().ToArray();
                foreach (var t in transaction)
                {
                    (t.TransactionAmount, t.AccountAmount) = (t.Amount, t.Amount);
                    var rate = currency.Length == 1 && currency[0] != null ? context.GetExchangeRate(currency[0].Value, t.Date) ?? 0m : 0m;
                    if (rate > 0)
                    {
                        (t.TransactionCurrency, t.Amount) = (currency[0], t.Amount / rate);
                        if (t.Subaccount == null || currencies.GetValueOrDefault(t.Subaccount.Value) != currency[0])
                            t.AccountAmount = t.Amount;
                    }
                    yield return t;
                }
            }
        }

        static IEnumerable<GeneralLedgerTransaction> Postings(Model.Object[] all)
        {
            foreach (var a in all.OfType<BankAccount>().Where(x => x.StartingBalance != 0))
            {
                yield return new GeneralLedgerTransaction { Source = a.Key, TransactionType = TransactionType.StartingBalance, Account = CashAtBank, Subaccount = a.Key, Amount = a.StartingBalance };
                yield return new GeneralLedgerTransaction { Source = a.Key, TransactionType = TransactionType.StartingBalance, Account = RetainedEarnings, Amount = -a.StartingBalance };
            }
            foreach (var a in all.OfType<CashAccount>().Where(x => x.StartingBalance != 0))
            {
                yield return new GeneralLedgerTransaction { Source = a.Key, TransactionType = TransactionType.StartingBalance, Account = CashOnHand, Subaccount = a.Key, Amount = a.StartingBalance };
                yield return new GeneralLedgerTransaction { Source = a.Key, TransactionType = TransactionType.StartingBalance, Account = RetainedEarnings, Amount = -a.StartingBalance };
            }
            // An opening balance entered on a built-in account or a member's capital account; the other
            // side waits in suspense until the other starting balances meet it.
            foreach (var a in all.OfType<ControlAccount>().Where(x => x.OpeningBalance != 0))
                foreach (var t in OpeningBalance(a.Key, a.Key, null, a.OpeningBalance, a.OpeningBalanceType))
                    yield return t;
            foreach (var a in all.OfType<BalanceSheetControlAccount>().Where(x => x.HasStartingBalance && x.StartingBalance != 0))
                foreach (var t in OpeningBalance(a.Key, a.Key, null, a.StartingBalance, a.StartingBalanceType == StartingBalanceType.Debit ? OpeningBalanceType.Debit : OpeningBalanceType.Credit))
                    yield return t;
            foreach (var a in all.OfType<BalanceSheetAccount>().Where(x => x.OpeningBalance != 0))
                foreach (var t in OpeningBalance(a.Key, a.Key, null, a.OpeningBalance, a.OpeningBalanceType))
                    yield return t;
            foreach (var a in all.OfType<CapitalAccount>().Where(x => x.OpeningBalance != 0))
                foreach (var t in OpeningBalance(a.Key, CapitalAccounts, a.Key, a.OpeningBalance, a.OpeningBalanceType))
                    yield return t;
            // Advance payments of customers (credits) and to suppliers (debits), what was owed on a purchase invoice, the
            // items on hand at their cost and the fixed assets' cost and accumulated depreciation, as at the start date.
            var openings = all.OfType<Customer>().Select(x => (x.Key, AccountsReceivable, x.Key, x.StartingBalance, OpeningBalanceType.Credit, (decimal?)null))
                .Concat(all.OfType<Supplier>().Select(x => (x.Key, AccountsPayable, x.Key, x.StartingBalance, OpeningBalanceType.Debit, (decimal?)null)))
                .Concat(all.OfType<PurchaseInvoice>().Where(x => x.From != null).Select(x => (x.Key, AccountsPayable, x.From.Value, x.ConversionBalance, OpeningBalanceType.Credit, (decimal?)null)))
                .Concat(all.OfType<InventoryItem>().Select(x => (x.Key, InventoryOnHand, x.Key, x.OpeningBalanceQty * x.OpeningBalanceUnitPrice, OpeningBalanceType.Debit, (decimal?)x.OpeningBalanceQty)))
                .Concat(all.OfType<FixedAsset>().Select(x => (x.Key, ChartOfAccounts.FixedAssets, x.Key, x.OpeningBalanceForCost, OpeningBalanceType.Debit, (decimal?)null)))
                .Concat(all.OfType<FixedAsset>().Select(x => (x.Key, ChartOfAccounts.FixedAssetsAccumulatedDepreciation, x.Key, x.OpeningBalanceForAccumulatedDepreciation, OpeningBalanceType.Credit, (decimal?)null)));
            foreach (var (source, account, subaccount, amount, type, qty) in openings)
                if (amount != 0 || (qty ?? 0) != 0)
                    foreach (var t in OpeningBalance(source, account, subaccount, amount, type))
                    {
                        t.Qty = t.Account == account ? qty : null;
                        yield return t;
                    }
            // A sales invoice: the customer owes the total; each line is income of its account.
            foreach (var i in all.OfType<SalesInvoice>())
            {
                var lines = i.Lines ?? new TransactionLine[0];
                var total = lines.Sum(LineTotal);
                yield return new GeneralLedgerTransaction { Source = i.Key, TransactionType = TransactionType.SalesInvoice, Date = i.IssueDate, Account = AccountsReceivable, Subaccount = i.To, Description = i.Description, Amount = total };
                foreach (var line in lines)
                    yield return new GeneralLedgerTransaction { Source = i.Key, TransactionType = TransactionType.SalesInvoice, Date = i.IssueDate, Account = line.Account ?? Suspense, Description = line.Description ?? i.Description, Amount = -LineTotal(line), TrackingCode = line.TrackingCode };
            }
            // A purchase invoice: the business owes the supplier the total; each line is an expense of its account.
            foreach (var i in all.OfType<PurchaseInvoice>())
            {
                var lines = i.Lines ?? new TransactionLine[0];
                yield return new GeneralLedgerTransaction { Source = i.Key, TransactionType = TransactionType.PurchaseInvoice, Date = i.IssueDate, Account = AccountsPayable, Subaccount = i.From, Description = i.Description, Amount = -lines.Sum(LineTotal), IsBalancing = true, TransactionCurrency = i.Currency };
                foreach (var line in lines)
                    yield return Recharged(new GeneralLedgerTransaction { Source = i.Key, TransactionType = TransactionType.PurchaseInvoice, Date = i.IssueDate, Account = line.Account ?? Suspense, Description = line.Description ?? i.Description, Amount = LineTotal(line), TrackingCode = line.TrackingCode }, line);
            }
            // A receipt: money into the bank; lines credit their accounts, or the customer paying.
            foreach (var r in all.OfType<BankReceipt>())
            {
                var lines = r.Lines ?? new TransactionLine[0];
                var total = lines.Sum(x => x.Amount);
                yield return new GeneralLedgerTransaction { Source = r.Key, TransactionType = TransactionType.BankReceipt, Date = r.Date, Account = CashAtBank, Subaccount = r.BankAccount, Description = r.Description, Amount = total };
                foreach (var line in lines)
                {
                    var customer = r.Customer != null && line.Account == null;
                    yield return Recharged(new GeneralLedgerTransaction { Source = r.Key, TransactionType = TransactionType.BankReceipt, Date = r.Date, Account = customer ? AccountsReceivable : line.Account ?? Suspense, Subaccount = customer ? r.Customer : null, Description = line.Description ?? r.Description, Amount = -line.Amount, TrackingCode = line.TrackingCode }, line);
                }
            }
            foreach (var p in all.OfType<BankPayment>())
            {
                var lines = p.Lines ?? new TransactionLine[0];
                var total = lines.Sum(x => x.Amount);
                yield return new GeneralLedgerTransaction { Source = p.Key, TransactionType = TransactionType.BankPayment, Date = p.Date, Account = CashAtBank, Subaccount = p.BankAccount, Description = p.Description, Amount = -total };
                foreach (var line in lines)
                {
                    var supplier = p.Supplier != null && line.Account == null;
                    yield return Recharged(new GeneralLedgerTransaction { Source = p.Key, TransactionType = TransactionType.BankPayment, Date = p.Date, Account = supplier ? AccountsPayable : line.Account ?? Suspense, Subaccount = supplier ? p.Supplier : null, Description = line.Description ?? p.Description, Amount = line.Amount, TrackingCode = line.TrackingCode }, line);
                }
            }
            var cashAccounts = all.OfType<CashAccount>().Select(x => x.Key).ToHashSet();
            // A cash receipt (payment): money into (out of) a cash account, suspense when none; each line's total to its
            // account, or to the receivable (payable) of the customer (supplier) it names.
            var customers = all.OfType<Customer>().Select(x => x.Key).ToHashSet();
            var suppliers = all.OfType<Supplier>().Select(x => x.Key).ToHashSet();
            foreach (var c in all.OfType<CashTransaction>())
            {
                var (type, sign, lines) = (c is CashReceipt ? TransactionType.CashReceipt : TransactionType.CashPayment, c is CashReceipt ? 1m : -1m, c.Lines ?? new TransactionLine[0]);
                yield return new GeneralLedgerTransaction { Source = c.Key, TransactionType = type, Date = c.Date, Account = c.CashAccount != null ? CashOnHand : Suspense, Subaccount = c.CashAccount, Description = c.Description, Amount = sign * lines.Sum(LineTotal) };
                foreach (var line in lines)
                {
                    var contact = line.Account != null && (customers.Contains(line.Account.Value) || suppliers.Contains(line.Account.Value));
                    yield return new GeneralLedgerTransaction { Source = c.Key, TransactionType = type, Date = c.Date, Account = !contact ? line.Account ?? Suspense : customers.Contains(line.Account.Value) ? AccountsReceivable : AccountsPayable, Subaccount = contact ? line.Account : null, Description = line.Description ?? c.Description, Amount = -sign * LineTotal(line), TrackingCode = line.TrackingCode };
                }
            }
            // A receipt or payment in the newer form: money into (out of) a bank or cash account; each line to its
            // account, the receivable or payable of the customer or supplier it names, or a special account.
            foreach (var (o, date, account, lines, sign) in all.OfType<Receipt>().Select(r => ((Model.Object)r, r.Date, r.ReceivedIn, (r.Lines ?? new Receipt.Line[0]).Select(x => (x.Account, x.AccountsReceivableCustomer, x.AccountsPayableSupplier, x.SpecialAccount, x.Description, x.Amount)).ToArray(), 1m))
                .Concat(all.OfType<Payment>().Select(p => ((Model.Object)p, p.Date, p.PaidFrom, (p.Lines ?? new Payment.Line[0]).Select(x => (x.Account, x.AccountsReceivableCustomer, x.AccountsPayableSupplier, x.SpecialAccount, x.Description, x.Amount)).ToArray(), -1m))))
            {
                var cash = account != null && cashAccounts.Contains(account.Value);
                var type = sign > 0 ? (cash ? TransactionType.CashReceipt : TransactionType.BankReceipt) : (cash ? TransactionType.CashPayment : TransactionType.BankPayment);
                yield return new GeneralLedgerTransaction { Source = o.Key, TransactionType = type, Date = date, Account = cash ? CashOnHand : CashAtBank, Subaccount = account, Amount = sign * lines.Sum(x => x.Amount) };
                foreach (var line in lines)
                    yield return new GeneralLedgerTransaction { Source = o.Key, TransactionType = type, Date = date, Account = line.Account ?? (line.AccountsReceivableCustomer != null ? AccountsReceivable : line.AccountsPayableSupplier != null ? AccountsPayable : Suspense), Subaccount = line.AccountsReceivableCustomer ?? line.AccountsPayableSupplier ?? line.SpecialAccount, Description = line.Description, Amount = -sign * line.Amount };
            }
            // A journal entry: each line debits or credits its account (a customer, supplier or special account as its sub-account).
            foreach (var j in all.OfType<JournalEntry>())
                foreach (var line in j.Lines ?? new JournalEntry.Line[0])
                    yield return new GeneralLedgerTransaction { Source = j.Key, TransactionType = TransactionType.JournalEntry, Date = j.Date, Account = line.Account ?? Suspense, Subaccount = line.AccountsReceivableCustomer ?? line.AccountsPayableSupplier ?? line.SpecialAccount ?? line.Member, MemberAccount = line.MemberAccount, Description = line.Description ?? j.Narration, Amount = (line.Debit ?? 0m) - (line.Credit ?? 0m), TrackingCode = line.TrackingCode };
            // An expense claim: the business owes the payer the total; each line is an expense of its account.
            foreach (var c in all.OfType<ExpenseClaim>())
            {
                var lines = c.Lines ?? new TransactionLine[0];
                yield return new GeneralLedgerTransaction { Source = c.Key, TransactionType = TransactionType.ExpenseClaim, Date = c.Date, Account = ChartOfAccounts.ExpenseClaims, Subaccount = c.Payer, Description = c.Description, Amount = -lines.Sum(LineTotal), IsBalancing = true };
                foreach (var line in lines)
                    yield return Recharged(new GeneralLedgerTransaction { Source = c.Key, TransactionType = TransactionType.ExpenseClaim, Date = c.Date, Account = line.Account ?? Suspense, Description = line.Description ?? c.Description, Amount = LineTotal(line), TrackingCode = line.TrackingCode }, line);
            }
            // A disbursement written off leaves disbursements recoverable for unrecoverable disbursements at the write-off
            // date (its own date when later). Invoiced ones are recovered by the disbursements income lines of the sales
            // invoice named (up to what they cost; what the invoice recharges short of that is unrecoverable).
            var disbursements = all.OfType<PurchaseInvoice>().SelectMany(x => (x.Lines ?? new TransactionLine[0]).Select(l => (x.Key, TransactionType.PurchaseInvoice, x.IssueDate, l, LineTotal(l))))
                .Concat(all.OfType<BankPayment>().SelectMany(x => (x.Lines ?? new TransactionLine[0]).Select(l => (x.Key, TransactionType.BankPayment, x.Date, l, l.Amount))))
                .Concat(all.OfType<BankReceipt>().SelectMany(x => (x.Lines ?? new TransactionLine[0]).Select(l => (x.Key, TransactionType.BankReceipt, x.Date, l, -l.Amount))))
                .Concat(all.OfType<ExpenseClaim>().SelectMany(x => (x.Lines ?? new TransactionLine[0]).Select(l => (x.Key, TransactionType.ExpenseClaim, x.Date, l, LineTotal(l)))))
                .Where(x => x.l.Account == ChartOfAccounts.DisbursementsRecoverable && x.l.Disbursement != null).ToArray();
            foreach (var (source, type, date, line, amount) in disbursements.Where(x => x.l.DisbursementStatus == DisbursementStatus.WrittenOff && x.l.DisbursementWriteOffDate != null))
            {
                var on = line.DisbursementWriteOffDate.Value > date ? line.DisbursementWriteOffDate.Value : date;
                yield return new GeneralLedgerTransaction { Source = source, TransactionType = type, Date = on, Account = ChartOfAccounts.DisbursementsRecoverable, Description = line.Description, Amount = -amount };
                yield return new GeneralLedgerTransaction { Source = source, TransactionType = type, Date = on, Account = ChartOfAccounts.UnrecoverableDisbursements, Description = line.Description, Amount = amount };
            }
            var invoices = all.OfType<SalesInvoice>().ToDictionary(x => x.Key);
            foreach (var g in disbursements.Where(x => x.l.DisbursementStatus == DisbursementStatus.Invoiced && x.l.DisbursementSalesInvoice != null && invoices.ContainsKey(x.l.DisbursementSalesInvoice.Value)).GroupBy(x => x.l.DisbursementSalesInvoice.Value))
            {
                var (invoice, cost) = (invoices[g.Key], g.Sum(x => x.Item5));
                var recharged = (invoice.Lines ?? new TransactionLine[0]).Where(x => x.Account == ChartOfAccounts.DisbursementsIncome).ToArray();
                if (recharged.Length == 0)
                    continue;
                var income = recharged.Sum(LineTotal);
                yield return new GeneralLedgerTransaction { Source = invoice.Key, TransactionType = TransactionType.SalesInvoice, Date = invoice.IssueDate, Account = ChartOfAccounts.DisbursementsRecoverable, Description = invoice.Description, Amount = -cost };
                yield return new GeneralLedgerTransaction { Source = invoice.Key, TransactionType = TransactionType.SalesInvoice, Date = invoice.IssueDate, Account = ChartOfAccounts.DisbursementsIncome, Description = invoice.Description, Amount = Math.Min(cost, income) };
                if (income < cost)
                    yield return new GeneralLedgerTransaction { Source = invoice.Key, TransactionType = TransactionType.SalesInvoice, Date = invoice.IssueDate, Account = ChartOfAccounts.UnrecoverableDisbursements, Description = invoice.Description, Amount = cost - income };
            }
            // Inventory quantities: an invoice line naming an item moves its quantity out (sold) or in (bought), a
            // manufacturing order makes the finished item of its inputs. Only quantities: no costing is computed.
            IEnumerable<(Guid Source, TransactionType Type, DateTime Date, Guid? Item, decimal? Qty)> quantities = all.OfType<SalesInvoice>().SelectMany(i => (i.Lines ?? new TransactionLine[0]).Select(x => (i.Key, TransactionType.SalesInvoice, i.IssueDate, x.Item, -x.Qty)))
                .Concat(all.OfType<PurchaseInvoice>().SelectMany(i => (i.Lines ?? new TransactionLine[0]).Select(x => (i.Key, TransactionType.PurchaseInvoice, i.IssueDate, x.Item, x.Qty))))
                .Concat(all.OfType<ManufacturingOrder>().SelectMany(m => (m.InputItems ?? new ManufacturingOrder.Item[0]).Select(x => (m.Key, TransactionType.ManufacturingOrder, m.Date, x.InventoryItem, (decimal?)-(x.Qty ?? 1)))
                    .Append((m.Key, TransactionType.ManufacturingOrder, m.Date, m.OutputInventoryItem, m.Qty ?? 1))));
            foreach (var q in quantities.Where(x => x.Item != null && x.Qty != null))
                yield return new GeneralLedgerTransaction { Source = q.Source, TransactionType = q.Type, Date = q.Date, Account = InventoryOnHand, Subaccount = q.Item, Qty = q.Qty };
            // A transfer: money out of one bank or cash account into another.
            foreach (var t in all.OfType<InterAccountTransfer>())
                foreach (var (account, amount) in new[] { (t.PaidFrom, -t.Amount), (t.ReceivedIn, t.Amount) })
                    yield return new GeneralLedgerTransaction { Source = t.Key, TransactionType = TransactionType.InterAccountTransfer, Date = t.Date, Account = account != null && cashAccounts.Contains(account.Value) ? CashOnHand : CashAtBank, Subaccount = account, Description = t.Description, Amount = amount };
        }

        /// <summary>The postings of one purchase invoice (the other objects hold nothing its postings need).</summary>
        public static IEnumerable<GeneralLedgerTransaction> GetGeneralLedgerTransactions(this PurchaseInvoice invoice, IEnumerable<Model.Object> objects) =>
            GetTransactions(new Model.Object[] { invoice });

        /// <summary>A line's posting to disbursements recoverable names the customer the cost is recharged to (not as a sub-account: the
        /// customer's own account, which statements read, holds only what is owed).</summary>
        static GeneralLedgerTransaction Recharged(GeneralLedgerTransaction t, TransactionLine line)
        {
            if (line.Account == ChartOfAccounts.DisbursementsRecoverable)
                (t.Customer, t.Disbursement, t.DisbursementStatus) = (line.Customer, line.Disbursement, line.DisbursementStatus);
            return t;
        }

        /// <summary>Quantity times unit amount (the amount alone when no quantity), less the discount.</summary>
        public static decimal LineTotal(TransactionLine line) => (line.Qty ?? 1m) * line.Amount - (line.DiscountAmount ?? 0m);

        /// <summary>The balance of each account (debits positive) as at the date (all when null).</summary>
        static GeneralLedgerTransaction[] OpeningBalance(Guid source, Guid account, Guid? subaccount, decimal amount, OpeningBalanceType type)
        {
            var signed = type == OpeningBalanceType.Debit ? amount : -amount;
            return new[]
            {
                new GeneralLedgerTransaction { Source = source, TransactionType = TransactionType.StartingBalance, Account = account, Subaccount = subaccount, Amount = signed },
                new GeneralLedgerTransaction { Source = source, TransactionType = TransactionType.StartingBalance, Account = Suspense, Amount = -signed },
            };
        }

        public static Dictionary<Guid, decimal> GetBalances(IEnumerable<Model.Object> objects, DateTime? asAt = null) =>
            GetTransactions(objects).Where(x => asAt == null || x.Date <= asAt.Value).GroupBy(x => x.Account).ToDictionary(x => x.Key, x => x.Sum(y => y.Amount));

        /// <summary>The balance of each sub-account (bank account, customer, supplier) of one account, in its own currency.</summary>
        public static Dictionary<Guid, decimal> GetSubaccountBalances(IEnumerable<Model.Object> objects, Guid account, DateTime? asAt = null) =>
            GetTransactions(objects).Where(x => x.Account == account && x.Subaccount != null && (asAt == null || x.Date <= asAt.Value)).GroupBy(x => x.Subaccount.Value).ToDictionary(x => x.Key, x => x.Sum(y => y.AccountAmount));

        /// <summary>What the customer still owes on one invoice: its total less the receipts naming it.</summary>
        public static decimal GetBalanceDue(IEnumerable<Model.Object> objects, SalesInvoice invoice)
        {
            var paid = objects.OfType<BankReceipt>().Where(x => x.SalesInvoice == invoice.Key).Sum(x => (x.Lines ?? new TransactionLine[0]).Sum(y => y.Amount));
            return (invoice.Lines ?? new TransactionLine[0]).Sum(LineTotal) - paid;
        }

        /// <summary>What the business still owes on one purchase invoice: its total less the payments naming it.</summary>
        public static decimal GetBalanceDue(IEnumerable<Model.Object> objects, PurchaseInvoice invoice)
        {
            var paid = objects.OfType<BankPayment>().Where(x => x.PurchaseInvoice == invoice.Key).Sum(x => (x.Lines ?? new TransactionLine[0]).Sum(y => y.Amount));
            return (invoice.Lines ?? new TransactionLine[0]).Sum(LineTotal) - paid;
        }

        /// <summary>The accounts with their balances, grouped as the summary shows them.</summary>
        public static GeneralLedgerAccount[] GetAccounts(IEnumerable<Model.Object> objects)
        {
            var all = objects.ToArray();
            var balances = GetBalances(all);
            var accounts = new List<GeneralLedgerAccount>
            {
                new GeneralLedgerAccount { Key = CashAtBank, Name = "Cash at bank", Category = ChartOfAccountsCategory.Assets, ControlAccountType = Model.Enums.ControlAccountType.CashAtBank },
                new GeneralLedgerAccount { Key = CashOnHand, Name = "Cash on hand", Category = ChartOfAccountsCategory.Assets, ControlAccountType = Model.Enums.ControlAccountType.CashOnHand },
                new GeneralLedgerAccount { Key = AccountsReceivable, Name = "Accounts receivable", Category = ChartOfAccountsCategory.Assets, ControlAccountType = Model.Enums.ControlAccountType.Trade },
                new GeneralLedgerAccount { Key = AccountsPayable, Name = "Accounts payable", Category = ChartOfAccountsCategory.Liabilities, ControlAccountType = Model.Enums.ControlAccountType.Payables },
                new GeneralLedgerAccount { Key = RetainedEarnings, Name = "Retained earnings", Category = ChartOfAccountsCategory.Equity },
                new GeneralLedgerAccount { Key = CapitalAccounts, Name = "Capital accounts", Category = ChartOfAccountsCategory.Equity },
                new GeneralLedgerAccount { Key = TaxPayable, Name = "Tax payable", Category = ChartOfAccountsCategory.Liabilities },
                new GeneralLedgerAccount { Key = Suspense, Name = "Suspense", Category = ChartOfAccountsCategory.Assets },
            };
            if (all.OfType<InventoryItem>().Any())
                accounts.Add(new GeneralLedgerAccount { Key = InventoryOnHand, Name = "Inventory on hand", Category = ChartOfAccountsCategory.Assets, ControlAccountType = Model.Enums.ControlAccountType.Inventory });
            if (all.OfType<FixedAsset>().Any())
                accounts.AddRange(new[]
                {
                    new GeneralLedgerAccount { Key = ChartOfAccounts.FixedAssets, Name = "Fixed assets, at cost", Category = ChartOfAccountsCategory.Assets, ControlAccountType = Model.Enums.ControlAccountType.FixedAssets },
                    new GeneralLedgerAccount { Key = ChartOfAccounts.FixedAssetsAccumulatedDepreciation, Name = "Fixed assets, accumulated depreciation", Category = ChartOfAccountsCategory.Assets },
                });
            if (balances.ContainsKey(ChartOfAccounts.ExpenseClaims))
                accounts.Add(new GeneralLedgerAccount { Key = ChartOfAccounts.ExpenseClaims, Name = "Expense claims", Category = ChartOfAccountsCategory.Liabilities });
            foreach (var (key, name, category) in new[] { (ChartOfAccounts.DisbursementsRecoverable, "Disbursements recoverable", ChartOfAccountsCategory.Assets), (ChartOfAccounts.DisbursementsIncome, "Disbursements income", ChartOfAccountsCategory.Income), (ChartOfAccounts.UnrecoverableDisbursements, "Unrecoverable disbursements", ChartOfAccountsCategory.Expenses) })
                if (balances.ContainsKey(key))
                    accounts.Add(new GeneralLedgerAccount { Key = key, Name = name, Category = category });
            accounts.AddRange(all.OfType<BalanceSheetAccount>().Select(x => new GeneralLedgerAccount { Key = x.Key, Name = x.Name, Category = ChartOfAccountsCategory.Assets, ControlAccountType = x.ControlAccount ? x.ControlAccountType : null }));
            // A profit and loss account is income while its balance is a credit, an expense while a debit.
            accounts.AddRange(all.OfType<ProfitAndLossStatementAccount>().Select(x => new GeneralLedgerAccount { Key = x.Key, Name = x.Name, Category = balances.TryGetValue(x.Key, out var b) && b > 0 ? ChartOfAccountsCategory.Expenses : ChartOfAccountsCategory.Income }));
            // A built-in account renamed on its control account form goes by its new name.
            var names = all.OfType<BalanceSheetControlAccount>().Where(x => !string.IsNullOrWhiteSpace(x.Name)).ToDictionary(x => x.Key, x => x.Name);
            foreach (var a in accounts)
            {
                a.Balance = balances.TryGetValue(a.Key, out var b) ? b : 0m;
                if (names.TryGetValue(a.Key, out var name))
                    a.Name = name;
            }
            return accounts.ToArray();
        }
    }
}
