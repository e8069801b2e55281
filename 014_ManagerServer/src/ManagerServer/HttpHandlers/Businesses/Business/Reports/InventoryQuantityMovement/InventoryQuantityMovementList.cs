/*
 * Renders the page that lists a file's inventory quantity movement reports inside the shared page
 * template. The reports are read from the file's objects, sorted by their From date, and shown in
 * a panel whose heading always carries a New Report button. When there are no reports, the body is
 * a single large New Report button. Otherwise it is a striped table with one row per report,
 * holding Edit and View links, the two dates and the description. Every link carries the current
 * FileID, so the target resources work on the same file.
 */
namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.InventoryQuantityMovement
{
    using HttpFramework;
    using HttpFramework.Html;
    using Manager;
    using ManagerServer.Globalization;
    using Manager.Model;
    using ManagerServer.Extensions;
    using System;
    using System.Linq;

    internal sealed class InventoryQuantityMovementList : HtmlResource
    {
        public override void Get()
        {
            using (new Template(this, Strings.InventoryQuantityMovement))
            {
                // Uses FileID.Value, so the page needs a file id. Filtering by type keeps only
                // movement reports, and ToArray builds the sorted result once so the emptiness
                // check and the row loop share it.
                var Reports = this.Objects.Get(this.FileID.Value).OfType<Manager.Model.InventoryQuantityMovement>().OrderBy(x => x.From).ToArray();

                using (var Panel = this.Div("panel panel-default"))
                {
                    using (this.Div("panel-heading"))
                    {
                        using (this.Span("header"))
                            this.Write(Strings.InventoryMovement);

                        // The new-report form is given a referrer built from the View resource
                        // with no Key, and AppendKeyToReferrer is set to true. The empty-state
                        // button below builds the same URL again.
                        var NewUrl = new InventoryQuantityMovementForm() { FileID = this.FileID, Referrer = new InventoryQuantityMovementView() { FileID = this.FileID }.ToReferrer(), AppendKeyToReferrer = true }.ToUrl();
                        using (this.A(href: NewUrl, css_class: "btn btn-default btn-sm", style: "font-weight: bold; margin-left: 10px"))
                            this.Write(Strings.NewReport);
                    }

                    // With no reports, a centred call to action replaces the table, so an empty
                    // table is never rendered.
                    if (!Reports.Any())
                        using (this.Div(style: "text-align: center; padding: 50px", css_class: "well"))
                        {
                            var NewUrl = new InventoryQuantityMovementForm() { FileID = this.FileID, Referrer = new InventoryQuantityMovementView() { FileID = this.FileID }.ToReferrer(), AppendKeyToReferrer = true }.ToUrl();
                            using (this.A(href: NewUrl, css_class: "btn btn-primary btn-lg", style: "font-weight: bold"))
                                this.Write(Strings.NewReport);
                        }

                    else
                        using (this.Table("table table-striped"))
                        {
                            using (this.THead())
                                using (var TR = this.Tr())
                                {
                                    // The two faded icon headers sit above the Edit and View link
                                    // columns, which have no text header.
                                    using (this.Th(style: "text-align: center"))
                                        this.Img("resources/webalys/_16px/edition-35.png", style: "opacity: 0.1");
                                    using (this.Th(style: "text-align: center"))
                                        this.Img("resources/webalys/_16px/edition-29.png", style: "opacity: 0.1");
                                    // A 1px width with nowrap makes the date columns shrink to fit
                                    // their content, leaving the remaining width to the
                                    // Description column.
                                    using (this.Th(style: "width: 1px; text-align: center; white-space: nowrap"))
                                        this.Write(Strings.FromDate);
                                    using (this.Th(style: "width: 1px; text-align: center; white-space: nowrap"))
                                        this.Write(Strings.ToDate);
                                    using (this.Th())
                                        this.Write(Strings.Description);
                                }

                            foreach (var Report in Reports)
                            {
                                using (var TR = this.Tr())
                                {
                                    using (this.Td(style: "width: 1px"))
                                    {
                                        // The edit link passes this list as its referrer, while
                                        // the new-report links point at the View resource.
                                        var EditUrl = new InventoryQuantityMovementForm() { FileID = this.FileID, Key = Report.Key, Referrer = this.ToReferrer() }.ToUrl();
                                        using (this.A(href: EditUrl, css_class: "btn-xs btn-default btn"))
                                            this.Write(Strings.Edit);
                                    }
                                    using (this.Td(style: "width: 1px"))
                                    {
                                        var ViewUrl = new InventoryQuantityMovementView() { FileID = this.FileID, Key = Report.Key }.ToUrl();
                                        using (this.A(href: ViewUrl, css_class: "btn-xs btn-default btn"))
                                            this.Write(Strings.View);
                                    }
                                    using (this.Td(style: "text-align: center; width: 100px; white-space: nowrap"))
                                        this.Write(Report.From.ToLocalShortDisplayString());
                                    using (this.Td(style: "text-align: center; width: 100px; white-space: nowrap"))
                                        this.Write(Report.To.ToLocalShortDisplayString());
                                    // The description is written through HtmlEncode, so any markup
                                    // characters in it appear as text rather than being parsed as
                                    // HTML.
                                    using (this.Td())
                                        this.Write(System.Net.WebUtility.HtmlEncode(Report.Description));
                                }
                            }
                        }
                }
            }
        }
    }
}
