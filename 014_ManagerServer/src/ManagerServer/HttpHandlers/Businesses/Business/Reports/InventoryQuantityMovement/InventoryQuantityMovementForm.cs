/*
 * Renders the edit form for the inventory quantity movement report. The form has a from date, a to
 * date and an optional description, with labels taken from the localized strings. PreGet seeds the
 * model before InnerGet writes the fields.
 */
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.InventoryQuantityMovement
{
    internal sealed class InventoryQuantityMovementForm : Form<Manager.Model.InventoryQuantityMovement>
    {
        protected override string Text
        {
            get
            {
                return Strings.InventoryQuantityMovement;
            }
        }

        protected override void PreGet(Manager.Model.InventoryQuantityMovement o)
        {
            // A null Key means the report is new rather than loaded, so both dates start at today
            // and the default range is a single day; an existing report keeps its saved dates.
            if (Key == null)
            {
                o.From = Manager.DateTimeWithTimeZone.Today; // default
                o.To = Manager.DateTimeWithTimeZone.Today; // default
            }
        }

        protected override void InnerGet()
        {
            {
                using (Div())
                {
                    using (Label()) { Write(Strings.FromDate); }
                    using (Div("controls"))
                    {
                        this.InputDate("From");
                    }
                }
                using (Div())
                {
                    using (Label()) { Write(Strings.ToDate); }
                    using (Div("controls"))
                    {
                        this.InputDate("To");
                    }
                }
                using (Div())
                {
                    using (Label()) { Write(Strings.Description); }
                    // The binding string ties this box to the Description value, and the
                    // placeholder marks the field as not required.
                    InputText(cssClass: "form-control input-sm", style: FormStyle.WidthString(300), htmlAttributes: "value: Description", placeholder: Strings.Optional);
                }
            }
        }
    }
}
