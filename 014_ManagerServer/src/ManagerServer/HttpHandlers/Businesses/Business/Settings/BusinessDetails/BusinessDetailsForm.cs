namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.BusinessDetails
{
    /// <summary>The business's details (one object a business, kept under its type's key), built from its model.</summary>
    [NamespaceEntry]
    sealed class BusinessDetailsForm : NakedVueForm<Manager.Model.BusinessDetails>
    {
    }
}
