/*
 * Renders and saves one user's permissions for one business. Get builds the form. It loads the
 * business, the user and any stored permission record, then draws an access-type select. When
 * custom access is chosen, it also shows checkbox columns for tabs, reports and settings, plus
 * bank and cash account pickers, followed by jQuery/select2 wiring. Post replaces every stored
 * record for that user and business with one new record parsed from the submitted form. Both verbs
 * apply the same caller check and redirect to the users list on failure or after saving.
 */
using HttpFramework;
using HttpFramework.Extensions;
using HttpFramework.Html;
using ManagerServer.Globalization;
using Manager.Model;
using ManagerServer.Extensions;
using System;
using System.Linq;
using Tabs = ManagerServer.Extensions.TabsExtensions;
using Reports = ManagerServer.Extensions.Reports;
using Settings = ManagerServer.Extensions.SettingsExtensions;

namespace ManagerServer.HttpHandlers.Users
{
    /// <summary>
    /// An HtmlResource whose Get and Post share BusinessID and UserID. Get renders the values into
    /// hidden inputs so that the Post of the same form carries them back.
    /// </summary>
    public sealed class UserPermissionForm : HtmlResource
    {
        /// <summary>
        /// Identifies the business whose permissions are edited. Get requires exactly one Business
        /// object with this key.
        /// </summary>
        public Guid BusinessID;
        /// <summary>
        /// Identifies the user being edited. Get requires exactly one User object with this key.
        /// </summary>
        public Guid UserID;

