/*
 * Serves the bank-account picker's JSON feed: it lists the active bank accounts the user's
 * permissions allow, sorted by code then name, optionally filters them by the search term, and
 * returns one page of ten. Each result carries the account key as id, a display text, and a
 * currency-code footnote.
 */
using System.Linq;
using HttpFramework;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankTransactions
{
    internal sealed class BankAccountAutocomplete : HtmlResource
    {
        public string Term;
        public int Page;

        public override void Get()
        {
            Response.ContentType = "text/json";
            var baseCurrency = Manager.Query.BaseCurrency.GetBaseCurrency(Objects, FileID.Value);
            var currencies = Manager.Model.Master.Currencies.All.ToDictionary(x => x.Key, x => x.Code);

            var accounts = this.GetBankAccountsAfterUserPermissions().Where(x => 
                !x.Inactive).OrderBy(x => x.Code).ThenBy(x => x.Name).ToArray().
                Select(x =>
                {
                    var text = (string.IsNullOrWhiteSpace(x.Code) ? string.Empty : x.Code + " ") + x.Name;
                    // The footnote is left null when no base currency is set. Otherwise it shows
                    // the account's own currency code, or the base currency's code when the
                    // account has none.
                    var footnote = baseCurrency == null ? null : currencies[x.Currency ?? baseCurrency.Value];
                    return new
                    {
                        id = x.Key.ToString(),
                        text = text,
                        footnote = footnote
                    };
                }).ToList();

            if (!string.IsNullOrWhiteSpace(Term))
                accounts = accounts.Where(x => Normalization.Search(x.text, Term)).ToList();

            // Pages are 1-based. For example, with Page 2 and 25 matches, the first 10 are skipped
            // and 15 remain, so results hold items 11–20 and more is true. Exactly ten remaining
            // also sets more.
            accounts = accounts.Skip((Page - 1) * 10).ToList();
            WriteJson(new { more = accounts.Count >= 10, results = accounts.Take(10).ToArray() });
        }
    }
}
