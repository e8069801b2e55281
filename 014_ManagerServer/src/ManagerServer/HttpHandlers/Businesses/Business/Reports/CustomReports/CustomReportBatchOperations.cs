using Manager;
using Manager.Model;
using Manager.Reports.Custom;
using Manager.Reports.Custom.SourceDocuments.Components.Cells;
using Manager.Reports.Custom.Transactions;
using Manager.Reports.Receivables;
using Manager.Reports.Payables;
using DotLiquid;
using man = Manager;
using ManagerServer.Extensions;
using Manager.Reports.Analysis;
using Manager.Query.GeneralLedger;
using Manager.Reports.GeneralLedger;
using ManagerServer.Globalization;
using Manager.Model.Payslip;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.CustomReports
{
	/// <summary>
	/// Custom reports have no extra batch actions; what is offered comes from the base class.
	/// </summary>
	[ProtoContract]
	internal sealed class CustomReportBatchOperations : BatchOperations<Manager.Model.CustomReport>
	{
	}
}
