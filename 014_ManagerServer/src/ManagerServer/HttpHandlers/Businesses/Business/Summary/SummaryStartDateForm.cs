/*
 * Edits the business's SummaryStartDate settings: the accounting basis, whether account codes are
 * shown, and an optional reporting period. PreGet fills in empty start and end dates before the
 * form is drawn. InnerGet writes controls whose data_bind attributes tie each field to client-side
 * model properties such as AccountingBasis, Enabled, StartDate, EndDateType and EndDate. Whether
 * the period table and the custom end date are visible depends on those bound values in the
 * browser, not on any server-side branching.
 */
using HttpFramework;
using ManagerServer.Extensions;
using System;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Summary
{
    internal sealed class SummaryStartDateForm : Form<Manager.Model.SummaryStartDate>
    {
        protected override bool IsUpdateOnly => true;
        public DateTime Date;

        /// <summary>
        /// A missing start becomes day 1 of the current month, and a missing end becomes today. So
        /// if today is day 15 of month 3, the shown period runs from day 1 to day 15 of month 3.
        /// </summary>
        protected override void PreGet(Manager.Model.SummaryStartDate o)
        {
            if (!o.StartDate.HasValue)
            {
                o.StartDate = new DateTime(Manager.DateTimeWithTimeZone.Today.Year, Manager.DateTimeWithTimeZone.Today.Month, 1);
            }

            if (!o.EndDate.HasValue)
            {
                o.EndDate = Manager.DateTimeWithTimeZone.Today;
            }
        }

        protected override string Text => ManagerServer.Globalization.Strings.Customize;

        protected override void InnerGet()
        {
            using (this.Div(cssClass: "form-group"))
            {
                using (this.Label())
                {
                    Write(ManagerServer.Globalization.Strings.Accounting_Method);
                }
                using (this.Div(cssClass: "controls"))
                {
                    // The select has no name, so its value reaches the model only through the
                    // AccountingBasis binding.
                    using (this.Select(id: null, name: null, cssClass: null, data_bind: "value: AccountingBasis, select2", data_disabled: null, style: null))
                    {
                        // Option values come from the enum's ToString, so the bound value is a
                        // member name such as Accrual rather than a number.
                        Option(null, null, null, value: Manager.Model.Enums.AccountingBasis.Accrual.ToString()
                            , data_selected: null, text: ManagerServer.Globalization.Strings.Accrual_basis, data_hasqtip: null, data_qtip: null);
                        Option(null, null, null, value: Manager.Model.Enums.AccountingBasis.Cash.ToString()
                            , data_selected: null, text: ManagerServer.Globalization.Strings.Cash_basis, data_hasqtip: null, data_qtip: null);
                    }
                }
            }
            // The account codes checkbox is drawn only when AccountCodesInUse returns true.
            if (this.AccountCodesInUse())
            {
                using (this.Div(cssClass: "checkbox"))
                {
                    using (this.Label())
                    {
                        // checked_ ties this checkbox to the AccountCodes property by name.
                        InputCheckbox(checked_: "AccountCodes");
                        Write(ManagerServer.Globalization.Strings.ShowAccountCodes);
                    }
                }
            }
            using (this.Div(cssClass: "checkbox"))
            {
                using (this.Label())
                {
                    InputCheckbox(checked_: "Enabled");
                    Write(ManagerServer.Globalization.Strings.ShowBalancesForSpecifiedPeriod);
                }
            }
            // The whole period table is hidden in the browser while Enabled is false.
            using (this.Table(data_bind: "visible: Enabled"))
            {
                using (this.Tr())
                {
                    using (this.Td())
                    {
                        using (this.Div(cssClass: "form-group"))
                        {
                            using (this.Label())
                            {
                                Write(ManagerServer.Globalization.Strings.FromDate);
                            }
                            using (this.Div(cssClass: "controls"))
                            {
                                InputDate("StartDate");
                            }
                        }
                    }
                    using (this.Td(style: "padding-left: 5px"))
                    {
                        using (this.Div(cssClass: "form-group"))
                        {
                            using (this.Label())
                            {
                                Write(ManagerServer.Globalization.Strings.Until);
                            }
                            using (this.Div(cssClass: "controls"))
                            {
                                using (this.Div(style: "float: left"))
                                {
                                    // EndDateType chooses between Today and Custom, and only
                                    // Custom reveals the EndDate input next to it.
                                    using (this.Select(data_bind: "value: EndDateType, select2"))
                                    {
                                        Option(value: Manager.Model.Enums.DateType.Today.ToString(), text: ManagerServer.Globalization.Strings.Today);
                                        Option(value: Manager.Model.Enums.DateType.Custom.ToString(), text: ManagerServer.Globalization.Strings.Custom);
                                    }
                                }
                                // The test compares against the string 'Custom', which is the same
                                // text the Custom option value gets from the enum's ToString.
                                using (this.Div(style: "float: left; margin-left: 5px", data_bind: "visible: EndDateType() == 'Custom'"))
                                {
                                    InputDate("EndDate");
                                }
                                // This empty div clears the two floats so that later content
                                // starts below them.
                                using (this.Div(style: "clear: both")) { }
                            }
                        }
                    }
                }
            }
        }
    }
}
