using Manager;
using Manager.Reports.Custom;
using Manager.Reports.Custom.Transactions;
using Manager.Model;
using Manager.Reports.Custom.UI;
using ManagerServer.Extensions;
using DotLiquid;
using ManagerServer.HttpHandlers.Businesses.Business.Payables.Suppliers;
using Manager.Reports.Spreadsheets;
using Manager.Reports.Custom.SourceDocuments.Components.Cells;
using Manager.Localization;
using ManagerServer.Globalization;
using Manager.Query;
using Manager.System;
using Manager.Information;
using Manager.Reports.Custom.Spreadsheets;
using Manager.Reports.Payables.Remittances;
using Manager.Reports.Payments;
using Manager.Reports.Payables;
using Manager.Reports.Billing;
using Manager.Reports.Receivables;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.Payments
{
	/// <summary>
	/// Payments add nothing over the generic batch operations; any batch behaviour comes from the
	/// base class.
	/// </summary>
	[ProtoContract]
	internal sealed class PaymentBatchOperations : BatchOperations<Manager.Model.Payment>
	{
	}
}
