/*
 * Converts a cash account into a bank account, or a bank account into a cash account. The GET
 * renders a form with one drop-down that groups active bank and cash accounts by their keys. The
 * POST reads the chosen key, finds whether it belongs to a cash or a bank account, and submits a
 * replacement object of the other type. That object carries the same key, code, currency, name,
 * inactive flag, starting balance and custom fields. It then redirects to the bank and cash
 * accounts list.
 */
namespace ManagerServer.HttpHandlers.Businesses.Business.BankAndCashAccounts;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using HttpFramework;
using HttpFramework.Html;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Query;
using Serialization = HttpFramework.Serialization;

internal sealed class ConvertCashBankAccount : BusinessTemplate
{
    internal override string GetTitle()
    {
        return Strings.Convert;
    }

    protected override void InnerGet2()
    {
        using (this.Form())
        {
            using (this.Div(class_: "panel panel-default"))
            {
                using (this.Div(class_: "panel-heading"))
                {
                    using (this.Span(class_: "header"))
                    {
                        Write(Strings.Convert);
                    }
                }

                using (this.Div(class_: "panel-body", style: "background-color: #f9f9f9; padding: 30px; box-shadow: inset 0px 1px 0px #fff;"))
                {
                    using (this.Div(class_: "form-group"))
                    {
                        using (this.Label())
                        {
                            Write(Strings.Account);
                        }

                        using (this.Div(class_: "controls"))
                        {
                            using (this.Select(name: "Account", class_: "form-control", style: "width: auto"))
                            {
                                // An empty first option, so the form opens with no account chosen.
                                this.Option();

                                using (var group1 = this.OptGroup(label: Strings.BankAccounts))
                                {
                                    // Inactive accounts are left out of both groups, so only
                                    // active accounts can be picked here.
                                    foreach (var bank in ApplicationData.Get(this.FileID).OfType<BankAccount>()
                                                 .Where(x => !x.Inactive))
                                    {
                                        // The option value is the account key, which InnerPost
                                        // reads back as FormData.Account.
                                        group1.Option(value: bank.Key.ToString(), label: bank.GetCodeAndName());
                                    }
                                }

                                using (var group1 = this.OptGroup(label: Strings.CashAccounts))
                                {
                                    foreach (var bank in ApplicationData.Get(this.FileID).OfType<CashAccount>()
                                                 .Where(x => !x.Inactive))
                                    {
                                        group1.Option(value: bank.Key.ToString(), label: bank.GetCodeAndName());
                                    }
                                }
                            }
                        }
                    }
                }

                using (this.Div(class_: "panel-footer", style: "padding: 15px 30px"))
                {
                    this.InputSubmit(class_: "btn-primary btn", style: "font-weight: bold", value: Strings.Convert);
                }
            }
        }
    }

    protected override async Task InnerPost()
    {
        // The posted Account value is parsed into FormData.
        var formData = Serialization.Parse<FormData>(await this.Request.ReadFormAsync());

        // The same key is looked up as both a cash account and a bank account. Whichever matches
        // decides the direction of the conversion, and if neither matches nothing is processed
        // before the redirect.
        var convertCashAccount = ApplicationData.Get(this.FileID)
            .SingleOrDefault<CashAccount>(formData.Account);

        var convertBankAccount = ApplicationData.Get(this.FileID)
            .SingleOrDefault<BankAccount>(formData.Account);

        if (convertCashAccount != null)
        {
            // Process receives the file, the single replacement object, the current user name and
            // a description label.
            ApplicationData.Process(
                this.FileID,
                new List<Manager.Model.Object>
                {
                    new BankAccount
                    {
                        // The key is copied unchanged, so the new bank account keeps the identity
                        // the cash account had.
                        Key = convertCashAccount.Key,
                        Code = convertCashAccount.Code,
                        Currency = convertCashAccount.Currency,
                        Inactive = convertCashAccount.Inactive,
                        Name = convertCashAccount.Name,
                        StartingBalance = convertCashAccount.StartingBalance,

                        CustomFields =
                            CustomFieldExtensions.CopyCustomFields<BankAccount>(this.FileID,
                                convertCashAccount.CustomFields)
                    }
                }.ToArray(),
                this.GetUserName(),
                Strings.ConvertIntoCashAccount);
        }

        if (convertBankAccount != null)
        {
            ApplicationData.Process(
                this.FileID,
                new List<Manager.Model.Object>
                {
                    new CashAccount
                    {
                        // Mirror of the cash-to-bank branch: the same fields, key included, are
                        // copied onto a new cash account.
                        Key = convertBankAccount.Key,
                        Code = convertBankAccount.Code,
                        Currency = convertBankAccount.Currency,
                        Inactive = convertBankAccount.Inactive,
                        Name = convertBankAccount.Name,
                        StartingBalance = convertBankAccount.StartingBalance,

                        CustomFields =
                            CustomFieldExtensions.CopyCustomFields<CashAccount>(this.FileID,
                                convertBankAccount.CustomFields)
                    }
                }.ToArray(),
                this.GetUserName(),
                Strings.ConvertIntoCashAccount);
        }

        // Redirects to the bank and cash accounts list after either branch, or after neither.
        this.Response.Redirect(new BankAndCashAccounts { FileID = this.FileID }.ToUrl());
    }

    public sealed class FormData
    {
        /// <summary>
        /// Nullable because the list starts with an empty option.
        /// </summary>
        public Guid? Account;
    }
}
