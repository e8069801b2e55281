/*
 * Lists the business's extensions sorted by name, with a button that creates a new extension.
 * GetRows builds one row for each Extension in the file's ApplicationData, greys out inactive
 * ones, and gives every row an edit handler and a view handler. Both the new-extension button and
 * each row's Edit open ExtensionForm, which proceeds only for administrators.
 */
namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.Extensions
{
	[NamespaceEntry]
	sealed class Extensions : Table
	{
		protected override string GetTitle() => Globalization.Strings.Extensions;

		/// <summary>
		/// The New Extension button opens ExtensionForm with no Key, which makes it a create form.
		/// </summary>
		protected override TitleButton[] GetPrimaryButtons()
		{
			return new TitleButton[]
			{
				new()
				{
					Name			= Globalization.Strings.NewExtension,
					HttpHandler		= new ExtensionForm
										{
											FileID = FileID
										}
				}
			};
		}

		protected override Column[] GetColumns()
		{
			return new Column[]
			{
				new Column("name")
				{
					Name = Globalization.Strings.Name
				}
			};
		}

		protected override IEnumerable<Row> GetRows()
		{
			// The extensions are sorted by Name before the rows are built, so the row order is
			// alphabetical by name, not storage order.
			var extensions	= ApplicationData.Get(FileID).OfType<Extension>().OrderBy(x => x.Name).ToArray();

			Row[]				rows;

			rows = new Row[extensions.Length];

			for(int i = 0; i < rows.Length; i ++)
			{
				var extension	= extensions[i];
				// Each row takes Inactive straight from the extension, so inactive extensions are
				// still listed but flagged.
				var row = rows[i] = new() {Inactive = extension.Inactive};

				row.Edit	= new ExtensionForm
				{
					FileID		= FileID,
					Key			= extension.Key
				};

				// The view receives FileID as the UTF-8 bytes of the Guid in "N" format (32 hex
				// digits, no hyphens), whereas Edit receives FileID unchanged.
				row.View	= new ExtensionView
				{
					FileID		= System.Text.Encoding.UTF8.GetBytes(FileID.Value.ToString("N")),
					Key			= extension.Key
				};

				// The single cell matches the single name column defined in GetColumns.
				row.Cells =
				[
					new Cell
					{
						Value	= extension.Name
					}
				];
			}

			return rows;
		}
	}
}
