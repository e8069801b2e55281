/*
 * Answers an autocomplete request with a JSON page of active employees, sorted by name, each with
 * a currency code. Employees are loaded, narrowed by Term when it has text, then served ten per
 * page, and more tells the caller whether to ask for another page.
 */
using ManagerServer.Extensions;
using System.Linq;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Special
{
	sealed class EmployeeClearingAccountAutocomplete : HtmlResource
	{
		public string	Term;
		public int		Page;

		public override void	Get()
		{
			Response.ContentType	= "text/json";

			var				baseCurrency	= Manager.Query.BaseCurrency.GetBaseCurrency(Objects, FileID.Value);
			var				currencies		= Manager.Model.Master.Currencies.All
													.ToDictionary
													(
														x => x.Key,
														x => x.Code
													);

			var				query			= Objects
												.Get(FileID.Value)
												.OfType<Employee>().Where(o => !o.IsFormDefault())
												.Where(x => !x.Inactive)
												.OrderBy(x => x.Name)
												.ToArray();

			if (!string.IsNullOrWhiteSpace(Term))
			{
				query	= query
							.Where(x => Normalization.Search(x.Name, Term))
							.ToArray();
			}

			// Page counts from one, so page 3 skips the first 20 matches.
			query = query.Skip((Page - 1) * 10).ToArray();

			// Every currency is null when the file has no base currency; otherwise an employee
			// with no currency of its own shows the base currency's code.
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
												currency = baseCurrency != null ? currencies[x.Currency ?? baseCurrency.Value] : null,
											}
										)
										.ToArray()
				}
			);
		}
	}
}
