namespace ManagerServer.HttpHandlers.Businesses.Business.DebitNotes
{
    /// <summary>The debit notes tab's list, built from its model.</summary>
    sealed class DebitNotes : NakedTable<Manager.Model.DebitNote>
    {
    }
}
