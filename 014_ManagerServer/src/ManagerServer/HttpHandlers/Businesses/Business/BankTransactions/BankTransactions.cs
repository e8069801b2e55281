/*
 * Builds the bank transactions list page for one business file: a title, buttons to import a bank
 * statement, receive money, spend money, and find and recode, plus a table of bank payments and
 * receipts. GetColumns and GetRows build headers and cells in the same order, and both select
 * custom fields the same way, so a change to one must be mirrored in the other. GetRows filters
 * and sorts the transactions, limits them to the current user's permitted bank accounts, and links
 * each row to its edit form and read-only view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankTransactions
{
    internal sealed class BankTransactions : Table
    {
        protected override string GetTitle() => ManagerServer.Globalization.Strings.BankTransactions;

        /// <summary>
        /// The receive and spend buttons set their referrer to the matching view, with
        /// AppendKeyToReferrer set, rather than to this list.
        /// </summary>
        protected override TitleButton[] GetPrimaryButtons() => new[]
        {
            new TitleButton
            {
                Name = ManagerServer.Globalization.Strings.ImportBankStatement,
                HttpHandler = new ImportBankStatementForm { FileID = FileID },
            },
            new TitleButton(),
            new TitleButton
            {
                Name = ManagerServer.Globalization.Strings.ReceiveMoney,
                HttpHandler = new BankReceiptForm
                {
                    FileID = FileID,
                    Referrer = new BankReceiptView { FileID = FileID }.ToReferrer(),
                    AppendKeyToReferrer = true,
                },
            },
            new TitleButton
            {
                Name = ManagerServer.Globalization.Strings.SpendMoney,
                HttpHandler = new BankPaymentForm
                {
                    FileID = FileID,
                    Referrer = new BankPaymentView { FileID = FileID }.ToReferrer(),
                    AppendKeyToReferrer = true,
                },
            },
        };

        protected override string GetGroupButtonText() => ManagerServer.Globalization.Strings.NewBankTransaction;

        /// <summary>
        /// The column order here must match the cell order in GetRows: date, reference,
        /// description, contact, custom fields, bank account, amount, status.
        /// </summary>
        protected override Column[] GetColumns()
        {
            var columns = new List<Column>();
            columns.Add(new Column { Name = ManagerServer.Globalization.Strings.Date, Type = typeof(DateTime) });
            columns.Add(new Column { Name = "#", Type = typeof(int), IsOptional = true });
            columns.Add(new Column { Name = ManagerServer.Globalization.Strings.Description, IsOptional = true });
            columns.Add(new Column { Name = ManagerServer.Globalization.Strings.Contact, IsOptional = true });

            // Only bank-transaction custom fields marked DisplayOnList get a column, ordered by
            // Position and then by Name. GetRows repeats this exact query, so both sides produce
            // the same set in the same order.
            foreach (var customField in Objects.Get(FileID.Value)
                .OfType<Manager.Model.CustomField>()
                .Where(x => x.Type == Manager.Serialization.BankTransaction && x.DisplayOnList)
                .OrderBy(x => x.Position)
                .ThenBy(x => x.Name))
            {
                columns.Add(new Column { Name = customField.Name });
            }

            columns.Add(new Column { Name = ManagerServer.Globalization.Strings.BankAccount });
            columns.Add(new Column { Name = ManagerServer.Globalization.Strings.Amount, Type = typeof(decimal), IsBold = true });
            columns.Add(new Column { Name = ManagerServer.Globalization.Strings.Status, Type = typeof(bool) });
            return columns.ToArray();
        }

        protected override TitleButton[] GetFooterButtons() => new List<TitleButton>
        {
            new TitleButton
            {
                Name = ManagerServer.Globalization.Strings.FindAndRecode,
                HttpHandler = new FindAndRecodeBankTransactions { FileID = FileID },
            },
        }.ToArray();

        protected override IEnumerable<Row> GetRows()
        {
            var customFields = Objects.Get(FileID.Value)
                .OfType<Manager.Model.CustomField>()
                .Where(x => x.Type == Manager.Serialization.BankTransaction && x.DisplayOnList)
                .OrderBy(x => x.Position)
                .ThenBy(x => x.Name)
                .ToArray();

            // Collects every object key that has at least one attachment, so each row can check
            // for attachments with a set lookup instead of rescanning attachments.
            var attachments = new HashSet<Guid>(Objects.Get(FileID.Value)
                .OfType<Manager.Model.Attachment>()
                .Where(x => x.Object.HasValue)
                .Select(x => x.Object.Value)
                .Distinct());

            // Each row's edit form receives this list as its referrer.
            var key = ToReferrer();

            // Keeps only bank payments and receipts, and drops entries whose Transaction key
            // equals the GUID returned for the BankPayment or BankReceipt type itself.
            var transactions = Manager.Query.BankTransactions.GetBankTransactions(Objects, FileID.Value)
                .Where(x => x.Type == Manager.Query.BankTransactions.ItemType.BankPayment ||
                    x.Type == Manager.Query.BankTransactions.ItemType.BankReceipt)
                .Where(x => x.Transaction != typeof(Manager.Model.BankPayment).GetGuidByType() && x.Transaction != typeof(Manager.Model.BankReceipt).GetGuidByType())
                .OrderByDescending(x => x.Status == Manager.Model.Enums.BankClearStatus.Pending)
                .ThenByDescending(x => x.Date)
                .ThenByDescending(x => x.Reference)
                .ThenByDescending(x => x.Amount > 0M)
                .ToArray();

            var permissions = this.GetCurrentUserPermissions();

            // The restriction applies only under custom access with a non-empty account list; a
            // null or empty list leaves every transaction visible. Transactions with no account
            // are dropped under the restriction, because they cannot match the list.
            if (permissions.AccessType == Manager.Model.AccessType.CustomAccess &&
                permissions.BankAccounts2 != null && permissions.BankAccounts2.Length > 0)
            {
                transactions = transactions.Where(x =>
                    x.Account.HasValue && permissions.BankAccounts2.Contains(x.Account.Value)).ToArray();
            }

            var rows = new Row[transactions.Length];

            for (int i = 0; i < rows.Length; i++)
            {
                var transaction = transactions[i];
                rows[i] = new Row();
                rows[i].Attachments = attachments.Contains(transaction.Transaction);

                // Only payments and receipts pass the filter above, so exactly one of these two
                // branches sets Edit and View for each row.
                if (transaction.Type == Manager.Query.BankTransactions.ItemType.BankPayment)
                {
                    rows[i].Edit = new BankPaymentForm
                    {
                        FileID = FileID,
                        Key = transaction.Transaction,
                        Referrer = key,
                    };

                    rows[i].View = new BankPaymentView { FileID = FileID, Key = transaction.Transaction };
                }

                if (transaction.Type == Manager.Query.BankTransactions.ItemType.BankReceipt)
                {
                    rows[i].Edit = new BankReceiptForm
                    {
                        FileID = FileID,
                        Key = transaction.Transaction,
                        Referrer = key,
                    };

                    rows[i].View = new BankReceiptView { FileID = FileID, Key = transaction.Transaction };
                }

                var cells = new List<Cell>();
                cells.Add(new Cell { Value = transaction.Date });
                cells.Add(new Cell { Value = transaction.Reference });
                cells.Add(new Cell { Value = transaction.Description });
                cells.Add(new Cell { Value = transaction.Contact });

                // A custom field missing from a transaction, or a null CustomFields map, yields an
                // empty cell. This keeps the cell count equal to the column count.
                foreach (var customField in customFields)
                {
                    string value = string.Empty;

                    if (transaction.CustomFields != null &&
                        transaction.CustomFields.ContainsKey(customField.Key))
                    {
                        value = transaction.CustomFields[customField.Key];
                    }

                    cells.Add(new Cell { Value = value });
                }

                // A transaction with no account shows the Suspense label and is flagged.
                cells.Add(new Cell
                {
                    Value = transaction.Account.HasValue ?
                    transaction.AccountName : ManagerServer.Globalization.Strings.Suspense,
                    IsFlagged = !transaction.Account.HasValue,
                });

                // Negative amounts are flagged: -50 is flagged, while 0 and 50 are not.
                cells.Add(new Cell { Value = new CurrencyAmount(transaction.Amount, transaction.Currency), IsFlagged = transaction.Amount < 0M });

                // Any status other than Cleared, not only Pending, shows the Pending warning
                // label.
                cells.Add(new Cell
                {
                    Value = transaction.Status != Manager.Model.Enums.BankClearStatus.Cleared ? new SpanLabel
                    {
                        Text = ManagerServer.Globalization.Strings.Pending,
                        Style = SpanLabelStyle.Warning,
                    } : new SpanLabel
                    {
                        Text = ManagerServer.Globalization.Strings.Cleared,
                        Style = SpanLabelStyle.Success,
                    },
                });

                rows[i].Cells = cells.ToArray();
            }

            return rows;
        }
    }
}
