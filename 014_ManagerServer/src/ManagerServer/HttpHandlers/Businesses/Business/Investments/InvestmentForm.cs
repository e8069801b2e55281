namespace ManagerServer.HttpHandlers.Businesses.Business.Investments;

/// <summary>An investment held, which payments' and receipts' lines buy and sell (their account) in units (their quantity).</summary>
internal sealed class InvestmentForm : NakedVueForm<Manager.Model.Investment>
{
}
