using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.ExpenseClaims
{
    /// <summary>
    /// The Vue form base class supplies all behaviour for expense claims (the disbursements list links it).
    /// </summary>
    internal sealed class ExpenseClaimForm : NakedVueForm<ExpenseClaim>
    {
        protected override System.DateTime? GetTransactionDate(ExpenseClaim o) => o.Date;
        protected override void BeforeCreateOrUpdate(ExpenseClaim o) => TransactionLine.KeyDisbursements(o.Lines, Objects.Get(FileID.Value).OfType<ExpenseClaim>().SingleOrDefault(x => x.Key == o.Key)?.Lines);
    }
}
