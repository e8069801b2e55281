using ManagerServer.Extensions;
using ManagerServer.Globalization;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.TaxCodes
{
  /// <summary>
  /// The tax codes of the business (the settings menu's Tax codes): its active ones with their rates, its own
  /// leading to their form, and the in-built codes it does not use yet, each to be selected.
  /// </summary>
  [NamespaceEntry]
  internal sealed class TaxCodes : HtmlResource
  {
    public override void Get()
    {
      using (new Template(this, Strings.TaxCodes))
      {
        var taxCodes = this.GetActiveTaxCodes();
        var own = Objects.Get(FileID.Value).OfType<Manager.Model.TaxCode>().Select(x => x.Key).ToHashSet();
        using (Div(null, "panel panel-default"))
        {
          using (Div(null, "panel-heading"))
          {
            using (Span(null, "header"))
              Write(Strings.TaxCodes);
            using (A(new TaxCodeForm() { FileID = FileID, Referrer = ToReferrer() }.ToUrl(), null, "btn btn-default btn-sm", "font-weight: bold; margin-left: 10px"))
              Write(Strings.NewTaxCode);
          }
          using (Table(null, "table table-striped"))
          {
            using (THead())
            {
              using (Th(null, null, "width: 1px"))
                Write("");
              using (Th(null))
                Write(Strings.Name);
              using (Th(null, null, "text-align: right"))
                Write(Strings.TaxRate);
            }
            foreach (var x in taxCodes)
            {
              using (Tr())
              {
                using (Td(null, null, "width: 1px; white-space: nowrap"))
                {
                  // Only the business's own codes have a form; in-built ones cannot be edited.
                  if (own.Contains(x.Key))
                    using (A(new TaxCodeForm() { FileID = FileID, Referrer = ToReferrer(), Key = x.Key }.ToUrl(), null, "btn-xs btn-default btn"))
                      Write(Strings.Edit);
                  else if (x.Type == null)
                    using (Span(null, "label label-default", title: Strings.InBuiltTaxCodesCannotBeEdited))
                      Write(Strings.InBuiltTaxCode);
                }
                using (Td(null))
                  Write(x.Name);
                using (Td(null, null, "text-align: right"))
                  Write(x.GetEffectiveRate().ToString("0.##") + "%");
              }
            }
          }
          var inBuilt = Manager.Model.TaxCodes.MasterTaxCodes.Where(x => !taxCodes.Any(y => y.Key == x.Key)).ToArray();
          if (inBuilt.Any())
            using (Div(null, "panel-body"))
            {
              Write(Strings.SelectInBuiltTaxCode + ": ");
              foreach (var x in inBuilt)
                using (A(new InBuiltTaxCodeForm() { FileID = FileID, Referrer = ToReferrer(), Key = x.Key }.ToUrl(), null, "btn-xs btn-default btn", "margin-left: 5px"))
                  Write(x.Code);
            }
        }
      }
    }
  }
}
