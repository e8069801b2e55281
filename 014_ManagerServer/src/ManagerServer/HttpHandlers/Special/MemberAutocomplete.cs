/*
 * Gives an autocomplete control a JSON page of capital accounts, each shown by name with the
 * file's base currency code. Accounts are cut down to key and name before sorting, so later
 * filtering and paging handle only those two values.
 */
using System.Linq;
using Manager.Model;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Special
{
	sealed class MemberAutocomplete : HtmlResource
	{
		public string	Term;
		public int		Page;

		public override void	Get()
		{
			Response.ContentType			= "text/json";

			// This is read once, and every row gets the same code, or null when no base currency
			// is set.
			var				baseCurrency	= this.GetBaseCurrency();

			var				query			= Objects
												.Get(FileID.Value)
												.OfType<CapitalAccount>().Where(o => !o.IsFormDefault())
												.Select
												(
													x => new
													{
														Key		= x.Key,
														Name	= x.Name
													}
												)
												.OrderBy(x => x.Name)
												.ToArray();

			if (!string.IsNullOrWhiteSpace(Term))
			{
				query	= query
							.Where(x => Normalization.Search(x.Name, Term))
							.ToArray();
			}

			query = query.Skip((Page - 1) * 10).ToArray();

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
												currency = baseCurrency != null ? baseCurrency.Code : null,
											}
										)
										.ToArray()
				}
			);
		}
	}
}
