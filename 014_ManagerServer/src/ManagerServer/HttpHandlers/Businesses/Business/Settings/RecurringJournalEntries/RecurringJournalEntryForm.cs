/*
 * Empty subclass that binds NakedVueForm to the RecurringJournalEntry model.
 */
using Manager;
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.RecurringJournalEntries {
   internal sealed class RecurringJournalEntryForm : NakedVueForm<RecurringJournalEntry> {
   }
}
