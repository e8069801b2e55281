/*
 * Renders an update-only form where the user switches reports on or off. InnerGet keeps only
 * reports that can be toggled and splits them by Column into cells of one table row. Within each
 * cell it groups them under Category headings. Each checkbox and label is bound by expressions to
 * a property named after the report. The profit and loss statement and the balance sheet get no
 * binding, so they show as fixed, disabled entries.
 */
using HttpFramework;
using Manager;
using Manager.Model;
using System.CodeDom.Compiler;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports
{
	internal sealed class CustomizeReports : Form<Manager.Model.Reports>
	{
		protected override string Text => Globalization.Strings.Reports;

		protected override bool IsUpdateOnly => true;

		protected override void InnerGet()
		{
			var reports = Extensions.Reports.GetReports(this).GetAll();
			using (Style())
			{
				Write("div#form ul { list-style: none; padding-left: 35px }");
				Write("div#form li { line-height: 20px }");
				Write("div#form label.checkbox { margin: 0px; margin-bottom: 3px; background-color: #fff; color: #666; text-shadow: 1px 1px 0px #fff; padding: 10px; border: 1px solid #ccc; cursor: pointer }");
				Write("div#form label.checkboxInactive { background-color: #ffffee; color: #999; box-shadow: 1px 1px 0px #fff inset }");
				Write("div#form label.checkboxActive { background-color: #ffffdb; color: #333; box-shadow: 1px 1px 0px #fff inset }");
				Write("div#form input[type=checkbox] { margin-left: 0px; margin-right: 10px }");
			}
			using (Div("form"))
			{
				using (var table = Table(style: "width: 100%"))
				{
					using (var tr = Tr())
					{
						// Groups come out in the order their Column first appears in the list, and
						// each group becomes one half-width cell.
						foreach (var grouping in from x in reports.Where(x => x.CanToggle)
						                         group x by x.Column)
						{
							// Column 1 gets "padding-right: 10px" and any other column
							// "padding-left: 10px", which leaves a 20px gap between the two
							// halves.
							using (var td = Td(style: "width: 50%; vertical-align: top; padding-" + ((grouping.Key == 1) ? "right" : "left") + ": 10px"))
							{
								foreach (var category in from x in grouping
								                          group x by x.Category)
								{
									using (Label(style: "text-align: center; color: #ccc; font-size: 12px; font-weight: bold; text-shadow: 1px 1px 0px #fff; padding-bottom: 5px"))
									{
										Write(category.Key);
									}
									using (var ul = Ul(style: "padding-left: 0px; margin-bottom: 20px"))
									{
										foreach (var item in category)
										{
											// For a report named X this gives "css: {
											// checkboxActive: X }", which marks the label active
											// while X is true.
											var checkedBind = "css: { checkboxActive: " + item.Name + " }";
											// These two reports are always shown and cannot be
											// switched off: a null binding makes their checkbox
											// checked, disabled and unbound, and styles the label
											// as inactive.
											if (item.Name == "ProfitAndLossStatement")
											{
												checkedBind = null;
											}
											if (item.Name == "BalanceSheet")
											{
												checkedBind = null;
											}
											using (var li = Li())
											{
												// A null binding adds checkboxInactive to the
												// label's class, giving the fixed reports their
												// pale, greyed look.
												using (var label = Label(cls: "checkbox" + (string.IsNullOrWhiteSpace(checkedBind) ? " checkboxInactive" : string.Empty), title: checkedBind))
												{
													var disabled = string.IsNullOrWhiteSpace(checkedBind);
													// Toggleable reports get a "checked: X" binding;
													// fixed ones get no binding and are marked disabled
													// instead.
													InputCheckbox(null, null, null, null, (!string.IsNullOrWhiteSpace(checkedBind)) ? "true" : null, null, disabled ? true : null, (!string.IsNullOrWhiteSpace(checkedBind)) ? ("checked: " + item.Name) : null, new bool?(string.IsNullOrWhiteSpace(checkedBind)));
													Write(item.DisplayName);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}
}
