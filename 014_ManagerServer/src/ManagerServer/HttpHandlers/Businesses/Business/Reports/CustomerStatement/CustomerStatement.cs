/*
 * Builds a customer statement by finding the customer whose key equals this view's Key and filling
 * a ViewData with header fields, recipient details, a table and a row of totals. When From is null
 * it lists the customer's open sales invoices as at To, each with its invoice total, days overdue
 * and balance due, and then adds ageing buckets and a grand total. When From is set it lists the
 * customer's account postings up to To as a running-balance ledger, opening with the balance
 * carried from before From. Both paths read general ledger transactions on the accrual basis and
 * format amounts in the customer's currency.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.CustomerStatement
{
	/// <summary>
	/// Key selects the customer, and FileID, which must have a value, selects the business file
	/// whose objects and ledger are read.
	/// </summary>
	public sealed class CustomerStatement : View
	{
		/// <summary>
		/// Optional start of the period; when null the statement shows open invoices as at To
		/// instead of a transaction history.
		/// </summary>
		public DateTime? From;

		/// <summary>
		/// Inclusive end date: invoices and postings dated on or before it are included, and
		/// overdue days are measured against it.
		/// </summary>
		public DateTime To;

		protected override string Header
		{
			get
			{
				return ManagerServer.Globalization.Strings.CustomerStatement;
			}
		}

		public CustomerStatement()
		{
		}

		protected override bool CanHaveAttachments()
		{
			return false;
		}

		/// <summary>
		/// Only the bank and cash transaction flags are set here.
		/// </summary>
		protected override View.CopyToOptions GetCopyToOptions()
		{
			View.CopyToOptions copyToOption = new View.CopyToOptions()
			{
				BankTransactions = true,
				CashTransactions = true
			};
			return copyToOption;
		}

		protected override Guid? GetGuid()
		{
			return new Guid?(Manager.Serialization.EmailTemplateCustomerStatement);
		}

		protected override void UpdateViewData(ViewData o)
		{
			o.title = ManagerServer.Globalization.Strings.Statement;
			// SingleOrDefault yields null when no customer has this key and throws if several
			// match; with no customer the view keeps only its title.
			Manager.Model.Customer customer = this.Objects.Get(this.FileID.Value)
				.OfType<Manager.Model.Customer>()
				.SingleOrDefault<Manager.Model.Customer>((Manager.Model.Customer x) => x.Key == this.Key);
			if (customer == null)
			{
				return;
			}
			// A period statement shows both dates in the header, while an open-items statement
			// shows a single as-at date.
			if (this.From.HasValue)
			{
				o.fields.Add(new ViewData.Field() { label = ManagerServer.Globalization.Strings.FromDate, text = this.From.Value.ToLocalShortDisplayString() });
				o.fields.Add(new ViewData.Field() { label = ManagerServer.Globalization.Strings.ToDate, text = this.To.ToLocalShortDisplayString() });
			}
			else
			{
				o.fields.Add(new ViewData.Field() { label = ManagerServer.Globalization.Strings.Date, text = this.To.ToLocalShortDisplayString() });
			}
			o.recipient.code = customer.Code;
			o.recipient.name = customer.Name;
			o.recipient.address = customer.BillingAddress;
			o.recipient.email = customer.Email;
			o.recipient.identifier = customer.BusinessIdentifier;
			o.recipient.telephone = customer.Telephone;
			o.custom_fields.AddRange(this.GetCustomFields(Manager.Serialization.Customer, customer.CustomFields));
			// Currency stays null when there is no base currency; otherwise the customer's own
			// currency is used, or the base currency if the customer has none.
			Guid? baseCurrency = this.GetBaseCurrencyGuid();
			Guid? currency = null;
			if (baseCurrency.HasValue)
			{
				currency = new Guid?(customer.Currency ?? baseCurrency.Value);
			}
			if (!this.From.HasValue)
			{
				// Candidate invoices are those addressed to this customer and issued on or before
				// To, keyed by invoice key so the transaction filter below can test membership
				// quickly.
				Dictionary<Guid, Manager.Model.SalesInvoice> salesInvoices = this.Objects.Get(this.FileID.Value)
					.OfType<Manager.Model.SalesInvoice>()
					.Where((Manager.Model.SalesInvoice x) => x.To == this.Key && x.IssueDate <= this.To)
					.ToDictionary((Manager.Model.SalesInvoice x) => x.Key);
				// Only postings to this customer's account that belong to a candidate invoice and
				// are dated by To count, so receipts after To do not reduce the balances shown.
				Manager.Query.Transaction[] invoiceTransactions = Manager.Query.GeneralLedgerTransactions
					.GetAllGeneralLedgerTransactions(this.Objects, this.FileID.Value, Manager.Model.Enums.AccountingBasis.Accrual)
					.Where((Manager.Query.Transaction x) => x.Date <= this.To)
					.Where((Manager.Query.Transaction x) => x.Account == this.Key && x.Invoice.HasValue && salesInvoices.ContainsKey(x.Invoice.Value))
					.ToArray();
				// The invoice's own posting is the SalesInvoice transaction whose Key equals its
				// invoice key, and its AccountAmount is the figure shown as the invoice total. The
				// dictionary is keyed by Guid? to match Invoice.
				Dictionary<Guid?, decimal> invoiceTotals = invoiceTransactions
					.Where((Manager.Query.Transaction x) => x.Account == this.Key && x.Key == x.Invoice.Value && x.Type == Manager.Query.TransactionType.SalesInvoice)
					.Select((Manager.Query.Transaction x) => new { Key = x.Key, Amount = x.AccountAmount })
					.ToDictionary((x) => x.Key, (x) => x.Amount);
				// Summing all postings per invoice gives what is still owed; for example, an
				// invoice of 500 with a receipt of -200 leaves 300.
				Dictionary<Guid, decimal> salesInvoiceBalances = invoiceTransactions
					.Where((Manager.Query.Transaction x) => x.Account == this.Key)
					.GroupBy((Manager.Query.Transaction x) => x.Invoice.Value)
					.Select((IGrouping<Guid, Manager.Query.Transaction> x) => new { Key = x.Key, Balance = x.Sum((Manager.Query.Transaction y) => y.AccountAmount) })
					.ToDictionary((x) => x.Key, (x) => x.Balance);
				// Ageing boundaries count back from To; in a non-leap year, To = 31 March gives 1
				// March, 30 January and 31 December.
				DateTime date = this.To;
				DateTime days30 = date.AddDays(-30);
				DateTime days60 = date.AddDays(-60);
				DateTime days90 = date.AddDays(-90);
				// The keys are copied to an array because removing entries while enumerating the
				// dictionary's own keys would throw. Invoices with no postings by To, or whose
				// postings net to zero, are dropped, so only open invoices remain.
				foreach (Guid invoiceKey in salesInvoices.Keys.ToArray())
				{
					if (!salesInvoiceBalances.ContainsKey(invoiceKey))
					{
						salesInvoices.Remove(invoiceKey);
					}
					else if (salesInvoiceBalances[invoiceKey] == decimal.Zero)
					{
						salesInvoices.Remove(invoiceKey);
					}
				}
				// The purchase order column appears only if at least one open invoice has a
				// number, and each row then adds a matching cell so columns stay aligned.
				bool hasPurchaseOrderNumbers = salesInvoices.Values.Any((Manager.Model.SalesInvoice x) => !string.IsNullOrWhiteSpace(x.PurchaseOrderNumber));
				o.table.columns.Add(new ViewData.Column() { label = ManagerServer.Globalization.Strings.Date, align = "center", nowrap = true });
				if (hasPurchaseOrderNumbers)
				{
					o.table.columns.Add(new ViewData.Column() { label = ManagerServer.Globalization.Strings.AbbreviatedPurchaseOrderNumber, align = "center" });
				}
				o.table.columns.Add(new ViewData.Column() { label = ManagerServer.Globalization.Strings.Invoice, align = "center", nowrap = true });
				o.table.columns.Add(new ViewData.Column() { label = ManagerServer.Globalization.Strings.Description });
				o.table.columns.Add(new ViewData.Column() { label = ManagerServer.Globalization.Strings.InvoiceTotal, align = "right", nowrap = true });
				o.table.columns.Add(new ViewData.Column() { label = ManagerServer.Globalization.Strings.Overdue, align = "center", nowrap = true });
				o.table.columns.Add(new ViewData.Column() { label = ManagerServer.Globalization.Strings.Balance_due, align = "right", nowrap = true });
				decimal total = decimal.Zero;
				// Rows run from the oldest issue date to the newest.
				foreach (Manager.Model.SalesInvoice invoice in salesInvoices.Values.OrderBy((Manager.Model.SalesInvoice x) => x.IssueDate))
				{
					ViewData.Row row = new ViewData.Row();
					row.cells.Add(new ViewData.Cell() { text = invoice.IssueDate.ToLocalShortDisplayString() });
					if (hasPurchaseOrderNumbers)
					{
						row.cells.Add(new ViewData.Cell() { text = invoice.PurchaseOrderNumber });
					}
					row.cells.Add(new ViewData.Cell() { text = invoice.Reference });
					// An empty invoice summary is replaced by the word Invoice followed by the
					// reference.
					row.cells.Add(new ViewData.Cell() { text = invoice.InvoiceSummary.IfEmptyReplaceWith(ManagerServer.Globalization.Strings.Invoice + " " + invoice.Reference) });
					row.cells.Add(new ViewData.Cell() { text = invoiceTotals[new Guid?(invoice.Key)].ToCurrencyString(currency, ManagerServer.Extensions.CurrencySymbol.None) });
					string overdue;
					// Overdue days are counted from the due date to To. For example, due 1 March
					// with To 11 March gives 10 days, while an invoice due on or after To, or with
					// no due date, shows a dash.
					DateTime? dueDate = invoice.GetDueDate();
					if (dueDate.HasValue)
					{
						double days = (this.To - dueDate.Value).TotalDays;
						if (days > 0)
						{
							// Exactly one day uses the singular wording.
							if (days == 1)
							{
								overdue = ManagerServer.Globalization.Strings._1_day;
							}
							else
							{
								overdue = string.Format(ManagerServer.Globalization.Strings.XXX_days, days.ToString());
							}
						}
						else
						{
							overdue = "-";
						}
					}
					else
					{
						overdue = "-";
					}
					row.cells.Add(new ViewData.Cell() { text = overdue });
					o.table.rows.Add(row);
					// The balance cell uses the short currency symbol and also feeds the grand
					// total.
					row.cells.Add(new ViewData.Cell() { text = salesInvoiceBalances[invoice.Key].ToCurrencyString(currency, ManagerServer.Extensions.CurrencySymbol.Short) });
					total += salesInvoiceBalances[invoice.Key];
				}
				// An invoice with no due date is treated as due on To and so lands in Current.
				// Together the five buckets cover every open invoice exactly once; for example,
				// one due 35 days before To is before days30 and on or after days60, so it falls
				// in 31–60.
				decimal current = salesInvoices.Values
					.Where((Manager.Model.SalesInvoice y) => (y.GetDueDate() ?? date) >= date)
					.Where((Manager.Model.SalesInvoice x) => salesInvoiceBalances.ContainsKey(x.Key))
					.Sum((Manager.Model.SalesInvoice y) => salesInvoiceBalances[y.Key]);
				decimal overdue1To30 = salesInvoices.Values
					.Where((Manager.Model.SalesInvoice y) => (y.GetDueDate() ?? date) < date && (y.GetDueDate() ?? date) >= days30)
					.Where((Manager.Model.SalesInvoice x) => salesInvoiceBalances.ContainsKey(x.Key))
					.Sum((Manager.Model.SalesInvoice y) => salesInvoiceBalances[y.Key]);
				decimal overdue31To60 = salesInvoices.Values
					.Where((Manager.Model.SalesInvoice y) => (y.GetDueDate() ?? date) < days30 && (y.GetDueDate() ?? date) >= days60)
					.Where((Manager.Model.SalesInvoice x) => salesInvoiceBalances.ContainsKey(x.Key))
					.Sum((Manager.Model.SalesInvoice y) => salesInvoiceBalances[y.Key]);
				decimal overdue61To90 = salesInvoices.Values
					.Where((Manager.Model.SalesInvoice y) => (y.GetDueDate() ?? date) < days60 && (y.GetDueDate() ?? date) >= days90)
					.Where((Manager.Model.SalesInvoice x) => salesInvoiceBalances.ContainsKey(x.Key))
					.Sum((Manager.Model.SalesInvoice y) => salesInvoiceBalances[y.Key]);
				decimal overdue90Plus = salesInvoices.Values
					.Where((Manager.Model.SalesInvoice y) => (y.GetDueDate() ?? date) < days90)
					.Where((Manager.Model.SalesInvoice x) => salesInvoiceBalances.ContainsKey(x.Key))
					.Sum((Manager.Model.SalesInvoice y) => salesInvoiceBalances[y.Key]);
				o.table.totals.Add(new ViewData.Total() { label = ManagerServer.Globalization.Strings.Current, number = current, text = current.ToCurrencyString(currency, ManagerServer.Extensions.CurrencySymbol.Short) });
				o.table.totals.Add(new ViewData.Total() { label = ManagerServer.Globalization.Strings._1_30_days_overdue, number = overdue1To30, text = overdue1To30.ToCurrencyString(currency, ManagerServer.Extensions.CurrencySymbol.Short) });
				o.table.totals.Add(new ViewData.Total() { label = ManagerServer.Globalization.Strings._31_60_days_overdue, number = overdue31To60, text = overdue31To60.ToCurrencyString(currency, ManagerServer.Extensions.CurrencySymbol.Short) });
				o.table.totals.Add(new ViewData.Total() { label = ManagerServer.Globalization.Strings._61_90_days_overdue, number = overdue61To90, text = overdue61To90.ToCurrencyString(currency, ManagerServer.Extensions.CurrencySymbol.Short) });
				o.table.totals.Add(new ViewData.Total() { label = ManagerServer.Globalization.Strings._90plus_days_overdue, number = overdue90Plus, text = overdue90Plus.ToCurrencyString(currency, ManagerServer.Extensions.CurrencySymbol.Short) });
				// Each open invoice's balance is added once to total and once to exactly one
				// bucket, so total equals the sum of the five buckets.
				o.table.totals.Add(new ViewData.Total() { label = ManagerServer.Globalization.Strings.Total, emphasis = true, number = total, text = total.ToCurrencyString(currency, ManagerServer.Extensions.CurrencySymbol.Short) });
				// Returning here keeps the ledger layout below for statements with a From date.
				return;
			}
			// Period statement: every posting to the customer's account through To, excluding
			// intra-account postings, ordered by date, with positive amounts before negative ones
			// on the same date.
			Manager.Query.Transaction[] accountTransactions = Manager.Query.GeneralLedgerTransactions
				.GetAllGeneralLedgerTransactions(this.Objects, this.FileID.Value, Manager.Model.Enums.AccountingBasis.Accrual)
				.Where((Manager.Query.Transaction x) => x.Date <= this.To && !x.IntraAccountTransaction && x.Account == this.Key)
				.OrderBy((Manager.Query.Transaction x) => x.Date)
				.ThenByDescending((Manager.Query.Transaction x) => x.AccountAmount > decimal.Zero)
				.ToArray();
			o.table.columns.Add(new ViewData.Column() { label = ManagerServer.Globalization.Strings.Date, align = "center", nowrap = true });
			o.table.columns.Add(new ViewData.Column() { label = ManagerServer.Globalization.Strings.Description });
			o.table.columns.Add(new ViewData.Column() { label = ManagerServer.Globalization.Strings.Debit, align = "right", nowrap = true });
			o.table.columns.Add(new ViewData.Column() { label = ManagerServer.Globalization.Strings.Credit, align = "right", nowrap = true });
			o.table.columns.Add(new ViewData.Column() { label = ManagerServer.Globalization.Strings.Balance, align = "right", nowrap = true });
			// The opening balance is the sum of postings dated before From; for example, invoices
			// of 1,000 and a receipt of -400 before From give 600, shown in the debit column.
			decimal balance = accountTransactions
				.Where((Manager.Query.Transaction x) => x.Date < this.From.Value)
				.Sum((Manager.Query.Transaction x) => x.AccountAmount);
			// A zero opening balance produces no row.
			if (balance != decimal.Zero)
			{
				ViewData.Row openingRow = new ViewData.Row();
				openingRow.cells.Add(new ViewData.Cell() { text = this.From.Value.ToLocalShortDisplayString() });
				openingRow.cells.Add(new ViewData.Cell() { text = ManagerServer.Globalization.Strings.Opening_balance });
				// Positive amounts go in the Debit cell and negative amounts, sign-flipped, in the
				// Credit cell; the other cell is left null.
				openingRow.cells.Add(new ViewData.Cell() { text = balance > decimal.Zero ? balance.ToCurrencyString(currency, ManagerServer.Extensions.CurrencySymbol.None) : null });
				openingRow.cells.Add(new ViewData.Cell() { text = balance < decimal.Zero ? (balance * decimal.MinusOne).ToCurrencyString(currency, ManagerServer.Extensions.CurrencySymbol.None) : null });
				openingRow.cells.Add(new ViewData.Cell() { text = balance.ToCurrencyStringAsDrCr(currency, ManagerServer.Extensions.CurrencySymbol.None) });
				o.table.rows.Add(openingRow);
			}
			// Postings from From onward, skipping zero amounts, update the running balance before
			// the row is built, so the Balance column shows the total after that row.
			foreach (Manager.Query.Transaction transaction in accountTransactions.Where((Manager.Query.Transaction x) => x.Date >= this.From.Value && x.AccountAmount != decimal.Zero))
			{
				balance += transaction.AccountAmount;
				ViewData.Row row = new ViewData.Row();
				row.cells.Add(new ViewData.Cell() { text = transaction.Date.ToLocalShortDisplayString() });
				string description;
				// The description is built from the transaction type, and a reference or
				// description is appended only when it is not blank, with an em dash before the
				// description.
				Manager.Query.TransactionType? type = transaction.Type;
				if (type == Manager.Query.TransactionType.CreditNote)
				{
					description = ManagerServer.Globalization.Strings.CreditNote;
					if (!string.IsNullOrWhiteSpace(transaction.Reference))
					{
						description = description + " " + transaction.Reference;
					}
				}
				else if (type == Manager.Query.TransactionType.JournalEntry)
				{
					if (!string.IsNullOrWhiteSpace(transaction.Description))
					{
						description = transaction.Description;
					}
					else
					{
						description = ManagerServer.Globalization.Strings.Journal_entry;
						if (!string.IsNullOrWhiteSpace(transaction.Reference))
						{
							description = description + " " + transaction.Reference;
						}
					}
				}
				else if (type == Manager.Query.TransactionType.CashPayment || type == Manager.Query.TransactionType.BankPayment)
				{
					description = ManagerServer.Globalization.Strings.Refund;
					if (!string.IsNullOrWhiteSpace(transaction.Reference))
					{
						description = description + " " + transaction.Reference;
					}
					if (!string.IsNullOrWhiteSpace(transaction.Description))
					{
						description = description + " — " + transaction.Description;
					}
				}
				else if (type == Manager.Query.TransactionType.CashReceipt || type == Manager.Query.TransactionType.BankReceipt)
				{
					description = ManagerServer.Globalization.Strings.Receipt;
					if (!string.IsNullOrWhiteSpace(transaction.Reference))
					{
						description = description + " " + transaction.Reference;
					}
					if (!string.IsNullOrWhiteSpace(transaction.Description))
					{
						description = description + " — " + transaction.Description;
					}
				}
				else if (type == Manager.Query.TransactionType.SalesInvoice)
				{
					description = ManagerServer.Globalization.Strings.Invoice;
					if (!string.IsNullOrWhiteSpace(transaction.Reference))
					{
						description = description + " " + transaction.Reference;
					}
					if (!string.IsNullOrWhiteSpace(transaction.Description))
					{
						description = description + " — " + transaction.Description;
					}
				}
				else if (type == Manager.Query.TransactionType.CustomerStartingBalance || type == Manager.Query.TransactionType.StartingBalance)
				{
					description = ManagerServer.Globalization.Strings.Opening_balance;
				}
				else if (type == Manager.Query.TransactionType.LateFee)
				{
					description = ManagerServer.Globalization.Strings.Invoice;
					if (!string.IsNullOrWhiteSpace(transaction.Reference))
					{
						description = description + " " + transaction.Reference;
					}
					if (!string.IsNullOrWhiteSpace(transaction.Description))
					{
						description = description + " — " + transaction.Description;
					}
				}
				else
				{
					// Any other type shows its own description, which may be empty.
					description = transaction.Description;
				}
				row.cells.Add(new ViewData.Cell() { text = description });
				row.cells.Add(new ViewData.Cell() { text = transaction.AccountAmount > decimal.Zero ? transaction.AccountAmount.ToCurrencyString(currency, ManagerServer.Extensions.CurrencySymbol.None) : null });
				row.cells.Add(new ViewData.Cell() { text = transaction.AccountAmount < decimal.Zero ? (transaction.AccountAmount * decimal.MinusOne).ToCurrencyString(currency, ManagerServer.Extensions.CurrencySymbol.None) : null });
				row.cells.Add(new ViewData.Cell() { text = balance.ToCurrencyStringAsDrCr(currency, ManagerServer.Extensions.CurrencySymbol.None) });
				o.table.rows.Add(row);
			}
		}
	}
}
