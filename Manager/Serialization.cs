using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Manager
{
    /// <summary>Fixed keys of the single-instance settings objects.</summary>
    public static class Serialization
    {
        public static readonly Guid Language = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f60");
        public static readonly Guid NumberFormat = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f61");
        public static readonly Guid DateFormat = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f62");
        public static readonly Guid Timezone = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f63");
        public static readonly Guid LockDate = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f64");
        public static readonly Guid BaseCurrency = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f65");
        public static readonly Guid License = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f66");
        public static readonly Guid StartDate = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f67");
        public static readonly Guid SummaryStartDate = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f70");
        public static readonly Guid AutomaticCreditAllocations = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f71");
        public static readonly Guid BusinessDetails = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f68");
        public static readonly Guid SalesQuoteDefaultHeading = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f6a");
        public static readonly Guid SalesQuoteDefaultNotes = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f6b");
        public static readonly Guid SalesInvoiceAmountsTaxInclusiveDefault = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f6f");
        public static readonly Guid SalesInvoiceDefaultNotes = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f6e");
        public static readonly Guid Settings = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f6c");
        public static readonly Guid WindowFacedEnvelope = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f6d");
        /// <summary>The key of the email template customer statements are sent with.</summary>
        public static readonly Guid EmailTemplateCustomerStatement = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f69");
        // The keys of the older email templates, one a kind of document (Model.EmailTemplate).
        public static readonly Guid EmailTemplateSalesQuote = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f72");
        public static readonly Guid EmailTemplateSalesInvoice = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f73");
        public static readonly Guid EmailTemplateCreditNote = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f74");
        public static readonly Guid EmailTemplateDeliveryNote = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f75");
        public static readonly Guid EmailTemplatePurchaseOrder = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f76");
        public static readonly Guid EmailTemplatePayslip = new Guid("0f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f77");

        // The type keys custom fields are filed under.
        public static readonly Guid BankAccount = new Guid("1f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f01");
        public static readonly Guid BankTransaction = new Guid("1f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f02");
        public static readonly Guid Customer = new Guid("1f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f03");
        public static readonly Guid Supplier = new Guid("1f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f05");
        public static readonly Guid SalesInvoice = new Guid("1f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f04");
        public static readonly Guid CashTransaction = new Guid("1f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f06");
        public static readonly Guid InventoryItem = new Guid("1f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f07");
        public static readonly Guid NonInventoryItem = new Guid("1f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f08");
        // The kinds of tax code the active tax codes tell apart (a business's own, the UK VAT flat rate scheme's).
        public static readonly Guid TaxCode = new Guid("1f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f09");
        /// <summary>The built-in retained earnings account, by its type (the starting balances repair).</summary>
        public static readonly Guid BalanceSheetRetainedEarningsAccount = Query.GeneralLedger.GeneralLedger.RetainedEarnings;
        public static readonly Guid CountryUnitedKingdomVatFlatRateTaxCode = new Guid("1f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f0a");
    

        /// <summary>The key custom fields and the audit trail file a type under: the field of this class named
        /// after the type where there is one, else a key made from the type's name.</summary>
        public static Guid GetGuidByType(Type type)
        {
            var field = typeof(Serialization).GetField(type.Name, BindingFlags.Public | BindingFlags.Static);
            if (field != null && field.FieldType == typeof(Guid))
                return (Guid)field.GetValue(null);
            return new Guid(MD5.HashData(Encoding.UTF8.GetBytes(type.FullName)));
        }
    }
}
