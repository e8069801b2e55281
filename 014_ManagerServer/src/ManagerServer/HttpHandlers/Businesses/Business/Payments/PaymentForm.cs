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
    }
}
