namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.CustomerPortals
{
    /// <summary>The settings' customer portals, built from its model.</summary>
    [NamespaceEntry]
    sealed class CustomerPortals : NakedTable<Manager.Model.CustomerPortal>
    {
    }

    sealed class CustomerPortalForm : NakedVueForm<Manager.Model.CustomerPortal>
    {
    }
}
