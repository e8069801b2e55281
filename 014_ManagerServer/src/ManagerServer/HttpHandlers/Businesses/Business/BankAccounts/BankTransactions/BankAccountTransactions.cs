using System;
using System.Collections.Generic;
using System.Linq;
using Manager.Model;
using Manager.Model.Enums;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankAccounts.BankTransactions
{
  /// <summary>
  /// The transactions of one bank account the bank accounts list links its balances to, newest
  /// first: the cleared ones, the pending deposits or withdrawals, or all (written in the form of
  /// the cash account transactions).
  /// </summary>
  internal sealed class BankAccountTransactions : Table
  {
    public Guid BankAccount;
    public bool ClearedOnly;
    public bool PendingDepositsOnly;
    public bool PendingWithdrawlsOnly;

    protected override string GetTitle()
    {
      var account = Objects.Get(FileID.Value).OfType<BankAccount>().SingleOrDefault(x => x.Key == BankAccount);
      return account == null ? Strings.Empty : account.Name + " — " + Strings.Balance;
    }

    protected override Column[] GetColumns()
    {
      return new[]
      {
        new Column { Name = Strings.Date, Type = typeof(DateTime) },
        new Column { Name = Strings.Reference },
        new Column { Name = Strings.Description },
        new Column { Name = Strings.Amount, Type = typeof(decimal), IsBold = true, Sum = true }
      };
    }

    protected override IEnumerable<Row> GetRows()
    {
      return Manager.Query.BankTransactions.GetBankTransactions(Objects, FileID.Value)
        .Where(x => x.Account == BankAccount)
        .Where(x => !ClearedOnly || x.Status == BankClearStatus.Cleared)
        .Where(x => !PendingDepositsOnly || (x.Status == BankClearStatus.Pending && x.Amount > 0))
        .Where(x => !PendingWithdrawlsOnly || (x.Status == BankClearStatus.Pending && x.Amount < 0))
        .OrderByDescending(x => x.Date)
        .Select(x => new Row
        {
          Cells = new[]
          {
            new Cell { Value = x.Date },
            new Cell { Value = x.Reference },
            new Cell { Value = string.Join(" — ", new[] { x.Description, x.Contact }.Where(y => !string.IsNullOrWhiteSpace(y))) },
            new Cell { Value = x.Amount, IsFlagged = x.Amount < 0 }
          }
        })
        .ToArray();
    }
  }
}
