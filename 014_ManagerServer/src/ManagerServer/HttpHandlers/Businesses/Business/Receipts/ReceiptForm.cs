using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Receipts
{
    /// <summary>
    /// The Vue form base class supplies all behaviour for receipts.
    /// </summary>
    internal sealed class ReceiptForm : NakedVueForm<BankReceipt>
    {
    }
}
