/*
 * Batch operations for payment rules, with all behaviour inherited from the generic
 * BatchOperations.
 */
namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.BankRules.Payments
{
	sealed class PaymentRuleBatchOperations : BatchOperations<PaymentRule>;
}
