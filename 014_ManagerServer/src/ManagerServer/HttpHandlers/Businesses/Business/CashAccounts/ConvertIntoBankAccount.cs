/*
 * Converts one cash account into a bank account, along with the cash payments and receipts that
 * use it. Get renders a form whose only field is a hidden CashAccount input, which a select2
 * script turns into a searchable picker filled by CashAccountAutocomplete. Post reads the chosen
 * key into FormData. It then builds a BankAccount and one BankPayment or BankReceipt for each
 * matching transaction, writes them all in one PutMany call and sends the user to the bank
 * accounts list.
 */
namespace ManagerServer.HttpHandlers.Businesses.Business.CashAccounts
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using HttpFramework;
    using ManagerServer.Extensions;
    using ManagerServer.HttpHandlers.Businesses.Business.BankAccounts;
    using ManagerServer.HttpHandlers.Businesses.Business.CashTransactions;
    using Manager;
    using ManagerServer.Globalization;
    using Manager.Model;
    using Manager.Model.Enums;

    sealed class ConvertIntoBankAccount
        : HtmlResource
    {
        /// <summary>
        /// Filled from the posted form by HttpFramework.Serialization.Parse; Post treats a null
        /// CashAccount as nothing chosen and shows the form again.
        /// </summary>
        public sealed class FormData
        {
            public Guid? CashAccount;
        }

        public override void Get()
        {
            using (new Template(this, Strings.ConvertIntoBankAccount))
            {
                using (this.Form(this.ToUrl()))
                {
                    using (this.Div("panel panel-default"))
                    {
                        using (this.Div("panel-heading"))
                            using (this.Span("header")) this.Write(Strings.ConvertIntoBankAccount);

                        using (this.Div("panel-body", style: "background-color: #f9f9f9; padding: 30px; box-shadow: inset 0px 1px 0px #fff;"))
                        {
                            using (this.Div("form-group"))
                            {
                                using (this.Label()) this.Write(Strings.CashAccount);

                                using (this.Div("controls"))
                                    this.InputHidden(null, "CashAccount");
                            }
                        }

                        using (this.Div("panel-footer", style: "padding: 15px 30px"))
                            this.InputSubmit("btn-primary btn", value: Strings.ConvertIntoBankAccount, style: "font-weight: bold");
                    }
                }
                #region ReferenceAutocomplete scripts
                // Each asset URL carries the assembly version as a query string, so the URL
                // changes with every new build.
                this.Script(string.Format("resources/jquery/jquery-1-8-2-min.js?v={0}", typeof(Template).Assembly.GetName().Version));
                this.Script(string.Format("resources/select2/select2.js?v={0}", typeof(Template).Assembly.GetName().Version));
                this.LinkStylesheet(string.Format("resources/select2/select2.css?{0}", typeof(Template).Assembly.GetName().Version));
                using (this.Script())
                {
                    // Doubled braces are string.Format escapes for literal JavaScript braces. The
                    // ajax data function sends Term and Page, which match the public fields of
                    // CashAccountAutocomplete. The results function passes that handler's JSON
                    // through unchanged, so the handler's reply must already have the results and
                    // more members that select2 reads.
                    this.Write(string.Format(@"
                        var select2options = {{
                            allowClear: true,
                            width: '300px',
                            placeholder: ' ',
                            formatNoMatches: function() {{ return {0}; }},
                            formatSearching: function() {{ return {1}; }},
                            ajax: {{
                                url: {2},
                                dataType: 'json',
                                width: 'copy',
                                data: function(term, page) {{ return {{ Term: term, Page: page }} }},
                                results: function(data, page) {{ return data; }}
                            }}
                        }};
                        $('input[name=CashAccount]').select2(select2options);
", Strings.NoMatchesFound.EncodeJsString(),
     Strings.Searching.EncodeJsString(),
     new CashAccountAutocomplete { FileID = FileID.Value }.ToUrl().EncodeJsString()));
                }
                #endregion
            }
        }

        public override void Post()
        {
            var form = HttpFramework.Serialization.Parse<FormData>(this.Request.Form);

            // A missing key, or one that matches no cash account, only redirects back to the empty
            // form; nothing is saved and no message is shown.
            if (form.CashAccount == null)
            {
                this.Response.Redirect(this.ToUrl());
                return;
            }

            // SingleOrDefault returns null when no cash account has this key and throws if more
            // than one does.
            var cashAccount = this.Objects.Get(this.FileID.Value).OfType<CashAccount>().SingleOrDefault(x => x.Key == form.CashAccount.Value);

            if (cashAccount == null)
            {
                this.Response.Redirect(this.ToUrl());
                return;
            }

            var objsToPut = new List<Manager.Model.Object>();

            // The bank account reuses the cash account's Key, so the BankAccount value set on each
            // converted transaction below points at this new object.
            objsToPut.Add(new BankAccount
            {
                Key = cashAccount.Key,
                Code = cashAccount.Code,
                Currency = cashAccount.Currency,
                HasStartingBalance = cashAccount.HasStartingBalance,
                Inactive = cashAccount.Inactive,
                Name = cashAccount.Name,
                StartingBalance = cashAccount.StartingBalance,
                CustomFields = cashAccount.CustomFields,
            });

            // Only transactions whose CashAccount equals the chosen key are converted; their
            // Lines, CustomFields and other values are assigned as they stand.
            foreach (var payment in this.Objects.Get(this.FileID.Value).OfType<CashPayment>()
                .Where(x => x.CashAccount == cashAccount.Key)
                .ToArray())
            {
                objsToPut.Add(new BankPayment
                {
                    Key = payment.Key,
                    BankAccount = cashAccount.Key,
                    BankClearStatus = BankClearStatus.NotCleared,
                    Date = payment.Date,
                    InventoryLocation = payment.InventoryLocation,
                    CustomFields = payment.CustomFields,
                    Description = payment.Description,
                    Lines = payment.Lines,
                    Notes = payment.Notes,
                    Payee = payment.Payee,
                    Reference = payment.Reference,
                });
            }

            foreach (var receipt in this.Objects.Get(this.FileID.Value).OfType<CashReceipt>()
                .Where(x => x.CashAccount == cashAccount.Key)
                .ToArray())
            {
                objsToPut.Add(new BankReceipt
                {
                    Key = receipt.Key,
                    BankAccount = cashAccount.Key,
                    BankClearStatus = BankClearStatus.NotCleared,
                    Date = receipt.Date,
                    InventoryLocation = receipt.InventoryLocation,
                    CustomFields = receipt.CustomFields,
                    Description = receipt.Description,
                    Lines = receipt.Lines,
                    Notes = receipt.Notes,
                    Payer = receipt.Payer,
                    Reference = receipt.Reference,
                });
            }

            // All objects are written in one PutMany call after every one is built, so an
            // exception while building them leaves nothing written.
            this.Objects.PutMany(this.FileID.Value, objsToPut.ToArray());

            // On success the user goes to the BankAccounts list for the same file instead of back
            // to this form.
            this.Response.Redirect(new ManagerServer.HttpHandlers.Businesses.Business.BankAccounts.BankAccounts { FileID = this.FileID }.ToUrl());
        }
    }
}
