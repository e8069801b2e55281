namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.ReportTransformations
{
    /// <summary>The settings' report transformations (the published ones show in the reports index), built from its model.</summary>
    [NamespaceEntry]
    sealed class ReportTransformations : NakedTable<Manager.Model.ReportTransformation2>
    {
    }

    sealed class ReportTransformationForm : NakedVueForm<Manager.Model.ReportTransformation2>
    {
    }
}
