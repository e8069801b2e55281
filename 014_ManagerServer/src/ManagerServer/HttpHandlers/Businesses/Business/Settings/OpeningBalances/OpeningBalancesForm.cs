/*
 * Edits the business-wide opening-balances settings: a checkbox bound to Enabled and a date field
 * shown only while Enabled is checked. Before the form renders, PreGet gives a missing date a
 * default, so the date field never starts out empty.
 */
using System;
using Manager;
using Manager.Extensions;
using Manager.Model;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.OpeningBalances
{
    sealed class OpeningBalancesForm : Form<Manager.Model.OpeningBalances>
    {
        // properties injected by request
        public Guid? Type;

        protected override string Text { get { return Globalization.Strings.OpeningBalances; } }
        protected override bool IsUpdateOnly { get { return true; } }

        /// <summary>
        /// Runs on the loaded settings object before rendering. A null Date becomes day 1 of the
        /// month and year given by DateTimeWithTimeZone.Today, and an existing date is left
        /// unchanged.
        /// </summary>
        protected override void PreGet(Manager.Model.OpeningBalances o)
        {
            if (o.Date == null)
                o.Date = new DateTime(DateTimeWithTimeZone.Today.Year, DateTimeWithTimeZone.Today.Month, 1);
        }

        protected override void InnerGet()
        {
            using (Div(classes: "form-group"))
                using (Label(classes: "checkbox", style: "margin-bottom: 0px; min-height: none"))
                {
                    InputCheckbox(style: "margin-top: 2px", attributes: "checked: Enabled");
                    Write("Opening balances enabled");
                }

            // The visible binding only hides this block while Enabled is unchecked; it does not
            // clear Date.
            using (Div(classes: "form-group", attributes: "visible: Enabled"))
            {
                using (Label()) Write("Opening balances date");
                using (Div(classes: "controls"))
                    InputDate("Date");
            }
        }
    }
}
