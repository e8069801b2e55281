/*
 * Builds the update-only edit form for a balance sheet control account: name and optional code
 * inputs side by side, then a group picker listing balance sheet groups. Further sections depend
 * on which fixed account Key names. The three accounts for inventory sales, billable time invoiced
 * and billable expenses get a tax code picker when the file has tax codes. Retained earnings, tax
 * liability and payroll liabilities get a starting balance section. PreGet lets a Group sent with
 * the request overwrite the account's group.
 */
using HttpFramework;
using HttpFramework.Html;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;
using ManagerServer.Extensions;
using Manager.Query;
using System;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.ChartOfAccounts
{
	internal sealed class BalanceSheetControlAccountForm : Form<BalanceSheetControlAccount>
	{
		/// <summary>
		/// Shown as the name input's placeholder, so the caller decides the hint text instead of a
		/// fixed string.
		/// </summary>
		public string Placeholder;

		public Guid? Group;

		protected override string Text
		{
			get
			{
				return Strings.Account;
			}
		}

		protected override void PreGet(BalanceSheetControlAccount o)
		{
			// Only a supplied Group replaces the account's group; when it is absent, the stored
			// group is kept.
			if (this.Group.HasValue)
			{
				o.Group = this.Group;
			}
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
			// A one-row table puts the 400px name box and the 100px code box on the same line,
			// with the code cell padded 5px on the left.
			using (HttpFramework.Html.Table table = base.Table(null, null, null, null, null))
			{
				using (Tr tr = base.Tr(null, null, null, null, new string[0]))
				{
					using (Td td = base.Td(null, null, "padding: 0px", null, null, null))
					{
						using (Div div = base.Div(null, "form-group", null, null, null))
						{
							using (Label label = base.Label(null, null, null, null, null, null))
							{
								base.Write(Strings.Name);
							}
							base.InputText(null, "form-control input-sm", null, "width: 400px", null, null, false, this.Placeholder, "textInput: Name", null, false, null, null, null, null, null);
						}
					}
					using (Td td = base.Td(null, null, "padding: 0px; padding-left: 5px", null, null, null))
					{
						using (Div div = base.Div(null, "form-group", null, null, null))
						{
							using (Label label = base.Label(null, null, null, null, null, null))
							{
								base.Write(Strings.Code);
							}
							base.InputText(null, "form-control input-sm", null, "width: 100px; text-align: center", null, null, false, Strings.Optional, "value: Code", null, false, null, null, null, null, null);
						}
					}
				}
			}
			using (Div div = base.Div(null, "form-group", null, null, null))
			{
				using (Label label = base.Label(null, null, null, null, null, null))
				{
					base.Write(Strings.Group);
				}
				using (Div div2 = base.Div(null, "controls", null, null, null))
				{
					using (Select select = base.Select(null, null, "min-width: 300px", "select2data: Group", null, null, false, new Tuple<string, string>("placeholder", Strings.Uncategorized)))
					{
						// The blank first option lets the selection stay empty, so the
						// Uncategorized placeholder shows.
						base.Option(null, null, null, null, null, null, null, null, null);
						// Groups come from the cash-basis chart model, and each top-level group is
						// followed by all its nested groups, labelled with their path.
						foreach (ChartOfAccountsModel.Group group in ChartOfAccountsModel.GetModel(this, false, AccountingBasis.Cash).BalanceSheet)
						{
							// The group keyed Guid.Empty is skipped together with its subgroups,
							// because the nested loop sits inside this check.
							if (!(group.Key == Guid.Empty))
							{
								base.Option(null, null, null, group.Key.ToString(), null, group.Name, null, null, null);
								foreach (ChartOfAccountsModel.Group subgroup in group.GetAllGroups())
								{
									base.Option(null, null, null, subgroup.Key.ToString(), null, subgroup.GetNameWithPath(), null, null, null);
								}
							}
						}
					}
				}
			}
			// The tax code picker appears only for these three accounts, and only when HasTaxCodes
			// reports that the file has tax codes.
			if (new Guid[]
			{
				Manager.Model.ChartOfAccounts.InventorySales,
				Manager.Model.ChartOfAccounts.BillableTimeInvoiced,
				Manager.Model.ChartOfAccounts.BillableExpensesAssetAccount
			}.Contains(this.Key.Value) && Manager.Query.TaxCodes.HasTaxCodes(base.Objects, this.FileID.Value))
			{
				using (Div div = base.Div(null, "form-group", null, null, null))
				{
					using (Label label = base.Label(null, null, null, null, null, null))
					{
						base.Write(Strings.TaxCode);
					}
					using (Div div2 = base.Div(null, "controls", null, null, null))
					{
						using (Select select = base.Select(null, null, "width: 200px", "select2data: TaxCode", null, null, false, new Tuple<string, string>("placeholder", Strings.NoTax)))
						{
							base.Option(null, null, null, null, null, null, null, null, null);
							// Highest tax rate first: rates of 20%, 5% and 0% are listed in that
							// order after the blank No tax option.
							foreach (TaxCode taxCode in from x in Manager.Query.TaxCodes.GetTaxCodes(base.Objects, this.FileID.Value)
							orderby x.GetTaxRate() descending
							select x)
							{
								base.Option(null, null, null, taxCode.Key.ToString(), null, taxCode.Name, null, null, null);
							}
						}
					}
				}
			}
			Guid? key = this.Key;
			// Every other account stops here with no starting balance section. This includes a
			// null Key, which compares unequal to all three.
			if (!(key == Manager.Model.ChartOfAccounts.RetainedEarnings || key == Manager.Model.ChartOfAccounts.TaxLiability || key == Manager.Model.ChartOfAccounts.PayrollLiabilities))
			{
				return;
			}
			// Fetched once and used both for the checkbox label and to decide whether the balance
			// inputs can be shown.
			DateTime? startDate = Manager.Query.StartDate.GetStartDate(base.Objects, this.FileID.Value);
			using (Div div = base.Div(null, "form-group", null, null, null))
			{
				using (Div div2 = base.Div(null, "checkbox", null, null, null))
				{
					using (Label label = base.Label(null, null, null, null, null, null))
					{
						base.InputCheckbox(null, null, "margin-top: 3px", null, null, null, null, "checked: HasStartingBalance", null, null);
						if (startDate == null)
						{
							base.Write(Strings.StartingBalance);
						}
						else
						{
							base.Write(string.Format(Strings.StartingBalanceAsAt, startDate.Value.ToLocalShortDisplayString()));
						}
					}
				}
				using (Div div2 = base.Div(null, null, null, "visible: HasStartingBalance", null))
				{
					// Without a start date only a hint is shown. The return ends the method here
					// and skips the debit/credit inputs, while the enclosing using blocks are
					// still disposed.
					if (startDate == null)
					{
						using (Span span = base.Span(null, null, "padding: 5px; border: 1px solid #ccc; background-color: #ffffdb; font-size: 12px; color: #555; line-height: 150%; border-radius: 3px", null, null, null))
						{
							base.Write("You will be able to enter starting balance once you set <b>Start date</b> under <b>Settings</b> tab.");
							return;
						}
					}
					using (HttpFramework.Html.Table table2 = base.Table(null, null, null, null, null))
					{
						using (Tr tr = base.Tr(null, null, null, null, new string[0]))
						{
							using (Td td = base.Td(null, null, null, null, null, null))
							{
								// The option values are the enum names Debit and Credit, bound to
								// StartingBalanceType.
								using (Select select = base.Select(null, null, null, "value: StartingBalanceType, select2", null, null, false, null))
								{
									base.Option(null, null, null, StartingBalanceType.Debit.ToString(), null, Strings.Debit, null, null, null);
									base.Option(null, null, null, StartingBalanceType.Credit.ToString(), null, Strings.Credit, null, null, null);
								}
							}
							using (Td td = base.Td(null, null, null, null, null, null))
							{
								base.InputText(null, "form-control input-sm", null, "width: 100px; text-align: right", null, null, false, "0", "value: StartingBalance", null, false, null, null, null, null, null);
							}
						}
					}
				}
			}
		}
	}
}
