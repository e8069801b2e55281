/*
 * Builds the line-item table shown on the view of a receipt or payment, from the general ledger
 * entries the transaction posts. The constructor only stores the file id and the transaction.
 * GetTable loads the file's data and finds the one ledger entry that carries contra entries. It
 * groups those contra entries by transaction line and turns each group into a row. Columns are
 * chosen first from flags on the transaction and its entries, then any column left blank in every
 * row is removed, and a grand total plus per-tax-component totals are appended.
 */
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Query.GeneralLedger;
using ManagerServer.HttpHandlers.Businesses.Business.View.ViewData;
using System;
using System.Linq;
using Object = Manager.Model.Object;

namespace ManagerServer.Extensions
{
    internal sealed class TransactionLines4
    {
        private Transaction Transaction;
        private Byte[] FileID;

        /// <summary>
        /// Nothing is loaded here; GetTable later passes fileId to ApplicationData.Get to fetch the
        /// file's data.
        /// </summary>
        public TransactionLines4(Byte[] fileId, Transaction transaction)
        {
            FileID = fileId;
            Transaction = transaction;
        }

        public Table GetTable()
        {
            // taxExclusive ends up as the negation of the transaction's AmountsAreTaxExclusive
            // flag and stays false for other transaction types; when true it hides the per-line
            // Amount column and blanks the tax amount cells.
            bool taxExclusive = false;
            if (Transaction is Receipt receipt)
                taxExclusive = !receipt.AmountsAreTaxExclusive;
            if (Transaction is Payment payment)
                taxExclusive = !payment.AmountsAreTaxExclusive;

            // For receipts every line amount, line tax, row total, grand total and tax-component
            // sum is multiplied by -1, while reversed-tax totals are flipped only for other
            // transactions; quantities and unit prices are never flipped.
            bool reversing = false;

            if (Transaction is Receipt)
                reversing = true;

            Table document = new();
            var database = ApplicationData.Get(FileID);
            // Single throws unless exactly one ledger entry has ContraTransactions, so a
            // transaction posting none or several such entries fails here instead of yielding a
            // table.
            GeneralLedgerTransaction record = Transaction.GetGeneralLedgerTransactions(database).Single(x => x.ContraTransactions != null);
            GeneralLedgerTransaction[] records = record.ContraTransactions.Where(x => x.TransactionLine != null).ToArray();
            // With no line-linked entries the table is returned with no columns, rows or totals.
            if (!records.Any())
                return document;
            Currency currency = record.TransactionCurrency;
            bool hasQuantity = records.Any(x => x.TransactionLine.Qty.HasValue);
            bool hasTax = records.Any(x => x.IsTaxTransaction);
            // Only custom fields defined for inventory items, kits or non-inventory items and
            // marked DisplayOnView are kept, ordered by Position so their columns follow that
            // order.
            var customFields = ApplicationData.Get(FileID).OfType<CustomField>().Where(x => (x.FormType == Object.GetGuidByType(typeof(InventoryItem))) || (x.FormType == Object.GetGuidByType(typeof(InventoryKit))) || (x.FormType == Object.GetGuidByType(typeof(NonInventoryItem)))).Where(x => x.DisplayOnView).OrderBy(x => x.Position).ToArray();
            // codes is a lazy query of distinct non-blank names, enumerated once for the headers
            // and once per row, giving one column and one cell per name in the same order; fields
            // with the same name on different item types share a column.
            var codes = customFields.Select(x => x.Name).Where(x => !String.IsNullOrWhiteSpace(x)).Distinct();
            bool hasUnitPrice = false;
            // The Unit Price column needs both the quantity and unit price columns enabled on the
            // transaction, and below also needs at least one line with a quantity.
            if (Transaction is Receipt receipt2)
                if (receipt2.QuantityColumn && receipt2.UnitPriceColumn)
                    hasUnitPrice = true;
            if (Transaction is Payment payment2)
                if (payment2.QuantityColumn && payment2.UnitPriceColumn)
                    hasUnitPrice = true;

            // Columns are added in a fixed order that each row's cells must mirror exactly,
            // because the pruning step removes cells by column index; with quantities, unit prices
            // and one custom field name there are eight: Code, Description, the field, Qty, Unit
            // Price, Tax Rate, Tax Amount, Total.
            document.columns.Add(new()
            {
                label = Strings.Code,
                align = "center",
                nowrap = true,
            });
            document.columns.Add(new()
            {
                label = Strings.Description
            });
            foreach (string code in codes)
                document.columns.Add(new()
                {
                    label = code
                });
            // Qty takes precedence: the Amount column appears only when no line has a quantity,
            // some entry is a tax entry and taxExclusive is false.
            if (hasQuantity)
            {
                document.columns.Add(new()
                {
                    label = Strings.Qty,
                    align = "center",
                    nowrap = true,
                });
                if (hasUnitPrice)
                    document.columns.Add(new()
                    {
                        label = Strings.UnitPrice,
                        align = "right",
                        nowrap = true,
                    });
            }
            else if (hasTax && !taxExclusive)
                document.columns.Add(new()
                {
                    label = Strings.Amount,
                    align = "right",
                    nowrap = true,
                });
            document.columns.Add(new()
            {
                label = Strings.TaxRate,
                align = "center",
                nowrap = true,
            });
            document.columns.Add(new()
            {
                label = Strings.TaxAmount,
                align = "right",
                nowrap = true,
            });
            document.columns.Add(new()
            {
                label = Strings.Total,
                align = "right",
                nowrap = true,
            });

            // Each transaction line becomes one row; its group holds the line's main entry plus
            // any tax, cost-of-goods-sold or billable-expense entries posted for it.
            foreach (IGrouping<TransactionLine, GeneralLedgerTransaction> group in records.GroupBy(x => x.TransactionLine))
            {
                // Single throws unless exactly one entry in the group is neither tax, cost of
                // goods sold nor billable expense; that entry supplies the item, account and tax
                // code for the row.
                GeneralLedgerTransaction record2 = group.Single(x => !x.IsTaxTransaction && !x.IsCostOfGoodsSold && !x.IsBillableExpense);
                Row row = new();
                document.rows.Add(row);

                row.cells.Add(new()
                {
                    text = record2.Item?.GetCode(),
                });
                // The description falls back from the line's own description to the item's name
                // and then to the account.
                row.cells.Add(new()
                {
                    text = group.Key.GetDescriptionOrNull() ?? (record2.Item as NamedObject)?.GetName() ?? record2.Account,
                });
                foreach (string code in codes)
                {
                    // The cell stays empty when the line's item holds no value for the field;
                    // inventory item, kit and non-inventory item are checked in that order, and a
                    // later match overwrites an earlier one.
                    string value = String.Empty;
                    if (record2.InventoryItem?.CustomFields is not null)
                    {
                        CustomField codeField = customFields.FirstOrDefault(x => x.Name == code && (x.FormType == Object.GetGuidByType(typeof(InventoryItem))));
                        if (codeField is not null && record2.InventoryItem.CustomFields.ContainsKey(codeField.Key))
                            value = record2.InventoryItem.CustomFields[codeField.Key];
                    }
                    if (record2.InventoryKit?.CustomFields is not null)
                    {
                        CustomField codeField = customFields.FirstOrDefault(x => x.Name == code && (x.FormType == Object.GetGuidByType(typeof(InventoryKit))));
                        if (codeField is not null && record2.InventoryKit.CustomFields.ContainsKey(codeField.Key))
                            value = record2.InventoryKit.CustomFields[codeField.Key];
                    }
                    if (record2.NonInventoryItem?.CustomFields is not null)
                    {
                        CustomField codeField = customFields.FirstOrDefault(x => x.Name == code && (x.FormType == Object.GetGuidByType(typeof(NonInventoryItem))));
                        if (codeField is not null && record2.NonInventoryItem.CustomFields.ContainsKey(codeField.Key))
                            value = record2.NonInventoryItem.CustomFields[codeField.Key];
                    }
                    row.cells.Add(new()
                    {
                        text = value
                    });
                }

                if (hasQuantity)
                {
                    String quantity = null;
                    if (group.Key.Qty.HasValue)
                    {
                        // The unit name is appended after a space only when the line's item
                        // resolves to an IItem in the file with a non-blank unit name.
                        quantity = group.Key.Qty.ToNumberString();

                        if (database.SingleOrDefault<NamedObject>(group.Key.Item) is IItem item && !String.IsNullOrWhiteSpace(item.GetUnitName()))
                            quantity += " " + item.GetUnitName();
                    }

                    // Lines without a quantity still get this cell, with null value and text, so
                    // cells stay aligned with columns.
                    row.cells.Add(new()
                    {
                        value = group.Key.Qty,
                        text = quantity,
                    });

                    // The unit price is the line's Amount as entered, formatted in the transaction
                    // currency without a symbol.
                    if (hasUnitPrice)
                        row.cells.Add(new()
                        {
                            value = group.Key.Amount,
                            text = group.Key.Amount.ToCurrencyString(currency, CurrencySymbol.None),
                        });
                }
                else if (hasTax && !taxExclusive)
                {
                    // Sums every non-tax entry of the line, so a receipt line whose non-tax
                    // entries total -100 shows 100.
                    decimal number = group.Where(x => !x.IsTaxTransaction).Sum(x => x.TransactionAmount);
                    if (reversing)
                        number *= -1;
                    row.cells.Add(new()
                    {
                        value = number,
                        text = number.ToNumberString(),
                    });
                }

                row.cells.Add(new()
                {
                    text = record2.TaxCode?.GetDisplayName(),
                });
                // When the line's tax nets to zero or taxExclusive is true, an empty cell is added
                // instead to keep the column position.
                decimal tax = group.Where(x => x.IsTaxTransaction).Sum(x => x.TransactionAmount);
                if (reversing)
                    tax *= -1;
                if (tax != 0 && !taxExclusive)
                    row.cells.Add(new()
                    {
                        value = tax,
                        text = tax.ToNumberString(),
                    });
                else
                    row.cells.Add(new());
                // The row total sums every entry of the line, tax included; receipt entries of
                // -100 and -10 give 110.
                decimal amount = group.Sum(x => x.TransactionAmount);
                if (reversing)
                    amount *= -1;
                row.cells.Add(new()
                {
                    value = amount,
                    text = amount.ToNumberString(),
                });
            }

            // Columns are scanned from last to first so that removing column i does not shift the
            // indexes still to be checked. A column is dropped only when every row's text is blank
            // once non-breaking spaces count as spaces. Cells built without text (the empty tax
            // cell) have a null text, which counts as blank.
            foreach (int i in Enumerable.Range(0, document.columns.Count).Reverse())
            {
                if (document.rows.All(x => String.IsNullOrWhiteSpace(x.cells[i].text?.Replace("&nbsp;", " "))))
                {
                    document.columns.RemoveAt(i);
                    foreach (Row row in document.rows)
                        row.cells.RemoveAt(i);
                }
            }

            // The grand total sums every line-linked entry across all rows and is formatted in the
            // transaction currency with its short symbol.
            decimal total = records.Sum(x => x.TransactionAmount);
            if (reversing)
                total *= -1;
            document.totals.Add(new()
            {
                label = Strings.Total,
                emphasis = true,
                number = total,
                text = total.ToCurrencyString(currency, CurrencySymbol.Short),
            });
            // One "includes" total is added per tax component among tax entries that have a tax
            // code; components that net to zero are skipped.
            foreach (IGrouping<String, GeneralLedgerTransaction> group in records.Where(x => x.TaxCode != null && x.IsTaxTransaction).GroupBy(x => x.TaxComponent))
            {
                decimal @sum = group.Sum(x => x.TransactionAmount);
                if (reversing)
                    sum *= -1;
                if (sum != 0)
                    document.totals.Add(new()
                    {
                        label = String.Format(Strings.Includes_XXX, group.Key),
                        number = sum,
                        text = sum.ToCurrencyString(currency, CurrencySymbol.Short),
                    });
            }
            // Reversed tax entries get their own totals labelled by the component name alone, with
            // the opposite sign rule to the rest of the table; zero sums are skipped.
            foreach (IGrouping<String, GeneralLedgerTransaction> group in records.Where(x => x.IsReversedTaxTransaction).GroupBy(x => x.TaxComponent))
            {
                decimal sum = group.Sum(x => x.TransactionAmount);
                if (!reversing)
                    sum *= -1;
                if (sum != 0)
                    document.totals.Add(new()
                    {
                        label = group.Key,
                        number = sum,
                        text = sum.ToCurrencyString(currency, CurrencySymbol.Short),
                    });
            }
            return document;
        }
    }
}
