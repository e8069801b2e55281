/*
 * Lists tracking codes as a JSON page for autocomplete. They are sorted by name, narrowed by Term
 * when it has text, and returned ten at a time with keys as ids.
 */
using System.Linq;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Special
{
	sealed class TrackingCodesAutocomplete : HtmlResource
	{
		public string	Term;
		public int		Page;

		public override void	Get()
		{
			Response.ContentType	= "text/json";

			var				query	= Objects
										.Get(FileID.Value)
										.OfType<TrackingCode>()
										.OrderBy(x => x.Name)
										.ToArray();

			if (!string.IsNullOrWhiteSpace(Term))
			{
				query	= query
							.Where(x => Normalization.Search(x.Name, Term))
							.ToArray();
			}

			// A Page of 0 or less gives a negative skip count, which Skip treats as zero.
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
