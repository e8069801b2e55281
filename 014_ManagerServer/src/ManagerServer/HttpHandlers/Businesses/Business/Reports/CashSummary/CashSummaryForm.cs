/*
 * Renders the edit form for a cash summary report as HTML whose inputs are tied to a client-side
 * view model through data_bind and attr strings such as "value: Title". PreGet fills defaults on
 * the model object, and InnerGet writes the title, description, period table, footer and optional
 * account-codes checkbox. The period table writes a single body row, and the sortable binding on
 * its body repeats that row for each entry of Periods. The client-side AddPeriods and
 * RemovePeriods handlers add and remove entries, and each entry is a comparative column of the
 * report.
 */
using System.Linq.Expressions;
using Manager;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.CashSummary
{
    sealed class CashSummaryForm : Form<Manager.Model.CashSummary>
    {
        #region Protected properties

        protected override string Text
        {
            get
            {
                return ManagerServer.Globalization.Strings.CashSummary;
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// A report opened without a Key is a new one, since the list page builds its New Report
        /// links with no Key, so it starts with exactly one period running from today to today; a
        /// report opened with a Key keeps its stored periods.
        /// </summary>
        protected override void PreGet(Manager.Model.CashSummary o)
        {
            if (Key == null && Key == null)
            {
                o.Periods = new Manager.Model.CashSummary.Period[]
                {
                    new Manager.Model.CashSummary.Period { From= DateTimeWithTimeZone.Today, To = DateTimeWithTimeZone.Today },
                };
            }
        }

        protected override void InnerGet()
        {
            using (Div(@class: "form-group"))
            {
                using (Label())
                    Write(ManagerServer.Globalization.Strings.Title);

                InputText(@class: "form-control input-sm", style: "width: 300px", placeholder: ManagerServer.Globalization.Strings.CashSummary, data_bind: "value: Title");
            }

            using (Div(@class: "form-group"))
            {
                using (Label())
                    Write(ManagerServer.Globalization.Strings.Description);

                InputText(@class: "form-control input-sm", style: "width: 300px", placeholder: ManagerServer.Globalization.Strings.Optional, data_bind: "value: Description");
            }

            using (Div(@class: "form-group"))
            {
                using (var w = Table(style: "margin-left: -20px"))
                {
                    using (THead())
                    {
                        using (var tr = Tr())
                        {
                            // The empty header cells line up with the drag-handle column and the
                            // remove-link column of the body row.
                            using (Th())
                            {
                            }

                            using (Th())
                                using (Label())
                                    Write(ManagerServer.Globalization.Strings.FromDate);

                            using (Th())
                                using (Label())
                                    Write(ManagerServer.Globalization.Strings.ToDate);

                            using (Th())
                            {
                            }
                        }
                    }

                    // Rows can be reordered only by dragging an element with the sortableHandle
                    // class, which only the first cell of the row carries.
                    using (TBody(attr: "sortable: { data: Periods, options: { handle: '.sortableHandle', cursor: 'move' } }"))
                    {
                        using (var tr = Tr())
                        {
                            using (var td = Td(@class: "sortableHandle", style: "cursor: move"))
                            {
                                // The handle is faint (opacity 0.25) with two or more periods and
                                // invisible with one, since a single period has nothing to
                                // reorder; $root reaches the form's model from inside the
                                // per-period row.
                                Img("resources/webalys/_16px/interface-30.png", style: "margin-right: 4px", data_bind: "style: { opacity: ($root.Periods().length > 1) ? '0.25' : '0' }");
                            }

                            using (var td = Td())
                            {
                                // These two inputs take the From and To dates of the period that
                                // the current row stands for.
                                InputDate("From");
                            }

                            using (var td = Td())
                            {
                                InputDate("To");
                            }

                            using (var td = Td(style: "vertical-align: top; padding-left: 5px; padding-top: 5px"))
                            {
                                // The remove link is hidden while one period is left, so the form
                                // cannot remove the last period; the list page leaves out reports
                                // whose Periods array is empty.
                                using (A(href: "#", @class: "close", style: "font-size: 24px; float: none", data_bind: "click: $root.RemovePeriods, visible: $root.Periods().length > 1"))
                                {
                                    Write("&times;");
                                }
                            }
                        }
                    }
                }

                using (Button(@class: "btn btn-default btn-sm", style: "margin-top: 10px", data_bind: "click: AddPeriods"))
                    Write(ManagerServer.Globalization.Strings.AddComparativeColumn);
            }

            using (Div(@class: "form-group"))
            {
                using (Label())
                    Write(ManagerServer.Globalization.Strings.Footer);

                // The footer is shown editable, so it can be set from this form.
                Textarea(@class: "form-control input-sm", style: "width: 500px; height: 100px", data_bind: "value: Footer", @readonly: false);
            }

            // The checkbox is written only when AccountCodesInUse returns true for this handler;
            // otherwise the form shows no control for AccountCodes.
            if (Extensions.AccountCodes.AccountCodesInUse(this))
            {
                using (Div(@class: "checkbox"))
                {
                    using (Label())
                    {
                        InputCheckbox(data_bind: "checked: AccountCodes");

                        Write(ManagerServer.Globalization.Strings.ShowAccountCodes);
                    }
                }
            }
        }

        #endregion
    }
}
