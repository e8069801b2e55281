/*
 * Renders the inventory value movement report pages: an edit form for the report's from date, to
 * date and optional description, and a list of the saved reports of the current file. The form
 * fills both dates with today only when it has no Key, so new reports start with a one-day range
 * and edits keep their stored dates. The list reads every object of the file, keeps the inventory
 * value movements and orders them by From. Create links open the form with the report view as
 * referrer and AppendKeyToReferrer set, while the edit links in each row use this list as
 * referrer.
 */
using System.Linq;
using HttpFramework;

using Manager.Model;

using ManagerServer.Extensions;

using Strings = ManagerServer.Globalization.Strings;
namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.InventoryValueMovement
{
    sealed class InventoryValueMovementForm : Form<Manager.Model.InventoryValueMovement>
    {
        protected override string Text => Strings.InventoryValueMovement;

        /// <summary>
        /// Runs only for a new report, since an edit has a Key; editing a saved report leaves its
        /// From and To unchanged.
        /// </summary>
        protected override void PreGet(Manager.Model.InventoryValueMovement o)
        {
            if (!this.Key.HasValue)
            {
                o.From = Manager.DateTimeWithTimeZone.Today;
                o.To = Manager.DateTimeWithTimeZone.Today;
            }
        }
        /// <summary>
        /// Draws three form groups in a fixed order. From and To are bound through nameof, so
        /// renaming a model property keeps the binding in step. Description goes through a "value:
        /// Description" bind expression instead.
        /// </summary>
        protected override void InnerGet()
        {
            using (Div(@class: "form-group"))
            {
                using (Label())
                    Write(Strings.FromDate);

                using (Div(@class: "controls"))
                    InputDate(nameof(Manager.Model.InventoryValueMovement.From));
            }

            using (Div(@class: "form-group"))
            {
                using (Label())
                    Write(Strings.ToDate);

                using (Div(@class: "controls"))
                    InputDate(nameof(Manager.Model.InventoryValueMovement.To));
            }

            using (Div(@class: "form-group"))
            {
                using (Label())
                    Write(Strings.Description);

                InputText(@class: "form-control input-sm", placeholder: Strings.Optional, style: "width: 300px", @bind: "value: " + nameof(Manager.Model.InventoryValueMovement.Description));
            }
        }
    }
    sealed class InventoryValueMovementList : HtmlResource
    {
        public override void Get()
        {
            using (new Template(this, Strings.InventoryValueMovement))
            {
                // Materialised once so Any and Length do not re-run the query. LINQ OrderBy is
                // stable and ascending, so a report from 1 January comes before one from 1 March,
                // and reports with equal From keep the stored order.
                var valueMovements = Objects.Get(FileID.Value).OfType<Manager.Model.InventoryValueMovement>().OrderBy(x => x.From).ToArray();

                using (Div(@class: "panel panel-default"))
                {
                    using (Div(@class: "panel-heading"))
                    {
                        using (Span(@class: "header"))
                            Write(Strings.InventoryMovement);

                        // The new report button in the header appears whether or not the list is
                        // empty. Its referrer is a view of this file with no Key.
                        var createReport = new InventoryValueMovementForm() { FileID = FileID, Referrer = new InventoryValueMovementView() { FileID = FileID }.ToReferrer(), AppendKeyToReferrer = true };
                        using (A(href: createReport.ToUrl(), @class: "btn btn-default btn-sm", style: "font-weight: bold; margin-left: 10px"))
                            Write(Strings.NewReport);
                    }

                    // With no reports, a large centred create button takes the place of the table,
                    // built the same way as the header button.
                    if (!valueMovements.Any())
                    {
                        using (Div(@class: "well", style: "text-align: center; padding: 50px"))
                        {
                            var createReport = new InventoryValueMovementForm() { FileID = FileID, Referrer = new InventoryValueMovementView() { FileID = FileID }.ToReferrer(), AppendKeyToReferrer = true };
                            using (A(href: createReport.ToUrl(), @class: $"btn btn-primary btn-lg", style: "font-weight: bold"))
                                Write(Strings.NewReport);
                        }
                    }
                    else
                    {
                        using (Table(@class: "table table-striped"))
                        {
                            using (THead())
                            {
                                using (Tr())
                                {
                                    using (Th(style: "text-align: center"))
                                        Img(src: "resources/webalys/_16px/edition-35.png", style: "opacity: 0.1");

                                    using (Th(style: "text-align: center"))
                                        Img(src: "resources/webalys/_16px/edition-29.png", style: "opacity: 0.1");

                                    using (Th(style: "width: 1px; text-align: center; white-space: nowrap"))
                                        Write(Strings.FromDate);

                                    using (Th(style: "width: 1px; text-align: center; white-space: nowrap"))
                                        Write(Strings.ToDate);

                                    using (Th())
                                        Write(Strings.Description);
                                }
                            }
                            // Each report becomes one row. Its edit link sets Key so the form
                            // loads that report, and its view link carries the same Key.
                            for (var i = 0; i < valueMovements.Length; i++)
                            {
                                var valueMovement = valueMovements[i];
                                using (Tr())
                                {
                                    using (Td(style: "width: 1px"))
                                    {
                                        var createReport = new InventoryValueMovementForm() { FileID = FileID, Key = valueMovement.Key, Referrer = ToReferrer() };
                                        using (A(href: createReport.ToUrl(), @class: "btn-xs btn-default btn"))
                                            Write(Strings.Edit);
                                    }
                                    using (Td(style: "width: 1px"))
                                    {
                                        var createReport = new InventoryValueMovementView() { FileID = FileID, Key = valueMovement.Key };
                                        using (A(href: createReport.ToUrl(), @class: "btn-xs btn-default btn"))
                                            Write(Strings.View);
                                    }
                                    using (Td(style: "text-align: center; width: 100px; white-space: nowrap"))
                                        Write(valueMovement.From.ToLocalShortDisplayString());

                                    using (Td(style: "text-align: center; width: 100px; white-space: nowrap"))
                                        Write(valueMovement.To.ToLocalShortDisplayString());

                                    // Description is free text typed into the form, so it is
                                    // HTML-encoded before it is written. The two dates are shown
                                    // in their local short display form.
                                    using (Td())
                                        Write(System.Net.WebUtility.HtmlEncode(valueMovement.Description));
                                }
                            }
                        } // Table
                    }
                } // Panel
            }
        }
    }
}
