/*
 * Renders the page that lists a business's cash summary reports, with a New Report button in the
 * panel header and Edit and View links for each report. Reports are read from the object store for
 * FileID. Reports with no periods are dropped, and the rest are sorted by the start date of their
 * first period. When no report is left, a large centred New Report button is shown in place of the
 * table.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.CashSummary
{
    sealed class CashSummaryList : HtmlResource
    {
        #region Public methods

        public override void Get()
        {
            using (new Template(this, Strings.CashSummary))
            {
                // The query is lazy, so it is run once by Any and again by the foreach. The
                // Periods filter makes sure Periods[0] exists both for the sort key and for the
                // date cells below. For example, a report whose first period starts earlier is
                // listed above one whose first period starts later.
                var listQuery = Objects.Get(FileID.Value).OfType<Manager.Model.CashSummary>().Where(x => x.Periods != null && x.Periods.Length > 0).OrderBy(x => x.Periods[0].From);

                using (Div(@class: "panel panel-default"))
                {
                    using (var header = Div(@class: "panel-heading"))
                    {
                        using (Span(@class: "header"))
                            Write(Strings.CashSummary);

                        // A form URL without Key opens a blank form, which PreGet fills with one
                        // period for today; Referrer records this list page on the form.
                        var newUrl = new CashSummaryForm { FileID = FileID, Referrer = ToReferrer() }.ToUrl();
                        using (A(href: newUrl, @class: "btn btn-default btn-sm", style: "font-weight: bold; margin-left: 10px"))
                            Write(Strings.NewReport);
                    }

                    // With no reports, a second, larger New Report link is shown in place of an
                    // empty table.
                    if (!listQuery.Any())
                    {
                        using (Div(@class: "well", style: "text-align: center; padding: 50px"))
                        {
                            var newUrl = new CashSummaryForm { FileID = FileID, Referrer = ToReferrer() }.ToUrl();

                            using (A(href: newUrl, @class: "btn btn-primary btn-lg", style: "font-weight: bold"))
                                Write(Strings.NewReport);
                        }
                    }
                    else
                    {
                        using (var table = Table(@class: "table table-striped"))
                        {
                            using (THead())
                            {
                                using (var tr = Tr())
                                {
                                    // These two faint icon headings sit over the Edit and View
                                    // button columns.
                                    using (var th = Th(style: "text-align: center"))
                                    {
                                        Img(src: "resources/webalys/_16px/edition-35.png", style: "opacity: 0.1");
                                    }

                                    using (var th = Th(style: "text-align: center"))
                                    {
                                        Img(src: "resources/webalys/_16px/edition-29.png", style: "opacity: 0.1");
                                    }

                                    using (var th = Th(style: "width: 1px; text-align: center; white-space: nowrap"))
                                        Write(Strings.FromDate);

                                    using (var th = Th(style: "width: 1px; text-align: center; white-space: nowrap"))
                                        Write(Strings.ToDate);

                                    using (var th = Th())
                                        Write(Strings.Description);
                                }
                            }

                            foreach (var o in listQuery)
                            {
                                using (var tr = Tr())
                                {
                                    using (var td = Td(style: "width: 1px"))
                                    {
                                        // Passing the report's Key makes the form load this report
                                        // instead of starting a new one.
                                        var editUrl = new CashSummaryForm { FileID = FileID, Key = o.Key, Referrer = ToReferrer() }.ToUrl();

                                        using (A(href: editUrl, @class: "btn-xs btn-default btn"))
                                            Write(Strings.Edit);
                                    }

                                    using (var td = Td(style: "width: 1px"))
                                    {
                                        // Unlike the form links, the view link carries no
                                        // Referrer.
                                        var viewUrl = new CashSummaryView { FileID = FileID, Key = o.Key }.ToUrl();

                                        using (A(href: viewUrl, @class: "btn-xs btn-default btn"))
                                            Write(Strings.View);
                                    }

                                    // Only the dates of the first period are listed, even when a
                                    // report has comparative periods.
                                    using (Td(style: "text-align: center; white-space: nowrap; width: 100px"))
                                        Write(o.Periods[0].From.ToLocalShortDisplayString());

                                    using (Td(style: "text-align: center; white-space: nowrap; width: 100px"))
                                        Write(o.Periods[0].To.ToLocalShortDisplayString());

                                    using (Td())
                                        Write(System.Net.WebUtility.HtmlEncode(o.Description));
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
