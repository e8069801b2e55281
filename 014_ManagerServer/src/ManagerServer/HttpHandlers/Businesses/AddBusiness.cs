/*
 * Renders one card with an "Add Business" heading, a horizontal rule and two links side by side,
 * one to the create-new-business page and one to the import-business page.
 */
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses;

internal sealed class AddBusiness : Template
{
	protected override void InnerGet()
	{
		using (base.Div(null, null, null, null, null, null, "bg-white border border-neutral-300 shadow p-16 mx-auto max-w-prose", null, null))
		{
			using (base.Div(null, null, null, null, null, null, "flex flex-col space-y-8", null, null))
			{
				using (base.Div(null, null, null, null, null, null, "text-3xl font-bold", null, null))
					this.Write(Strings.Add_Business);
				this.Hr();
				using (base.Div(null, null, null, null, null, null, "flex space-x-4 rtl:space-x-reverse items-center", null, null))
				{
					// Both link targets come from calling ToUrl on newly constructed handlers with
					// no properties set.
					using (base.PrimaryLink(new CreateNewBusiness().ToUrl()))
						this.Write(Strings.CreateNewBusiness);
					using (base.SuccessLink(new ImportBusiness().ToUrl()))
						this.Write(Strings.ImportBusiness);
				}
			}
		}
	}
}
