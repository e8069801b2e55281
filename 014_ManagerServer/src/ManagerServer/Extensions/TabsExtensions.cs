using System.Reflection;
using System.Text;
using HttpFramework;
using ManagerServer.Globalization;
using ManagerServer.HttpHandlers.Businesses.Business;
using B = ManagerServer.HttpHandlers.Businesses.Business;

namespace ManagerServer.Extensions
{
	/// <summary>
	/// The tabs of a business: its menu (the business template shows the visible ones), each leading to the list of
	/// its pages. A tab shows unless the current user's custom access leaves it out (applyUserPermissions).
	/// </summary>
	internal static class TabsExtensions
	{
		internal sealed class Collection
		{
			public Item Summary, BankAndCashAccounts, Receipts, Payments, InterAccountTransfers, Customers, SalesQuotes;
			public Item SalesOrders, SalesInvoices, CreditNotes, DeliveryNotes, BillableTime, Suppliers, PurchaseQuotes;
			public Item PurchaseOrders, PurchaseInvoices, DebitNotes, GoodsReceipts, InventoryItems, InventoryTransfers;
			public Item InventoryWriteOffs, ProductionOrders, Employees, Payslips, ExpenseClaims, FixedAssets;
			public Item IntangibleAssets, CapitalAccounts, SpecialAccounts, JournalEntries, Reports, Settings;

			/// <summary>The tabs in the menu's order.</summary>
			public Item[] GetAll() => typeof(Collection).GetFields(BindingFlags.Public | BindingFlags.Instance).Select(x => (Item)x.GetValue(this)).ToArray();
		}

		/// <summary>One tab: Name is the UserPermissions field that grants it.</summary>
		internal sealed class Item
		{
			public string Name;
			public string DisplayName;
			public HttpHandler HttpHandler;
			public bool Visible;
		}

		internal static Collection GetTabs(this HttpHandler httpHandler) => GetTabs(httpHandler, false);

		internal static Collection GetTabs(this HttpHandler httpHandler, bool applyUserPermissions) =>
			GetTabs(httpHandler, applyUserPermissions, httpHandler.FileID ?? Guid.Empty);

		internal static Collection GetTabs(this HttpHandler httpHandler, bool applyUserPermissions, byte[] fileId) =>
			GetTabs(httpHandler, applyUserPermissions, BusinessTemplate.ToKey(fileId));

		internal static Collection GetTabs(this HttpHandler httpHandler, bool applyUserPermissions, Guid fileId)
		{
			Item Tab<T>(string name, string displayName) where T : HttpHandler, new() =>
				new Item { Name = name, DisplayName = displayName, HttpHandler = BusinessTemplate.Open<T>(fileId), Visible = true };

			var tabs = new Collection
			{
				Summary = Tab<B.Summary.Summary>("Summary", Strings.Summary),
				BankAndCashAccounts = Tab<B.BankAndCashAccounts.BankAndCashAccounts>("BankAndCashAccounts", Strings.BankAccounts + " / " + Strings.CashAccounts),
				// Receipts and payments are listed together, as bank transactions.
				Receipts = Tab<B.BankTransactions.BankTransactions>("Receipts", Strings.Receipts),
				Payments = Tab<B.BankTransactions.BankTransactions>("Payments", Strings.Payments),
				InterAccountTransfers = Tab<B.InterAccountTransfers.InterAccountTransfers>("InterAccountTransfers", Strings.InterAccountTransfers),
				Customers = Tab<B.Customers.Customers>("Customers", Strings.Customers),
				SalesQuotes = Tab<B.SalesQuotes.SalesQuotes>("SalesQuotes", Strings.SalesQuotes),
				SalesOrders = Tab<B.SalesOrders.SalesOrders>("SalesOrders", Strings.SalesOrders),
				SalesInvoices = Tab<B.SalesInvoices.SalesInvoices>("SalesInvoices", Strings.SalesInvoices),
				CreditNotes = Tab<B.CreditNotes.CreditNotes>("CreditNotes", Strings.CreditNotes),
				DeliveryNotes = Tab<B.DeliveryNotes.DeliveryNotes>("DeliveryNotes", Strings.DeliveryNotes),
				BillableTime = Tab<B.BillableTime.BillableTimeEntries>("BillableTime", Strings.BillableTime),
				Suppliers = Tab<B.Suppliers.Suppliers>("Suppliers", Strings.Suppliers),
				PurchaseQuotes = Tab<B.PurchaseQuotes.PurchaseQuotes>("PurchaseQuotes", Strings.PurchaseQuotes),
				PurchaseOrders = Tab<B.PurchaseOrders.PurchaseOrders>("PurchaseOrders", Strings.PurchaseOrders),
				PurchaseInvoices = Tab<B.PurchaseInvoices.PurchaseInvoices>("PurchaseInvoices", Strings.PurchaseInvoices),
				DebitNotes = Tab<B.DebitNotes.DebitNotes>("DebitNotes", Strings.DebitNotes),
				GoodsReceipts = Tab<B.GoodsReceipts.GoodsReceipts>("GoodsReceipts", Strings.GoodsReceipts),
				InventoryItems = Tab<B.InventoryItems.InventoryItems>("InventoryItems", Strings.InventoryItems),
				InventoryTransfers = Tab<B.InventoryTransfers.InventoryTransfers>("InventoryTransfers", Strings.InventoryTransfers),
				InventoryWriteOffs = Tab<B.InventoryWriteOffs.InventoryWriteOffs>("InventoryWriteOffs", Strings.InventoryWriteOffs),
				// The production orders the tree holds are its manufacturing orders.
				ProductionOrders = Tab<B.ManufacturingOrders.ManufacturingOrders>("ProductionOrders", Strings.ProductionOrders),
				Employees = Tab<B.Employees.Employees>("Employees", Strings.Employees),
				Payslips = Tab<B.Payslips.Payslips>("Payslips", Strings.Payslips),
				ExpenseClaims = Tab<B.ExpenseClaims.ExpenseClaims>("ExpenseClaims", Strings.ExpenseClaims),
				FixedAssets = Tab<B.FixedAssets.FixedAssets>("FixedAssets", Strings.FixedAssets),
				IntangibleAssets = Tab<B.IntangibleAssets.IntangibleAssets>("IntangibleAssets", Strings.IntangibleAssets),
				CapitalAccounts = Tab<B.Settings.CapitalAccounts.CapitalAccounts>("CapitalAccounts", Strings.CapitalAccounts),
				SpecialAccounts = Tab<B.SpecialAccounts.SpecialAccounts>("SpecialAccounts", Strings.SpecialAccounts),
				JournalEntries = Tab<B.JournalEntries.JournalEntries>("JournalEntries", Strings.JournalEntries),
				Reports = Tab<B.Reports.ReportsView>("Reports", Strings.Reports),
				Settings = Tab<B.Settings.SettingsView>("Settings", Strings.Settings),
			};

			if (applyUserPermissions)
			{
				var permissions = httpHandler.GetCurrentUserPermissions(Encoding.UTF8.GetBytes(fileId.ToString("N")));
				if (!permissions.FullAccess)
					foreach (var tab in tabs.GetAll())
						tab.Visible = permissions.Tabs.ContainsKey(tab.Name);
			}

			return tabs;
		}
	}
}
