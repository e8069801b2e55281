using Manager;
using Manager.Model;
using Manager.Reports.Custom;
using Manager.Reports.Custom.SourceDocuments.Components.Cells;
using Manager.Reports.Custom.Transactions;
using DotLiquid;
using ManagerServer.Extensions;
using Manager.Reports.Sales;
using Manager.Reports.Payments;
using Manager.Reports.Receivables;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.Receipts
{
	/// <summary>
	/// Receipts add no batch behaviour of their own beyond what the generic base class provides.
	/// </summary>
	[ProtoContract]
	internal sealed class ReceiptBatchOperations : BatchOperations<Manager.Model.Receipt>
	{
	}
}
