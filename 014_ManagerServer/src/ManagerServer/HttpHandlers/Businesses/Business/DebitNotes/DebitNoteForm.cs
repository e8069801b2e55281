using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.DebitNotes
{
    /// <summary>
    /// The form built from the model for debit notes (the ledger debits the supplier's invoice named, else its account).
    /// </summary>
    internal sealed class DebitNoteForm : NakedVueForm<DebitNote>
    {
        protected override System.DateTime? GetTransactionDate(DebitNote o) => o.IssueDate;
    }
}
