/*
 * Shows a file's recurring journal entries as a table sorted by next issue date. Each row opens
 * RecurringJournalEntryForm for that entry, and the title button opens the form blank. GetRows
 * fills four cells in GetColumns order: narration, next issue date, interval text and an optional
 * termination date. Entries with no next issue date show as inactive. When the next issue date
 * falls after the termination date, both date cells are flagged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.RecurringJournalEntries {
   [NamespaceEntry]
   internal sealed class RecurringJournalEntries : Table {

      protected override string GetTitle() {
         return Strings.RecurringJournalEntries;
      }

      protected override TitleButton[] GetPrimaryButtons() {
         return new[] {
            new TitleButton {
               Name = Strings.NewRecurringJournalEntry,
               HttpHandler = new RecurringJournalEntryForm {
                  FileID = FileID
               }
            }
         };
      }

      protected override Column[] GetColumns() {
         return new[] {
            new Column("narration") { Name = Strings.Narration },
            new Column("nextIssueDate") { Name = Strings.NextIssueDate, Type = typeof(DateTime) },
            new Column("interval") { Name = Strings.Interval, Type = typeof(int) },
            new Column("termination") { Name = Strings.Termination, Type = typeof(DateTime), IsOptional = true },
         };
      }

      protected override System.Collections.Generic.IEnumerable<Row> GetRows() {
         // The entry whose Key equals GetGuidByType for this type is filtered out, so it never
         // becomes a row.
         RecurringJournalEntry[] recurringJournalEntries = ApplicationData.Get(FileID).OfType<RecurringJournalEntry>().Where(x => x.Key != Manager.Model.Object.GetGuidByType(typeof(RecurringJournalEntry))).OrderBy(x => x.NextIssueDate).ToArray();
         // Computed once over all entries. If no entry has a date-based end with UntilDate set,
         // every termination cell stays empty.
         bool untilDate = recurringJournalEntries.Any(x => x.ExpirationType == ExpirationType.Date && x.UntilDate.HasValue);
         Row[] rows = new Row[recurringJournalEntries.Length];
         for(int i = 0; i < rows.Length; i++) {
            RecurringJournalEntry recurringJournalEntry = recurringJournalEntries[i];
            rows[i] = new Row();
            rows[i].Inactive = !recurringJournalEntry.NextIssueDate.HasValue;
            rows[i].Edit = new RecurringJournalEntryForm {
               FileID = FileID,
               Key = recurringJournalEntry.Key
            };
            rows[i].Cells = new[] {
               new Cell(),
               new Cell(),
               new Cell(),
               new Cell()
            };
            // Month is the fallback for any PeriodType other than Week or Day.
            string period = Strings.Month;
            if(recurringJournalEntry.PeriodType == Period.Week)
               period = Strings.Week;
            if(recurringJournalEntry.PeriodType == Period.Day)
               period = Strings.Day;
            rows[i].Cells[0].Value = recurringJournalEntry.Narration;
            rows[i].Cells[1].Value = recurringJournalEntry.NextIssueDate;
            // Interval 3 with Period.Day gives the Every string, 3 and the day string joined by
            // spaces. A null Interval is shown as 1.
            rows[i].Cells[2].Value = Strings.Every + " " + (recurringJournalEntry.Interval ?? 1) + " " + period;
            if(untilDate && recurringJournalEntry.ExpirationType == ExpirationType.Date && recurringJournalEntry.UntilDate.HasValue) {
               rows[i].Cells[3].Value = recurringJournalEntry.UntilDate.Value;
               // Flagging needs a strictly later next issue date. A next issue date one day past
               // UntilDate flags both date cells, while equal dates flag nothing.
               if(recurringJournalEntry.NextIssueDate.HasValue && recurringJournalEntry.NextIssueDate.Value > recurringJournalEntry.UntilDate.Value) {
                  rows[i].Cells[1].IsFlagged = true;
                  rows[i].Cells[3].IsFlagged = true;
               }
            }
         }
         return rows;
      }
   }
}
