/*
 * Renders the business settings index: a header with a Customize link for users with full access,
 * then one tile per settings section. Sections are found by reflection: each namespace directly
 * below this class's namespace counts as one section, and sections are sorted by their localized
 * name. A section is left out when a related tab is hidden, when the business country is set (for
 * the country-dependent sections), on the desktop edition (user permissions), when all its
 * settings are switched off, or when the user cannot view it. Each tile links to the page in that
 * section marked with NamespaceEntryAttribute, or to "#" if there is none.
 */
using HttpFramework;
using HttpFramework.Html;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using ManagerServer.Extensions;
using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings
{
    internal sealed class SettingsView : BusinessTemplate
    {
        internal override string GetTitle()
        {
            return Strings.Settings;
        }

        protected override void InnerGet2()
        {
            // The current page URL as UTF-8 bytes, passed to the ToUrl of the Customize link and
            // of every section page.
            var referrer = Encoding.UTF8.GetBytes(ToUrl());

            using (Div())
            {
                using (Panel())
                {
                    using (Header())
                    {
                        using (Span(style: "font-size: 14px"))
                            Write(Strings.Settings);
                        // Which settings the index offers is chosen on CustomizeSettings.
                        if (GetCurrentUserPermissions(FileID).FullAccess)
                            using (A(new CustomizeSettings { FileID = BusinessKey, Key = Manager.Serialization.Settings }.ToUrl(referrer), style: "margin-left: 20px; font-size: 12px"))
                                Write(Strings.Customize);
                    }
                    using (Div(class_: "flex flex-wrap gap-8 p-8"))
                    {
                        var user = GetCurrentUserPermissions(FileID);

                        // The null-namespace filter must run first, because StartsWith on a null
                        // Namespace would throw. The trailing dot keeps only namespaces strictly
                        // below Settings, not Settings itself.
                        var types = GetType().Assembly.GetTypes().Where(x => x.Namespace != null).Where(IsSettingsSection);

                        bool IsSettingsSection(Type x)
                        {
                            return x.Namespace.StartsWith(GetType().Namespace + ".");
                        }

                        // This class's namespace has five dot-separated segments, so a length of 6
                        // keeps only direct children. For example, "...Settings.BankRules" yields
                        // "BankRules", while a deeper "...Settings.BankRules.X" (7 segments) is
                        // dropped.
                        var namespaces = types.Select(x => x.Namespace).Distinct().Where(x => x.Split('.').Length == 6)
                            .Select(x => x.Split('.').Last()).Distinct().ToArray();

                        var tabs = this.GetTabs(false, FileID);

                        // True when the business has no country (blank or whitespace). The
                        // ReportingCategories, ReportTransformations and Extensions sections are
                        // shown only in that case.
                        var taxByCountry = string.IsNullOrWhiteSpace(ApplicationData.Get(FileID).Single<Manager.Model.BusinessDetails>().Country);

                        // A section whose settings the business switched off (CustomizeSettings) stays out.
                        var chosen = ApplicationData.Get(FileID).Single<Manager.Model.Settings>();
                        var entries = this.GetSettings(false).GetAll();
                        bool IsSwitchedOff(string section)
                        {
                            // Segment [5] is the section name in a handler's namespace. Every
                            // entry's handler namespace therefore needs at least six segments, or
                            // the indexing throws.
                            var own = entries.Where(x => x.HttpHandler.GetType().Namespace.Split('.')[5] == section).ToArray();
                            // A section counts as switched off only if it has at least one entry
                            // and every entry maps to a Settings field whose value is boolean
                            // false. A missing field makes GetField return null, and "is false" is
                            // then false, so the section stays visible.
                            return own.Length > 0 && own.All(x => typeof(Manager.Model.Settings).GetField(x.Name)?.GetValue(chosen) is false);
                        }

                        foreach (var name in namespaces.OrderBy(x => Strings.GetPropertyValue(x)))
                        {
                            if ((name == nameof(BankRules) && !tabs.Receipts.Visible && !tabs.Payments.Visible) ||
                                (name == nameof(ReportingCategories) && !taxByCountry) ||
                                (name == nameof(ReportTransformations) && !taxByCountry) ||
                                (name == nameof(Extensions) && !taxByCountry) ||
                                (name == nameof(UserPermissions) && Edition.IsDesktop) ||
                                (name == nameof(CustomerPortals) && !tabs.Customers.Visible) ||
                                (name == nameof(CapitalSubaccounts) && !tabs.CapitalAccounts.Visible) ||
                                (name == nameof(ExpenseClaimPayers) && !tabs.ExpenseClaims.Visible) ||
                                (name == nameof(PayslipItems) && !tabs.Payslips.Visible) ||
                                (name == nameof(InventoryKits) && !tabs.InventoryItems.Visible) ||
                                (name == nameof(InventoryLocations) && !tabs.InventoryItems.Visible) ||
                                (name == nameof(CashFlowStatementGroups) && !tabs.BankAndCashAccounts.Visible) ||
                                IsSwitchedOff(name)
                                )
                                continue;

                            var @namespace = GetType().Namespace + "." + name;
                            // Permission is checked against the full section namespace, not the
                            // short name.
                            if (!user.CanView(@namespace))
                                continue;

                            var url = "#";

                            // SingleOrDefault throws if two types in one section carry
                            // NamespaceEntryAttribute. With none, the tile keeps url "#".
                            var type = types.Where(x => x.Namespace == @namespace && x.GetCustomAttribute<NamespaceEntryAttribute>() != null)
                                        .SingleOrDefault();

                            if (type != null)
                            {
                                // The pages take the business by key, a BusinessTemplate by file name.
                                if (Activator.CreateInstance(type) is HttpHandler page)
                                {
                                    page.FileID = BusinessKey;
                                    // This assignment runs after the BusinessKey one, so a
                                    // BusinessTemplate ends up with FileID rather than the key.
                                    if (page is BusinessTemplate business)
                                        business.FileID = FileID;
                                    if (page is VueForm vueForm)
                                    {
                                        // The record key comes from the sole generic argument of
                                        // the page's direct base type. For a class declared as
                                        // Form : Base<T>, that is T's GUID. Single throws if the
                                        // base type does not have exactly one argument.
                                        var genericArgs = type.BaseType.GetGenericArguments();
                                        vueForm.Key = Manager.Model.Object.GetGuidByType(genericArgs.Single());
                                    }
                                    url = page.ToUrl(referrer);
                                }
                            }

                            using (A(url, class_: "basis-72 flex items-center space-x-4 rtl:space-x-reverse p-4 hover:no-underline hover:bg-neutral-100 dark:hover:bg-slate-700 hover:rounded-xl"))
                            {
                                // The icon is looked up by the short section name, the same name
                                // that is used for the label text.
                                I(class_: "text-neutral-400 dark:text-slate-400 fas fa-fw " + Icons.GetIcon(name), style: "font-size: 32px");
                                using (Span(style: "font-size: 12px"))
                                    Write(Strings.GetPropertyValue(name));
                            }
                        }
                    }
                }
            }
        }
    }
}
