/*
 * Builds a grid of inventory item quantities per location as of today, with one column per
 * inventory location sorted by name, then an Unspecified column and a bold Total. Quantity-bearing
 * general ledger transactions are fetched once, and any that point at a key outside the inventory
 * location, customer and supplier sets have their location cleared so they fall into Unspecified.
 * Each item row then sums transaction quantities per location, and each cell links to a drill-down
 * handler for that item and location.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Manager;
using Manager.Extensions;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;
using Manager.Query;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.InventoryQuantityByLocation
{
	internal sealed class InventoryQuantityByLocation : Report2
	{
		public override string Name { get { return "Inventory Quantity by Location"; } }

		public override Report2.ViewModel GetViewModel()
		{
			var response = new Report2.ViewModel();
			response.Subtitle = string.Format(Strings.As_at_XXX, DateTimeWithTimeZone.Today.ToLocalShortDisplayString());

			// Materialised once so the column order matches the per-row cell order in the loop
			// below.
			var locations = Objects.Get(FileID.Value).OfType<InventoryLocation>().OrderBy(x => x.Name).ToArray();

			foreach (var location in locations)
				response.Columns.Add(new Report2.Column
				{
					Name = location.Name,
					NumberStyle = Report2.NumberStyle.Quantity,
				});

			response.Columns.Add(new Report2.Column
			{
				Name = Strings.Unspecified,
				NumberStyle = Report2.NumberStyle.Quantity,
			});

			response.Columns.Add(new Report2.Column
			{
				Name = Strings.Total,
				IsBold = true,
				NumberStyle = Report2.NumberStyle.Quantity,
			});

			var inventoryItems = Objects.Get(FileID.Value).OfType<InventoryLocation>();
			var customers = Objects.Get(FileID.Value).OfType<Customer>();
			var suppliers = Objects.Get(FileID.Value).OfType<Supplier>();

			// Location references are accepted when they match any inventory location, customer or
			// supplier key.
			var validInventoryLocation = new HashSet<Guid>();
			validInventoryLocation.UnionWith(inventoryItems.Select(x => x.Key));
			validInventoryLocation.UnionWith(customers.Select(x => x.Key));
			validInventoryLocation.UnionWith(suppliers.Select(x => x.Key));

			var transactions = GeneralLedgerTransactions.GetAllGeneralLedgerTransactions(Objects, FileID.Value, AccountingBasis.Modified).Where(x => x.Qty.HasValue).ToArray();

			// Clearing an unmatched reference here makes the unspecified sum below pick the
			// transaction up.
			foreach (var transaction in transactions)
				if (transaction.InventoryLocation.HasValue && !validInventoryLocation.Contains(transaction.InventoryLocation.Value))
					transaction.InventoryLocation = null;

			foreach (var item in Objects.Get(FileID.Value).OfType<InventoryItem>().ToArray().OrderBy(x => x.Name))
			{
				decimal totalQuantity = 0;
				var row = new Report2.SimpleRow
				{
					Name = item.Name,
				};

				foreach (var location in locations)
				{
					// Quantities are signed, so transactions of +10 and -3 for an item at one
					// location give 7.
					var quantity = transactions.Where(x => x.InventoryLocation == location.Key && x.Account == item.Key).Sum(x => x.Qty.Value);
					row.Cells.Add(new Report2.Cell
					{
						Value = quantity,
						HttpHandler = new InventoryQuantityByLocationTransactions
						{
							FileID = FileID.Value,
							InventoryItem = item.Key,
							InventoryLocation = location.Key,
						},
					});
					totalQuantity += quantity;
				}

				// Only transactions with no location at all count here, including those cleared
				// above.
				var totalQuantityUnspecified = transactions.Where(x => !x.InventoryLocation.HasValue && x.Account == item.Key).Sum(x => x.Qty.Value);
				totalQuantity += totalQuantityUnspecified;

				row.Cells.Add(new Report2.Cell
				{
					Value = totalQuantityUnspecified,
					HttpHandler = new InventoryQuantityByLocationTransactions
					{
						FileID = FileID.Value,
						InventoryItem = item.Key,
					},
				});

				// The total cell has no handler, so it offers no drill-down.
				row.Cells.Add(new Report2.Cell { Value = totalQuantity });

				response.Rows.Add(row);
			}
			return response;
		}
	}
}
