/*
 * Edits an inventory item's opening stock as quantity times unit price, with a third box for the
 * total. PreGet receives the loaded item and fills in a missing unit price from the purchase
 * price. InnerGet then lays the three inputs out in one table row, joined by × and = signs.
 */
using HttpFramework;
using Manager.Model;
using Manager.Model.Enums;
using ManagerServer.Globalization;
using System;

namespace ManagerServer.HttpHandlers.Businesses.Business.InventoryItems
{
    internal sealed class InventoryItemOpeningBalanceForm : Form<InventoryItem>
    {
        protected override string Text { get { return "Inventory Item"; } }

        
        protected override bool IsUpdateOnly
        {
            get { return true; }
        }

        public Guid? Type;

        protected override void PreGet(InventoryItem o)
        {
            // A stored unit price of 0 counts as unset. With PurchasePrice 12.50 and a unit price
            // of 0, the box opens at 12.50; a unit price of 7 stays 7. An item without a purchase
            // price keeps 0.
            if (o.PurchasePrice.HasValue && o.OpeningBalanceUnitPrice == 0)
                o.OpeningBalanceUnitPrice = o.PurchasePrice.Value;
        }

        protected override void InnerGet()
        {
        using (Div(null, "form-group"))
            {
                using (Label())
                    Write(Strings.Opening_balance);

                using (Div(null, "controls", "white-space: nowrap"))
                    using (Table())
                        using (Tr())
                        {
                            using (Td())
                                using (Div(null, "input-group", "margin-bottom: 0px"))
                                {
                                    using (Span(null, "input-group-addon", "vertical-align: middle; padding-left: 5px; font-size: 11px; padding-right: 5px"))
                                        Write(Strings.Qty);

                                    // Knockout's valueUpdate 'afterkeydown' writes the quantity
                                    // into the model on each key press instead of only when the
                                    // box loses focus, so values depending on it can follow
                                    // typing.
                                    InputText(null, "form-control input-sm", null, "width: 60px; margin-bottom: 0px; text-align: center; display: inline", null, null, false, null, "value: OpeningBalanceQty, valueUpdate:'afterkeydown'");
                                }

                            using (Td())
                                Write(" &times; ");
                            using (Td())
                                using (Div(null, "input-group", "margin-bottom: 0px"))
                                {
                                    using (Span(null, "input-group-addon", "vertical-align: middle; padding-left: 5px; font-size: 11px; padding-right: 5px"))
                                        Write(Strings.Unit_price);
                                    // The unit price uses the same per-keystroke update as the
                                    // quantity, so either input can change the total as the user
                                    // types.
                                    InputText(null, "form-control input-sm", null, "width: 100px; margin-bottom: 0px; text-align: right; display: inline", null, null, false, null, "value: OpeningBalanceUnitPrice, valueUpdate:'afterkeydown'");
                                }
                            using (Td())
                                Write(" = ");

                            using (Td())
                                InputText(null, "form-control input-sm", null, "width: 100px; margin-bottom: 0px; text-align: right; display: inline", null, null, true, null, "value: FormattedOpeningBalanceTotal");
                        }
            }
        }
    }
}
