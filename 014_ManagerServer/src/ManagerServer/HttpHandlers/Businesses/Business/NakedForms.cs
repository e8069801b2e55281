using System;
using System.Collections.Generic;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business
{
    /// <summary>
    /// A list of the objects of the model-built forms that stand in its namespace (several kinds of one thing: control
    /// accounts, reporting categories): a button to each form for a new one, a row for each object leading to its form.
    /// </summary>
    public abstract class NakedForms : Table
    {
        Type[] Forms => GetType().Assembly.GetTypes()
            .Where(x => x.Namespace == GetType().Namespace && !x.IsAbstract && x.BaseType is { IsGenericType: true } b && b.GetGenericTypeDefinition() == typeof(NakedVueForm<>))
            .OrderBy(x => x.Name).ToArray();

        static Type Model(Type form) => form.BaseType.GetGenericArguments()[0];

        HttpFramework.HttpHandler Form(Type form, Guid? key)
        {
            var page = (HttpFramework.HttpHandler)Activator.CreateInstance(form);
            page.FileID = FileID;
            page.Key = key;
            return page;
        }

        protected override TitleButton[] GetPrimaryButtons() =>
            Forms.Select(x => new TitleButton { Name = "New " + Business.Form.Words(Model(x).Name), HttpHandler = Form(x, null) }).ToArray();

        protected override Column[] GetColumns() => new[] { new Column { Name = Globalization.Strings.Name }, new Column { Name = Globalization.Strings.Type } };

        protected override IEnumerable<Row> GetRows()
        {
            var objects = Objects.Get(FileID.Value);
            return Forms.SelectMany(form => objects.Where(x => x.GetType() == Model(form)).Select(o => new Row
            {
                Edit = Form(form, o.Key),
                Cells = new[] { new Cell { Value = o.ToString() }, new Cell { Value = Business.Form.Words(Model(form).Name) } },
            }));
        }
    }
}
