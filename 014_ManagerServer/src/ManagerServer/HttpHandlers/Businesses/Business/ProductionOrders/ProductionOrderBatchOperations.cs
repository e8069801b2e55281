/*
 * A protobuf-serializable BatchOperations specialisation for production orders that declares no
 * members and inherits all behaviour from its base.
 */
using Manager;
using Manager.Model;
using ManagerServer.Extensions;
using DotLiquid;
using Manager.Query;
using ManagerServer.Globalization;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.ProductionOrders
{
	[ProtoContract]
	internal sealed class ProductionOrderBatchOperations : BatchOperations<Manager.Model.ProductionOrder>
	{
	}
}
