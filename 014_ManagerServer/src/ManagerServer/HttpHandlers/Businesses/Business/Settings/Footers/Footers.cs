using System;
using System.Collections.Generic;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.Footers
{
    /// <summary>The settings' footers: a row for each kind of document's footers, leading to their list.</summary>
    [NamespaceEntry]
    sealed class Footers : Table
    {
        protected override string GetTitle() => Globalization.Strings.Footers;

        protected override Column[] GetColumns() => new[] { new Column { Name = Globalization.Strings.Name } };

        protected override IEnumerable<Row> GetRows() =>
            GetType().Assembly.GetTypes().Where(x => !x.IsAbstract && x.Namespace?.StartsWith(GetType().Namespace + ".") == true && x.BaseType is { IsGenericType: true } b && b.GetGenericTypeDefinition() == typeof(FooterNakedTable<>))
                .OrderBy(x => x.Name).Select(x =>
                {
                    var list = (Table)Activator.CreateInstance(x);
                    list.FileID = FileID;
                    return new Row { Cells = new[] { new Cell { Value = Business.Form.Words(x.Name), HttpHandler = list } } };
                });
    }
}
