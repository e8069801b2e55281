/*
 * Describes the columns a supplier import accepts and the page the import leads back to. GetFields
 * lists seven fields, each pairing a localized display name with a FieldName string, and only Name
 * is marked Required. GetReferrer returns the Suppliers handler for the same FileID.
 */
using HttpFramework;
using Manager.Model;
using Manager.Model.Enums;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.Suppliers
{
    sealed class ImportSuppliers : Import<Supplier>
    {
        protected override Field[] GetFields()
        {
            return new[]
            {
                new Field { DisplayName = Strings.Code, FieldName = "Code" },
                new Field { DisplayName = Strings.Name, FieldName = "Name", Required = true },
                new Field { DisplayName = Strings.Address, FieldName = "Address" },
                new Field { DisplayName = Strings.EmailAddress, FieldName = "Email" },
                new Field { DisplayName = Strings.Telephone, FieldName = "Telephone" },
                new Field { DisplayName = Strings.Fax, FieldName = "Fax" },
                new Field { DisplayName = Strings.Mobile_number, FieldName = "Mobile" },
            };
        }

        protected override HttpHandler GetReferrer()
        {
            return new Suppliers { FileID = FileID };
        }
    }
}
