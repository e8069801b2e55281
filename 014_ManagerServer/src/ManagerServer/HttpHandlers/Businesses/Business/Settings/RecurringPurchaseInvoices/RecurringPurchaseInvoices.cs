/*
 * Shows a file's recurring purchase invoices sorted by next issue date. Each row has six cells in
 * GetColumns order: supplier, description, next issue date, interval text, optional termination
 * date and amount. Rows open RecurringPurchaseInvoiceForm for editing, and the title button opens
 * it blank. The amount comes from copying each recurring invoice into a temporary PurchaseInvoice
 * and reading that invoice's balancing general ledger transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;
using Manager.Query.GeneralLedger;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.RecurringPurchaseInvoices {
   [NamespaceEntry]
   internal sealed class RecurringPurchaseInvoices : Table {

      protected override string GetTitle() {
         return Strings.RecurringPurchaseInvoices;
      }

      protected override TitleButton[] GetPrimaryButtons() {
         return new[] {
            new TitleButton {
               Name = Strings.NewRecurringPurchaseInvoice,
               HttpHandler = new RecurringPurchaseInvoiceForm {
                  FileID = FileID
               }
            }
         };
      }

      protected override Column[] GetColumns() {
         return new[] {
            new Column("supplier") { Name = Strings.Supplier },
            new Column("description") { Name = Strings.Description, IsOptional = true },
            new Column("nextIssueDate") { Name = Strings.NextIssueDate, Type = typeof(DateTime) },
            new Column("interval") { Name = Strings.Interval, Type = typeof(int) },
            new Column("termination") { Name = Strings.Termination, Type = typeof(DateTime), IsOptional = true },
            new Column("amount") { Name = Strings.Amount, Type = typeof(decimal), IsBold = true },
         };
      }

      protected override System.Collections.Generic.IEnumerable<Row> GetRows() {
         // Suppliers are indexed by Key once, so each row finds its supplier without rescanning
         // the file. ToDictionary throws if two suppliers share a Key.
         Dictionary<Guid, Supplier> suppliers = ApplicationData.Get(FileID).OfType<Supplier>().ToDictionary(x => x.Key);
         // The object whose Key equals GetGuidByType for this type is left out of the table.
         RecurringPurchaseInvoice[] recurringPurchaseInvoices = ApplicationData.Get(FileID).OfType<RecurringPurchaseInvoice>().Where(x => x.Key != Manager.Model.Object.GetGuidByType(typeof(RecurringPurchaseInvoice))).OrderBy(x => x.NextIssueDate).ToArray();
         // If no invoice has a date-based end with UntilDate set, the termination column stays
         // empty for every row.
         bool untilDate = recurringPurchaseInvoices.Any(x => x.ExpirationType == ExpirationType.Date && x.UntilDate.HasValue);
         Row[] rows = new Row[recurringPurchaseInvoices.Length];
         for(int i = 0; i < rows.Length; i++) {
            RecurringPurchaseInvoice recurringPurchaseInvoice = recurringPurchaseInvoices[i];
            rows[i] = new Row();
            // An invoice with no next issue date is shown as inactive.
            rows[i].Inactive = !recurringPurchaseInvoice.NextIssueDate.HasValue;
            rows[i].Edit = new RecurringPurchaseInvoiceForm {
               FileID = FileID,
               Key = recurringPurchaseInvoice.Key
            };
            rows[i].Cells = new[] {
               new Cell(),
               new Cell(),
               new Cell(),
               new Cell(),
               new Cell(),
               new Cell()
            };
            // Month is the fallback for any PeriodType other than Week or Day.
            string period = Strings.Month;
            if(recurringPurchaseInvoice.PeriodType == Period.Week)
               period = Strings.Week;
            if(recurringPurchaseInvoice.PeriodType == Period.Day)
               period = Strings.Day;
            // A missing supplier reference, or one not found in the dictionary, leaves the first
            // cell empty instead of throwing.
            if(recurringPurchaseInvoice.Supplier.HasValue && suppliers.ContainsKey(recurringPurchaseInvoice.Supplier.Value))
               rows[i].Cells[0].Value = suppliers[recurringPurchaseInvoice.Supplier.Value].NameWithCode;
            rows[i].Cells[1].Value = recurringPurchaseInvoice.Description;
            rows[i].Cells[2].Value = recurringPurchaseInvoice.NextIssueDate;
            // Interval 2 with Period.Week gives the Every string, 2 and the week string joined by
            // spaces. A null Interval is shown as 1.
            rows[i].Cells[3].Value = Strings.Every + " " + (recurringPurchaseInvoice.Interval ?? 1) + " " + period;
            if(untilDate && recurringPurchaseInvoice.ExpirationType == ExpirationType.Date && recurringPurchaseInvoice.UntilDate.HasValue) {
               rows[i].Cells[4].Value = recurringPurchaseInvoice.UntilDate.Value;
               // Both date cells are flagged only when the next issue date is strictly later than
               // UntilDate. Equal dates are not flagged.
               if(recurringPurchaseInvoice.NextIssueDate.HasValue && recurringPurchaseInvoice.NextIssueDate.Value > recurringPurchaseInvoice.UntilDate.Value) {
                  rows[i].Cells[2].IsFlagged = true;
                  rows[i].Cells[4].IsFlagged = true;
               }
            }
            // This invoice is not added to the file here. It exists only so
            // GetGeneralLedgerTransactions can run on the recurring invoice's copied data.
            PurchaseInvoice purchaseInvoice = new();
            Copy(recurringPurchaseInvoice, purchaseInvoice);
            // SingleOrDefault throws if more than one balancing transaction comes back, and yields
            // null if there is none.
            GeneralLedgerTransaction balanced = purchaseInvoice.GetGeneralLedgerTransactions(ApplicationData.Get(FileID)).SingleOrDefault(x => x.IsBalancing);
            // The balancing amount is negated for display, so -150 shows as 150. With no balancing
            // transaction, the cell shows 0 with a null currency.
            rows[i].Cells[5].Value = new CurrencyAmount((balanced?.TransactionAmount ?? 0) * -1, balanced?.TransactionCurrency);
         }
         return rows;
      }
   }
}
