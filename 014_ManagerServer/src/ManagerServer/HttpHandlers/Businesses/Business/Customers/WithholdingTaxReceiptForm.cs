using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Customers
{
    /// <summary>
    /// The form built from the model for the tax a customer withheld from a payment (it settles the invoice named, else the customer's account).
    /// </summary>
    internal sealed class WithholdingTaxReceiptForm : NakedVueForm<WithholdingTaxReceipt>
    {
        protected override System.DateTime? GetTransactionDate(WithholdingTaxReceipt o) => o.Date;
    }
}
