/*
 * Builds a JSON page of fixed assets for autocomplete, labelled by each asset's string form.
 * Fixed-asset control account keys are gathered first so that, when FilterBy is given, only assets
 * whose control account matches it stay. The rest are sorted, searched by Term and served ten per
 * page.
 */
using ManagerServer.Extensions;
using System;
using System.Linq;
using System.Collections.Generic;
using Manager.Model;
using Manager.Model.Enums;

namespace ManagerServer.HttpHandlers.Special
{
	sealed class FixedAssetAutocomplete : HtmlResource
	{
		public string	Term;
		public int		Page;
		public Guid?	FilterBy;

		public override void	Get()
		{
			Response.ContentType	= "text/json";

			// This set is passed to GetControlAccount for each asset when FilterBy is set.
			var				controlAccounts	= new HashSet<Guid>
													(
														Objects
															.Get(FileID.Value)
															.OfType<BalanceSheetAccount>()
															.Where(x => x.ControlAccount && x.ControlAccountType == ControlAccountType.FixedAsset)
															.Select(x => x.Key)
													);

			var				query			= Objects
												.Get(FileID.Value)
												.OfType<FixedAsset>().Where(o => !o.IsFormDefault())
												.ToArray();

			if (FilterBy != null)
			{
				query = query
					.Where(x => x.GetControlAccount(controlAccounts) == FilterBy.Value)
					.ToArray();
			}

			// Sorting, searching and the shown text all use ToString, so the text a user sees is
			// the text that was matched.
			query = query.OrderBy(x => x.ToString()).ToArray();

			if (!string.IsNullOrWhiteSpace(Term))
			{
				query	= query
							.Where(x => Normalization.Search(x.ToString(), Term))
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
												text	= x.ToString()
											}
										)
										.ToArray()
				}
			);
		}
	}
}
