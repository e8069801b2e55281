/*
 * Builds a block of JavaScript that defines a Knockout view model for an object's type, fills it
 * with that object's current values, and writes it straight to the HTTP response.
 * WriteKnockoutViewModelWithData first reads every record of the current file and builds
 * Guid-keyed lookups: display text, currency code, account type, the account names that invoice
 * items post to, and a "helper" key naming the chart-of-accounts group each account-like record
 * belongs to. ToKnockoutViewModel emits the constructor, recursing into array element types.
 * LoadObjectValues walks public instance fields by reflection, emitting one observable call per
 * field and recursing into arrays with the same lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Manager.Query;
using Manager.Model;
using ManagerServer.Globalization;
using Manager;
using Manager.Model.Master;
using BaseCurrency = Manager.Query.BaseCurrency;

namespace ManagerServer.Extensions
{
    public static class KnockoutJs
    {
        /// <summary>
        /// Shared by every request and never cleared, so it holds one entry per distinct type ever
        /// rendered.
        /// </summary>
        static Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
        /// <summary>
        /// Field arrays are cached per type because reflection runs once per field for every object
        /// and line rendered. The lock covers the check, the add and the read, since the dictionary
        /// is shared across requests.
        /// </summary>
        static FieldInfo[] GetFields(Type t)
        {
            lock (cache)
            {
                if (!cache.ContainsKey(t))
                    cache.Add(t, t.GetFields(BindingFlags.Instance | BindingFlags.Public).ToArray());
                return cache[t];
            }
        }
        /// <summary>
        /// The object must not be null, since its runtime type drives the whole script. Every
        /// lookup is filled with Dictionary.Add, which throws ArgumentException on a duplicate key,
        /// so a key must appear under only one record type per lookup or the page fails to render.
        /// </summary>
        public static void WriteKnockoutViewModelWithData(this HttpHandler httpHandler, object o)
        {
            Dictionary<Guid, string> dict = new Dictionary<Guid, string>();
            Guid fileid = httpHandler.FileID.HasValue ? httpHandler.FileID.GetValueOrDefault() : Guid.Empty;
            var currencies = new Dictionary<Guid, string>();
            // Nullable; when it has no value, accounts, customers, suppliers, employees and
            // capital accounts get no currency entry, while master and foreign currencies still
            // get their codes.
            var baseCurrencyKey = BaseCurrency.GetBaseCurrency(httpHandler.Objects, fileid);
            // Master currency key to code; indexed directly below, so a record's currency key is
            // expected to be a master currency (suppliers alone fall back to the base code).
            var currencyCodes = Manager.Model.Master.Currencies.All.ToDictionary(x => x.Key, x => x.Code);
            var salesInvoiceItemAccounts = new Dictionary<Guid, string>();
            var purchaseInvoiceItemAccounts = new Dictionary<Guid, string>();
            var types = new Dictionary<Guid, string>();
           
            var allQuery = httpHandler.Objects.Get(fileid);
            // Maps an account key to the id emitted as a transaction line's Helper. The six
            // built-in accounts are seeded to map to themselves, so a line posting straight to one
            // of them is grouped under that account.
            var helperKeys = new Dictionary<Guid, Guid>();
            helperKeys.Add(Manager.Model.ChartOfAccounts.BillableExpensesAssetAccount, Manager.Model.ChartOfAccounts.BillableExpensesAssetAccount);
            helperKeys.Add(Manager.Model.ChartOfAccounts.BillableTimeInvoiced, Manager.Model.ChartOfAccounts.BillableTimeInvoiced);
            helperKeys.Add(Manager.Model.ChartOfAccounts.TaxLiability, Manager.Model.ChartOfAccounts.TaxLiability);
            helperKeys.Add(Manager.Model.ChartOfAccounts.PayrollLiabilities, Manager.Model.ChartOfAccounts.PayrollLiabilities);
            helperKeys.Add(Manager.Model.ChartOfAccounts.WithholdingTax, Manager.Model.ChartOfAccounts.WithholdingTax);
            helperKeys.Add(Manager.Model.ChartOfAccounts.RetainedEarnings, Manager.Model.ChartOfAccounts.RetainedEarnings);

            var customers = httpHandler.Objects.Get(fileid).OfType<Customer>().ToDictionary(x => x.Key);
            var suppliers = httpHandler.Objects.Get(fileid).OfType<Supplier>().ToDictionary(x => x.Key);
            // Control accounts by key with their control type. The subaccount loops below use
            // this: a record points at its own control account only when that account's type
            // matches the record kind. Example: a customer whose ControlAccount has type
            // TradeDebtor maps to that account's key; if it had type TradeCreditor, or no entry
            // here, it maps to AccountsReceivable.
            var controls = httpHandler.Objects.Get(fileid).OfType<BalanceSheetAccount>().Where(x => x.ControlAccount && x.ControlAccountType.HasValue).ToDictionary(x => x.Key, x => x.ControlAccountType.Value);

            foreach (BalanceSheetAccount account in allQuery.OfType<BalanceSheetAccount>())
            {
                // A control account itself maps to Suspense, so a line posting directly to it is
                // grouped as suspense rather than under its own key.
                if (account.ControlAccount && account.ControlAccountType.HasValue)
                   helperKeys.Add(account.Key, ChartOfAccounts.Suspense);
                else
                   helperKeys.Add(account.Key, account.Key);
                dict.Add(account.Key, account.ToString());
            }
            foreach (ProfitAndLossStatementAccount account in allQuery.OfType<ProfitAndLossStatementAccount>())
            {
                helperKeys.Add(account.Key, account.Key);
                dict.Add(account.Key, account.ToString());
            }
            foreach (SpecialAccount account in allQuery.OfType<SpecialAccount>())
            {
                var helperKey = ChartOfAccounts.SpecialAccounts;
                if (account.ControlAccount.HasValue && controls.ContainsKey(account.ControlAccount.Value) && controls[account.ControlAccount.Value] == Manager.Model.Enums.ControlAccountType.SpecialAccount)
                    helperKey = account.ControlAccount.Value;
                
                helperKeys.Add(account.Key, helperKey);
                dict.Add(account.Key, account.Name);
                // The record's own currency if set, otherwise the business's base currency.
                if (baseCurrencyKey != null)
                    currencies.Add(account.Key, currencyCodes[account.Currency ?? baseCurrencyKey.Value]);
            }
            foreach (BankAccount account in allQuery.OfType<BankAccount>())
            {
                
                dict.Add(account.Key, account.Name);
                // Only bank accounts get a type, emitted later as the "type" property.
                types.Add(account.Key, "bank");
                if (baseCurrencyKey != null)
                    currencies.Add(account.Key, currencyCodes[account.Currency ?? baseCurrencyKey.Value]);
            }
            foreach (CashAccount account in allQuery.OfType<CashAccount>())
            {
                dict.Add(account.Key, account.Name);
                if (baseCurrencyKey != null)
                    currencies.Add(account.Key, currencyCodes[account.Currency ?? baseCurrencyKey.Value]);
            }
            foreach (Customer customer in allQuery.OfType<Customer>())
            {
                var helperKey = ChartOfAccounts.AccountsReceivable;
                if (customer.ControlAccount.HasValue && controls.ContainsKey(customer.ControlAccount.Value) && controls[customer.ControlAccount.Value] == Manager.Model.Enums.ControlAccountType.TradeDebtor)
                    helperKey = customer.ControlAccount.Value;
                helperKeys.Add(customer.Key, helperKey);
                var name = customer.Name;
                // A non-blank code is prefixed, e.g. Code "C001" and Name "Main" give "C001 Main".
                if (!string.IsNullOrWhiteSpace(customer.Code))
                    name = customer.Code + " " + customer.Name;
                dict.Add(customer.Key, name);
                if (baseCurrencyKey != null)
                    currencies.Add(customer.Key, currencyCodes[customer.Currency ?? baseCurrencyKey.Value]);

            }
            foreach (Supplier supplier in allQuery.OfType<Supplier>())
            {
                var helperKey = ChartOfAccounts.AccountsPayable;
                if (supplier.ControlAccount.HasValue && controls.ContainsKey(supplier.ControlAccount.Value) && controls[supplier.ControlAccount.Value] == Manager.Model.Enums.ControlAccountType.TradeCreditor)
                    helperKey = supplier.ControlAccount.Value;
                
                helperKeys.Add(supplier.Key, helperKey);
                var name = supplier.Name;
                if (!string.IsNullOrWhiteSpace(supplier.Code))
                    name = supplier.Code + " " + supplier.Name;
                dict.Add(supplier.Key, name);
                if (baseCurrencyKey != null)
                {
                    // Unlike the other loops, a supplier currency missing from the master list
                    // falls back to the base currency's code instead of throwing.
                    if (currencyCodes.ContainsKey(supplier.Currency ?? baseCurrencyKey.Value))
                        currencies.Add(supplier.Key, currencyCodes[supplier.Currency ?? baseCurrencyKey.Value]);
                    else
                        currencies.Add(supplier.Key, currencyCodes[baseCurrencyKey.Value]);
                }
                

            }
            // Every employee maps to the employee clearing account.
            foreach (Employee customer in allQuery.OfType<Employee>())
            {
                helperKeys.Add(customer.Key, ChartOfAccounts.EmployeeClearingAccount);
                dict.Add(customer.Key, customer.Name);
                if (baseCurrencyKey != null)
                    currencies.Add(customer.Key, currencyCodes[customer.Currency ?? baseCurrencyKey.Value]);

            }
            // Only invoices whose customer is a record of this file get a label, localized
            // "Invoice" plus " #" and the reference.
            foreach (SalesInvoice account in allQuery.OfType<SalesInvoice>().Where(x => x.To.HasValue && customers.ContainsKey(x.To.Value)))
            {
                dict.Add(account.Key, Strings.Invoice + " #" + account.Reference);
            }
            foreach (PurchaseInvoice account in allQuery.OfType<PurchaseInvoice>().Where(x => x.From.HasValue && suppliers.ContainsKey(x.From.Value)))
            {
                dict.Add(account.Key, Strings.Invoice + " #" + account.Reference);
            }
            // Every master currency gets "code - name" text and its code, whether or not the
            // business uses it.
            foreach (var currency in Manager.Model.Master.Currencies.All)
            {
                dict.Add(currency.Key, currency.Code + " - " + currency.Name);
                currencies.Add(currency.Key, currency.Code);
            }
            // The business's own foreign currencies (an exchange rate's), under their own keys.
            foreach (ForeignCurrency currency in allQuery.OfType<ForeignCurrency>())
            {
                dict.Add(currency.Key, currency.ToString());
                currencies.Add(currency.Key, currency.Code);
            }
            // These item loops read account names from dict, so they must run after the account
            // loops. A sale or purchase item whose account is unset or has no name falls back to
            // the localized Suspense text.
            foreach (NonInventoryItem account in allQuery.OfType<NonInventoryItem>())
            {
                dict.Add(account.Key, account.ToString());
                if (account.IsSaleItem)
                {
                    if (account.SaleAccount.HasValue && dict.ContainsKey(account.SaleAccount.Value))
                        salesInvoiceItemAccounts.Add(account.Key, dict[account.SaleAccount.Value]);
                    else
                        salesInvoiceItemAccounts.Add(account.Key, Strings.Suspense);
                }
                if (account.IsPurchaseItem)
                {
                    if (account.PurchaseAccount.HasValue && dict.ContainsKey(account.PurchaseAccount.Value))
                        purchaseInvoiceItemAccounts.Add(account.Key, dict[account.PurchaseAccount.Value]);
                    else
                        purchaseInvoiceItemAccounts.Add(account.Key, Strings.Suspense);
                }
            }
            // Sale column: the income account's name, or the localized inventory sales text.
            // Purchase column: the name of the on-hand group chosen above, which is the matching
            // control account or the built-in InventoryOnHand key, or the localized text if dict
            // has no name for it.
            foreach (InventoryItem account in allQuery.OfType<InventoryItem>())
            {
                var helperKey = ChartOfAccounts.InventoryOnHand;
                if (account.ControlAccount.HasValue && controls.ContainsKey(account.ControlAccount.Value) && controls[account.ControlAccount.Value] == Manager.Model.Enums.ControlAccountType.InventoryOnHand)
                    helperKey = account.ControlAccount.Value;
               
                helperKeys.Add(account.Key, helperKey);
                string incomeAccount = Strings.InventorySales;
                if (dict.ContainsKey(account.GetIncomeAccount()))
                    incomeAccount = dict[account.GetIncomeAccount()];

                salesInvoiceItemAccounts.Add(account.Key, incomeAccount);
                string onHand = Strings.Inventory_on_hand;
                if (dict.ContainsKey(helperKey))
                    onHand = dict[helperKey];
                purchaseInvoiceItemAccounts.Add(account.Key, onHand);
                dict.Add(account.Key, account.ToString());
            }
            // Kits have a sale column only, always the localized inventory sales text.
            foreach (InventoryKit account in allQuery.OfType<InventoryKit>())
            {
                dict.Add(account.Key, account.ToString());
                salesInvoiceItemAccounts.Add(account.Key, Strings.InventorySales); 
            }
            foreach (FixedAsset account in allQuery.OfType<FixedAsset>())
            {
                var helperKey = ChartOfAccounts.FixedAssets;
                if (account.ControlAccount.HasValue && controls.ContainsKey(account.ControlAccount.Value) && controls[account.ControlAccount.Value] == Manager.Model.Enums.ControlAccountType.FixedAssets)
                    helperKey = account.ControlAccount.Value;
                
                helperKeys.Add(account.Key, helperKey);
                dict.Add(account.Key, account.Name);
            }
            foreach (IntangibleAsset account in allQuery.OfType<IntangibleAsset>())
            {
                var helperKey = ChartOfAccounts.IntangibleAssets;
                if (account.ControlAccount.HasValue && controls.ContainsKey(account.ControlAccount.Value) && controls[account.ControlAccount.Value] == Manager.Model.Enums.ControlAccountType.IntangibleAssets)
                    helperKey = account.ControlAccount.Value;
                helperKeys.Add(account.Key, helperKey);
                dict.Add(account.Key, account.Name);
            }
            foreach (CapitalSubaccount account in allQuery.OfType<CapitalSubaccount>())
            {
                dict.Add(account.Key, account.Name);
            }
            foreach (CapitalAccount account in allQuery.OfType<CapitalAccount>())
            {
                helperKeys.Add(account.Key, ChartOfAccounts.CapitalAccounts);
                dict.Add(account.Key, account.Name);
                // Capital accounts always carry the base currency's code.
                if (baseCurrencyKey != null)
                    currencies.Add(account.Key, currencyCodes[baseCurrencyKey.Value]);
            }
            foreach (ExpenseClaimsPayer account in allQuery.OfType<ExpenseClaimsPayer>())
            {
                helperKeys.Add(account.Key, ChartOfAccounts.ExpenseClaims);
                dict.Add(account.Key, account.Name);
            }
            foreach (TrackingCode account in allQuery.OfType<TrackingCode>())
            {
                dict.Add(account.Key, account.Name);
            }
            foreach (InventoryLocation account in allQuery.OfType<InventoryLocation>())
            {
                dict.Add(account.Key, account.Name);
            }
            foreach (PayslipEarningsItem account in allQuery.OfType<PayslipEarningsItem>())
            {
                dict.Add(account.Key, account.Name);
            }
            foreach (PayslipContributionItem account in allQuery.OfType<PayslipContributionItem>())
            {
                dict.Add(account.Key, account.Name);
            }
            foreach (PayslipDeductionItem account in allQuery.OfType<PayslipDeductionItem>())
            {
                dict.Add(account.Key, account.Name);
            }
            // The built-in freight item has no record, so its localized name is added by hand to
            // let lines referring to it show text.
            dict.Add(InBuiltInventoryItems.FreightIn, Strings.FreightIn);
            // Order: constructor definition, the instance, its values, then the flag cleared.
            // Subscriptions emitted by ToKnockoutViewModel return early while viewModelInit is
            // true, so loading values does not fire their handlers.
            string script = o.GetType().ToKnockoutViewModel();
            script += "var viewModelInit = true;";
            script += "var viewModel = new " + o.GetType().Name + "ViewModel();";
            script += LoadObjectValues(o, "viewModel", dict, currencies, types, salesInvoiceItemAccounts, purchaseInvoiceItemAccounts, helperKeys);
            script += "var viewModelInit = false;";
            httpHandler.Response.Write(script);
        }
        /// <summary>
        /// Returns statements that set each field on the view model reached by prefix, a JavaScript
        /// expression such as "viewModel" at the top or "viewModel.Lines()[2]" for the third
        /// element of an array field. Fields are matched by exact type; a field of any type not
        /// handled below emits nothing and its observable stays undefined.
        /// </summary>
        static string LoadObjectValues(this object o, string prefix, Dictionary<Guid, string> dict, Dictionary<Guid, string> currencies, Dictionary<Guid, string> types, Dictionary<Guid, string> salesInvoiceItemAccounts, Dictionary<Guid, string> purchaseInvoiceItemAccounts, Dictionary<Guid, Guid> helperKeys)
        {
            Type t = o.GetType();
            var script = "";
            // Helper gets the group id mapped from the line's account, or null when the account is
            // unset or unmapped.
            if (o is Manager.Model.TransactionLine)
            {
                Manager.Model.TransactionLine transactionLine = (Manager.Model.TransactionLine)o;
                if (transactionLine.Account.HasValue && helperKeys.ContainsKey(transactionLine.Account.Value))
                {
                    script += prefix + ".Helper({ id: '" + helperKeys[transactionLine.Account.Value].ToString() + "' });";
                }
                else
                {
                    script += prefix + ".Helper(null);";
                }
            }
            foreach (FieldInfo field in GetFields(t))
            {
                if (field.FieldType == typeof(string))
                {
                    // A null string is sent as an empty string.
                    string value = field.GetValue(o) as string ?? "";
                    script += prefix + "." + field.Name + "(" + value.EncodeJsString() + ");";
                }
                else if (field.FieldType == typeof(Guid) || field.FieldType == typeof(Guid?))
                {
                    // An empty key emits nothing, leaving the observable undefined.
                    Guid? guid = (field.GetValue(o) as Guid?) ?? null;
                    if (guid.HasValue)
                    {
                        string id = guid.Value.ToString();
                        string text = dict.ContainsKey(guid.Value) ? dict[guid.Value] : "#####";
                        string currency = currencies.ContainsKey(guid.Value) ? currencies[guid.Value] : null;
                        string type = types.ContainsKey(guid.Value) ? types[guid.Value] : null;
                        string salesItemAccount = salesInvoiceItemAccounts.ContainsKey(guid.Value) ? salesInvoiceItemAccounts[guid.Value] : null;
                        string purchaseItemAccount = purchaseInvoiceItemAccounts.ContainsKey(guid.Value) ? purchaseInvoiceItemAccounts[guid.Value] : null;
                        if (dict.ContainsKey(guid.Value) && currencies.ContainsKey(guid.Value))
                            script += prefix + "." + field.Name + "({ id: \"" + guid.Value.ToString() + "\", text: " + dict[guid.Value].EncodeJsString() + ", currency: " + currencies[guid.Value].EncodeJsString() + " });";
                        else if (dict.ContainsKey(guid.Value))
                            script += prefix + "." + field.Name + "({ id: \"" + guid.Value.ToString() + "\", text: " + dict[guid.Value].EncodeJsString() + "});";
                        else
                            script += prefix + "." + field.Name + "({ id: \"" + guid.Value.ToString() + "\", text: \"#####\"});";

                        // Builds { id, text } plus currency, type, SaleItemAccount and
                        // PurchaseItemAccount, each only when its lookup gives a non-blank value;
                        // a key unknown to dict gets text "#####". Example: a bank account key
                        // yields its name, its currency code and type "bank".
                        script += prefix + "." + field.Name + "({ id: \"" + id + "\", text: " + text.EncodeJsString();
                        if (!string.IsNullOrWhiteSpace(currency))
                            script += ", currency: " + currency.EncodeJsString();
                        if (!string.IsNullOrWhiteSpace(type))
                            script += ", type: " + type.EncodeJsString();
                        if (!string.IsNullOrWhiteSpace(salesItemAccount))
                            script += ", SaleItemAccount: " + salesItemAccount.EncodeJsString();
                        if (!string.IsNullOrWhiteSpace(purchaseItemAccount))
                            script += ", PurchaseItemAccount: " + purchaseItemAccount.EncodeJsString();
                        script += "});";
                    }
                }
                else if (field.FieldType == typeof(DateTime) || field.FieldType == typeof(DateTime?))
                {
                    DateTime? dateTime = (field.GetValue(o) as DateTime?) ?? null;
                    if (dateTime.HasValue)
                        script += prefix + "." + field.Name + "(\"" + dateTime.Value.ToString("yyyy-MM-dd") + "\");";
                }
                else if (field.FieldType == typeof(Dictionary<Guid, string>))
                {
                    Dictionary<Guid, string> dictionary = (field.GetValue(o) as Dictionary<Guid, string>);
                    if (dictionary != null)
                        foreach (var kvp in dictionary)
                            script += prefix + "." + field.Name + ".set('" + kvp.Key.ToString("N") + "'," + kvp.Value.EncodeJsString() + ");";
                }
                else if (field.FieldType == typeof(int) || field.FieldType == typeof(int?))
                {
                    // Integers, like longs and decimals, are passed as quoted strings.
                    int? integer = (field.GetValue(o) as int?) ?? null;
                    if (integer.HasValue)
                        script += prefix + "." + field.Name + "(\"" + integer.ToString() + "\");";
                }
                else if (field.FieldType == typeof(long) || field.FieldType == typeof(long?))
                {
                    long? integer = (field.GetValue(o) as long?) ?? null;
                    if (integer.HasValue)
                        script += prefix + "." + field.Name + "(\"" + integer.ToString() + "\");";
                }
                else if (field.FieldType == typeof(Decimal) || field.FieldType == typeof(Decimal?))
                {
                    Decimal? dec = (field.GetValue(o) as Decimal?) ?? null;
                    // With all the decimals it holds, two at least (a form saved unchanged keeps it), and no group separators,
                    // which the lines' totals (parseFloat) would stop at.
                    if (dec.HasValue)
                        script += prefix + "." + field.Name + "(\"" + dec.Value.ToString("0.00##########################") + "\");";
                }
                else if (field.FieldType == typeof(bool) || field.FieldType == typeof(bool?))
                {
                    bool? b = (field.GetValue(o) as bool?) ?? null;
                    if (b.HasValue)
                        script += prefix + "." + field.Name + "(" + (b.Value ? "true" : "false") + ");";
                }
                else if (field.FieldType.IsEnum || field.FieldType.IsNullableEnum())
                {
                    // The enum's member name from ToString, or an empty string when a nullable
                    // enum is null; the text is not escaped.
                    string value = (field.GetValue(o) ?? "").ToString();
                    script += prefix + "." + field.Name + "(\"" + value + "\");";
                }
                else if (field.FieldType.IsArray)
                {
                    Array arr = field.GetValue(o) as Array;
                    if (arr != null)
                    {
                        Type elemType = field.FieldType.GetElementType();
                        
                        for (int i = 0; i < arr.Length; i++)
                        {
                            // Pushes a fresh element view model through the generated Add
                            // function, then fills it at index i. A null element is replaced by a
                            // default instance, which needs a parameterless constructor, so it
                            // emits that type's defaults.
                            script += prefix + ".Add" + field.Name + "();";
                            object element = arr.GetValue(i) ?? Activator.CreateInstance(elemType);
                            script += element.LoadObjectValues(prefix + "." + field.Name + "()[" + i + "]", dict, currencies, types, salesInvoiceItemAccounts, purchaseInvoiceItemAccounts, helperKeys);
                        }
                    }
                }
            }
            return script;
        }

        /// <summary>
        /// Emits "function &lt;TypeName&gt;ViewModel() { ... }". Each array element type's
        /// constructor is declared inside its parent's function, so it is reachable only there,
        /// through the Add functions that close over it. Example: a field Lines of type Line[]
        /// yields an observable array, a nested LineViewModel, and AddLines, Add5Lines, Add10Lines,
        /// Add20Lines and RemoveLines.
        /// </summary>
        public static string ToKnockoutViewModel(this Type t)
        {
            string script = "function " + t.Name + "ViewModel() {";
            script += " var self = this;";
            // Matches the exact type only; LoadObjectValues sets Helper on this type and on any
            // subtype.
            if (t == typeof(Manager.Model.TransactionLine))
            {
                script += " self.Helper = ko.observable();";
            }

            foreach (FieldInfo field in GetFields(t))
            {
                // Dictionaries become observable dictionaries and arrays observable arrays; every
                // other field, including types LoadObjectValues skips, becomes a plain observable.
                if (field.FieldType == typeof(Dictionary<Guid, string>))
                {
                    script += " self." + field.Name + " = ko.observableDictionary();";
                }
                else if (field.FieldType.IsArray)
                {
                    script += " self." + field.Name + " = ko.observableArray();";
                    Type elType = field.FieldType.GetElementType();
                    script += " " + elType.ToKnockoutViewModel();

                    script += " self.Add" + field.Name + " = function() { self." + field.Name + ".push(new " + elType.Name + "ViewModel()); };";
                    script += " self.Add5" + field.Name + " = function() { for (var i = 0; i < 5; i++) self." + field.Name + ".push(new " + elType.Name + "ViewModel()); };";
                    script += " self.Add10" + field.Name + " = function() { for (var i = 0; i < 10; i++) self." + field.Name + ".push(new " + elType.Name + "ViewModel()); };";
                    script += " self.Add20" + field.Name + " = function() { for (var i = 0; i < 20; i++) self." + field.Name + ".push(new " + elType.Name + "ViewModel()); };";
                    script += " self.Remove" + field.Name + " = function(line) { self." + field.Name + ".remove(line); };";
                }
                else
                {
                    script += " self." + field.Name + " = ko.observable();";
                }
            }

            // Target and Function are inserted verbatim as JavaScript. They come after all fields,
            // so the target observable already exists when subscribed.
            foreach (Manager.Model.Attributes.SubscriptionAttribute attr in t.GetCustomAttributes(true).Where(x => x is Manager.Model.Attributes.SubscriptionAttribute))
            {
                script += " self." + attr.Target + ".subscribe(function(data) { if (viewModelInit) return; " + attr.Function + " });";
            }
            // Sorted by Index so a computed can read ones with a lower Index, since each is
            // created and first evaluated in this order, after all fields and subscriptions.
            foreach (Manager.Model.Attributes.ComputedObservableAttribute attr in t.GetCustomAttributes(true).Where(x => x is Manager.Model.Attributes.ComputedObservableAttribute).Select(x => (Manager.Model.Attributes.ComputedObservableAttribute)x).OrderBy(x => x.Index))
            {
                script += " self." + attr.Name + " = ko.computed(function() { " + attr.Function + " });";
            }

            script += " }";
            return script;
        }
        
    }
}
