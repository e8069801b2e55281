/*
 * Pairs an empty NakedVueForm for PurchaseOrderFooter with a footer table. The table only supplies
 * its title, the purchase order string, and the new-footer button label.
 */
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.Footers.PurchaseOrderFooters {
   internal sealed class PurchaseOrderFooterForm : NakedVueForm<PurchaseOrderFooter> {
   }

   internal sealed class PurchaseOrderFooters : FooterNakedTable<PurchaseOrderFooter> {

      internal override string GetTitle() {
         return Strings.PurchaseOrder;
      }

      internal override string GetButton() {
         return Strings.NewFooter;
      }
   }
}
