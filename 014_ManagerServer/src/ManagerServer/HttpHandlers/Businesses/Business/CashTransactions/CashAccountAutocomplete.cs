/*
 * Answers select2's JSON lookup with the active cash accounts the user may see, sorted by code
 * then name, filtered by the search term and paged ten at a time.
 */
namespace ManagerServer.HttpHandlers.Businesses.Business.CashTransactions
{
    using System.Linq;
    using System.Web;
    using ManagerServer.Extensions;
    using Manager;
    using Manager.Model;
    using Manager.Query;

    sealed class CashAccountAutocomplete
        : HtmlResource
    {
        public string Term;
        public int Page;

        public override void Get()
        {
            this.Response.ContentType = "text/json";

            var baseCurrency = Manager.Query.BaseCurrency.GetBaseCurrency(this.Objects, this.FileID.Value);
            var currencies = Manager.Model.Master.Currencies.All.ToDictionary(x => x.Key, x => x.Code);

            var results = this.GetCashAccountsAfterUserPermissions()
                .Where(x => !x.Inactive)
                .OrderBy(x => x.Code)
                .ThenBy(x => x.Name)
                .ToArray()
                .Select(x => new
                {
                    id = x.Key.ToString(),
                    text = (string.IsNullOrWhiteSpace(x.Code) ? null : x.Code + " ") + x.Name,
                    extraText = baseCurrency == null ? null : currencies[x.Currency ?? baseCurrency.Value],
                })
                .ToList();

            if (!string.IsNullOrWhiteSpace(this.Term))
                results = results.Where(x => Normalization.Search(x.text, this.Term)).ToList();

            // Page counts from 1, so page 3 skips 20 results. more is true whenever at least ten
            // results remain, including when exactly ten do.
            results = results.Skip((this.Page - 1) * 10).ToList();

            this.WriteJson(new
            {
                more = results.Count < 10 ? false : true,
                results = results.Take(10).ToArray(),
            });
        }
    }
}
