/*
 * Edit form for a theme, stored as a PrintTemplate: a name field plus an Ace code editor in liquid
 * mode for the template text.
 */
using HttpFramework.Html;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.Themes
{
	sealed class ThemeForm : Form<Manager.Model.PrintTemplate>
	{
		protected override string Text
		{
			get
			{
				return Strings.Theme;
			}
		}

		protected override void InnerGet()
		{
			using (Div("form-group"))
			{
				using (Label())
					Write(Strings.Name);
				InputText(null, "form-control input-sm", style: "width: 300px", name: "textInput: Name");
			}
			using (Div("form-group"))
			{
				using (Label())
					Write(Strings.Theme);
				using (Pre("editor", null, "width: 100%; height: 500px; font-family: Monaco,Menlo,'Ubuntu Mono',Consolas,source-code-pro,monospace"))
				{
				}
			}
			// ace.js has to load before the inline script below calls ace.edit.
			using (Script("resources/ace/ace.js"))
			{}
			// The editor starts with the view model's Template value and writes back only on blur,
			// so typed changes reach the model once the editor loses focus.
			using (Script())
            {
				Write("var editor = ace.edit('editor');");
				Write("editor.getSession().setUseWorker(false);");
				Write("editor.getSession().setMode('ace/mode/liquid');");
				Write("editor.setValue(viewModel.Template(), -1);");
				Write("editor.on('blur', function(e) { viewModel.Template(editor.getValue()); });");
			}
		}
	}
}
