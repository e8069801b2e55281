using System;
using System.Collections.Generic;
using System.Linq;
using Manager.Model;
using Manager.Model.Enums;

namespace Manager.Query
{
    /// <summary>The kinds of posting the statements tell apart.</summary>
    public enum TransactionType
    {
        StartingBalance,
        CustomerStartingBalance,
        SalesInvoice,
        CreditNote,
        LateFee,
        /// <summary>A purchase invoice's own posting: what the business owes on it.</summary>
        PurchaseInvoicePayment,
        PurchaseCreditNote,
        PurchaseOpeningBalance,
        AccountsPayableOpeningBalance,
        BankReceipt,
        BankPayment,
        CashReceipt,
        CashPayment,
        CashPurchasePayment,
        CashPurchaseRefund,
        CashPurchaseRefund2,
        ChequePurchasePayment,
        JournalEntry,
        ManualJournal,
        InterAccountTransfer,
        CapitalAccount,
        ExpenseClaim,
        FixedAsset,
        // Inventory quantity postings (the inventory quantity movement report's columns).
        OpeningBalance,
        PurchaseCredit,
        PurchaseCreditTax,
        AmendmentForPurchase,
        Assembly,
        ProductionOrder,
        Sales,
        SalesCredit,
        AmendmentForSale,
        Adjustment,
        AccrualAdjustment,
        InventoryWriteOff,
        AdjustmentInventory,
    }

    /// <summary>Every posting of the ledger with the finest account it is made to: a customer, supplier,
    /// bank or cash account where the posting names one (its control account otherwise), the invoice it
    /// is of or settles, and the transaction's reference.</summary>
    public static class GeneralLedgerTransactions
    {
        public static Transaction[] GetAllGeneralLedgerTransactions(ObjectStore objects, Guid fileId, AccountingBasis basis = AccountingBasis.Accrual)
        {
            var all = objects.Get(fileId).ToArray();
            var sources = all.ToDictionary(x => x.Key);
            return GeneralLedger.GeneralLedger.GetTransactions(all)
                .Where(x => basis != AccountingBasis.Cash || (x.TransactionType != Model.Enums.TransactionType.SalesInvoice && x.TransactionType != Model.Enums.TransactionType.PurchaseInvoice))
                .Select(x =>
                {
                    sources.TryGetValue(x.Source, out var source);
                    var (invoice, reference) = source switch
                    {
                        SalesInvoice i => ((Guid?)i.Key, i.Reference),
                        PurchaseInvoice i => (i.Key, i.Reference),
                        BankReceipt r => (r.SalesInvoice, r.Reference),
                        BankPayment p => (p.PurchaseInvoice, p.Reference),
                        JournalEntry j => (null, j.Reference),
                        InterAccountTransfer t => (null, t.Reference),
                        _ => (null, null),
                    };
                    return new Transaction
                    {
                        Source = x.Source,
                        TransactionType = x.TransactionType,
                        Type = x.Qty != null ? x.TransactionType switch { Model.Enums.TransactionType.SalesInvoice => TransactionType.Sales, Model.Enums.TransactionType.PurchaseInvoice => TransactionType.PurchaseCredit, Model.Enums.TransactionType.StartingBalance => TransactionType.OpeningBalance, _ => TransactionType.ProductionOrder }
                            : x.TransactionType == Model.Enums.TransactionType.PurchaseInvoice ? TransactionType.PurchaseInvoicePayment
                            : Enum.TryParse<TransactionType>(x.TransactionType.ToString(), out var type) ? type : null,
                        Date = x.Date,
                        Account = x.Subaccount ?? x.Account,
                        Description = x.Description,
                        BaseAmount = x.Amount,
                        AccountAmount = x.AccountAmount,
                        TrackingCode = x.TrackingCode,
                        Qty = x.Qty,
                        Invoice = invoice,
                        Reference = reference,
                        IsCashTransaction = x.TransactionType is Model.Enums.TransactionType.BankReceipt or Model.Enums.TransactionType.BankPayment,
                        IsOpeningBalance = x.TransactionType == Model.Enums.TransactionType.StartingBalance,
                    };
                }).ToArray();
        }
    }
}
