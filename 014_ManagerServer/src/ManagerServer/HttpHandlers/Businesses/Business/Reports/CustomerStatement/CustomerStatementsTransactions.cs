/*
 * Lists customers with activity in a date range for the customer statements report. Each customer
 * starts as an Item keyed by its Guid. General ledger transactions dated up to To and posted to a
 * customer account are folded into those items. Each one adds to the balance, and those dated on
 * or after From also add to the count. Customers with no counted transaction are dropped, and the
 * rest become name-ordered rows that link to each customer's statement.
 */
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;
using Manager.Query;
using ManagerServer.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.CustomerStatement
{
	internal sealed class CustomerStatementsTransactions : Table
	{
		public sealed class Item
		{
			public Guid Customer;
			public string Code;
			public string Name;
			public int Count = 0;
			public decimal Amount = 0;
			public Guid? Currency;
		}

		public DateTime From;
		public DateTime To;

		protected override string GetTitle()
		{
			return Strings.CustomerStatements;
		}

		protected override Column[] GetColumns()
		{
			return new Column[] {
				new Column() { Name = Strings.Code, Type = typeof(int), IsOptional = true },
				new Column() { Name = Strings.Customer, Type = typeof(string) },
				new Column() { Name = Strings.Transactions, Type = typeof(int) },
				new Column() { Name = Strings.Balance, Type = typeof(decimal), IsBold = true },
			};
		}

		protected override System.Collections.Generic.IEnumerable<Row> GetRows()
		{
			var baseCurrency = this.GetBaseCurrencyGuid();
			// Currency stays null when there is no base currency; otherwise a customer without its
			// own currency falls back to the base one.
			var customers = Objects.Get(FileID.Value).OfType<Manager.Model.Customer>().Select(x => new Item()
			{
				Customer = x.Key,
				Code = x.Code,
				Name = x.Name,
				Currency = baseCurrency.HasValue ? x.Currency ?? baseCurrency : null,
			}).ToDictionary(x => x.Customer);
			Dictionary<Guid, SalesInvoice> invoices = Objects.Get(FileID.Value).OfType<SalesInvoice>().Where(x => x.To.HasValue).ToDictionary(x => x.Key);
			foreach (Manager.Query.Transaction transaction in Manager.Query.GeneralLedgerTransactions.GetAllGeneralLedgerTransactions(Objects, FileID.Value, AccountingBasis.Accrual).Where(x => x.Date <= To)
														.Where(x => customers.ContainsKey(x.Account)).ToArray())
			{
				Guid account = transaction.Account;
				if (invoices.ContainsKey(transaction.Account))
				{
					account = invoices[transaction.Account].To.Value;
				}
				if (customers.ContainsKey(account))
				{
					Item item = customers[account];
					// The balance takes every transaction up to To, but the count takes only those
					// from From onward: entries of 100 before From and 50 inside the range give
					// Amount 150 and Count 1.
					item.Amount += transaction.AccountAmount;
					if (transaction.Date >= From)
					{
						item.Count++;
					}
				}
			}

			// A customer whose only entries predate From is left out, even with a non-zero
			// balance.
			return customers.Where(x => x.Value.Count > 0).OrderBy(x => x.Value.Name).Select(x =>
			{
				Row row = new Row();
				row.View = new CustomerStatement()
				{
					FileID = FileID,
					Key = x.Value.Customer,
					From = From,
					To = To,
				};
				row.Cells = new Cell[]
				{
					new Cell() { Value = x.Value.Code, },
					new Cell() { Value = x.Value.Name, },
					new Cell() { Value = x.Value.Count, },
					new Cell() { Value = new Table.CurrencyAmount(x.Value.Amount, x.Value.Currency), },
				};
				return row;
			}).ToArray();
		}
	}
}
