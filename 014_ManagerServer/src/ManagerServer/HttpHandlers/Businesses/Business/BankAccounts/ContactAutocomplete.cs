/*
 * Returns up to ten contact names as a JSON array for an autocomplete box. Names are drawn from
 * bank and cash payments and receipts, plus active, non-default customers and suppliers. Blank
 * names are skipped.
 */
using Manager;
using Manager.Model;
using ManagerServer.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankAccounts
{
	internal sealed class ContactAutocomplete : HtmlResource
	{
		public string query;

		public override void Get()
		{
			Response.ContentType = "application/json";
			List<string> contacts = new List<string>();
			contacts.AddRange(Objects.Get(FileID.Value).OfType<BankPayment>().Where(x => !string.IsNullOrWhiteSpace(x.Payee)).Select(x => x.Payee));
			contacts.AddRange(Objects.Get(FileID.Value).OfType<BankReceipt>().Where(x => !string.IsNullOrWhiteSpace(x.Payer)).Select(x => x.Payer));
			contacts.AddRange(Objects.Get(FileID.Value).OfType<CashPayment>().Where(x => !string.IsNullOrWhiteSpace(x.Payee)).Select(x => x.Payee));
			contacts.AddRange(Objects.Get(FileID.Value).OfType<CashReceipt>().Where(x => !string.IsNullOrWhiteSpace(x.Payer)).Select(x => x.Payer));
			contacts.AddRange(Objects.Get(FileID.Value).OfType<Customer>().Where(o => !o.IsFormDefault()).Where(x => !x.Inactive).Where(x => !string.IsNullOrWhiteSpace(x.Name)).Select(x => x.Name));
			contacts.AddRange(Objects.Get(FileID.Value).OfType<Supplier>().Where(o => !o.IsFormDefault()).Where(x => !x.Inactive).Where(x => !string.IsNullOrWhiteSpace(x.Name)).Select(x => x.Name));
			// Distinct uses the default case-sensitive comparer, so "Acme" and "acme" both remain.
			contacts = contacts.Distinct().OrderBy(x => x).ToList();
			// Filtering happens after the alphabetical sort, so the ten results are the first
			// matches in name order. An empty query returns the first ten of all names.
			if (!string.IsNullOrWhiteSpace(query)) contacts = contacts.Where(x => Normalization.Search(x, query)).ToList();
			Write("[ ");
			// Each name is escaped with EncodeJsString before joining, and no matches gives an
			// empty array "[  ]".
			Write(string.Join(", ", contacts.Take(10).Select(x => x.EncodeJsString()).ToArray()));
			Write(" ]");
		}
	}
}
