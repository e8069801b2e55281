/*
 * Answers a GET with one JSON page of active customers that are not form defaults, sorted by name,
 * for an autocomplete list. FilterBy, when given, keeps only customers whose control account,
 * resolved against the trade control accounts, equals it; Term then matches against the display
 * text. Pages hold ten items, and Page counts from 1.
 */
using ManagerServer.Extensions;
using Manager;
using Manager.Model;
using Manager.Query;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace ManagerServer.HttpHandlers.Special
{
    internal sealed partial class CustomerAutocomplete : HtmlResource
    {
        public string Term;
        public int Page;
        public System.Guid? FilterBy;
        public override void Get()
        {
            Response.ContentType = "text/json";

            System.Guid? baseCurrency = Objects.GetBaseCurrency(FileID.Value);

            var currencies = Manager.Model.Master.Currencies.All.ToDictionary(x => x.Key, x => x.Code);
            var customers = Objects.Get(FileID.Value).OfType<Customer>().Where(o => !o.IsFormDefault()).Where(x => x.Inactive == false).OrderBy(x => x.Name).ToArray();
            // Keys of every trade control account, which GetControlAccount uses to resolve each
            // customer's account before comparing it with FilterBy.
            var controlAccounts = new System.Collections.Generic.HashSet<System.Guid>(Objects.Get(FileID.Value).OfType<BalanceSheetAccount>().Where(x => x.ControlAccount == true && x.ControlAccountType == Manager.Model.Enums.ControlAccountType.Trade).Select(x => x.Key));
            if (FilterBy != null)
                customers = customers.Where(x => x.GetControlAccount(controlAccounts) == FilterBy).ToArray();

            var query = customers.Select(x => new
            {
                key = x.Key.ToString(),
                text = (string.IsNullOrWhiteSpace(x.Code) ? null : x.Code + " ") + x.Name,
                subtext = baseCurrency != null ? currencies[x.Currency ?? baseCurrency.Value] : null
            });

            if (!string.IsNullOrWhiteSpace(Term))
                query = query.Where(x => x.text.Search(Term));

            // Page 1 skips 0 and Page 3 skips 20; a Page of 0 or less gives a negative count,
            // which Skip treats as zero.
            query = query.Skip((Page - 1) * 10);

            // more is true when ten or more matches remain from this page on; the lazy query runs
            // once for Count and again for Take.
            WriteJson(new { more = query.Count() >= 10, items = query.Take(10).ToArray() });
        }
    }
}
