/*
 * Builds the list of settings pages shown for one business, each with a name, a localized caption,
 * an icon class, a target page handler and a visibility flag. The core overload resolves the
 * business key, reads the business database and its tab visibility, and derives each page's
 * visibility from the visible tabs, whether foreign currencies exist, whether a country is set,
 * and the edition. When asked to, it then replaces that visibility with the current user's
 * per-setting permissions, unless the user has full access. The other overloads only turn a
 * handler's file identifier or a Guid into the byte form that the core overload takes.
 */
using ManagerServer.HttpHandlers;
using ManagerServer.HttpHandlers.Businesses.Business;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.ExpenseClaimPayers;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using System;
using System.Linq;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.BusinessDetails;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.EmailSettings;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.ChartOfAccounts;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.CustomFields;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.NonInventoryItems;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.Logo;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.TaxCodes;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.CapitalSubaccounts;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.Divisions;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.ExchangeRates;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.BaseCurrency;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.PayslipItems;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.RecurringSalesInvoices;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.RecurringPurchaseInvoices;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.InventoryKits;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.RecurringPayslips;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.Themes;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.InventoryLocations;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.EmailTemplates;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.FormDefaults;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.RecurringJournalEntries;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.ForeignCurrencies;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.ControlAccounts;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.DateAndNumberFormat;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.UserPermissions;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.LockDate;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.BankRules.Receipts;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.BankRules.Payments;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.CustomerPortals;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.CashFlowStatementGroups;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.ReportTransformations;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.Extensions;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.ReportingCategories;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.LegacyFeatures;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.Forecasts;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.Footers;

namespace ManagerServer.Extensions
{
	/// <summary>
	/// Every GetSettings overload ends in the byte[] overload, which alone builds the Collection.
	/// </summary>
	static class SettingsExtensions
	{
		/// <summary>
		/// For business pages, passes the handler's own FileID bytes through unchanged, so the
		/// business key is decoded in just one place.
		/// </summary>
		public static SettingsExtensions.Collection GetSettings(this BusinessTemplate httpHandler, bool applyUserPermissions)
		{
			byte[] file = httpHandler.FileID;
			return GetSettings(httpHandler, applyUserPermissions, file);
		}

