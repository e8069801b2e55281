/*
 * Settings form for the DynamicRollingRecalculations model. It counts as empty only when both
 * ForeignCurrencies and Investments are off.
 */
using Manager;
using ManagerServer.Attributes;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.ObsoleteFeatures.DynamicRollingRecalculations
{
	[ProtoBuf.ProtoContract, NamespaceEntry]
	internal sealed class DynamicRollingRecalculationsForm : NakedVueForm<Manager.Model.DynamicRollingRecalculations>
	{
		internal override bool IsEmpty(ManagerServer.Extensions.TabsExtensions.Item[] tabs)
		{
			var model = ApplicationData.Get(FileID).Single<Manager.Model.DynamicRollingRecalculations>();
			// If either flag is set, the form holds a setting, so it is reported as not empty.
			if (model.ForeignCurrencies) return false;
			if (model.Investments) return false;
			return true;
		}
	}
}
