using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.BillableTime
{
    /// <summary>
    /// The form built from the model for time spent for a customer, billable on a later sales invoice.
    /// </summary>
    internal sealed class BillableTimeEntryForm : NakedVueForm<BillableTimeEntry>
    {
        protected override System.DateTime? GetTransactionDate(BillableTimeEntry o) => o.Date;
    }
}
