/*
 * Returns one JSON page of active inventory items that are not form defaults, ordered by name, for
 * an autocomplete list. FilterBy, when set, keeps items whose control account, resolved against
 * the inventory control accounts, matches it; Term is matched against each item's ToString. Each
 * result carries key, text, description and tax code, all as strings.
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
    internal sealed partial class InventoryItemAutocomplete : HtmlResource
    {
        public string Term;
        public int Page;                 
        public System.Guid? FilterBy;
        public override void Get()
        {
            Response.ContentType = "text/json";
            
            // Keys of the inventory-type control accounts, used only by the FilterBy comparison
            // below.
            var controlAccounts = new System.Collections.Generic.HashSet<System.Guid>(Objects.Get(FileID.Value).OfType<BalanceSheetAccount>().Where(x => x.ControlAccount == true && x.ControlAccountType == Manager.Model.Enums.ControlAccountType.Inventory).Select(x => x.Key));

     var items = Objects.Get(FileID.Value).OfType<InventoryItem>().Where(o => !o.IsFormDefault()).Where(x => x.Inactive == false).OrderBy(x => x.Name).ToArray();
            if (FilterBy != null)
                items = items.Where(x => x.GetControlAccount(controlAccounts) == FilterBy.Value).ToArray();

            var query = items.AsEnumerable();

            // Search runs on ToString, the same text sent as each item's text, so what is typed is
            // matched against what is shown.
            if (!string.IsNullOrWhiteSpace(Term))
                query = query.Where(x => x.ToString().Search(Term));

            // Ten per page, Page counting from 1: Page 2 skips the first ten matches.
            query = query.Skip((Page - 1) * 10);

            WriteJson(new
            {
                more = query.Count() >= 10,
                items = query.Take(10).Select(x => new { key = x.Key.ToString(), text = x.ToString(), description = x.Description ?? "", taxCode = x.TaxCode.HasValue ? x.TaxCode.Value.ToString() : "" }).ToArray() // Must use ToString for Javascript interop
            });
        }
    }
}
