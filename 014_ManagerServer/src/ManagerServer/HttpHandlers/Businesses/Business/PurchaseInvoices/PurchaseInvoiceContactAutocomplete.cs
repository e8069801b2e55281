/*
 * Returns JSON suggestions of active suppliers, ten per page. Suppliers are sorted by name,
 * filtered by name or code when a term is given, then paged; each result carries the key, a "code
 * - name" text and a currency code.
 */
using System;
using System.Linq;
using Manager;
using Manager.Model;
using Manager.Model.Master;
using Manager.Query;

namespace ManagerServer.HttpHandlers.Businesses.Business.PurchaseInvoices
{
	internal sealed class PurchaseInvoiceContactAutocomplete : HtmlResource
	{
		public string Term;
		public int Page;

		public override void Get()
		{
			Response.ContentType = "text/json";

			Guid? baseCurrency = Manager.Query.BaseCurrency.GetBaseCurrency(
				Objects: Objects,
				File: FileID.Value);

			var currencyCodes = Manager.Model.Master.Currencies.All.ToDictionary(
				keySelector: x => x.Key,
				elementSelector: x => x.Code);

			Supplier[] contacts = Objects.Get(FileID.Value).OfType<Supplier>()
				.Where(x => !(x.Inactive))
				.OrderBy(x => x.Name)
				.ToArray();

			if (!string.IsNullOrWhiteSpace(Term))
			{
				contacts = contacts
					.Where(x =>
						Normalization.Search(x.Name, Term) ||
						Normalization.Search(x.Code ?? String.Empty, Term))
					.ToArray();
			}

			// Page counts from 1: page 1 skips 0 suppliers and page 3 skips 20.
			contacts = contacts.Skip((Page - 1) * 10).ToArray();

			// A supplier without its own currency shows the base currency's code; if there is no
			// base currency, currency is null.
			WriteJson(new
			{
				more = contacts.Length >= 10,
				results = contacts.Take(10).Select(x => new
				{
					id = x.Key.ToString(),
					text = (String.IsNullOrWhiteSpace(x.Code) ? "" : x.Code + " - ") + x.Name,
					currency = baseCurrency.HasValue ? currencyCodes[x.Currency ?? baseCurrency.Value] : null,
				}).ToArray(),
			});
		}
	}
}
