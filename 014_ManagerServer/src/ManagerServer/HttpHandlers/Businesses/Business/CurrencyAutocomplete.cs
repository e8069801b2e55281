/*
 * Serves a JSON page of currencies for an autocomplete field. It builds "code - name" labels for
 * every currency, keeps those matching the search term, and returns up to ten from the requested
 * page.
 */
using HttpFramework;
using Manager;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business
{
	internal sealed class CurrencyAutocomplete : HtmlResource
	{
		public string Term;
		public int Page;

		public override void Get()
		{
			Response.ContentType = "text/json";

			var currencies =
			(
				from x in Manager.Model.Master.Currencies.All
				select new
				{
					Key = x.Key,
					Code = x.Code,
					Name = x.Code + " - " + x.Name
				}
			).ToArray();

			if (!string.IsNullOrWhiteSpace(Term))
			{
				currencies =
				(
					from x in currencies
					where Normalization.Search(x.Name, Term)
					select x
				).ToArray();
			}

			// Page is 1-based, so page 3 skips 20 entries. The results take the first ten of what
			// is left, and hasMore is true whenever at least ten remain.
			currencies = currencies.Skip((Page - 1) * 10).ToArray();

			WriteJson
			(
				new
				{
					hasMore = currencies.Length >= 10,
					results =
					(
						from x in currencies.Take(10)
						select new
						{
							id = x.Key.ToString(),
							label = x.Name,
							value = x.Code
						}
					).ToArray()
				}
			);
		}
	}
}
