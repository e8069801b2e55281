/*
 * Declares one edit form for each kind of control account: bank, capital, cash, customers,
 * employees, fixed assets and their accumulated depreciation, intangible assets and their
 * accumulated amortization, inventory items, special accounts and suppliers. Every class is a
 * sealed, empty NakedVueForm subclass, so all field handling comes from the generic base and the
 * classes differ only in the model type they bind.
 */
namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.ControlAccounts
{
	sealed class ControlAccountForBankAccountsForm : NakedVueForm<ControlAccountForBankAccounts>
	{
	}

	sealed class ControlAccountForCapitalAccountsForm : NakedVueForm<ControlAccountForCapitalAccounts>
	{
	}

	sealed class ControlAccountForCashAccountsForm : NakedVueForm<ControlAccountForCashAccounts>
	{
	}

	sealed class ControlAccountForCustomersForm : NakedVueForm<ControlAccountForCustomers>
	{
	}

	sealed class ControlAccountForEmployeesForm : NakedVueForm<ControlAccountForEmployees>
	{
	}

	sealed class ControlAccountForFixedAssetsAccumulatedDepreciationForm : NakedVueForm<ControlAccountForFixedAssetsAccumulatedDepreciation>
	{
	}

	sealed class ControlAccountForFixedAssetsForm : NakedVueForm<ControlAccountForFixedAssets>
	{
	}

	sealed class ControlAccountForIntangibleAssetsAccumulatedAmortizationForm : NakedVueForm<ControlAccountForIntangibleAssetsAccumulatedAmortization>
	{
	}

	sealed class ControlAccountForIntangibleAssetsForm : NakedVueForm<ControlAccountForIntangibleAssets>
	{
	}

	sealed class ControlAccountForInventoryItemsForm : NakedVueForm<ControlAccountForInventoryItems>
	{
	}

	sealed class ControlAccountForSpecialAccountsForm : NakedVueForm<ControlAccountForSpecialAccounts>
	{
	}

	sealed class ControlAccountForSuppliersForm : NakedVueForm<ControlAccountForSuppliers>
	{
	}
}
