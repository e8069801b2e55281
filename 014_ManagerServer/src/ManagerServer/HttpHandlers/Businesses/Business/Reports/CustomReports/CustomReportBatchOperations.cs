/*
 * A protobuf-serializable BatchOperations specialisation for custom reports that declares no
 * members, so all its behaviour comes from the base class.
 */
using Manager;
using Manager.Model;
using DotLiquid;
using man = Manager;
using ManagerServer.Extensions;
using Manager.Query.GeneralLedger;
using ManagerServer.Globalization;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.CustomReports
{
	[ProtoContract]
	internal sealed class CustomReportBatchOperations : BatchOperations<Manager.Model.CustomReport>
	{
	}
}
