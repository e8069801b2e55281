using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ManagerServer.HttpHandlers.Businesses.Business
{
    /// <summary>Carries a list's title from Table's GetTitle to the one the naked lists override.</summary>
    public abstract class NakedTableBase : Table
    {
        protected sealed override string GetTitle() => GetNakedTitle();

        private protected abstract string GetNakedTitle();
    }

    /// <summary>
    /// A list built from its model: a column for each plain public field of T, a row for each stored T,
    /// each row and the button leading to the form for T that stands in the list's namespace.
    /// </summary>
    public abstract class NakedTable<T> : NakedTableBase where T : Manager.Model.Object, new()
    {
        internal new virtual string GetTitle() => Business.Form.Words(typeof(T).Name) + "s";

        internal virtual string GetButton() => "New " + Business.Form.Words(typeof(T).Name);

        private protected sealed override string GetNakedTitle() => GetTitle();

        static FieldInfo[] Fields => typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance)
            .Where(x => x.Name != nameof(Manager.Model.Object.Key) && !x.FieldType.IsArray && !typeof(IDictionary).IsAssignableFrom(x.FieldType)).ToArray();

        HttpFramework.HttpHandler NewForm(Guid? key)
        {
            var type = GetType().Assembly.GetTypes().FirstOrDefault(x => x.Namespace == GetType().Namespace && !x.IsAbstract && typeof(VueForm<T>).IsAssignableFrom(x));
            if (type == null)
                return null;
            var form = (VueForm<T>)Activator.CreateInstance(type);
            form.FileID = FileID;
            form.Key = key;
            return form;
        }

        protected override TitleButton[] GetPrimaryButtons() =>
            NewForm(null) is HttpFramework.HttpHandler form ? new[] { new TitleButton { Name = GetButton(), HttpHandler = form } } : new TitleButton[0];

        protected override Column[] GetColumns() =>
            Fields.Select(x => new Column { Name = Business.Form.Words(x.Name), Type = Nullable.GetUnderlyingType(x.FieldType) ?? x.FieldType }).ToArray();

        /// <summary>A referenced object shows by its name (a built-in account by the ledger's).</summary>
        object Value(FieldInfo field, object value) =>
            value is Guid g && field.GetCustomAttribute<Manager.Model.Attributes.ReferencesAttribute>() != null ? Objects.Get(FileID.Value).SingleOrDefault(g)?.ToString()
                ?? Manager.Query.GeneralLedgerAccounts2.GetAccounts(Objects, FileID.Value).SingleOrDefault(x => x.Key == g)?.Name : value;

        protected override IEnumerable<Row> GetRows() =>
            Objects.Get(FileID.Value).OfType<T>().Where(x => !x.IsFormDefault()).OrderBy(x => x.ToString()).Select(o => new Row
            {
                Edit = NewForm(o.Key),
                Cells = Fields.Select(f => new Cell { Value = Value(f, f.GetValue(o)) }).ToArray()
            });
    }
}
