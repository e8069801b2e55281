/*
 * Answers an autocomplete request with a JSON array of up to ten distinct sales quote summaries
 * from the current file, with the newest issue date first and, when a query is given, only those
 * that Normalization.Search matches.
 */
using HttpFramework;
using Manager;
using Manager.Query;
using ManagerServer.Extensions;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.SalesQuotes
{
	internal sealed class SalesQuoteSummaryAutocomplete : HtmlResource
	{
		public string query;

		public override void Get()
		{
			base.Response.ContentType = "application/json";
			string[] summaries = ((from x in (from x in base.Objects.Get(this.FileID.Value).OfType<Manager.Model.SalesQuote>()
			where !string.IsNullOrWhiteSpace(x.QuoteSummary)
			select x).OrderByDescending((Manager.Model.SalesQuote x) => x.IssueDate)
			select x.QuoteSummary).Distinct<string>()).ToArray<string>();
			// A blank or whitespace-only query returns the ten newest summaries unfiltered.
			if (!string.IsNullOrWhiteSpace(this.query))
			{
				summaries = (from x in summaries
				where Normalization.Search(x, this.query)
				select x).ToArray<string>();
			}
			this.Write("[ ");
			this.Write(string.Join(", ", (from x in summaries.Take(10)
			select x.EncodeJsString()).ToArray<string>()));
			this.Write(" ]");
		}
	}
}
