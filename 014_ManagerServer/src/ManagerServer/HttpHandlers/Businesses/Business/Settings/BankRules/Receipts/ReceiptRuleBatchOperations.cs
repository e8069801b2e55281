/*
 * Batch operations for receipt rules, with all behaviour inherited from the generic
 * BatchOperations.
 */
namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.BankRules.Receipts
{
	sealed class ReceiptRuleBatchOperations : BatchOperations<ReceiptRule>;
}
