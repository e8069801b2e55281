/*
 * Renders the form for entering the bank statement's closing balance of one bank account on one
 * date. The caller supplies the BankAccount and Date fields. When no existing record Key is given,
 * PreGet copies them into the new balance record. InnerGet then looks up the account to show its
 * name and date in a highlighted sentence, followed by an amount box with a currency code.
 */
using System;
using System.Linq;
using System.Web;
using Manager;
using Manager.Model;
using Manager.Query;
using Manager.Model.Enums;
using Manager.Model.Master;
using ManagerServer.Extensions;
using HttpFramework;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankAccounts.BankReconciliation
{
    sealed class BankReconciliationClosingBalanceForm : Form<Manager.Model.AccountReconciliationBalance>
    {
        public Guid BankAccount;
        public DateTime Date;
        /// <summary>
        /// True exactly when no Key was supplied, which is the case where PreGet fills in the
        /// account and date.
        /// </summary>
        protected override bool IsUpdateOnly => !this.Key.HasValue;
        protected override string Text => ManagerServer.Globalization.Strings.BankReconciliation;

        protected override void PreGet(Manager.Model.AccountReconciliationBalance o)
        {
            // Only a new record takes the caller's account and date; an existing record keeps its
            // stored values.
            if (this.Key == null)
            {
                o.Date = Date;
                o.Account = BankAccount;
            }
        }

        protected override void InnerGet()
        {
            // Single throws unless the file holds exactly one bank account with this key.
            var account = this.Objects.Get(this.FileID.Value)
                         .OfType<Manager.Model.BankAccount>()
                         .Single(x => x.Key == this.BankAccount);

            var currency = this.GetBaseCurrencyGuid();

            // The account's own currency replaces the base currency only when a base currency
            // exists; with no base currency, no currency code is shown even if the account has
            // one.
            if (currency.HasValue && account.Currency.HasValue)
                currency = account.Currency.Value;

            using (this.Div(null, "form-group"))
            {

                // Spaces in the encoded account name and the formatted date become non-breaking
                // spaces, so each highlighted value stays on one line.
                using (this.Label(null, null, "width: 400px; line-height: 200%"))
                    Write(string.Format(ManagerServer.Globalization.Strings.ClosingBalanceAsPerBankStatement, "<span style=\"background-color: yellow; padding: 3px; font-weight: bold\">" + HttpUtility.HtmlEncode(account.Name ?? string.Empty).Replace(" ", "&nbsp;") + "</span>", "<span style=\"background-color: yellow; padding: 3px; font-weight: bold\">" + Date.ToString("dd MMMM yyyy").Replace(" ", "&nbsp;") + "</span>"));
                using (this.Table())
                {
                    using (this.Tr())
                    using (this.Td())
                    using (this.Div(null, "input-group", "margin-bottom: 0px"))
                    {
                        // The final argument ties the text box to the record's ClosingBalance
                        // value.
                        this.InputText(null, "form-control input-sm", null, "width: 150px; text-align: right", null, null, false, "0", "value: ClosingBalance");

                        if (currency.HasValue)
                            using (this.Span(null, "input-group-addon input-sm"))
                                this.Write(Manager.Model.Master.Currencies.Get(currency.Value).Code);
                    }
                }
            }
        }
    }
}
