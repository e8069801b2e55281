/*
 * Returns a JSON page of special accounts for autocomplete, keeping only those under the
 * cost-of-sales control account named by FilterBy. Cost-of-sales control account keys are
 * collected first, and each account is checked against FilterBy through GetControlAccount.
 * Matching accounts are sorted and projected straight to the JSON row shape with a currency code,
 * and Term search and ten-row paging then run on those rows.
 */
using ManagerServer.Extensions;
using System;
using System.Linq;
using System.Collections.Generic;
using Manager.Model;
using Manager.Model.Enums;

namespace ManagerServer.HttpHandlers.Special
{
	sealed class SpecialAccountAutocomplete : HtmlResource
	{
		public string	Term;
		public int		Page;
		/// <summary>
		/// This is not nullable, so the control-account match is applied on every request.
		/// </summary>
		public Guid		FilterBy;

		public override void	Get()
		{
			Response.ContentType	= "text/json";

										var												controlAccounts	= new
																											HashSet<Guid>
																											(
																												Objects
																													.Get(FileID.Value)
																													.OfType<BalanceSheetAccount>()
																													.Where(x => x.ControlAccount && x.ControlAccountType == ControlAccountType.CostOfSales)
																													.Select(x => x.Key)
																											);
			var												baseCurrency		= Manager.Query.BaseCurrency.GetBaseCurrency(Objects, FileID.Value);
			var												currencies			= Manager.Model.Master.Currencies.All
																											.ToDictionary
																											(
																												x => x.Key,
																												x => x.Code
																											);
			// Rows are projected before the search, so Term is matched against text, which here is
			// the account name.
			var												query				= Objects
																													.Get(FileID.Value)
																													.OfType<SpecialAccount>().Where(o => !o.IsFormDefault())
																													.Where(x => x.GetControlAccount(controlAccounts) == FilterBy)
																													.OrderBy(x => x.Name)
																													.Select
																													(
																														x => new
																														{
																															id		= x.Key.ToString(),
																															text	= x.Name,
																															currency= baseCurrency != null ? currencies[x.Currency ?? baseCurrency.Value] : null,
																														}
																													)
																													.ToArray();

			if (!string.IsNullOrWhiteSpace(Term))
			{
				query	= query
							.Where(x => Normalization.Search(x.text, Term))
							.ToArray();
			}

			// Page 4 skips 30 rows, and more is true when ten or more rows remain from there.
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
