/*
 * Builds the bank reconciliation statement for one account as at the report date. It starts from
 * the closing balance the bank statement reports, adds pending deposits and subtracts pending
 * withdrawals, and ends with the account balance from the books. If the report has no account, or
 * the account is not found, it redirects to the statement list. If no closing balance is recorded
 * for that exact account and date, it redirects to BankReconciliationClosingBalanceForm instead,
 * so the statement is only drawn once that balance exists. A running total named check collects
 * the bank balance plus every pending amount. That total is shown as an adjusted balance only when
 * it differs from the bank figure.
 */
using System;
using System.Linq;
using System.Web;
using Manager;
using Manager.Model;
using Manager.Query;
using Manager.Model.Enums;
using BankReceiptForm = ManagerServer.HttpHandlers.Businesses.Business.BankTransactions.BankReceiptForm;
using BankPaymentForm = ManagerServer.HttpHandlers.Businesses.Business.BankTransactions.BankPaymentForm;
using ManagerServer.HttpHandlers.Businesses.Business.InterAccountTransfers;
using ManagerServer.HttpHandlers.Businesses.Business.Reports;
using Manager.Model.Master;
using ManagerServer.Extensions;
using HttpFramework;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankAccounts.BankReconciliation
{
    sealed class BankReconciliationStatementView : Report3<Manager.Model.BankReconciliationStatement>
    {
        public override HttpHandler EditHandler => new BankReconciliationStatementForm() { FileID = this.FileID, Key = this.Key, Referrer = this.ToReferrer() };
        public override HttpHandler ParentHandler => new BankReconciliationStatementList() { FileID = this.FileID };
        public override string Name => ManagerServer.Globalization.Strings.BankReconciliationStatement;

        public override void GetInner(Manager.Model.BankReconciliationStatement report)
        {
            if (!report.BankAccount.HasValue)
            {
                this.Response.Redirect(this.ParentHandler.ToUrl());
                return;
            }

            var account = this.Objects.Get(this.FileID.Value).OfType<Manager.Model.BankAccount>().SingleOrDefault(x => x.Key == report.BankAccount.Value);

            if (account == null)
            {
                this.Response.Redirect(this.ParentHandler.ToUrl());
                return;
            }
            // Matching needs the same account and the same Date value. If several records match,
            // the first one found is used.
            var reconciliationBalance = this.Objects.Get(this.FileID.Value).OfType<Manager.Model.AccountReconciliationBalance>().FirstOrDefault(x => x.Account == report.BankAccount.Value && x.Date == report.Date);
            if (reconciliationBalance == null)
            {
                // The form is opened with the account and date filled in and this view as
                // referrer. Once a balance is saved, the user can come back here to see the
                // statement.
                this.Response.Redirect(new BankReconciliationClosingBalanceForm() { FileID = this.FileID, Date = report.Date, BankAccount = report.BankAccount.Value, Referrer = this.ToReferrer() }.ToUrl());
                return;
            }


            using (this.Table(null, null, "padding: 30px", null, null))
            {
                using (this.THead())
                {
                    using (Tr(null, null, null, null))
                    {
                        using (Th(null, null, "font-weight: bold; font-size: 16px; text-align: center; padding-bottom: 10px", null, 4))
                            Write(this.GetBusinessName());
                    }

                    using (Tr(null, null, null, null))
                    {
                        using (Th(null, null, "font-weight: bold; font-size: 24px; text-align: center; padding-bottom: 10px", null, 4))
                            Write(this.Name);
                    }

                    using (Tr(null, null, null, null))
                    {
                        using (Th(null, null, "font-weight: bold; font-size: 16px; text-align: center; padding-bottom: 10px", null, 4))
                            Write(HttpUtility.HtmlEncode(account.Name));
                    }
                    using (Tr(null, null, null, null))
                    {
                        using (Th(null, null, "font-weight: bold; font-size: 16px; text-align: center; padding-bottom: 10px", null, 4))
                            Write(string.Format(ManagerServer.Globalization.Strings.As_at_XXX, report.Date.ToLocalShortDisplayString()));
                    }

                    using (Tr(null, null, null, null))
                    {
                        using (Th(null, null, null, null, 4))
                            Write("&nbsp;");
                    }
                }
                // Same currency choice as the closing balance form: the account currency is used
                // only when a base currency is also defined.
                var currency = this.GetBaseCurrencyGuid();

                if (currency.HasValue && account.Currency.HasValue)
                    currency = account.Currency.Value;

                // Every transaction on or before the report date is taken, whatever its clear
                // status. This set gives both the pending items and the balance sheet total at the
                // end.
                var transactions = Manager.Query.BankTransactions.GetBankTransactions(this.Objects, this.FileID.Value)
                                      .Where(x => x.Account == report.BankAccount.Value && x.Date <= report.Date)
                                      .ToArray();

                // Computed once and passed to every transaction link, so editing a transaction
                // returns to this statement.
                var referrer = this.ToReferrer();

                // Running total starting from the bank's figure. For example, a bank balance of
                // 1000, a pending deposit of 200 and a pending withdrawal of -50 give 1150.
                decimal check = 0;
                using (this.TBody(null))
                {

                    using (Tr(null, null, null, null))
                    {
                        using (Td(null, null, "border-top: 1px solid #000; border-bottom: 1px solid #000; font-weight: bold; padding: 3px", null, 3))
                            this.Write(ManagerServer.Globalization.Strings.ClosingBalanceAsPerBank);

                        using (Td(null, null, "text-align: right; border-top: 1px solid #000; border-bottom: 1px solid #000; font-weight: bold; padding: 3px"))
                            using (A(new BankReconciliationClosingBalanceForm() { FileID = this.FileID, Key = (reconciliationBalance == null) ? null : reconciliationBalance.Key, BankAccount = report.BankAccount.Value, Date = report.Date, Referrer = this.ToReferrer() }.ToUrl()))
                            {
                                this.Write(reconciliationBalance.ClosingBalance.ToCurrencyString(currency));
                                check += reconciliationBalance.ClosingBalance;
                            }
                    }

                    using (Tr(null, null, null, null))
                    {
                        using (this.Td())
                            this.Write("&nbsp;");

                        using (this.Td())
                            this.Write("&nbsp;");

                        using (this.Td())
                            this.Write("&nbsp;");

                        using (this.Td())
                            this.Write("&nbsp;");
                    }

                    // A transaction counts as pending if it is still marked Pending, or if it
                    // cleared after the report date, since it was not yet on the bank statement at
                    // that date.
                    var pendingTransactions = transactions
                                    .Where(x => x.Status == BankClearStatus.Pending || x.ClearDate > report.Date)
                                    .ToArray();

                    using (Tr(null, null, null, null))
                    {
                        using (this.Td(null, null, "font-weight: bold; padding: 3px", null, 4))
                            Write(ManagerServer.Globalization.Strings.Add + ": " + ManagerServer.Globalization.Strings.PendingDeposits);
                    }

                    // Tracks whether any row was written, so an empty section shows an explanatory
                    // line instead. The same flag is reset for the withdrawals section.
                    var any = false;

                    foreach (var deposit in pendingTransactions
                        .Where (x => x.Amount > 0)
                        .ToArray())
                    {
                        any = true;

                        check += deposit.Amount;

                        using (Tr(null, null, null, null))
                        {
                            using (this.Td(null, null, "padding: 3px; padding-left: 20px; width: 100px; white-space: nowrap"))
                                this.Write(deposit.Date.ToLocalShortDisplayString());

                            using (this.Td(null, null, "width: 1px; white-space: nowrap; padding: 3px"))
                                this.Write(HttpUtility.HtmlEncode(deposit.Reference));

                            using (this.Td(null, null, "padding: 3px"))
                                this.Write(HttpUtility.HtmlEncode(deposit.Description));

                            // The link target depends on the transaction type, so each row opens
                            // the form that edits its source transaction.
                            HttpHandler handler = null;

                            if (deposit.Type == Manager.Query.BankTransactions.ItemType.BankPayment)
                                handler = new BankPaymentForm { FileID = this.FileID, Key = deposit.Transaction, Referrer = referrer };

                            if (deposit.Type == Manager.Query.BankTransactions.ItemType.BankReceipt)
                                handler = new BankReceiptForm { FileID = this.FileID, Key = deposit.Transaction, Referrer = referrer };

                            if (deposit.Type == Manager.Query.BankTransactions.ItemType.InterAccountTransfer)
                                handler = new InterAccountTransferForm { FileID = this.FileID, Key = deposit.Transaction, Referrer = referrer };

                            using (this.Td(null, null, "text-align: right; padding: 3px"))
                            using (A(handler.ToUrl()))
                                this.Write(deposit.Amount.ToCurrencyString(currency));

                        }
                    }

                    if (!any)
                    {
                        // For an empty deposits section, a blank spacer row follows the message.
                        // The withdrawals section relies on the spacer written after it instead.
                        using (Tr(null, null, null, null))
                        {
                            using (this.Td(null, null, "padding: 3px; padding-left: 20px; font-style: italic", null, 4))
                                Write(string.Format(ManagerServer.Globalization.Strings.NoPendingDepositsAsAt, report.Date.ToLocalShortDisplayString()));
                        }
                        using (Tr(null, null, null, null))
                        {
                            using (this.Td(null, null, null, null, 4))
                                Write("&nbsp;");
                        }
                    }

                    using (Tr(null, null, null, null))
                    {
                        using (this.Td(null, null, "font-weight: bold; padding: 3px", null, 4))
                            Write(ManagerServer.Globalization.Strings.Less + ": " + ManagerServer.Globalization.Strings.PendingWithdrawals);
                    }

                    any = false;

                    foreach (var withdrawal in pendingTransactions
                        .Where(x => x.Amount < 0)
                        .ToArray())
                    {
                        any = true;

                        // Withdrawal amounts are negative, so adding them lowers the running
                        // total.
                        check += withdrawal.Amount;

                        using (Tr(null, null, null, null))
                        {
                            using (this.Td(null, null, "padding: 3px; padding-left: 20px; width: 100px; white-space: nowrap"))
                                this.Write(withdrawal.Date.ToLocalShortDisplayString());

                            using (this.Td(null, null, "width: 1px; white-space: nowrap; padding: 3px"))
                                this.Write(HttpUtility.HtmlEncode(withdrawal.Reference));

                            using (this.Td(null, null, "padding: 3px"))
                                this.Write(HttpUtility.HtmlEncode(withdrawal.Description));

                            HttpHandler handler = null;

                            if (withdrawal.Type == Manager.Query.BankTransactions.ItemType.BankPayment)
                                handler = new BankPaymentForm { FileID = this.FileID, Key = withdrawal.Transaction, Referrer = referrer };

                            if (withdrawal.Type == Manager.Query.BankTransactions.ItemType.BankReceipt)
                                handler = new BankReceiptForm { FileID = this.FileID, Key = withdrawal.Transaction, Referrer = referrer };

                            if (withdrawal.Type == Manager.Query.BankTransactions.ItemType.InterAccountTransfer)
                                handler = new InterAccountTransferForm { FileID = this.FileID, Key = withdrawal.Transaction, Referrer = referrer };

                            using (this.Td(null, null, "text-align: right; padding: 3px"))
                            using (A(handler.ToUrl()))
                                this.Write((withdrawal.Amount * -1).ToCurrencyString(currency));
                        }
                    }

                    if (!any)
                    {
                        using (Tr(null, null, null, null))
                        {
                            using (this.Td(null, null, "padding: 3px; padding-left: 20px;  font-style: italic", null, 4))
                                Write(string.Format(ManagerServer.Globalization.Strings.NoPendingWithdrawalsAsAt, report.Date.ToLocalShortDisplayString()));
                        }
                    }
                    using (Tr(null, null, null, null))
                    {
                        using (this.Td(null, null, null, null, 4))
                            Write("&nbsp;");
                    }
                    // The adjusted line appears only when pending items change the total. With no
                    // pending items, or pending items that net to zero, check equals the bank
                    // figure and the row is skipped.
                    if (check != reconciliationBalance.ClosingBalance)
                    {
                        using (Tr(null, null, null, null))
                        {

                            using (this.Td(null, null, "border-top: 1px solid #000; border-bottom: 1px solid #000; font-weight: bold; padding: 3px", null, 3))
                                this.Write("Adjusted closing balance as per bank statement");

                            using (this.Td(null, null, "text-align: right; border-top: 1px solid #000; border-bottom: 1px solid #000; font-weight: bold; padding: 3px"))
                                this.Write(check.ToCurrencyString(currency));
                        }
                    }
                    // Sum of all transactions up to the report date, pending or not. When the
                    // books and bank agree, this equals the adjusted figure, e.g. 1150 in the
                    // example above.
                    var balance = transactions.Sum(x => x.Amount);

                    using (Tr(null, null, null, null))
                    {
                        using (this.Td(null, null, "border-top: 1px solid #000; border-bottom: 1px solid #000; font-weight: bold; padding: 3px", null, 3))
                            this.Write(ManagerServer.Globalization.Strings.ClosingBalanceAsPerBalanceSheet);

                        using (this.Td(null, null, "text-align: right; border-top: 1px solid #000; border-bottom: 1px solid #000; font-weight: bold; padding: 3px"))
                            this.Write(balance.ToCurrencyString(currency));
                    }
                }
            }
        }

    }
}