		/// <summary>
		/// Returns a new Collection with new Item objects on each call, so callers may change
		/// Visible flags freely. All 37 fields are assigned before any permission is applied, so
		/// GetAll never yields a null entry for a collection built here.
		/// </summary>
		public static SettingsExtensions.Collection GetSettings(this HttpHandler httpHandler, bool applyUserPermissions, byte[] file)
		{
			// The pages take the business by key.
			Guid fileId = BusinessTemplate.ToKey(file);
			// Every page lookup below uses this Guid and database. The raw file bytes are kept
			// only for the permission lookup.
			Database database = ApplicationData.Get(fileId);

			// Called with false as its second argument. Most Visible values below are copied from
			// these tab flags or OR-ed together from them.
			TabsExtensions.Collection tabs = TabsExtensions.GetTabs(httpHandler, false, fileId);

			// True when Country is null, empty or only whitespace. This flag alone decides
			// ReportTransformations, Extensions and ReportingCategories.
			bool hasNoCountry = string.IsNullOrWhiteSpace(database.Single<Manager.Model.BusinessDetails>().Country);
			Collection settings = new Collection();

			// Counts the ForeignCurrency objects in the business. ExchangeRates is offered only
			// when at least one exists: with 0 currencies it is hidden, with 2 it is shown.
			int currenciesCount = ApplicationData.Get(fileId).OfType<ForeignCurrency>().Count();

			// Each Name equals its Collection field name and is also the key looked up in the
			// user's Settings permissions, so renaming one breaks that match. Single-record
			// settings use a Form handler whose Key is the fixed Guid for the model type. List
			// pages carry only the FileID.
			settings.BusinessDetails = new Item { Name = "BusinessDetails", DisplayName = Strings.BusinessDetails, Icon = "fa-info-square", HttpHandler = new BusinessDetailsForm { FileID = fileId, Key = Manager.Model.Object.GetGuidByType(typeof(Manager.Model.BusinessDetails)) }, Visible = true };
			settings.EmailSettings = new Item { Name = "EmailSettings", DisplayName = Strings.EmailSettings, Icon = "fa-at", HttpHandler = new EmailSettingsForm { FileID = fileId, Key = Manager.Model.Object.GetGuidByType(typeof(Manager.Model.EmailSettings)) }, Visible = true };
			settings.ChartOfAccounts = new Item { Name = "ChartOfAccounts", DisplayName = Strings.ChartOfAccounts, Icon = "fa-sitemap", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.ChartOfAccounts.ChartOfAccounts { FileID = fileId }, Visible = true };
			settings.CustomFields = new Item { Name = "CustomFields", DisplayName = Strings.CustomFields, Icon = "fa-pen-field", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.CustomFields.CustomFields { FileID = fileId }, Visible = true };
			// Shown when any one of seven tabs is visible. For example, with SalesInvoices hidden
			// but PurchaseOrders visible, it is still shown.
			settings.NonInventoryItems = new Item { Name = "NonInventoryItems", DisplayName = Strings.NonInventoryItems, Icon = "fa-th", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.NonInventoryItems.NonInventoryItems { FileID = fileId }, Visible = tabs.SalesInvoices.Visible || tabs.BankAndCashAccounts.Visible || tabs.SalesOrders.Visible || tabs.SalesQuotes.Visible || tabs.PurchaseInvoices.Visible || tabs.PurchaseOrders.Visible || tabs.DeliveryNotes.Visible };
			settings.BusinessLogo = new Item { Name = "BusinessLogo", DisplayName = Strings.BusinessLogo, Icon = "fa-image", HttpHandler = new BusinessLogoForm { FileID = fileId }, Visible = true };
			settings.TaxCodes = new Item { Name = "TaxCodes", DisplayName = Strings.TaxCodes, Icon = "fa-percent", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.TaxCodes.TaxCodes { FileID = fileId }, Visible = true };
			settings.CapitalSubaccounts = new Item { Name = "CapitalSubaccounts", DisplayName = Strings.CapitalSubaccounts, Icon = "fa-list", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.CapitalSubaccounts.CapitalSubaccounts { FileID = fileId }, Visible = tabs.CapitalAccounts.Visible };
			settings.Divisions = new Item { Name = "Divisions", DisplayName = Strings.Divisions, Icon = "fa-chart-pie", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.Divisions.Divisions { FileID = fileId }, Visible = true };
			settings.ExchangeRates = new Item { Name = "ExchangeRates", DisplayName = Strings.ExchangeRates, Icon = "fa-money-bill-transfer", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.ExchangeRates.ExchangeRates { FileID = fileId }, Visible = currenciesCount > 0 };
			settings.BaseCurrency = new Item { Name = "BaseCurrency", DisplayName = Strings.BaseCurrency, Icon = "fa-money-bill-alt", HttpHandler = new BaseCurrencyForm { FileID = fileId, Key = Manager.Model.Object.GetGuidByType(typeof(Manager.Model.BaseCurrency)) }, Visible = true };
			settings.ExpenseClaimPayers = new Item { Name = "ExpenseClaimPayers", DisplayName = Strings.ExpenseClaimPayers, Icon = "fa-user-tie", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.ExpenseClaimPayers.ExpenseClaimsPayers { FileID = fileId }, Visible = tabs.ExpenseClaims.Visible };
			settings.PayslipItems = new Item { Name = "PayslipItems", DisplayName = Strings.PayslipItems, Icon = "fa-tasks-alt", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.PayslipItems.PayslipItems { FileID = fileId }, Visible = tabs.Payslips.Visible };
			// Payslips count here too, so a business whose only visible tab among these is
			// Payslips still sees email templates.
			settings.EmailTemplates = new Item { Name = "EmailTemplates", DisplayName = Strings.EmailTemplates, Icon = "fa-stamp", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.EmailTemplates.EmailTemplates { FileID = fileId }, Visible = tabs.SalesInvoices.Visible || tabs.SalesQuotes.Visible || tabs.DeliveryNotes.Visible || tabs.PurchaseInvoices.Visible || tabs.PurchaseOrders.Visible || tabs.Payslips.Visible };
			settings.RecurringSalesInvoices = new Item { Name = "RecurringSalesInvoices", DisplayName = Strings.RecurringSalesInvoices, Icon = "fa-repeat", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.RecurringSalesInvoices.RecurringSalesInvoices { FileID = fileId }, Visible = tabs.SalesInvoices.Visible };
			settings.RecurringPurchaseInvoices = new Item { Name = "RecurringPurchaseInvoices", DisplayName = Strings.RecurringPurchaseInvoices, Icon = "fa-repeat", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.RecurringPurchaseInvoices.RecurringPurchaseInvoices { FileID = fileId }, Visible = tabs.PurchaseInvoices.Visible };
			settings.RecurringJournalEntries = new Item { Name = "RecurringJournalEntries", DisplayName = Strings.RecurringJournalEntries, Icon = "fa-repeat", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.RecurringJournalEntries.RecurringJournalEntries { FileID = fileId }, Visible = true };
			settings.LockDate = new Item { Name = "LockDate", DisplayName = Strings.LockDate, Icon = "fa-lock-alt", HttpHandler = new LockDateForm { FileID = fileId, Key = Manager.Model.Object.GetGuidByType(typeof(Manager.Model.LockDate)) }, Visible = true };
			settings.InventoryKits = new Item { Name = "InventoryKits", DisplayName = Strings.InventoryKits, Icon = "fa-box-full", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.InventoryKits.InventoryKits { FileID = fileId }, Visible = tabs.InventoryItems.Visible };
			settings.RecurringPayslips = new Item { Name = "RecurringPayslips", DisplayName = Strings.RecurringPayslips, Icon = "fa-repeat", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.RecurringPayslips.RecurringPayslips { FileID = fileId }, Visible = tabs.Payslips.Visible };
			settings.Themes = new Item { Name = "Themes", DisplayName = Strings.Themes, Icon = "fa-paint-roller", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.Themes.Themes { FileID = fileId }, Visible = true };
			settings.InventoryLocations = new Item { Name = "InventoryLocations", DisplayName = Strings.InventoryLocations, Icon = "fa-warehouse-alt", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.InventoryLocations.InventoryLocations { FileID = fileId }, Visible = tabs.InventoryItems.Visible };
			settings.FormDefaults = new Item { Name = "FormDefaults", DisplayName = Strings.FormDefaults, Icon = "fa-solid fa-wand-magic-sparkles", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.FormDefaults.FormDefaults { FileID = fileId }, Visible = true };
			settings.ForeignCurrencies = new Item { Name = "ForeignCurrencies", DisplayName = Strings.ForeignCurrencies, Icon = "fa-money-bills", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.ForeignCurrencies.ForeignCurrencies { FileID = fileId }, Visible = true };
			// Shown when any one of nine tabs is visible, and hidden only when all nine are
			// hidden.
			settings.ControlAccounts = new Item { Name = "ControlAccounts", DisplayName = Strings.ControlAccounts, Icon = "fa-object-group", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.ControlAccounts.ControlAccounts() { FileID = fileId }, Visible=tabs.BankAndCashAccounts.Visible || tabs.CapitalAccounts.Visible || tabs.Customers.Visible || tabs.Suppliers.Visible || tabs.Employees.Visible || tabs.FixedAssets.Visible || tabs.IntangibleAssets.Visible || tabs.InventoryItems.Visible || tabs.SpecialAccounts.Visible };
			settings.DateAndNumberFormat = new Item { Name = "DateAndNumberFormat", DisplayName = Strings.DateAndNumberFormat, Icon = "fa-calendar-alt", HttpHandler = new DateAndNumberFormatForm { FileID = fileId, Key = Manager.Model.Object.GetGuidByType(typeof(Manager.Model.DateAndNumberFormat)) }, Visible = true };
			// Hidden in the desktop edition whatever the tabs are. In other editions it is still
			// hidden further down for users without full access.
			settings.UserPermissions = new Item { Name = "UserPermissions", DisplayName = Strings.UserPermissions, Icon = "fa-user-lock", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.UserPermissions.UserPermissions { FileID = fileId }, Visible = !Edition.IsDesktop };
			settings.ReceiptRules = new Item { Name = "ReceiptRules", DisplayName = Strings.ReceiptRules, Icon = "fa-ruler-triangle", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.BankRules.Receipts.ReceiptRules { FileID = fileId }, Visible = tabs.Receipts.Visible };
			settings.PaymentRules = new Item { Name = "PaymentRules", DisplayName = Strings.PaymentRules, Icon = "fa-ruler-triangle", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.BankRules.Payments.PaymentRules { FileID = fileId }, Visible = tabs.Payments.Visible };
			settings.CustomerPortals = new Item { Name = "CustomerPortals", DisplayName = Strings.CustomerPortals, Icon = "fa-street-view", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.CustomerPortals.CustomerPortals { FileID = fileId }, Visible = tabs.Customers.Visible };
			settings.CashFlowStatementGroups = new Item { Name = "CashFlowStatementGroups", DisplayName = Strings.CashFlowStatementGroups, Icon = "fa-list", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.CashFlowStatementGroups.CashFlowStatementGroups { FileID = fileId }, Visible = tabs.BankAndCashAccounts.Visible };
			settings.LegacyFeatures = new Item { Name = "LegacyFeatures", DisplayName = "Legacy Features", Icon="fa-shoe-prints", HttpHandler = new LegacyFeaturesForm { FileID = fileId, Key = Manager.Model.Object.GetGuidByType(typeof(Manager.Model.LegacyFeatures)) }, Visible = true };
			settings.Forecasts = new Item { Name = "Forecasts", DisplayName = Strings.Forecasts, Icon="fa-chart-line", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.Forecasts.Forecasts { FileID = fileId }, Visible = true };
			settings.Footers = new Item { Name = "Footers", DisplayName = Strings.Footers, Icon="fa-file-dashed-line", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.Footers.Footers { FileID = fileId }, Visible = true };
			// These three share hasNoCountry, so setting a country on the business hides all three
			// together.
			settings.ReportTransformations = new Item { Name = "ReportTransformations", DisplayName = Strings.ReportTransformations, Icon="fa-game-board", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.ReportTransformations.ReportTransformations { FileID = fileId }, Visible = hasNoCountry };
			settings.Extensions = new Item { Name = "Extensions", DisplayName = Strings.Extensions, Icon="fa-puzzle-piece", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.Extensions.Extensions { FileID = fileId }, Visible = hasNoCountry };
			settings.ReportingCategories = new Item { Name = "ReportingCategories", DisplayName = Strings.ReportingCategories, Icon="fa-layer-group", HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.Settings.ReportingCategories.ReportingCategories { FileID = fileId }, Visible = hasNoCountry };			

			// When false, the tab-based visibility above is returned unchanged, whoever the user
			// is.
			if (applyUserPermissions)
			{
				httpHandler.GetCurrentUser();
				// Permissions are looked up with the raw file bytes, not with the decoded Guid.
				var permissions = httpHandler.GetCurrentUserPermissions(file);
				// Full-access users keep every visibility computed above, including
				// UserPermissions.
				if (!permissions.FullAccess)
				{
					// An item's earlier visibility is replaced, not combined. A permitted item
					// becomes visible even if its tab rule hid it (for example, ExchangeRates with
					// zero foreign currencies), and an item without permission is hidden. An item
					// left out of GetAll would keep its tab-based value.
					foreach (var item in settings.GetAll())
					{
						// A null Settings map grants nothing, so every item ends up hidden.
						if (permissions.Settings != null)
						{
							// A key whose value is null counts as no permission. Any non-null
							// value, whatever it holds, makes the item visible.
							if (permissions.Settings.ContainsKey(item.Name) && permissions.Settings[item.Name].HasValue)
							{
								item.Visible = true;
								continue;
							}
						}

						// Reached when Settings is null, the key is missing, or the key's value is
						// null.
						item.Visible = false;
					}

					//The Manage User Permissions is only visible for the user with Full Access Permissions
					settings.UserPermissions.Visible = false;
				}
			}

			// The items changed in the loop are the same objects held in the collection's fields,
			// so the caller sees the filtered visibility.
			return settings;
		}

