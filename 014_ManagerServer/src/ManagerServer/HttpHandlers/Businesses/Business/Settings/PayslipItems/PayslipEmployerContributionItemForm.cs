/*
 * Renders the edit form for a payslip contribution item with three inputs: Name, an ExpenseAccount
 * drop-down of profit and loss accounts and a LiabilityAccount drop-down of balance sheet
 * accounts. Each drop-down is bound through select2data to its own property, starts with a blank
 * option, and lists accounts valued by their Key.
 */
using System;
using System.Linq;
using ManagerServer.Globalization;
using Manager.Model;
using HttpException = HttpFramework.HttpException;
using HttpResponseException = HttpFramework.HttpResponseException;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.PayslipItems
{
	internal sealed class PayslipEmployerContributionItemForm : Form<PayslipContributionItem>
	{
		/// <summary>Gets the heading.</summary>
		protected override string Text
		{
			get { return Strings.PayslipContributionItem; }
		}

		/// <summary>Helper for the inner content of the <see cref="M:ManagerServer.HttpHandlers.HtmlResource.Get"/>
		/// method.</summary>
		protected override void InnerGet()
		{
			using (this.Div(cssClass: "form-group"))
			{
				this.Label(cssClass: "control-label").Write(Strings.Name);
				this.InputText(
					cssClass: "form-control input-sm",
					style: "width: 200px",
					dataBind: "value: Name");
			}

			using (this.Div(cssClass: "form-group"))
			{
				// This select is bound to ExpenseAccount, and its placeholder is wages and
				// salaries.
				this.Label(cssClass: "control-label").Write(Strings.ExpenseAccount);

				using (this.Div(cssClass: "controls"))
				using (HttpFramework.Html.Select select = this.Select(
					cssClass: "form-control input-sm",
					style: "width: 300px",
					dataBind: "select2data: ExpenseAccount",
					attributes: new[]
					{
						new Tuple<string, string>("placeholder", Strings.WagesAndSalaries)
					}))
				{
					// The blank option allows an unset choice and shows the placeholder.
					select.Option();

					// All profit and loss accounts are listed, with no filter applied.
					foreach (ProfitAndLossStatementAccount account in Objects.Get(this.FileID.Value)
						.OfType<ProfitAndLossStatementAccount>()
						.ToArray())
					{
						select.Option(value: account.Key.ToString(), text: account.NameWithCode);
					}
				}
			}

			using (this.Div(cssClass: "form-group"))
			{
				this.Label(cssClass: "control-label").Write(Strings.LiabilityAccount);

				using (this.Div(cssClass: "controls"))
				using (HttpFramework.Html.Select select = this.Select(
					cssClass: "form-control input-sm",
					style: "width: 300px",
					dataBind: "select2data: LiabilityAccount",
					attributes: new[]
					{
						new Tuple<string, string>("placeholder", Strings.PayrollLiabilities)
					}))
				{
					// The blank option lets the liability account stay unset, so the payroll
					// liabilities placeholder shows.
					select.Option();

					// Unlike the expense list, balance sheet accounts marked ControlAccount are
					// left out here.
					foreach (BalanceSheetAccount account in Objects.Get(this.FileID.Value)
						.OfType<BalanceSheetAccount>()
						.Where(x => !x.ControlAccount)
						.ToArray())
					{
						select.Option(value: account.Key.ToString(), text: account.NameWithCode);
					}
				}
			}
		}
	}
}
