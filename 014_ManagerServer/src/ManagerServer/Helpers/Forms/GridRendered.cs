namespace ManagerServer.Helpers.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Manager.Model;
    using ManagerServer.Globalization;
    using ManagerServer.HttpHandlers;
    using ManagerServer.HttpHandlers.Special;

    /// <summary>
    /// The lines grid of a knockout form: a table over the view model's lines array (foreach), one
    /// input a column the flags turn on, each bound to the line's field of the same name, with a
    /// link removing a line and a button adding one. The account picker lists the business's
    /// accounts and the built-in accounts the flags name. Flags for accounts or columns the model's
    /// lines and ledger do not hold (debits and credits, billable time, freight in, custom fields)
    /// are accepted and show nothing.
    /// </summary>
    internal sealed class GridRendered
    {
        readonly HtmlResource h;

        public GridRendered(HtmlResource htmlResource)
        {
            h = htmlResource;
        }

        public void Render(string propertyName, Guid? fileId, bool debitsCreditsColumn, bool unitPriceColumn, bool salesInvoiceItemColumn, bool taxLiabilityAccount, bool accountsReceivableAccount, bool accountsPayableAccount, bool retainedEarningsAccount, bool expenseCategoryFirst, bool amountColumn, bool purchaseInvoiceItemsColumn, bool discountColumn, bool inventoryOnHandAccount, bool notExposed1, bool accountColumn, bool qtyColumn, bool fixedAssets, bool capitalAccounts, bool workInProgressIncome, bool notExposed2, bool gainLossOnDisposal, bool employeeClearingAccount, bool payrollLiabilities, bool expenseClaims, bool billableExpenses, bool billableExpensesWithoutSubaccount, string currencyExpression, bool intangibleAssets, bool withholdingTax, bool freightIn, bool trackingCodes, Guid? customFields)
        {
            // A call that turns on no column (the bank receipt form's) gets what a receipt's line needs: its account (a customer's
            // too, with the invoice it settles) and amount.
            if (!(accountColumn || amountColumn || unitPriceColumn || qtyColumn || salesInvoiceItemColumn || purchaseInvoiceItemsColumn))
                accountColumn = amountColumn = accountsReceivableAccount = true;
            // The contacts, sub-accounts and assets a line may post to (their keys as its account), by the flags asking for them;
            // the investments where the quantity (their units) shows.
            var objects = h.Objects.Get(fileId.Value);
            Manager.Model.Object[] Active<T>(bool on, Func<T, bool> inactive) where T : Manager.Model.Object =>
                on ? objects.OfType<T>().Where(x => !inactive(x) && !x.IsFormDefault()).ToArray() : new Manager.Model.Object[0];
            var customers = Active<Customer>(accountsReceivableAccount, x => x.Inactive);
            var suppliers = Active<Supplier>(accountsPayableAccount, x => x.Inactive);
            var members = Active<CapitalAccount>(capitalAccounts, x => false);
            var subaccounts = new[] { (ChartOfAccounts.AccountsReceivable, Strings.Accounts_receivable, customers), (ChartOfAccounts.AccountsPayable, Strings.Accounts_payable, suppliers),
                (ChartOfAccounts.EmployeeClearingAccount, Strings.EmployeeClearingAccount, Active<Employee>(employeeClearingAccount, x => x.Inactive)),
                (ChartOfAccounts.ExpenseClaims, Strings.ExpenseClaims, Active<ExpenseClaimsPayer>(expenseClaims, x => false)),
                (ChartOfAccounts.CapitalAccounts, Strings.CapitalAccounts, members), (ChartOfAccounts.Investments, Strings.Investments, Active<Investment>(qtyColumn, x => false)),
                (ChartOfAccounts.FixedAssets, Strings.FixedAssets, Active<FixedAsset>(fixedAssets, x => x.IsDisposed)), (ChartOfAccounts.IntangibleAssets, Strings.IntangibleAssets, Active<IntangibleAsset>(intangibleAssets, x => false)) };
            // The columns in order: header and the cell writing the line's input.
            var columns = new List<(string Header, Action Cell)>();
            // Purchases pick from the purchase items; sales from the inventory items (the sales item autocomplete answers another shape).
            if (purchaseInvoiceItemsColumn)
                columns.Add((Strings.Item, () => Picker("Item", Strings.Item, new PurchaseInvoiceItemAutocomplete { FileID = fileId }.ToUrl())));
            else if (salesInvoiceItemColumn)
                columns.Add((Strings.Item, () => Picker("Item", Strings.Item, new InventoryItemAutocomplete { FileID = fileId }.ToUrl())));
            var description = (Strings.Description, (Action)(() => h.InputText(@class: "form-control input-sm", style: "width: 250px", dataBind: "value: Description")));
            if (!expenseCategoryFirst)
                columns.Add(description);
            if (accountColumn)
                columns.Add((Strings.Account, () => AccountPicker(fileId.Value, new[] { (taxLiabilityAccount, ChartOfAccounts.TaxLiability, Strings.TaxPayable), (retainedEarningsAccount, ChartOfAccounts.RetainedEarnings, Strings.Retained_earnings), (inventoryOnHandAccount, ChartOfAccounts.InventoryOnHand, Strings.Inventory_on_hand),
                    (payrollLiabilities, ChartOfAccounts.PayrollLiabilities, Strings.PayrollLiabilities), (withholdingTax, ChartOfAccounts.WithholdingTax, Strings.WithholdingTaxReceivable),
                    (gainLossOnDisposal, ChartOfAccounts.GainLossOnDisposal, Strings.GainLossOnDisposal), (billableExpenses, ChartOfAccounts.DisbursementsRecoverable, Strings.DisbursementsRecoverable) }, subaccounts)));
            // The invoice a customer's (a supplier's) line settles, among the line's contact's invoices.
            if (accountColumn && customers.Length + suppliers.Length > 0)
                columns.Add((Strings.Invoice, () =>
                {
                    foreach (var (contacts, autocomplete) in new[] { (customers, new SalesInvoiceAutocomplete { FileID = fileId }.ToUrl()), (suppliers, new PurchaseInvoiceAutocomplete { FileID = fileId }.ToUrl()) }.Where(x => x.Item1.Length > 0))
                        using (h.Span(dataBind: "visible: Account() != null && [" + string.Join(",", contacts.Select(x => "'" + x.Key + "'")) + "].indexOf(Account().id) >= 0"))
                            h.Select2WithAutocomplete("Invoice", "Account() == null ? '' : Account().id", "width: 200px", autocomplete, Strings.Invoice);
                }));
            // The customer a billable expense (a line to disbursements recoverable) is recharged to.
            if (accountColumn && billableExpenses)
                columns.Add((Strings.Customer, () =>
                {
                    using (h.Span(dataBind: "visible: Account() != null && Account().id == '" + ChartOfAccounts.DisbursementsRecoverable + "'"))
                        Picker("Customer", Strings.Customer, new CustomerAutocomplete { FileID = fileId }.ToUrl());
                }));
            // The capital sub-account a member's line posts under (the statement of changes in capital accounts shows a member's
            // movements by it).
            if (accountColumn && members.Length > 0)
                columns.Add((Strings.SubAccount, () =>
                {
                    using (h.Span(dataBind: "visible: Account() != null && [" + string.Join(",", members.Select(x => "'" + x.Key + "'")) + "].indexOf(Account().id) >= 0"))
                        Picker("MemberAccount", Strings.SubAccount, new MemberAccountAutocomplete { FileID = fileId }.ToUrl());
                }));
            if (expenseCategoryFirst)
                columns.Add(description);
            if (qtyColumn)
                columns.Add((Strings.Qty, () => Number("Qty", 60)));
            if (unitPriceColumn || amountColumn)
                columns.Add((qtyColumn && unitPriceColumn ? Strings.Unit_price : Strings.Amount, () => Number("Amount", 100)));
            if (discountColumn)
                columns.Add((Strings.Discount, () => Number("DiscountAmount", 80)));
            // The line's total: quantity (1 when none) times the amount, less the discount.
            const string lineTotal = "((Qty() == null || Qty() === '' ? 1 : parseFloat(Qty()) || 0) * (parseFloat(Amount()) || 0) - (parseFloat(DiscountAmount()) || 0))";
            if (amountColumn && (qtyColumn || discountColumn))
                columns.Add((Strings.Total, () => { using (h.Span(dataBind: "text: " + lineTotal + ".toFixed(2)")) { } }));
            // The lines' total stands under the last amount column.
            var totalAt = columns.Count - 1;
            if (trackingCodes)
                columns.Add((Strings.TrackingCode, () => Picker("TrackingCode", Strings.TrackingCode, new TrackingCodesAutocomplete { FileID = fileId }.ToUrl())));

            using (h.Table(@class: "table", style: "width: auto; margin-bottom: 5px"))
            {
                using (h.THead())
                using (h.Tr())
                {
                    foreach (var column in columns)
                        using (h.Th(style: "text-align: left"))
                            h.Write(column.Header);
                    using (h.Th()) { }
                }
                using (h.TBody(dataBind: "foreach: " + propertyName))
                using (h.Tr())
                {
                    foreach (var column in columns)
                        using (h.Td(style: "vertical-align: top"))
                            column.Cell();
                    // The last line is not removed: the form keeps one to fill in.
                    using (h.Td(style: "vertical-align: top"))
                    using (h.A("#", @class: "close", style: "float: none", dataBind: "click: $root.Remove" + propertyName + ", visible: $root." + propertyName + "().length > 1"))
                        h.Write("&times;");
                }
                if (amountColumn)
                    using (h.TFoot())
                    using (h.Tr(style: "font-weight: bold"))
                    {
                        using (h.Td(colspan: totalAt, style: "text-align: right"))
                            h.Write(Strings.Total);
                        var currency = currencyExpression == null ? "''" : "(function() { try { return " + currencyExpression + " || ''; } catch (e) { return ''; } })()";
                        using (h.Td(dataBind: "text: " + currency + " + ' ' + " + propertyName + "().reduce(function(sum, line) { return sum + (function(Qty, Amount, DiscountAmount) { return " + lineTotal + "; })(line.Qty, line.Amount, line.DiscountAmount); }, 0).toFixed(2)")) { }
                        using (h.Td(colspan: columns.Count - totalAt)) { }
                    }
            }
            using (h.Div(style: "margin-bottom: 15px"))
            using (h.Button(@class: "btn btn-default btn-xs", dataBind: "click: Add" + propertyName))
                h.Write("New line");
        }

        void Number(string field, int width) =>
            h.InputText(@class: "form-control input-sm", style: "width: " + width + "px; text-align: right", dataBind: "value: " + field);

        /// <summary>A reference chosen through an autocomplete (select2 over the JSON it answers).</summary>
        void Picker(string field, string placeholder, string autocomplete) =>
            h.InputHidden(dataBind: "select2data: " + field, attribs: new[] { Tuple.Create("placeholder", placeholder), Tuple.Create("width", "200px"), Tuple.Create("autocomplete", autocomplete) });

        /// <summary>The account: the business's balance sheet accounts (but control accounts) and profit and loss accounts, the
        /// built-in accounts turned on, and the sub-accounts offered (each named after its control account; a control account,
        /// accounts receivable, payable or capital, through them alone: a line posted to it bare stands in suspense).</summary>
        void AccountPicker(Guid fileId, (bool On, Guid Key, string Name)[] builtIn, (Guid Key, string Group, Manager.Model.Object[] Items)[] subaccounts)
        {
            var objects = h.Objects.Get(fileId);
            // A built-in account renamed on its control account form goes by its new name.
            var controls = Manager.Query.GeneralLedger.GeneralLedger.ControlAccounts(objects);
            string Renamed(Guid key, string name) => controls.TryGetValue(key, out var c) ? c.Name ?? name : name;
            var accounts = builtIn.Where(x => x.On).Select(x => (x.Key, Name: Renamed(x.Key, x.Name)))
                .Concat(subaccounts.SelectMany(g => g.Items.Select(x => (x.Key, Name: Renamed(g.Key, g.Group) + " — " + x))))
                .Concat(objects.OfType<BalanceSheetAccount>().Where(x => !x.ControlAccount).Select(x => (x.Key, x.Name)))
                .Concat(objects.OfType<ProfitAndLossStatementAccount>().Select(x => (x.Key, x.Name)))
                .OrderBy(x => x.Name);
            using (HttpFramework.Html.Select select = h.Select(dataBind: "select2data: Account", attributes: new[] { Tuple.Create("placeholder", Strings.Suspense), Tuple.Create("width", "200px") }))
            {
                select.Option();
                foreach (var (key, name) in accounts)
                    select.Option(key.ToString(), System.Net.WebUtility.HtmlEncode(name));
            }
        }
    }
}
