/*
 * Builds a statement for one supplier into a ViewData object: header dates, the supplier as
 * recipient with its custom fields, and a table with totals. With no From date it lists the
 * supplier's purchase invoices that still carry a balance as at To, with overdue days and ageing
 * totals. With a From date it lists the supplier's ledger transactions up to To after an opening
 * balance, with a running balance. Supplier, From and To are read by UpdateViewData, and all data
 * comes from the objects and general ledger transactions of the file given by FileID.
 */
using ManagerServer;
using ManagerServer.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.SupplierStatement
{
    /// <summary>
    /// Report view driven by the three public fields; it cannot carry attachments.
    /// </summary>
    sealed class SupplierStatement : View
    {
		/// <summary>
		/// Key of the supplier; the same key is matched against each ledger transaction's Account,
		/// so it also selects the supplier's ledger lines.
		/// </summary>
		public Guid Supplier;
		/// <summary>
		/// Null produces the outstanding-invoices report as at To; a value produces the transaction
		/// statement.
		/// </summary>
		public DateTime? From;
		public DateTime To;

		protected override string Header { get { return ManagerServer.Globalization.Strings.SupplierStatement; } }

		protected override bool CanHaveAttachments()
		{
			return false;
		}

		protected override void UpdateViewData(ViewData o)
		{
			o.title = ManagerServer.Globalization.Strings.Statement;

			// SingleOrDefault throws if two suppliers share the key; if none matches, the view
			// returns with only its title set.
			var sup = Objects.Get(FileID.Value).OfType<Manager.Model.Supplier>().SingleOrDefault(x => x.Key == Supplier);
			if (sup == null) return;

			// Dates

			if (From.HasValue)
			{
				o.fields.Add(new ViewData.Field() { label = ManagerServer.Globalization.Strings.FromDate, text = From.Value.ToLocalShortDisplayString() });
				o.fields.Add(new ViewData.Field() { label = ManagerServer.Globalization.Strings.ToDate, text = To.ToLocalShortDisplayString() });
			}
			else
			{
				o.fields.Add(new ViewData.Field() { label = ManagerServer.Globalization.Strings.Date, text = To.ToLocalShortDisplayString() });
			}

			// Recipient details

			{
				o.recipient.code = sup.Code;
				o.recipient.name = sup.Name;
				o.recipient.address = sup.Address;
				o.recipient.email = sup.Email;
				o.recipient.telephone = sup.Telephone;

				o.custom_fields.AddRange(GetCustomFields(Manager.Serialization.Supplier, sup.CustomFields));
			}

			// Currency

			var baseId = this.GetBaseCurrencyGuid();
			// Amounts are formatted in the supplier's currency, else the base currency; with no
			// base currency the formatters get null.
			var currency = baseId.HasValue ? (sup.Currency ?? baseId.Value) : (Guid?)null;

			if (From == null)
			{
				// Outstanding invoices

				var invoices = Objects.Get(FileID.Value).OfType<Manager.Model.PurchaseInvoice>()
					.Where(x => x.From == Supplier && x.IssueDate <= To)
					.ToDictionary(x => x.Key);

				// Keeps only this supplier's lines dated on or before To that belong to one of the
				// invoices selected above.
				var trxns = Manager.Query.GeneralLedgerTransactions.GetAllGeneralLedgerTransactions(Objects, FileID.Value)
										.Where(x => x.Date <= To).ToArray().Where(x => x.Account == Supplier && x.Invoice != null && invoices.ContainsKey(x.Invoice.Value)).ToArray();
				// Payments

				var paid = trxns.Where(x => x.Account == Supplier && x.Invoice == x.Key && x.Type == Manager.Query.TransactionType.PurchaseInvoicePayment).Select(x => new { x.Key, x.AccountAmount }).ToDictionary(x => x.Key, x => x.AccountAmount * -1);
				// Sums every line per invoice and flips the sign, so credits to the supplier
				// become a positive amount owed; e.g. an invoice posted as -500 and a payment of
				// +200 give a balance of 300. The paid dictionary above holds each invoice's own
				// posting, the PurchaseInvoicePayment line whose key equals the invoice key,
				// negated the same way.
				var balances = trxns.Where(x => x.Account == Supplier).GroupBy(x => x.Invoice.Value)
					.Select(x => new { x.Key, Balance = x.Sum(y => y.AccountAmount) }).ToDictionary(x => x.Key, x => x.Balance * -1);

				// Ageing is measured against To, not the current date; the cutoffs are To minus
				// 30, 60 and 90 days.
				var today = this.To;
				var days30 = today.AddDays(-30);
				var days60 = today.AddDays(-60);
				var days90 = today.AddDays(-90);

				// Loops over a copy of the keys because entries are removed inside the loop;
				// invoices with no ledger lines or a zero balance drop out, leaving only those
				// still owed.
				foreach (var id in invoices.Keys.ToArray())
				{
					if (!balances.ContainsKey(id))
						invoices.Remove(id);
					else if (balances[id] == 0)
						invoices.Remove(id);
				}

				o.table.columns.Add(new ViewData.Column() { label = ManagerServer.Globalization.Strings.Date, align = "center", nowrap = true });
				o.table.columns.Add(new ViewData.Column() { label = ManagerServer.Globalization.Strings.Invoice, align = "center", nowrap = true });
				o.table.columns.Add(new ViewData.Column() { label = ManagerServer.Globalization.Strings.Description });
				o.table.columns.Add(new ViewData.Column() { label = ManagerServer.Globalization.Strings.InvoiceTotal, align = "right", nowrap = true });
				o.table.columns.Add(new ViewData.Column() { label = ManagerServer.Globalization.Strings.Overdue, align = "center", nowrap = true });
				o.table.columns.Add(new ViewData.Column() { label = ManagerServer.Globalization.Strings.Balance_due, align = "right", nowrap = true });

				// Sum of the balances of the invoices listed, shown as the emphasised last total.
				Decimal total = 0M;

				foreach (var invoice in invoices.Values.OrderBy(x => x.IssueDate))
				{
					var r = new ViewData.Row();

					r.cells.Add(new ViewData.Cell() { text = invoice.IssueDate.ToLocalShortDisplayString() }); // Date
					r.cells.Add(new ViewData.Cell() { text = invoice.Reference }); // Invoice number
					r.cells.Add(new ViewData.Cell() { text = invoice.Description.IfEmptyReplaceWith(ManagerServer.Globalization.Strings.Invoice + " " + invoice.Reference) }); // Description
					// The invoice total comes from the invoice's own posting in paid, not from the
					// balance.
					r.cells.Add(new ViewData.Cell() { text = paid[invoice.Key].ToCurrencyString(currency) }); // Invoice total
					string overdue;
					// Overdue days run from the due date to To, e.g. due 1 March with To on 10
					// March gives 9 days; a due date on or after To, or none, shows a dash.
					if (invoice.GetDueDate() != null)
					{
						var days = (today - invoice.GetDueDate().Value).TotalDays;
						if (days > 0)
						{
							if (days == 1)
								overdue = ManagerServer.Globalization.Strings._1_day;
							else overdue = String.Format(ManagerServer.Globalization.Strings.XXX_days, days.ToString());
						}
						else overdue = "-";
					}
					else overdue = "-";
					// The balance-due cell is appended after the row is added, so it is still the
					// sixth cell, matching the six columns.
					r.cells.Add(new ViewData.Cell() { text = overdue }); // Overdue
					o.table.rows.Add(r);
					r.cells.Add(new ViewData.Cell() { text = balances[invoice.Key].ToCurrencyString(currency, CurrencySymbol.Short) }); // Balance due
					total += balances[invoice.Key];
				}

				// Ageing buckets by due date relative to To; an invoice with no due date counts as
				// due on To and lands in Current. With To on 31 March: due 15 March falls in 1–30
				// days (cutoff 1 March), due 28 February in 31–60 (cutoff 30 January), due before
				// 1 January in 90+. The ranges neither overlap nor leave gaps, so the five buckets
				// add up to total.
				var current = invoices.Values.Where(y => (y.GetDueDate() ?? today) >= today).Where(x => balances.ContainsKey(x.Key)).Sum(y => balances[y.Key]);
				var outstanding1_30days = invoices.Values.Where(y => (y.GetDueDate() ?? today) < today && (y.GetDueDate() ?? today) >= days30).Where(x => balances.ContainsKey(x.Key)).Sum(y => balances[y.Key]);
				var outstanding31_60days = invoices.Values.Where(y => (y.GetDueDate() ?? today) < days30 && (y.GetDueDate() ?? today) >= days60).Where(x => balances.ContainsKey(x.Key)).Sum(y => balances[y.Key]);
				var outstanding61_90days = invoices.Values.Where(y => (y.GetDueDate() ?? today) < days60 && (y.GetDueDate() ?? today) >= days90).Where(x => balances.ContainsKey(x.Key)).Sum(y => balances[y.Key]);
				var outstanding90plusdays = invoices.Values.Where(y => (y.GetDueDate() ?? today) < days90).Where(x => balances.ContainsKey(x.Key)).Sum(y => balances[y.Key]);

				// Every total carries the raw number alongside the short-symbol text.
				o.table.totals.Add(new ViewData.Total() { label = ManagerServer.Globalization.Strings.Current, number = current, text = current.ToCurrencyString(currency, CurrencySymbol.Short) });
				o.table.totals.Add(new ViewData.Total() { label = ManagerServer.Globalization.Strings._1_30_days_overdue, number = outstanding1_30days, text = outstanding1_30days.ToCurrencyString(currency, CurrencySymbol.Short) });
				o.table.totals.Add(new ViewData.Total() { label = ManagerServer.Globalization.Strings._31_60_days_overdue, number = outstanding31_60days, text = outstanding31_60days.ToCurrencyString(currency, CurrencySymbol.Short) });
				o.table.totals.Add(new ViewData.Total() { label = ManagerServer.Globalization.Strings._61_90_days_overdue, number = outstanding61_90days, text = outstanding61_90days.ToCurrencyString(currency, CurrencySymbol.Short) });
				o.table.totals.Add(new ViewData.Total() { label = ManagerServer.Globalization.Strings._90plus_days_overdue, number = outstanding90plusdays, text = outstanding90plusdays.ToCurrencyString(currency, CurrencySymbol.Short) });
				o.table.totals.Add(new ViewData.Total() { label = ManagerServer.Globalization.Strings.Total, emphasis = true, number = total, text = total.ToCurrencyString(currency, CurrencySymbol.Short) });
			}
			else
			{
				// All transactions

				var transactions = Manager.Query.GeneralLedgerTransactions.GetAllGeneralLedgerTransactions(Objects, FileID.Value)
										.Where(x => x.Date <= To && !x.IntraAccountTransaction && x.Account == Supplier).OrderBy(x => x.Date).ThenByDescending(x => x.AccountAmount < 0).ToArray();

				// Rows come from this supplier's ledger lines up to To, intra-account lines
				// excluded, sorted by date with negative amounts first within a date; amounts keep
				// their ledger sign, so positive is a debit.
				o.table.columns.Add(new ViewData.Column() { label = ManagerServer.Globalization.Strings.Date, align = "center", nowrap = true });
				o.table.columns.Add(new ViewData.Column() { label = ManagerServer.Globalization.Strings.Description });
				o.table.columns.Add(new ViewData.Column() { label = ManagerServer.Globalization.Strings.Debit, align = "right", nowrap = true });
				o.table.columns.Add(new ViewData.Column() { label = ManagerServer.Globalization.Strings.Credit, align = "right", nowrap = true });
				o.table.columns.Add(new ViewData.Column() { label = ManagerServer.Globalization.Strings.Balance, align = "right", nowrap = true });

				// Opening balance..

				var opening = transactions.Where(x => x.Date < From.Value).Sum(x => x.AccountAmount);
				// The opening balance is the sum of every line dated before From; it is shown,
				// dated From, only when non-zero.
				if (opening != 0)
				{
					var r = new ViewData.Row();

					r.cells.Add(new ViewData.Cell() { text = From.Value.ToLocalShortDisplayString() }); // Date
					r.cells.Add(new ViewData.Cell() { text = ManagerServer.Globalization.Strings.Opening_balance }); // Description
					r.cells.Add(new ViewData.Cell() { text = opening > 0 ? opening.ToCurrencyString(currency) : null }); // Debit
					r.cells.Add(new ViewData.Cell() { text = opening < 0 ? (opening * -1).ToCurrencyString(currency) : null }); // Credit

					// The balance column shows the signed amount in Dr/Cr form rather than
					// splitting it by sign.
					r.cells.Add(new ViewData.Cell() { text = opening.ToCurrencyStringAsDrCr(currency) }); // Balance
					o.table.rows.Add(r);
				}

				// ..and from whence all transactions and lines flow

				foreach (var x in transactions.Where(x => x.Date >= From.Value && x.AccountAmount != 0))
				{
					// opening now serves as the running balance: each amount is added before the
					// row is built, so the Balance cell shows the balance after that line;
					// zero-amount lines are filtered out since they would not change it.
					opening += x.AccountAmount;

					var r = new ViewData.Row();

					r.cells.Add(new ViewData.Cell() { text = x.Date.ToLocalShortDisplayString() }); // Date

					// Description

					string description = null;

					// The description depends on the transaction type: a label plus any reference,
					// and for refunds, payments and invoices the transaction's own description
					// after a dash; journals prefer their description, and other types use the
					// description as stored.
					if (x.Type == Manager.Query.TransactionType.PurchaseCreditNote)
					{
						// Purchase credit notes appear on the statement under the debit-note
						// label.
						description = ManagerServer.Globalization.Strings.DebitNote;
						if (!String.IsNullOrWhiteSpace(x.Reference)) description += " " + x.Reference;
					}
					else if (x.Type == Manager.Query.TransactionType.ManualJournal)
					{
						if (!String.IsNullOrWhiteSpace(x.Description)) description = x.Description;
						else
						{
							description = ManagerServer.Globalization.Strings.Journal_entry;
							if (!String.IsNullOrWhiteSpace(x.Reference)) description += " " + x.Reference;
						}
					}
					else if (x.Type == Manager.Query.TransactionType.CashPurchaseRefund || x.Type == Manager.Query.TransactionType.CashPurchaseRefund2)
					{
						description = ManagerServer.Globalization.Strings.Refund;
						if (!String.IsNullOrWhiteSpace(x.Reference)) description += " " + x.Reference;
						if (!String.IsNullOrWhiteSpace(x.Description)) description += " — " + x.Description;
					}
					else if (x.Type == Manager.Query.TransactionType.CashPurchasePayment || x.Type == Manager.Query.TransactionType.ChequePurchasePayment)
					{
						description = ManagerServer.Globalization.Strings.Payment;
						if (!String.IsNullOrWhiteSpace(x.Reference)) description += " " + x.Reference;
						if (!String.IsNullOrWhiteSpace(x.Description)) description += " — " + x.Description;
					}
					else if (x.Type == Manager.Query.TransactionType.PurchaseInvoicePayment)
					{
						description = ManagerServer.Globalization.Strings.Invoice;
						if (!String.IsNullOrWhiteSpace(x.Reference)) description += " " + x.Reference;
						if (!String.IsNullOrWhiteSpace(x.Description)) description += " — " + x.Description;
					}
					else if (x.Type == Manager.Query.TransactionType.PurchaseOpeningBalance || x.Type == Manager.Query.TransactionType.AccountsPayableOpeningBalance)
					{
						// Opening-balance transactions show only the label, without reference or
						// description.
						description = ManagerServer.Globalization.Strings.Opening_balance;
					}
					else description = x.Description;

					r.cells.Add(new ViewData.Cell() { text = description }); // Description

					// Each amount goes to Debit when positive and to Credit, as a positive figure,
					// when negative.
					r.cells.Add(new ViewData.Cell() { text = x.AccountAmount > 0 ? x.AccountAmount.ToCurrencyString(currency) : null }); // Debit
					r.cells.Add(new ViewData.Cell() { text = x.AccountAmount < 0 ? (x.AccountAmount * -1).ToCurrencyString(currency) : null }); // Credit

					r.cells.Add(new ViewData.Cell() { text = opening.ToCurrencyStringAsDrCr(currency) }); // Balance

					o.table.rows.Add(r);
				}
			}
		}
	}
}
