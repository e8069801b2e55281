/*
 * Pairs an empty NakedVueForm for PurchaseQuoteFooter with a footer table. The table only supplies
 * its title, the purchase quote string, and the new-footer button label.
 */
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.Footers.PurchaseQuoteFooters {
   internal sealed class PurchaseQuoteFooterForm : NakedVueForm<PurchaseQuoteFooter> {
   }

   internal sealed class PurchaseQuoteFooters : FooterNakedTable<PurchaseQuoteFooter> {

      internal override string GetTitle() {
         return Strings.PurchaseQuote;
      }

      internal override string GetButton() {
         return Strings.NewFooter;
      }
   }
}
