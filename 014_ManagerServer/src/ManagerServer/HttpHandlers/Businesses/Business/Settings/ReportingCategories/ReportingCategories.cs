namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.ReportingCategories
{
    /// <summary>The settings' reporting categories: those of each kind, by the forms of this namespace.</summary>
    [NamespaceEntry]
    sealed class ReportingCategories : NakedForms
    {
        protected override string GetTitle() => Globalization.Strings.ReportingCategories;
    }
}
