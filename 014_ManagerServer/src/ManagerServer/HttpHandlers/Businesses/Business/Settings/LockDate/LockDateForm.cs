namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.LockDate
{
    /// <summary>The business's lock date (one object a business, kept under its type's key), built from its model.</summary>
    [NamespaceEntry]
    sealed class LockDateForm : NakedVueForm<Manager.Model.LockDate>
    {
    }
}
