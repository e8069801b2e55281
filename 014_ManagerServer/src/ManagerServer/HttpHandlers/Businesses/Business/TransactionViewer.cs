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

        /// <summary>The page that edits (views) the transaction a posting comes from, none when no page does.</summary>
        public static HttpFramework.HttpHandler GetEditHandler(System.Guid? fileId, Manager.Model.Object transaction) => transaction == null ? null : TransactionLinks.Edit(transaction.GetType().Name, fileId, transaction.Key, null);

        public static HttpFramework.HttpHandler GetViewHandler(System.Guid? fileId, Manager.Model.Object transaction) => transaction == null ? null : TransactionLinks.View(transaction.GetType().Name, fileId, transaction.Key);

        /// <summary>Amounts shown multiplied by minus one (credits as positive figures).</summary>
        protected virtual bool MultipleByOne() => false;

        public override void Get()
        {
            var transactions = (GetTransactions() ?? new Manager.Query.Posting[0]).ToArray();
            var baseCurrency = Manager.Query.BaseCurrency.GetBaseCurrency(Objects, FileID.Value);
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
                foreach (var t in transactions)
                    using (Tr())
                    {
                        using (Td(style: "padding: 6px"))
                            // A general ledger's posting links the transaction it comes from.
                            if ((t as Manager.Query.GeneralLedger.GeneralLedgerTransaction)?.Transaction is Manager.Model.Object o && (GetViewHandler(FileID, o) ?? GetEditHandler(FileID, o)) is HttpFramework.HttpHandler link)
                                using (A(link.ToUrl())) Write(t.Date.ToLocalShortDisplayString());
                            else
                                Write(t.Date.ToLocalShortDisplayString());
                        using (Td(style: "padding: 6px")) Write(WebUtility.HtmlEncode(t.Description ?? ""));
                        using (Td(style: "padding: 6px; text-align: right")) Write((sign * Amount(t)).ToCurrencyString(baseCurrency));
                    }
                using (Tr(style: "font-weight: bold"))
                {
                    using (Td(colspan: 2)) Write("");
                    using (Td(style: "padding: 6px; text-align: right")) Write((sign * transactions.Sum(Amount)).ToCurrencyString(baseCurrency));
                }
            }
        }
    }
}
