/*
 * Receipt rules table; batch operations are created for the same FileID as the table.
 */
namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.BankRules.Receipts
{
	[NamespaceEntry]
	sealed class ReceiptRules : NakedTable<ReceiptRule>
	{
		protected override BatchOperations GetBatchOperations() => new ReceiptRuleBatchOperations{FileID = FileID};
	}
}
