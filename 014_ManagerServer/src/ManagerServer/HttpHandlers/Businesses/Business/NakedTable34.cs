using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using ManagerServer.Extensions;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business
{
    /// <summary>What a naked table's columns (its Get methods) are marked with.</summary>
    public static class NakedTable18
    {
        /// <summary>Among the columns shown by default (the others are optional).</summary>
        [AttributeUsage(AttributeTargets.Method)]
        public sealed class DefaultAttribute : Attribute
        {
        }

        /// <summary>The column's own key (the id its choice is saved under).</summary>
        [AttributeUsage(AttributeTargets.Method)]
        public sealed class GuidAttribute : Attribute
        {
            public readonly Guid Value;

            public GuidAttribute(string value) => Value = new Guid(value);
        }

        /// <summary>The row's reference: a narrow column.</summary>
        [AttributeUsage(AttributeTargets.Method)]
        public sealed class ReferenceAttribute : Attribute
        {
        }

        [AttributeUsage(AttributeTargets.Method)]
        public sealed class BoldAttribute : Attribute
        {
        }
    }

    /// <summary>
    /// A list of rows of type T whose columns are its public methods Get&lt;Column&gt;(T[] rows), each giving a value a row
    /// (a text, a number, a date, or a number with the page it links to); GetEdit and GetView give the rows' links, a
    /// method giving byte[][] the data of the rows a batch operation may be run on (none for a row: no box to tick).
    /// InnerGet3 sets Rows, Columns and the batch operation, then writes the list.
    /// </summary>
    public abstract class NakedTable34<T> : Template
    {
        public sealed class Column
        {
            public string Name;
            public MethodInfo Method;
            public Guid? Id;
            public bool IsOptional;
            public bool IsBold;
            public bool Center;
            public bool MinWidth;
        }

        public sealed class BatchOperationConfiguration
        {
            /// <summary>The text of the button running it.</summary>
            public string Button;
        }

        protected T[] Rows = new T[0];
        protected Column[] Columns = new Column[0];
        protected BatchOperationConfiguration BatchOperation;

        static readonly string[] links = { "GetEdit", "GetView" };

        /// <summary>The columns of the Get methods, as they are declared.</summary>
        protected Column[] GetColumns() => GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(x => x.Name.StartsWith("Get") && x.ReturnType.IsArray && x.ReturnType != typeof(byte[][]) && !links.Contains(x.Name)
                && x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType == typeof(T[]))
            .OrderBy(x => x.MetadataToken)
            .Select(x => new Column
            {
                Name = Label(x.Name.Substring(3)),
                Method = x,
                Id = x.GetCustomAttribute<NakedTable18.GuidAttribute>()?.Value,
                IsOptional = x.GetCustomAttribute<NakedTable18.DefaultAttribute>() == null && x.GetCustomAttribute<NakedObjects.DefaultAttribute>() == null,
                IsBold = x.GetCustomAttribute<NakedTable18.BoldAttribute>() != null,
                Center = x.GetCustomAttribute<NakedObjects.CenterAttribute>() != null || x.GetCustomAttribute<NakedTable18.ReferenceAttribute>() != null,
                MinWidth = x.GetCustomAttribute<NakedObjects.MinWidthAttribute>() != null || x.GetCustomAttribute<NakedTable18.ReferenceAttribute>() != null,
            }).ToArray();

        /// <summary>The text of a name: its string, else its words.</summary>
        internal static string Label(string name) => Strings.GetPropertyValue(name) is var text && text != name ? text : Business.Form.Words(name);

        protected sealed override void InnerGet() => InnerGet3();

        /// <summary>The buttons above the list.</summary>
        protected virtual void OnGetButtons()
        {
        }

        protected virtual void InnerGet3()
        {
            OnGetButtons();
            var rows = Rows ?? new T[0];
            Array Call(string name) => GetType().GetMethod(name, new[] { typeof(T[]) })?.Invoke(this, new object[] { rows }) as Array;
            var (edit, view) = (Call("GetEdit"), Call("GetView"));
            var batch = BatchOperation == null ? null : GetType().GetMethods().FirstOrDefault(x => x.ReturnType == typeof(byte[][]) && x.GetParameters().Length == 1)?.Invoke(this, new object[] { rows }) as byte[][];
            var values = Columns.Select(x => (Array)x.Method.Invoke(this, new object[] { rows })).ToArray();
            using (PostForm(ToUrl()))
            {
                using (Table(@class: "bg-white border border-neutral-300", style: "border-collapse: collapse; min-width: 600px"))
                {
                    using (Tr())
                    {
                        if (batch != null)
                            using (Th())
                                Write("");
                        if (edit != null || view != null)
                            using (Th())
                                Write("");
                        foreach (var c in Columns)
                            using (Th(style: "padding: 6px; text-align: " + Align(c, values[Array.IndexOf(Columns, c)])))
                                Write(WebUtility.HtmlEncode(c.Name));
                    }
                    for (var r = 0; r < rows.Length; r++)
                        using (Tr())
                        {
                            if (batch != null)
                                using (Td(style: "padding: 6px; width: 1px"))
                                    if (batch[r] != null)
                                        InputCheckbox(name: "Items", value: HttpFramework.Serialization.BytesToUrlString(batch[r]));
                            if (edit != null || view != null)
                                using (Td(style: "padding: 6px; width: 1px; white-space: nowrap"))
                                {
                                    if (edit?.GetValue(r) is HttpFramework.HttpHandler e)
                                        using (A(e.ToUrl(), style: "margin-right: 6px"))
                                            Write(Strings.Edit);
                                    if (view?.GetValue(r) is HttpFramework.HttpHandler v)
                                        using (A(v.ToUrl()))
                                            Write(Strings.View);
                                }
                            for (var i = 0; i < Columns.Length; i++)
                                using (Td(style: "padding: 6px; text-align: " + Align(Columns[i], values[i]) + (Columns[i].IsBold ? "; font-weight: bold" : "") + (Columns[i].MinWidth ? "; width: 1px; white-space: nowrap" : "")))
                                    Cell(values[i].GetValue(r));
                        }
                }
                if (batch != null && batch.Any(x => x != null))
                    using (Div(style: "margin-top: 10px"))
                        InputSubmit(@class: "inline-block rounded px-4 py-2 font-bold text-white bg-blue-600", value: BatchOperation.Button);
            }
        }

        void Cell(object value)
        {
            var (text, link) = value switch
            {
                Tuple<decimal, HttpFramework.HttpHandler> t => (t.Item1.ToNumberString(), t.Item2),
                decimal m => (m.ToNumberString(), null),
                DateTime d => (d.ToLocalShortDisplayString(), null),
                _ => (WebUtility.HtmlEncode(value?.ToString() ?? ""), null),
            };
            if (link == null)
                Write(text);
            else
                using (A(link.ToUrl()))
                    Write(text);
        }

        static string Align(Column column, Array values) =>
            column.Center ? "center" : values.GetType().GetElementType() is Type t && (t == typeof(decimal) || t == typeof(Tuple<decimal, HttpFramework.HttpHandler>)) ? "right" : "left";

        /// <summary>Runs the batch operation on the data of the rows ticked; the page it gives is where it goes next.</summary>
        protected virtual HttpFramework.HttpHandler OnBatchOperation(byte[][] items) => this;

        protected override Task InnerPost()
        {
            var items = Request.Form["Items"].Where(x => !string.IsNullOrEmpty(x)).Select(HttpFramework.Serialization.UrlStringToBytes).ToArray();
            Response.Redirect(OnBatchOperation(items).ToUrl());
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// A naked table of every stored T: its button leads to the form for T standing in its namespace (OnGetNewButton
    /// writes the button's text), each row to that form and to the view of T standing there.
    /// </summary>
    public abstract class NakedObjectsWithAutomaticRows<T> : NakedTable34<T> where T : Manager.Model.Object
    {
        internal override string GetTitle() => Label(typeof(T).Name);

        protected abstract void OnGetNewButton();

        HttpFramework.HttpHandler Page(Type kind, Guid? key)
        {
            var type = GetType().Assembly.GetTypes().FirstOrDefault(x => x.Namespace == GetType().Namespace && !x.IsAbstract && kind.IsAssignableFrom(x));
            if (type == null)
                return null;
            var page = (HttpFramework.HttpHandler)Activator.CreateInstance(type);
            (page.FileID, page.Key) = (FileID, key);
            return page;
        }

        protected override void OnGetButtons()
        {
            if (Page(typeof(VueForm<>).MakeGenericType(typeof(T)), null) is HttpFramework.HttpHandler form)
                using (Div(style: "margin-bottom: 10px"))
                using (A(form.ToUrl(), @class: "inline-block rounded px-3 py-1 font-bold text-white bg-blue-600"))
                    OnGetNewButton();
        }

        public HttpFramework.HttpHandler[] GetEdit(T[] rows) => rows.Select(x => Page(typeof(VueForm<>).MakeGenericType(typeof(T)), x.Key)).ToArray();

        public HttpFramework.HttpHandler[] GetView(T[] rows) => rows.Select(x => Page(typeof(Reports.Report2<>).MakeGenericType(typeof(T)), x.Key)).ToArray();

        protected override void InnerGet3()
        {
            Rows = Objects.Get(FileID.Value).OfType<T>().ToArray();
            Columns = GetColumns();
            base.InnerGet3();
        }
    }
}
