/*
 * Lists recurring payslips in order of next issue date, showing employee, next date and interval.
 * The New button and each row's edit link open RecurringPayslipForm, with a referrer back to this
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HttpFramework.Html;
using Manager;
using ManagerServer.Globalization;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.RecurringPayslips
{
	[NamespaceEntry]
	sealed class RecurringPayslips : Table
	{
		protected override string GetTitle()
		{
			return Strings.RecurringPayslips;
		}

		protected override TitleButton[] GetPrimaryButtons()
		{
			return new[] { new TitleButton { Name = Strings.NewRecurringPayslip, HttpHandler = new RecurringPayslipForm { FileID = FileID, Referrer = this.ToReferrer() } } };
		}

		protected override Column[] GetColumns()
		{
			return new[]
			{
				new Column { Name = Strings.Employee },
				new Column { Name = Strings.NextIssueDate, Type = typeof(DateTime) },
				new Column { Name = Strings.Interval, Type = typeof(int) },
			};
		}

		protected override IEnumerable<Row> GetRows()
		{
			// Employees are keyed by Key so each row can look up its name directly; form-default
			// placeholder objects are left out of both sets.
			var employees = Objects.Get(FileID.Value).OfType<Manager.Model.Employee>().Where(o => !o.IsFormDefault()).ToDictionary(x => x.Key);
			var items = Objects.Get(FileID.Value).OfType<Manager.Model.RecurringPayslip>().Where(o => !o.IsFormDefault()).OrderBy(x => x.NextPayslip).ToArray();

			var rows = new Row[items.Length];
			for (int i = 0; i < rows.Length; i++)
			{
				var o = items[i];
				rows[i] = new Row();
				rows[i].Edit = new RecurringPayslipForm { FileID = FileID, Key = o.Key, Referrer = this.ToReferrer() };
				rows[i].Cells = new Cell[]
				{
					new Cell(),
					new Cell(),
					new Cell()
				};

				// Every period type except Week is labelled as months.
				var period = Strings.Months;
				if (o.PeriodType == Manager.Model.Enums.Period.Week)
					period = Strings.Weeks;

				// The employee cell stays empty when the payslip has no employee or that employee
				// is not in the dictionary.
				if (o.Employee.HasValue && employees.ContainsKey(o.Employee.Value))
					rows[i].Cells[0].Value = employees[o.Employee.Value].Name;

				rows[i].Cells[1].Value = o.NextPayslip;
				// A null PeriodNumber counts as 1; for example, Week with 2 reads "Every 2 Weeks"
				// in the localized words.
				rows[i].Cells[2].Value = Strings.Every + " " + (o.PeriodNumber ?? 1).ToString() + " " + period;
			}
			return rows;
		}
	}
}
