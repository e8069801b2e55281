using System.Collections.Generic;
using System.Linq;
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.PayslipItems
{
	/// <summary>
	/// The business's payslip earnings, deduction and employer contribution items, each kind with its
	/// form (written in the form of the tracking codes list); items of one name merge through
	/// <see cref="PayslipItemsFindAndMerge"/>.
	/// </summary>
	[NamespaceEntry]
	internal sealed class PayslipItems : HtmlResource
	{
		public override void Get()
		{
			using (new Template(this, Strings.PayslipItems))
			{
				using (Div(null, "panel-heading"))
				using (A(new PayslipItemsFindAndMerge { FileID = FileID }.ToUrl(), null, "btn btn-default btn-sm", "font-weight: bold"))
					Write(Strings.FindAndMerge);
				var objects = Objects.Get(FileID.Value).ToArray();
				Panel(Strings.PayslipEarningsItem, objects.OfType<PayslipEarningsItem>().Select(x => (x.Key, x.Name)), key => new PayslipEarningsItemForm { FileID = FileID, Referrer = ToReferrer(), Key = key });
				Panel(Strings.PayslipDeductionItem, objects.OfType<PayslipDeductionItem>().Select(x => (x.Key, x.Name)), key => new PayslipDeductionItemForm { FileID = FileID, Referrer = ToReferrer(), Key = key });
				Panel(Strings.PayslipContributionItem, objects.OfType<PayslipContributionItem>().Select(x => (x.Key, x.Name)), key => new PayslipEmployerContributionItemForm { FileID = FileID, Referrer = ToReferrer(), Key = key });
			}
		}

		private void Panel(string title, IEnumerable<(System.Guid Key, string Name)> items, System.Func<System.Guid?, HttpFramework.HttpHandler> form)
		{
			using (Div(null, "panel panel-default"))
			{
				using (Div(null, "panel-heading"))
				{
					using (Span(null, "header"))
						Write(title);
					using (A(form(null).ToUrl(), null, "btn btn-default btn-sm", "font-weight: bold; margin-left: 10px"))
						Write(Strings.Create);
				}
				using (Table(null, "table table-striped"))
				{
					foreach (var x in items.OrderBy(x => x.Name))
					{
						using (Tr())
						{
							using (Td(null, null, "width: 1px"))
							using (A(form(x.Key).ToUrl(), null, "btn-xs btn-default btn"))
								Write(Strings.Edit);
							using (Td(null))
								Write(x.Name);
						}
					}
				}
			}
		}
	}
}
