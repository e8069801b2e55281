/*
 * Four sealed form classes with no members of their own, each binding the generic NakedVueForm
 * base to one model type, so all their behaviour comes from that base and its type argument.
 */
namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.ReportingCategories
{
    internal sealed class PayslipContributionItemReportingCategoryForm : NakedVueForm<Manager.Model.PayslipContributionItemReportingCategory>
    {
    }

    internal sealed class PayslipDeductionItemReportingCategoryForm : NakedVueForm<Manager.Model.PayslipDeductionItemReportingCategory>
    {
    }

    internal sealed class PayslipEarningsItemReportingCategoryForm : NakedVueForm<Manager.Model.PayslipEarningsItemReportingCategory>
    {
    }

    internal sealed class ReportTransformationLabelForm : NakedVueForm<Manager.Model.ReportTransformationLabel>
    {
    }
}
