namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.ReportTransformationReports
{
    /// <summary>The reports made with one report transformation (the reports index links the published ones): the tree
    /// holds no report of one, so the page shows its name alone.</summary>
    sealed class ReportTransformationReportList : BusinessTemplate
    {
        public System.Guid ReportTransformation;

        internal override string GetTitle() => Objects.Get(BusinessKey).SingleOrDefault<Manager.Model.ReportTransformation2>(ReportTransformation)?.Name ?? Globalization.Strings.ReportTransformations;
    }
}
