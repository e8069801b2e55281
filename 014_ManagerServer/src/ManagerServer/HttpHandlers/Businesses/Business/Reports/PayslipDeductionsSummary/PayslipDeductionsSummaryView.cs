/*
 * Builds the deductions summary report for a date range. It has one column per deduction item
 * sorted by name, plus a bold Total column, and one row per employee who has payslips in the
 * period. Each cell sums one item's deduction amounts across those payslips. ParentHandler returns
 * to the list, and EditHandler reopens the form for the same Key.
 */
using HttpFramework;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using ManagerServer.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.PayslipDeductionsSummary
{
  internal sealed class PayslipDeductionsSummaryView : Report<Manager.Model.PayslipDeductionsSummary>
  {
    public override String Name
    {
      get { return Strings.PayslipDeductionsSummary; }
    }

    public override HttpHandler ParentHandler
    {
      get { return new PayslipDeductionsSummaryList { FileID = FileID }; }
    }

    public override HttpHandler EditHandler
    {
      get { return new PayslipDeductionsSummaryForm { FileID = FileID, Key = Key, Referrer = ToReferrer() }; }
    }

    public override Report.ViewModel GetViewModel(Manager.Model.PayslipDeductionsSummary report)
    {
      Report.ViewModel viewModel;
      var employees = default(IOrderedEnumerable<Employee>);
      var deductionItems = default(PayslipDeductionItem[]);
      var payslips = default(Dictionary<Guid, IGrouping<Guid, Payslip>>);

      viewModel = new Report.ViewModel();
      // A report without an end date is treated as running to today, both in this subtitle and in
      // the payslip filter.
      viewModel.Subtitle = String.Format(Strings.For_the_period_from_XXX_to_XXX, report.From.ToLocalShortDisplayString(), (report.To ?? DateTimeWithTimeZone.Today).ToLocalShortDisplayString());

      employees = Objects.Get(FileID.Value).OfType<Employee>().OrderBy(x => x.Name);

      // This set limits payslips to employees present in this file and gives constant-time lookups
      // inside the filter.
      var employeeHash = new HashSet<Guid>(employees.Select(x => x.Key));

      deductionItems = Objects.Get(FileID.Value).OfType<PayslipDeductionItem>().OrderBy(x => x.Name).ToArray();

      foreach (var deduction in deductionItems)
        viewModel.Columns.Add(new Report.Column { Name = deduction.Name, Total = true });

      // The Total column is added last because each row appends its total cell after the deduction
      // cells. Cells must stay in the same order as Columns.
      viewModel.Columns.Add(new Report.Column { Name = "Total", Total = true, IsBold = true });

      // A payslip is kept only if it names an employee in this file and its Date falls in the
      // inclusive From..To range. Because of that filter, Employee.Value in GroupBy always has a
      // value.
      payslips = Objects.Get(FileID.Value).OfType<Payslip>().Where(x =>
      {
        if (x.Employee.HasValue)
        {
          if (employeeHash.Contains(x.Employee.Value))
          {
            if (x.Date >= report.From)
            {
              return x.Date <= (report.To ?? DateTimeWithTimeZone.Today);
            }
          }
        }
        return false;
      }).GroupBy(x => x.Employee.Value).ToDictionary(x => x.Key, x => x);

      foreach (var employee in employees)
      {
        // Employees with no payslip in the period get no row at all, rather than a row of zeros.
        if (payslips.ContainsKey(employee.Key))
        {
          var row = new Report.Row { Name = employee.Name };
          var total = 0M;

          foreach (var deduction in deductionItems)
          {
            // Deduction lines without an Item match no column and are left out of the total. For
            // example, one payslip with 10 and 15 for this item and another with 5 gives 30.
            var value = payslips[employee.Key].Sum(x => x.Deductions.Where(y => y.Item.HasValue && y.Item.Value == deduction.Key).Sum(y => y.Amount));

            total += value;

            row.Cells.Add(new Report.Cell { Value = value });
          }

          // The row total is the sum of this employee's deduction cells.
          row.Cells.Add(new Report.Cell { Value = total });
          viewModel.Rows.Add(row);
        }
      }

      return viewModel;
    }
  }
}
