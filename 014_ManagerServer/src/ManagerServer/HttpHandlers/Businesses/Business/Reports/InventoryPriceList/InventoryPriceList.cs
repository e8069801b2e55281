/*
 * Lists the stored inventory price list reports, sorted by name, as a table. Each row has an edit
 * link to InventoryPriceListForm with the report's Key and a view link to InventoryPriceListView.
 * A new-report link to the same form without a Key appears in the header, and again as the only
 * content when there are no reports. The form links carry this page as the Referrer.
 */
using System.Linq;
using HttpFramework;
using ManagerServer.Globalization;
using Manager.Model;
using ManagerServer.HttpHandlers.Business.InventoryPriceList;
namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.InventoryPriceList
{
  internal sealed class InventoryPriceList : HtmlResource
  {
    public override void Get()
    {
      using (new Template(this, Strings.InventoryPriceList))
      {
        var reports =
          Objects.Get(this.FileID.Value)
            .OfType<Manager.Model.InventoryPriceList>()
            .OrderBy(x => x.Name)
            .ToArray();

        using (this.Div(null, "panel panel-default"))
        {
          using (this.Div(null, "panel-heading"))
          {
            using (this.Span(null, "header"))
            {
              this.Write(Strings.InventoryPriceList);
            }
            // With no Key set, the form link starts a new report rather than editing an existing
            // one.
            using (this.A(new InventoryPriceListForm { FileID = this.FileID, Referrer = this.ToReferrer() }.ToUrl(), null, "btn btn-default btn-sm", "font-weight: bold; margin-left: 10px"))
            {
              this.Write(Strings.NewReport);
            }
          }
          if (!reports.Any())
          {
            using (this.Div(null, "well", "text-align: center; padding: 50px"))
            {
              using (this.A(new InventoryPriceListForm { FileID = this.FileID, Referrer = this.ToReferrer() }.ToUrl(), null, "btn btn-primary btn-lg", "font-weight: bold"))
              {
                this.Write(Strings.NewReport);
              }
            }
            // Returning here skips the table entirely, so an empty list shows only the large
            // new-report button.
            return;
          }
          using (this.Table(null, "table table-striped"))
          {
            using (this.THead())
            {
              using (this.Tr())
              {
                // These icon headers label the edit and view button columns that each row fills
                // below.
                using (this.Th(null, null, "text-align: center")) this.Img("resources/webalys/_16px/edition-35.png", "opacity: 0.1");
                using (this.Th(null, null, "text-align: center")) this.Img("resources/webalys/_16px/edition-29.png", "opacity: 0.1");
                using (this.Th()) this.Write(Strings.Name);
                using (this.Th()) this.Write(Strings.Filter);
              }
            }
            foreach (var report in reports)
            {
              using (this.Tr())
              {
                using (this.Td(null, null, "width: 1px"))
                {
                  using (this.A(new InventoryPriceListForm { FileID = this.FileID, Key = report.Key, Referrer = this.ToReferrer() }.ToUrl(), null, "btn-xs btn-default btn"))
                  {
                    this.Write(Strings.Edit);
                  }
                }
                using (this.Td(null, null, "width: 1px"))
                {
                  using (this.A(new InventoryPriceListView { FileID = this.FileID, Key = report.Key }.ToUrl(), null, "btn-xs btn-default btn"))
                  {
                    this.Write(Strings.View);
                  }
                }
                using (this.Td()) this.Write(report.Name);
                using (this.Td())
                {
                  // The filter text is shown only when filtering by custom field is switched on
                  // and a custom field is actually chosen. Otherwise the cell is left blank, even
                  // if Filter holds a value.
                  if (report.FilterByCustomField && report.CustomField.HasValue)
                  {
                    this.Write(report.Filter);
                  }
                }
              }
            }
          }

        }
      }
    }
  }
}
