/*
 * A protobuf-serializable BatchOperations specialisation for inter-account transfers that declares
 * no members and inherits all behaviour from its base.
 */
using Manager;
using Manager.Model;
using ManagerServer.Extensions;
using DotLiquid;
using ManagerServer.Globalization;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.InterAccountTransfers
{
	[ProtoContract]
	internal sealed class InterAccountTransferBatchOperations : BatchOperations<Manager.Model.InterAccountTransfer>
	{
	}
}
