/*
 * Payment rules table; batch operations are created for the same FileID as the table.
 */
namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.BankRules.Payments
{
	[NamespaceEntry]
	sealed class PaymentRules : NakedTable<PaymentRule>
	{
		protected override BatchOperations GetBatchOperations() => new PaymentRuleBatchOperations{FileID = FileID};
	}
}
