/*
 * Renders the expense claim payer form as a single name text box bound to Name; the payer list
 * opens it with no Key for a new payer and with a Key to edit one.
 */
using HttpFramework.Html;
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.ExpenseClaimPayers
{
    sealed class ExpenseClaimsPayerForm : Form<ExpenseClaimsPayer>
    {
        protected override string Text => Strings.Payer;

        protected override void InnerGet()
        {
            using (Div(null, "form-group"))
            {
                using (Label())
                    Write(Strings.Name);

                InputText(null, "form-control input-sm", null, "width: 200px", null, null, false, null, "value: Name");
            }
        }
    }
}
