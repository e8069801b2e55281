using System.Linq;
using ManagerServer.Extensions;
using Strings = ManagerServer.Globalization.Strings;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.InventoryValueMovement
{
    /// <summary>
    /// Each item's value on hand over the period: its opening value, the value that came in (bought, made), went out
    /// (the cost of what was sold, used, written off) or changed with no quantity moved (revalued), and its closing value.
    /// </summary>
    sealed class InventoryValueMovementView : Report<Manager.Model.InventoryValueMovement>
    {
        public override string Name => Strings.InventoryValueMovement;

        public override HttpFramework.HttpHandler ParentHandler => new InventoryValueMovementList { FileID = FileID };

        public override HttpFramework.HttpHandler EditHandler => new InventoryValueMovementForm { FileID = FileID, Key = Key, Referrer = ToReferrer() };

        public override ViewModel GetViewModel(Manager.Model.InventoryValueMovement report)
        {
            var m = new ViewModel { Subtitle = string.Format(Strings.For_the_period_from_XXX_to_XXX, report.From.ToLocalShortDisplayString(), report.To.ToLocalShortDisplayString()) };
            foreach (var name in new[] { Strings.Opening_balance, Strings.Purchases, Strings.Sales, Strings.Adjustments })
                m.Columns.Add(new Column { Name = name, Total = true, NumberStyle = NumberStyle.Currency });
            m.Columns.Add(new Column { Name = Strings.Closing_balance, Total = true, IsBold = true, NumberStyle = NumberStyle.Currency });
            var items = Objects.Get(FileID.Value).OfType<Manager.Model.InventoryItem>().ToDictionary(x => x.Key);
            var postings = Manager.Query.GeneralLedgerTransactions.GetAllGeneralLedgerTransactions(Objects, FileID.Value)
                .Where(x => x.Date <= report.To && items.ContainsKey(x.Account)).ToLookup(x => x.Account);
            foreach (var item in items.Values.OrderBy(x => x.ToString()).Where(x => postings.Contains(x.Key)))
            {
                var period = postings[item.Key].Where(x => x.Date >= report.From).ToArray();
                var row = new Row { Name = item.ToString() };
                foreach (var value in new[]
                {
                    postings[item.Key].Where(x => x.Date < report.From).Sum(x => x.BaseAmount),
                    period.Where(x => x.Qty > 0).Sum(x => x.BaseAmount),
                    period.Where(x => x.Qty < 0).Sum(x => x.BaseAmount),
                    period.Where(x => (x.Qty ?? 0) == 0).Sum(x => x.BaseAmount),
                    postings[item.Key].Sum(x => x.BaseAmount),
                })
                    row.Cells.Add(new Cell { Value = value });
                m.Rows.Add(row);
            }
            return m;
        }
    }
}
