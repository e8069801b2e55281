namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.EmailSettings
{
    /// <summary>The business's email settings (one object a business, kept under its type's key), built from its model.</summary>
    [NamespaceEntry]
    sealed class EmailSettingsForm : NakedVueForm<Manager.Model.EmailSettings>
    {
    }
}
