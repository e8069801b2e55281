/*
 * Pairs an empty NakedVueForm for DeliveryNoteFooter with a footer table. The table only supplies
 * its title, the delivery note string, and the new-footer button label.
 */
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.Footers.DeliveryNoteFooters {
   internal sealed class DeliveryNoteFooterForm : NakedVueForm<DeliveryNoteFooter> {
   }

   internal sealed class DeliveryNoteFooters : FooterNakedTable<DeliveryNoteFooter> {

      internal override string GetTitle() {
         return Strings.DeliveryNote;
      }

      internal override string GetButton() {
         return Strings.NewFooter;
      }
   }
}
