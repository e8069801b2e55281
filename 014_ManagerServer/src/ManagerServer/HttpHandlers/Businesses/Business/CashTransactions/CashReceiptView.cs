/*
 * Shows a saved cash receipt read-only by filling a ViewData object and supplies the forms used to
 * edit or clone it. UpdateViewData finds the receipt by Key, chooses the currency for its lines
 * table, and adds optional fields only when they have values.
 */
namespace ManagerServer.HttpHandlers.Businesses.Business.CashTransactions
{
    using System.Linq;
    using System.Web;
    using ManagerServer.Extensions;
    using Manager;
    using ManagerServer.Globalization;
    using Manager.Model;
    using Manager.Model.Enums;
    using Manager.Query;

    class CashReceiptView
        : View
    {
        protected override string Header => Strings.Receipt;

        protected override Form GetEditHandler() =>
            new CashReceiptForm
            {
                FileID = this.FileID,
                Key = this.Key,
                Referrer = this.ToReferrer(),
            };

        /// <summary>
        /// Cloning opens a CashReceiptForm with Clone set and no Key, so PreGet treats it as a new
        /// receipt seeded from this one.
        /// </summary>
        protected override Form GetCloneHandler() =>
            new CashReceiptForm
            {
                FileID = this.FileID,
                Clone = this.Key,
                AppendKeyToReferrer = true,
                Referrer = new CashReceiptView { FileID = this.FileID }.ToReferrer(),
            };

        protected override void UpdateViewData(ViewData o)
        {
            var receipt = this.Objects.Get(this.FileID.Value).OfType<CashReceipt>().SingleOrDefault(x => x.Key == this.Key);

            // When no receipt has this Key, the ViewData is left as it came in.
            if (receipt == null)
                return;

            // The lines use the base currency unless the receipt's cash account has its own
            // currency. When GetBaseCurrencyGuid returns null, no account is looked up and
            // currencyKey stays null.
            var currencyKey = this.GetBaseCurrencyGuid();

            if (receipt.CashAccount != null && currencyKey != null)
            {
                var a = this.Objects.Get(this.FileID.Value).OfType<CashAccount>().SingleOrDefault(x => x.Key == receipt.CashAccount.Value);

                if (a != null)
                    currencyKey = a.Currency ?? currencyKey.Value;
            }

            o.title = Strings.Receipt;
            o.reference = receipt.Reference;
            o.description = receipt.Description;
            o.recipient.name = receipt.Payer;

            o.fields.Add(new ViewData.Field
            {
                label = Strings.Date,
                text = receipt.Date.ToLocalShortDisplayString(),
            });

            // Reference and, further down, Notes are shown only when they are not blank.
            if (!string.IsNullOrWhiteSpace(receipt.Reference))
            {
                o.fields.Add(new ViewData.Field
                {
                    label = Strings.Reference,
                    text = receipt.Reference,
                });
            }

            o.table = new TransactionLines3(
                this.Objects,
                this.FileID.Value,
                receipt.Lines,
                null,
                null,
                true,
                false,
                null,
                currencyKey,
                false,
                default(RoundingMethod),
                0m,
                null,
                null,
                false,
                null).GetTable();

            if (!string.IsNullOrWhiteSpace(receipt.Notes))
            {
                o.custom_fields.Add(new ViewData.CustomField
                {
                    label = Strings.Notes,
                    text = receipt.Notes,
                });
            }

            o.custom_fields.AddRange(this.GetCustomFields(Manager.Serialization.CashTransaction, receipt.CustomFields));
        }
    }
}
