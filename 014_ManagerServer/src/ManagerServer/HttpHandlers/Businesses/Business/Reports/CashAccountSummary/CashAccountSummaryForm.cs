/*
 * Binds the generic NakedVueForm base to the CashAccountSummary model and adds no members.
 */
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.CashAccountSummary
{
    sealed class CashAccountSummaryForm : NakedVueForm<Manager.Model.CashAccountSummary> { }
}
