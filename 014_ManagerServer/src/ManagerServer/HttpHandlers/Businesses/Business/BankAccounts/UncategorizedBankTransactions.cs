/*
 * Lists the payment and receipt lines of one bank account that have no item and no account, sorts
 * them newest first, shows them one page at a time, and suggests an account for each line from the
 * first bank rule whose description matches. Get draws the table and a bulk-update form. Each row
 * that a rule matches carries its key, line index and suggested account, tax code and member
 * account as indexed form fields. Post reads those fields back and writes them onto the matching
 * payment or receipt lines, then redirects to this page. The form indices in Get count only
 * rule-matched rows, and Post relies on the Key field to tell checked rows from unchecked ones.
 */
using Manager.Query;
using System;
using System.Collections.Generic;
using System.Linq;
using HttpFramework.Html;
using Manager.Model;
using HttpFramework;
using ManagerServer.Globalization;
using Manager;
using ManagerServer.Extensions;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.BankRules;
using ManagerServer.HttpHandlers.Businesses.Business.BankTransactions;
// The business's tax codes and base currency as the query reads them; the form data parsed by the framework.
using TaxCodes = Manager.Query.TaxCodes;
using BaseCurrency = Manager.Query.BaseCurrency;
using Serialization = HttpFramework.Serialization;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankAccounts
{
    /// <summary>
    /// A page listing uncategorized lines for the bank account in BankAccount, with Skip and Take
    /// picking the page shown.
    /// </summary>
    sealed class UncategorizedBankTransactions : HtmlResource
    {
        /// <summary>
        /// Key of the bank account whose payments and receipts are listed. It must match exactly
        /// one BankAccount, or the breadcrumb lookup in Get throws.
        /// </summary>
        public Guid BankAccount;
        /// <summary>
        /// Number of sorted entries to skip. A null value becomes 0 in Get before it is used.
        /// </summary>
        public int? Skip;
        /// <summary>
        /// Page size. A null value becomes 50 in Get before it is used.
        /// </summary>
        public int? Take;

        public override void Get()
        {
            // Accounts keyed by their key. Suspense is taken out so that a rule pointing at
            // Suspense never counts as a match in the rule lookup below.
            var accounts = GeneralLedgerAccounts2.GetAccounts(Objects, FileID.Value).ToDictionary(x => x.Key);
            if (accounts.ContainsKey(ChartOfAccounts.Suspense))
            {
                accounts.Remove(ChartOfAccounts.Suspense);
            }

            // Name lookups by key, used to show the contact beside the suggested account. A name
            // is written, and its hidden field sent, only while the referenced object still
            // exists. ToDictionary throws on a duplicate key.
            var employees = Objects.Get(FileID.Value).OfType<Employee>().ToDictionary(x => x.Key, x => x.Name);
            var customers = Objects.Get(FileID.Value).OfType<Customer>().ToDictionary(x => x.Key, x => x.Name);
            var suppliers = Objects.Get(FileID.Value).OfType<Supplier>().ToDictionary(x => x.Key, x => x.Name);
            var capitalAccounts = Objects.Get(FileID.Value).OfType<CapitalAccount>().ToDictionary(x => x.Key, x => x.Name);
            var capitalSubAccounts = Objects.Get(FileID.Value).OfType<CapitalSubaccount>().ToDictionary(x => x.Key, x => x.Name);

            var entries = new List<Row>();

            // Payments
            foreach (var bp in Objects.Get(FileID.Value).OfType<BankPayment>().Where(x => x.BankAccount == BankAccount))
            {
                // A payment without lines adds nothing to the list.
                if (bp.Lines == null) continue;
                for (var i = 0; i < bp.Lines.Length; ++i)
                {
                    var line = bp.Lines[i];
                    // Only lines with no item, no account and a non-zero amount count as
                    // uncategorized.
                    if (line == null || line.Item.HasValue || line.Account.HasValue || line.Amount == 0) continue;

                    // Joins the line and header descriptions. For example, "Fuel" and "Card 1234"
                    // give "Fuel | Card 1234". An empty line description gives just the header
                    // text, and a null one adds nothing, because string concatenation treats null
                    // as empty.
                    var description = line.Description;
                    if (!string.IsNullOrWhiteSpace(line.Description)
                        && !string.IsNullOrWhiteSpace(bp.Description))
                    {
                        description += " | ";
                    }
                    description += bp.Description;

                    // Line keeps the index into the original Lines array, so Post can reach the
                    // same line even though null or skipped lines sit in between.
                    entries.Add(new Row
                    {
                        Key = bp.Key,
                        Line = i,
                        Description = description,
                        Date = bp.Date,
                        Contact = bp.Payee,
                        Amount = line.Amount * -1,
                        Type = typeof(BankPayment),
                    });
                }
            }

            // Receipts
            foreach (var br in Objects.Get(FileID.Value).OfType<BankReceipt>().Where(x => x.BankAccount == BankAccount))
            {
                // Receipts follow the same filtering and description rules as payments. Their
                // amounts keep their sign and the contact is the payer.
                if (br.Lines == null) continue;
                for (var i = 0; i < br.Lines.Length; ++i)
                {
                    var line = br.Lines[i];
                    if (line == null || line.Item.HasValue || line.Account.HasValue || line.Amount == 0) continue;

                    var description = line.Description;
                    if (!string.IsNullOrWhiteSpace(line.Description)
                        && !string.IsNullOrWhiteSpace(br.Description))
                    {
                        description += " | ";
                    }
                    description += br.Description;

                    entries.Add(new Row
                    {
                        Key = br.Key,
                        Line = i,
                        Description = description,
                        Date = br.Date,
                        Contact = br.Payer,
                        Amount = line.Amount,
                        Type = typeof(BankReceipt),
                    });
                }
            }
            
            // Sorts newest first. OrderByDescending is a stable sort, so entries with the same
            // date keep their order: payments first, then receipts.
            entries = entries.OrderByDescending(x => x.Date).ToList();
            // The count is taken before paging, so it holds the full number of uncategorized
            // lines.
            var count = entries.Count;
            var rules = Objects.Get(FileID.Value).OfType<BankRule>().ToArray();

            // The defaults are written back to the fields because the pagination call at the end
            // reads Skip and Take again.
            if (Skip == null) Skip = 0;
            if (Take == null) Take = 50;

            // With Skip 50 and Take 50, this takes the 51st to 100th newest entries. A Skip past
            // the end gives an empty page.
            var resultEntries = entries.Skip(Skip.Value).Take(Take.Value).ToList();

            // Computed once and passed to the new-rule links. The edit links call ToReferrer again
            // for each row.
            var referrer = ToReferrer();
            var taxCodes = TaxCodes.GetTaxCodes(Objects, FileID.Value).ToDictionary(x => x.Key);
            var baseCurrency = BaseCurrency.GetBaseCurrency(Objects, FileID.Value);
            using (new Template(this, Strings.UncategorizedTransactions))
            {
                using (Ol(H.Class("breadcrumb")))
                {
                    using (Li())
                    {
                        using (A(new BankAccounts { FileID = FileID }.ToUrl()))
                        {
                            Write(Strings.BankAccounts);
                        }
                    }
                    using (Li(H.Class("active")))
                    {
                        // Single throws if no bank account, or more than one, has the requested
                        // key.
                        Write(Objects.Get(FileID.Value).OfType<BankAccount>().Single(x => x.Key == BankAccount).Name);
                    }
                }

                // The assembly version is added as a query string, so a new build requests the
                // script again instead of using a cached copy.
                Script("resources/jquery/jquery-1-8-2-min.js?v=" + typeof(Template).Assembly.GetName().Version.ToString());
                using (Script())
                {
                    // The header checkbox copies its checked state to every checkbox with the bulk
                    // class. Rows without a rule have no such class and stay untouched.
                    Write(@"$(function() {
$('#checkAll').click(function(){ $('input.bulk').not(this).prop('checked', this.checked); });
                });");
                }

                using (Div(H.Class("panel panel-default")))
                {
                    using (Div(H.Class("panel-heading").Style("border-bottom: 1px solid #ddd")))
                    {
                        using (Span(H.Class("header").Style("margin-right: 10px")))
                        {
                            Write(Strings.UncategorizedTransactions);
                        }
                    }

                    // Shows the empty message when there are no uncategorized lines, or when Skip
                    // runs past them, for example Skip 100 with 60 entries. The early return still
                    // closes the open elements, because each using block disposes on the way out.
                    if (count == 0 || resultEntries.Count == 0)
                    {

                        using (Div(H.Class("well").Style("text-align: center; padding: 50px")))
                        using (Span(H.Style("color: #ccc; font-size: 18px; font-weight: bold; text-shadow: 1px 1px 0px #fff")))
                        {
                            Write(Strings.Empty);
                        }
                        return;
                    }

                    using (Form(ToUrl(), "POST"))
                    {
                        using (var table = Table(H.Class("table table-striped").Style("margin-bottom: 0px")))
                        {
                            using (THead())
                            using (var tr = Tr())
                            {
                                using (Th(H.Style("text-align: center")))
                                {
                                    InputCheckbox("checkAll");
                                }
                                using (Th(H.Style("text-align: center")))
                                {
                                    Img("resources/webalys/_16px/edition-35.png", style: "opacity: 0.1");
                                }
                                using (Th(H.Style("text-align: center")))
                                {
                                    Write(Strings.Date);
                                }
                                using (Th())
                                {
                                    Write(Strings.Account);
                                }
                                using (Th())
                                {
                                    Write(Strings.Description);
                                }
                                using (Th())
                                {
                                    Write(Strings.Contact);
                                }
                                using (Th(H.Style("text-align: center")))
                                {
                                    Write(Strings.Amount);
                                }
                            }
                            var index = 0;
                            foreach (var e in resultEntries)
                            {
                                // Picks the first rule, in stored order, that applies to this bank
                                // account or to every account. Its description must match the
                                // entry's description through Normalization.Search, and its
                                // general ledger account must be set and present in accounts,
                                // which excludes Suspense and removed accounts.
                                var rule = rules
                                    .Where(x => x.BankAccount == null || x.BankAccount.Value == BankAccount)
                                    .Where(x => Normalization.Search(e.Description, x.Description) && x.GeneralLedgerAccount.HasValue
                                        && accounts.ContainsKey(x.GeneralLedgerAccount.Value))
                                    .FirstOrDefault();

                                using (Tr())
                                {
                                    using (Td(H.Style("width: 1px")))
                                    {
                                        // A row without a rule gets a disabled checkbox with no
                                        // name, so it posts nothing.
                                        if (rule == null)
                                        {
                                            InputCheckbox(disabled: true);
                                        }
                                        else
                                        {
                                            // The checkbox carries Key, so an unchecked row sends
                                            // no Key. Its hidden fields are still posted under the
                                            // same index, and Post skips items without a Key.
                                            InputCheckbox(H.Class("bulk"), name: $"Items[{index}].Key", value: e.Key.ToString());
                                            InputHidden(name: $"Items[{index}].Line", value: e.Line.ToString());
                                        }
                                    }

                                    using (Td(H.Style("width: 1px")))
                                    {
                                        // The Edit link opens the form that matches the entry's
                                        // source type.
                                        if (e.Type == typeof(BankPayment))
                                        {
                                            using (A(new BankPaymentForm
                                            {
                                                FileID = FileID,
                                                Key = e.Key,
                                                Referrer = ToReferrer(),
                                            }.ToUrl(), H.Class("btn btn-default btn-xs")))
                                            {
                                                Write(Strings.Edit);
                                            }
                                        }
                                        if (e.Type == typeof(BankReceipt))
                                        {
                                            using (A(new BankReceiptForm
                                            {
                                                FileID = FileID,
                                                Key = e.Key,
                                                Referrer = ToReferrer(),
                                            }.ToUrl(), H.Class("btn btn-default btn-xs")))
                                            {
                                                Write(Strings.Edit);
                                            }
                                        }
                                    }

                                    using (Td(H.Style("text-align: center; width: 1px; white-space: nowrap")))
                                    {
                                        Write(e.Date.ToLocalShortDisplayString());
                                    }

                                    using (Td())
                                    {
                                        // With no matching rule, the row stays under Suspense and
                                        // offers a link to a new bank rule, filled in with this
                                        // entry's description and bank account.
                                        if (rule == null)
                                        {
                                            using (Span(style: "color: #999"))
                                            {
                                                Write(Strings.Suspense);
                                            }
                                            using (A(new BankRuleForm
                                            {
                                                BankAccount = BankAccount,
                                                Description = e.Description,
                                                FileID = FileID,
                                                Referrer = referrer,
                                            }.ToUrl(), H.Class("btn btn-xs btn-default").Style("margin-left: 5px")))
                                            {
                                                Write(Strings.NewBankRule);
                                            }
                                        }
                                        else
                                        {
                                            using (Span(style: " text-decoration: line-through; color: red"))
                                            {
                                                Write(Strings.Suspense);
                                            }
                                            using (Span(style: "color: green; margin-left: 5px"))
                                            {
                                                Write(accounts[rule.GeneralLedgerAccount.Value].Name);
                                                // For customer, supplier, employee and capital
                                                // control accounts, the posted Account is the key of
                                                // the contact or capital account, not the ledger
                                                // account key. If the rule's contact is unset or
                                                // gone, the chain falls through to the final branch
                                                // and posts the ledger account key itself.
                                                if (rule.GeneralLedgerAccount == ChartOfAccounts.AccountsReceivable
                                                    && rule.Customer.HasValue && customers.ContainsKey(rule.Customer.Value))
                                                {
                                                    Write(" — " + customers[rule.Customer.Value]);
                                                    InputHidden(name: $"Items[{index}].Account", value: rule.Customer.Value.ToString());
                                                }
                                                else if (rule.GeneralLedgerAccount == ChartOfAccounts.AccountsPayable
                                                    && rule.Supplier.HasValue && suppliers.ContainsKey(rule.Supplier.Value))
                                                {
                                                    Write(" — " + suppliers[rule.Supplier.Value]);
                                                    InputHidden(name: $"Items[{index}].Account", value: rule.Supplier.Value.ToString());
                                                }
                                                else if (rule.GeneralLedgerAccount == ChartOfAccounts.EmployeeClearingAccount
                                                    && rule.Employee.HasValue && employees.ContainsKey(rule.Employee.Value))
                                                {
                                                    Write(" — " + employees[rule.Employee.Value]);
                                                    InputHidden(name: $"Items[{index}].Account", value: rule.Employee.Value.ToString());
                                                }
                                                else if (rule.GeneralLedgerAccount == ChartOfAccounts.CapitalAccounts
                                                    && rule.CapitalAccount.HasValue && capitalAccounts.ContainsKey(rule.CapitalAccount.Value))
                                                {
                                                    Write(" — " + capitalAccounts[rule.CapitalAccount.Value]);
                                                    InputHidden(name: $"Items[{index}].Account", value: rule.CapitalAccount.Value.ToString());

                                                    // A member account is sent only for capital
                                                    // accounts, and only when the rule's capital
                                                    // subaccount still exists.
                                                    if (rule.CapitalSubAccount.HasValue && capitalSubAccounts.ContainsKey(rule.CapitalSubAccount.Value))
                                                    {
                                                        Write(" — " + capitalSubAccounts[rule.CapitalSubAccount.Value]);
                                                        InputHidden(name: $"Items[{index}].MemberAccount", value: rule.CapitalSubAccount.Value.ToString());
                                                    }
                                                }
                                                else
                                                {
                                                    InputHidden(name: $"Items[{index}].Account", value: rule.GeneralLedgerAccount.Value.ToString());
                                                }
                                                // The tax code is sent only when it still exists
                                                // among the business's tax codes. Otherwise Post
                                                // clears the line's tax code.
                                                if (rule.TaxCode.HasValue && taxCodes.ContainsKey(rule.TaxCode.Value))
                                                {
                                                    Write(" — " + taxCodes[rule.TaxCode.Value].Name);
                                                    InputHidden(name: $"Items[{index}].TaxCode", value: rule.TaxCode.Value.ToString());
                                                }
                                            }
                                            // Only rule rows use up an index. With five rows of
                                            // which rows two and four have rules, those two become
                                            // Items[0] and Items[1].
                                            ++index;
                                        }
                                    }

                                    using (Td(H.Style("font-size: 11px; color: #666")))
                                    {
                                        if (rule != null)
                                        {
                                            // Newlines become <br /> before writing. With a rule,
                                            // the rule's description is passed to WriteMark
                                            // together with the text.
                                            WriteMark((e.Description ?? "").Replace("\n", "<br />"), rule.Description);
                                        }
                                        else
                                        {
                                            Write((e.Description ?? "").Replace("\n", "<br />"));
                                        }
                                    }

                                    using (Td())
                                    {
                                        Write(e.Contact);
                                    }

                                    using (Td(H.Class("text-align-right").Style("font-weight: bold; width: 100px; white-space: nowrap")))
                                    using (Span(style: e.Amount < 0 ? "color: red" : null))
                                    {
                                        Write(e.Amount.ToCurrencyString(baseCurrency, CurrencySymbol.Long));
                                    }
                                }
                            }

                            // Posts how many rule-matched rows were indexed, so it counts 0 up to
                            // index minus 1.
                            InputHidden(name: "Items", value: index.ToString());
                        }
                        using (Div(H.Class("panel-footer")))
                        {
                            Img("resources/webalys/_32px/interface-1.png", style: "opacity: 0.1");
                            InputSubmit(H.Class("btn btn-success").Style("font-weight: bold; margin-left: 10px").Value(Strings.BulkUpdate));
                        }

                        // Uses the full entry count for the page links. The base URL carries only
                        // the file and bank account, so the pager supplies the paging values.
                        Pagination(Skip.Value, Take.Value, entries.Count, new UncategorizedBankTransactions { FileID = FileID, BankAccount = BankAccount }.ToUrl(), true);
                    }
                }
            }
        }

        /// <summary>
        /// One uncategorized line. Key and Line together point to it, and Type says whether Key
        /// belongs to a BankPayment or a BankReceipt.
        /// </summary>
        public sealed class Row
        {
            public Guid Key;
            public int Line;
            public DateTime Date;
            public decimal Amount;
            public string Description;
            public string Contact;
            public Type Type;
        }


        /// <summary>
        /// The posted bulk-update form. Its member names match the Items[i].Key, Line, Account,
        /// TaxCode and MemberAccount fields written by Get.
        /// </summary>
        public sealed class FormData
        {
            public Item[] Items;

            public sealed class Item
            {
                /// <summary>
                /// Null when the row's checkbox was not checked, since only the checkbox sends Key.
                /// </summary>
                public Guid? Key;
                public int Line;
                public Guid? Account;
                public Guid? TaxCode;
                public Guid? MemberAccount;
            }
        }

        /// <summary>
        /// Applies the suggested categories to each checked line, then redirects to this page so a
        /// refresh does not post the form again.
        /// </summary>
        public override void Post()
        {
            var form = Serialization.Parse<FormData>(Request.Form);
            // If no items were parsed, there is nothing to change, and the request just redirects
            // back.
            if (form.Items == null)
            {
                Response.Redirect(ToUrl());
                return;
            }

            // Both are loaded whole so each posted key can be looked up in either set.
            var bankPayments = Objects.Get(FileID.Value).OfType<BankPayment>().ToDictionary(x => x.Key);
            var bankReceipts = Objects.Get(FileID.Value).OfType<BankReceipt>().ToDictionary(x => x.Key);

            foreach (var item in form.Items)
            {
                // Skips rows whose checkbox was left unchecked.
                if (!item.Key.HasValue) continue;

                if (bankPayments.ContainsKey(item.Key.Value))
                {
                    var bp = bankPayments[item.Key.Value];
                    // Skips payments whose line index is beyond their current Lines array.
                    if (bp.Lines == null || bp.Lines.Length <= item.Line) continue;
                    var line = bp.Lines[item.Line];
                    // All three fields are overwritten. A field that was not posted, such as
                    // MemberAccount for a non-capital account, sets the line's value to null.
                    line.Account = item.Account;
                    line.MemberAccount = item.MemberAccount;
                    line.TaxCode = item.TaxCode;
                    // The whole payment is stored again. When several lines of one payment are
                    // checked, the same object collects each change, and each Put stores it with
                    // every change made so far.
                    Objects.Put(FileID.Value, bp);
                }
                // Checked separately from payments. A continue in the payment branch skips this
                // check for that item as well.
                if (bankReceipts.ContainsKey(item.Key.Value))
                {
                    var br = bankReceipts[item.Key.Value];
                    // Skips receipts whose line index is beyond their current Lines array.
                    if (br.Lines == null || br.Lines.Length <= item.Line) continue;
                    var line = br.Lines[item.Line];
                    line.Account = item.Account;
                    line.MemberAccount = item.MemberAccount;
                    line.TaxCode = item.TaxCode;
                    Objects.Put(FileID.Value, br);
                }
            }

            // Redirects back to the list, which no longer shows the lines that now have an
            // account.
            Response.Redirect(ToUrl());
        }
    }
}
