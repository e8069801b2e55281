/*
 * Renders the settings page as a list of checkbox tiles, one for each named, visible entry from
 * GetSettings(this, false).GetAll(), sorted by DisplayName. Inline CSS styles the tiles, with
 * checkboxActive for a ticked entry and checkboxInactive for fixed ones. Each ordinary entry is
 * bound by its Name to the Settings model through Knockout css and checked bindings.
 */
using ManagerServer.Extensions;
using HttpFramework;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings
{
    sealed class CustomizeSettings : Form<Manager.Model.Settings>
    {
        protected override string Text { get { return "Settings"; } }

        
        protected override bool IsUpdateOnly
        {
            get { return true; }
        }

        protected override void InnerGet()
        {
            using (Style())
            {
                Write("div#form ul { list-style: none; padding-left: 35px }");
                Write("div#form li { line-height: 20px }");
                Write("div#form label.checkbox { margin: 0px; margin-bottom: 3px; background-color: #fff; color: #666; text-shadow: 1px 1px 0px #fff; padding: 10px; border: 1px solid #ccc; cursor: pointer }");
                Write("div#form label.checkboxInactive { background-color: #ffffee; color: #999; box-shadow: 1px 1px 0px #fff inset }");
                Write("div#form label.checkboxActive { background-color: #ffffdb; color: #333; box-shadow: 1px 1px 0px #fff inset }");
                Write("div#form input[type=checkbox] { margin-left: 0px; margin-right: 10px }");
            }
            using (Div("form"))
            using (Ul(null, null, "padding-left: 0px; margin-bottom: 20px"))
            {
                foreach (var subsystem in ManagerServer.Extensions.SettingsExtensions.GetSettings(this, false).GetAll().OrderBy(x => x.DisplayName))
                {
                    // Skips an entry when it has no name or is hidden.
                    if (string.IsNullOrWhiteSpace(subsystem.Name) || !subsystem.Visible)
                        continue;
                    // For an entry named Invoices this gives css: { checkboxActive: Invoices },
                    // and the checkbox gets checked: Invoices, so ticking it toggles that model
                    // property and the tile's highlight together.
                    string checkedBind = "css: { checkboxActive: " + subsystem.Name + " }";
                    // ChartOfAccounts and UserPermissions get no binding. A null checkedBind gives
                    // them the inactive class and the alternate checkbox arguments below.
                    if (subsystem.Name == "ChartOfAccounts") checkedBind = null;
                    if (subsystem.Name == "UserPermissions") checkedBind = null;
                    using (Li())
                    using (Label(null, "checkbox" + (string.IsNullOrWhiteSpace(checkedBind) ? " checkboxInactive" : ""), null, null, checkedBind))
                    {
                        // Four of these arguments branch on checkedBind, so bound entries and
                        // fixed entries differ only through those slots.
                        InputCheckbox(null, null, null, null, !string.IsNullOrWhiteSpace(checkedBind) ? "true" : null, null, string.IsNullOrWhiteSpace(checkedBind) ? true : null, !string.IsNullOrWhiteSpace(checkedBind) ? "checked: " + subsystem.Name : null, string.IsNullOrWhiteSpace(checkedBind));
                        Write(subsystem.DisplayName);
                    }
                }
            }
        }
    }
}
