namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.Divisions
{
    /// <summary>The settings' divisions, built from its model.</summary>
    [NamespaceEntry]
    sealed class Divisions : NakedTable<Manager.Model.Division>
    {
    }

    sealed class DivisionForm : NakedVueForm<Manager.Model.Division>
    {
    }
}