        /// <summary>
        /// Writes the whole page inside a Template. Stylesheets and scripts are linked first, then
        /// the form, then the inline script that attaches behaviour to elements the form emitted by
        /// name and id.
        /// </summary>
        public override void Get()
        {
            // Only root users allowed to access this page (the administrator the sign-in creates is one):
            var user = this.GetCurrentUser();
            // Any caller who is neither Root nor Administrator, including an anonymous one, is
            // sent to the users list and sees nothing of the form.
            if (user == null || (user.Type != UserType.Root && user.Type != UserType.Administrator))
            {
                Response.Redirect(new Users().ToUrl());

                return;
            }

            using (var template = new Template(this, Strings.UserPermissions))
            {
                // The assembly version goes into the query string, so each build gets a distinct
                // asset URL and browsers do not reuse a cached copy from an older build.
                Script("resources/jquery/jquery-1-8-2-min.js?v=" + typeof(Template).Assembly.GetName().Version.ToString());
                Script("resources/select2/select2.js" + "?v=" + typeof(Template).Assembly.GetName().Version.ToString());
                LinkStylesheet("resources/select2/select2.css" + "?" + typeof(Template).Assembly.GetName().Version.ToString());
                LinkStylesheet("resources/select2/select2-bootstrap.css" + "?" + typeof(Template).Assembly.GetName().Version.ToString());

                // The form posts back to this resource's own URL, so submitting it reaches Post
                // below.
                using (var form = Form(ToUrl(), null, "POST", null, null, null, null, "form", null, null))
                {
                    // Single throws if no object or more than one object matches, so an unknown
                    // BusinessID or UserID fails the request instead of rendering an empty form.
                    var business = Objects.Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Key == this.BusinessID);
                    var userEntry = Objects.Get(Guid.Empty).OfType<User>().Single(x => x.Key == this.UserID);
                    // SingleOrDefault yields null when nothing is stored yet, but still throws if
                    // two records exist for the same user and business. Post keeps this from
                    // happening by deleting all matches before it stores one.
                    var permissions = Objects.Get(Guid.Empty).OfType<UserPermissions>().SingleOrDefault(x => x.User == this.UserID && x.Business == this.BusinessID);

                    // With no stored record, a fresh one is built in memory with full access. It
                    // is only displayed here and is not saved until Post runs.
                    if (permissions == null)
                    {
                        permissions = new UserPermissions();
                        permissions.AccessType = AccessType.FullAccess;
                        permissions.Business = this.BusinessID;
                        permissions.User = this.UserID;
                    }

                    using (Div(null, null, "padding: 50px; background-color: #fff; box-shadow: 0 1px 4px rgba(0, 0, 0, 0.067); border: 1px solid #ccc"))
                    {
                        using (var h3 = Div(null, "page-header", "margin: 0px; margin-bottom: 20px; padding-bottom: 20px;"))
                        using (H3(null, null, "margin: 0px"))
                            Write(Strings.UserPermissions);

                        using (var divG1 = Div(null, "form-group"))
                        {
                            using (Label(null, null, null, null, null, null))
                                Write(Strings.Business_Name);
                            using (Div(null, "controls"))
                                InputText(null, "form-control input-sm", null, "width: 100%", null, business.Name, true, null, null, null, null);
                        }

                        using (var divG2 = Div(null, "form-group"))
                        {
                            using (Label(null, null, null, null, null, null))
                                Write(Strings.Name);
                            using (Div(null, "controls"))
                                InputText(null, "form-control input-sm", null, "width: 100%", null, userEntry.Name, true, null, null, null, null);
                        }

                        using (var divAccessType = Div(null, "form-group"))
                        {
                            using (Label(null, null, null, null, null, null))
                                Write(Strings.UserPermissions);
                            using (Div(null, "controls"))
                            using (Select(null, null, name: "AccessType"))
                            {
                                // The option values are the enum names, so the submitted
                                // AccessType can be parsed back into the enum. The script also
                                // compares against the literal 'CustomAccess'.
                                Option(null, null, null, value: AccessType.FullAccess.ToString(), selected: permissions.AccessType == AccessType.FullAccess, display: Strings.FullAccess, data: null);
                                Option(null, null, null, value: AccessType.CustomAccess.ToString(), selected: permissions.AccessType == AccessType.CustomAccess, display: Strings.LimitedAccess, data: null);
                            }
                        }

                        // Tabs, reports and settings are resolved for this business, and their
                        // item names must line up with fields of UserPermissions for the
                        // reflection lookups below.
                        var tabs = Tabs.GetTabs(this, false, this.BusinessID);
                        var reports = Reports.GetReports(this, this.BusinessID);
                        var settings = Settings.GetSettings(this, false, this.BusinessID);

                        // This container starts hidden unless the record already has custom
                        // access. The change handler in the inline script shows or hides it
                        // afterward, so both sides follow the same rule.
                        var divCustomAccess = Div("customAccess", null, permissions.AccessType == AccessType.CustomAccess ? null : "display: none");
                        using (divCustomAccess)
                        {
                            using (var divG3 = Div(null, "form-group"))
                            {
                                using (Label(null, null, null, null, null, null))
                                    Write("Permitted Actions");
                                using (Div(null, "controls"))
                                using (Select(null, null, name: "PermittedActions"))
                                {
                                    // The four options form a nested ladder. Each one drops the
                                    // strongest action of the option before it, from all four
                                    // actions down to view only.
                                    Option(null, null, null, value: PermittedActions.View_Create_Update_Delete.ToString(), selected: permissions.PermittedActions == PermittedActions.View_Create_Update_Delete, display: String.Join(", ", new[] { Strings.View, Strings.Create, Strings.Update, Strings.Delete }), data: null);
                                    Option(null, null, null, value: PermittedActions.View_Create_Update.ToString(), selected: permissions.PermittedActions == PermittedActions.View_Create_Update, display: String.Join(", ", new[] { Strings.View, Strings.Create, Strings.Update }), data: null);
                                    Option(null, null, null, value: PermittedActions.View_Create.ToString(), selected: permissions.PermittedActions == PermittedActions.View_Create, display: String.Join(", ", new[] { Strings.View, Strings.Create }), data: null);
                                    Option(null, null, null, value: PermittedActions.View.ToString(), selected: permissions.PermittedActions == PermittedActions.View, display: String.Join(", ", new[] { Strings.View }), data: null);
                                }
                            }

                            using (var table = Table())
                            using (Tr())
                            {
                                using (var td = Td(null, null, "vertical-align: top"))
                                using (var ul = Ul(null, null, "list-style: none; padding-left: 0px"))
                                {
                                    // Only visible tabs get a checkbox. For the
                                    // BankAndCashAccounts item, two extra list entries holding
                                    // account pickers are emitted right after its checkbox.
                                    foreach (var item in tabs.GetAll().Where(x => x.Visible))
                                    {
                                        using (var li = Li())
                                        {
                                            using (Div(null, "checkbox"))
                                            using (Label(null, null, null, null, null, null))
                                            {
                                                // The checkbox state comes from the UserPermissions
                                                // field named exactly like the item. If no such
                                                // field exists, GetField returns null and GetValue
                                                // throws. If the field is not a bool, the cast
                                                // throws. The value "true" is only submitted when
                                                // the box is ticked.
                                                InputCheckbox(id: null, name: item.Name, value: "true", checked_: (bool)permissions.GetType().GetField(item.Name).GetValue(permissions));
                                                Write(item.DisplayName);
                                            }
                                        }

                                        // Bank Accounts:
                                        if (item.Name == "BankAndCashAccounts")
                                        using (var li = Li(id: "bankAccountsField", style: permissions.BankAndCashAccounts ? null : "display: none" ))
                                        using (Div(null, "controls"))
                                        using (Select(null, null, multiple: true, name: "BankAccounts2"))
                                        {
                                            // Accounts are read from the business's own object
                                            // set, skip form-default entries and are sorted by
                                            // name. A null BankAccounts2 list leaves every option
                                            // unselected.
                                            foreach (var bankAccount in Objects.Get(BusinessID).OfType<BankAccount>().Where(x => !x.IsFormDefault()).OrderBy(x => x.Name))
                                                Option(null, null, null, value: bankAccount.Key.ToString(), display: bankAccount.Name, selected: permissions.BankAccounts2 != null && permissions.BankAccounts2.Contains(bankAccount.Key));
                                        }

                                        // Cash Accounts:
                                        if (item.Name == "BankAndCashAccounts")
                                        using (var li = Li(id: "cashAccountsField", style: permissions.BankAndCashAccounts ? null : "display: none"))
                                        using (Div(null, "controls"))
                                        using (Select(null, null, multiple: true, name: "CashAccounts2"))
                                        {
                                            // Mirrors the bank account picker for cash accounts,
                                            // with the same filtering, ordering and null handling
                                            // against CashAccounts2.
                                            foreach (var cashAccount in Objects.Get(BusinessID).OfType<CashAccount>().Where(x => !x.IsFormDefault()).OrderBy(x => x.Name))
                                                Option(null, null, null, value: cashAccount.Key.ToString(), display: cashAccount.Name, selected: permissions.CashAccounts2 != null && permissions.CashAccounts2.Contains(cashAccount.Key));
                                        }
                                    }
                                }

                                // The reports column starts hidden when the Reports flag is false.
                                // Its id is what the Reports checkbox click handler toggles.
                                using (var td = Td(null, null, "vertical-align: top"))
                                using (var div = Div(id: "reportsColumn", style: "padding-left: 40px" + (permissions.Reports ? null : "; display: none")))
                                using (var ul = Ul(null, null, "list-style: none; padding-left: 0px"))
                                {
                                    // Each visible report gets a checkbox bound by reflection to
                                    // the field of the same name, in the order GetAll returns
                                    // them.
                                    foreach (var item in reports.GetAll().Where(x => x.Visible))
                                    using (var li = Li())
                                    {
                                        using (Div(null, "checkbox"))
                                        using (Label(null, null, null, null, null, null))
                                        {
                                            InputCheckbox(id: null, name: item.Name, value: "true", checked_: (bool)permissions.GetType().GetField(item.Name).GetValue(permissions));
                                            Write(item.DisplayName);
                                        }
                                    }
                                }

                                using (var td = Td(null, null, "vertical-align: top"))
                                using (var div = Div(id: "settingsColumn", style: "padding-left: 40px" + (permissions.Settings ? null : "; display: none")))
                                using (var ul = Ul(null, null, "list-style: none; padding-left: 0px"))
                                {
                                    // Settings are sorted by display name. The UserPermissions
                                    // setting is left out, so this form never offers a checkbox
                                    // for that setting.
                                    foreach (var item in settings.GetAll().Where(x => x.Visible).OrderBy(x => x.DisplayName))
                                    if (item.Name != "UserPermissions")
                                    using (var li = Li())
                                    {
                                        using (Div(null, "checkbox"))
                                        using (Label(null, null, null, null, null, null))
                                        {
                                            InputCheckbox(id: null, name: item.Name, value: "true", checked_: (bool)permissions.GetType().GetField(item.Name).GetValue(permissions));
                                            Write(item.DisplayName);
                                        }
                                    }
                                }
                            }
                        }

                        using (Div(null, "form-group", "margin-top: 20px"))
                        {
                            // These hidden inputs carry the identifiers in the form body, so the
                            // record parsed in Post gets its User and Business values from them.
                            InputHidden(null, "User", UserID.ToString());
                            InputHidden(null, "Business", BusinessID.ToString());
                            InputSubmit(null, "btn-primary btn", "font-weight: bold", null, null, Strings.Update);
                        }

                    }
                }

                // The inline script turns the selects into select2 widgets. It then binds the
                // handlers that show or hide the custom-access block, the account pickers, and the
                // reports and settings columns to match the checkboxes and select that control
                // them.
                using (Script())
                {
                    Write("$(function () {");
                    Write("$('form select[name=AccessType]').select2({ width: '200px' });");
                    Write("$('form select[name=PermittedActions]').select2({ width: '200px' });");
                    Write("$('form select[name=BankAccounts2]').select2({ width: '200px', placeholder: '*' });");
                    Write("$('form select[name=CashAccounts2]').select2({ width: '200px', placeholder: '*' });");
                    // The handler reads e.val from the select2 change event. Any value other than
                    // CustomAccess, such as FullAccess, hides the custom block.
                    Write("$('form select[name=AccessType]').on('change', function(e) { if (e.val == 'CustomAccess') { $('#customAccess').show(); } else { $('#customAccess').hide(); } });");
                    // Both account pickers follow the one BankAndCashAccounts checkbox.
                    // toggle(this.checked) shows them when it is ticked and hides them when it is
                    // cleared.
                    Write("$('form input[name=BankAndCashAccounts]').click(function() { $('#bankAccountsField, #cashAccountsField').toggle(this.checked); });");
                    Write("$('form input[name=Reports]').click(function() { $('#reportsColumn').toggle(this.checked); });");
                    Write("$('form input[name=Settings]').click(function() { $('#settingsColumn').toggle(this.checked); });");
                    Write("});");
                }
            }
        }

