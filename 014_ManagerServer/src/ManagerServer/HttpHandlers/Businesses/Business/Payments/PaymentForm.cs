using System;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Payments
{
    /// <summary>
    /// The Vue form base class supplies all behaviour for payments; BankAccount presets a new one.
    /// </summary>
    internal sealed class PaymentForm : NakedVueForm<BankPayment>
    {
        public Guid? BankAccount;

        protected override void BeforeCreateOrUpdate(BankPayment o) => TransactionLine.KeyDisbursements(o.Lines, Objects.Get(FileID.Value).OfType<BankPayment>().SingleOrDefault(x => x.Key == o.Key)?.Lines);
    }
}
