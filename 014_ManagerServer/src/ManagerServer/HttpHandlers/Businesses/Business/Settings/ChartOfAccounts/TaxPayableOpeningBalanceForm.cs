/*
 * Renders the opening-balance editor for the tax payable control account: an amount box bound to
 * OpeningBalance and a Debit/Credit select bound to OpeningBalanceType, so the side is chosen
 * separately from the amount. The Form base class supplies the rest of the page and save handling.
 */
using Enums = Manager.Model.Enums;
using Manager.Model;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.ChartOfAccounts
{
    sealed class TaxPayableOpeningBalanceForm : Form<Manager.Model.ControlAccount>
    {
        protected override string Text { get { return Globalization.Strings.TaxPayable; } }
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
