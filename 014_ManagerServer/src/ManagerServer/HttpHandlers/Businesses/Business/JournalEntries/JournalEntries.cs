using ManagerServer.Extensions;
using System.Collections.Generic;
using System.Linq;
using Manager.Model;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.JournalEntries
{
    /// <summary>The journal entries of the business, newest first, each with the total of its debits.</summary>
    public sealed class JournalEntries : Table
    {
        protected override string GetTitle() => Strings.JournalEntry;

        protected override TitleButton[] GetPrimaryButtons() => new[]
        {
            new TitleButton { Name = Strings.NewJournalEntry, HttpHandler = new JournalEntryForm { FileID = FileID, Referrer = ToReferrer() } },
        };

        protected override Column[] GetColumns() => new[]
        {
            new Column { Name = Strings.Date, Type = typeof(System.DateTime) },
            new Column { Name = Strings.Reference },
            new Column { Name = Strings.Narration },
            new Column { Name = Strings.Amount, Type = typeof(decimal), Sum = true },
        };

        protected override IEnumerable<Row> GetRows()
        {
            var referrer = ToReferrer();
            return Objects.Get(FileID.Value).OfType<JournalEntry>().Where(o => !o.IsFormDefault()).OrderByDescending(x => x.Date).Select(x => new Row
            {
                Edit = new JournalEntryForm { FileID = FileID, Key = x.Key, Referrer = referrer },
                Cells = new[]
                {
                    new Cell { Value = x.Date },
                    new Cell { Value = x.Reference },
                    new Cell { Value = x.Narration },
                    new Cell { Value = (x.Lines ?? new JournalEntry.Line[0]).Sum(y => y.Debit ?? 0m) },
                },
            }).ToArray();
        }
    }
}
