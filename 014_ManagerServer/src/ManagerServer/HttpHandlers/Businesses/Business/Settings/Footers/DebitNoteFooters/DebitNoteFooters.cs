/*
 * Pairs an empty NakedVueForm for DebitNoteFooter with a footer table. The table supplies only the
 * debit note title and the new-footer button label.
 */
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.Footers.DebitNoteFooters {
   internal sealed class DebitNoteFooterForm : NakedVueForm<DebitNoteFooter> {
   }

   internal sealed class DebitNoteFooters : FooterNakedTable<DebitNoteFooter> {

      internal override string GetTitle() {
         return Strings.DebitNote;
      }

      internal override string GetButton() {
         return Strings.NewFooter;
      }
   }
}
