/*
 * Shows a stored bank receipt as read-only view data and hands out the forms that edit or clone
 * it. UpdateViewData looks the receipt up by Key and picks a currency for the lines table. It then
 * fills the title, fields, lines table, notes and custom fields. The edit form reuses the key,
 * while the clone form passes the key as the receipt to copy.
 */
using System;
using System.Linq;
using Manager.Model;
using System.Collections.Generic;
using Manager;
using HttpFramework;
using ManagerServer.Extensions;
using Enums = Manager.Model.Enums;
using Serialization = Manager.Serialization;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankTransactions
{
        internal class BankReceiptView : View
        {
                protected override string Header
                {
                        get { return ManagerServer.Globalization.Strings.Receipt; }
                }

                protected override Form GetEditHandler()
                {
                        // The edit form gets the same file and key, and its referrer points back
                        // to this view.
                        return new BankReceiptForm() { FileID = FileID, Key = Key, Referrer = ToReferrer() };
                }

                protected override Form GetCloneHandler()
                {
                        // The key goes into Clone rather than Key, so the form's PreGet copies
                        // this receipt into a new one. The referrer is a keyless BankReceiptView
                        // with AppendKeyToReferrer set.
                        return new BankReceiptForm() { FileID = FileID, Clone = Key, AppendKeyToReferrer = true, Referrer = new BankReceiptView() { FileID  = FileID }.ToReferrer() };
                }

                protected override void UpdateViewData(ViewData o)
                {
                        var receipt = Objects.Get(FileID.Value).OfType<Manager.Model.BankReceipt>()
                                .SingleOrDefault(x => x.Key == Key);

                        // If no receipt has this key, the view data is left exactly as it came in.
                        if (receipt == null)
                                return;

                        // The currency starts as the base currency and is replaced by the bank
                        // account's currency when that account exists and has one. With no base
                        // currency the bank account is not looked up, and the value stays null.
                        Guid? currency = this.GetBaseCurrencyGuid();

                        if (receipt.BankAccount.HasValue && currency.HasValue)
                        {
                                var bankAccount = Objects.Get(FileID.Value).OfType<Manager.Model.BankAccount>()
                                        .SingleOrDefault(x => x.Key == receipt.BankAccount.Value);

                                if (bankAccount != null)
                                        currency = bankAccount.Currency ?? currency;
                        }

                        o.title = ManagerServer.Globalization.Strings.Receipt;
                        o.reference = receipt.Reference;
                        o.description = receipt.Description;
                        o.recipient.name = receipt.Payer;
                        // The date field is always added, while the reference field is added only
                        // when it is not blank.
                        o.fields.Add(new ViewData.Field() { label = ManagerServer.Globalization.Strings.Date, text = receipt.Date.ToLocalShortDisplayString() });
                        if (!String.IsNullOrWhiteSpace(receipt.Reference))
                        {
                                o.fields.Add(new ViewData.Field()
                                {
                                        label = ManagerServer.Globalization.Strings.Reference,
                                        text = receipt.Reference
                                });
                        }
                        // The currency chosen above controls the currency column. No rounding is
                        // applied, and tax-per-row and location columns are off.
                        o.table = new Extensions.TransactionLines3(
                                objects: Objects,
                                fileID: FileID.Value,
                                lines: receipt.Lines,
                                taxCodeUnitDecimals: null,
                                unitPricePrecisionExpression: null,
                                showDividers: true,
                                displayTaxAmountPerRow: false,
                                currencyExpression: null,
                                showCurrencyColumn: currency,
                                roundingMethod: Enums.RoundingMethod.None,
                                roundingAmount: 0,
                                totalStyles: null,
                                foreignExchangeChargeTotal: null,
                                unitTaxPrecision: null,
                                renderLocationColumn: false,
                                employee: null)
                                .GetTable();

                        // Notes become a custom field only when they are not blank or whitespace.
                        if (!String.IsNullOrWhiteSpace(receipt.Notes))
                                o.custom_fields.Add(new ViewData.CustomField()
                                {
                                        label = ManagerServer.Globalization.Strings.Notes,
                                        text = receipt.Notes
                                });

                        // The receipt's stored custom fields are added after the notes, using the
                        // BankTransaction serialization.
                        o.custom_fields.AddRange(GetCustomFields(Serialization.BankTransaction, receipt.CustomFields));
                }
        }
}
