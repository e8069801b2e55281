/*
 * Renders a one-field form for a Supplier record under the Opening balance label. IsUpdateOnly
 * returns true, and the single right-aligned input is tied by data-bind to the supplier's
 * StartingBalance.
 */
using HttpFramework;
using Manager.Model;
using Manager.Model.Enums;
using ManagerServer.Globalization;
using System;

namespace ManagerServer.HttpHandlers.Businesses.Business.Suppliers
{
    internal sealed class SupplierAdvancePaymentOpeningBalanceForm : Form<Supplier>
    {
        protected override string Text { get { return Strings.Supplier; } }

        
        protected override bool IsUpdateOnly
        {
            get { return true; }
        }

        public Guid? Type;

        protected override void InnerGet()
        {
        using (Div(null, "form-group"))
            {
                using (Label())
                    Write(Strings.Opening_balance);

                using (Div(null, "controls", "white-space: nowrap"))
                    InputText(null, "form-control input-sm", null, "width: 100px; margin-bottom: 0px; text-align: right; display: inline", null, null, false, null, "value: StartingBalance");
            }
        }
    }
}
