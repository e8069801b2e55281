/*
 * Renders the edit form for a profit-and-loss control account. The form has a name box that shows
 * the caller's Placeholder, an optional code, and a group dropdown built from the
 * chart-of-accounts model. Inventory sales, billable time invoiced and disbursements income also
 * get a tax code dropdown, but only when the business file has tax codes. PreGet runs on the
 * object before rendering and copies a preset Group onto it. Each input's name attribute holds a
 * binding expression such as "select2data: Group", which ties it to the object's property.
 */
using System;
using System.Linq;
using HttpFramework.Html;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;
using Manager.Query;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.ChartOfAccounts
{
	sealed class ProfitAndLossStatementControlAccountForm : Form<Manager.Model.ProfitAndLossStatementControlAccount>
	{
		public string Placeholder;
		public Guid? Group;

		protected override string Text
		{
			get
			{
				return Strings.Account;
			}
		}

		protected override void PreGet(Manager.Model.ProfitAndLossStatementControlAccount o)
		{
			// A null Group leaves the stored group as it is, so only a caller-supplied group
			// overrides it.
			if (Group.HasValue)
				o.Group = Group;
		}

		protected override bool IsUpdateOnly
		{
			get
			{
				return true;
			}
		}

		protected override void InnerGet()
		{
			using (Table())
			{
				using (Tr())
				{
					using (var td = Td(style: "padding: 0px"))
					using (Div("form-group"))
					{
						using (Label())
							Write(Strings.Name);
						InputText(null, "form-control input-sm", style: "width: 400px", name: "textInput: Name", placeholder: this.Placeholder);
					}
					using (var td = Td(style: "padding: 0px; padding-left: 5px"))
					using (Div("form-group"))
					{
						using (Label())
							Write(Strings.Code);
						InputText(null, "form-control input-sm", style: "width: 100px; text-align: center", name: "value: Code", placeholder: Strings.Optional);
					}
				}
			}
			using (var div = Div("form-group"))
			{
				using (Label())
					Write(Strings.Group);
				using (Div("controls"))
				using (var select = Select(style: "min-width: 300px", placeholders: new[] { new Tuple<string, string>("placeholder", Strings.Uncategorized) }, name: "select2data: Group"))
				{
					// The leading empty option lets the dropdown show the Uncategorized
					// placeholder when no group is chosen.
					Option();

					var model = ChartOfAccountsModel.GetModel(this);

					foreach (var item in model.ProfitAndLossStatement.Where(x => !x.IsSubtotal))
					{
						// Items whose key is Guid.Empty are skipped, because they have no key a
						// group could point to.
						if (item.Key == Guid.Empty)
							continue;

						Option(value: item.Key.ToString(), text: item.Name);

						// Each heading's groups follow it, labelled with their full path.
						foreach (var group in item.GetAllGroups())
						{
							Option(value: group.Key.ToString(), text: group.GetNameWithPath());
						}
					}
				}
			}
			// The account key must match one of these three fixed accounts, and the file must have
			// at least one tax code.
			if (new System.Guid[] { Manager.Model.ChartOfAccounts.InventorySales, Manager.Model.ChartOfAccounts.BillableTimeInvoiced, Manager.Model.ChartOfAccounts.DisbursementsIncome }.Contains(this.Key.Value)
				&& Manager.Query.TaxCodes.HasTaxCodes(this.Objects, this.FileID.Value))
			{
				using (Div("form-group"))
				{
					using (Label())
						Write(Strings.TaxCode);
					using (Div("controls"))
					using (Select(style: "width: 200px", placeholders: new[] { new Tuple<string, string>("placeholder", Strings.NoTax) }, name: "select2data: TaxCode"))
					{
						Option();

						// Tax codes are listed from the highest tax rate to the lowest.
						foreach (var o in Manager.Query.TaxCodes.GetTaxCodes(this.Objects, this.FileID.Value).AsEnumerable().OrderByDescending(x => x.GetTaxRate()))
							Option(value: o.Key.ToString(), text: o.Name);
					}
				}
			}
		}
	}
}
