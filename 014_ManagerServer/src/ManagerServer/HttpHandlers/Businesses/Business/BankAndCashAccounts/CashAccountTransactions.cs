/*
 * Builds the transaction register table for one cash account. The title names the account, two
 * buttons open receipt and payment forms preset to it, and the rows come from general ledger
 * entries posted to cash on hand for that account. Each row links to the edit and view handlers of
 * its source transaction and notes whether that transaction has an attachment. The amount column
 * is summed and marked as a balance column.
 */
namespace ManagerServer.HttpHandlers.Businesses.Business.BankAndCashAccounts;

using System;
using System.Collections.Generic;
using System.Linq;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using ManagerServer.HttpHandlers.Businesses.Business.CashTransactions;

internal sealed class CashAccountTransactions : Table
{
    /// <summary>
    /// Key of the cash account whose entries are listed; it is also passed to both new-transaction
    /// forms.
    /// </summary>
    public Guid CashAccount;

    protected override TitleButton[] GetPrimaryButtons()
    {
        return
        [
            new TitleButton
            {
                Name = Strings.NewReceipt,
                HttpHandler = new CashReceiptForm
                {
                    FileID = this.FileID,
                    CashAccount = this.CashAccount
                }
            },
            new TitleButton
            {
                Name = Strings.NewPayment,
                HttpHandler = new CashPaymentForm
                {
                    FileID = this.FileID,
                    CashAccount = this.CashAccount
                }
            }
        ];
    }

    protected override string GetTitle()
    {
        // Returns an empty title when the file has no data or when no cash account has this key.
        var account = ApplicationData.Get(this.FileID)
            ?.OfType<CashAccount>()
            .SingleOrDefault(x => x.Key == this.CashAccount);

        if (account == null)
        {
            return Strings.Empty;
        }

        return account.NameWithCode + " — " + Strings.Balance;
    }

    protected override Column[] GetColumns()
    {
        const bool balance = true;

        return
        [
            new Column("date")
            {
                Name = Strings.Date,
                Type = typeof(DateTime)
            },

            new Column("transaction")
            {
                Name = Strings.Transaction,
                Type = typeof(int)
            },

            new Column("account")
            {
                Name = Strings.Account
            },

            new Column("description")
            {
                Name = Strings.Description
            },

            new Column("amount")
            {
                Name = Strings.Amount,
                Type = typeof(decimal),
                IsBold = true,
                Sum = true,
                Banner = true,
                Balance = balance
            }
        ];
    }

    protected override IEnumerable<Row> GetRows()
    {
        var rows = new List<Row>();

        // Keys of every object that has at least one attachment, gathered once so that each row's
        // check is a set lookup.
        var documentsWithAttachments = new HashSet<Guid>(ApplicationData.Get(this.FileID)
            !.OfType<Attachment>()
            .Where(x => x.Object.HasValue)
            .Select(x => x.Object!.Value)
            .Distinct());

        // Newest dates come first. On the same date, positive amounts come before negative ones
        // because true sorts above false in a descending order, then rows sort by transaction
        // name.
        foreach (var transaction in new Manager.Query.GeneralLedger.GeneralLedger(this.FileID)
                     .Where(x =>
                         x.GeneralLedgerAccount.IsCashOnHand && x.CashAccount?.Key == this.CashAccount)
                     .OrderByDescending(x => x.Date)
                     .ThenByDescending(x => x.AccountAmount > 0)
                     .ThenBy(x => x.Transaction?.GetName())
                     .ToArray())
        {
            var editHandler = TransactionViewer.GetEditHandler(this.FileID, transaction.Transaction);
            var viewHandler = TransactionViewer.GetViewHandler(this.FileID, transaction.Transaction);

            var account = string.Empty;

            // For these five transaction types the account column lists each distinct non-tax
            // contra account, so a payment with two Rent lines and a tax line shows just Rent.
            if (transaction.Transaction is Receipt || transaction.Transaction is Payment || transaction.Transaction is CashTransaction || transaction.Transaction is BankReceipt || transaction.Transaction is BankPayment)
            {
                account = string.Join(", ", transaction.ContraTransactions
                    .Where(x => !x.IsTaxTransaction).Select(x => x.Account).Distinct());
            }

            // A transfer shows only its first contra account, and other transaction types leave
            // the column empty.
            if (transaction.Transaction is InterAccountTransfer)
            {
                account = transaction.ContraTransactions[0].Account;
            }

            // Description and contact are joined with a dash, skipping blank parts, and negative
            // amounts are flagged.
            rows.Add(new Row
            {
                Attachments = documentsWithAttachments.Contains(transaction.Transaction!.Key),
                Edit = editHandler,
                View = viewHandler,

                Cells =
                [
                    new Cell { Value = transaction.Date },
                    new Cell { Value = transaction.Transaction?.TransactionName },
                    new Cell { Value = account },

                    new Cell
                    {
                        Value = string.Join(" — ",
                            new[] { transaction.Description, transaction.Contact }.Where(x =>
                                !string.IsNullOrWhiteSpace(x)))
                    },

                    new Cell { Value = transaction.AccountAmount, IsFlagged = transaction.AccountAmount < 0 }
                ]
            });
        }

        return rows.ToArray();
    }
}
