/*
 * Configures the generic spreadsheet import for customers. It supplies the columns offered in the
 * mapping dropdowns, with only Name flagged as required, and the customer list for the same file
 * as the page to return to after importing.
 */
using Manager.Model;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.Customers
{
	sealed class ImportCustomers : Import<Customer>
	{
		protected override Field[] GetFields()
		{
			// Each FieldName must match a public Customer field exactly, because Import maps
			// columns to fields by name and ignores names it cannot find.
			return new[]
			{
				new Field { DisplayName = Strings.Code, FieldName = "Code" },
				new Field { DisplayName = Strings.Name, FieldName = "Name", Required = true },
				new Field { DisplayName = Strings.Billing_address, FieldName = "BillingAddress" },
				new Field { DisplayName = Strings.EmailAddress, FieldName = "Email" },
				new Field { DisplayName = Strings.Telephone, FieldName = "Telephone" },
				new Field { DisplayName = Strings.Fax, FieldName = "Fax" },
				new Field { DisplayName = Strings.Mobile_number, FieldName = "Mobile" },
				new Field { DisplayName = Strings.BusinessIdentifier, FieldName = "BusinessIdentifier" },
			};
		}

		protected override HttpHandler GetReferrer()
		{
			return new Customers { FileID = FileID };
		}
	}
}
