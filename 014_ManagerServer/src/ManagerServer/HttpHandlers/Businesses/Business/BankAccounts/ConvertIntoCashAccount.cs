/*
 * Converts a chosen bank account into a cash account and moves its bank payments and receipts over
 * as cash ones. Get draws a form whose hidden BankAccount input becomes a select2 picker, fed by
 * BankAccountAutocomplete. Post finds the account and builds a CashAccount, plus a CashPayment or
 * CashReceipt for each of its transactions, all with the same keys. It saves them together and
 * goes to the cash accounts list. A missing or unknown selection sends the user back to the form
 * and changes nothing.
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
// Manager holds a Serialization of its own (the settings objects' keys); the form is parsed by HttpFramework's.
using Serialization = HttpFramework.Serialization;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankAccounts
{
    internal sealed class ConvertIntoCashAccount : HtmlResource
    {
        public override void Get()
        {
            using (new Template(this, Strings.ConvertIntoCashAccount))
            using (var form = Form(ToUrl(), Method: "POST"))
            {
                using (Div(Class: "panel panel-default"))
                {
                    using (var div = Div(Class: "panel-heading")) using (Span(Class: "header")) Write(Strings.ConvertIntoCashAccount);

                    using (var div = Div(Class: "panel-body", Style: "background-color: #f9f9f9; padding: 30px; box-shadow: inset 0px 1px 0px #fff;"))
                    using (Div(Class: "form-group"))
                    {
                        using (Label()) Write(Strings.BankAccount);

                        // The select2 script below attaches to this hidden input, and the key of
                        // the chosen account is what gets posted.
                        using (Div(Class: "controls"))
                            InputHidden(Name: "BankAccount");
                    }

                    using (var div = Div(Class: "panel-footer", Style: "padding: 15px 30px"))
                        InputSubmit(Value: Strings.ConvertIntoCashAccount, Class: "btn-primary btn", Style: "font-weight: bold");
                }
            }

            // Each resource URL carries the assembly version, so the query string changes when the
            // version does.
            Script("resources/jquery/jquery-1-8-2-min.js?v=" + typeof(Template).Assembly.GetName().Version);
            Script("resources/select2/select2.js?v=" + typeof(Template).Assembly.GetName().Version);
            LinkStylesheet("resources/select2/select2.css?" + typeof(Template).Assembly.GetName().Version);

            // The messages and the autocomplete URL are encoded as JS strings before being placed
            // in the script; each search asks the autocomplete for Term and Page.
            using (Script())
                Write(@"
                        var select2options = {
                            allowClear: true,
                            width: '300px',
                            placeholder: ' ',
                            formatNoMatches: function() { return " + Strings.NoMatchesFound.EncodeJsString() + @"; },
                            formatSearching: function() { return " + Strings.Searching.EncodeJsString() + @"; },
                            ajax: {
                                url: " + new Business.BankTransactions.BankAccountAutocomplete { FileID = FileID.Value }.ToUrl().EncodeJsString() + @",
                                dataType: 'json',
                                width: 'copy',
                                data: function(term, page) { return { Term: term, Page: page } },
                                results: function(data, page) { return data; }
                            }
                        };
                        $('input[name=BankAccount]').select2(select2options);
");
        }

        public override void Post()
        {
            var form = Serialization.Parse<FormData>(Request.Form);

            // No account was picked: the form is shown again and nothing is saved.
            if (!form.BankAccount.HasValue)
            {
                Response.Redirect(ToUrl());
                return;
            }

            // The key must name a BankAccount in this file; a key of any other type gives null
            // here.
            var bankAccount = Objects.Get(FileID.Value).OfType<BankAccount>().SingleOrDefault(x => x.Key == form.BankAccount.Value);

            if (bankAccount == null)
            {
                Response.Redirect(ToUrl());
                return;
            }

            List<Manager.Model.Object> puts = new List<Manager.Model.Object>
            {
                new CashAccount
                {
                    // The cash account keeps the bank account's key, which the converted
                    // transactions use as their CashAccount.
                    Key = bankAccount.Key,
                    Code = bankAccount.Code,
                    Currency = bankAccount.Currency,
                    HasStartingBalance = bankAccount.HasStartingBalance,
                    Inactive = bankAccount.Inactive,
                    Name = bankAccount.Name,
                    StartingBalance = bankAccount.StartingBalance,
                    CustomFields = bankAccount.CustomFields
                }
            };

            // Payee, lines, notes, reference, location and custom fields are carried over to the
            // cash payment as they are.
            foreach (var bankPayment in Objects.Get(FileID.Value).OfType<BankPayment>().Where(x => x.BankAccount == bankAccount.Key).ToArray())
            {
                puts.Add(new CashPayment
                {
                    Key = bankPayment.Key,
                    CashAccount = bankAccount.Key,
                    Date = bankPayment.Date,
                    InventoryLocation = bankPayment.InventoryLocation,
                    Lines = bankPayment.Lines,
                    Notes = bankPayment.Notes,
                    Payee = bankPayment.Payee,
                    Reference = bankPayment.Reference,
                    Description = bankPayment.Description,
                    CustomFields = bankPayment.CustomFields
                });
            }

            // Receipts are converted in the same way, with Payer in place of Payee.
            foreach (var bankReceipt in Objects.Get(FileID.Value).OfType<BankReceipt>().Where(x => x.BankAccount == bankAccount.Key).ToArray())
            {
                puts.Add(new CashReceipt
                {
                    Key = bankReceipt.Key,
                    CashAccount = bankAccount.Key,
                    Date = bankReceipt.Date,
                    InventoryLocation = bankReceipt.InventoryLocation,
                    Lines = bankReceipt.Lines,
                    Notes = bankReceipt.Notes,
                    Payer = bankReceipt.Payer,
                    Reference = bankReceipt.Reference,
                    Description = bankReceipt.Description,
                    CustomFields = bankReceipt.CustomFields
                });
            }

            // The bank receipts and payments here name the customer or supplier they settle on themselves, cash ones on their
            // lines: a line with no account takes it, so the amount stays off the customer's or supplier's balance.
            var contacts = Objects.Get(FileID.Value).Select(x => (x.Key, Contact: (x as BankReceipt)?.Customer ?? (x as BankPayment)?.Supplier)).Where(x => x.Contact != null).ToDictionary(x => x.Key, x => x.Contact);
            // Example: a receipt settling customer C whose two lines have accounts null and X ends
            // up with lines C and X. A null Lines is treated as having no lines.
            foreach (var t in puts.OfType<CashTransaction>().Where(x => contacts.ContainsKey(x.Key)))
                foreach (var line in (t.Lines ?? new TransactionLine[0]).Where(x => x.Account == null))
                    line.Account = contacts[t.Key];

            // Saves the account and all of its transactions in one call.
            Objects.PutMany(FileID.Value, puts.ToArray());

            // After the conversion, goes to the cash accounts list, where the converted account is
            // listed.
            Response.Redirect(new Business.CashAccounts.CashAccounts { FileID = FileID.Value }.ToUrl());
        }

        /// <summary>
        /// BankAccount is nullable, so a form submitted with no selection parses to null and is
        /// caught by the check in Post.
        /// </summary>
        public sealed class FormData
        {
            public Guid? BankAccount;
        }
    }
}
