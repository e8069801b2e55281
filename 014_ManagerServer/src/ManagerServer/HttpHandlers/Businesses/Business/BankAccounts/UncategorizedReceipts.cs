/*
 * Lists the bank receipts into one debit account that have not yet been given a known account
 * (suspense counts as none), and lets the user assign many of them at once. Get loads the chart of
 * accounts, filters and sorts the receipts, applies the search term and a page window, then
 * renders a search form, a table of checkable rows with edit links, and a footer form for payer,
 * account and tax code. Post reads that footer form, rewrites the lines of the checked receipts
 * and saves them, then redirects back. The fields DebitAccountID, Skip, Take and Term choose what
 * is shown and are carried into the URLs the page builds.
 */
using DotLiquid;
using HttpFramework;
using ManagerServer.Extensions;
using ManagerServer.Globalization;
using Manager.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
// The receipts into a bank account are the bank receipts; the bank receipt form edits them.
using Receipt = Manager.Model.BankReceipt;
using ReceiptForm = ManagerServer.HttpHandlers.Businesses.Business.BankTransactions.BankReceiptForm;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankAccounts
{
    /// <summary>
    /// A GET renders the list; a POST of the bulk form updates the selected receipts in place.
    /// </summary>
    internal sealed class UncategorizedReceipts : HtmlResource
    {
        public Guid DebitAccountID;
        public int? Skip;
        public int? Take;
        public string Term;

        public override void Get()
        {
            // Keyed by account key so line accounts can be looked up directly; ToDictionary throws
            // if the same key appears twice.
            var accounts = Extensions.Accounts.GetAccounts(this).ToDictionary(x => x.Key);
            // With suspense removed from the lookup, lines booked to suspense count as
            // uncategorized, just like lines with no account or an unknown one.
            if (accounts.ContainsKey(ChartOfAccounts.Suspense)) accounts.Remove(ChartOfAccounts.Suspense);
            // A receipt qualifies when every line has no account or an account missing from the
            // lookup; a receipt with an empty Lines list passes All and is listed, while a null
            // Lines is skipped. Newest receipts come first.
            var receipts = Objects.Get(FileID.Value).OfType<Receipt>().Where(x => x.DebitAccount == DebitAccountID && x.Lines != null && x.Lines.All(y => !y.Account.HasValue || !accounts.ContainsKey(y.Account.Value))).OrderByDescending(x => x.Date).ToArray();
            // Counted before the search filter so that the difference to the filtered length gives
            // the number of rows the term hides.
            var count = receipts.Length;
            // A receipt matches when its description or its payer contains the term, ignoring case
            // under the current culture.
            if (!String.IsNullOrWhiteSpace(Term)) receipts = receipts.Where(x => (!String.IsNullOrWhiteSpace(x.Description) && x.Description.Contains(Term, StringComparison.CurrentCultureIgnoreCase)) || (!String.IsNullOrWhiteSpace(x.Payer) && x.Payer.Contains(Term, StringComparison.CurrentCultureIgnoreCase))).ToArray();
            // The defaults are written back to the fields because Pagination reads them later; for
            // example Skip 100 and Take 50 show receipts 101 to 150 of the filtered list.
            if (!Skip.HasValue) Skip = 0;
            if (!Take.HasValue) Take = 50;
            var page = receipts.Skip(Skip.Value).Take(Take.Value).ToArray();

            // The payer column appears only when at least one row on this page has a payer, so
            // header and cells are both gated on this flag.
            var payer = page.Any(x => !String.IsNullOrWhiteSpace(x.Payer));

            using (new Template(this, Strings.UncategorizedReceipts))
            {
                // Appending the assembly version makes the script URL change with each build.
                this.Script("resources/jquery/jquery-1-8-2-min.js?v=" + typeof(Template).Assembly.GetName().Version.ToString());
                this.Script("resources/select2/select2.js?v=" + typeof(Template).Assembly.GetName().Version.ToString());
                this.Script("resources/typeahead/typeahead-min.js?v=" + typeof(Template).Assembly.GetName().Version.ToString());
                this.LinkStylesheet("resources/select2/select2.css?" + typeof(Template).Assembly.GetName().Version.ToString());
                this.LinkStylesheet("resources/typeahead/typeahead.css?" + typeof(Template).Assembly.GetName().Version.ToString());

                using (var h = Script())
                {
                    // An empty account choice shows as Suspense, the payer box autocompletes from
                    // the contact lookup, and the header checkbox toggles every row's Keys
                    // checkbox.
                    Write
                    (
                        "$(function() {\r\n" +
                            "$('select[name=CreditAccountID]').select2({ allowClear: true, placeholder: 'Suspense', width: '250px' });\r\n" +
                            "$('select[name=TaxCodeID]').select2({ allowClear: true, placeholder: 'No tax', width: '150px' });\r\n" +
                            "$('input[name=Payer]').typeahead({ remote: { url: '" + new ContactAutocomplete { FileID = FileID }.ToUrl() + "&query=%QUERY' }});\r\n" +
                            "$('#checkAll').click(function(){ $('input[name=Keys]').not(this).prop('checked', this.checked); });\r\n" +
                        "                });"
                    );
                }

                using (Div(null, "panel panel-default"))
                {
                    // The search form is a GET back to this page with FileID and DebitAccountID
                    // hidden, so the account is kept; Skip is not sent, so a new search starts at
                    // the first page.
                    using (Form(new UncategorizedReceipts().ToUrl(), null, "GET", null, null, null, "form-inline"))
                    using (Div(null, "panel-heading", "border-bottom: 1px solid #ddd"))
                    {
                        using (Span(null, "header", "margin-right: 10px")) Write(Strings.UncategorizedReceipts);
                        InputHidden(null, "FileID", FileID.ToString());
                        InputHidden(null, "DebitAccountID", DebitAccountID.ToString());
                        using (Div(null, "form-group"))
                        {
                            InputText(null, "form-control input-sm", null, null, "Term", Term, false, Strings.Search);
                        }
                        Write("&nbsp;");
                        using (Button(null, "btn btn-default btn-sm")) Write(Strings.Search);
                    }

                    // For example 120 qualifying receipts of which 30 match the term gives 90
                    // hidden rows.
                    var hiddenRows = count - receipts.Length;
                    HiddenRows(Term, hiddenRows, new UncategorizedReceipts { DebitAccountID = DebitAccountID, FileID = FileID }.ToUrl());

                    if (page.Length == 0)
                    {
                        using (Div(null, "well", "text-align: center; padding: 50px"))
                        {
                            using (Span(null, null, "color: #ccc; font-size: 18px; font-weight: bold; text-shadow: 1px 1px 0px #fff")) Write(Strings.Empty);
                        }
                    }
                    else
                    {
                        // The bulk form posts to this page's own URL; only the checked Keys and
                        // the footer inputs are sent to Post.
                        using (var f = Form(ToUrl(), null, "POST"))
                        {
                            using (Table(null, "table table-striped", "margin-bottom: 0px"))
                            {
                                using (THead())
                                using (var r = Tr())
                                {
                                    using (Th(null, null, "text-align: center")) InputCheckbox("checkAll", null, null, null, null, null, null, null);
                                    using (Th(null, null, "text-align: center")) Img("resources/webalys/_16px/edition-35.png");
                                    using (Th(null, null, "text-align: center")) Write(Strings.Date);
                                    using (Th()) Write(Strings.Description);
                                    if (payer) using (Th()) Write(Strings.Payer);
                                    using (Th(null, null, "text-align: center")) Write(Strings.Amount);
                                }

                                foreach (var x in page)
                                {
                                    using (var r = Tr())
                                    {
                                        using (Td(null, null, "width: 1px")) InputCheckbox(null, null, null, "Keys", x.Key.ToString());
                                        using (Td(null, null, "width: 1px"))
                                        {
                                            // The current page is passed as Referrer so the
                                            // receipt form can lead back here.
                                            var editUrl = new ReceiptForm { FileID = FileID, Key = x.Key, Referrer = ToReferrer() }.ToUrl();
                                            using (A(editUrl, null, "btn btn-default btn-xs")) Write(Strings.Edit);
                                        }
                                        using (Td(null, null, "text-align: center; width: 1px; white-space: nowrap")) Write(x.Date.ToLocalShortDisplayString());
                                        // Newlines in the description become line breaks before
                                        // the term is highlighted.
                                        using (Td(null, null, "font-size: 11px; color: #666")) WriteMark((x.Description ?? "").Replace("\n", "<br />"), Term);
                                        if (payer) using (Td()) WriteMark(x.Payer, Term);
                                        // The shown amount is the sum of the receipt's line
                                        // amounts.
                                        using (Td(null, "text-align-right", "font-weight: bold; width: 100px; white-space: nowrap")) Write(x.Lines.Sum(y => y.Amount).ToLocalString());
                                    }
                                }
                            }

                            using (Div(null, "panel-footer"))
                            using (Table())
                            using (var r = Tr())
                            {
                                using (Td(null, null, "vertical-align: bottom")) Img("resources/webalys/_32px/interface-1.png", "opacity: 0.1");

                                using (Td(null, null, "padding-left: 10px"))
                                {
                                    using (Label(null, null, "margin-bottom: 2px")) Write(Strings.Payer);
                                    using (Div(null, null, "font-size: 0px")) InputText(null, "form-control input-sm", null, "width: 250px", "Payer");
                                }

                                using (Td(null, null, "padding-left: 5px"))
                                {
                                    using (Label(null, null, "margin-bottom: 2px")) Write(Strings.Account);
                                    using (Div())
                                    using (var x1 = Select(null, null, null, null, null, "CreditAccountID"))
                                    {
                                        // The leading empty option means no account; submitting
                                        // with it leaves CreditAccountID null and Post changes
                                        // nothing.
                                        Option();
                                        // Groups follow the numeric order of the category values,
                                        // and accounts within a group are sorted by name.
                                        foreach (var x in accounts.GroupBy(x => x.Value.Category).OrderBy(x => (int)x.Key))
                                        {
                                            using (var g = OptGroup(null, null, null, null, x.Key.ToString()))
                                            {
                                                foreach (var y in x.OrderBy(z => z.Value.Name))
                                                {
                                                    // Payables, receivables, bank, cash, suspense and
                                                    // retained earnings are never offered as targets.
                                                    if (y.Key == ChartOfAccounts.AccountsPayable || y.Key == ChartOfAccounts.AccountsReceivable || y.Key == ChartOfAccounts.CashAtBank || y.Key == ChartOfAccounts.CashOnHand || y.Key == ChartOfAccounts.Suspense || y.Key == ChartOfAccounts.RetainedEarnings) continue;
                                                    Option(null, null, null, y.Key.ToString(), null, y.Value.Name);
                                                }
                                            }
                                        }
                                    }
                                }

                                // The tax column is rendered only when active tax codes exist;
                                // otherwise TaxCodeID is absent and Post clears the tax code on
                                // every updated line.
                                var taxCodes = ManagerServer.Extensions.TaxCodes.GetActiveTaxCodes(this);
                                if (taxCodes.Any())
                                    using (Td(null, null, "padding-left: 5px"))
                                    {
                                        using (Label(null, null, "margin-bottom: 2px")) Write(Strings.Tax);
                                        using (Div())
                                        using (var x1 = Select(null, null, null, null, null, "TaxCodeID"))
                                        {
                                            Option();
                                            foreach (var x in taxCodes.OrderBy(x => x.Name))
                                                Option(null, null, null, x.Key.ToString(), null, x.Name);
                                        }
                                    }

                                using (Td(null, null, "padding-left: 10px; vertical-align: bottom")) InputSubmit(null, "btn btn-success", "font-weight: bold", null, null, Strings.BulkUpdate);
                            }

                            // Page count uses the term-filtered length, and the page links keep
                            // the term and account.
                            Pagination(Skip.Value, Take.Value, receipts.Length, new UncategorizedReceipts { FileID = FileID, DebitAccountID = DebitAccountID, Term = Term }.ToUrl(), true);
                        }
                    }
                }
            }
        }

        public override void Post()
        {
            // Field names in FormData match the input names of the bulk form.
            var form = HttpFramework.Serialization.Parse<FormData>(Request.Form);
            // Without a chosen account nothing is updated, even if rows were checked.
            if (!form.CreditAccountID.HasValue)
            {
                Response.RedirectLocation = ToUrl();
                return;
            }
            if (form.Keys == null || form.Keys.Length == 0)
            {
                Response.RedirectLocation = ToUrl();
                return;
            }
            // Receipts are fetched again and limited to this debit account, so keys belonging to
            // other accounts are ignored.
            var receipts = Objects.Get(FileID.Value).OfType<Receipt>().Where(x => x.DebitAccount == DebitAccountID && form.Keys.Contains(x.Key)).ToArray();
            foreach (var x in receipts)
            {
                var changed = false;
                // A blank payer leaves each receipt's existing payer untouched.
                if (!String.IsNullOrWhiteSpace(form.Payer))
                {
                    x.Payer = form.Payer;
                    changed = true;
                }
                // Every line gets the same account and tax code; a null TaxCodeID removes any tax
                // code the line had.
                foreach (var y in x.Lines)
                {
                    y.Account = form.CreditAccountID.Value;
                    y.TaxCode = form.TaxCodeID;
                    changed = true;
                }
                // A receipt is saved only when something was set, so one with no lines and a blank
                // payer is left as it was.
                if (changed) Objects.Put(FileID.Value, x);
            }
            // Redirecting after the update returns the user to the list, where updated receipts no
            // longer qualify and drop out.
            Response.RedirectLocation = ToUrl();
        }

        /// <summary>
        /// Keys receives the values of all checked row checkboxes; the Guid? fields stay null when
        /// their select is left empty.
        /// </summary>
        public sealed class FormData
        {
            public Guid? CreditAccountID;
            public Guid? TaxCodeID;
            public string Payer;
            public Guid[] Keys;
        }
    }
}
