/*
 * Renders the opening-balance editor for a bank account: one labelled, right-aligned text box
 * whose value is bound to the account's StartingBalance. The Form base class supplies the
 * surrounding page and save handling, while this class sets only the title text, the update-only
 * flag and the inner markup.
 */
using System;
using Manager.Model;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankAccounts
{
    sealed class BankAccountOpeningBalanceForm : Form<Manager.Model.BankAccount>
    {
        // properties injected by request
        public Guid? Type;

        protected override string Text { get { return Globalization.Strings.BankAccount; } }
        protected override bool IsUpdateOnly { get { return true; } }

        protected override void InnerGet()
        {
            using (Div(classes: "form-group"))
            {
                using (Label()) Write(Globalization.Strings.Opening_balance);
                // The nowrap style keeps the narrow inline input on a single line inside its
                // controls block.
                using (Div(classes: "controls", style: "white-space: nowrap"))
                    InputText(classes: "form-control input-sm", style: "width: 100px; margin-bottom: 0px; text-align: right; display: inline", attributes: "value: StartingBalance");
            }
        }
    }
}
