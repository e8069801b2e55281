/*
 * Edits a balance-sheet account's opening balance, imported here under the alias
 * GeneralLedgerAccount, as a debit or credit side plus an amount.
 */
using HttpFramework;
using Manager.Model;
using Manager.Model.Enums;
using ManagerServer.Globalization;
using GeneralLedgerAccount = Manager.Model.BalanceSheetAccount;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.ChartOfAccounts
{
    internal sealed class GeneralLedgerAccountOpeningBalanceForm : Form<GeneralLedgerAccount>
    {
        protected override string Text { get { return Strings.Account; } }

        
        protected override bool IsUpdateOnly
        {
            get { return true; }
        }

        protected override void InnerGet()
        {
        using (Div(null, "form-group"))
            {
                using (Label())
                    Write(Strings.Opening_balance);

                using (Div(null, "controls", "white-space: nowrap"))
                {
                    // The dropdown binds through select2value to OpeningBalanceType. Each option's
                    // value is the enum member's name from ToString, Debit or Credit. The amount
                    // box beside it, bound to OpeningBalance, holds only the figure, not its side.
                    using (Select(dataBind: "select2value: OpeningBalanceType"))
                    {
                        Option(null, null, null, OpeningBalanceType.Debit.ToString(), null, Strings.Debit);
                        Option(null, null, null, OpeningBalanceType.Credit.ToString(), null, Strings.Credit);
                    }
                    Write(" ");
                    InputText(null, "form-control input-sm", null, "width: 100px; margin-bottom: 0px; text-align: right; display: inline", null, null, false, null, "value: OpeningBalance");
                }
            }
        }
    }
}
