using Manager;
using Manager.Reports.Custom.Body;
using Manager.Reports.Custom.Schedules;
using Manager.Reports.Custom.Transactions;
using Manager.Model;
using Manager.Reports.Custom.UI;
using ManagerServer.Extensions;
using DotLiquid;
using Manager.Query;
using Manager.Localization;
using ManagerServer.Globalization;
using Manager.Information;
using Manager.Reports.Custom.Spreadsheets;
using ManagerServer.HttpHandlers.Businesses.Business.IntangibleAssets.IntangibleAssets;
using Manager.Reports.Income;
using Manager.Query.GeneralLedger;
using Manager.Reports.Spreadsheets;
using Manager.Reports.BasTax;
using Manager.Reports.IntangibleAssets;
using Manager.Query.Depreciations;
using Manager.Query.General;
using Manager.Accounting;
using Manager.Expansion;
using ManagerServer.HttpHandlers.Businesses.Business.Reports.IntangibleAssets.IntangibleAssetSchedule;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.IntangibleAssets
{
	/// <summary>
	/// Intangible assets declare no batch behaviour of their own; the base class for this model
	/// type supplies all of it.
	/// </summary>
	[ProtoContract]
	internal sealed class IntangibleAssetBatchOperations : BatchOperations<Manager.Model.IntangibleAsset>
	{
	}
}
