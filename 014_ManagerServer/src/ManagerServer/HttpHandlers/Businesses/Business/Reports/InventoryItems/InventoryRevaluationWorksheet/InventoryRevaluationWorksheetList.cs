using System;
using System.Linq;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.InventoryItems.InventoryRevaluationWorksheet
{
    /// <summary>The inventory revaluation worksheets, by date.</summary>
    internal sealed class InventoryRevaluationWorksheetList : NakedObjectsWithAutomaticRows<Manager.Model.InventoryRevaluationWorksheet>
    {
        protected override void OnGetNewButton() => Write(Strings.NewReport);

        [NakedObjects.Default, NakedObjects.Center, NakedObjects.MinWidth]
        public DateTime[] GetDate(Manager.Model.InventoryRevaluationWorksheet[] rows) => rows.Select(x => x.Date).ToArray();
    }

    /// <summary>The inventory revaluation worksheet's date.</summary>
    internal sealed class InventoryRevaluationWorksheetForm : NakedVueForm<Manager.Model.InventoryRevaluationWorksheet>
    {
    }

    /// <summary>The postings making an item's value on hand as at the worksheet's date.</summary>
    internal sealed class InventoryRevaluationWorksheetCurrentBalanceTransactions : TransactionViewer
    {
        public DateTime Date;
        public Guid InventoryItem;

        protected override bool ShowBaseAmount() => true;

        protected override System.Collections.Generic.IEnumerable<Manager.Query.Posting> GetTransactions() =>
            new Manager.Query.GeneralLedger.GeneralLedger(FileID).Where(x => x.Date <= Date && x.GeneralLedgerAccount.IsInventoryOnHand && x.InventoryItem?.Key == InventoryItem);
    }

    /// <summary>The latest costs the worksheet values an item's quantity on hand at (the part of one it takes).</summary>
    internal sealed class InventoryRevaluationWorksheetAmountTransactions : TransactionViewer
    {
        public DateTime Date;
        public Guid InventoryItem;

        protected override bool ShowBaseAmount() => true;

        protected override System.Collections.Generic.IEnumerable<Manager.Query.Posting> GetTransactions() =>
            InventoryRevaluationWorksheetView.GetInventoryOnHandTransactions(Manager.ApplicationData.Get(FileID), new Manager.Query.GeneralLedger.GeneralLedger(FileID).Where(x => x.Date <= Date).ToArray())
                .Where(x => x.InventoryItem.Key == InventoryItem);
    }
}
