/*
 * A protobuf-serializable BatchOperations specialisation for receipts, adding no members to the
 * base class.
 */
using Manager;
using Manager.Model;
using DotLiquid;
using ManagerServer.Extensions;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.Receipts
{
	[ProtoContract]
	internal sealed class ReceiptBatchOperations : BatchOperations<Manager.Model.Receipt>
	{
	}
}