		/// <summary>The settings of the business the page names by key (the older pages).</summary>
		public static Collection GetSettings(this HttpHandler httpHandler, bool applyUserPermissions) =>
			GetSettings(httpHandler, applyUserPermissions, httpHandler.FileID ?? Guid.Empty);

		/// <summary>
		/// Formats the Guid as 32 lowercase hex digits without hyphens and encodes them as UTF-8.
		/// The resulting 32 bytes go to BusinessTemplate.ToKey and to the permission lookup.
		/// </summary>
		public static Collection GetSettings(this HttpHandler httpHandler, bool applyUserPermissions, Guid fileId) =>
			GetSettings(httpHandler, applyUserPermissions, System.Text.Encoding.UTF8.GetBytes(fileId.ToString("N")));

		/// <summary>
		/// Holds one Item per settings page in a named field. Callers can reach a page directly or
		/// go through all of them with GetAll.
		/// </summary>
		public sealed class Collection
		{
			public Item BusinessDetails;
			public Item EmailSettings;
			public Item ChartOfAccounts;
			public Item BusinessLogo;
			public Item TaxCodes;
			public Item CapitalSubaccounts;
			public Item Divisions;
			public Item CustomFields;
			public Item ExchangeRates;
			public Item BaseCurrency;
			public Item ExpenseClaimPayers;
			public Item PayslipItems;
			public Item EmailTemplates;
			public Item RecurringSalesInvoices;
			public Item RecurringPurchaseInvoices;
			public Item LockDate;
			public Item InventoryKits;
			public Item RecurringPayslips;
			public Item NonInventoryItems;
			public Item Themes;
			public Item InventoryLocations;
			public Item FormDefaults;
			public Item RecurringJournalEntries;
			public Item ForeignCurrencies;
			public Item ControlAccounts;
			public Item DateAndNumberFormat;
			public Item UserPermissions;
			public Item ReceiptRules;
			public Item PaymentRules;
			public Item CustomerPortals;
			public Item CashFlowStatementGroups;
			public Item ReportTransformations;
			public Item Extensions;
			public Item ReportingCategories;
			public Item LegacyFeatures;
			public Item Forecasts;
			public Item Footers;

