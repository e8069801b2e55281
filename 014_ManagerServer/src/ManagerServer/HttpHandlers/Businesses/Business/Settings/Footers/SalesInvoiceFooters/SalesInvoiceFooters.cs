/*
 * Pairs an empty NakedVueForm for SalesInvoiceFooter with a footer table. The table only supplies
 * its title, the sales invoice string, and the new-footer button label.
 */
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.Footers.SalesInvoiceFooters {
   internal sealed class SalesInvoiceFooterForm : NakedVueForm<SalesInvoiceFooter> {
   }

   internal sealed class SalesInvoiceFooters : FooterNakedTable<SalesInvoiceFooter> {

      internal override string GetTitle() {
         return Strings.SalesInvoice;
      }

      internal override string GetButton() {
         return Strings.NewFooter;
      }
   }
}
