namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.ControlAccounts
{
    /// <summary>The settings' control accounts: those of each kind, by the forms of this namespace.</summary>
    [NamespaceEntry]
    sealed class ControlAccounts : NakedForms
    {
        protected override string GetTitle() => Globalization.Strings.ControlAccounts;
    }
}
