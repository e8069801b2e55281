/*
 * Two batch pages over the business's sales invoices: one lists invoices with an early payment
 * discount and creates a credit note for each, and the other lists invoices with a late payment
 * fee and creates a LatePaymentFee for each. Each GET renders a table of the qualifying invoices
 * and a form that posts only the FileID. Each POST rebuilds the invoice list from GetSalesInvoices
 * instead of reading the posted rows, saves the new objects under a per-class static lock, and
 * then redirects to the SalesInvoices page.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;
using Manager.Query;
using Newtonsoft.Json;
using Sentry;
using Sentry.AspNetCore;
using ManagerServer.Extensions;
using BaseCurrency = Manager.Model.BaseCurrency;

namespace ManagerServer.HttpHandlers.Businesses.Business.SalesInvoices
{
	/// <summary>
	/// Lists invoices whose computed EarlyPaymentDiscount is positive and turns each one into a
	/// credit note that carries that discount.
	/// </summary>
	internal sealed class PendingEarlyPaymentDiscounts : BusinessTemplate
	{
		/// <summary>
		/// Static, so every request to this page shares it, and only one early-payment POST runs at
		/// a time.
		/// </summary>
		private static object sync = new();
		internal override string GetTitle() => Strings.EarlyPaymentDiscounts;
		protected override void InnerGet2()
		{
			// Computed invoice rows, including the derived EarlyPaymentDiscount and BalanceDue,
			// are enumerated once into an array.
			var data = SalesInvoiceExtensions.GetSalesInvoices(this).ToArray();

			// Resolves each invoice's own currency, so amounts in different currencies format
			// correctly in the same table.
			var currency = Currencies.GetCurrencyProvider(FileID);

			using var square = Div(cssClass: "panel panel-default");
			using (Div(cssClass: "panel-heading"))
			using (Span(cssClass: "header"))
				Write(Strings.EarlyPaymentDiscounts);

			using var table = Table(cssClass: "table table-striped");

			using (THead())
			{
				// An empty header sits above the per-row checkbox column.
				using (Th(style: "width: 1px")) { }
				using (Th(style: "text-align: center; width: 1px; white-space: nowrap")) Write(Strings.InvoiceDate);
				using (Th(style: "width: 1px; text-align: center")) Write("#");
				using (Th()) Write(Strings.Customer);
				using (Th(style: "width: 1px; text-align: right; white-space: nowrap")) Write(Strings.InvoiceTotal);
				using (Th(style: "width: 1px; text-align: right; white-space: nowrap")) Write(Strings.BalanceDue);
				using (Th(style: "width: 1px; text-align: right; white-space: nowrap")) Write(Strings.EarlyPaymentDiscount);
			}
			using (TBody())
			{
				// Only a strictly positive discount qualifies, so zero and negative values are
				// left out.
				foreach (var invoice in data.Where(x => x.EarlyPaymentDiscount > 0))
				{
					using (Tr())
					{
						// Every checkbox is pre-checked, and InnerPost does not read it.
						using (Td()) InputCheckbox(value: true, @checked: true);
						using (Td(style: "text-align: center")) Write(invoice.IssueDate.ToLocalShortDisplayString());
						using (Td(style: "text-align: center; width: 1px")) Write(invoice.Reference);
						using (Td()) Write(invoice.CustomerName);
						using (Td(style: "text-align: right")) Write(invoice.TotalAmount.ToCurrencyString(currency.Get(invoice.Currency), CurrencySymbol.Short));
						using (Td(style: "text-align: right")) Write(invoice.BalanceDue.ToCurrencyString(currency.Get(invoice.Currency), CurrencySymbol.Short));
						using (Td(style: "text-align: right")) Write(invoice.EarlyPaymentDiscount.ToCurrencyString(currency.Get(invoice.Currency), CurrencySymbol.Short));
					}
				}
			}

			using (var footer = Div(cssClass: "panel-footer", style: "padding: 15px"))
			using (var form = Form(method: "POST"))
			{
				// Carries FileID back so the POST acts on the same business.
				InputHidden(name: "FileID", value: FileID.ToString());
				InputSubmit(cssClass: "btn btn-primary", style: "font-weight: bold", value: Strings.Create);
			}
		}
		protected override Task InnerPost()
		{
			// The lock spans from reading the next reference number to saving the last note, so
			// consecutive notes get consecutive numbers without another POST to this page
			// interleaving.
			lock (sync)
			{
				// This is the first number used, and it is incremented after each saved note; for
				// example, three qualifying invoices starting at 12 get 12, 13 and 14.
				var referenceNumber = SalesInvoiceReference.GetNextCreditNoteReferenceNumber(this);
				// The stored invoices supply the lines and custom fields to copy, while the
				// computed rows in data supply the discount amount.
				var invoices = ApplicationData.Get(FileID).OfType<SalesInvoice>().ToDictionary(x => x.Key);
				var data = SalesInvoiceExtensions.GetSalesInvoices(this).ToArray();
				// Tax codes are looked up by key to add tax to lines from tax-exclusive invoices.
				var taxCodes = ApplicationData.Get(FileID).OfType<TaxCode>().ToDictionary(x => x.Key);

				// Create credit notes.
				foreach (var salesInvoice in data.Where(x => x.EarlyPaymentDiscount > 0))
				{
					var invoice = invoices[salesInvoice.Key];

					// A fresh key makes the note a new object rather than an overwrite of the
					// copied invoice.
					var cNote = new CreditNote { Key = Guid.NewGuid() };

					// Make a copy of the invoice just to simply copy over custom fields.
					Copy(invoice, cNote);

					// Update property values.
					cNote.Reference = referenceNumber.ToString();
					// Uses the server's local date.
					cNote.IssueDate = DateTime.Today;
					// Set to true because the loop below folds any tax into each line's price.
					cNote.AmountsIncludeTax = true;
					cNote.SalesInvoice = invoice.Key;
					cNote.Type = CreditNoteType.OtherCreditNoteType;
					cNote.Description = Strings.EarlyPaymentDiscount;

					// Get the invoice's currency.
					var currency = ApplicationData.Get(FileID).SingleOrDefault<ForeignCurrency>(salesInvoice.Currency) as Currency ??
						ApplicationData.Get(FileID).Single<BaseCurrency>();

					// If invoice amounts exclude tax then we will add the tax, rounding along the way.
					foreach (var line in cNote.Lines)
					{
						// Calculate the line total.
						var unitPrice = line.SalesUnitPrice;
						// If multiplying by quantity overflows, the exception is swallowed and
						// unitPrice stays at the single-unit price.
						try
						{
							// A null Qty leaves the price as a single unit.
							if (line.Qty.HasValue)
								unitPrice *= line.Qty.Value;
						}
						catch (OverflowException)
						{
						}
						// The percentage discount comes first; for example, a price of 200 at 10%
						// gives 200 / 100 * 90 = 180.
						if (unitPrice != 0 && line.DiscountPercentage != 0)
							unitPrice = unitPrice / 100 * (100 - line.DiscountPercentage);
						// A null DiscountAmount also passes this test, and the ?? 0 then makes it
						// subtract nothing.
						if (line.DiscountAmount != 0)
							unitPrice -= line.DiscountAmount ?? 0;
						// Rounds to the currency's decimal places before tax, so tax is computed
						// on the rounded amount.
						unitPrice = currency.Round(unitPrice);
						// For tax-exclusive invoices, tax from the line's tax code is added; a
						// missing or unknown code adds none.
						if (!invoice.AmountsIncludeTax)
						{
							if (line.TaxCode.HasValue && taxCodes.ContainsKey(line.TaxCode.Value))
								unitPrice = unitPrice + taxCodes[line.TaxCode.Value].CalculateTaxAmounts(unitPrice, currency.GetDecimalPlaces(), false).Sum(x => x.Amount);
						}

						// Update line property values.
						line.CustomFields = null;
						// Clearing the discounts and Qty makes SalesUnitPrice alone the full
						// tax-inclusive line total that the scaling below works on.
						line.DiscountPercentage = 0;
						line.DiscountAmount = 0;
						line.Qty = null;
						line.SalesUnitPrice = unitPrice;
					}

					// Calculate percentage of total to distribute line totals by.
					var total = cNote.Lines.Sum(x => x.SalesUnitPrice);
					var percent = salesInvoice.EarlyPaymentDiscount / total;
					foreach (var line in cNote.Lines)
						line.SalesUnitPrice = currency.Round(line.SalesUnitPrice * percent);

					// Save the credit note.
					ApplicationData.Process(FileID, cNote, GetUserName(), Strings.EarlyPaymentDiscount);
					
					// Advanced only after Process returns, so the next note gets the following
					// number.
					referenceNumber++;
				}
			}

			Response.Redirect(new SalesInvoices { FileID = BusinessKey }.ToUrl());
			return Task.CompletedTask;
		}
	}
	/// <summary>
	/// Lists invoices with a nonzero late payment fee and creates one LatePaymentFee object per
	/// invoice.
	/// </summary>
	internal sealed class PendingLatePaymentFees : BusinessTemplate
	{
		/// <summary>
		/// A separate lock from the early-payment page, so the two pages do not block each other.
		/// </summary>
		private static object sync = new();
		internal override string GetTitle() => Strings.LatePaymentFees;
		protected override void InnerGet2()
		{
			var data = SalesInvoiceExtensions.GetSalesInvoices(this).ToArray();

			var currency = Currencies.GetCurrencyProvider(FileID);

			using var square = Div(cssClass: "panel panel-default");
			using (Div(cssClass: "panel-heading"))
			using (Span(cssClass: "header"))
				Write(Strings.Late_Payment_Fees);

			using var table = Table(cssClass: "table table-striped");

			using (THead())
			{
				using (Th(style: "width: 1px")) { }
				using (Th(style: "text-align: center; width: 1px; white-space: nowrap")) Write(Strings.InvoiceDate);
				using (Th(style: "width: 1px; text-align: center")) Write("#");
				using (Th()) Write(Strings.Customer);
				using (Th(style: "width: 1px; text-align: right; white-space: nowrap")) Write(Strings.InvoiceTotal);
				using (Th(style: "width: 1px; text-align: right; white-space: nowrap")) Write(Strings.BalanceDue);
				using (Th(style: "width: 1px; text-align: right; white-space: nowrap")) Write(Strings.LatePaymentFee);
			}
			using (TBody())
			{
				// Any nonzero fee qualifies, negative ones included.
				foreach (var invoice in data.Where(x => x.LatePaymentFeeAmount != 0))
				{
					using (Tr())
					{
						using (Td()) InputCheckbox(value: true, @checked: true);
						using (Td(style: "text-align: center")) Write(invoice.IssueDate.ToLocalShortDisplayString());
						using (Td(style: "text-align: center; width: 1px")) Write(invoice.Reference);
						using (Td()) Write(invoice.CustomerName);
						using (Td(style: "text-align: right")) Write(invoice.TotalAmount.ToCurrencyString(currency.Get(invoice.Currency), CurrencySymbol.Short));
						// This column shows the fee-specific balance from
						// LatePaymentFeeBalanceDue, not the invoice's BalanceDue.
						using (Td(style: "text-align: right")) Write(invoice.LatePaymentFeeBalanceDue.ToCurrencyString(currency.Get(invoice.Currency), CurrencySymbol.Short));
						using (Td(style: "text-align: right")) Write(invoice.LatePaymentFeeAmount.ToCurrencyString(currency.Get(invoice.Currency), CurrencySymbol.Short));
					}
				}
			}

			using (var footer = Div(cssClass: "panel-footer", style: "padding: 15px"))
			using (var form = Form(method: "POST"))
			{
				InputHidden(name: "FileID", value: FileID.ToString());
				InputSubmit(cssClass: "btn btn-primary", style: "font-weight: bold", value: Strings.Create);
			}
		}
		protected override Task InnerPost()
		{
			lock (sync)
			{
				// Recomputed inside the lock, so the fees reflect the invoice state at submit time
				// rather than what the GET displayed.
				var data = SalesInvoiceExtensions.GetSalesInvoices(this).ToArray();

				var objs = new List<Manager.Model.Object>();

				foreach (var salesInvoice in data.Where(x => x.LatePaymentFeeAmount != 0))
				{
					// Each fee takes its date and amount from the computed invoice row and is
					// linked to both the customer and the invoice.
					objs.Add(new LatePaymentFee
					{
						Key = Guid.NewGuid(),
						Date = salesInvoice.LatePaymentFeeDate!.Value,
						Amount = salesInvoice.LatePaymentFeeAmount,
						Customer = salesInvoice.CustomerID,
						SalesInvoice = salesInvoice.Key
					});
				}

				// All fees are saved in a single Process call under one batch description, rather
				// than one call per fee as on the early-payment page.
				ApplicationData.Process(FileID, objs.ToArray(), GetUserName(), Strings.BatchCreate + " — " + Strings.LatePaymentFees);
			}

			Response.Redirect(new SalesInvoices { FileID = BusinessKey }.ToUrl());
			return Task.CompletedTask;
		}
	}
}
