using Manager.Model;
using ManagerServer.HttpHandlers.Businesses.Business.BankTransactions;

namespace ManagerServer.HttpHandlers.Businesses.Business.Receipts
{
    /// <summary>
    /// The receipt form the older pages name: the bank receipt form, given the account the money is received in as
    /// DebitAccount and the invoice it settles as SalesInvoice (the line is the invoice's customer's, as the bank receipt
    /// form's lines from a customer's invoices are).
    /// </summary>
    internal sealed class ReceiptForm : BankReceiptForm
    {
        public Guid? DebitAccount, SalesInvoice;

        protected override void PreGet(BankReceipt o)
        {
            // A cash receipt (the disbursements list names this form for each one) opens in its own form.
            if (Key != null && Objects.Get(FileID.Value).OfType<CashReceipt>().Any(x => x.Key == Key))
                Response.RedirectLocation = new CashTransactions.CashReceiptForm { FileID = FileID, Key = Key, Referrer = Referrer }.ToUrl();
            (BankAccount, Invoice) = (BankAccount ?? DebitAccount, Invoice ?? SalesInvoice);
            Account ??= Objects.Get(FileID.Value).OfType<SalesInvoice>().SingleOrDefault(x => x.Key == Invoice)?.To;
            base.PreGet(o);
        }
    }
}
