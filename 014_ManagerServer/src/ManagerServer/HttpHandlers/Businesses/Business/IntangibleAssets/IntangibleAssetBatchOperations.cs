/*
 * A protobuf-serializable BatchOperations specialisation for intangible assets that declares no
 * members, so all its behaviour comes from the base class.
 */
using Manager;
using Manager.Model;
using ManagerServer.Extensions;
using DotLiquid;
using Manager.Query;
using ManagerServer.Globalization;
using Manager.Query.GeneralLedger;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.IntangibleAssets
{
	[ProtoContract]
	internal sealed class IntangibleAssetBatchOperations : BatchOperations<Manager.Model.IntangibleAsset>
	{
	}
}
