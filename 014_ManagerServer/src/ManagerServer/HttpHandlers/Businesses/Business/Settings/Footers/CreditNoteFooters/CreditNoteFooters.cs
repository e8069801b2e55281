/*
 * Pairs an empty NakedVueForm for CreditNoteFooter with a footer table. The table only supplies
 * its title, the credit note string, and the new-footer button label.
 */
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.Footers.CreditNoteFooters {
   internal sealed class CreditNoteFooterForm : NakedVueForm<CreditNoteFooter> {
   }

   internal sealed class CreditNoteFooters : FooterNakedTable<CreditNoteFooter> {

      internal override string GetTitle() {
         return Strings.CreditNote;
      }

      internal override string GetButton() {
         return Strings.NewFooter;
      }
   }
}
