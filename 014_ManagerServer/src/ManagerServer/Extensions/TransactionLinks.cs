using System;
using HttpFramework;
using Manager.Query;
using ManagerServer.Globalization;
using ManagerServer.HttpHandlers.Businesses.Business.CashTransactions;
using ManagerServer.HttpHandlers.Businesses.Business.InterAccountTransfers;
using ManagerServer.HttpHandlers.Businesses.Business.JournalEntries;
using ManagerServer.HttpHandlers.Businesses.Business.ManufacturingOrders;
using ManagerServer.HttpHandlers.Businesses.Business.BankTransactions;
using ManagerServer.HttpHandlers.Businesses.Business.PurchaseInvoices;
using ManagerServer.HttpHandlers.Businesses.Business.SalesInvoices;
using Model = Manager.Model;
using Type = Manager.Extensions.TransactionType;

namespace ManagerServer.Extensions
{
    /// <summary>What a list of postings shows of the transaction each comes from: its kind, and the pages that edit and view
    /// the object it is (none for a starting balance, or the newer Receipt and Payment, which no page edits).</summary>
    internal static class TransactionLinks
    {
        internal static string GetTypeDisplayName(this Transaction transaction) => transaction.TransactionType switch
        {
            Type.BankReceipt or Type.CashReceipt => Strings.Receipt,
            Type.BankPayment or Type.CashPayment => Strings.Payment,
            var type => Strings.GetPropertyValue(type.ToString()),
        };

        /// <summary>What an object is called as a transaction (an account's list names its kind).</summary>
        extension(Model.Object o)
        {
            internal string TransactionName => o switch
            {
                Model.BankReceipt or Model.CashReceipt or Model.Receipt => Strings.Receipt,
                Model.BankPayment or Model.CashPayment or Model.Payment => Strings.Payment,
                _ => Strings.GetPropertyValue(o.GetType().Name),
            };

            internal string GetName() => o.TransactionName;

            internal string GetTransactionName() => o.TransactionName;

            /// <summary>The transaction's description, none when it has none.</summary>
            internal string GetDescriptionOrNull() => o.GetType().GetField("Description")?.GetValue(o) is string d && !string.IsNullOrWhiteSpace(d) ? d : null;
        }

        /// <summary>A line's own description (of the transaction given), none when it has none.</summary>
        internal static string GetDescriptionOrNull(this Model.TransactionLine line, Model.Object transaction) => string.IsNullOrWhiteSpace(line.Description) ? null : line.Description;

        internal static HttpHandler GetUrl(this Transaction transaction, Guid fileId, Guid referrer) => Edit(transaction.SourceType?.Name, fileId, transaction.Source, referrer);

        /// <summary>The ledger's posting by the kind of the object it comes from (a billable time entry's, a sales invoice's
        /// clearing of it).</summary>
        internal static string GetTypeDisplayName(this Manager.Extensions.Transaction transaction) =>
            transaction.Type switch
            {
                Type.WriteOffSalesInvoice => Strings.Billable_time,
                Type.WorkInProgressAdjustment => Strings.WriteOff,
                var type => new Transaction { TransactionType = type }.GetTypeDisplayName(),
            };

        internal static HttpHandler GetUrl(this Manager.Extensions.Transaction transaction, Guid fileId, Guid referrer) =>
            Edit(TypeName(transaction), fileId, transaction.Key ?? Guid.Empty, referrer);

        internal static HttpHandler GetViewUrl(this Manager.Extensions.Transaction transaction, Guid fileId) => View(TypeName(transaction), fileId, transaction.Key ?? Guid.Empty);

        static string TypeName(Manager.Extensions.Transaction transaction) =>
            transaction.Type switch { Type.WriteOffSalesInvoice => nameof(Model.BillableTimeEntry), Type.WorkInProgressAdjustment => nameof(Model.SalesInvoice), var type => type.ToString() };

        internal static HttpHandler GetViewUrl(this Transaction transaction, Guid fileId) => View(transaction.SourceType?.Name, fileId, transaction.Source);

        /// <summary>The page that edits the object of a type (by its name) under a key, none when no page does.</summary>
        internal static HttpHandler Edit(string type, Guid? fileId, Guid key, Guid? referrer)
        {
            HttpHandler form = type switch
            {
                nameof(Model.SalesInvoice) => new SalesInvoiceForm(),
                nameof(Model.PurchaseInvoice) => new PurchaseInvoiceForm(),
                nameof(Model.BankReceipt) => new BankReceiptForm(),
                nameof(Model.BankPayment) => new BankPaymentForm(),
                nameof(Model.CashReceipt) => new CashReceiptForm(),
                nameof(Model.CashPayment) => new CashPaymentForm(),
                nameof(Model.JournalEntry) => new JournalEntryForm(),
                nameof(Model.InterAccountTransfer) => new InterAccountTransferForm(),
                nameof(Model.ManufacturingOrder) => new ManufacturingOrderForm(),
                nameof(Model.BillableTimeEntry) => new HttpHandlers.Businesses.Business.BillableTime.BillableTimeEntryForm(),
                nameof(Model.CurrencyRevaluation) => new HttpHandlers.Businesses.Business.CurrencyRevaluations.CurrencyRevaluationForm(),
                _ => null,
            };
            return form == null ? null : With(form, fileId, key, referrer);
        }

        internal static HttpHandler View(string type, Guid? fileId, Guid key)
        {
            HttpHandler view = type switch
            {
                nameof(Model.SalesInvoice) => new SalesInvoiceView(),
                nameof(Model.BankReceipt) => new BankReceiptView(),
                nameof(Model.BankPayment) => new BankPaymentView(),
                nameof(Model.CashReceipt) => new CashReceiptView(),
                nameof(Model.CashPayment) => new CashPaymentView(),
                nameof(Model.ManufacturingOrder) => new ManufacturingOrderView(),
                _ => null,
            };
            return view == null ? null : With(view, fileId, key, null);
        }

        static HttpHandler With(HttpHandler handler, Guid? fileId, Guid key, Guid? referrer)
        {
            handler.FileID = fileId;
            handler.Key = key;
            handler.Referrer = referrer;
            return handler;
        }
    }
}