        /// <summary>
        /// Saves the submitted permissions. It applies the same caller check as Get, then redirects
        /// back to the users list.
        /// </summary>
        public override void Post()
        {
            var user = this.GetCurrentUser();
            // Callers who are neither Root nor Administrator are redirected before anything is
            // removed or stored.
            if (user == null || (user.Type != UserType.Root && user.Type != UserType.Administrator))
            {
                Response.Redirect(new Users().ToUrl());

                return;
            }

            // Every existing record for this user and business is removed, not just the first one,
            // so at most one remains after the save. ToArray takes a snapshot of the matches
            // before any removal starts.
            foreach (var p in Objects.Get(Guid.Empty).OfType<UserPermissions>().Where(x => x.User == UserID && x.Business == BusinessID).ToArray())
                Objects.Remove(Guid.Empty, p.Key);

            // The new record is built only from Request.Form, so the fields that get set are
            // exactly the ones the form submitted.
            var up = Serialization.Parse<UserPermissions>(Request.Form);
            // A fresh key is assigned on every save. The stored record for a pair gets a new key
            // each time it is edited, instead of reusing the old one.
            up.Key = Guid.NewGuid();
            Objects.Put(Guid.Empty, up);

            // After storing, the browser is redirected to the users list, the same place
            // unauthorised callers are sent.
            Response.Redirect(new Users().ToUrl());
        }
    }
}
