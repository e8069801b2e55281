/*
 * Lists the business's themes, stored as PrintTemplate objects, sorted by name. Each row's view
 * opens a ThemeView preview that uses that theme, and its edit link opens ThemeForm. The New
 * button also opens ThemeForm.
 */
using System.Collections.Generic;
using System.Linq;
using HttpFramework.Html;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.Themes
{
	[NamespaceEntry]
	sealed class Themes : Table
	{
		protected override string GetTitle()
		{
			return Strings.Themes;
		}

		protected override TitleButton[] GetPrimaryButtons()
		{
			var referrer = this.ToReferrer();
			return new[] { new TitleButton { Name = Strings.NewTheme, HttpHandler = new ThemeForm { FileID = FileID, Referrer = referrer } } };
		}

		protected override Column[] GetColumns()
		{
			return new Column[]
			{
				new Column { Name = Strings.Name }
			};
		}

		protected override IEnumerable<Row> GetRows()
		{
			// One referrer back to this list is built once and shared by every row's edit form.
			var referrer = this.ToReferrer();

			var objects = Objects.Get(FileID.Value).OfType<Manager.Model.PrintTemplate>().OrderBy(x => x.Name).ToArray();
			var rows = new Row[objects.Length];

			for (int i = 0; i < rows.Length; i++)
			{
				var o = objects[i];
				// The view passes the theme's key as both Key and Template, so the preview renders
				// its sample data with this theme.
				rows[i] = new Row { Edit = new ThemeForm { FileID = FileID, Key = o.Key, Referrer = referrer }, View = new ThemeView { FileID = FileID, Key = o.Key, Template = o.Key }, Cells = new[] { new Cell { Value = o.Name } } };
			}
			return rows;
		}
	}
}
