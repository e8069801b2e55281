/*
 * Renders a card telling the user that the business named by FileID needs an upgrade, with a link
 * back to the businesses list.
 */
using System.Threading.Tasks;
using HttpFramework;
using Manager;
using ManagerServer.Globalization;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses
{
	[ProtoContract]
	internal sealed class NewVersionRequired : Template
	{
		[ProtoMember(1)]
		public string FileID;
		
		protected override void InnerGet()
		{
			// The outer div draws the bordered card, and the inner div stacks its children
			// vertically with spacing.
			using (Div(null, null, null, null, null, null, "bg-white border border-neutral-300 shadow p-16 mx-auto max-w-prose"))
			using (Div(null, null, null, null, null, null, "flex flex-col space-y-8"))
			{
				using (Div(null, null, null, null, null, null, "text-3xl font-bold")) Write(FileID);
				Hr();
				using (Div()) Write(Strings.Upgrade_necessary);
				using (Div())
				using (DefaultLink(new Businesses().ToUrl())) Write(Strings.Back);
			}
		}
	}
}
