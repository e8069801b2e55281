/*
 * Holds two handlers for Statement of Changes in Capital Accounts reports. The list page reads
 * every stored object of the file, keeps only the reports and sorts them by From date. It links
 * each report to the form for editing and to StatementOfChangesInCapitalAccountsView for display.
 * The form edits a report's period, title, description and footer. When the form is opened without
 * a Key, it seeds the period from the earliest transaction date up to today. Links from the list
 * pass ToReferrer() as the form's Referrer.
 */
using HttpFramework;
using Manager.Model;
using ManagerServer.Extensions;
using ManagerServer.Globalization;
using System;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.StatementOfChangesInCapitalAccounts
{
    sealed class StatementOfChangesInCapitalAccountsForm : Form<Manager.Model.StatementOfChangesInCapitalAccounts>
    {
        protected override string Text { get { return Strings.StatementOfChangesInCapitalAccounts; } }

        protected override void PreGet(Manager.Model.StatementOfChangesInCapitalAccounts o)
        {
            // The list's New report links build the form without a Key, so a null Key marks a new
            // report; an existing report keeps its stored From and To.
            if (Key == null)
            {
                // A new report therefore spans all recorded activity, from the first transaction's
                // date to the date given by DateTimeWithTimeZone.Today.
                var minTransactionDate = ManagerServer.Extensions.MinTransactionDate.GetMinTransactionDate(this);
                o.From = minTransactionDate;
                o.To = Manager.DateTimeWithTimeZone.Today;
            }
        }

        protected override void InnerGet()
        {
            using (Div(null, "form-group"))
            {
                using (Label())
                    Write(Strings.From);

                using (Div(null, "controls"))
                    InputDate("From");
            }
            using (Div(null, "form-group"))
            {
                using (Label())
                    Write(Strings.Until);

                using (Div(null, "controls"))
                    InputDate("To");
            }
            
            using (Div(null, "form-group"))
            {
                using (Label())
                    Write("Title");

                // Binds to Title and passes the report name in the same slot where the Description
                // field passes Strings.Optional.
                InputText(null, "form-control input-sm", null, "width: 300px", null, null, false, Strings.StatementOfChangesInCapitalAccounts, "value: Title");
            }
            using (Div(null, "form-group"))
            {
                using (Label())
                    Write(Strings.Description);

                InputText(null, "form-control input-sm", null, "width: 300px", null, null, false, Strings.Optional, "value: Description");
            }
            using (Div(null, "form-group"))
            {
                using (Label())
                    Write(Strings.Footer);

                Textarea(null, "form-control input-sm", "width: 500px; height: 100px", null, null, null, null, "value: Footer", null, true);
            }
        }
    }

    sealed class StatementOfChangesInCapitalAccountsList : HtmlResource
    {
        public override void Get()
        {
            using (new Template(this, Strings.StatementOfChangesInCapitalAccounts))
            {
                // OfType drops every object in the file that is not this report type. The result
                // is a deferred query, so Any() below and the foreach each run the filter and sort
                // again over the same fetched collection.
                var reports = (Enumerable.OfType<Manager.Model.StatementOfChangesInCapitalAccounts>(Objects.Get(FileID.Value))).OrderBy(x => x.From);
                using (Div(null, "panel panel-default"))
                {
                    using (Div(null, "panel-heading"))
                    {
                        using (Span(null, "header"))
                            Write(Strings.StatementOfChangesInCapitalAccounts);
                        // The heading button always appears, and the large one below appears only
                        // when there are no reports, so an empty list shows two New report links.
                        using (A(new StatementOfChangesInCapitalAccountsForm { FileID = FileID, Referrer = ToReferrer() }.ToUrl(), null, "btn btn-default btn-sm", "font-weight: bold; margin-left: 10px"))
                            Write(Strings.NewReport);
                    }

                    // The else below pairs with this if, because the if's body is a single nested
                    // using statement.
                    if (!reports.Any())
                        using (Div(null, "well", "text-align: center; padding: 50px"))
                            using (A(new StatementOfChangesInCapitalAccountsForm { FileID = FileID, Referrer = ToReferrer() }.ToUrl(), null, "btn btn-primary btn-lg", "font-weight: bold"))
                                Write(Strings.NewReport);
                    else using (Table(null, "table table-striped"))
                        {
                            using (THead())
                                using (Tr())
                                {
                                    using (Th(null, null, "text-align: center"))
                                        Img("resources/webalys/_16px/edition-35.png");
                                    using (Th(null, null, "text-align: center"))
                                        Img("resources/webalys/_16px/edition-29.png");
                                    using (Th(null, null, "width: 1px; text-align: center; white-space: nowrap"))
                                        Write(Strings.From);
                                    using (Th(null, null, "width: 1px; text-align: center; white-space: nowrap"))
                                        Write(Strings.To);
                                    using (Th())
                                        Write("Title");
                                    using (Th())
                                        Write(Strings.Description);
                                }
                                foreach (var o in reports)
                                    using (Tr())
                                    {
                                        using (Td(null, null, "width: 1px"))
                                            using (A(new StatementOfChangesInCapitalAccountsForm { FileID = FileID, Key = o.Key, Referrer = ToReferrer() }.ToUrl(), null, "btn-xs btn-default btn"))
                                                Write(Strings.Edit);
                                        using (Td(null, null, "width: 1px"))
                                            using (A(new StatementOfChangesInCapitalAccountsView { FileID = FileID, Key = o.Key }.ToUrl(), null, "btn-xs btn-default btn"))
                                                Write(Strings.View);
                                        using (Td(null, null, "text-align: center; white-space: nowrap; width: 100px"))
                                            Write(o.From.ToLocalShortDisplayString());
                                        using (Td(null, null, "text-align: center; white-space: nowrap; width: 100px"))
                                        {
                                            // To is nullable, and a report without an end date
                                            // leaves this cell empty.
                                            if (o.To != null)
                                                Write(o.To.Value.ToLocalShortDisplayString());
                                        }
                                        using (Td())
                                            Write(o.Title);
                                        using (Td())
                                            Write(System.Net.WebUtility.HtmlEncode(o.Description));
                                    }
                        }
                }
            }
        }
    }
}
