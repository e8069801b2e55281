using Manager;
using Manager.Reports.Custom.Body;
using Manager.Reports.Custom.Schedules;
using Manager.Classes;
using ManagerServer.Extensions;
using Manager.Reports.Custom.UI;
using Manager.Reports.Payroll;
using Manager.Localization;
using Manager.Reports.Tax.PersonalIncomeTax;
using Manager.Reports.Costing;
using Manager.Reports.Tax.GST;
using Manager.Reports.Tax.WithholdingTax;
using Manager.Query;
using Manager.Query.Pays;
using Manager.Query.GeneralLedger;
using Manager.Models;
using Manager.Model.Payslip;
using Manager.Reports.Payslips;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.Payslips
{
	/// <summary>
	/// Payslips define no extra batch operations and rely entirely on the generic base class.
	/// </summary>
	[ProtoContract]
	internal sealed class PayslipBatchOperations : BatchOperations<Manager.Model.Payslip>
	{
	}
}
