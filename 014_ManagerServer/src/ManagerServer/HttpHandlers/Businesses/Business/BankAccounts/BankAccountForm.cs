/*
 * Renders the edit form for a bank account, whose inputs are tied through data-bind attributes to
 * a client-side model of the same fields. PreGet runs before rendering and seeds default custom
 * fields for a new record. InnerGet then writes the name, code and credit limit inputs, an
 * optional currency picker and an optional control account picker. It follows with a starting
 * balance section and, for existing records, an inactive checkbox. The base currency read early in
 * InnerGet is reused later to label the starting balance amount.
 */
using HttpFramework;
using HttpFramework.Html;
using Manager.Model;
using ManagerServer.Extensions;
using System;
using System.Linq;
using ManagerServer.Globalization;
using Manager.Query;
using _ = ManagerServer.Globalization.Strings;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankAccounts
{
	internal sealed class BankAccountForm : Form<BankAccount>
	{
		protected override string Text
		{
			get { return _.BankAccount; }
		}

		protected override void PreGet(BankAccount o)
		{
			// Default custom fields are assigned only when Key has no value, so a form opened with
			// a key leaves the record's fields alone.
			if (!Key.HasValue)
			{
				o.CustomFields = CustomFields.GetDefaultCustomFields(Objects, FileID.Value, typeof (BankAccount));
			}
		}

		protected override void InnerGet()
		{
			// Assigned inside the currency condition and read again in the starting balance
			// section; it stays null when there is no base currency.
			Manager.Model.Master.Currencies.Currency tmpCurrency;

			using (var t = Table())
			using (var r = t.Tr())
			{
				using (var d = r.Td(style: "vertical-align: top; padding-right: 5px"))
				using (Div(@class: "form-group"))
				{
					using (Label()) Write(_.Name);
					InputText(className: "form-control input-sm", style: "width: 300px", dataBind: "value: Name");
				}
				using (var d = r.Td(style: "vertical-align: top; padding-right: 5px"))
				using (Div(@class: "form-group"))
				{
					using (Label()) Write(_.Code);
					InputText(className: "form-control input-sm", style: "width: 100px", placeHolder: _.Optional, dataBind: "value: Code");
				}
				using (var d = r.Td(style: "vertical-align: top"))
				using (Div(@class: "form-group"))
				{
					using (Label()) Write(_.CreditLimit);
					InputText(className: "form-control input-sm", style: "width: 100px", placeHolder: _.Optional, dataBind: "value: CreditLimit");
				}
			}

			// The currency picker appears only when a base currency exists; that currency is
			// passed to the select as its text and left out of the options below.
			if ((tmpCurrency = this.GetBaseCurrency()) != null)
			{
				using (Div(@class: "form-group"))
				{
					using (Label()) Write(_.Currency);

					using (Div(@class: "controls"))
					using (var select = Select2("Currency", null, "width: 300px", null, tmpCurrency.Code + " - " + tmpCurrency.Name))
					{
						foreach (var item in Manager.Model.Master.Currencies.All)
						{
							if (item.Key != tmpCurrency.Key)
							{
								// Each option carries a currency data value holding its code,
								// which the starting balance addon reads as Currency().currency.
								select.Option(null, null, null, item.Key.ToString(), null, item.Code + " - " + item.Name, null, null,
									new Tuple<string, string>("currency", item.Code));
							}
						}
					}
				}
			}

			// Only this file's balance sheet accounts flagged as user control accounts qualify;
			// with none, no control account picker is written.
			var assets = Objects
				.Get(FileID.Value)
				.OfType<BalanceSheetAccount>()
				.Where(x => x.ControlAccount == true && x.ControlAccountType == Manager.Model.Enums.ControlAccountType.User)
				.ToArray();

			if (assets.Any())
			{
				using (Div(@class: "form-group"))
				{
					using (Label()) Write(_.ControlAccount);

					using (Div(@class: "controls"))
					using (var select = Select2("ControlAccount", null, "width: 300px", null, _.CashAtBank))
					{
						foreach (
							var item in assets.OrderBy(x => x.NameWithCode))
						{
							select.Option(null, null, null, item.Key.ToString(), null, item.NameWithCode);
						}
					}
				}
			}

			// The start date may be absent, which changes both the checkbox caption and what the
			// starting balance section shows.
			var startDate = Manager.Query.StartDate.GetStartDate(Objects, FileID.Value);

			using (Div(@class: "checkbox"))
			using (Label())
			{
				InputCheckbox(style: "margin-top: 3px", dataBind: "checked: HasStartingBalance");
				if (startDate.HasValue) Write(string.Format(_.StartingBalanceAsAt, startDate.Value.ToLocalShortDisplayString()));
				else Write(_.StartingBalance);
			}
			// Shown only while HasStartingBalance is checked; without a start date it holds a
			// notice instead of an amount input.
			using (Div(@class: "form-group", dataBind: "visible: HasStartingBalance"))
			{
				if (!startDate.HasValue)
				{
					using (Span(style: "padding: 5px; border: 1px solid #ccc; background-color: #ffffdb; font-size: 12px; color: #555; line-height: 150%; border-radius: 3px")) 
						Write(_.StartingBalanceNoStartDate);
				}
				else
				{
					using (var t = Table())
					using (var r = t.Tr())
					{
						using (var d = r.Td()) d.InputText(className: "form-control input-sm", style: "width: 100px; margin-bottom: 0px; text-align: center",
							readOnly: true, value: startDate.Value.ToLocalShortDisplayString());

						using (var d = r.Td())
						using (Div(@class: "input-group", style: "margin-bottom: 0px"))
						{
							d.InputText(className: "form-control input-sm", style: "width: 100px; text-align: right", placeHolder: "0", dataBind: "value: StartingBalance");
							if (tmpCurrency != null)
								using (Span(@class: "input-group-addon input-sm", dataBind: "text: (Currency() != null ? Currency().currency : '" + tmpCurrency.Code + "')"))
								{
								}
						}
					}

					using (P(@class: "help-block", style: "width: 350px")) Write(_.StartingBalanceBankAccountDescription);
				}
			}

			// The inactive checkbox is offered only when Key has a value.
			if (Key.HasValue)
			{
				using (Div(@class: "checkbox"))
				using (Label())
				{
					InputCheckbox(value: "true", dataBind: "checked: Inactive");
					Write(_.Inactive);
				}
			}

		}
	}
}
