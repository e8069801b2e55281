/*
 * Pairs an empty NakedVueForm for SalesOrderFooter with a footer table. The table only supplies
 * its title, the sales order string, and the new-footer button label.
 */
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.Footers.SalesOrderFooters {
   internal sealed class SalesOrderFooterForm : NakedVueForm<SalesOrderFooter> {
   }

   internal sealed class SalesOrderFooters : FooterNakedTable<SalesOrderFooter> {

      internal override string GetTitle() {
         return Strings.SalesOrder;
      }

      internal override string GetButton() {
         return Strings.NewFooter;
      }
   }
}
