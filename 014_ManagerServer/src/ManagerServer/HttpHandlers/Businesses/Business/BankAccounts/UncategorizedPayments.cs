/*
 * Lists payments out of one bank account whose lines have not yet been given a real account. It
 * also lets the user search and page through them and give many of them the same account, tax code
 * and payee at once. Get loads the accounts, keeps payments whose CreditAccount matches
 * CreditAccountID, filters them by Term, slices a page and renders a table with a bulk-update
 * form. That form posts back to this resource's own URL. Post parses FormData, reloads the chosen
 * payments by key, rewrites their lines, saves each changed one with Objects.Put and redirects
 * back to Get.
 */
using HttpFramework;
using HttpFramework.Html;
using Manager.Model;
using ManagerServer.Extensions;
using ManagerServer.Globalization;
using System;
using System.Collections.Generic;
using System.Linq;
// The payments out of a bank account are the bank payments; the bank payment form edits them.
using Payment = Manager.Model.BankPayment;
using PaymentForm = ManagerServer.HttpHandlers.Businesses.Business.BankTransactions.BankPaymentForm;
using TaxCodes = ManagerServer.Extensions.TaxCodes;
using Serialization = HttpFramework.Serialization;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankAccounts
{
        sealed internal class UncategorizedPayments : HtmlResource
        {
            #region Fields

            /// <summary>
            /// The bank account being reviewed; a payment is listed or updated only when its
            /// CreditAccount equals this value.
            /// </summary>
            public Guid CreditAccountID;
            /// <summary>
            /// Number of matching payments to skip before the page starts; Get sets it to 0 when
            /// absent.
            /// </summary>
            public int? Skip;
            /// <summary>
            /// Page size; Get sets it to 50 when absent.
            /// </summary>
            public int? Take;
            /// <summary>
            /// Search text, matched case-insensitively against Description and Payee and passed to
            /// WriteMark when those are written.
            /// </summary>
            public string Term;

            #endregion
            #region Methods

            public override void Get()
            {
                // Keyed by account Key so the uncategorized test below can look a line's account
                // up directly; the same dictionary also fills the account dropdown.
                Dictionary<Guid, Accounts.Account> accounts = this.GetAccounts().ToDictionary(x => x.Key);

                // With Suspense removed, lines posted to Suspense fail the lookup and so count as
                // uncategorized.
                if (accounts.ContainsKey(ChartOfAccounts.Suspense))
                    accounts.Remove(ChartOfAccounts.Suspense);

                // A payment qualifies only if every line has no account or an account missing from
                // the dictionary. Lines of [none, Suspense] qualify, but one line on a listed
                // expense account excludes the payment. Null Lines excludes it, while an empty
                // Lines array passes because All on an empty set is true. Results are ordered
                // newest first.
                Payment[] payments = Objects.Get(FileID.Value).OfType<Payment>().Where(x =>
                {
                    Guid? creditAccount = x.CreditAccount;
                    Guid creditAccountID = CreditAccountID;

                    return creditAccount.HasValue && creditAccount == creditAccountID && x.Lines != null && x.Lines.All(y => !y.Account.HasValue || !accounts.ContainsKey(y.Account.Value));
                }).OrderByDescending(x => x.Date).ToArray();

                // Counted before the Term filter so the number of rows the search hides can be
                // worked out later.
                int totalCount = payments.Length;

                // A blank or whitespace-only Term leaves the list unfiltered; otherwise a payment
                // stays if either its Description or its Payee contains the term.
                if (!string.IsNullOrWhiteSpace(Term))
                    payments = payments.Where(x => (!string.IsNullOrWhiteSpace(x.Description) && x.Description.Contains(Term, StringComparison.CurrentCultureIgnoreCase)) || (!string.IsNullOrWhiteSpace(x.Payee) && x.Payee.Contains(Term, StringComparison.CurrentCultureIgnoreCase))).ToArray();

                if (!Skip.HasValue)
                    Skip = 0;

                if (!Take.HasValue)
                    Take = 50;

                // A Skip past the end gives an empty page, which renders the Empty message instead
                // of the table.
                Payment[] page = payments.Skip(Skip.Value).Take(Take.Value).ToArray();

                // Decides whether the Payee column appears at all; the header and every row test
                // this same flag, so the cells stay aligned.
                var payees = page.Any(x => !string.IsNullOrWhiteSpace(x.Payee));

                using (new Template(this, Strings.UncategorizedPayments))
                {
                    // Appending the assembly version makes the script URL change with each new
                    // version.
                    Script("resources/jquery/jquery-1-8-2-min.js?v=" + typeof(Template).Assembly.GetName().Version);
                    Script("resources/select2/select2.js?v=" + typeof(Template).Assembly.GetName().Version);
                    Script("resources/typeahead/typeahead-min.js?v=" + typeof(Template).Assembly.GetName().Version);

                    LinkStylesheet("resources/select2/select2.css?" + typeof(Template).Assembly.GetName().Version);
                    LinkStylesheet("resources/typeahead/typeahead.css?" + typeof(Template).Assembly.GetName().Version);

                    using (Script())
                    {
                        // Turns both dropdowns into select2 boxes, whose placeholders label the
                        // blank choice "Suspense" and "No tax". It wires the Payee box to fetch
                        // suggestions from the ContactAutocomplete URL, with %QUERY replaced by
                        // the typed text. The header checkbox sets every Keys checkbox to its own
                        // state.
                        Write(@"$(function() {
$('select[name=DebitAccountID]').select2({ allowClear: true, placeholder: 'Suspense', width: '250px' });
$('select[name=TaxCodeID]').select2({ allowClear: true, placeholder: 'No tax', width: '150px' });
$('input[name=Payee]').typeahead({ remote: { url: '" + new ContactAutocomplete { FileID = FileID }.ToUrl() + @"&query=%QUERY' }});
$('#checkAll').click(function(){ $('input[name=Keys]').not(this).prop('checked', this.checked); });
                });");
                    }

                    using (Div(null, "panel panel-default"))
                    {
                        // A GET form, so the search lands in the query string; the URL carries no
                        // parameters, so the hidden inputs below supply FileID and
                        // CreditAccountID.
                        using (Form(new UncategorizedPayments().ToUrl(), method: "GET", @class: "form-inline"))
                        using (Div(null, "panel-heading", "border-bottom: 1px solid #ddd"))
                        {
                            using (Span(null, "header", "margin-right: 10px"))
                                Write(Strings.UncategorizedPayments);

                            InputHidden(null, "FileID", FileID.ToString());
                            InputHidden(null, "CreditAccountID", CreditAccountID.ToString());

                            using (Div(null, "form-group"))
                                InputText(null, "form-control input-sm", name: "Term", value: Term, placeholder: Strings.Search);

                            Write("&nbsp;");

                            using (Button(null, "btn btn-default btn-sm"))
                                Write(Strings.Search);
                        }

                        // Rows the search filters out, e.g. 120 payments in total with 30 matching
                        // Term gives 90. The URL given alongside omits Term.
                        int hidden = totalCount - payments.Length;

                        HiddenRows(Term, hidden, new UncategorizedPayments { CreditAccountID = CreditAccountID, FileID = FileID }.ToUrl());

                        if (page.Length == 0)
                        {
                            using (Div(null, "well", "text-align: center; padding: 50px"))
                            using (Span(null, null, "color: #ccc; font-size: 18px; font-weight: bold; text-shadow: 1px 1px 0px #fff"))
                                Write(Strings.Empty);
                        }
                        else
                        {
                            // The bulk-update form submits to this resource's current URL, so its
                            // fields reach Post.
                            using (Form(ToUrl()))
                            {
                                using (Table(null, "table table-striped", "margin-bottom: 0px"))
                                {
                                    using (THead())
                                    using (Tr())
                                    {
                                        using (Th(null, null, "text-align: center"))
                                            InputCheckbox("checkAll", null);

                                        using (Th(null, null, "text-align: center"))
                                            Img("resources/webalys/_16px/edition-35.png");

                                        using (Th(null, null, "text-align: center"))
                                            Write(Strings.Date);

                                        using (Th())
                                            Write(Strings.Description);

                                        if (payees)
                                            using (Th())
                                                Write(Strings.Payee);

                                        using (Th(null, null, "text-align: center"))
                                            Write(Strings.Amount);
                                    }

                                    foreach (Payment payment in page)
                                    {
                                        using (Tr())
                                        {
                                            using (Td(null, null, "width: 1px"))
                                                InputCheckbox(value: payment.Key.ToString(), name: "Keys");

                                            using (Td(null, null, "width: 1px"))
                                            using (A(new PaymentForm { FileID = FileID, Key = payment.Key, Referrer = ToReferrer() }.ToUrl(), null, "btn btn-default btn-xs"))
                                                Write(Strings.Edit);

                                            using (Td(null, null, "text-align: center; width: 1px; white-space: nowrap"))
                                                Write(payment.Date.ToLocalShortDisplayString());

                                            using (Td(null, null, "font-size: 11px; color: #666"))
                                                WriteMark((payment.Description ?? "").Replace("\n", "<br />"), Term);

                                            if (payees)
                                                using (Td())
                                                    WriteMark(payment.Payee, Term);

                                            using (Td(null, "text-align-right", "font-weight: bold; width: 100px; white-space: nowrap; color: red"))
                                                Write(payment.Lines.Sum(x => x.Amount * -1).ToLocalString());
                                        }
                                    }
                                }

                                using (Div(null, "panel-footer"))
                                using (Table())
                                using (Tr())
                                {
                                    using (Td(null, null, "vertical-align: bottom"))
                                        Img("resources/webalys/_32px/interface-1.png", "opacity: 0.1");

                                    using (Td(null, null, "padding-left: 10px"))
                                    {
                                        using (Label(null, null, "margin-bottom: 2px"))
                                            Write(Strings.Payee);

                                        using (Div(null, null, "font-size: 0px"))
                                            InputText(null, "form-control input-sm", null, "width: 250px", name: "Payee");
                                    }

                                    using (Td(null, null, "padding-left: 5px"))
                                    {
                                        using (Label(null, null, "margin-bottom: 2px"))
                                            Write(Strings.Account);

                                        using (Div())
                                        using (Select(name: "DebitAccountID"))
                                        {
                                            // The blank first option posts no account, which
                                            // leaves DebitAccountID null, and Post then redirects
                                            // without changing anything.
                                            Option();

                                            // Groups accounts by category in the category's
                                            // numeric order and sorts names within each group. The
                                            // bank, cash, payables, receivables, suspense and
                                            // retained earnings accounts are left out of the
                                            // choices.
                                            foreach (var category in accounts.GroupBy(x => x.Value.Category).OrderBy(x => (int)x.Key))
                                            using (OptGroup(null, null, null, null, category.Key.ToString()))
                                                foreach (var account in category.OrderBy(x => x.Value.Name))
                                                    if (!(account.Key == ChartOfAccounts.AccountsPayable || account.Key == ChartOfAccounts.AccountsReceivable || account.Key == ChartOfAccounts.CashAtBank || account.Key == ChartOfAccounts.CashOnHand || account.Key == ChartOfAccounts.Suspense || account.Key == ChartOfAccounts.RetainedEarnings))
                                                        Option(null, null, null, account.Key.ToString(), null, account.Value.Name);
                                        }
                                    }

                                    // When no tax code is active the Tax column is not rendered,
                                    // so TaxCodeID is never posted and Post sets every updated
                                    // line's tax code to null.
                                    TaxCodes.TaxCode[] taxCodes = this.GetActiveTaxCodes();

                                    if (taxCodes.Any())
                                        using (Td(null, null, "padding-left: 5px"))
                                        {
                                            using (Label(null, null, "margin-bottom: 2px"))
                                                Write(Strings.Tax);

                                            using (Div())
                                            using (Select(name: "TaxCodeID"))
                                            {
                                                Option();

                                                foreach (var taxCode in taxCodes.OrderBy(x => x.Name))
                                                    Option(null, null, null, taxCode.Key.ToString(), null, taxCode.Name);
                                            }
                                        }

                                    using (Td(null, null, "padding-left: 10px; vertical-align: bottom"))
                                        InputSubmit(value: Strings.BulkUpdate, class_: "btn btn-success", style: "font-weight: bold");
                                }

                                // Pages over the Term-filtered count, and the URL keeps Term so
                                // moving between pages keeps the search.
                                Pagination(Skip.Value, Take.Value, payments.Length, new UncategorizedPayments { FileID = FileID, CreditAccountID = CreditAccountID, Term = Term }.ToUrl(), true);
                            }
                        }
                    }
                }
            }

            public override void Post()
            {
                // The field names of FormData match the input names used in the form:
                // DebitAccountID, TaxCodeID, Payee and Keys.
                UncategorizedPayments.FormData form = Serialization.Parse<UncategorizedPayments.FormData>(this.Request.Form);

                // An account is required; without one nothing is saved and the user is sent back
                // to the list.
                if (!form.DebitAccountID.HasValue)
                {
                    this.Response.RedirectLocation = this.ToUrl();
                    return;
                }

                // Nothing was ticked, so there is nothing to update.
                if (form.Keys == null || form.Keys.Length == 0)
                {
                    this.Response.RedirectLocation = this.ToUrl();
                    return;
                }

                // Matches by posted key but still requires the same CreditAccount, so keys
                // belonging to another bank account are ignored. The uncategorized test from Get
                // is not applied here.
                Payment[] payments = Objects.Get(FileID.Value).OfType<Payment>().Where(x =>
                {
                    Guid? creditAccount = x.CreditAccount;
                    Guid creditAccountID = CreditAccountID;

                    return creditAccount.HasValue && creditAccount == creditAccountID && form.Keys.Contains(x.Key);

                }).ToArray();

                foreach (Payment payment in payments)
                {
                    bool changed = false;

                    // A blank Payee keeps each payment's existing payee.
                    if (!string.IsNullOrWhiteSpace(form.Payee))
                    {
                        payment.Payee = form.Payee;
                        changed = true;
                    }

                    // Every line gets the same account and tax code, overwriting what was there; a
                    // null TaxCodeID clears the tax code.
                    foreach (TransactionLine line in payment.Lines)
                    {
                        line.Account = form.DebitAccountID;
                        line.TaxCode = form.TaxCodeID;
                        changed = true;
                    }

                    // Only changed payments are stored, so a payment with no lines and no new
                    // payee is left untouched.
                    if (changed)
                        Objects.Put(FileID.Value, payment);
                }

                // Back on the list, updated payments no longer pass the filter, because their
                // lines now point at a listed account, and they drop out.
                this.Response.RedirectLocation = this.ToUrl();
            }

            #endregion

            #region Nested Classes

            /// <summary>
            /// Values posted by the bulk-update form; a value missing from the post stays null.
            /// </summary>
            sealed public class FormData
            {
                public Guid? DebitAccountID;
                public Guid? TaxCodeID;
                public string Payee;
                public Guid[] Keys;
            }

            #endregion
        }
    }
