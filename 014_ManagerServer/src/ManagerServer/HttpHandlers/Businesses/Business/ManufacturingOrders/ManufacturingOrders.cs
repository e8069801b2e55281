/*
 * Lists the file's manufacturing orders, newest date first, in a table with Date and Description
 * columns. Each row links to the order's edit form and to its read-only view. The primary button
 * opens a blank ManufacturingOrderForm. Every form it opens carries this list as referrer.
 */
using ManagerServer.Extensions;
using System.Linq;

using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.ManufacturingOrders
{
	internal sealed class ManufacturingOrders : Table
	{
		protected override string GetTitle()
		{
			return "Manufacturing Orders";
		}

		protected override TitleButton[] GetPrimaryButtons()
		{
			var referrer = ToReferrer();
			return new[]
			{
				new TitleButton
				{ 
					Name = "New Manufacturing Order", 
					HttpHandler = new ManufacturingOrderForm { FileID = FileID, Referrer = referrer }
				}
			};
		}

		protected override Column[] GetColumns()
		{
			return new[] { 
				new Column { Name = ManagerServer.Globalization.Strings.Date },
				new Column { Name = ManagerServer.Globalization.Strings.Description },
			};
		}

		protected override Row[] GetRows()
		{
			var referrer = ToReferrer();

			// Orders for which IsFormDefault returns true are left out, and the rest are sorted by
			// Date in descending order.
			var manufacturingOrders = Objects.Get(FileID.Value).OfType<ManufacturingOrder>().Where(o => !o.IsFormDefault()).OrderByDescending(x => x.Date).ToArray();
			var rows = new Row[manufacturingOrders.Length];
			for (var i = 0; i < rows.Length; i++)
			{
				var manufacturingOrder = manufacturingOrders[i];
				// The date cell is flagged when the order's date is later than today, so an order
				// dated tomorrow is marked.
				rows[i] = new Row
				{
					Edit = new ManufacturingOrderForm { FileID = FileID, Key = manufacturingOrder.Key, Referrer = referrer },
					View = new ManufacturingOrderView { FileID = FileID, Key = manufacturingOrder.Key },
					Cells = new[] {
						new Cell { Value = manufacturingOrder.Date, IsFlagged = manufacturingOrder.Date > Manager.DateTimeWithTimeZone.Today },
						new Cell { Value = manufacturingOrder.Description },
					},
				};
			}
			return rows;
		}
	}
}
