/*
 * Sets up the import of inventory items from four fields, of which only Name is required, and
 * gives the inventory item list of the same FileID as the referrer.
 */
using Manager.Model;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.InventoryItems
{
	internal sealed class ImportInventoryItems : Import<InventoryItem>
	{
		protected override Field[] GetFields()
		{
			return new[] {
				new Field { FieldName = "Name", DisplayName = Strings.Name, Required = true },
				new Field { FieldName = "Description", DisplayName = Strings.Description },
				new Field { FieldName = "PurchasePrice", DisplayName = Strings.PurchaseCost },
				new Field { FieldName = "SalePrice", DisplayName = Strings.SalePrice },
            };
		}

		protected override HttpHandler GetReferrer()
		{
			return new InventoryItems { FileID = FileID };
		}
	}
}
