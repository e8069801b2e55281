/*
 * Lists cash payments and cash receipts, newest first, with buttons to create either type.
 * GetColumns and GetRows must stay in step: each row's cells follow the column order Date, #,
 * Description, Contact, the list custom fields, Cash Account and Amount. Both methods pick the
 * custom fields with the same filter and sort so that those cells line up with their headers.
 */
using HttpFramework;
using HttpFramework.Html;
using ManagerServer.Extensions;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.InventoryLocations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.CashTransactions
{
	internal sealed class CashTransactions : Table
	{
		protected override string GetTitle()
		{
			return ManagerServer.Globalization.Strings.CashTransactions;
		}

		protected override TitleButton[] GetPrimaryButtons()
		{
			return new[]
			{
				new TitleButton { Name = ManagerServer.Globalization.Strings.ReceiveMoney, HttpHandler = new CashReceiptForm { FileID = FileID, Referrer = new CashReceiptView { FileID = FileID }.ToReferrer(), AppendKeyToReferrer = true } },
				new TitleButton { Name = ManagerServer.Globalization.Strings.SpendMoney, HttpHandler = new CashPaymentForm { FileID = FileID, Referrer = new CashPaymentView { FileID = FileID }.ToReferrer(), AppendKeyToReferrer = true } },
			};
		}

		protected override string GetGroupButtonText()
		{
			return ManagerServer.Globalization.Strings.NewCashTransaction;
		}

		protected override Column[] GetColumns()
		{
			var columns = new List<Column>();

			columns.Add(new Column { Name = ManagerServer.Globalization.Strings.Date, Type = typeof(DateTime) });
			columns.Add(new Column { Name = "#", Type = typeof(int) });
			columns.Add(new Column { Name = ManagerServer.Globalization.Strings.Description });
			columns.Add(new Column { Name = ManagerServer.Globalization.Strings.Contact, IsOptional = true });

			// This filter and order must match the customFields query in GetRows, or the values
			// would appear under the wrong headers.
			foreach (var customField in Objects.Get(FileID.Value).OfType<Manager.Model.CustomField>().Where(x => x.Type == Manager.Serialization.CashTransaction && x.DisplayOnList).OrderBy(x => x.Position).ThenBy(x => x.Name))
				columns.Add(new Column { Name = customField.Name });

			columns.Add(new Column { Name = ManagerServer.Globalization.Strings.CashAccount });
			columns.Add(new Column { Name = ManagerServer.Globalization.Strings.Amount, Type = typeof(decimal), IsBold = true });

			return columns.ToArray();
		}

		protected override IEnumerable<Row> GetRows()
		{
			var customFields = Objects.Get(FileID.Value).OfType<Manager.Model.CustomField>().Where(x => x.Type == Manager.Serialization.CashTransaction && x.DisplayOnList).OrderBy(x => x.Position).ThenBy(x => x.Name).ToArray();

			// A set of object keys that have any attachment, so each row can check for attachments
			// with one lookup.
			var attachmentReferences = new HashSet<Guid>(Objects.Get(FileID.Value).OfType<Manager.Model.Attachment>().Where(x => x.Object.HasValue).Select(x => x.Object.Value).Distinct());

			var referrer = ToReferrer();

			// Only payments and receipts are kept. Rows sort by date, newest first, then by
			// reference descending. Within the same date and reference, positive amounts come
			// before zero or negative ones, because true sorts above false when descending.
			var transactions = Manager.Query.CashTransactions.GetCashTransactions(Objects, FileID.Value)
				.Where(x => x.Type == Manager.Query.CashTransactions.ItemType.CashPayment || x.Type == Manager.Query.CashTransactions.ItemType.CashReceipt)
				.OrderByDescending(x => x.Date)
				.ThenByDescending(x => x.Reference)
				.ThenByDescending(x => x.Amount > 0)
				.ToArray();

			var userPermissions = this.GetCurrentUserPermissions();

			// Users with custom access and a non-empty list of cash accounts see only transactions
			// on those accounts. Transactions with no account (Suspense) are hidden from them. Any
			// other user sees every transaction.
			if (userPermissions.AccessType == Manager.Model.AccessType.CustomAccess && userPermissions.CashAccounts2 != null && userPermissions.CashAccounts2.Length > 0)
				transactions = transactions.Where(x => x.Account.HasValue && userPermissions.CashAccounts2.Contains(x.Account.Value)).ToArray();

			var rows = new Row[transactions.Length];
			for (int i = 0; i < rows.Length; ++i)
			{
				var transaction = transactions[i];

				rows[i] = new Row();

				rows[i].Attachments = attachmentReferences.Contains(transaction.Transaction);

				// The transaction type decides whether the row opens the payment or the receipt
				// form and view. Edit returns to this list through the shared referrer.
				if (transaction.Type == Manager.Query.CashTransactions.ItemType.CashPayment)
				{
					rows[i].Edit = new CashPaymentForm { FileID = FileID, Key = transaction.Transaction, Referrer = referrer };
					rows[i].View = new CashPaymentView { FileID = FileID, Key = transaction.Transaction };
				}

				if (transaction.Type == Manager.Query.CashTransactions.ItemType.CashReceipt)
				{
					rows[i].Edit = new CashReceiptForm { FileID = FileID, Key = transaction.Transaction, Referrer = referrer };
					rows[i].View = new CashReceiptView { FileID = FileID, Key = transaction.Transaction };
				}

				var cells = new List<Cell>();

				cells.Add(new Cell { Value = transaction.Date });
				cells.Add(new Cell { Value = transaction.Reference });
				cells.Add(new Cell { Value = transaction.Description });
				cells.Add(new Cell { Value = transaction.Contact });

				foreach (var customField in customFields)
				{
					// A custom field with no stored value still adds an empty cell, so the later
					// columns stay aligned.
					string cellValue = string.Empty;
					if (transaction.CustomFields != null && transaction.CustomFields.ContainsKey(customField.Key))
						cellValue = transaction.CustomFields[customField.Key];
					cells.Add(new Cell { Value = cellValue });
				}

				// A transaction with no cash account shows the Suspense label and is flagged.
				cells.Add(new Cell { Value = transaction.Account.HasValue ? transaction.AccountName : ManagerServer.Globalization.Strings.Suspense, IsFlagged = !transaction.Account.HasValue });
				// Negative amounts are flagged, and each amount keeps its own transaction
				// currency.
				cells.Add(new Cell { Value = new CurrencyAmount(transaction.Amount, transaction.Currency), IsFlagged = transaction.Amount < 0 });

				rows[i].Cells = cells.ToArray();
			}

			return rows;
		}
	}
}
