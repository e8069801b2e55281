/*
 * Renders the edit form for a payslip deduction item: a Name text box and an Account drop-down,
 * bound through select2data to Account, that lists the file's balance sheet accounts.
 */
using System;
using System.Linq;
using ManagerServer.Globalization;
using Manager.Model;
using HttpException = HttpFramework.HttpException;
using HttpResponseException = HttpFramework.HttpResponseException;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.PayslipItems
{
	internal sealed class PayslipDeductionItemForm : Form<PayslipDeductionItem>
	{
		/// <summary>Gets the heading.</summary>
		protected override string Text
		{
			get { return Strings.PayslipDeductionItem; }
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
				this.Label(cssClass: "control-label").Write(Strings.Account);

				using (this.Div(cssClass: "controls"))
				using (HttpFramework.Html.Select select = this.Select(
					cssClass: "form-control input-sm",
					style: "width: 300px",
					dataBind: "select2data: Account",
					attributes: new[]
					{
						new Tuple<string, string>("placeholder", Strings.PayrollLiabilities)
					}))
				{
					// The empty first option lets the select stay unset, so the payroll
					// liabilities placeholder shows.
					select.Option();

					// Control accounts are left out; each option's value is the account Key as a
					// string, and its text is the NameWithCode label.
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
