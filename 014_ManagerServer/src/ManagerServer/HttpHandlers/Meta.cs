/*
 * Renders an HTML diagnostic page that describes the handler and model type hierarchies by
 * reflection. It lists handler namespaces, marking in red those that have no matching property on
 * Strings. It then prints type trees beneath HttpHandler and Manager.Model.Object through the
 * recursive pair GetSubTypes and PrintSubTypes. Finally it tabulates each concrete model type
 * against the form and view classes built on it. Red text throughout marks a case the page treats
 * as irregular. Output is built with nested using blocks, so each element closes when its block
 * ends, and the method returns Flush() once all blocks have closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using HttpFramework;

using Manager;
using ManagerServer.Globalization;
using Manager.Model;

using ManagerServer.HttpHandlers.Businesses.Business;

namespace ManagerServer.HttpHandlers
{
    sealed class Meta : HttpHandler
    {
        public override Task GetAsync()
        {
            using (Html())
            {
                using (Head())
                using (Style())
                {
                    Write("table { border-collapse: collapse; }");
                    Write("th, td { text-align: left; border: 1px solid #000; padding: 5px }");
                }

                using (Body())
                {
                    using (H1())
                        Write("Namespaces");

                    using (Ul())
                    {
                        // Handler types are grouped by namespace, and the last dot segment of each
                        // namespace is looked up as a property name on Strings. For example,
                        // "ManagerServer.HttpHandlers.Businesses" looks for a property named
                        // "Businesses".
                        foreach (var x in typeof(Meta).Assembly.GetTypes().Where(x => x.IsSubclassOf(typeof(HttpHandler))).GroupBy(x => x.Namespace).OrderBy(x => x.Key))
                        {
                            var hasStrings = typeof(ManagerServer.Globalization.Strings).GetProperty(x.Key.Split('.').Last()) != null;

                            using (Li())
                            {
                                // The span's title lists the names of the namespace's non-abstract
                                // handler classes, comma-separated, so they show on hover.
                                using (Span(title: string.Join(", ", x.Where(x => !x.IsAbstract).Select(x => x.Name))))
                                {
                                    if (hasStrings)
                                    {
                                        Write(x.Key);
                                    }
                                    else
                                    {
                                        using (Span(style: "color: red"))
                                            Write(x.Key);
                                    }
                                }
                            }
                        }
                    }

                    using (H1())
                        Write(typeof(HttpHandler).FullName);

                    PrintSubTypes(GetSubTypes(typeof(HttpHandler)));

                    using (H1())
                        Write(typeof(Manager.Model.Object).FullName);

                    PrintSubTypes(GetSubTypes(typeof(Manager.Model.Object)));

                    using (H1())
                        Write("Object / Edit / View");

                    using (Table())
                    {
                        // Forms and views are collected once before the row loop, so each row only
                        // filters these arrays.
                        var forms = typeof(ManagerServer.HttpHandlers.Businesses.Business.Form).Assembly.GetTypes().Where(x => !x.IsAbstract && x.IsSubclassOf(typeof(ManagerServer.HttpHandlers.Businesses.Business.Form))).ToArray();

                        var views = typeof(ManagerServer.HttpHandlers.Businesses.Business.BaseView).Assembly.GetTypes().Where(x => !x.IsAbstract && x.IsSubclassOf(typeof(ManagerServer.HttpHandlers.Businesses.Business.BaseView))).ToArray();

                        using (Tr())
                        {
                            using (Th())
                                Write("Object");

                            using (Th())
                                Write("Edit");

                            using (Th())
                                Write("View");
                        }


                        // Only concrete model types declared directly in the namespace of
                        // Manager.Model.Object are listed, sorted by short name. Subclasses in
                        // other namespaces are skipped.
                        foreach (var x in typeof(Manager.Model.Object).Assembly.GetTypes().Where(x => x.IsSubclassOf(typeof(Manager.Model.Object))).Where(x => !x.IsAbstract).OrderBy(x => x.Name))
                        {
                            if (x.Namespace != typeof(Manager.Model.Object).Namespace)
                                continue;

                            using (Tr())
                            {
                                using (Td())
                                    Write(x.FullName);

                                using (Td())
                                {
                                    // A form counts for an object when it derives from VueForm
                                    // closed over that object type. The counter k makes every
                                    // match after the first red, so a row with two forms shows the
                                    // second in red.
                                    var genericType = typeof(VueForm<>).MakeGenericType(x);

                                    var k = 0;

                                    foreach (var y in forms.Where(x => x.IsSubclassOf(genericType)))
                                    {
                                        k++;

                                        using (Div(style: (k > 1 ? "color: red" : null)))
                                        {
                                            Write(y.Name);
                                        }
                                    }
                                }

                                using (Td())
                                {
                                    // A view counts when it derives from View, NakedView or
                                    // Report2 closed over the object type. As with forms, each
                                    // match past the first is shown in red.
                                    var viewType = typeof(View<>).MakeGenericType(x);
                                    var nakedViewType = typeof(NakedView<>).MakeGenericType(x);
                                    var report2Type = typeof(Businesses.Business.Reports.Report2<>).MakeGenericType(x);

                                    var k = 0;

                                    foreach (var y in views.Where(x => x.IsSubclassOf(viewType) || x.IsSubclassOf(nakedViewType) || x.IsSubclassOf(report2Type)))
                                    {
                                        k++;

                                        using (Div(style: (k > 1 ? "color: red" : null)))
                                        {
                                            Write(y.Name);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return Flush();
        }
        /// <summary>
        /// Finds direct subtypes in the base type's own assembly. These are classes whose base is
        /// exactly baseType, skipping names under "Manager.Model.Obsolete.", plus classes whose
        /// base is a constructed form of baseType when baseType is a generic type definition. Types
        /// in other assemblies are not found, and deeper descendants are reached only through
        /// PrintSubTypes recursing.
        /// </summary>
        Type[] GetSubTypes(Type baseType)
        {
            var types = new List<Type>();

            types.AddRange(baseType.Assembly.GetTypes().Where(x => x.BaseType == baseType && !x.FullName.StartsWith("Manager.Model.Obsolete.")));
            types.AddRange(baseType.Assembly.GetTypes().Where(x => x.BaseType != null && x.BaseType.IsGenericType && x.BaseType.GetGenericTypeDefinition() == baseType));

            return types.ToArray();
        }
        /// <summary>
        /// Writes nested lists depth-first by calling GetSubTypes on each entry and recursing. An
        /// empty array writes nothing, which ends the recursion at leaf types.
        /// </summary>
        void PrintSubTypes(Type[] subTypes)
        {
            if (subTypes.Any())
            {
                using (Ul())
                {
                    foreach (var x in subTypes.OrderBy(x => x.FullName))
                    {
                        using (Li())
                        {
                            var subSubTypes = GetSubTypes(x);

                            // A type is shown in red when it is concrete but has subtypes,
                            // unsealed but has none, or nested. For example, a sealed leaf class
                            // at namespace level prints plainly, while an unsealed leaf prints
                            // red.
                            var nonAbstractWithSubTypes = subSubTypes.Length > 0 && !x.IsAbstract;
                            var unsealedWithoutSubTypes = subSubTypes.Length == 0 && !x.IsSealed;

                            if (nonAbstractWithSubTypes || unsealedWithoutSubTypes || x.IsNested)
                            {
                                using (Span(style: "color: red"))
                                {
                                    Write(x.FullName);
                                }
                            }
                            else
                            {
                                Write(x.FullName);
                            }

                            PrintSubTypes(subSubTypes);
                        }
                    }
                }
            }
        }
    }
}
