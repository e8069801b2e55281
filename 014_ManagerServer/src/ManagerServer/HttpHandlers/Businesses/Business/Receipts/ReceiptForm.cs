using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Receipts
{
    /// <summary>
    /// The Vue form base class supplies all behaviour for receipts.
    /// </summary>
    internal sealed class ReceiptForm : NakedVueForm<BankReceipt>
    {
        protected override void BeforeCreateOrUpdate(BankReceipt o) => TransactionLine.KeyDisbursements(o.Lines, Objects.Get(FileID.Value).OfType<BankReceipt>().SingleOrDefault(x => x.Key == o.Key)?.Lines);
    }
}
