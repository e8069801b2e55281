/*
 * Pairs an empty NakedVueForm for SalesQuoteFooter with a footer table. The table only supplies
 * its title, the sales quote string, and the new-footer button label.
 */
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.Footers.SalesQuoteFooters {
   internal sealed class SalesQuoteFooterForm : NakedVueForm<SalesQuoteFooter> {
   }

   internal sealed class SalesQuoteFooters : FooterNakedTable<SalesQuoteFooter> {

      internal override string GetTitle() {
         return Strings.SalesQuote;
      }

      internal override string GetButton() {
         return Strings.NewFooter;
      }
   }
}
