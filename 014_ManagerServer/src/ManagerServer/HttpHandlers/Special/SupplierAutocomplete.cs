/*
 * Builds a JSON page of suppliers for autocomplete. Payables control account keys are gathered so
 * that, when FilterBy is given, only suppliers under that account are kept, and inactive suppliers
 * are dropped on every request. Rows are sorted by name and projected to id, text and currency,
 * and then searched by Term and served ten per page.
 */
using ManagerServer.Extensions;
using System;
using System.Linq;
using System.Collections.Generic;
using Manager.Model;
using Manager.Model.Enums;

namespace ManagerServer.HttpHandlers.Special
{
	/// <summary>
	/// Suggests active suppliers (under one payables control account where FilterBy names one), with code-prefixed names and
	/// currency codes.
	/// </summary>
	sealed class SupplierAutocomplete : HtmlResource
	{
		public string		Term;
		public int			Page;
		/// <summary>
		/// Null means no control-account filter is applied.
		/// </summary>
		public Guid?		FilterBy;

		public override void	Get()
		{
			Response.ContentType	= "text/json";

			var					baseCurrency	= Manager.Query.BaseCurrency.GetBaseCurrency(Objects, FileID.Value);
			var					currencies		= Manager.Model.Master.Currencies.All
														.ToDictionary
														(
															x => x.Key,
															x => x.Code
														);
			var					controlAccounts	= new HashSet<Guid>
													(
														Objects
															.Get(FileID.Value)
															.OfType<BalanceSheetAccount>()
															.Where(x => x.ControlAccount && x.ControlAccountType == ControlAccountType.Payables)
															.Select(x => x.Key)
													);
			// Text puts a non-blank code and a space before the name, so code A1 and name Paper
			// give "A1 Paper", while a blank code gives just "Paper". Term can therefore match the
			// code as well as the name, but sorting uses the name alone.
			var					query			= Objects
													.Get(FileID.Value)
													.OfType<Supplier>().Where(o => !o.IsFormDefault())
													.Where(x => (FilterBy == null || x.GetControlAccount(controlAccounts) == FilterBy) && !x.Inactive)
													.OrderBy(x => x.Name)
													.Select
													(
														x => new
														{
															id			= x.Key.ToString(),
															text		= (!string.IsNullOrWhiteSpace(x.Code) ? (x.Code + " ") : null)
																		+ x.Name,
															currency	= baseCurrency != null ? currencies[x.Currency ?? baseCurrency.Value] : null,
														}
													)
													.ToArray();

			if (!string.IsNullOrWhiteSpace(Term))
			{
				query	= query
							.Where(x => Normalization.Search(x.text, Term))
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
										.ToArray()
				}
			);
		}
	}
}
