/*
 * Builds the bank account list as a table with one row per bank account the current user may see,
 * sorted by its display text. Each row shows code, name, the custom fields flagged for the list, a
 * count of uncategorized payment and receipt lines, cleared and pending balances, remaining credit
 * and the last fully reconciled statement date. GetRows adds cells in the same order GetColumns
 * declares columns, and both filter and sort custom fields the same way. Most cells link to a
 * drill-down handler, and the title and footer buttons open a new-account form and a conversion
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;
using Manager.Query;
using ManagerServer.Extensions;
using ManagerServer.HttpHandlers.Businesses.Business.BankAccounts.BankTransactions;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankAccounts
{
  public sealed class BankAccounts : Table
  {
    protected override string GetTitle()
    {
      return Strings.BankAccounts;
    }

    protected override bool Searchable()
    {
      return false;
    }

    protected override TitleButton[] GetPrimaryButtons()
    {
      return new []
      {
        new TitleButton
        {
          Name = Strings.NewBankAccount,
          HttpHandler = new BankAccountForm
          {
            FileID = FileID,
            Referrer = ToReferrer()
          }
        }
      };
    }

    protected override TitleButton[] GetFooterButtons()
    {
      return new []
      {
        new TitleButton
        {
          Name = Strings.Convert,
          HttpHandler = new ConvertIntoCashAccount
          {
            FileID = FileID.Value
          }
        }
      };
    }

    protected override Column[] GetColumns()
    {
      var columns = new List<Column>
      {
        new Column
        {
          Name = Strings.Code,
          IsOptional = true,
          Type = typeof(int)
        },
        new Column
        {
          Name = Strings.Name,
        }
      };

      // This filter and order must match the custom field query in GetRows, or custom field values
      // would sit under the wrong headings.
      var customFields = Objects.Get(FileID.Value)
        .OfType<CustomField>()
        .Where(x => x.Type == Manager.Serialization.BankAccount && x.DisplayOnList)
        .OrderBy(x => x.Position)
        .ThenBy(x => x.Name);

      foreach (var customField in customFields)
      {
        columns.Add(new Column
        {
          Name = customField.Name
        });
      }

      // The uncategorized, balance, pending, actual balance and credit columns are declared with
      // Sum set, and all except the statement balance are optional.
      columns.Add(new Column
      {
        Name = Strings.Uncategorized,
        Type = typeof(int),
        Sum = true,
        IsOptional = true
      });

      columns.Add(new Column
      {
        Name = Strings.StatementBalance,
        Type = typeof(decimal),
        Sum = true
      });

      columns.Add(new Column
      {
        Name = Strings.PendingDeposits,
        Type = typeof(decimal),
        IsOptional = true,
        Sum = true
      });

      columns.Add(new Column
      {
        Name = Strings.PendingWithdrawals,
        Type = typeof(decimal),
        IsOptional = true,
        Sum = true
      });

      columns.Add(new Column
      {
        Name = Strings.ActualBalance,
        Type = typeof(decimal),
        IsOptional = true,
        Sum = true,
        IsBold = true
      });

      columns.Add(new Column
      {
        Name = Strings.AvailableCredit,
        Type = typeof(decimal),
        Sum = true,
        IsOptional = true
      });

      columns.Add(new Column
      {
        Name = Strings.LastReconciliation,
        Type = typeof(DateTime),
        IsUnsortable = true
      });

      return columns.ToArray();
    }

    protected override IEnumerable<Row> GetRows()
    {
      var referrer = ToReferrer();
      var baseCurrency = this.GetBaseCurrencyGuid();
      // Rows follow the account's ToString text, not its code.
      var bankAccounts = this.GetBankAccountsAfterUserPermissions().OrderBy(x => x.ToString()).ToArray();
      var customFields = Objects.Get(FileID.Value).OfType<CustomField>()
        .Where(x => x.Type == Manager.Serialization.BankAccount && x.DisplayOnList)
        .OrderBy(x => x.Position)
        .ThenBy(x => x.Name)
        .ToArray();

      // Transactions for every account in the file are loaded once here and filtered per account
      // inside the loop.
      var transactions = Manager.Query.BankTransactions.GetBankTransactions(Objects, FileID.Value);

      var reconciliations = Objects.Get(FileID.Value).OfType<BankReconciliationStatement>().ToArray();
      var reconciliationItems = this.GetBankReconciliationItems();

      // The credit column gets values only if at least one account has a positive limit; otherwise
      // every row's credit cell is null.
      var showBankAccountCreditLimit = bankAccounts.Any(x => x.CreditLimit.HasValue && x.CreditLimit.Value > 0);
      // This flag covers the whole file, so one pending transaction on any account makes the
      // actual balance cell appear on every row.
      var hasPendingTransactions = transactions.Any(x => x.Status == BankClearStatus.Pending);

      var payments = Objects.Get(FileID.Value).OfType<BankPayment>().ToArray();
      var receipts = Objects.Get(FileID.Value).OfType<BankReceipt>().ToArray();

      var rows = new List<Row>();
      foreach (var bankAccount in bankAccounts)
      {
        // The currency falls back to the base currency, but when no base currency exists every
        // amount is shown with a null currency, even for accounts that have their own.
        var currency = bankAccount.Currency ?? baseCurrency;
        if (baseCurrency == null)
        {
          currency = null;
        }

        // Counts payment and receipt lines on this account with a non-zero amount and neither an
        // item nor an account set; documents whose Lines is null are skipped.
        var uncategorized = 0;
        uncategorized += payments.Where(x => x.BankAccount == bankAccount.Key && x.Lines != null)
            .SelectMany(x => x.Lines)
            .Where(x => x.Amount != 0)
            .Where(x => x.Item == null)
            .Where(x => x.Account == null)
            .Count();
        uncategorized += receipts.Where(x => x.BankAccount == bankAccount.Key && x.Lines != null)
          .SelectMany(x => x.Lines)
          .Where(x => x.Amount != 0)
          .Where(x => x.Item == null)
          .Where(x => x.Account == null)
          .Count();

        // Only cleared transactions make up the statement balance; pending ones are split by sign,
        // so withdrawals stay negative and reduce the actual balance. For example, cleared 1000,
        // pending deposits 200 and pending withdrawals -500 give an actual balance of 700.
        var balance = transactions.Where(x => x.Account == bankAccount.Key && x.Status == BankClearStatus.Cleared).Sum(x => x.Amount);
        var pendingDeposits = transactions.Where(x => x.Account == bankAccount.Key && x.Status == BankClearStatus.Pending && x.Amount > 0).Sum(x => x.Amount);
        var pendingWithdrawals = transactions.Where(x => x.Account == bankAccount.Key && x.Status == BankClearStatus.Pending && x.Amount < 0).Sum(x => x.Amount);
        var actualBalance = balance + pendingDeposits + pendingWithdrawals;

        // Remaining credit is the positive limit reduced by any overdraft and floored at zero: a
        // limit of 500 with actual balance -200 gives 300, and with -800 gives 0. With no positive
        // limit the value stays null, because adding to a null decimal yields null and comparing
        // null with zero is false.
        decimal? creditLimit = null;

        if (bankAccount.CreditLimit.HasValue && bankAccount.CreditLimit.Value > 0)
        {
          creditLimit = bankAccount.CreditLimit.Value;
        }

        if (actualBalance < 0)
        {
          creditLimit = creditLimit + actualBalance;
        }

        if (creditLimit < 0)
        {
          creditLimit = 0;
        }

        DateTime? lastReconciliationDate = null;

        // Walks this account's statements newest first and stops at the first one that is
        // reconciled and has every earlier statement reconciled too. A reconciled statement with
        // an unreconciled one before it is passed over in favour of an older date.
        foreach (var e in reconciliations.Where(x => x.BankAccount == bankAccount.Key).OrderByDescending(x => x.Date))
        {
          // A statement with no matching reconciliation item is treated as unreconciled and
          // skipped.
          var reconciliation = reconciliationItems.FirstOrDefault(x => x.BankAccountID == e.BankAccount && x.ClosingBalanceDate == e.Date);

          if (reconciliation != null && reconciliation.IsReconciled)
          {
            if (reconciliationItems
              .Where(x => x.BankAccountID == e.BankAccount && x.ClosingBalanceDate < e.Date)
              .ToArray()
              .All(x => x.IsReconciled))
            {
              lastReconciliationDate = e.Date;
              break;
            }
          }
        }

        var cells = new List<Cell>();

        cells.Add(new Cell
        {
          Value = bankAccount.Code
        });

        cells.Add(new Cell
        {
          Value = bankAccount.Name
        });

        foreach (var customField in customFields)
        {
          // Accounts without a value for a field get an empty cell, so every row keeps the same
          // number of cells.
          var value = string.Empty;

          if (bankAccount.CustomFields != null &&  bankAccount.CustomFields.ContainsKey(customField.Key))
          {
            value = bankAccount.CustomFields[customField.Key];
          }

          cells.Add(new Cell
          {
            Value = value
          });
        }

        // A zero count shows an empty cell, but the link to the uncategorized transactions is
        // still attached.
        cells.Add(new Cell
        {
          Value = uncategorized > 0 ? uncategorized : (int?)null,
          HttpHandler = new UncategorizedBankTransactions
          {
            BankAccount = bankAccount.Key,
            FileID = FileID.Value
          }
        });

        cells.Add(new Cell
        {
          Value = new CurrencyAmount(balance, currency),
          HttpHandler = new BankAccountTransactions
          {
            BankAccount = bankAccount.Key,
            FileID = FileID,
            ClearedOnly = true
          }
        });

        // The pending deposit and withdrawal cells are empty when the account has no pending
        // transaction of that sign, which keeps zero amounts off the list.
        cells.Add(new Cell
        {
          Value = transactions.Any(x => x.Account == bankAccount.Key && x.Status == BankClearStatus.Pending && x.Amount > 0) ? new CurrencyAmount(pendingDeposits, currency) : null,
          HttpHandler = new BankAccountTransactions
          {
            BankAccount = bankAccount.Key,
            FileID = FileID,
            PendingDepositsOnly = true
          }
        });

        cells.Add(new Cell
        {
          Value = transactions.Any(x => x.Account == bankAccount.Key && x.Status == BankClearStatus.Pending && x.Amount < 0) ? new CurrencyAmount(pendingWithdrawals, currency) : null,
          HttpHandler = new BankAccountTransactions
          {
            BankAccount = bankAccount.Key,
            FileID = FileID,
            PendingWithdrawlsOnly = true
          }
        });

        cells.Add(new Cell
        {
          Value = hasPendingTransactions ? new CurrencyAmount(actualBalance, currency) : null,
          HttpHandler = new BankAccountTransactions
          {
            BankAccount = bankAccount.Key,
            FileID = FileID,
          }
        });

        // Accounts without a positive limit show an empty cell even when the column is visible.
        cells.Add(new Cell
        {
          Value = showBankAccountCreditLimit && creditLimit.HasValue ? new CurrencyAmount(creditLimit.Value, currency) : null
        });

        // The cell holds either a DateTime or the localized "never" text, and links to the
        // account's reconciliation statements.
        cells.Add(new Cell
        {
          Value = lastReconciliationDate.HasValue ? lastReconciliationDate.Value : Strings.Never,
          HttpHandler = new BankReconciliation.BankReconciliationStatementList
          {
            FileID = FileID.Value,
            BankAccount = bankAccount.Key
          }
        });

        // Editing a row opens the same form as the new-account button, with this account's key
        // filled in; inactive accounts are flagged on the row.
        rows.Add(new Row
        {
          Edit = new BankAccountForm
          {
            FileID = FileID,
            Key = bankAccount.Key,
            Referrer = referrer
          },
          Inactive = bankAccount.Inactive,
          Cells = cells.ToArray()
        });
      }
     
      return rows.ToArray();
    }
  }
}
