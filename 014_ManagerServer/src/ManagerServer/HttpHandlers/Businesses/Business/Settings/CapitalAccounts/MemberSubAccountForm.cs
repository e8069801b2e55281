/*
 * Body of the subaccount edit form: one labelled text input whose "value: Name" binding ties it to
 * the CapitalSubaccount's Name, with Text supplying the form's title.
 */
using HttpFramework.Html;
using Manager.Model;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.CapitalAccounts
{
	internal sealed class MemberSubAccountForm : Form<CapitalSubaccount>
	{
		protected override string Text { get { return Strings.SubAccount; } }

		protected override void InnerGet()
		{
			using (Div(cssClass: "form-group"))
			{
				using(Label())
					Write(Strings.Name);
				InputText(cssClass: "form-control input-sm", style: "width: 400px", bind: "value: Name");
			}
		}
	}
}
