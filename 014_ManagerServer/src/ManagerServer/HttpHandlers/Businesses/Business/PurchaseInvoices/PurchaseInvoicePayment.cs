/*
 * Asks which bank or cash account pays a supplier invoice, then hands off to the payment form. Get
 * lists the current file's bank accounts and cash accounts, each sorted by name, in labelled
 * option groups after an empty option. It then turns the select into a select2 box. The form posts
 * back to ToUrl(), so the invoice fields reach Post on the same resource. Post reads the chosen
 * account. With none chosen it redraws the form; otherwise it redirects to PaymentForm, carrying
 * the amount, supplier, invoice, referrer and chosen account.
 */
using HttpFramework;
using Manager;
using Manager.Model;
using ManagerServer.Extensions;
using System;
using System.CodeDom.Compiler;
using System.Linq;
using Serialization = HttpFramework.Serialization;

namespace ManagerServer.HttpHandlers.Businesses.Business.PurchaseInvoices
{
	internal sealed class PurchaseInvoicePayment : HtmlResource
	{
		public Guid PurchaseInvoice;

		public decimal Amount;

		public string Supplier;

		public Guid? Referrer;

		public override void Get()
		{
			using (new Template(this, Globalization.Strings.SpendMoney))
			{
				using (Form(ToUrl(), null, "POST"))
				{
					using (Div(cls: "panel panel-default"))
					{
						using (Div(cls: "panel-heading"))
						{
							using (Span(cls: "header"))
							{
								Write(Globalization.Strings.SpendMoney);
							}
						}
						using (Div(cls: "panel-body", style: "background-color: #f9f9f9; padding: 30px; box-shadow: inset 0px 1px 0px #fff;"))
						{
							using (Div(cls: "form-group"))
							{
								using (Label())
								{
									Write(Globalization.Strings.PaidFrom);
								}
								using (Div(cls: "controls"))
								{
									using (var account = Select(null, null, null, null, null, "CreditAccount"))
									{
										// The empty first option lets the user pick nothing;
										// select2 shows it as the Suspense placeholder, and
										// posting it leaves CreditAccount null so Post redraws the
										// form.
										Option();
										{
											var bankAccounts = Objects.Get(FileID.Value).OfType<BankAccount>().OrderBy(x => x.Name).ToArray();
											// A group is written only when the file has at least
											// one account of that kind, so no empty heading
											// appears.
											if (bankAccounts.Any())
											{
												using (var optgroup = OptGroup(null, null, null, null, Globalization.Strings.Cash_at_bank))
												{
													foreach (var bankAccount in bankAccounts)
													{
														Option(key: bankAccount.Key.ToString(), text: bankAccount.Name);
													}
												}
											}
										}
										var cashAccounts = Objects.Get(FileID.Value).OfType<CashAccount>().OrderBy(x => x.Name).ToArray();
										if (cashAccounts.Any())
										{
											using (var optgroup = OptGroup(null, null, null, null, Globalization.Strings.Cash_on_hand))
											{
												foreach (var cashAccount in cashAccounts)
												{
													Option(key: cashAccount.Key.ToString(), text: cashAccount.Name);
												}
											}
										}
									}
								}
							}
						}
						using (Div(cls: "panel-footer", style: "padding: 15px 30px"))
						{
							InputSubmit(null, "btn-primary btn", "font-weight: bold", null, null, Globalization.Strings.Next);
						}
					}
				}
				Script("resources/jquery/jquery-1-8-2-min.js");
				// The assembly version in the query string changes the URL whenever the version
				// changes, so browsers fetch the new file instead of a cached one.
				Script("resources/select2/select2.js?v=" + typeof(Template).Assembly.GetName().Version);
				LinkStylesheet("resources/select2/select2.css?" + typeof(Template).Assembly.GetName().Version);
				LinkStylesheet("resources/select2/select2-bootstrap.css?" + typeof(Template).Assembly.GetName().Version);
				using (Script())
				{
					// EncodeJsString turns the placeholder text into a JavaScript string literal
					// before it is spliced into the script.
					Write("$(function() { $('select').select2({ width: '400px', allowClear: true, placeholder: " + Globalization.Strings.Suspense.EncodeJsString() + " }) });");
				}
			}
		}

		public override void Post()
		{
			var form = Serialization.Parse<FormData>(Request.Form);
			// Without a chosen account Get writes the same form again as the response, and nothing
			// is saved.
			if (!form.CreditAccount.HasValue)
			{
				Get();
			}
			else
			{
				Response.RedirectLocation = new Business.Payments.PaymentForm
				{
					Amount = Amount,
					FileID = FileID,
					Payee = Supplier,
					CreditAccount = form.CreditAccount,
					PurchaseInvoice = PurchaseInvoice,
					Referrer = Referrer
				}.ToUrl();
			}
		}

		/// <summary>
		/// Only CreditAccount is read from the posted body; it is filled from the select named
		/// "CreditAccount".
		/// </summary>
		public sealed class FormData
		{
			public Guid? CreditAccount;
		}
	}
}
