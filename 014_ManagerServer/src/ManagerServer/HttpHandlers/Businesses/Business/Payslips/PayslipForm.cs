using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Payslips
{
    /// <summary>
    /// The form built from the model for payslips (the ledger posts the earnings, deductions and contributions, and what the employee is owed).
    /// </summary>
    internal sealed class PayslipForm : NakedVueForm<Payslip>
    {
        protected override System.DateTime? GetTransactionDate(Payslip o) => o.Date;
    }
}
