/*
 * Renders the edit form for a payslip earnings item: a Name text box and an Account drop-down,
 * bound through select2data to Account, that lists the file's profit and loss accounts under a
 * wages and salaries placeholder.
 */
using System;
using System.Linq;
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.PayslipItems
{
	internal sealed class PayslipEarningsItemForm : Form<PayslipEarningsItem>
	{
		/// <summary>Gets the heading.</summary>
		protected override string Text
		{
			get { return Strings.PayslipEarningsItem; }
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
						new Tuple<string, string>("placeholder", Strings.WagesAndSalaries)
					}))
				{
					// The blank option lets the select stay unset, so the placeholder appears.
					select.Option();

					// Every profit and loss account is offered, with no filter applied; option
					// values are the account keys as strings.
					foreach (ProfitAndLossStatementAccount account in Objects.Get(this.FileID.Value)
						.OfType<ProfitAndLossStatementAccount>()
						.ToArray())
					{
						select.Option(value: account.Key.ToString(), text: account.NameWithCode);
					}
				}
			}
		}
	}
}
