/*
 * Serves one JSON page of the invoices from the supplier in FilterBy, for an autocomplete. Each
 * entry is labelled with the localized invoice word and its reference.
 */
namespace ManagerServer.HttpHandlers.Special
{
	using System;
	using System.Linq;
	using Manager;
	using ManagerServer.Globalization;
	using Manager.Model;

	internal sealed class PurchaseInvoicesForDebitNoteAutocomplete : HtmlResource
	{
		public string Term;
		public int Page;
		public Guid FilterBy;

		public override void Get()
		{
			Response.ContentType = "text/json";

			// Invoices keep the file's own order; they are not sorted.
			var all = Objects.Get(FileID.Value)
				.OfType<PurchaseInvoice>()
				.Where(x => x.From == this.FilterBy)
				.Select(x => new { Key = x.Key, Customer = x.From.Value, Name = Strings.Invoice + " #" + x.Reference })
				.ToArray();

			if (!string.IsNullOrWhiteSpace(Term))
			{
				all = all.Where(x => x.Name.Search(Term)).ToArray();
			}

			// Page counts from 1, so Page 3 skips 20 entries. fetchNext is true whenever at least
			// 10 entries remain after the skip.
			all = all.Skip((Page - 1) * 10).ToArray();
			WriteJson(new
			{
				fetchNext = all.Length >= 10,
				core = all.Take(10).Select(x => new { Key = x.Key.ToString(), Name = x.Name }).ToArray(),
			});
		}
	}
}
