namespace ManagerServer.HttpHandlers.Businesses.Business.InvestmentRevaluations;

/// <summary>An investment revaluation: the gains on the investments sold to book (the revaluation worksheet fills it).</summary>
internal sealed class InvestmentRevaluationForm : NakedVueForm<Manager.Model.InvestmentRevaluation>
{
    protected override System.DateTime? GetTransactionDate(Manager.Model.InvestmentRevaluation o) => o.Date;
}
