using Manager;
using Manager.Model;
using Manager.Reports.Custom;
using Manager.Reports.Custom.UI;
using Manager.Reports.Custom.SourceDocuments.Components.Cells;
using Manager.Reports.Custom.Transactions;
using ManagerServer.Extensions;
using DotLiquid;
using Manager.Reports.Spreadsheets;
using Manager.Query;
using Manager.Localization;
using ManagerServer.HttpHandlers.Businesses.Business.Purchases.PurchaseOrders;
using ManagerServer.Globalization;
using Manager.Models;
using Manager.Reports.Manufacturing;
using Manager.Reports.Payables;
using Manager.Reports.Purchases;
using Manager.Reports.Inventories;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.ProductionOrders
{
	/// <summary>
	/// Production orders add no batch actions; all behaviour is inherited from the generic base
	/// class for this model.
	/// </summary>
	[ProtoContract]
	internal sealed class ProductionOrderBatchOperations : BatchOperations<Manager.Model.ProductionOrder>
	{
	}
}
