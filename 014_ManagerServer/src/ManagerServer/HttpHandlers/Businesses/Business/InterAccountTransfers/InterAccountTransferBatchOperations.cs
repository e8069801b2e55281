using Manager;
using Manager.Reports.Custom;
using Manager.Reports.Custom.Transactions;
using Manager.Model;
using Manager.Reports.Custom.UI;
using ManagerServer.Extensions;
using DotLiquid;
using ManagerServer.HttpHandlers.Businesses.Business.DepositAccounts.DepositAccounts;
using Manager.Reports.Ledgers;
using ManagerServer.Globalization;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.InterAccountTransfers
{
	/// <summary>
	/// Inter-account transfers rely on the base class for all batch behaviour.
	/// </summary>
	[ProtoContract]
	internal sealed class InterAccountTransferBatchOperations : BatchOperations<Manager.Model.InterAccountTransfer>
	{
	}
}
