using Manager;
using Manager.Model;
// The bank reconciliations are the model's bank reconciliation statements.
using BankReconciliation = Manager.Model.BankReconciliationStatement;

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
