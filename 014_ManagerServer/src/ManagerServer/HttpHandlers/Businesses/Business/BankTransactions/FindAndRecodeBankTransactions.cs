using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Manager.Model;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankTransactions
{
    /// <summary>
    /// Finds the lines of the bank receipts and payments whose description or contact holds the term, and codes the ticked
    /// ones to the account chosen.
    /// </summary>
    internal sealed class FindAndRecodeBankTransactions : HtmlResource
    {
        public string Term;

        public sealed class FormData
        {
            /// <summary>The ticked lines, each "transaction key;line index".</summary>
            public string[] Lines;
            public Guid? Account;
        }

        (Manager.Model.Object Transaction, TransactionLine[] Lines, DateTime Date, string Contact, string Description, int Sign)[] GetTransactions() =>
            Objects.Get(FileID.Value).OfType<BankReceipt>().Select(x => ((Manager.Model.Object)x, x.Lines, x.Date, x.Payer, x.Description, 1))
                .Concat(Objects.Get(FileID.Value).OfType<BankPayment>().Select(x => ((Manager.Model.Object)x, x.Lines, x.Date, x.Payee, x.Description, -1)))
                .Where(x => x.Lines != null).OrderByDescending(x => x.Date).ToArray();

        public override void Get()
        {
            var all = Objects.Get(FileID.Value).ToArray();
            // The accounts a line may be coded to, as the lines grid offers them.
            var accounts = all.OfType<BalanceSheetAccount>().Where(x => !x.ControlAccount).Select(x => (x.Key, x.Name))
                .Concat(all.OfType<ProfitAndLossStatementAccount>().Select(x => (x.Key, x.Name))).OrderBy(x => x.Name).ToArray();
            var names = accounts.ToDictionary(x => x.Key, x => x.Name);
            using (new Template(this, Strings.FindAndRecode))
            {
                using (Form(new FindAndRecodeBankTransactions().ToUrl(), null, "GET"))
                {
                    InputHidden(null, "FileID", FileID.ToString());
                    InputText(null, "form-control input-sm", null, "width: 250px", "Term", Term, false, Strings.Search);
                    InputSubmit(@class: "btn btn-default btn-sm", value: Strings.Search);
                }
                if (string.IsNullOrWhiteSpace(Term))
                    return;
                using (Form(ToUrl(), null, "POST"))
                {
                    using (Table(@class: "table table-striped"))
                    {
                        using (Tr())
                            foreach (var header in new[] { "", Strings.Date, Strings.Description, Strings.Contact, Strings.Account, Strings.Amount })
                                using (Th())
                                    Write(header);
                        foreach (var t in GetTransactions())
                            for (var i = 0; i < t.Lines.Length; i++)
                            {
                                var line = t.Lines[i];
                                var description = string.Join(" | ", new[] { line?.Description, t.Description }.Where(x => !string.IsNullOrWhiteSpace(x)));
                                if (line == null || !Normalization.Search(description + " " + t.Contact, Term))
                                    continue;
                                using (Tr())
                                {
                                    using (Td())
                                        InputCheckbox(name: "Lines", value: t.Transaction.Key + ";" + i);
                                    using (Td())
                                        Write(t.Date.ToLocalShortDisplayString());
                                    using (Td())
                                        WriteMark(WebUtility.HtmlEncode(description), Term);
                                    using (Td())
                                        Write(WebUtility.HtmlEncode(t.Contact ?? ""));
                                    using (Td())
                                        Write(WebUtility.HtmlEncode(line.Account != null && names.TryGetValue(line.Account.Value, out var name) ? name : Strings.Suspense));
                                    using (Td(style: "text-align: right"))
                                        Write((t.Sign * line.Amount).ToNumberString());
                                }
                            }
                    }
                    using (Select(name: "Account", @class: "form-control", style: "width: auto; display: inline-block"))
                        foreach (var (key, name) in accounts)
                            Option(value: key.ToString(), innerText: name);
                    InputSubmit(@class: "btn btn-success", value: Strings.BulkUpdate);
                }
            }
        }

        public override void Post()
        {
            var form = HttpFramework.Serialization.Parse<FormData>(Request.Form);
            var transactions = GetTransactions().ToDictionary(x => x.Transaction.Key);
            var changed = new HashSet<Manager.Model.Object>();
            foreach (var item in form.Lines ?? new string[0])
            {
                var parts = item.Split(';');
                if (form.Account == null || parts.Length != 2 || !Guid.TryParse(parts[0], out var key) || !int.TryParse(parts[1], out var i)
                    || !transactions.TryGetValue(key, out var t) || i < 0 || i >= t.Lines.Length || t.Lines[i] == null)
                    continue;
                t.Lines[i].Account = form.Account;
                changed.Add(t.Transaction);
            }
            Objects.PutMany(FileID.Value, changed.ToArray());
            Response.Redirect(ToUrl());
        }
    }
}
