/*
 * Configures the import of sales invoice items by declaring the importable columns and the page to
 * go back to; the Import base class does the rest.
 */
using Manager.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.SalesInvoiceItems
{
    sealed class ImportSalesInvoiceItems : Import<Manager.Model.SalesInvoiceItem>
    {
        /// <summary>
        /// Only Name is required, and each FieldName names the SalesInvoiceItem member that the
        /// column fills.
        /// </summary>
        protected override Field[] GetFields()
        {
            return new[]
            {
                new Field { DisplayName = Globalization.Strings.Name, FieldName = "Name", Required = true, },
                new Field { DisplayName = Globalization.Strings.Unit_price, FieldName = "UnitPrice" },
                new Field { DisplayName = Globalization.Strings.Description, FieldName = "Description" },
            };
        }

        /// <summary>
        /// Goes back to the sales invoice items list of the same business, identified by FileID.
        /// </summary>
        protected override HttpHandler GetReferrer()
        {
            return new SalesInvoiceItems
            {
                FileID = FileID,
            };
        }
    }
}
