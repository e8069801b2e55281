/*
 * Lists the current file's expense claim payers as a one-column table of names. The primary button
 * opens ExpenseClaimsPayerForm without a Key, and every row's edit link opens the same form with
 * that payer's Key. Both pass FileID and a referrer from ToReferrer().
 */
using ManagerServer.Globalization;
using Manager.Model;
using System.Collections.Generic;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.ExpenseClaimPayers
{
    [NamespaceEntry]
    sealed class ExpenseClaimsPayers : Table
    {
        protected override string GetTitle()
        {
            return Strings.ExpenseClaimPayers;
        }

        protected override TitleButton[] GetPrimaryButtons()
        {
            return new[]
            {
                new TitleButton
                {
                    Name = "New Expense Claim Payer",
                    HttpHandler = new ExpenseClaimsPayerForm { FileID = FileID, Referrer = ToReferrer() }
                }
            };
        }

        protected override Column[] GetColumns()
        {
            return new[]
            {
                new Column { Name = Strings.Name }
            };
        }

        protected override IEnumerable<Row> GetRows()
        {
            // FileID.Value throws if FileID has no value. Payers are sorted by Name and turned
            // into an array, so its length can size the row array.
            var objects = Objects.Get(FileID.Value).OfType<ExpenseClaimsPayer>().OrderBy(x => x.Name).ToArray();
            var rows = new Row[objects.Length];
            
            for(var i = 0; i < rows.Length; i ++)
            {
                rows[i] = new Row();
                rows[i].Edit = new ExpenseClaimsPayerForm { FileID = FileID, Key = objects[i].Key, Referrer = ToReferrer() };
                rows[i].Cells = new[]
                {
                    new Cell { Value = objects[i].Name },
                };
            }

            return rows;
        }
    }
}