			/// <summary>
			/// Returns a new array on each call that holds the same Item references, so setting
			/// Visible on an element changes the field's item. This order, not the field order, is
			/// the iteration order: CustomFields and NonInventoryItems come fourth and fifth. A
			/// field added to the class must also be added here, or the permission loop skips it.
			/// </summary>
			public Item[] GetAll()
			{
				return new Item[]
				{
					this.BusinessDetails,
					this.EmailSettings,
					this.ChartOfAccounts,
					this.CustomFields,
					this.NonInventoryItems,
					this.BusinessLogo,
					this.TaxCodes,
					this.CapitalSubaccounts,
					this.Divisions,
					this.ExchangeRates,
					this.BaseCurrency,
					this.ExpenseClaimPayers,
					this.PayslipItems,
					this.EmailTemplates,
					this.RecurringSalesInvoices,
					this.RecurringPurchaseInvoices,
					this.LockDate,
					this.InventoryKits,
					this.RecurringPayslips,
					this.Themes,
					this.InventoryLocations,
					this.FormDefaults,
					this.RecurringJournalEntries,
					this.ForeignCurrencies,
					this.ControlAccounts,
					this.DateAndNumberFormat,
					this.UserPermissions,
					this.ReceiptRules,
					this.PaymentRules,
					this.CustomerPortals,
					this.CashFlowStatementGroups,
					this.ReportTransformations,
					Extensions,
					ReportingCategories,
					LegacyFeatures,
					Forecasts,
					Footers
				};
			}
		}

		/// <summary>
		/// One settings page entry, made of plain public fields with no checks, filled in by
		/// GetSettings.
		/// </summary>
		public sealed class Item
		{
			/// <summary>
			/// Localized text from Strings, except for LegacyFeatures, which gets a fixed English
			/// literal.
			/// </summary>
			public string DisplayName;
			/// <summary>
			/// Must match a Collection field name and the key used in the user's Settings
			/// permissions.
			/// </summary>
			public string Name;
			/// <summary>
			/// One or more space-separated CSS class names. FormDefaults supplies two.
			/// </summary>
			public string Icon;
			/// <summary>
			/// Handler of the page this entry opens, already bound to the business through FileID.
			/// </summary>
			public HttpHandler HttpHandler;
			/// <summary>
			/// Starts from the tab rules and may be overwritten by the permission loop.
			/// </summary>
			public bool Visible;
		}
	}
}
