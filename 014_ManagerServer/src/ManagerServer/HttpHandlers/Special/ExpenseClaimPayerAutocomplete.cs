/*
 * Returns a JSON page of expense claim payers for an autocomplete control, sorted by name and
 * narrowed by Term when it has text. Each entry carries the payer key as id and its name as text.
 */
using System.Linq;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Special
{
	sealed class ExpenseClaimPayerAutocomplete : HtmlResource
	{
		public string	Term;
		public int		Page;

		public override void	Get()
		{
			Response.ContentType	= "text/json";

			var				query	= Objects
										.Get(FileID.Value)
										.OfType<ExpenseClaimsPayer>()
										.OrderBy(x => x.Name)
										.ToArray();

			if (!string.IsNullOrWhiteSpace(Term))
			{
				query	= query
							.Where(x => Normalization.Search(x.Name, Term))
							.ToArray();
			}

			// Page 2 skips the first ten matches, and more is true when ten or more remain from
			// there.
			query	= query.Skip((Page - 1) * 10).ToArray();

			WriteJson
			(
				new
				{
					more		= query.Length >= 10,
					results		= query
										.Take(10)
										.Select
										(
											x => new
											{
												id		= x.Key.ToString(),
												text	= x.Name,
											}
										)
										.ToArray()
				}
			);
		}
	}
}
