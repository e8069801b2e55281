/*
 * A summary page view that adds nothing to its generic base view.
 */
namespace ManagerServer.HttpHandlers.Businesses.Business.Summary
{
	[ProtoBuf.ProtoContract]
	internal sealed class GeneralLedgerAccountView : BaseGeneralLedgerAccountView<GeneralLedgerAccountView>
	{
	}
}
