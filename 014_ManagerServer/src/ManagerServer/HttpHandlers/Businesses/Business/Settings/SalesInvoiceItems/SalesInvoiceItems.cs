using System.Collections.Generic;
using System.Linq;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.SalesInvoiceItems
{
    /// <summary>The sales invoice items of the business, by name, with the page importing them.</summary>
    [NamespaceEntry]
    internal sealed class SalesInvoiceItems : Table
    {
        protected override string GetTitle() => Strings.SalesInvoiceItems;

        protected override TitleButton[] GetFooterButtons() => new[]
        {
            new TitleButton { Name = Strings.Import, HttpHandler = new ImportSalesInvoiceItems { FileID = FileID } },
        };

        protected override Column[] GetColumns() => new[]
        {
            new Column { Name = Strings.Name },
            new Column { Name = Strings.Unit_price, Type = typeof(decimal) },
            new Column { Name = Strings.Description },
        };

        protected override IEnumerable<Row> GetRows() =>
            Objects.Get(FileID.Value).OfType<Manager.Model.SalesInvoiceItem>().OrderBy(x => x.Name).Select(x => new Row
            {
                Cells = new[] { new Cell { Value = x.Name }, new Cell { Value = x.UnitPrice }, new Cell { Value = x.Description } },
            }).ToArray();
    }
}
