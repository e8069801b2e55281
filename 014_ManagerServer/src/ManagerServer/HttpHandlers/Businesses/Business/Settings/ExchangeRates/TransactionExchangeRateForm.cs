/*
 * Sets the exchange rate used for one account on one transaction, kept as a
 * TransactionExchangeRate object in the current file. Get shows the stored rate for the
 * Transaction and Account pair if one exists, otherwise the ExchangeRate field. It lays it out as
 * "1 <transaction currency> = [rate] <account currency>". Post deletes every stored rate for the
 * pair and saves a new one when the posted value parses. It then redirects to the referrer page or
 * the business start page.
 */
using HttpFramework;
using Manager.Model;
using Manager.Model.Master;
using ManagerServer.Extensions;
using System;
using System.CodeDom.Compiler;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.ExchangeRates
{
	internal sealed class TransactionExchangeRateForm : HtmlResource
	{
		public Guid Transaction;

		public Guid Account;

		public decimal ExchangeRate;

		public Guid? Referrer;

		public Guid TransactionCurrency;

		public Guid AccountCurrency;

		public override void Get()
		{
			using (new Template(this, "Exchange Rate"))
			{
				using (Form(null, null, "POST"))
				{
					// Both currency fields must be keys of built-in currencies, or the lookups
					// below throw.
					var currencies = Currencies.Values.ToDictionary((Currencies.InBuiltCurrency x) => x.Key);
					var exchangeRate = ExchangeRate;
					// A stored rate overrides the ExchangeRate field; if several exist for the
					// pair, the first one found is shown.
					var transactionExchangeRate = Objects.Get(FileID.Value).OfType<TransactionExchangeRate>().FirstOrDefault((TransactionExchangeRate x) => x.Transaction == Transaction && x.Account == Account);
					if (transactionExchangeRate != null)
					{
						exchangeRate = transactionExchangeRate.ExchangeRate;
					}
					using (Div(cls: "panel panel-default"))
					{
						using (Div(cls: "panel-heading"))
						{
							using (Span(cls: "header"))
							{
								Write("Exchange Rate");
							}
						}
						using (Div(cls: "panel-body", style: "background-color: #f9f9f9; padding: 30px; box-shadow: inset 0px 1px 0px #fff;"))
						{
							using (Div(cls: "form-group pull-left"))
							{
								using (Label())
								{
									Write("Exchange Rate");
								}
								using (this.Div(null, "input-group", "padding: 0px", null, null))
								{
									using (Span(cls: "input-group-addon input-sm"))
									{
										Write("1 " + currencies[TransactionCurrency].Code + " = ");
									}
									var style = "width: 100px; text-align: center";
									InputText(id: null, cls: "form-control input-sm", tabindex: null, style: style, name: "ExchangeRate", value: exchangeRate.ToLocalString2(), disabled: false);
									using (Span(cls: "input-group-addon input-sm"))
									{
										Write(currencies[AccountCurrency].Code);
									}
								}
							}
							// This empty block ends the float from pull-left so the panel body
							// keeps its height around the field.
							using (Div(style: "clear: both"))
							{
							}
						}
						using (Div(cls: "panel-footer", style: "padding: 15px 30px"))
						{
							InputSubmit(null, "btn btn-primary", "font-weight: bold", null, null, Globalization.Strings.Update);
						}
					}
				}
			}
		}

		public override void Post()
		{
			// The matches are copied to an array before removal, so objects are not removed while
			// the query is still enumerating them. Removing all of them keeps at most one stored
			// rate per pair.
			foreach (var item in (from x in Objects.Get(FileID.Value).OfType<TransactionExchangeRate>()
			                      where x.Transaction == Transaction && x.Account == Account
			                      select x).ToArray())
			{
				Objects.Remove(FileID.Value, item.Key);
			}
			// An empty or unparsable value such as "abc" leaves the pair with no stored rate, so
			// Get falls back to the ExchangeRate field.
			if (Request.Form.ContainsKey("ExchangeRate"))
			{
				var exchangeRate = new decimal(1);
				if (decimal.TryParse(Request.Form["ExchangeRate"], out exchangeRate))
				{
					Objects.Put(FileID.Value, new TransactionExchangeRate
					{
						Key = Guid.NewGuid(),
						Transaction = Transaction,
						Account = Account,
						ExchangeRate = exchangeRate
					});
				}
			}
			var url = null as string;
			if (Referrer.HasValue)
			{
				url = UrlFromGuid(Referrer.Value);
			}
			// Falls back to the start page both when there is no referrer and when its Guid gives
			// no URL.
			if (string.IsNullOrWhiteSpace(url))
			{
				url = new Start
				{
					FileID = FileID
				}.ToUrl();
			}
			Response.RedirectLocation = url;
		}
	}
}
