/*
 * Form for recurring purchase invoices. When the source object is a PurchaseInvoice, Copy fills
 * the form from it, so the recurring invoice starts with that invoice's data. Any other source is
 * ignored.
 */
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.RecurringPurchaseInvoices {
   internal sealed class RecurringPurchaseInvoiceForm : NakedVueForm<RecurringPurchaseInvoice> {

      protected override void OnSource(RecurringPurchaseInvoice form, Manager.Model.Object source) {
         if(source is PurchaseInvoice purchaseInvoice)
            Copy(purchaseInvoice, form);
      }
   }
}
