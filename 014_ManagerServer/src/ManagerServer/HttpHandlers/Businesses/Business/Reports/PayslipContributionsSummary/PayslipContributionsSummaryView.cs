/*
 * Builds a report of payslip contributions for each employee. It has one column per contribution
 * item, sorted by name, plus a bold Total column, and one row per employee with payslips in the
 * report period. The period runs from From to To, or to today when To is empty, with both ends
 * included. Each cell sums the matching contribution amounts across all of that employee's
 * payslips.
 */
using System.Linq;

using System;
using System.Collections.Generic;

using HttpFramework;
using HttpFramework.Html;

using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;
using Manager.Query;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.PayslipContributionsSummary
{
    sealed class PayslipContributionsSummaryView : Report<Manager.Model.PayslipContributionsSummary>
    {
        #region Public properties

        public override string Name
        {
            get
            {
                return Strings.PayslipContributionsSummary;
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// The parent handler is the list for this FileID, and the edit handler is the form for
        /// this report's Key.
        /// </summary>
        public override HttpHandler ParentHandler
        {
            get
            {
                return new PayslipContributionsSummaryList { FileID = FileID };
            }
        }

        public override HttpHandler EditHandler
        {
            get
            {
                return new PayslipContributionsSummaryForm { FileID = FileID, Key = Key, Referrer = ToReferrer() };
            }
        }

        #endregion

        #region Public methods

        public override Report.ViewModel GetViewModel(Manager.Model.PayslipContributionsSummary report)
        {
            var result = new Report.ViewModel();
            result.Subtitle = string.Format(Strings.For_the_period_from_XXX_to_XXX, report.From.ToLocalShortDisplayString(), (report.To ?? Manager.DateTimeWithTimeZone.Today).ToLocalShortDisplayString());

            var employeeList = Objects.Get(FileID.Value).OfType<Manager.Model.Employee>().OrderBy(x => x.Name);

            // The key set leaves out payslips whose employee is not among the stored employees.
            var employeeHash = new HashSet<Guid>(from x in employeeList select x.Key);

            var contributions = Objects.Get(FileID.Value).OfType<Manager.Model.PayslipContributionItem>().OrderBy(x => x.Name).ToArray();

            foreach (var contribution in contributions)
                result.Columns.Add(new Report.Column { Name = contribution.Name, Total = true });

            result.Columns.Add(new Report.Column { Name = "Total", Total = true, IsBold = true });

            // Grouping the payslips into a dictionary by employee lets each row look up its
            // payslips directly. Payslips with no employee are skipped.
            var payslips = Objects.Get(FileID.Value).OfType<Manager.Model.Payslip>()
                .Where(x => x.Employee.HasValue && employeeHash.Contains(x.Employee.Value) && x.Date >= report.From && x.Date <= (report.To ?? Manager.DateTimeWithTimeZone.Today)).GroupBy(x => x.Employee.Value).ToDictionary(x => x.Key, x => x);

            foreach (var employee in employeeList)
            {
                // An employee with no payslips in the period gets no row at all, rather than a row
                // of zeros.
                if (payslips.ContainsKey(employee.Key))
                {
                    var resultRow = new Report.Row { Name = employee.Name };

                    var total = 0M;

                    foreach (var item in contributions)
                    {
                        // Contribution lines with no Item, or with an item not in the store, match
                        // no column and add to no total. For example, two payslips with 50 and 70
                        // for one item give 120 in that cell.
                        var sum = payslips[employee.Key].Sum(x => x.Contributions.Where(y => y.Item.HasValue && y.Item.Value == item.Key).Sum(y => y.Amount));

                        total += sum;

                        resultRow.Cells.Add(new Report.Cell { Value = sum });
                    }

                    // The last cell is the sum of this row's cells and fills the Total column
                    // added above.
                    resultRow.Cells.Add(new Report.Cell { Value = total });

                    result.Rows.Add(resultRow);
                }
            }

            return result;
        }

        #endregion
    }
}
