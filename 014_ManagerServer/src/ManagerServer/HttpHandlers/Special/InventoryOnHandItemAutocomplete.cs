using Manager;
using Manager.Model;
using System.Linq;

namespace ManagerServer.HttpHandlers.Special
{
    /// <summary>
    /// JSON for the select2 pickers of items kept on hand (the manufacturing order's finished item and
    /// bill of materials): the active inventory items matching Term, ten a page (written in the form
    /// of <see cref="InventoryItemAutocomplete"/>).
    /// </summary>
    internal sealed class InventoryOnHandItemAutocomplete : HtmlResource
    {
        public string Term;
        public int Page;

        public override void Get()
        {
            Response.ContentType = "text/json";
            var query = Objects.Get(FileID.Value).OfType<InventoryItem>().Where(x => x.Inactive == false).OrderBy(x => x.Name).AsEnumerable();
            if (!string.IsNullOrWhiteSpace(Term))
                query = query.Where(x => x.ToString().Search(Term));
            query = query.Skip((Page - 1) * 10);
            WriteJson(new
            {
                more = query.Count() >= 10,
                items = query.Take(10).Select(x => new { key = x.Key.ToString(), text = x.ToString() }).ToArray()
            });
        }
    }
}
