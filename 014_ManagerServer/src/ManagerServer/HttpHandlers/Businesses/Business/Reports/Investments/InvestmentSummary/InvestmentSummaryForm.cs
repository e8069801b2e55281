namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.Investments.InvestmentSummary;

/// <summary>The investment summary's settings: its date, the market price of each investment, its footer.</summary>
internal sealed class InvestmentSummaryForm : NakedVueForm<Manager.Model.InvestmentSummary>
{
}
