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
            var accounts = GeneralLedger.GetAccounts(objects);
            var currency = objects.OfType<BaseCurrency>().SingleOrDefault()?.Currency;
            var subaccounts = new[] { GeneralLedger.CashAtBank, GeneralLedger.CashOnHand, GeneralLedger.AccountsReceivable, GeneralLedger.AccountsPayable }
                .ToDictionary(x => x, x => GeneralLedger.GetSubaccountBalances(objects, x));
            var names = objects.ToDictionary(x => x.Key, x => x.ToString());

            using (Div(@class: "text-2xl font-bold mb-4"))
                Write(Strings.Summary);
            using (Table(@class: "bg-white border border-neutral-300", style: "min-width: 500px; border-collapse: collapse"))
            {
                foreach (var category in Enum.GetValues(typeof(ChartOfAccountsCategory)).Cast<ChartOfAccountsCategory>())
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
                                Write(WebUtility.HtmlEncode(account.Name));
                            using (Td(style: "padding: 4px 8px; text-align: right"))
                                Write((sign * account.Balance).ToCurrencyString(currency));
                        }
                        if (subaccounts.TryGetValue(account.Key, out var balances))
                            foreach (var sub in balances.OrderBy(x => names.TryGetValue(x.Key, out var n) ? n : ""))
                                using (Tr())
                                {
                                    using (Td(style: "padding: 2px 8px 2px 30px; color: #666"))
                                        Write(WebUtility.HtmlEncode(names.TryGetValue(sub.Key, out var n) ? n : ""));
                                    using (Td(style: "padding: 2px 8px; text-align: right; color: #666"))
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
