/*
 * Shows a one-column table with every Manager.Model.Object held in the business data for FileID.
 * Each row shows that object's ToString text under the Name heading.
 */
using System.Collections.Generic;
using System.Linq;
using Manager;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business;

internal sealed class Objects : Table
{
	protected override string GetTitle()
		=> "Objects";

	protected override Column[] GetColumns()
		=> new Column[] { new Column("name") { Name = Strings.Name } };

	protected override IEnumerable<Row> GetRows()
	{
		// If there are no objects, the list stays empty and the table has no rows.
		var rows = new List<Row>();
		foreach (var o in ApplicationData.Get(this.FileID).OfType<Manager.Model.Object>())
		
			rows.Add(new Row()
			{
				Cells = new Cell[] { new Cell() { Value = o.ToString()! } }
			});
		return rows;
	}
}
