/*
 * Lets the user choose the account that received payment for a sales invoice, then hands off to
 * the receipt form. Get renders a select of bank accounts and cash accounts, enhanced with
 * select2. Post reads the chosen DebitAccount. If one was chosen, it redirects to ReceiptForm,
 * carrying the invoice, amount, customer and referrer from this request; otherwise it renders the
 * same page again.
 */
using System;
using System.Linq;
using Manager;
using Manager.Extensions;
using Manager.Model;
using HttpFramework.Html;
using ManagerServer.Extensions;
using ManagerServer.HttpHandlers.Businesses.Business.BankAccounts;
using ReceiptForm = ManagerServer.HttpHandlers.Businesses.Business.Receipts.ReceiptForm;

namespace ManagerServer.HttpHandlers.Businesses.Business.SalesInvoices
{
    sealed class SalesInvoiceReceipt : HtmlResource
    {
        // properties injected by request
        public Guid SalesInvoice;
        /// <summary>
        /// Amount, Customer and Referrer are only passed on to ReceiptForm, where Customer becomes
        /// Payer.
        /// </summary>
        public decimal Amount;
        public string Customer;
        public Guid? Referrer;

        /// <summary>
        /// Shape of the posted form, where DebitAccount matches the select's name attribute.
        /// </summary>
        public sealed class FormData
        {
            public Guid? DebitAccount;
        }

        public override void Get()
        {
            using (new Template(this, Globalization.Strings.ReceiveMoney))
            {
                using (Form(ToUrl(), method: Method.Post))
                {
                    using (Div(classes: "panel panel-default"))
                    {
                        using (Div(classes: "panel-heading"))
                            using (Span(classes: "header"))
                                Write(Globalization.Strings.ReceiveMoney);

                        using (Div(classes: "panel-body", style: "background-color: #f9f9f9; padding: 30px; box-shadow: inset 0px 1px 0px #fff;"))
                        {
                            using (Div(classes: "form-group"))
                            {
                                using (Label()) Write(Globalization.Strings.ReceivedIn);
                                using (Div(classes: "controls"))
                                using (Select(name: "DebitAccount"))
                                {
                                    // The empty first option is the no-selection value. Select2
                                    // shows its placeholder for it, and allowClear returns to it.
                                    Option();
                                    // A group is emitted only when the business has at least one
                                    // account of that kind. Accounts are sorted by name, and each
                                    // option's value is the account key.
                                    var bankAccounts = FileID.Value.Get().OfType<BankAccount>().OrderBy(x => x.Name).ToArray();
                                    if (bankAccounts.Any())
                                        using (OptGroup(label: Globalization.Strings.Cash_at_bank))
                                            foreach (var b in bankAccounts)
                                                Option(value: b.Key.ToString(), text: b.Name);
                                    var cashAccounts = FileID.Value.Get().OfType<Manager.Model.CashAccount>().OrderBy(x => x.Name).ToArray();
                                    if (cashAccounts.Any())
                                        using (OptGroup(label: Globalization.Strings.Cash_on_hand))
                                            foreach (var b in cashAccounts)
                                                Option(value: b.Key.ToString(), text: b.Name);
                                }
                            }
                        }
                        using (Div(classes: "panel-footer", style: "padding: 15px 30px"))
                            InputSubmit(classes: "btn-primary btn", style: "font-weight: bold", value: Globalization.Strings.Next);
                    }
                }
                // jQuery loads first because the select2 plugin attaches to jQuery.
                Script("resources/jquery/jquery-1-8-2-min.js");
                // Adding the assembly version to the query string changes these resource URLs
                // whenever that version changes.
                Script("resources/select2/select2.js?v=" + typeof(Template).Assembly.GetName().Version);
                LinkStylesheet("resources/select2/select2.css?" + typeof(Template).Assembly.GetName().Version);
                LinkStylesheet("resources/select2/select2-bootstrap.css?" + typeof(Template).Assembly.GetName().Version);
                // The placeholder text is the localized Suspense string, escaped as a JavaScript
                // string literal, so an empty choice is labelled Suspense.
                using (Script())
                    Write("$(function() { $('select').select2({ width: '400px', allowClear: true, placeholder: " + Globalization.Strings.Suspense.EncodeJsString() + " }) });");
            }
        }

        public override void Post()
        {
            var data = HttpFramework.Serialization.Parse<FormData>(Request.Form);
            // When nothing is chosen, no DebitAccount is posted, and the page is rendered again
            // with no message and no redirect.
            if (!data.DebitAccount.HasValue)
            {
                Get();
                return;
            }

            // The chosen account key goes to ReceiptForm as DebitAccount, together with the
            // invoice key and the values carried from this request.
            Response.RedirectLocation = new ReceiptForm
            {
                Amount = Amount,
                FileID = FileID,
                Payer = Customer,
                DebitAccount = data.DebitAccount,
                SalesInvoice = SalesInvoice,
                Referrer = Referrer,
            }.ToUrl();
        }
    }
}
