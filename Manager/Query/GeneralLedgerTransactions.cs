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
        /// <summary>A credit note's posting (the one settling the customer's invoice or account).</summary>
        SalesCreditNote,
        DebitNote,
        WithholdingTaxReceipt,
        CustomerStartingBalance,
        SalesInvoice,
        CreditNote,
        LateFee,
        /// <summary>A purchase invoice's own posting: what the business owes on it.</summary>
        PurchaseInvoicePayment,
        PurchaseInvoice = PurchaseInvoicePayment,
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
        // The billable time report's columns: time entered (added to unbilled billable time), time billed on sales invoices.
        SaleInvoice,
        BatchInvoice,
    }

    /// <summary>Every posting of the ledger with the finest account it is made to: a customer, supplier,
    /// bank or cash account where the posting names one (its control account otherwise), the invoice it
    /// is of or settles, and the transaction's reference.</summary>
    public static class GeneralLedgerTransactions
    {
        /// <summary>On the cash basis the customers' and suppliers' accounts (what is owed on each invoice) are as on the
        /// accrual basis and the other accounts follow the general ledger's cash basis; Paid and Modified are the accrual basis.</summary>
        public static Transaction[] GetAllGeneralLedgerTransactions(ObjectStore objects, Guid fileId, AccountingBasis basis = AccountingBasis.Accrual)
        {
            // The inventory location of a transaction (the cash and bank transactions name one).
            var locations = objects.Get(fileId).Select(x => (x.Key, Location: x switch { CashTransaction c => c.InventoryLocation, BankReceipt r => r.InventoryLocation, BankPayment p => p.InventoryLocation, _ => null }))
                .Where(x => x.Location != null).GroupBy(x => x.Key).ToDictionary(x => x.Key, x => x.First().Location);
            bool Contacts(GeneralLedger.GeneralLedgerTransaction x) => x.Account == GeneralLedger.GeneralLedger.AccountsReceivable || x.Account == GeneralLedger.GeneralLedger.AccountsPayable;
            var accrual = GeneralLedger.GeneralLedger.GetTransactions(objects, fileId).ToArray();
            var postings = basis != AccountingBasis.Cash ? accrual
                : GeneralLedger.GeneralLedger.GetTransactions(objects, fileId, AccountingBasis.Cash).Where(x => !Contacts(x)).Concat(accrual.Where(Contacts));
            return postings.Select(x =>
            {
                var t = Transaction.From(x);
                t.InventoryLocation = locations.GetValueOrDefault(x.Source);
                t.Type = x.Account == ChartOfAccounts.BillableTimeUnbilled ? x.TransactionType switch { Extensions.TransactionType.WriteOffSalesInvoice => TransactionType.SaleInvoice, Extensions.TransactionType.SalesInvoice => TransactionType.BatchInvoice, _ => TransactionType.Adjustment }
                    : x.Qty != null && x.Account == GeneralLedger.GeneralLedger.InventoryOnHand ? x.TransactionType switch { Extensions.TransactionType.SalesInvoice => TransactionType.Sales, Extensions.TransactionType.PurchaseInvoice => TransactionType.PurchaseCredit, Extensions.TransactionType.StartingBalance => TransactionType.OpeningBalance, Extensions.TransactionType.InventoryWriteOff => TransactionType.InventoryWriteOff, _ => TransactionType.ProductionOrder }
                    : x.TransactionType == Extensions.TransactionType.PurchaseInvoice ? TransactionType.PurchaseInvoicePayment
                    : x.TransactionType == Extensions.TransactionType.CreditNote ? TransactionType.SalesCreditNote
                    : Enum.TryParse<TransactionType>(x.TransactionType.ToString(), out var type) ? type : null;
                return t;
            }).ToArray();
        }
    }
}
