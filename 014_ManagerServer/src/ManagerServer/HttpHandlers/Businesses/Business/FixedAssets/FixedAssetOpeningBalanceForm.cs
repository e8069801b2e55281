/*
 * Renders the opening-balance editor for a fixed asset: one labelled, right-aligned text box bound
 * to OpeningBalanceForCost, the asset's opening cost figure. The Form base class supplies the
 * surrounding page and save handling.
 */
using System;
using Manager.Model;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.FixedAssets
{
    sealed class FixedAssetOpeningBalanceForm : Form<Manager.Model.FixedAsset>
    {
        // properties injected by request
        public Guid? Type;

        /// <summary>
        /// The title is a literal English string here, unlike the localized titles of the other
        /// opening-balance forms.
        /// </summary>
        protected override string Text { get { return "Fixed Asset"; } }
        protected override bool IsUpdateOnly { get { return true; } }

        protected override void InnerGet()
        {
            using (Div(classes: "form-group"))
            {
                using (Label()) Write(Globalization.Strings.Opening_balance);
                using (Div(classes: "controls", style: "white-space: nowrap"))
                    InputText(classes: "form-control input-sm", style: "width: 100px; margin-bottom: 0px; text-align: right; display: inline", attributes: "value: OpeningBalanceForCost");
            }
        }
    }
}
