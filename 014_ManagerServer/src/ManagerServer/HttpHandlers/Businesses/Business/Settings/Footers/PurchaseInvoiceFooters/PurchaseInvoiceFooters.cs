/*
 * Pairs an empty NakedVueForm for PurchaseInvoiceFooter with a footer table. The table only
 * supplies its title, the purchase invoice string, and the new-footer button label.
 */
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.Footers.PurchaseInvoiceFooters {
   internal sealed class PurchaseInvoiceFooterForm : NakedVueForm<PurchaseInvoiceFooter> {
   }

   internal sealed class PurchaseInvoiceFooters : FooterNakedTable<PurchaseInvoiceFooter> {

      internal override string GetTitle() {
         return Strings.PurchaseInvoice;
      }

      internal override string GetButton() {
         return Strings.NewFooter;
      }
   }
}
