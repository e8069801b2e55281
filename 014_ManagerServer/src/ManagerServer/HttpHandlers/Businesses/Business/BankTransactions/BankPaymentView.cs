/*
 * Builds the read-only display of one bank payment and supplies the form handlers for editing and
 * cloning it. Editing reuses this payment's Key. Cloning passes that Key as Clone, so
 * BankPaymentForm creates a new payment pre-filled from this one. UpdateViewData fills the title,
 * reference, payee, date, line table, notes and custom fields.
 */
using System.Collections.Generic;
using System.Linq;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankTransactions
{
    internal class BankPaymentView : View
    {
        protected override string Header => Strings.Payment;

        protected override Form GetEditHandler()
        {
            return new BankPaymentForm
            {
                FileID = FileID,
                Key = Key,
                Referrer = ToReferrer()
            };
        }

        protected override Form GetCloneHandler()
        {
            return new BankPaymentForm
            {
                FileID = FileID,
                Clone = Key,
                AppendKeyToReferrer = true,
                Referrer = new BankPaymentView { FileID = FileID }.ToReferrer()
            };
        }

        protected override void UpdateViewData(ViewData o)
        {
            // An unknown Key leaves the view data untouched instead of failing.
            var payment = Objects.Get(FileID.Value).OfType<BankPayment>().SingleOrDefault(x => x.Key == Key);

            if (payment == null)
                return;

            // The line table uses the base currency unless the payment's bank account has its own
            // currency. For example, a base currency plus an account holding another currency
            // shows amounts in the account's currency. The account is looked up only when a base
            // currency exists, so no base currency means a null currency.
            var currency = this.GetBaseCurrencyGuid();

            //find if a bank account has a currency different from the base currency in that case use the bank account's currency
            if (payment.BankAccount != null && currency != null)
            {
                var bankAccount = Objects.Get(FileID.Value).OfType<BankAccount>().SingleOrDefault(x => x.Key == payment.BankAccount.Value);
                if (bankAccount != null)
                    currency = bankAccount.Currency ?? currency.Value;
            }

            o.title = Strings.Payment;
            o.reference = payment.Reference;
            o.description = payment.Description;
            o.recipient.name = payment.Payee;

            o.fields.Add(new ViewData.Field { label = Strings.Date, text = payment.Date.ToLocalShortDisplayString() });

            // The reference field is added only when the reference is non-blank, and notes
            // likewise.
            if (!string.IsNullOrWhiteSpace(payment.Reference))
            {
                o.fields.Add(new ViewData.Field { label = Strings.Reference, text = payment.Reference });
            }

            o.table = new TransactionLines3(Objects, FileID.Value, payment.Lines, currency: currency).GetTable();

            if (!string.IsNullOrWhiteSpace(payment.Notes))
            {
                o.custom_fields.Add(new ViewData.CustomField
                {
                    label = Strings.Notes,
                    text = payment.Notes
                });
            }

            // Stored custom fields follow the notes, read with the BankTransaction serialization.
            o.custom_fields.AddRange(GetCustomFields(Manager.Serialization.BankTransaction, payment.CustomFields));
        }
    }
}
