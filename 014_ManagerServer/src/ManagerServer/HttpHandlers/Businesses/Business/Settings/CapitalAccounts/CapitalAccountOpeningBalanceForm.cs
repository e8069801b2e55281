/*
 * Renders the opening-balance editor for a capital account: an amount box bound to OpeningBalance
 * and a Debit/Credit select bound to OpeningBalanceType, so the side of the balance is chosen
 * separately from the amount. The page title uses the localized Member string, and the Form base
 * class supplies the rest of the page and save handling.
 */
using System;
using Enums = Manager.Model.Enums;
using Manager.Model;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.CapitalAccounts
{
    sealed class CapitalAccountOpeningBalanceForm : Form<Manager.Model.CapitalAccount>
    {
        // properties injected by request
        public Guid? Type;

        protected override string Text { get { return Globalization.Strings.Member; } }
        protected override bool IsUpdateOnly { get { return true; } }

        protected override void InnerGet()
        {
            using (Div(classes: "form-group"))
            {
                using (Label()) Write(Globalization.Strings.Opening_balance);
                using (Div(classes: "controls", style: "white-space: nowrap"))
                {
                    InputText(classes: "form-control input-sm", style: "width: 100px; margin-bottom: 0px; text-align: right; display: inline", attributes: "value: OpeningBalance");
                    Write(" ");
                    // Option values are the enum names Debit and Credit, which are the values the
                    // OpeningBalanceType binding reads and writes.
                    using (Select(dataBind: "select2value: OpeningBalanceType"))
                    {
                        Option(value: Enums.OpeningBalanceType.Debit.ToString(), text: Globalization.Strings.Debit);
                        Option(value: Enums.OpeningBalanceType.Credit.ToString(), text: Globalization.Strings.Credit);
                    }
                }
            }
        }
    }
}
