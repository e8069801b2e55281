namespace ManagerServer.HttpHandlers.Businesses.Business.GoodsReceipts
{
    /// <summary>The goods receipts tab's list, built from its model.</summary>
    sealed class GoodsReceipts : NakedTable<Manager.Model.GoodsReceipt>
    {
    }
}
