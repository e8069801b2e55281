/*
 * Builds a display table for a set of transaction lines: header columns, one row of cells per
 * line, and a list of totals beneath. The constructor stores the lines and document settings, and
 * falls back to the file's base currency when no currency is given. GetTable loads every object of
 * the file from the object store and groups them by runtime type into lookup dictionaries. It then
 * scans all lines to decide which optional columns appear, and only after that emits the rows, so
 * each row's cells follow the same conditions as the columns. Each row's amount comes from
 * GetAmount, rounded to the currency's decimal digits, and feeds a running sum and per-component
 * tax accumulators that become the subtotal, tax, rounding, total, withholding, fee, paid and
 * balance lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static ManagerServer.HttpHandlers.Businesses.Business.ViewData;

namespace ManagerServer.Extensions {
    /// <summary>
    /// Holds one document's lines and settings. GetTable can be called after construction, and it
    /// replaces a null Lines array and null entries in it, so the caller's array is changed.
    /// </summary>
    internal sealed class TransactionLines3 {
        /// <summary>
        /// May be null until GetTable replaces it with an empty array; null elements are also
        /// replaced with blank lines.
        /// </summary>
        private Manager.Model.TransactionLine[] Lines;
        /// <summary>
        /// When set and different from the computed total, GetTable adds an amount paid or credited
        /// line and a balance line showing this value.
        /// </summary>
        private decimal? AmountDue;
        /// <summary>
        /// Puts the date into the balance label, but only when AmountDue is also greater than zero.
        /// </summary>
        private DateTime? DueDate;
        /// <summary>
        /// When true, line amounts already contain tax: tax is not added to the total, and tax
        /// lines read as included amounts.
        /// </summary>
        private bool AmountsIncludeTax;
        /// <summary>
        /// Only selects the label of the derived payment line: amount paid when true, amount
        /// credited otherwise.
        /// </summary>
        private bool PurchaseInvoice;
        /// <summary>
        /// When true, the unit price, discount, tax and amount columns and the whole totals block
        /// are left out, leaving description, custom fields and quantity.
        /// </summary>
        private bool DeliveryNoteOrGoodsReceipt;
        /// <summary>
        /// Always non-null after construction when the base currency lookup returns a value; it
        /// drives decimal digits and every currency string.
        /// </summary>
        private Guid? Currency;
        /// <summary>
        /// Takes effect only when Rounding is true; methods other than RoundDown and RoundOff leave
        /// the total unchanged.
        /// </summary>
        private Manager.Model.Enums.RoundingMethod RoundingMethod;
        /// <summary>
        /// Shown as its own total when non-zero and added back when deriving the amount paid.
        /// </summary>
        private decimal LateFeeCharges;
        /// <summary>
        /// A percentage applied to the final total; values at or below zero or above 100 are
        /// ignored.
        /// </summary>
        private decimal? TaxDeductionAtSource;
        /// <summary>
        /// A fixed amount shown whenever it has a value, zero included, and subtracted when
        /// deriving the amount paid.
        /// </summary>
        private decimal? WithholdingTaxAmount;
        private bool Rounding;
        private Guid FileID;
        private Manager.ObjectStore Objects;
        /// <summary>
        /// Compared with each custom field's Type to pick the fields whose values are stored on the
        /// lines themselves; when null, no line-level fields are used.
        /// </summary>
        private Guid? CustomFields;
        public TransactionLines3(Manager.ObjectStore objects, Guid fileId, Manager.Model.TransactionLine[] lines = null, decimal? amountDue = null, DateTime? dueDate = null, bool amountsIncludeTax = false, bool purchaseInvoice = false, string description = null, Guid? currency = null, bool rounding = false, Manager.Model.Enums.RoundingMethod roundingMethod = Manager.Model.Enums.RoundingMethod.None, decimal lateFeeCharges = 0, decimal? taxDeductionAtSource = null, decimal? withholdingTaxAmount = null, bool deliveryNoteOrGoodsReceipt = false, Guid? customFields = null) {
            FileID = fileId;
            Objects = objects;
            Lines = lines;
            AmountDue = amountDue;
            DueDate = dueDate;
            AmountsIncludeTax = amountsIncludeTax;
            PurchaseInvoice = purchaseInvoice;
            Currency = currency;
            RoundingMethod = roundingMethod;
            LateFeeCharges = lateFeeCharges;
            TaxDeductionAtSource = taxDeductionAtSource;
            WithholdingTaxAmount = withholdingTaxAmount;
            Rounding = rounding;
            DeliveryNoteOrGoodsReceipt = deliveryNoteOrGoodsReceipt;
            CustomFields = customFields;
            // The base currency is looked up even when a currency is supplied; it is used only
            // when currency is null.
            var baseCurrency = Manager.Query.BaseCurrency.GetBaseCurrency(objects, fileId);
            Currency = currency ?? baseCurrency;
        }
        /// <summary>The form the bank receipt view names its options in: the lines in the currency shown (the others are
        /// accepted; the table has no place for them).</summary>
        public TransactionLines3(Manager.ObjectStore objects, Guid fileID, Manager.Model.TransactionLine[] lines, int? taxCodeUnitDecimals, string unitPricePrecisionExpression, bool showDividers, bool displayTaxAmountPerRow, string currencyExpression, Guid? showCurrencyColumn, Manager.Model.Enums.RoundingMethod roundingMethod, decimal roundingAmount, string totalStyles, decimal? foreignExchangeChargeTotal, int? unitTaxPrecision, bool renderLocationColumn, Guid? employee)
            : this(objects, fileID, lines, currency: showCurrencyColumn, roundingMethod: roundingMethod) {
        }
        /// <summary>
        /// Accumulates, for one tax component code, the tax across all lines and the line amount
        /// minus that tax. The second sum is shown only in the breakdown used when amounts include
        /// tax.
        /// </summary>
        public sealed class TaxComponent {
            public decimal TaxAmount;
            public decimal TaxExclusiveAmount;
        }
        /// <summary>
        /// Returns the names of those fields that have a non-blank value and a definition in the
        /// given set. Values with no matching definition are dropped, and a null value map gives an
        /// empty array. Callers merge results from many lines and items and remove duplicate names
        /// afterwards.
        /// </summary>
        private string[] GetCustomFieldsWithValues(Dictionary<Guid, Manager.Model.CustomField> customFieldDefinitions, Dictionary<Guid, string> customFieldValues) {
            if (customFieldValues == null) {
                return new string[] { };
            }
            var list = new List<string>();
            foreach (var t in customFieldValues) {
                if (!string.IsNullOrWhiteSpace(t.Value) && customFieldDefinitions.ContainsKey(t.Key)) {
                    list.Add(customFieldDefinitions[t.Key].Name);
                }
            }
            return list.ToArray();
        }
        /// <summary>
        /// Works in two passes over Lines. The first pass fixes the column set: code, description,
        /// custom fields, quantity or unit, price, discounts, tax and amount. The second pass adds
        /// rows and accumulates amounts and tax, and the totals are built last from those sums.
        /// </summary>
        public Table GetTable() {
            var table = new Table();
            // Replacing nulls up front lets every later step read line properties without null
            // checks on the line itself.
            if (Lines == null) Lines = new Manager.Model.TransactionLine[] { };
            for (var i = 0; i < Lines.Length; i++) {
                if (Lines[i] == null) Lines[i] = new Manager.Model.TransactionLine();
            }
            var decimalDigits = Manager.Model.Master.Currencies.GetDecimalDigits(Currency);
            // Keyed by tax code key; ToDictionary throws if two tax codes share a key.
            var taxCodes = Manager.Query.TaxCodes.GetTaxCodes(Objects, FileID).ToDictionary(x=>x.Key);
            var taxComponents = new Dictionary<string, TaxComponent>();
            var digits = Manager.Model.Master.Currencies.GetDecimalDigits(Currency);
            // Groups are keyed by exact runtime type, so each lookup below finds only objects
            // whose type is exactly that class.
            var objectsByType = Objects.Get(FileID).GroupBy(x=>x.GetType()).ToDictionary(x=>x.Key);
            var inventoryItems = new Dictionary<Guid, Manager.Model.InventoryItem>();
            if (objectsByType.ContainsKey(typeof(Manager.Model.InventoryItem))) {
                inventoryItems = objectsByType[typeof(Manager.Model.InventoryItem)].Cast<Manager.Model.InventoryItem>().ToDictionary(x=>x.Key);
            }
            var inventoryKits = new Dictionary<Guid, Manager.Model.InventoryKit>();
            if (objectsByType.ContainsKey(typeof(Manager.Model.InventoryKit))) {
                inventoryKits = objectsByType[typeof(Manager.Model.InventoryKit)].Cast<Manager.Model.InventoryKit>().ToDictionary(x=>x.Key);
            }
            var nonInventoryItems = new Dictionary<Guid, Manager.Model.NonInventoryItem>();
            if (objectsByType.ContainsKey(typeof(Manager.Model.NonInventoryItem))) {
                nonInventoryItems = objectsByType[typeof(Manager.Model.NonInventoryItem)].Cast<Manager.Model.NonInventoryItem>().ToDictionary(x=>x.Key);
            }
            var customers = new Dictionary<Guid, Manager.Model.Customer>();
            if (objectsByType.ContainsKey(typeof(Manager.Model.Customer))) {
                customers = objectsByType[typeof(Manager.Model.Customer)].Cast<Manager.Model.Customer>().ToDictionary(x=>x.Key);
            }
            var suppliers = new Dictionary<Guid, Manager.Model.Supplier>();
            if (objectsByType.ContainsKey(typeof(Manager.Model.Supplier))) {
                suppliers = objectsByType[typeof(Manager.Model.Supplier)].Cast<Manager.Model.Supplier>().ToDictionary(x=>x.Key);
            }
            var salesInvoices = new Dictionary<Guid, Manager.Model.SalesInvoice>();
            if (objectsByType.ContainsKey(typeof(Manager.Model.SalesInvoice))) {
                salesInvoices = objectsByType[typeof(Manager.Model.SalesInvoice)].Cast<Manager.Model.SalesInvoice>().ToDictionary(x=>x.Key);
            }
            var purchaseInvoices = new Dictionary<Guid, Manager.Model.PurchaseInvoice>();
            if (objectsByType.ContainsKey(typeof(Manager.Model.PurchaseInvoice))) {
                purchaseInvoices = objectsByType[typeof(Manager.Model.PurchaseInvoice)].Cast<Manager.Model.PurchaseInvoice>().ToDictionary(x=>x.Key);
            }
            // Maps the keys of many kinds of objects to a display name, used as the last fallback
            // for a line's description. Dictionary.Add throws if the same key appears in more than
            // one of these groups.
            var accounts = new Dictionary<Guid, string>();
            if (objectsByType.ContainsKey(typeof(Manager.Model.InventoryItem))) {
                foreach (var x in objectsByType[typeof(Manager.Model.InventoryItem)].Cast<Manager.Model.InventoryItem>()) {
                    accounts.Add(x.Key, x.Name);
                }
            }
            if (objectsByType.ContainsKey(typeof(Manager.Model.BalanceSheetAccount))) {
                foreach (var x in objectsByType[typeof(Manager.Model.BalanceSheetAccount)].Cast<Manager.Model.BalanceSheetAccount>()) {
                    accounts.Add(x.Key, x.Name);
                }
            }
            if (objectsByType.ContainsKey(typeof(Manager.Model.ProfitAndLossStatementAccount))) {
                foreach (var x in objectsByType[typeof(Manager.Model.ProfitAndLossStatementAccount)].Cast<Manager.Model.ProfitAndLossStatementAccount>()) {
                    accounts.Add(x.Key, x.Name);
                }
            }
            if (objectsByType.ContainsKey(typeof(Manager.Model.Employee))) {
                foreach (var x in objectsByType[typeof(Manager.Model.Employee)].Cast<Manager.Model.Employee>()) {
                    accounts.Add(x.Key, x.Name);
                }
            }
            if (objectsByType.ContainsKey(typeof(Manager.Model.FixedAsset))) {
                foreach (var x in objectsByType[typeof(Manager.Model.FixedAsset)].Cast<Manager.Model.FixedAsset>()) {
                    accounts.Add(x.Key, x.Name);
                }
            }
            if (objectsByType.ContainsKey(typeof(Manager.Model.IntangibleAsset))) {
                foreach (var x in objectsByType[typeof(Manager.Model.IntangibleAsset)].Cast<Manager.Model.IntangibleAsset>()) {
                    accounts.Add(x.Key, x.Name);
                }
            }
            if (objectsByType.ContainsKey(typeof(Manager.Model.CapitalAccount))) {
                foreach (var x in objectsByType[typeof(Manager.Model.CapitalAccount)].Cast<Manager.Model.CapitalAccount>()) {
                    accounts.Add(x.Key, x.Name);
                }
            }
            if (objectsByType.ContainsKey(typeof(Manager.Model.ExpenseClaimsPayer))) {
                foreach (var x in objectsByType[typeof(Manager.Model.ExpenseClaimsPayer)].Cast<Manager.Model.ExpenseClaimsPayer>()) {
                    accounts.Add(x.Key, x.Name);
                }
            }
            if (objectsByType.ContainsKey(typeof(Manager.Model.SpecialAccount))) {
                foreach (var x in objectsByType[typeof(Manager.Model.SpecialAccount)].Cast<Manager.Model.SpecialAccount>()) {
                    accounts.Add(x.Key, x.Name);
                }
            }
            // A quantity column appears if any line has a quantity, even a zero one; lines without
            // one get an empty cell.
            var hasQty = Lines.Any(x => x.Qty.HasValue);
            var fieldsOnInvoices = new Dictionary<Guid, Manager.Model.CustomField>();
            var fieldsOnItems = new Dictionary<Guid, Manager.Model.CustomField>();
            var fieldsOnLines = new Dictionary<Guid, Manager.Model.CustomField>();
            if (objectsByType.ContainsKey(typeof(Manager.Model.CustomField))) {
                // Fields of the inventory item type go into fieldsOnInvoices, and those of the
                // non-inventory item type go into fieldsOnItems. All three sets keep only fields
                // marked for display that have a non-blank name.
                fieldsOnInvoices = objectsByType[typeof(Manager.Model.CustomField)].Cast<Manager.Model.CustomField>().Where(x => x.Type == Manager.Serialization.InventoryItem && x.DisplayOnView && !string.IsNullOrWhiteSpace(x.Name)).ToDictionary(x => x.Key);
                fieldsOnItems = objectsByType[typeof(Manager.Model.CustomField)].Cast<Manager.Model.CustomField>().Where(x => x.Type == Manager.Serialization.NonInventoryItem && x.DisplayOnView && !string.IsNullOrWhiteSpace(x.Name)).ToDictionary(x => x.Key);
                if (CustomFields.HasValue) {
                    fieldsOnLines = objectsByType[typeof(Manager.Model.CustomField)].Cast<Manager.Model.CustomField>().Where(x => x.Type == CustomFields.Value && x.DisplayOnView && !string.IsNullOrWhiteSpace(x.Name)).ToDictionary(x => x.Key);
                }
            }
            var customFields = new List<string>();
            var hasCode = false;
            // First pass: collects custom field names that have a value on a line or on its item,
            // and notes whether any item has a code. Kits can supply a code but no custom fields.
            foreach (var x in Lines) {
                customFields.AddRange(GetCustomFieldsWithValues(fieldsOnLines, x.CustomFields));
                string code = null;
                if (x.Item != null) {
                    if (nonInventoryItems.ContainsKey(x.Item.Value)) {
                        var item = nonInventoryItems[x.Item.Value];
                        code = item.Code;
                        customFields.AddRange(GetCustomFieldsWithValues(fieldsOnItems, item.CustomFields));
                    } else if (inventoryItems.ContainsKey(x.Item.Value)) {
                        var item = inventoryItems[x.Item.Value];
                        code = item.Code;
                        customFields.AddRange(GetCustomFieldsWithValues(fieldsOnInvoices, item.CustomFields));
                    } else if (inventoryKits.ContainsKey(x.Item.Value)) {
                        var item = inventoryKits[x.Item.Value];
                        code = item.Code;
                    }
                }
                if (!string.IsNullOrWhiteSpace(code)) {
                    hasCode = true;
                }
            }
            // Each distinct name becomes one column, so fields with the same name from the line
            // and from an item share a column.
            customFields = customFields.Distinct().ToList();
            // Only lines with a non-zero computed amount count, and a missing tax code counts as
            // its own value. For example, lines with codes A, A and none give two keys, so the tax
            // column is shown.
            var taxCodeKeys = Lines.Where(x => GetAmount(x) != 0).Select(x => x.TaxCode).Distinct().ToArray();
            var hasMultipleDifferentTaxCodes = taxCodeKeys.Length > 1;
            // With exactly one code, the tax column is still forced on when that code has a zero
            // rate or a fixed rate type.
            if (taxCodeKeys.Length == 1 && taxCodeKeys[0].HasValue && taxCodes.ContainsKey(taxCodeKeys[0].Value)) {
                var taxCode = taxCodes[taxCodeKeys[0].Value];
                if (taxCode.GetTaxRate() == 0) hasMultipleDifferentTaxCodes = true;
                if (taxCode.TaxRateType == Manager.Model.Enums.TaxRateType.Fixed) hasMultipleDifferentTaxCodes = true;
            }
            // Each discount column appears only if at least one line has a non-zero value of that
            // kind.
            var displayDiscountPercentage = Lines.Any(x => x.Discount.HasValue && x.Discount.Value != 0);
            var displayDiscountAmount = Lines.Any(x => x.DiscountAmount.HasValue && x.DiscountAmount.Value != 0);
            // Maps each item or account used by a line with a quantity or a non-zero amount to its
            // unit name. Billable time maps to hours, and other accounts map to null. Lines whose
            // item is not found in any item dictionary add nothing.
            var uniformUnit = new Dictionary<Guid, string>();
            foreach (var x in Lines) {
                if (x.Qty.HasValue || x.Amount != 0) {
                    if (x.Item != null) {
                        if (inventoryItems.ContainsKey(x.Item.Value)) {
                            var item = inventoryItems[x.Item.Value];
                            if (!uniformUnit.ContainsKey(item.Key)) {
                                uniformUnit.Add(item.Key, item.UnitName);
                            }
                        } else if (inventoryKits.ContainsKey(x.Item.Value)) {
                            var item = inventoryKits[x.Item.Value];
                            if (!uniformUnit.ContainsKey(item.Key)) {
                                uniformUnit.Add(item.Key, item.UnitName);
                            }
                        } else if (nonInventoryItems.ContainsKey(x.Item.Value)) {
                            var item = nonInventoryItems[x.Item.Value];
                            if (!uniformUnit.ContainsKey(item.Key)) {
                                uniformUnit.Add(item.Key, item.UnitName);
                            }
                        }
                    } else {
                        if (x.Account == Manager.Model.ChartOfAccounts.BillableTimeInvoiced) {
                            if (!uniformUnit.ContainsKey(x.Account.Value)) uniformUnit.Add(x.Account.Value, ManagerServer.Globalization.Strings.Hours.ToLower());
                        } else {
                            if (x.Account.HasValue && !uniformUnit.ContainsKey(x.Account.Value)) {
                                uniformUnit.Add(x.Account.Value, null);
                            }
                        }
                    }
                }
            }
            // A shared unit header is used only when exactly one distinct unit value exists and it
            // is non-blank. For example, two items in kg give the header Kg, while kg plus a plain
            // account line gives two values and the header falls back to Qty.
            var uniformUnitValueExists = uniformUnit.Values.Distinct().Count() == 1;
            var uniformUnitValue = string.Empty;
            if (uniformUnitValueExists) {
                uniformUnitValue = uniformUnit.Values.Distinct().First();
                if (string.IsNullOrWhiteSpace(uniformUnitValue)) {
                    uniformUnitValueExists = false;
                }
            }
            // The order of columns here must match the order in which each row appends its cells
            // below; adding or moving a column means changing both places under the same
            // condition.
            if (hasCode) {
                table.columns.Add(new Column { label = ManagerServer.Globalization.Strings.Code, nowrap = true });
            }
            table.columns.Add(new Column { label = ManagerServer.Globalization.Strings.Description });
            foreach (var x in customFields) {
                table.columns.Add(new Column { label = x });
            }
            if (hasQty) {
                if (uniformUnitValueExists) {
                    var text = uniformUnitValue;
                    // The value is known to be non-blank here, so its first character exists; only
                    // a lowercase first letter is capitalised.
                    if (char.IsLower(uniformUnitValue[0])) {
                        text = char.ToUpper(uniformUnitValue[0]) + uniformUnitValue.Substring(1);
                    }
                    table.columns.Add(new Column { label = text, align = "center", nowrap = true });
                } else {
                    table.columns.Add(new Column { label = ManagerServer.Globalization.Strings.Qty, align = "center", nowrap = true });
                }
            }
            if (!DeliveryNoteOrGoodsReceipt) {
                if (hasQty) {
                    table.columns.Add(new Column { label = ManagerServer.Globalization.Strings.Unit_price, align = "right", nowrap = true });
                }
                if (displayDiscountPercentage) {
                    table.columns.Add(new Column { label = ManagerServer.Globalization.Strings.Discount, align = "center", nowrap = true });
                }
                if (displayDiscountAmount) {
                    table.columns.Add(new Column { label = ManagerServer.Globalization.Strings.Discount, align = "right", nowrap = true });
                }
                if (hasMultipleDifferentTaxCodes) {
                    table.columns.Add(new Column { label = ManagerServer.Globalization.Strings.Tax, align = "center", nowrap = true });
                }
                table.columns.Add(new Column { label = ManagerServer.Globalization.Strings.Amount, align = "right", nowrap = true });
            }
            // The sum of rounded line amounts as entered, so it includes tax when
            // AmountsIncludeTax is true.
            decimal amountExclusiveOfTax = 0;
            foreach (var line in Lines) {
                var amount = GetAmount(line);
                // Each line is rounded before summing so that the subtotal equals the sum of the
                // amounts shown. For example, 3 × 3.335 gives 10.005, shown and summed as 10.01
                // with two decimal digits.
                amount = Math.Round(amount, digits, MidpointRounding.AwayFromZero);
                amountExclusiveOfTax += amount;
                if (line.TaxCode != null && taxCodes.ContainsKey(line.TaxCode.Value)) {
                    // A tax code can yield several components. They are merged across lines by
                    // component code, so two codes sharing a component add to one total line.
                    foreach (var x in taxCodes[line.TaxCode.Value].CalculateTaxAmounts(amount, decimalDigits, AmountsIncludeTax)) {
                        if (!taxComponents.ContainsKey(x.Code)) taxComponents.Add(x.Code, new TaxComponent());
                        taxComponents[x.Code].TaxExclusiveAmount += amount - x.Amount;
                        taxComponents[x.Code].TaxAmount += x.Amount;
                    }
                }
                // The row is added before its cells; cells are then appended strictly in column
                // order.
                var row = new Row();
                table.rows.Add(row);
                if (hasCode) {
                    string code = null;
                    if (line.Item != null) {
                        if (nonInventoryItems.ContainsKey(line.Item.Value)) {
                            var item = nonInventoryItems[line.Item.Value];
                            code = item.Code;
                        }
                        else if (inventoryItems.ContainsKey(line.Item.Value)) {
                            var item = inventoryItems[line.Item.Value];
                            code = item.Code;
                        } else if (inventoryKits.ContainsKey(line.Item.Value)) {
                            var item = inventoryKits[line.Item.Value];
                            code = item.Code;
                        }
                    }
                    row.cells.Add(new Cell { text = code });
                }
                // Description falls back in order: the line's own text, then the item's name, then
                // a customer or supplier name with any matching invoice reference, then the
                // account name. If none applies, the cell is empty.
                string description = null;
                if (!string.IsNullOrWhiteSpace(line.Description)) {
                    description = line.Description;
                } else if (line.Item != null) {
                    if (nonInventoryItems.ContainsKey(line.Item.Value)) {
                        var item = nonInventoryItems[line.Item.Value];
                        description = item.Name;
                    } else if (inventoryItems.ContainsKey(line.Item.Value)) {
                        var item = inventoryItems[line.Item.Value];
                        description = item.Name;
                    } else if (inventoryKits.ContainsKey(line.Item.Value)) {
                        var item = inventoryKits[line.Item.Value];
                        description = item.Name;
                    }
                } else if (line.Account != null) {
                    if (customers.ContainsKey(line.Account.Value)) {
                        var customer = customers[line.Account.Value];
                        description = customer.Name;
                        if (line.Invoice != null && salesInvoices.ContainsKey(line.Invoice.Value)) {
                            description += " — " + ManagerServer.Globalization.Strings.Invoice + " #" + salesInvoices[line.Invoice.Value].Reference;
                        }
                    } else if (suppliers.ContainsKey(line.Account.Value)) {
                        var supplier = suppliers[line.Account.Value];
                        description = supplier.Name;
                        if (line.Invoice != null && purchaseInvoices.ContainsKey(line.Invoice.Value)) {
                            description += " — " + ManagerServer.Globalization.Strings.Invoice + " #" + purchaseInvoices[line.Invoice.Value].Reference;
                        }
                    } else if (accounts.ContainsKey(line.Account.Value)) {
                        description = accounts[line.Account.Value];
                    }
                }
                row.cells.Add(new Cell { text = description });
                // For each custom field column, the line's own value is tried first, matched by
                // field name, then the item's value. FirstOrDefault takes the first field with
                // that name if several share it.
                foreach (var x in customFields) {
                    string text = null;
                    if (line.CustomFields != null) {
                        var fieldOnLine= fieldsOnLines.Values.FirstOrDefault(y => y.Name==x);
                        if (fieldOnLine!=null && line.CustomFields.ContainsKey(fieldOnLine.Key)) {
                            text = line.CustomFields[fieldOnLine.Key];
                        }
                    }
                    if (string.IsNullOrWhiteSpace(text) && line.Item!=null) {
                        if (nonInventoryItems.ContainsKey(line.Item.Value)) {
                            var item = nonInventoryItems[line.Item.Value];
                            var itemCustomFields = item.CustomFields;
                            var field = fieldsOnItems.Values.FirstOrDefault(y => y.Name == x);
                            if (field!=null && itemCustomFields!=null && itemCustomFields.ContainsKey(field.Key)) {
                                text = itemCustomFields[field.Key];
                            }
                        } else if (inventoryItems.ContainsKey(line.Item.Value)) {
                            var item = inventoryItems[line.Item.Value];
                            var itemCustomFields = item.CustomFields;
                            var field = fieldsOnInvoices.Values.FirstOrDefault(y => y.Name == x);
                            if (field != null && itemCustomFields != null && itemCustomFields.ContainsKey(field.Key)) {
                                text = itemCustomFields[field.Key];
                            }
                        }
                    }
                    row.cells.Add(new Cell { text = text });
                }
                // The number gets a unit suffix only when no shared unit header is used. Inventory
                // and non-inventory items add their unit, billable time adds hours, and kits add
                // none.
                if (hasQty) {
                    string text = null;
                    if (line.Qty.HasValue) {
                        text = line.Qty.Value.ToNumberString();
                        if (!uniformUnitValueExists) {
                            if (line.Item != null) {
                                if (inventoryItems.ContainsKey(line.Item.Value)) {
                                    var item = inventoryItems[line.Item.Value];
                                    if (!string.IsNullOrWhiteSpace(item.UnitName)) {
                                        text += " " + item.UnitName;
                                    }
                                } else if (nonInventoryItems.ContainsKey(line.Item.Value)) {
                                    var item = nonInventoryItems[line.Item.Value];
                                    if (!string.IsNullOrWhiteSpace(item.UnitName)) {
                                        text += " " + item.UnitName;
                                    }
                                }
                            } else {
                                if (line.Account == Manager.Model.ChartOfAccounts.BillableTimeInvoiced) {
                                    text += " " + ManagerServer.Globalization.Strings.Hours.ToLower();
                                }
                            }
                        }
                    }
                    row.cells.Add(new Cell { text = text });
                }
                if (!DeliveryNoteOrGoodsReceipt) {
                    if (hasQty) {
                        string text = null;
                        // The unit price cell shows the line's entered amount before quantity and
                        // discounts, and stays blank when it is zero.
                        if (line.Amount != 0) {
                            text = line.Amount.ToCurrencyString(Currency, CurrencySymbol.None);
                        }
                        row.cells.Add(new Cell { text = text });
                    }
                    if (displayDiscountPercentage) {
                        string text = null;
                        if (line.Discount.HasValue && line.Discount.Value != 0) {
                            // The percent symbol comes from the current culture's number format.
                            text = line.Discount.Value.ToNumberString() + " " + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.PercentSymbol;
                        }
                        row.cells.Add(new Cell { text = text });
                    }
                    if (displayDiscountAmount) {
                        string text = null;
                        if (line.DiscountAmount.HasValue && line.DiscountAmount.Value != 0) {
                            text = line.DiscountAmount.Value.ToCurrencyString(Currency, CurrencySymbol.None);
                        }
                        row.cells.Add(new Cell { text = text });
                    }
                    if (hasMultipleDifferentTaxCodes) {
                        string text = null;
                        // A dash is shown for lines excluded from the tax code scan above, and for
                        // lines with no code or an unknown one.
                        if (GetAmount(line) == 0) {
                            text = "-";
                        } else if (line.TaxCode == null) {
                            text = "-";
                        } else if (!taxCodes.ContainsKey(line.TaxCode.Value)) {
                            text = "-";
                        } else {
                            text = taxCodes[line.TaxCode.Value].Name;
                        }
                        row.cells.Add(new Cell { text = text });
                    }
                    string amt = null;
                    // Uses the rounded amount from the top of the loop, so the cell agrees with
                    // the subtotal.
                    if (amount != 0) {
                        amt = amount.ToCurrencyString(Currency, CurrencySymbol.None);
                    }
                    row.cells.Add(new Cell { text = amt });
                }
            }
            if (!DeliveryNoteOrGoodsReceipt) {
                var totalLabel = ManagerServer.Globalization.Strings.Balance_due;
                // A null AmountDue makes the lifted comparison false, so the plain balance label
                // is kept.
                if (DueDate.HasValue && AmountDue > 0) {
                    totalLabel = string.Format(ManagerServer.Globalization.Strings.Balance_due_on_XXX, DueDate.Value.ToLocalShortDisplayString());
                }
                var amountDue = amountExclusiveOfTax;
                // Tax is added only when amounts exclude it; inclusive amounts already contain it.
                if (!AmountsIncludeTax) amountDue += taxComponents.Sum(x => x.Value.TaxAmount);
                decimal roundingAdjustment = 0;
                // RoundDown uses Math.Floor, so 10.40 gets an adjustment of −0.40, and −10.40 goes
                // to −11 with −0.60. RoundOff rounds half away from zero, so 10.50 becomes 11 with
                // +0.50.
                if (Rounding) {
                    if (RoundingMethod == Manager.Model.Enums.RoundingMethod.RoundDown) {
                        roundingAdjustment = Math.Floor(amountDue) - amountDue;
                        amountDue += roundingAdjustment;
                    }
                    if (RoundingMethod == Manager.Model.Enums.RoundingMethod.RoundOff) {
                        roundingAdjustment = Math.Round(amountDue, 0, MidpointRounding.AwayFromZero) - amountDue;
                        amountDue += roundingAdjustment;
                    }
                }
                {
                    var total = new Total();
                    // When nothing has been added to the sum, a single emphasised Total is shown.
                    // Otherwise a Subtotal comes first, and the emphasised Total follows after the
                    // tax and rounding lines.
                    if (amountDue == amountExclusiveOfTax) {
                        total.emphasis = true;
                        total.label = ManagerServer.Globalization.Strings.Total;
                        total.text = amountDue.ToCurrencyString(Currency, CurrencySymbol.Short);
                        total.number = amountDue;
                    } else {
                        total.label = ManagerServer.Globalization.Strings.Subtotal;
                        total.text = amountExclusiveOfTax.ToCurrencyString(Currency, CurrencySymbol.Short).Trim();
                        total.number = amountExclusiveOfTax;
                    }
                    table.totals.Add(total);
                }
                // The breakdown is shown only when components with exactly the codes "BTW 6%" and
                // "BTW 21%" are both present.
                var displayBreakdown = taxComponents.ContainsKey("BTW 6%") && taxComponents.ContainsKey("BTW 21%");
                foreach (var x in taxComponents) {
                    // Components whose tax sums to zero get no line.
                    if (x.Value.TaxAmount == 0) continue;
                    var total = new Total();
                    // Inclusive amounts get an includes label, with the net base when the
                    // breakdown applies. Exclusive amounts are labelled by the component code
                    // alone.
                    if (AmountsIncludeTax) {
                        total.label = string.Format(ManagerServer.Globalization.Strings.Includes_XXX, x.Key);
                        if (displayBreakdown) {
                            total.label += " over ";
                            total.label += x.Value.TaxExclusiveAmount.ToCurrencyString(Currency, CurrencySymbol.Short);
                        }
                    } else {
                        total.label = x.Key;
                    }
                    total.text = x.Value.TaxAmount.ToCurrencyString(Currency, CurrencySymbol.Short);
                    total.number = x.Value.TaxAmount;
                    table.totals.Add(total);
                }
                // The rounding and final Total lines appear only when a Subtotal was shown above;
                // a zero rounding adjustment gets no line.
                if (amountDue != amountExclusiveOfTax) {
                    if (roundingAdjustment != 0) {
                        var total = new Total();
                        total.label = ManagerServer.Globalization.Strings.Rounding;
                        total.text = roundingAdjustment.ToCurrencyString(Currency, CurrencySymbol.Short);
                        total.number = roundingAdjustment;
                        table.totals.Add(total);
                    }
                    {
                        var total = new Total();
                        total.emphasis = true;
                        total.label = ManagerServer.Globalization.Strings.Total;
                        total.text = amountDue.ToCurrencyString(Currency, CurrencySymbol.Short);
                        total.number = amountDue;
                        table.totals.Add(total);
                    }
                }
                decimal taxAmountDeducted = 0;
                // The deduction is a percentage of the final total, rounded to the currency's
                // digits. For example, a total of 200 at 5% gives 200 / 100 × 5 = 10.00, and a
                // result that rounds to zero adds no line.
                if (TaxDeductionAtSource.HasValue && TaxDeductionAtSource.Value > 0 && TaxDeductionAtSource.Value <= 100) {
                    taxAmountDeducted = amountDue / 100 * TaxDeductionAtSource.Value;
                    taxAmountDeducted = Math.Round(taxAmountDeducted, decimalDigits, MidpointRounding.AwayFromZero);
                    if (taxAmountDeducted != 0) {
                        var total = new Total();
                        total.label = ManagerServer.Globalization.Strings.WithholdingTax + " " + TaxDeductionAtSource.Value.ToNumberString() + "%";
                        total.text = taxAmountDeducted.ToCurrencyString(Currency, CurrencySymbol.Short);
                        total.number = taxAmountDeducted;
                        table.totals.Add(total);
                    }
                }
                if (WithholdingTaxAmount.HasValue) {
                    var total = new Total();
                    total.label = ManagerServer.Globalization.Strings.WithholdingTax;
                    total.text = WithholdingTaxAmount.Value.ToCurrencyString(Currency, CurrencySymbol.Short);
                    total.number = WithholdingTaxAmount.Value;
                    table.totals.Add(total);
                }
                if (LateFeeCharges != 0) {
                    var total = new Total();
                    total.label = ManagerServer.Globalization.Strings.LatePaymentFees;
                    total.text = LateFeeCharges.ToCurrencyString(Currency, CurrencySymbol.Short);
                    total.number = LateFeeCharges;
                    table.totals.Add(total);
                }
                // The amount paid is derived from the difference between the computed total and
                // the stated balance, adjusted by fees and withholdings. For example, a total of
                // 1000 with a late fee of 50 and a balance due of 450 gives 1000 − 450 + 50 = 600.
                // When the balance equals the total, neither this line nor the balance line is
                // shown.
                if (AmountDue.HasValue && amountDue != AmountDue.Value) {
                    var amountPaid = amountDue - AmountDue.Value + LateFeeCharges - taxAmountDeducted;
                    amountPaid = amountPaid - (WithholdingTaxAmount ?? 0);
                    // A derived amount of zero adds no paid or credited line, but the balance line
                    // below is still added.
                    if (amountPaid != 0) {
                        var total = new Total();
                        if (PurchaseInvoice) {
                            total.label = ManagerServer.Globalization.Strings.Amount_paid;
                        } else {
                            total.label = ManagerServer.Globalization.Strings.Amount_credited;
                        }
                        total.text = amountPaid.ToCurrencyString(Currency, CurrencySymbol.Short);
                        total.number = amountPaid;
                        table.totals.Add(total);
                    }
                    {
                        var total = new Total();
                        total.label = totalLabel;
                        total.text = AmountDue.Value.ToCurrencyString(Currency, CurrencySymbol.Short);
                        total.number = AmountDue.Value;
                        table.totals.Add(total);
                    }
                }
            }
            return table;
        }
        /// <summary>
        /// Computes a line's amount as unit price times quantity, then the percentage discount,
        /// then the fixed discount. For example, 12.50 × 4 = 50, a 10% discount gives 50 / 100 × 90
        /// = 45, and a discount amount of 5 gives 40. A line without a quantity uses its amount as
        /// is, and the result is not rounded here.
        /// </summary>
        private decimal GetAmount(Manager.Model.TransactionLine line) {
            var amount = line.Amount;
            if (line.Qty.HasValue) {
                amount *= line.Qty.Value;
            }
            if (line.Discount != null) {
                amount = amount / 100 * (100 - line.Discount.Value);
            }
            if (line.DiscountAmount != null) {
                amount -= line.DiscountAmount.Value;
            }
            return amount;
        }
    }
}
