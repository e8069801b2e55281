/*
 * Two JSON autocomplete handlers, each returning pages of 10. The first lists items that can be
 * sold: active inventory items, active kits, and active non-inventory items marked for sale. For
 * each item it gives the defaults a sales invoice line needs. The second lists one customer's
 * sales invoices for a credit note. Item defaults come from private helpers that branch on the
 * object's concrete type.
 */
namespace ManagerServer.HttpHandlers.Special
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Manager;
	using ManagerServer.Globalization;
	using Manager.Model;
	using Manager.Model.Master;
	using ManagerServer.Extensions;

	using Object = Manager.Model.Object;

	internal sealed class SalesInvoiceItemAutocomplete : HtmlResource
	{
		public string Term;
		public int Page;

		public override void Get()
		{
			Response.ContentType = "text/json";

			// The account key-to-name map is built once per request, so each GetAccount call is a
			// dictionary lookup.
			var accounts = Manager.Query.GeneralLedgerAccounts2.GetAccounts(Objects, FileID.Value).ToDictionary(x => x.Key, x => x.Name);
			var all = new List<Object>();

			all.AddRange(Objects.Get(FileID.Value).OfType<InventoryItem>().Where(x => !x.Inactive));
			all.AddRange(Objects.Get(FileID.Value).OfType<InventoryKit>().Where(x => !x.Inactive));
			all.AddRange(Objects.Get(FileID.Value).OfType<NonInventoryItem>().Where(x => x.IsSaleItem && !x.Inactive));

			if (!string.IsNullOrWhiteSpace(Term))
			{
				all = all.Where(x => x.ToString().Search(Term)).ToList();
			}

			// Items are sorted by display text before the skip, so each page is a fixed slice of
			// the sorted list.
			all = all.OrderBy(x => x.ToString()).Skip((Page - 1) * 10).ToList();
			WriteJson(new
			{
				fetchNext = all.Count >= 10,
				core = all
					.Take(10)
					.Select(x => new
					{
						Key = x.Key.ToString(),
						Name = x.ToString(),
						Description = this.GetDescription(x),
						TaxCode = this.GetTaxCode(x),
						Account = this.GetAccount(x, accounts),
						TrackingCode = this.GetTrackingCode(x),
						UnitPrice = this.GetUnitPrice(x)
					}).ToArray(),
			});
		}

		/// <summary>
		/// Get only puts the three handled types into its list, so the final throw is not reached
		/// from there. The same holds for the other helpers.
		/// </summary>
		private string GetDescription(Object o)
		{
			if (o is InventoryItem)
			{
				return ((InventoryItem)o).Description ?? string.Empty;
			}
			else if (o is InventoryKit)
			{
				return ((InventoryKit)o).Description ?? string.Empty;
			}
			else if (o is NonInventoryItem)
			{
				return ((NonInventoryItem)o).Description ?? string.Empty;
			}

			throw new Exception();
		}

		private string GetTaxCode(Object o)
		{
			if (o is InventoryItem)
			{
				return ((InventoryItem)o).TaxCode.ToString();
			}
			else if (o is InventoryKit)
			{
				return ((InventoryKit)o).TaxCode.ToString();
			}
			else if (o is NonInventoryItem)
			{
				return ((NonInventoryItem)o).SaleTaxCode.ToString();
			}

			throw new Exception();
		}

		private string GetUnitPrice(Object o)
		{
			if (o is InventoryItem)
			{
				return ((InventoryItem)o).SalePrice.ToNumberString();
			}
			else if (o is InventoryKit)
			{
				return ((InventoryKit)o).SalePrice.ToNumberString();
			}
			else if (o is NonInventoryItem)
			{
				return ((NonInventoryItem)o).SalePrice.ToNumberString();
			}

			throw new Exception();
		}

		/// <summary>
		/// Inventory items use their income account, kits use the fixed inventory sales account,
		/// and non-inventory items use their sale account, or Suspense when it is null. A key
		/// missing from the map yields the localized Suspense label.
		/// </summary>
		private string GetAccount(Object o, Dictionary<Guid, string> accounts)
		{
			if (o is InventoryItem)
			{
				var key = ((InventoryItem)o).GetIncomeAccount();
				if (accounts.ContainsKey(key))
				{
					return accounts[key];
				}

				return Strings.Suspense;
			}
			else if (o is InventoryKit)
			{
				var key = ChartOfAccounts.InventorySales;
				if (accounts.ContainsKey(key))
				{
					return accounts[key];
				}

				return Strings.Suspense;
			}
			else if (o is NonInventoryItem)
			{
				var key = ((NonInventoryItem)o).SaleAccount ?? ChartOfAccounts.Suspense;
				if (accounts.ContainsKey(key))
				{
					return accounts[key];
				}

				return Strings.Suspense;
			}

			throw new Exception();
		}

		/// <summary>
		/// Kits, and any other type, get an empty string.
		/// </summary>
		private string GetTrackingCode(Object o)
		{
			if (o is NonInventoryItem)
			{
				return ((NonInventoryItem)o).TrackingCode.ToString();
			}
			else if (o is InventoryItem)
			{
				return ((InventoryItem)o).TrackingCode.ToString();
			}

			return string.Empty;
		}
	}
}

namespace ManagerServer.HttpHandlers.Special
{
	using System;
	using System.Linq;

	using Manager;
	using ManagerServer.Globalization;
	using Manager.Model;
	using Manager.Model.Master;

	/// <summary>
	/// Works like the purchase-invoice autocomplete, but matches the invoice's To field against
	/// FilterBy.
	/// </summary>
	internal sealed class SalesInvoicesForCreditNoteAutocomplete : HtmlResource
	{
		public string Term;
		public int Page;
		public Guid FilterBy;

		public override void Get()
		{
			Response.ContentType = "text/json";

			var all = Objects.Get(FileID.Value)
				.OfType<SalesInvoice>()
				.Where(x => x.To == this.FilterBy)
				.Select(x => new { Key = x.Key, Customer = x.To.Value, Name = Strings.Invoice + " #" + x.Reference })
				.ToArray();

			if (!string.IsNullOrWhiteSpace(Term))
			{
				all = all.Where(x => x.Name.Search(Term)).ToArray();
			}

			// With Page 2, the first 10 matches are skipped, and fetchNext is true when at least
			// 10 remain.
			all = all.Skip((Page - 1) * 10).ToArray();
			WriteJson(new
			{
				fetchNext = all.Length >= 10,
				core = all.Take(10).Select(x => new { Key = x.Key.ToString(), Name = x.Name }).ToArray(),
			});
		}
	}
}
