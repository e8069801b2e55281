using System;
using System.Linq;
using System.Net;
using Manager.Model;
using Manager.Model.Enums;
using Manager.Query.GeneralLedger;
using ManagerServer.Extensions;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.Summary
{
    /// <summary>
    /// The business at a glance: the balance of each account computed from the ledger, the bank
    /// accounts and customers under the accounts they are kept in, and the profit so far. Credit
    /// balances (liabilities, equity, income) show as positive amounts.
    /// </summary>
    public sealed class Summary : Template
    {
        internal override string GetTitle() => Strings.Summary;

        protected override void InnerGet()
        {
            var objects = Objects.Get(FileID.Value);
            var accounts = GeneralLedger.GetAccounts(Objects, FileID.Value);
            var currency = objects.OfType<BaseCurrency>().SingleOrDefault()?.Currency;
            // As customized (SummaryStartDateForm): the basis, and with a period the balance sheet as at its end and
            // the profit and loss over it; else every posting.
            var settings = objects.OfType<SummaryStartDate>().SingleOrDefault(x => x.Key == Manager.Serialization.SummaryStartDate) ?? new SummaryStartDate();
            var from = settings.Enabled ? settings.StartDate : null;
            var to = !settings.Enabled ? DateTime.MaxValue.Date : settings.EndDateType == DateType.Custom && settings.EndDate != null ? settings.EndDate.Value : Manager.DateTimeWithTimeZone.Today;
            var ledger = Manager.Query.GeneralLedgerAccounts2.GetAccountsWithTransactions(Objects, FileID.Value, settings.AccountingBasis).ToDictionary(x => x.Key);
            bool ProfitAndLoss(GeneralLedgerAccount a) => a.Category is ChartOfAccountsCategory.Income or ChartOfAccountsCategory.Expenses;
            Manager.Query.Transaction[] Postings(GeneralLedgerAccount a) => ledger.TryGetValue(a.Key, out var l) ? l.Transactions.Where(t => t.Date <= to && (from == null || t.Date >= from || !ProfitAndLoss(a))).ToArray() : new Manager.Query.Transaction[0];
            foreach (var a in accounts)
                a.Balance = Postings(a).Sum(x => x.BaseAmount);
            var subaccounts = accounts.Where(x => new[] { GeneralLedger.CashAtBank, GeneralLedger.CashOnHand, GeneralLedger.AccountsReceivable, GeneralLedger.AccountsPayable }.Contains(x.Key))
                .ToDictionary(x => x.Key, x => Postings(x).Where(t => t.Account != x.Key).GroupBy(t => t.Account).ToDictionary(g => g.Key, g => g.Sum(t => t.BaseAmount)));
            var names = objects.ToDictionary(x => x.Key, x => x.ToString());
            SummaryTransactions2 Link(GeneralLedgerAccount a, decimal sign, Guid? sub = null) => new SummaryTransactions2 { FileID = FileID, Account = a.Key, Subaccount = sub, Name = sub != null && names.TryGetValue(sub.Value, out var n) ? n : null,
                AccountingBasis = settings.AccountingBasis, From = ProfitAndLoss(a) ? from : null, To = to, Contra = sign < 0 };

            using (Div(@class: "text-2xl font-bold mb-4"))
                Write(Strings.Summary);
            using (Table(@class: "bg-white border border-neutral-300", style: "min-width: 500px; border-collapse: collapse"))
            {
                foreach (var category in accounts.Select(x => x.Category).Distinct().OrderBy(x => x))
                {
                    var sign = category == ChartOfAccountsCategory.Assets || category == ChartOfAccountsCategory.Expenses ? 1m : -1m;
                    var inCategory = accounts.Where(x => x.Category == category && (x.Balance != 0 || category == ChartOfAccountsCategory.Assets && subaccounts.ContainsKey(x.Key))).ToArray();
                    if (category == ChartOfAccountsCategory.Equity)
                        inCategory = inCategory.Concat(new[] { new GeneralLedgerAccount { Key = Guid.Empty, Name = "Retained earnings (current)", Balance = accounts.Where(x => x.Category == ChartOfAccountsCategory.Income || x.Category == ChartOfAccountsCategory.Expenses).Sum(x => x.Balance) } }).ToArray();
                    using (Tr())
                    using (Th(colspan: 2, style: "text-align: left; padding: 8px; background-color: #eee"))
                        Write(category.ToString());
                    foreach (var account in inCategory)
                    {
                        using (Tr())
                        {
                            using (Td(style: "padding: 4px 8px"))
                                Write(WebUtility.HtmlEncode(settings.AccountCodes && ledger.TryGetValue(account.Key, out var l) ? l.NameWithCode : account.Name));
                            using (Td(style: "padding: 4px 8px; text-align: right"))
                            using (account.Key == Guid.Empty ? null : A(Link(account, sign).ToUrl()))
                                Write((sign * account.Balance).ToCurrencyString(currency));
                        }
                        if (subaccounts.TryGetValue(account.Key, out var balances))
                            foreach (var sub in balances.OrderBy(x => names.TryGetValue(x.Key, out var n) ? n : ""))
                                using (Tr())
                                {
                                    using (Td(style: "padding: 2px 8px 2px 30px; color: #666"))
                                        Write(WebUtility.HtmlEncode(names.TryGetValue(sub.Key, out var n) ? n : ""));
                                    using (Td(style: "padding: 2px 8px; text-align: right; color: #666"))
                                    using (A(Link(account, sign, sub.Key).ToUrl()))
                                        Write((sign * sub.Value).ToCurrencyString(currency));
                                }
                    }
                    using (Tr(style: "font-weight: bold"))
                    {
                        using (Td(style: "padding: 4px 8px"))
                            Write(Strings.Total + " " + category.ToString().ToLowerInvariant());
                        using (Td(style: "padding: 4px 8px; text-align: right; border-top: 1px solid #000"))
                            Write((sign * inCategory.Sum(x => x.Balance)).ToCurrencyString(currency));
                    }
                }
            }
        }
    }
}
