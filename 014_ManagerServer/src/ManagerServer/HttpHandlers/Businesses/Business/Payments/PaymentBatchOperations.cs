/*
 * A protobuf-serializable BatchOperations specialisation for payments; it adds no members, so
 * everything comes from the base class.
 */
using Manager;
using Manager.Model;
using ManagerServer.Extensions;
using DotLiquid;
using ManagerServer.Globalization;
using Manager.Query;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.Payments
{
	[ProtoContract]
	internal sealed class PaymentBatchOperations : BatchOperations<Manager.Model.Payment>
	{
	}
}
