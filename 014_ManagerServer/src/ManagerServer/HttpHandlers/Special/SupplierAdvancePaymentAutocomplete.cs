/*
 * Answers a supplier autocomplete request with JSON listing the active suppliers of the current
 * file, ordered by name. The list is optionally narrowed by a case-insensitive substring match on
 * Term, then paged ten at a time.
 */
using Manager;
using Manager.Model;
using ManagerServer.Extensions;
using System;
using System.Linq;

namespace ManagerServer.HttpHandlers.Special {
	sealed class SupplierAdvancePaymentAutocomplete: HtmlResource {
		public string Term;
		public int Page;

		public override void Get() {
			Response.ContentType = "text/json";

			var Results = Objects.Get(FileID.Value).OfType<Supplier>().Where(x => !x.Inactive).Select(x => new Tuple<Guid, string>(x.Key, x.Name)).OrderBy(x => x.Item2).ToArray();
			if (!string.IsNullOrWhiteSpace(Term)) Results = Results.Where(x => x.Item2.Contains(Term, StringComparison.CurrentCultureIgnoreCase)).ToArray();
			// Page is 1-based, so Page 3 skips 20. Page 0 or less gives a negative count, which
			// Skip treats as zero.
			Results = Results.Skip((Page - 1) * 10).ToArray();

			Write(@"{ ""more"": ");
			// "more" is true whenever ten or more results remain after skipping, including exactly
			// ten.
			Write(Results.Length < 10 ? @"false" : @"true");
			Write(@", ""results"": [");
			Write(string.Join(@", ", Results.Take(10).Select(x => @"{ ""id"": """ + x.Item1.ToString() + @""", ""text"": " + x.Item2.EncodeJsString() + @" }").ToArray()));
			Write(@"]}");
		}
	}
}
