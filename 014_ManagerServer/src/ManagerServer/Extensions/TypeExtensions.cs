/*
 * Extension methods on Type and model objects. They look up the fixed key a type's single object
 * is stored under, and use that key to spot form-default objects. They also test for nullable
 * enums and build the form that edits a given model type. The form aliases at the top decide which
 * of the same-named form classes GetForm creates. An alias takes precedence over types brought in
 * by the namespace imports.
 */
using ManagerServer.HttpHandlers;
using System;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.BankRules;
using Manager.Model;
using ManagerServer.HttpHandlers.Businesses.Business.BillableTime;
using ManagerServer.HttpHandlers.Businesses.Business.CashAccounts;
using ManagerServer.HttpHandlers.Businesses.Business.CreditNotes;
using ManagerServer.HttpHandlers.Businesses.Business.DebitNotes;
using ManagerServer.HttpHandlers.Businesses.Business.ExpenseClaims;
using ManagerServer.HttpHandlers.Businesses.Business.FixedAssets;
using ManagerServer.HttpHandlers.Businesses.Business.IntangibleAssets;
using ManagerServer.HttpHandlers.Businesses.Business.InterAccountTransfers;
using ManagerServer.HttpHandlers.Businesses.Business.InventoryItems;
using ManagerServer.HttpHandlers.Businesses.Business.JournalEntries;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.InventoryKits;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.NonInventoryItems;
using ManagerServer.HttpHandlers.Businesses.Business.BankTransactions;
using ManagerServer.HttpHandlers.Businesses.Business.Payslips;
using ManagerServer.HttpHandlers.Businesses.Business.PurchaseInvoices;
using ManagerServer.HttpHandlers.Businesses.Business.CashTransactions;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.RecurringPayslips;
using ManagerServer.HttpHandlers.Businesses.Business.SalesInvoices;
using ManagerServer.HttpHandlers.Businesses.Business.Customers;
using ManagerServer.HttpHandlers.Businesses.Business.BankAccounts;
using Form = ManagerServer.HttpHandlers.Businesses.Business.Form;
using CashAccountForm = ManagerServer.HttpHandlers.Businesses.Business.BankAndCashAccounts.CashAccountForm;
using BankReceiptForm = ManagerServer.HttpHandlers.Businesses.Business.BankTransactions.BankReceiptForm;
using BankPaymentForm = ManagerServer.HttpHandlers.Businesses.Business.BankTransactions.BankPaymentForm;

namespace ManagerServer.Extensions
{
    public static class TypeExtensions
    {
        /// <summary>
        /// True only for Nullable&lt;T&gt; where T is an enum; a plain enum or a non-nullable type
        /// returns false.
        /// </summary>
        /// <summary>The key the one object of a type (a form's defaults, a setting) is kept under.</summary>
        public static Guid GetGuidByType(this Type t) => Manager.Serialization.GetGuidByType(t);

        /// <summary>Whether the object is its type's form defaults (kept under the type's key), which lists leave out.</summary>
        public static bool IsFormDefault(this Manager.Model.Object o) => o.Key == o.GetType().GetGuidByType();

        public static bool IsNullableEnum(this Type t)
        {
            // The && short-circuits, so GetGenericArguments is read only for generic types, and
            // Nullable<> always has exactly one argument. For example, typeof(TransactionType?)
            // gives true and typeof(int?) gives false.
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>) && t.GetGenericArguments()[0].IsEnum;
        }

        /// <summary>
        /// Returns a new form instance on each call. Matching is by exact type equality, so a
        /// subclass of a listed type is not matched and falls through to the throw. Because the
        /// listed types are distinct, the order of checks does not change the result.
        /// </summary>
        public static Form GetForm(this Type t)
        {
            if (t == typeof(BankRule))
                return new BankRuleForm();

            if (t == typeof(BillableTimeEntry))
                return new BillableTimeEntryForm();

            if (t == typeof(BankAccount))
                return new BankAccountForm();

            // CashAccountForm here resolves through the alias to the BankAndCashAccounts form.
            if (t == typeof(CashAccount))
                return new CashAccountForm();

            if (t == typeof(CreditNote))
                return new CreditNoteForm();

            if (t == typeof(DebitNote))
                return new DebitNoteForm();

            if (t == typeof(ExpenseClaim))
                return new ExpenseClaimForm();

            if (t == typeof(FixedAssetDepreciation))
                return new FixedAssetDepreciationForm();

            if (t == typeof(IntangibleAssetAmortization))
                return new IntangibleAssetAmortizationForm();

            if (t == typeof(InventoryItem))
                return new InventoryItemForm();

            if (t == typeof(InventoryKit))
                return new InventoryKitForm();

            if (t == typeof(JournalEntry))
                return new JournalEntryForm();

            if (t == typeof(NonInventoryItem))
                return new NonInventoryItemForm();

            // BankPaymentForm and BankReceiptForm resolve through their aliases to the
            // BankTransactions forms.
            if (t == typeof(BankPayment))
                return new BankPaymentForm();

            if (t == typeof(BankReceipt))
                return new BankReceiptForm();

            if (t == typeof(Payslip))
                return new PayslipForm();

            if (t == typeof(PurchaseInvoice))
                return new PurchaseInvoiceForm();

            if (t == typeof(CashPayment))
                return new CashPaymentForm();

            if (t == typeof(CashReceipt))
                return new CashReceiptForm();

            if (t == typeof(RecurringPayslip))
                return new RecurringPayslipForm();

            if (t == typeof(SalesInvoice))
                return new SalesInvoiceForm();

            if (t == typeof(InterAccountTransfer))
                return new InterAccountTransferForm();

            if (t == typeof(WithholdingTaxReceipt))
                return new WithholdingTaxReceiptForm();

            // Any type without a form ends here. It throws a plain Exception whose message is the
            // type's full name.
            throw new Exception(t.FullName);
        }
    }
}
