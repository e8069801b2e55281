namespace ManagerServer.HttpHandlers.Businesses.Business.BillableTime
{
    /// <summary>The billable time tab's list, built from its model.</summary>
    sealed class BillableTimeEntries : NakedTable<Manager.Model.BillableTimeEntry>
    {
    }
}
