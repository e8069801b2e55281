using Manager.Model;
using ManagerServer.HttpHandlers.Businesses.Business.BankTransactions;

namespace ManagerServer.HttpHandlers.Businesses.Business.Payments
{
    /// <summary>
    /// The payment form the older pages name: the bank payment form, given the account the money is paid from as
    /// CreditAccount and the invoice it settles as PurchaseInvoice (the line is the invoice's supplier's).
    /// </summary>
    internal sealed class PaymentForm : BankPaymentForm
    {
        public Guid? CreditAccount, PurchaseInvoice;

        protected override void PreGet(BankPayment o)
        {
            // A cash payment (the disbursements list names this form for each one) opens in its own form.
            if (Key != null && Objects.Get(FileID.Value).OfType<CashPayment>().Any(x => x.Key == Key))
                Response.RedirectLocation = new CashTransactions.CashPaymentForm { FileID = FileID, Key = Key, Referrer = Referrer }.ToUrl();
            (BankAccount, Invoice) = (BankAccount ?? CreditAccount, Invoice ?? PurchaseInvoice);
            Account ??= Objects.Get(FileID.Value).OfType<PurchaseInvoice>().SingleOrDefault(x => x.Key == Invoice)?.From;
            base.PreGet(o);
        }
    }
}
