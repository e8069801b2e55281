namespace ManagerServer.HttpHandlers.Businesses.Business.CreditNotes
{
    /// <summary>The credit notes tab's list, built from its model.</summary>
    sealed class CreditNotes : NakedTable<Manager.Model.CreditNote>
    {
    }
}
