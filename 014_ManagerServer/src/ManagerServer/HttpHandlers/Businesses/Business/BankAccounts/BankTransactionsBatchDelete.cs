/*
 * Lists the bank payments and receipts of one bank account as a searchable, paged table with a
 * checkbox on each row, and deletes the checked ones. Get merges both kinds into Row objects and
 * sorts them newest first. It then filters them by Term and takes one page using Skip and Take.
 * The table's form posts the checked keys to Post. Post removes only keys that belong to this
 * account's payments or receipts, then redirects back to this page.
 */
using HttpFramework;
using HttpFramework.Html;
using ManagerServer.Extensions;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Serialization = HttpFramework.Serialization;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankAccounts
{
    internal sealed class BankTransactionsBatchDelete : HtmlResource
    {
        /// <summary>
        /// The account whose transactions are listed and may be deleted; both the search form and
        /// the links carry it.
        /// </summary>
        public Guid BankAccount;
        /// <summary>
        /// Null means the first page: Get sets Skip to 0 and Take to 50 when they are missing.
        /// </summary>
        public int? Skip;
        public int? Take;
        public string Term;

        public override void Get()
        {
            using (new Template(this, Strings.Transactions))
            {
                var transactions = new List<Row>();

                // A payment's amount is the sum of its lines, negated: lines of 30 and 20 show as
                // -50 (in red), while receipts stay positive.
                transactions.AddRange(Objects.Get(FileID.Value).OfType<BankPayment>().Where(x => x.BankAccount == BankAccount).Select(x => new Row { Key = x.Key, Type = typeof(BankPayment), Amount = x.Lines.Sum(line => line.Amount) * -1, Contact = x.Payee, Date = x.Date, Description = x.Description }));
                transactions.AddRange(Objects.Get(FileID.Value).OfType<BankReceipt>().Where(x => x.BankAccount == BankAccount).Select(x => new Row { Key = x.Key, Type = typeof(BankReceipt), Amount = x.Lines.Sum(line => line.Amount), Contact = x.Payer, Date = x.Date, Description = x.Description }));

                // Sorting happens before paging, so the first page holds the newest transactions.
                transactions = transactions.OrderByDescending(x => x.Date).ToList();

                // The count is taken before the Term filter, so that hidden rows can be found
                // later as total minus matches.
                var total = transactions.Count;

                // A row matches if either its description or its contact matches Term; a blank
                // field never matches.
                if (!string.IsNullOrWhiteSpace(Term))
                    transactions = transactions.Where(x => (!string.IsNullOrWhiteSpace(x.Description) && Normalization.Search(x.Description, Term)) || (!string.IsNullOrWhiteSpace(x.Contact) && Normalization.Search(x.Contact, Term))).ToList();

                if (!Skip.HasValue) Skip = 0;
                if (!Take.HasValue) Take = 50;

                // Paging runs on the filtered list: with Skip 50 and Take 50 it yields matches 51
                // to 100.
                var rows = transactions.Skip(Skip.Value).Take(Take.Value).ToArray();
                // The contact column is shown only if some row on this page has a contact; the
                // header and the cells both test this flag, so the columns stay aligned.
                var contact = rows.Any(x => !string.IsNullOrWhiteSpace(x.Contact));
                var baseCurrency = Manager.Query.BaseCurrency.GetBaseCurrency(Objects, FileID.Value);

                Script("resources/jquery/jquery-1-8-2-min.js?v=" + typeof(Template).Assembly.GetName().Version);
                // The header checkbox sets every row checkbox (class bulk) to its own checked
                // state.
                using (Script()) Write(@"$(function() {
$('#checkAll').click(function(){ $('input.bulk').not(this).prop('checked', this.checked); });
                });");

                using (Div(Class: "panel panel-default"))
                {
                    // The search form submits by GET to a fresh URL, so Skip and Take start over;
                    // the hidden inputs carry BankAccount and FileID instead.
                    using (var form = Form(new BankTransactionsBatchDelete().ToUrl(), Method: "GET", Class: "form-inline"))
                    using (var div = Div(Class: "panel-heading", Style: "border-bottom: 1px solid #ddd"))
                    {
                        using (Span(Class: "header", Style: "margin-right: 10px")) Write(Strings.BatchDelete);
                        InputHidden(Name: "BankAccount", Value: BankAccount.ToString());
                        InputHidden(Name: "FileID", Value: FileID.ToString());

                        using (Div(Class: "form-group")) InputText(Class: "form-control input-sm", Name: "Term", Value: Term, Placeholder: Strings.Search);
                        Write("&nbsp;");
                        using (Button(Class: "btn btn-default btn-sm")) Write(Strings.Search);
                    }

                    var hiddenRows = total - transactions.Count;

                    // Gets the count filtered out by Term (e.g. 120 total, 15 matches, 105 hidden)
                    // and a URL without Term, to clear the search.
                    HiddenRows(Term, hiddenRows, new BankTransactionsBatchDelete { FileID = FileID, BankAccount = BankAccount }.ToUrl());

                    // Shows the empty notice whenever the page has no rows, which includes a Skip
                    // past the last match.
                    if (rows.Length == 0)
                        using (var div = Div(Style: "text-align: center; padding: 50px", Class: "well"))
                        using (Span(Style: "color: #ccc; font-size: 18px; font-weight: bold; text-shadow: 1px 1px 0px #fff")) Write(Strings.Empty);
                    else
                    using (var form = Form(ToUrl(), Method: "POST"))
                    {
                        using (Table(Class: "table table-striped", Style: "margin-bottom: 0px"))
                        {
                            using (THead())
                            using (var tr = Tr())
                            {
                                using (var th = Th(Style: "text-align: center")) InputCheckbox(Name: "checkAll");
                                using (var th = Th(Style: "text-align: center")) Img("resources/webalys/_16px/edition-35.png", Style: "opacity: 0.1");
                                using (var th = Th(Style: "text-align: center")) Write(Strings.Date);
                                using (var th = Th()) Write(Strings.Description);
                                if (contact) using (var th = Th()) Write(Strings.Contact);
                                using (var th = Th(Style: "text-align: center")) Write(Strings.Amount);
                            }

                            foreach (var item in rows)
                            using (var tr = Tr())
                            {
                                // Each checkbox posts as Keys, with the key in "N" format (32 hex
                                // digits, no hyphens); Post parses these into FormData.Keys.
                                using (var td = Td(Style: "width: 1px")) InputCheckbox(Name: "Keys", Value: item.Key.ToString("N"), Class: "bulk");

                                using (var td = Td(Style: "width: 1px"))
                                {
                                    // Row.Type picks the edit form; the referrer brings the user
                                    // back to this page after editing.
                                    if (item.Type == typeof(BankPayment)) using (var a = A(new Business.BankTransactions.BankPaymentForm { FileID = FileID, Key = item.Key, Referrer = ToReferrer() }.ToUrl(), Class: "btn btn-default btn-xs")) Write(Strings.Edit);
                                    if (item.Type == typeof(BankReceipt)) using (var a = A(new Business.BankTransactions.BankReceiptForm { FileID = FileID, Key = item.Key, Referrer = ToReferrer() }.ToUrl(), Class: "btn btn-default btn-xs")) Write(Strings.Edit);
                                }

                                using (var td = Td(Style: "text-align: center; width: 1px; white-space: nowrap; color: #666")) Write(item.Date.ToLocalShortDisplayString());

                                // A null description is written as empty; newlines become line
                                // breaks.
                                using (var td = Td(Style: "color: #666")) WriteMark((item.Description ?? "").Replace("\n", "<br />"), Term);
                                if (contact) using (var td = Td()) WriteMark(item.Contact, Term);
                                using (var td = Td(Class: "text-align-right", Style: "font-weight: bold; width: 100px; white-space: nowrap")) using (Span(Style: item.Amount < 0 ? "color: red" : null)) Write(item.Amount.ToCurrencyString(baseCurrency, CurrencySymbol.Long));
                            }
                        }

                        using (var div = Div(Class: "panel-footer"))
                        using (Table())
                        using (var tr = Tr())
                        {
                            using (var td = Td(Style: "vertical-align: bottom")) Img("resources/webalys/_32px/interface-1.png", Style: "opacity: 0.1");
                            using (var td = Td(Style: "padding-left: 10px; vertical-align: bottom")) InputSubmit(Value: Strings.BatchDelete, Class: "btn btn-danger", Style: "font-weight: bold");
                        }

                        // Pagination counts the filtered matches, not the total, and its URL keeps
                        // Term, so moving between pages stays inside the search.
                        Pagination(Skip.Value, Take.Value, transactions.Count, new BankTransactionsBatchDelete { FileID = FileID.Value, BankAccount = BankAccount, Term = Term }.ToUrl(), true);
                    }
                }
            }
        }

        public override void Post()
        {
            // Collects the keys of this account's payments and receipts in this file, to check the
            // posted keys against.
            var transactions = new HashSet<Guid>(
                Objects.Get(FileID.Value).OfType<BankPayment>().Where(x => x.BankAccount == BankAccount).Select(x => x.Key)
                .Concat(Objects.Get(FileID.Value).OfType<BankReceipt>().Where(x => x.BankAccount == BankAccount).Select(x => x.Key)));

            // A posted key that is not in the set is skipped, so this handler never removes other
            // objects or other accounts' transactions.
            foreach (var key in Serialization.Parse<FormData>(Request.Form).Keys)
                if (transactions.Contains(key))
                    Objects.Remove(FileID.Value, key);

            // Redirects to the GET page, so a reload does not post the deletion again.
            Response.Redirect(ToUrl());
        }

        /// <summary>
        /// Filled from the checked Keys checkboxes.
        /// </summary>
        public sealed class FormData
        {
            public Guid[] Keys;
        }

        /// <summary>
        /// A single shape for both payments and receipts; Type records which it came from, for
        /// choosing the edit link.
        /// </summary>
        public sealed class Row
        {
            public Guid Key;
            public DateTime Date;
            public decimal Amount;
            public string Description;
            public string Contact;
            public Type Type;
        }
    }
}
