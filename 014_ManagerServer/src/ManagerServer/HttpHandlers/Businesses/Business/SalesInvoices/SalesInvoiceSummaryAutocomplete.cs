/*
 * Answers an autocomplete request with a JSON array of up to ten distinct sales invoice summaries
 * from the current file, with the newest issue date first and, when a query is given, only those
 * that Normalization.Search matches.
 */
using HttpFramework;
using Manager;
using Manager.Query;
using ManagerServer.Extensions;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.SalesInvoices
{
	internal sealed class SalesInvoiceSummaryAutocomplete : HtmlResource
	{
		public string query;

		public override void Get()
		{
			base.Response.ContentType = "application/json";
			string[] summaries = ((from x in (from x in base.Objects.Get(this.FileID.Value).OfType<Manager.Model.SalesInvoice>()
			where !string.IsNullOrWhiteSpace(x.InvoiceSummary)
			select x).OrderByDescending((Manager.Model.SalesInvoice x) => x.IssueDate)
			select x.InvoiceSummary).Distinct<string>()).ToArray<string>();
			if (!string.IsNullOrWhiteSpace(this.query))
			{
				summaries = (from x in summaries
				where Normalization.Search(x, this.query)
				select x).ToArray<string>();
			}
			// With no summaries the output is "[  ]"; two summaries give "[ a, b ]", with each
			// item JS-encoded.
			this.Write("[ ");
			this.Write(string.Join(", ", (from x in summaries.Take(10)
			select x.EncodeJsString()).ToArray<string>()));
			this.Write(" ]");
		}
	}
}
