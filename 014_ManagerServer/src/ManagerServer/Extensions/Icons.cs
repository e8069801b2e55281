using System.Collections.Generic;

namespace ManagerServer.Extensions
{
    /// <summary>The Font Awesome icon each section of the settings index shows (by its namespace's name).</summary>
    internal static class Icons
    {
        static readonly Dictionary<string, string> icons = new Dictionary<string, string>
        {
            ["BankRules"] = "fa-ruler-triangle", ["BaseCurrency"] = "fa-money-bill-alt", ["BusinessDetails"] = "fa-info-square",
            ["CapitalAccounts"] = "fa-users", ["CapitalSubaccounts"] = "fa-list", ["CashFlowStatementGroups"] = "fa-list",
            ["ChartOfAccounts"] = "fa-sitemap", ["ControlAccounts"] = "fa-object-group", ["CustomFields"] = "fa-pen-field",
            ["CustomerPortals"] = "fa-street-view", ["DateAndNumberFormat"] = "fa-calendar-alt", ["Divisions"] = "fa-chart-pie",
            ["EmailSettings"] = "fa-at", ["EmailTemplates"] = "fa-stamp", ["ExchangeRates"] = "fa-money-bill-transfer",
            ["ExpenseClaimPayers"] = "fa-user-tie", ["Extensions"] = "fa-puzzle-piece", ["Footers"] = "fa-file-dashed-line",
            ["Forecasts"] = "fa-chart-line", ["ForeignCurrencies"] = "fa-money-bills", ["FormDefaults"] = "fa-wand-magic-sparkles",
            ["InventoryKits"] = "fa-box-full", ["InventoryLocations"] = "fa-warehouse-alt", ["LegacyFeatures"] = "fa-shoe-prints",
            ["LockDate"] = "fa-lock-alt", ["Logo"] = "fa-image", ["NonInventoryItems"] = "fa-th", ["PayslipItems"] = "fa-tasks-alt",
            ["RecurringJournalEntries"] = "fa-repeat", ["RecurringPayslips"] = "fa-repeat", ["RecurringPurchaseInvoices"] = "fa-repeat",
            ["RecurringSalesInvoices"] = "fa-repeat", ["ReportTransformations"] = "fa-game-board", ["ReportingCategories"] = "fa-layer-group",
            ["SalesInvoiceItems"] = "fa-list", ["StartDate"] = "fa-calendar", ["TaxCodes"] = "fa-percent", ["Themes"] = "fa-paint-roller",
            ["TrackingCodes"] = "fa-tags", ["UserPermissions"] = "fa-user-lock",
        };

        internal static string GetIcon(string name) => icons.TryGetValue(name, out var icon) ? icon : "fa-cog";
    }
}
