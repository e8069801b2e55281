/*
 * Pairs an empty NakedVueForm for GoodsReceiptFooter with a footer table. The table only supplies
 * its title, the goods receipt string, and the new-footer button label.
 */
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.Footers.GoodsReceiptFooters {
   internal sealed class GoodsReceiptFooterForm : NakedVueForm<GoodsReceiptFooter> {
   }

   internal sealed class GoodsReceiptFooters : FooterNakedTable<GoodsReceiptFooter> {

      internal override string GetTitle() {
         return Strings.GoodsReceipt;
      }

      internal override string GetButton() {
         return Strings.NewFooter;
      }
   }
}
