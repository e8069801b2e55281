/*
 * Renders an HTML page listing the tracking codes stored under the current FileID, sorted by name.
 * The panel header always carries a button to a new TrackingCodeForm. If no codes exist, a large
 * centred button to the same form is shown instead of a table. Every form link carries FileID and
 * the current page as Referrer.
 */
using ManagerServer.Globalization;
using Manager.Model;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.TrackingCodes
{
  [NamespaceEntry]
  internal sealed class TrackingCodes : HtmlResource
  {
    public override void Get()
    {
      using (new Template(this, Strings.TrackingCodes))
      {
        // ToArray evaluates the sorted query once, because the result is both checked for
        // emptiness and enumerated below.
        var trackingCodes = (from x in Objects.Get(FileID.Value).OfType<TrackingCode>()
                orderby x.Name
                select x).ToArray();
        using (Div(null, "panel panel-default"))
        {
          using (Div(null, "panel-heading"))
          {
            using (Span(null, "header"))
              Write(Strings.TrackingCodes);
            using (A(new TrackingCodeForm() { FileID = FileID, Referrer = ToReferrer() }.ToUrl(), null, "btn btn-default btn-sm", "font-weight: bold; margin-left: 10px"))
              Write(Strings.NewTrackingCode);
          }
          if (!trackingCodes.Any())
          {
            using (Div(null, "well", "text-align: center; padding: 50px"))
              using (A(new TrackingCodeForm() { FileID = FileID, Referrer = ToReferrer() }.ToUrl(), null, "btn btn-primary btn-lg", "font-weight: bold"))
                Write(Strings.NewTrackingCode);
          }
          else
          {
            using (Table(null, "table table-striped"))
            {
              using (THead())
              {
                // The first column holds the edit buttons, so its header shows only a faint icon
                // instead of text.
                using (Th(null, null, "text-align: center"))
                  Img("resources/webalys/_16px/edition-35.png", "opacity: 0.1");
                using (Th(null))
                  Write(Strings.Name);
              }
              foreach (var x in trackingCodes)
              {
                using (Tr())
                {
                  // The 1px width shrinks this cell to fit its button, leaving the remaining width
                  // to the name column.
                  using (Td(null, null, "width: 1px"))
                    using (A(new TrackingCodeForm() { FileID = FileID, Referrer = ToReferrer(), Key = x.Key }.ToUrl(), null, "btn-xs btn-default btn"))
                      Write(Strings.Edit);
                  using (Td(null))
                    Write(x.Name);
                }
              }
            }
          }
        }
      }
    }
  }
}
