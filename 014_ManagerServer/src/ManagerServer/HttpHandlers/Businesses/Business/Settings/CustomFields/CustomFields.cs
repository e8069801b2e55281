using System;
using System.Collections.Generic;
using System.Linq;
using Manager.Model;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.CustomFields
{
    /// <summary>The custom fields of one type of object (Type), by position and name.</summary>
    [NamespaceEntry]
    internal sealed class CustomFields : Table
    {
        public Guid Type;

        /// <summary>The type the custom fields of sales invoice lines are kept under (the model's lines are TransactionLine).</summary>
        internal static readonly Guid SalesInvoiceLine = Manager.Serialization.GetGuidByType(typeof(TransactionLine));

        /// <summary>Whether the type is of the lines inside a transaction (a nested class of the model, or
        /// TransactionLine): their custom fields have no list column, style, size or default.</summary>
        internal static bool IsInnerCustomField(Guid type) =>
            typeof(Manager.Model.Object).Assembly.GetTypes().Where(x => x.IsNested || x == typeof(TransactionLine)).Any(x => Manager.Serialization.GetGuidByType(x) == type);

        protected override string GetTitle() => Strings.CustomFields;

        protected override TitleButton[] GetPrimaryButtons() => new[]
        {
            new TitleButton { Name = Strings.NewCustomField, HttpHandler = new CustomFieldForm { FileID = FileID, Type = Type, Referrer = ToReferrer() } },
        };

        protected override Column[] GetColumns() => new[]
        {
            new Column { Name = Strings.Label },
            new Column { Name = Strings.Position, Type = typeof(int) },
        };

        protected override IEnumerable<Row> GetRows() =>
            Objects.Get(FileID.Value).OfType<CustomField>().Where(x => x.Type == Type).OrderBy(x => x.Position).ThenBy(x => x.Name).Select(x => new Row
            {
                Edit = new CustomFieldForm { FileID = FileID, Key = x.Key, Referrer = ToReferrer() },
                Cells = new[] { new Cell { Value = x.Name }, new Cell { Value = x.Position } },
            }).ToArray();
    }
}
