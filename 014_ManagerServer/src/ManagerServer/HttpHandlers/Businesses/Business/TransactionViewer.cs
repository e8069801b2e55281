using System.Collections.Generic;
using System.Linq;
using System.Net;
using ManagerServer.Extensions;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business
{
    /// <summary>
    /// The postings behind a figure of a report (drill-down): date, description and amount of each,
    /// and their sum. None (null) means the account asked for is unknown.
    /// </summary>
    public abstract class TransactionViewer : HtmlResource
    {
        /// <summary>Set by the capital accounts statement's links (amounts shown as the report shows them).</summary>
        public bool Parentheses;

        protected virtual string GetTitle() => Strings.Transactions;

        /// <summary>The postings shown: the queries' or the ledger's, or a general ledger's (which show their account's
        /// own amounts, unless ShowBaseAmount or ShowTransactionAmount asks for the others).</summary>
        protected abstract IEnumerable<Manager.Query.Posting> GetTransactions();

        protected virtual bool ShowBaseAmount() => false;

        protected virtual bool ShowTransactionAmount() => false;

        decimal Amount(Manager.Query.Posting posting) => posting is Manager.Query.GeneralLedger.GeneralLedgerTransaction t
            ? ShowTransactionAmount() ? t.TransactionAmount : ShowBaseAmount() ? t.BaseAmount : t.AccountAmount
            : posting.BaseAmount;

        /// <summary>The currency of the amount shown: a transaction's or an account's own amount in its foreign currency
        /// (the business's), a base amount in the base currency.</summary>
        Manager.Model.Master.Currencies.Currency Currency(Manager.Query.Posting posting, System.Collections.Generic.Dictionary<System.Guid, Manager.Model.ForeignCurrency> foreignCurrencies, Manager.Model.Master.Currencies.Currency baseCurrency)
        {
            var t = posting as Manager.Query.GeneralLedger.GeneralLedgerTransaction;
            var foreign = t == null ? null : ShowTransactionAmount() ? foreignCurrencies.GetValueOrDefault(t.TransactionCurrency ?? default)
                : ShowBaseAmount() ? null : t.AccountCurrency as Manager.Model.ForeignCurrency;
            return foreign == null ? baseCurrency : new Manager.Model.Master.Currencies.Currency { Code = foreign.Code, Name = foreign.Name, Symbol = foreign.Symbol ?? foreign.Code + " ", DecimalPlaces = foreign.DecimalPlaces ?? 2 };
        }

        /// <summary>The page that edits (views) the transaction a posting comes from, none when no page does.</summary>
        public static HttpFramework.HttpHandler GetEditHandler(System.Guid? fileId, Manager.Model.Object transaction) => transaction == null ? null : TransactionLinks.Edit(transaction.GetType().Name, fileId, transaction.Key, null);

        public static HttpFramework.HttpHandler GetViewHandler(System.Guid? fileId, Manager.Model.Object transaction) => transaction == null ? null : TransactionLinks.View(transaction.GetType().Name, fileId, transaction.Key);

        /// <summary>Amounts shown multiplied by minus one (credits as positive figures).</summary>
        protected virtual bool MultipleByOne() => false;

        public override void Get()
        {
            var transactions = (GetTransactions() ?? new Manager.Query.Posting[0]).ToArray();
            var baseCurrency = Manager.Model.Master.Currencies.Get(Manager.Query.BaseCurrency.GetBaseCurrency(Objects, FileID.Value));
            var foreignCurrencies = Objects.Get(FileID.Value).OfType<Manager.Model.ForeignCurrency>().ToDictionary(x => x.Key);
            var currencies = transactions.Select(x => Currency(x, foreignCurrencies, baseCurrency)).ToArray();
            var sign = MultipleByOne() ? -1 : 1;
            using (new Template(this, GetTitle()))
            using (Table(@class: "bg-white border border-neutral-300", style: "border-collapse: collapse; min-width: 600px"))
            {
                using (Tr())
                {
                    using (Th(style: "padding: 6px; text-align: left")) Write(Strings.Date);
                    using (Th(style: "padding: 6px; text-align: left")) Write(Strings.Description);
                    using (Th(style: "padding: 6px; text-align: right")) Write(Strings.Amount);
                }
                foreach (var (t, currency) in transactions.Zip(currencies))
                    using (Tr())
                    {
                        using (Td(style: "padding: 6px"))
                            // A general ledger's posting links the transaction it comes from.
                            if ((t as Manager.Query.GeneralLedger.GeneralLedgerTransaction)?.Transaction is Manager.Model.Object o && (GetViewHandler(FileID, o) ?? GetEditHandler(FileID, o)) is HttpFramework.HttpHandler link)
                                using (A(link.ToUrl())) Write(t.Date.ToLocalShortDisplayString());
                            else
                                Write(t.Date.ToLocalShortDisplayString());
                        using (Td(style: "padding: 6px")) Write(WebUtility.HtmlEncode(t.Description ?? ""));
                        using (Td(style: "padding: 6px; text-align: right")) Write((sign * Amount(t)).ToCurrencyString(currency));
                    }
                using (Tr(style: "font-weight: bold"))
                {
                    using (Td(colspan: 2)) Write("");
                    using (Td(style: "padding: 6px; text-align: right")) Write((sign * transactions.Sum(Amount)).ToCurrencyString(currencies.Select(x => x?.Code).Distinct().Count() == 1 ? currencies[0] : baseCurrency));
                }
            }
        }
    }
}
