using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.EmailTemplates
{
	/// <summary>
	/// Form for one email template's subject and body, keyed by the template's fixed key rather
	/// than by a stored record.
	/// </summary>
	internal sealed class EmailTemplateForm : Form<Manager.Model.EmailTemplate>
	{
		/// <summary>Gets the heading.</summary>
		protected override string Text
		{
			get { return Strings.EmailTemplate; }
		}

		/// <summary>Helper for the inner content of the <see cref="M:ManagerServer.HttpHandlers.HtmlResource.Get"/>
		/// method.</summary>
		protected override void InnerGet()
		{
			using (this.Div(cssClass: "form-group"))
			{
				this.Label(cssClass: "control-label").Write(Strings.Subject);
				// Bound through the "value: Subject" data binding, so the binding names must match
				// the model's property names.
				this.InputText(
					cssClass: "form-control input-sm",
					style: "width: 600px",
					dataBind: "value: Subject");
			}

			using (this.Div(cssClass: "form-group"))
			{
				this.Label(cssClass: "control-label").Write(Strings.Message_body);
				this.Textarea(
					cssClass: "form-control input-sm",
					style: "width: 600px; height: 120px",
					spellCheck: true,
					dataBind: "value: Body");
			}
		}

		/// <summary>Gets a value indicating whether the form can only edit existing records and not create new ones.
		/// </summary>
		protected override bool IsUpdateOnly
		{
			get { return true; }
		}
	}
}
