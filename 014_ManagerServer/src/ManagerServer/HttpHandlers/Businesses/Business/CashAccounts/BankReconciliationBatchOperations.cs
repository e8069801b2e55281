using Manager;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.CashAccounts
{
    /// <summary>
    /// All behaviour comes from BatchOperations; this only fixes the record type to
    /// BankReconciliation.
    /// </summary>
    sealed class BankReconciliationBatchOperations : BatchOperations<BankReconciliation>
    {
    }
}
