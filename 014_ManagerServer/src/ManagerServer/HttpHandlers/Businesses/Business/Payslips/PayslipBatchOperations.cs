/*
 * A protobuf-serializable BatchOperations specialisation for payslips with no members of its own
 * beyond the base.
 */
using Manager;
using ManagerServer.Extensions;
using Manager.Query;
using Manager.Query.GeneralLedger;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.Payslips
{
	[ProtoContract]
	internal sealed class PayslipBatchOperations : BatchOperations<Manager.Model.Payslip>
	{
	}
}
