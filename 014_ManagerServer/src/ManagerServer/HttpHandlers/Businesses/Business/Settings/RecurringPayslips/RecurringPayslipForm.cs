using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.RecurringPayslips
{
    /// <summary>
    /// The form built from the model for recurring payslips.
    /// </summary>
    internal sealed class RecurringPayslipForm : NakedVueForm<RecurringPayslip>
    {
    }
}
