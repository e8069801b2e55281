/*
 * Exposes grid rendering as an extension method on HtmlResource. DisplayLines creates a new
 * GridRendered over the same resource on every call, keeps no state, and passes its options
 * straight through to Render.
 */
namespace ManagerServer.Helpers.Forms
{
using System;
using ManagerServer.HttpHandlers;

	static class HtmlResourceExtension
    {
		/// <summary>
		/// Every option defaults to off or null, so callers name only the few flags they need.
		/// </summary>
		internal static void DisplayLines(this HtmlResource htmlResource, string propertyName = null, Guid? fileId = null, bool debitsCreditsColumn = false, bool unitPriceColumn = false, bool salesInvoiceItemColumn = false, bool taxLiabilityAccount = false, bool accountsReceivableAccount = false, bool accountsPayableAccount = false, bool retainedEarningsAccount = false, bool expenseCategoryFirst = false, bool amountColumn = false, bool purchaseInvoiceItemsColumn = false, bool discountColumn = false, bool inventoryOnHandAccount = false, bool accountColumn = false, bool qtyColumn = false, bool fixedAssets = false, bool capitalAccounts = false, bool workInProgressIncome = false, bool gainLossOnDisposal = false, bool employeeClearingAccount = false, bool payrollLiabilities = false, bool expenseClaims = false, bool billableExpenses = false, bool billableExpensesWithoutSubaccount = false, string currencyExpression = null, bool intangibleAssets = false, bool withholdingTax = false, bool freightIn = false, bool trackingCodes = false, Guid? customFields = null)
        {
            // Arguments are positional, so their order must match Render's parameter list exactly.
            // The two literal false values fill slots that DisplayLines has no parameter for, so
            // callers cannot turn them on.
            new GridRendered(htmlResource).Render(propertyName,
                fileId,
                debitsCreditsColumn,
                unitPriceColumn,
                salesInvoiceItemColumn,
                taxLiabilityAccount,
                accountsReceivableAccount,
                accountsPayableAccount,
                retainedEarningsAccount,
                expenseCategoryFirst,
                amountColumn,
                purchaseInvoiceItemsColumn,
                discountColumn,
                inventoryOnHandAccount,
                false,
                accountColumn,
                qtyColumn,
                fixedAssets,
                capitalAccounts,
                workInProgressIncome,
                false,
                gainLossOnDisposal,
                employeeClearingAccount,
                payrollLiabilities,
                expenseClaims,
                billableExpenses,
                billableExpensesWithoutSubaccount,
                currencyExpression,
                intangibleAssets,
                withholdingTax,
                freightIn,
                trackingCodes,
                customFields);
        }
	}
}
