using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.CreditNotes
{
    /// <summary>
    /// The form built from the model for credit notes (the ledger credits the customer's invoice named, else its account).
    /// </summary>
    internal sealed class CreditNoteForm : NakedVueForm<CreditNote>
    {
        protected override System.DateTime? GetTransactionDate(CreditNote o) => o.IssueDate;
    }
}
