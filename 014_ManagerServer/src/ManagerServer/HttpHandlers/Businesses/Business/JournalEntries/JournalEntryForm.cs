using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.JournalEntries
{
    /// <summary>
    /// The Vue form base class supplies all behaviour for journal entries.
    /// </summary>
    internal sealed class JournalEntryForm : NakedVueForm<JournalEntry>
    {
        protected override System.DateTime? GetTransactionDate(JournalEntry o) => o.Date;
    }
}
