/*
 * Answers an autocomplete request with JSON listing the accounts an inter-account transfer can
 * use. The user's active bank and cash accounts are each sorted by code then name. They become
 * options carrying display text, a type and a currency code, are filtered by the search term, and
 * are paged ten at a time.
 */
using ManagerServer.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Manager;
using Manager.Model;
using Manager.Model.Master;
using Manager.Query;

namespace ManagerServer.HttpHandlers.Businesses.Business.InterAccountTransfers
{
	sealed class InterAccountTransferAccountAutocomplete : HtmlResource
	{
		public string Term;
		public int Page;

		public override void Get()
		{
			Response.ContentType = "text/json";
			var baseCurrency = Manager.Query.BaseCurrency.GetBaseCurrency(Objects, FileID!.Value);
			var currencies = Manager.Model.Master.Currencies.All
				.ToDictionary(x => x.Key, x => x.Code);
			var bankAccounts = this.GetBankAccountsAfterUserPermissions()
				.Where(x => !x.Inactive)
				.OrderBy(x => x.Code)
				.ThenBy(x => x.Name)
				.ToArray();
			var cashAccounts = this.GetCashAccountsAfterUserPermissions()
				.Where(x => !x.Inactive)
				.OrderBy(x => x.Code)
				.ThenBy(x => x.Name)
				.ToArray();
			// An account with no own currency falls back to the base currency; with no base
			// currency, the option's currency is null.
			var options = bankAccounts.Select(x => new
			{
				id = x.Key.ToString(),
				text = (!string.IsNullOrWhiteSpace(x.Code) ? x.Code + " " : "") + x.Name,
				type = "bank",
				currency = baseCurrency == null ? null : currencies[x.Currency ?? baseCurrency.Value]
			}).ToList();
			// Cash options come after every bank option, because each list is sorted on its own.
			options.AddRange(cashAccounts.Select(x => new
			{
				id = x.Key.ToString(),
				text = (!string.IsNullOrWhiteSpace(x.Code) ? x.Code + " " : "") + x.Name,
				type = "cash",
				currency = baseCurrency == null ? null : currencies[x.Currency ?? baseCurrency.Value]
			}));
			
			if (!string.IsNullOrWhiteSpace(Term))
				options = options.Where(x => Normalization.Search(x.text, Term)).ToList();

			// Page is 1-based: page 2 skips the first 10 options.
			options = options
				.Skip((Page - 1) * 10)
				.ToList();
			// More is true whenever at least 10 options remain after skipping, so exactly 10 left
			// still reports more.
			WriteJson(new
			{
				more = options.Count < 10 ? false : true,
				options = options.Take(10).ToArray()
			});
		}
	}
}
