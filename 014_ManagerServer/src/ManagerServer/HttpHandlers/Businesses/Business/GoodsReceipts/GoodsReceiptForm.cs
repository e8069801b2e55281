namespace ManagerServer.HttpHandlers.Businesses.Business.GoodsReceipts
{
    /// <summary>A goods receipt: the items received from a supplier on a purchase order (the quantities to receive fill it).</summary>
    internal sealed class GoodsReceiptForm : NakedVueForm<Manager.Model.GoodsReceipt>
    {
    }
}
