/*
 * Renders a two-step page for starting a sales invoice from a customer's uninvoiced disbursements.
 * Whether Customer is set decides the step. Without it, a GET form offers a searchable drop-down
 * of customers. It lists only named customers who have at least one uninvoiced disbursement line
 * on the disbursements-recoverable account, read on a cash basis. With it, a POST form lists that
 * customer's matching lines as checkboxes. Both steps use the same transaction filter, so the
 * customers offered in step one are the ones that produce rows in step two. FormData describes the
 * shape of the posted checkbox values.
 */
namespace ManagerServer.HttpHandlers.Businesses.Business.Disbursements
{
    using HttpFramework;
    using HttpFramework.Html;
    using Globalization;
    using ManagerServer.Extensions;
    using Manager.Model;
    using Manager.Model.Enums;
    using Manager.Query;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    sealed class NewSalesInvoiceFromDisbursementsForm : HtmlResource
    {
        /// <summary>
        /// A null value means no customer has been chosen yet, which selects the picker step in
        /// Get.
        /// </summary>
        public Guid? Customer;

        public override void Get()
        {            
            using (new Template(this, Strings.SalesInvoice))
            {
                if (this.Customer == null)
                {
                    // The GET form has no action, so submitting it reloads this page with the
                    // selection as a query value named after the select, Customer.
                    using (this.Form ( name : null, enctype : null, mode : "GET", action : null, validate : null, onsubmit : null, style : null, id : null, accept : null, target : null))
                    {
                        using (this.Div(null, "panel panel-default")) 
                        {
                            using (this.Div(null, "panel-heading"))
                            {
                                using (this.Span(null, "header"))
                                {
                                    this.Write(Strings.NewSalesInvoice);
                                }
                            }

                            using (this.Div(null, "panel-body", "background-color: #f9f9f9; padding: 30px; box-shadow: inset 0px 1px 0px #fff;"))
                            {
                                using (this.Div(null, "form-group"))
                                {
                                    using (this.Label(null, null))
                                    {
                                        this.Write(Strings.Customer);
                                    }

                                    using (this.Div(null, "controls"))
                                    {
                                        // This name must stay in step with the Customer field and
                                        // with the jQuery selector that turns the control into a
                                        // select2 box.
                                        var customer = "Customer";

                                        using (this.Select(null, null, "width: 300px", null, null, customer, false, null))
                                        {
                                            // The leading empty option lets the drop-down start
                                            // with nothing selected.
                                            this.Option();

                                            // Customers whose name is null, empty or only
                                            // whitespace are dropped here, so they never appear as
                                            // options even if they have disbursements. The result
                                            // maps customer key to customer name.
                                            var customers = this
                                                .Objects
                                                .Get(this.FileID.Value)
                                                .OfType<Manager.Model.Customer>()
                                                .Where(x => !string.IsNullOrWhiteSpace(x.Name))
                                                .ToDictionary(x => x.Key, x => x.Name);
                                                                                
                                            // A line qualifies when it sits on
                                            // DisbursementsRecoverable, carries a disbursement,
                                            // and is still Uninvoiced. Reading Customer.Value
                                            // assumes every qualifying line has a customer.
                                            // Distinct and the HashSet make a customer with
                                            // several lines appear once.
                                            var customersWithDisbursements = new HashSet<Guid>(
                                                ManagerServer.Extensions.Transactions.GetTransactions(this, Manager.Model.Enums.AccountingBasis.Cash)
                                                    .Where(x => x.Account == Manager.Model.ChartOfAccounts.DisbursementsRecoverable && x.Disbursement != null && x.DisbursementStatus == Manager.Model.Enums.DisbursementStatus.Uninvoiced)
                                                    .Select(x => x.Customer.Value)
                                                    .Distinct());

                                            // Options are sorted by customer name. Only customers
                                            // present in both the name map and the disbursement
                                            // set are kept, so if none qualify the list holds just
                                            // the empty option.
                                            foreach (var x in customers
                                                .OrderBy(x => x.Value)
                                                .Where(x => customersWithDisbursements.Contains(x.Key)))
                                            {
                                                // The customer name is HTML-encoded before being
                                                // written as the option's inner HTML. The key is
                                                // written as the option's value.
                                                this.Option(name : null, @class : null, style : null, value : x.Key.ToString(), disabled : null, innerHtml : System.Net.WebUtility.HtmlEncode(x.Value), onclick : null, title : null, data : null);
                                            }
                                        }

                                        this.InputHidden(name : null, id : "FileID", value : this.FileID.Value.ToString());
                                    }
                                }
                            }

                            using (this.Div(null, "panel-footer", "padding: 15px 30px"))
                            {
                                this.InputSubmit(name : null, @class : "btn btn-primary", style : "font-weight: bold", width : null, tabindex : null, value : Strings.Next, disabled : null, onclick : null);
                            }
                        }
                    }
                    // Adding the assembly version to each resource URL changes the address
                    // whenever the assembly version changes.
                    Script(string.Concat("resources/jquery/jquery-1-8-2-min.js?v=", typeof(Template).Assembly.GetName().Version.ToString()));
                    Script(string.Concat("resources/select2/select2.js?v=", typeof(Template).Assembly.GetName().Version.ToString()));
                    LinkStylesheet(string.Concat("resources/select2/select2.css?", typeof(Template).Assembly.GetName().Version.ToString()));

                    using (this.Script()) 
                    {                        
                        // This must run after select2 is loaded above, and it targets the select
                        // by its Customer name.
                        this.Write ( "$('select[name=Customer]').select2();");
                    }
                }
                else
                {
                    // The second step posts back to the same page. The posted fields are described
                    // by FormData.
                    using (this.Form (name : null, enctype : null, mode : "POST", action : null, validate : null, onsubmit : null, style : null, id : null, accept : null, target : null))
                    {
                        using (this.Div(null, "panel panel-default")) 
                        {
                            using (this.Div(null, "panel-heading"))
                            {
                                using (this.Span(null, "header"))
                                {
                                    this.Write(Strings.NewSalesInvoice);
                                }
                            }

                            using (this.Div(null, "panel-body", "background-color: #f9f9f9; padding: 30px; box-shadow: inset 0px 1px 0px #fff;"))
                            {
                                using (this.Div(null, "form-group"))
                                {
                                    // This is the same filter as the picker step, narrowed to the
                                    // chosen customer. If the customer has no qualifying lines,
                                    // the table below is rendered with no rows.
                                    var items = ManagerServer.Extensions.Transactions.GetTransactions(this, Manager.Model.Enums.AccountingBasis.Cash).Where(x => x.Account == Manager.Model.ChartOfAccounts.DisbursementsRecoverable && x.Disbursement != null && x.DisbursementStatus == Manager.Model.Enums.DisbursementStatus.Uninvoiced && x.Customer == this.Customer.Value).ToArray();

                                    using (this.Label(null, null))
                                    {
                                        this.Write("Disbursements");
                                    }

                                    using (this.Div(null, "controls"))
                                    {
                                        using (this.Table(null, "table table-bordered", "border-right: 1px solid #ddd; background-color: #fefefe"))
                                        {
                                            foreach (var item in items)
                                            {
                                                using (this.Tr())
                                                {
                                                    using (this.Td(null, null, "width: 1px"))
                                                    {
                                                        // Every checkbox shares the name Disbursements, and
                                                        // each value is the transaction key and the
                                                        // disbursement key joined by a semicolon. For
                                                        // example, a line with key A and disbursement B
                                                        // posts as "A;B", so the two keys can be split apart
                                                        // again on that semicolon.
                                                        this.InputCheckbox(null, null, null, "Disbursements", item.Key.Value + ";" + item.Disbursement.Value.ToString(), null, true);
                                                    }

                                                    using (this.Td(null, null, "width: 1px; white-space: nowrap; text-align: center"))
                                                    {
                                                        // The date, description and amount cells only show
                                                        // each line's data. Only the checkbox value
                                                        // identifies the line when the form is posted.
                                                        this.Write(item.Date.ToLocalShortDisplayString());
                                                    }

                                                    using (this.Td())
                                                    {
                                                        this.Write(item.Description);
                                                    }

                                                    using (this.Td(null, null, "text-align: right; font-weight: bold; width: 100px"))
                                                    {
                                                        // The amount comes from the line's AccountAmount,
                                                        // which is written with the local formatting helper.
                                                        this.Write(item.AccountAmount.ToLocalString());
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            using (this.Div(null, "panel-footer", "padding: 15px 30px"))
                            {
                                this.InputSubmit(name : null, @class : "btn btn-primary", style : "font-weight: bold", width : null, tabindex : null, value : Strings.Create, disabled : null, onclick : null);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The field name matches the shared checkbox name. Each entry is one checked line's
        /// "transaction;disbursement" key pair, in the format written by the checkbox above.
        /// </summary>
        public sealed class FormData
        {
            public string[] Disbursements;
        }
    }
}
