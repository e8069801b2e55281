using System.Net;
using System.Text.RegularExpressions;
using static Manager.Tests.ServerFixture;

namespace Manager.Tests;

[Collection("server")]
public sealed class BusinessPageTests(ServerFixture server)
{
    async Task<(HttpClient admin, string file)> Business(string name)
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", name)));
        var key = new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == name).Key;
        return (admin, key.ToString());
    }

    static async Task<string> Create(HttpClient client, string page, string file, params (string, string)[] fields)
    {
        var response = await client.PostAsync(page + "?FileID=" + file, Form(fields));
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadAsStringAsync();
    }

    [Fact]
    public async Task A_customer_is_entered_listed_and_an_empty_name_is_refused()
    {
        var (admin, file) = await Business("Customer shop");
        Assert.Contains("name=\"Name\"", await admin.GetStringAsync("/customer-form?FileID=" + file));
        var key = await Create(admin, "/customer-form", file, ("Name", "Alpha Ltd"), ("Code", "C1"), ("BillingAddress", "1 Main St"));
        Assert.Contains("Alpha Ltd", await admin.GetStringAsync("/customers?FileID=" + file));

        var refused = await admin.PostAsync("/customer-form?FileID=" + file, Form(("Name", " "), ("Code", "C2")));
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        Assert.DoesNotContain("C2", await admin.GetStringAsync("/customers?FileID=" + file));

        // Editing keeps the key and changes the stored customer.
        await admin.PostAsync("/customer-form?FileID=" + file + "&Key=" + key, Form(("Name", "Alpha Limited")));
        Assert.Contains("Alpha Limited", await admin.GetStringAsync("/customers?FileID=" + file));
        Assert.Single(new ObjectStore().Get(Guid.Parse(file)).OfType<Manager.Model.Customer>());
    }

    [Fact]
    public async Task An_invoice_and_a_receipt_show_in_the_balances_and_the_summary()
    {
        var (admin, file) = await Business("Ledger shop");
        var customer = await Create(admin, "/customer-form", file, ("Name", "Beta Co"));
        var bank = await Create(admin, "/bank-account-form", file, ("Name", "Main bank"), ("StartingBalance", "1000"));
        var income = Guid.NewGuid();
        new ObjectStore().Put(Guid.Parse(file), new Manager.Model.ProfitAndLossStatementAccount { Key = income, Name = "Sales" });

        var invoice = await Create(admin, "/sales-invoice-form", file, ("IssueDate", "2026-03-01"), ("Reference", "INV-7"), ("To", customer),
            ("Lines[0].Description", "Widgets"), ("Lines[0].Qty", "3"), ("Lines[0].Amount", "50"), ("Lines[0].Account", income.ToString()),
            ("Lines[1].Description", ""), ("Lines[1].Amount", ""));
        Assert.Single(new ObjectStore().Get(Guid.Parse(file)).OfType<Manager.Model.SalesInvoice>().Single().Lines);
        await Create(admin, "/bank-receipt-form", file, ("Date", "2026-03-05"), ("BankAccount", bank), ("Customer", customer), ("SalesInvoice", invoice),
            ("Payer", "Beta Co"), ("Lines[0].Amount", "60"));

        var invoices = await admin.GetStringAsync("/sales-invoices?FileID=" + file);
        Assert.Contains("INV-7", invoices);
        Assert.Contains("150.00", invoices);
        Assert.Contains("90.00", invoices);
        Assert.Contains("90.00", await admin.GetStringAsync("/customers?FileID=" + file));

        var summary = await admin.GetStringAsync("/summary?FileID=" + file);
        Assert.Matches("Cash at bank</td><td[^>]*><a[^>]*>1,060.00", summary);
        Assert.Matches("Main bank</td><td[^>]*><a[^>]*>1,060.00", summary);
        Assert.Matches("Accounts receivable</td><td[^>]*><a[^>]*>90.00", summary);
        Assert.Matches("Sales</td><td[^>]*><a[^>]*>150.00", summary);

        // A receipt without a bank account stands in suspense and leaves the bank's balance as it was.
        await Create(admin, "/bank-receipt-form", file, ("Date", "2026-03-06"), ("Lines[0].Account", income.ToString()), ("Lines[0].Amount", "5"));
        summary = await admin.GetStringAsync("/summary?FileID=" + file);
        Assert.Matches("Main bank</td><td[^>]*><a[^>]*>1,060.00", summary);
        Assert.Matches("Suspense</td><td[^>]*><a[^>]*>5.00", summary);
    }

    [Fact]
    public async Task Autocomplete_answers_matching_customers_and_their_invoices_as_json()
    {
        var (admin, file) = await Business("Autocomplete shop");
        var alpha = await Create(admin, "/customer-form", file, ("Name", "Alpha Ltd"), ("Code", "C1"));
        var gamma = await Create(admin, "/customer-form", file, ("Name", "Gamma plc"));
        await Create(admin, "/customer-form", file, ("Name", "Alphonse (gone)"), ("Inactive", "true"));
        await Create(admin, "/sales-invoice-form", file, ("IssueDate", "2026-01-02"), ("Reference", "A-1"), ("To", alpha), ("Lines[0].Amount", "10"));
        await Create(admin, "/sales-invoice-form", file, ("IssueDate", "2026-01-03"), ("Reference", "G-1"), ("To", gamma), ("Lines[0].Amount", "20"));

        var customers = System.Text.Json.JsonDocument.Parse(await admin.GetStringAsync("/customer-autocomplete?FileID=" + file + "&Page=1&Term=alp")).RootElement;
        Assert.Equal(new[] { "C1 Alpha Ltd" }, customers.GetProperty("items").EnumerateArray().Select(x => x.GetProperty("text").GetString()));
        Assert.False(customers.GetProperty("more").GetBoolean());

        var invoices = System.Text.Json.JsonDocument.Parse(await admin.GetStringAsync("/sales-invoice-autocomplete?FileID=" + file + "&Page=1&FilterBy=" + gamma)).RootElement;
        Assert.Equal(new[] { "Invoice #G-1" }, invoices.GetProperty("items").EnumerateArray().Select(x => x.GetProperty("text").GetString()));
    }

    [Fact]
    public async Task A_receipt_into_a_foreign_currency_bank_account_shows_in_base_currency_on_the_summary_and_in_its_own_on_the_bank_accounts_list()
    {
        var (admin, file) = await Business("Euro shop");
        var key = Manager.Serialization.BaseCurrency.ToString();
        string Code(string code) => Manager.Model.Master.Currencies.All.Single(x => x.Code == code).Key.ToString();
        await admin.PostAsync("/base-currency-form?FileID=" + file + "&Key=" + key, Form(("Key", key), ("Currency", Code("USD"))));
        var eur = await Create(admin, "/foreign-currency-form", file, ("Code", "EUR"), ("Name", "Euro"), ("StartingExchangeRate", "0.8"));
        await Create(admin, "/exchange-rate-form", file, ("Date", "2026-03-01"), ("Rates", "1"), ("Rates[0].Currency", eur), ("Rates[0].Rate", "0.5"));
        // The starting balance (10 EUR) at the starting rate, the receipt (100 EUR) at the rate of its date: 12.50 + 200.
        var bank = await Create(admin, "/bank-account-form", file, ("Name", "Euro bank"), ("Currency", Code("EUR")), ("StartingBalance", "10"));
        await Create(admin, "/bank-receipt-form", file, ("Date", "2026-03-10"), ("BankAccount", bank), ("Payer", "Client"), ("Lines[0].Amount", "100"));

        Assert.Matches(@"Cash at bank</td><td[^>]*><a[^>]*>\$212\.50<", await admin.GetStringAsync("/summary?FileID=" + file));
        Assert.Matches(@"ClearedOnly=true[^>]*>€110\.00<", await admin.GetStringAsync("/bank-accounts?FileID=" + file));
    }

    [Fact]
    public async Task A_bank_reconciliation_sets_the_statement_against_the_cleared_balance_until_the_account_s_balances_are_cleared()
    {
        var (admin, file) = await Business("Reconciled shop");
        var bank = await Create(admin, "/bank-account-form", file, ("Name", "Main bank"), ("StartingBalance", "500"));
        await Create(admin, "/bank-receipt-form", file, ("Date", "2026-03-10"), ("BankAccount", bank), ("Payer", "Cleared payer"), ("Lines[0].Amount", "100"));
        await Create(admin, "/bank-receipt-form", file, ("Date", "2026-03-20"), ("BankAccount", bank), ("Payer", "Pending payer"), ("BankClearStatus", "Pending"), ("Lines[0].Amount", "40"));
        Assert.Equal(HttpStatusCode.OK, (await admin.GetAsync("/bank-reconciliation-statement-form?FileID=" + file + "&BankAccount=" + bank)).StatusCode);
        var statement = await Create(admin, "/bank-reconciliation-statement-form", file, ("Date", "2026-03-31"), ("BankAccount", bank));
        var balance = await Create(admin, "/bank-reconciliation-closing-balance-form", file, ("Account", bank), ("Date", "2026-03-31"), ("ClosingBalance", "600"));

        var page = await admin.GetStringAsync("/bank-reconciliation-transactions?FileID=" + file + "&BankReconciliationStatement=" + statement);
        Assert.Contains(">Reconciled<", page);
        Assert.Contains("Pending payer", page);
        Assert.Contains(">Pending<", page);

        // The statement showing the pending receipt too is not what the books have cleared.
        await admin.PostAsync("/bank-reconciliation-closing-balance-form?FileID=" + file + "&Key=" + balance, Form(("Key", balance), ("Account", bank), ("Date", "2026-03-31"), ("ClosingBalance", "640")));
        page = await admin.GetStringAsync("/bank-reconciliation-transactions?FileID=" + file + "&BankReconciliationStatement=" + statement);
        Assert.Contains(">Not Reconciled<", page);
        Assert.Contains("40.00", page);

        // Clearing takes this account's closing balances only.
        var other = await Create(admin, "/bank-account-form", file, ("Name", "Other bank"));
        await Create(admin, "/bank-reconciliation-closing-balance-form", file, ("Account", other), ("Date", "2026-03-31"), ("ClosingBalance", "1"));
        Assert.Equal("Done", await admin.GetStringAsync("/clear-bank-reconciliation-balances?FileID=" + file + "&BankAccount=" + bank));
        Assert.Equal(other, new ObjectStore().Get(Guid.Parse(file)).OfType<Manager.Model.AccountReconciliationBalance>().Single().Account.ToString());
    }

    [Fact]
    public async Task Customers_pasted_from_a_spreadsheet_are_imported_into_the_chosen_columns()
    {
        var (admin, file) = await Business("Import shop");
        Assert.Contains("/import-customers", await admin.GetStringAsync("/customers?FileID=" + file));
        // The pasted text's field is closed: the advice and the backup link follow it on the page.
        Assert.Matches("(?s)name=\"Content\"></textarea>.*strongly recommended.*/backup", await admin.GetStringAsync("/import-customers?FileID=" + file));
        var content = "C7\tDelta GmbH\t12.5\nC8\t\"Epsilon, Inc\"\t\n";
        var preview = await admin.PostAsync("/import-customers?FileID=" + file, Form(("Content", content)));
        // The preview posts the pasted text back in its hidden field, closed before the column choices.
        var kept = Regex.Match(await preview.Content.ReadAsStringAsync(), "(?s)name=\"Content\">([^<]*)</textarea>.*Columns\\[2\\].FieldName");
        Assert.Equal(content, WebUtility.HtmlDecode(kept.Groups[1].Value));

        var imported = await admin.PostAsync("/import-customers?FileID=" + file, Form(("Content", content), ("Import", "true"), ("Columns", "3"),
            ("Columns[0].FieldName", "Code"), ("Columns[1].FieldName", "Name"), ("Columns[2].FieldName", "")));
        Assert.Equal(HttpStatusCode.Redirect, imported.StatusCode);
        var customers = new ObjectStore().Get(Guid.Parse(file)).OfType<Manager.Model.Customer>().OrderBy(x => x.Code).ToArray();
        Assert.Equal(new[] { "Delta GmbH", "Epsilon, Inc" }, customers.Select(x => x.Name));
        Assert.Equal(new[] { "C7", "C8" }, customers.Select(x => x.Code));
    }

    [Fact]
    public async Task A_purchase_invoice_and_its_payment_show_in_the_supplier_balance_and_the_summary()
    {
        var (admin, file) = await Business("Buying shop");
        var supplier = await Create(admin, "/supplier-form", file, ("Name", "Zeta Supplies"));
        var bank = await Create(admin, "/bank-account-form", file, ("Name", "Main bank"), ("StartingBalance", "300"));
        var rent = Guid.NewGuid();
        new ObjectStore().Put(Guid.Parse(file), new Manager.Model.ProfitAndLossStatementAccount { Key = rent, Name = "Rent" });
        var invoice = await Create(admin, "/purchase-invoice-form", file, ("IssueDate", "2026-02-01"), ("Reference", "P-1"), ("From", supplier),
            ("Lines[0].Description", "February"), ("Lines[0].Amount", "200"), ("Lines[0].Account", rent.ToString()));

        // A new payment starts in the bank account the link names.
        Assert.Contains("viewModel.BankAccount({ id: \"" + bank + "\"", await admin.GetStringAsync("/bank-payment-form?FileID=" + file + "&BankAccount=" + bank));
        await Create(admin, "/bank-payment-form", file, ("Date", "2026-02-10"), ("BankAccount", bank), ("Supplier", supplier), ("PurchaseInvoice", invoice), ("Lines[0].Amount", "120"));

        Assert.Contains("80.00", await admin.GetStringAsync("/suppliers?FileID=" + file));
        Assert.Contains("80.00", await admin.GetStringAsync("/purchase-invoices?FileID=" + file));
        var summary = await admin.GetStringAsync("/summary?FileID=" + file);
        Assert.Matches("Cash at bank</td><td[^>]*><a[^>]*>180.00", summary);
        Assert.Matches("Accounts payable</td><td[^>]*><a[^>]*>80.00", summary);
        Assert.Matches("Rent</td><td[^>]*><a[^>]*>200.00", summary);
        Assert.Matches("Retained earnings \\(current\\)</td><td[^>]*>-200.00", summary);
    }

    [Fact]
    public async Task Inventory_items_sharing_a_code_are_merged_and_invoices_follow_the_kept_one()
    {
        var (admin, file) = await Business("Stock shop");
        var kept = await Create(admin, "/inventory-item-form", file, ("Code", "W1"), ("Name", "Widget"), ("SalePrice", "5"));
        var twin = await Create(admin, "/inventory-item-form", file, ("Code", "W1 "), ("Name", "Widget (old)"));
        await Create(admin, "/inventory-item-form", file, ("Code", "G1"), ("Name", "Gadget"));
        var customer = await Create(admin, "/customer-form", file, ("Name", "Eta"));
        var invoice = await Create(admin, "/sales-invoice-form", file, ("IssueDate", "2026-05-01"), ("To", customer), ("Lines[0].Item", twin), ("Lines[0].Qty", "4"), ("Lines[0].Amount", "5"));

        var page = await admin.GetStringAsync("/merge-inventory-items?FileID=" + file);
        Assert.Contains("Widget (old)", page);
        Assert.DoesNotContain("Gadget", page);
        var merged = await admin.PostAsync("/merge-inventory-items?FileID=" + file, Form(("NewKey", kept), ("OldKeys", kept + "," + twin)));
        Assert.Equal(HttpStatusCode.Redirect, merged.StatusCode);

        var stored = new ObjectStore().Get(Guid.Parse(file));
        Assert.Equal(new[] { "Gadget", "Widget" }, stored.OfType<Manager.Model.InventoryItem>().Select(x => x.Name).OrderBy(x => x));
        Assert.Equal(Guid.Parse(kept), stored.OfType<Manager.Model.SalesInvoice>().Single(x => x.Key == Guid.Parse(invoice)).Lines[0].Item);
        // Four sold and none bought: four short on hand, as the ledger holds it.
        Assert.Matches("Widget</td><td[^>]*></td><td[^>]*>5.00</td><td[^>]*>-4.00", await admin.GetStringAsync("/inventory-items?FileID=" + file));
        var found = System.Text.Json.JsonDocument.Parse(await admin.GetStringAsync("/inventory-item-autocomplete?FileID=" + file + "&Page=1&Term=gad")).RootElement;
        Assert.Equal(new[] { "G1 - Gadget" }, found.GetProperty("items").EnumerateArray().Select(x => x.GetProperty("text").GetString()));
    }

    [Fact]
    public async Task A_manufacturing_order_lists_and_prints_its_finished_item_and_bill_of_materials_and_none_is_made_before_the_lock_date()
    {
        var (admin, file) = await Business("Workshop");
        var widget = await Create(admin, "/inventory-item-form", file, ("Name", "Widget"));
        var bolt = await Create(admin, "/inventory-item-form", file, ("Name", "Bolt"));
        var found = System.Text.Json.JsonDocument.Parse(await admin.GetStringAsync("/inventory-on-hand-item-autocomplete?FileID=" + file + "&Page=1&Term=bol")).RootElement;
        Assert.Equal(new[] { bolt }, found.GetProperty("items").EnumerateArray().Select(x => x.GetProperty("key").GetString()));
        var order = await Create(admin, "/manufacturing-order-form", file, ("Date", "2026-07-01"), ("Description", "Batch 7"), ("OutputInventoryItem", widget), ("Qty", "2"), ("InputItems[0].Qty", "8"), ("InputItems[0].InventoryItem", bolt));

        Assert.Contains("Batch 7", await admin.GetStringAsync("/manufacturing-orders?FileID=" + file));
        var view = await admin.GetStringAsync("/manufacturing-order-view?FileID=" + file + "&Key=" + order);
        Assert.Contains("2&nbsp;&times;&nbsp;Widget", view);
        Assert.Matches(">8</td><td[^>]*>Bolt<", view);
        new ObjectStore().Put(Guid.Parse(file), new Manager.Model.LockDate { Key = Manager.Serialization.LockDate, Date = new DateTime(2026, 7, 1) });
        var refused = await admin.PostAsync("/manufacturing-order-form?FileID=" + file, Form(("Date", "2026-07-01"), ("Description", "Late")));
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
    }

    [Fact]
    public async Task Quotes_and_orders_are_listed_without_touching_the_ledger()
    {
        var (admin, file) = await Business("Quoting shop");
        var customer = await Create(admin, "/customer-form", file, ("Name", "Theta"));
        var supplier = await Create(admin, "/supplier-form", file, ("Name", "Iota"));
        await Create(admin, "/sales-quote-form", file, ("IssueDate", "2026-06-01"), ("Reference", "Q-1"), ("Customer", customer), ("QuoteSummary", "Fit-out"), ("Lines[0].Qty", "2"), ("Lines[0].Amount", "70"));
        await Create(admin, "/purchase-order-form", file, ("Date", "2026-06-02"), ("Reference", "PO-1"), ("Supplier", supplier), ("Lines[0].Amount", "30"));
        var refused = await admin.PostAsync("/purchase-order-form?FileID=" + file, Form(("Date", "2026-06-03"), ("Reference", "PO-2")));
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);

        Assert.Matches("Q-1</td><td[^>]*>Theta</td><td[^>]*>Fit-out</td><td[^>]*>140.00", await admin.GetStringAsync("/sales-quotes?FileID=" + file));
        var orders = await admin.GetStringAsync("/purchase-orders?FileID=" + file);
        Assert.Contains("PO-1", orders);
        Assert.DoesNotContain("PO-2", orders);
        Assert.DoesNotContain(Manager.Query.GeneralLedger.GeneralLedger.GetTransactions(new ObjectStore(), Guid.Parse(file)), x => x.BaseAmount != 0);
    }

    [Fact]
    public async Task A_journal_entry_moves_balances_to_a_customer_and_one_without_narration_is_refused()
    {
        var (admin, file) = await Business("Journal shop");
        var customer = await Create(admin, "/customer-form", file, ("Name", "Delta"));
        var sales = Guid.NewGuid();
        new ObjectStore().Put(Guid.Parse(file), new Manager.Model.ProfitAndLossStatementAccount { Key = sales, Name = "Sales" });
        await Create(admin, "/journal-entry-form", file, ("Date", "2026-05-01"), ("Narration", "Fee charged"),
            ("Lines[0].Account", Manager.Model.ChartOfAccounts.AccountsReceivable.ToString()), ("Lines[0].AccountsReceivableCustomer", customer), ("Lines[0].Debit", "70"),
            ("Lines[1].Account", sales.ToString()), ("Lines[1].Credit", "70"));
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsync("/journal-entry-form?FileID=" + file, Form(("Date", "2026-05-02"), ("Narration", "")))).StatusCode);

        Assert.Matches(@"Fee charged</td><td[^>]*>70\.00", await admin.GetStringAsync("/journal-entries?FileID=" + file));
        Assert.Contains("70.00", await admin.GetStringAsync("/customers?FileID=" + file));
        var summary = await admin.GetStringAsync("/summary?FileID=" + file);
        Assert.Matches("Accounts receivable</td><td[^>]*><a[^>]*>70.00", summary);
        Assert.Matches("Sales</td><td[^>]*><a[^>]*>70.00", summary);
    }

    [Fact]
    public async Task Autocompletes_of_tracking_codes_currencies_summaries_and_transfer_accounts_answer_the_matching_active_entries()
    {
        var (admin, file) = await Business("Lookup shop");
        await Create(admin, "/tracking-code-form", file, ("Name", "North branch"));
        await Create(admin, "/tracking-code-form", file, ("Name", "South branch"));
        var customer = await Create(admin, "/customer-form", file, ("Name", "Iota"));
        await Create(admin, "/sales-invoice-form", file, ("IssueDate", "2026-01-05"), ("To", customer), ("InvoiceSummary", "Garden work"));
        await Create(admin, "/sales-invoice-form", file, ("IssueDate", "2026-01-06"), ("To", customer), ("InvoiceSummary", "Roof repair"));

        var codes = await admin.GetStringAsync("/tracking-codes-autocomplete?FileID=" + file + "&Term=north&Page=1");
        Assert.Contains("North branch", codes);
        Assert.DoesNotContain("South branch", codes);
        Assert.Matches("\"value\":\\s*\"EUR\"", await admin.GetStringAsync("/currency-autocomplete?FileID=" + file + "&Term=euro&Page=1"));
        Assert.Equal("[ \"Roof repair\" ]", await admin.GetStringAsync("/sales-invoice-summary-autocomplete?FileID=" + file + "&query=roof"));
        await Create(admin, "/cash-account-form", file, ("Name", "Till"));
        await Create(admin, "/cash-account-form", file, ("Name", "Old till"), ("Inactive", "true"));
        var accounts = await admin.GetStringAsync("/inter-account-transfer-account-autocomplete?FileID=" + file + "&Term=till&Page=1");
        Assert.Matches("\"text\":\\s*\"Till\",\\s*\"type\":\\s*\"cash\"", accounts);
        Assert.DoesNotContain("Old till", accounts);
    }

    [Fact]
    public async Task The_bank_accounts_list_shows_each_account_s_cleared_pending_and_actual_balance_from_the_ledger()
    {
        var (admin, file) = await Business("Bank list shop");
        var bank = await Create(admin, "/bank-account-form", file, ("Name", "Main bank"), ("StartingBalance", "1000"));
        await Create(admin, "/bank-account-form", file, ("Name", "Savings"), ("StartingBalance", "250"));
        await Create(admin, "/bank-receipt-form", file, ("Date", "2026-03-10"), ("BankAccount", bank), ("Lines[0].Amount", "100"));
        await Create(admin, "/bank-payment-form", file, ("Date", "2026-03-12"), ("BankAccount", bank), ("BankClearStatus", "Pending"), ("Lines[0].Amount", "30"));

        var page = await admin.GetStringAsync("/bank-accounts?FileID=" + file);
        var text = Regex.Replace(page, "<[^>]+>", " ");
        Assert.Matches(@"Main bank\s+2\s+1,100\.00\s+-30\.00\s+1,070\.00", text);
        Assert.Matches(@"Savings\s+250\.00\s+250\.00", text);
        // The totals row adds up the accounts: 2 uncategorized lines, 1,350.00 cleared, -30.00 pending, 1,320.00 actual.
        Assert.Matches(@"Never\s+2\s+1,350\.00\s+0\.00\s+-30\.00\s+1,320\.00", text);
        // The statement balance leads to the account's cleared transactions only.
        var cleared = await admin.GetStringAsync(Regex.Match(page, "href=\"(/bank-account-transactions[^\"]+ClearedOnly[^\"]+)\"").Groups[1].Value.Replace("&amp;", "&"));
        Assert.Contains("100.00", cleared);
        Assert.DoesNotContain("-30.00", cleared);
    }

    [Fact]
    public async Task Receipt_and_payment_batch_operations_list_them_and_delete_the_ticked_ones()
    {
        var (admin, file) = await Business("Batch shop");
        var (kept, gone, paid) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
        new ObjectStore().Put(Guid.Parse(file), new Manager.Model.Receipt { Key = kept, Date = new DateTime(2026, 3, 1), Payer = "Kept payer" });
        new ObjectStore().Put(Guid.Parse(file), new Manager.Model.Receipt { Key = gone, Date = new DateTime(2026, 3, 2), Payer = "Gone payer" });
        new ObjectStore().Put(Guid.Parse(file), new Manager.Model.Payment { Key = paid, Date = new DateTime(2026, 3, 3), Payee = "Some payee" });
        Assert.Contains("2026-03-02 Gone payer", await admin.GetStringAsync("/receipt-batch-operations?FileID=" + file));
        Assert.Contains("2026-03-03 Some payee", await admin.GetStringAsync("/payment-batch-operations?FileID=" + file));

        Assert.Equal("1", await (await admin.PostAsync("/receipt-batch-operations?FileID=" + file, Form(("Keys", gone.ToString())))).Content.ReadAsStringAsync());
        Assert.Equal(new[] { kept }, new ObjectStore().Get(Guid.Parse(file)).OfType<Manager.Model.Receipt>().Select(x => x.Key));
        Assert.Single(new ObjectStore().Get(Guid.Parse(file)).OfType<Manager.Model.Payment>());
    }

    [Fact]
    public async Task Transfers_are_listed_on_their_batch_page_and_the_ticked_ones_deleted_from_the_ledger()
    {
        var (admin, file) = await Business("Transfer batch shop");
        var bank = await Create(admin, "/bank-account-form", file, ("Name", "Main bank"));
        var cash = await Create(admin, "/cash-account-form", file, ("Name", "Till"));
        var gone = await Create(admin, "/inter-account-transfer-form", file, ("Date", "2026-03-15"), ("PaidFrom", bank), ("ReceivedIn", cash), ("Amount", "200"), ("Description", "Float"));
        await Create(admin, "/inter-account-transfer-form", file, ("Date", "2026-03-16"), ("PaidFrom", cash), ("ReceivedIn", bank), ("Amount", "50"));
        // The form's defaults (kept under the type's key) are no transfer to delete.
        await admin.PostAsync("/inter-account-transfer-form?Key=" + Manager.Serialization.GetGuidByType(typeof(Manager.Model.InterAccountTransfer)) + "&FileID=" + file, Form(("PaidFrom", bank), ("ReceivedIn", cash), ("Description", "Default")));
        var batch = await admin.GetStringAsync("/inter-account-transfer-batch-operations?FileID=" + file);
        Assert.Contains("2026-03-15 Float 200.00", batch);
        Assert.DoesNotContain("Default", batch);

        Assert.Equal("1", await (await admin.PostAsync("/inter-account-transfer-batch-operations?FileID=" + file, Form(("Keys", gone)))).Content.ReadAsStringAsync());
        Assert.Matches("Main bank</td><td[^>]*><a[^>]*>50.00", await admin.GetStringAsync("/summary?FileID=" + file));
    }

    [Fact]
    public async Task A_bank_account_converted_into_a_cash_account_keeps_its_balance_and_its_receipts_and_payments_become_cash_ones_settling_the_same_customer()
    {
        var (admin, file) = await Business("Convert shop");
        var bank = await Create(admin, "/bank-account-form", file, ("Name", "Old bank"), ("StartingBalance", "100"));
        var customer = await Create(admin, "/customer-form", file, ("Name", "Paying customer"));
        await Create(admin, "/bank-receipt-form", file, ("Date", "2026-03-10"), ("BankAccount", bank), ("Customer", customer), ("Lines[0].Amount", "30"));
        await Create(admin, "/bank-payment-form", file, ("Date", "2026-03-11"), ("BankAccount", bank), ("Payee", "Some payee"), ("Lines[0].Amount", "5"));
        var receivables = new Regex("Accounts receivable</td><td[^>]*><a[^>]*>([^<]*)");
        var owed = receivables.Match(await admin.GetStringAsync("/summary?FileID=" + file)).Groups[1].Value;
        Assert.Contains("/convert-into-cash-account?", await admin.GetStringAsync("/bank-accounts?FileID=" + file));
        Assert.Contains("name=\"BankAccount\"", await admin.GetStringAsync("/convert-into-cash-account?FileID=" + file));

        var converted = await admin.PostAsync("/convert-into-cash-account?FileID=" + file, Form(("BankAccount", bank)));
        var list = await admin.GetStringAsync(converted.Headers.Location!.ToString());
        Assert.Matches("Old bank</td><td[^>]*><a href=\"/cash-account-transactions[?]CashAccount=" + bank + "[^>]*>125.00", list);
        Assert.DoesNotContain("Old bank", await admin.GetStringAsync("/bank-accounts?FileID=" + file));
        Assert.Contains("Some payee", await admin.GetStringAsync("/cash-transactions?FileID=" + file));
        // The receipt still settles the customer's balance.
        Assert.Equal(owed, receivables.Match(await admin.GetStringAsync("/summary?FileID=" + file)).Groups[1].Value);
    }

    [Fact]
    public async Task A_cash_receipt_and_a_cash_payment_move_the_cash_account_on_the_summary()
    {
        var (admin, file) = await Business("Cash shop");
        var till = await Create(admin, "/cash-account-form", file, ("Name", "Till"), ("StartingBalance", "100"));
        var (sales, rent) = (Guid.NewGuid(), Guid.NewGuid());
        new ObjectStore().PutMany(Guid.Parse(file), new Manager.Model.Object[] { new Manager.Model.ProfitAndLossStatementAccount { Key = sales, Name = "Sales" }, new Manager.Model.ProfitAndLossStatementAccount { Key = rent, Name = "Rent" } });
        // The lines grid: a row a line, the account picker listing the business's accounts; the notes may stay empty.
        Assert.Matches("(?s)foreach: Lines.*select2data: Account.*>Sales</option>.*click: AddLines.*value: Notes\"></textarea>", await admin.GetStringAsync("/cash-receipt-form?FileID=" + file));
        // The lines' invoice and disbursement keys the cash forms set get no column on the model-built forms.
        Assert.DoesNotContain("].Disbursement", await admin.GetStringAsync("/purchase-invoice-form?FileID=" + file));

        // 2 x 25 + 10 received, 35 paid: the till holds 100 + 60 - 35.
        await Create(admin, "/cash-receipt-form", file, ("Date", "2026-04-02"), ("CashAccount", till), ("Payer", "Walk-in"),
            ("Lines[0].Description", "Cash sale"), ("Lines[0].Account", sales.ToString()), ("Lines[0].Qty", "2"), ("Lines[0].Amount", "25"), ("Lines[1].Account", sales.ToString()), ("Lines[1].Qty", ""), ("Lines[1].Amount", "10"));
        await Create(admin, "/cash-payment-form", file, ("Date", "2026-04-03"), ("CashAccount", till), ("Payee", "Landlord"), ("Lines[0].Account", rent.ToString()), ("Lines[0].Amount", "35"));
        var list = await admin.GetStringAsync("/cash-transactions?FileID=" + file);
        Assert.Contains("Walk-in", list);
        Assert.Contains("-35.00", list);
        var summary = await admin.GetStringAsync("/summary?FileID=" + file);
        Assert.Matches("Cash on hand</td><td[^>]*><a[^>]*>125.00", summary);
        Assert.Matches("Till</td><td[^>]*><a[^>]*>125.00", summary);
        Assert.Matches("Sales</td><td[^>]*><a[^>]*>60.00", summary);
        Assert.Matches("Rent</td><td[^>]*><a[^>]*>35.00", summary);

        // The knockout form requires no field (an empty cash account posts to suspense); what it refuses is a date on or before the lock date.
        new ObjectStore().Put(Guid.Parse(file), new Manager.Model.LockDate { Key = Manager.Serialization.LockDate, Date = new DateTime(2026, 5, 1) });
        var refused = await admin.PostAsync("/cash-payment-form?FileID=" + file, Form(("Date", "2026-05-01"), ("CashAccount", till), ("Lines[0].Amount", "5")));
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        Assert.Matches("Till</td><td[^>]*><a[^>]*>125.00", await admin.GetStringAsync("/summary?FileID=" + file));
    }

    [Fact]
    public async Task A_cash_receipt_shows_its_lines_and_total_on_its_view()
    {
        var (admin, file) = await Business("Cash view shop");
        var sales = Guid.NewGuid();
        new ObjectStore().Put(Guid.Parse(file), new Manager.Model.ProfitAndLossStatementAccount { Key = sales, Name = "Sales" });
        var key = await Create(admin, "/cash-receipt-form", file, ("Date", "2026-04-02"), ("Payer", "Walk-in"),
            ("Lines[0].Description", "Cash sale"), ("Lines[0].Account", sales.ToString()), ("Lines[0].Qty", "2"), ("Lines[0].Amount", "25"), ("Lines[1].Account", sales.ToString()), ("Lines[1].Amount", "10"));
        Assert.Contains("/cash-receipt-view?FileID=" + file + "&amp;Key=" + key, await admin.GetStringAsync("/cash-transactions?FileID=" + file));
        // 2 x 25 and 10 (no quantity: the amount is the line's), 60 in all.
        var view = await admin.GetStringAsync("/cash-receipt-view?FileID=" + file + "&Key=" + key);
        Assert.Matches("(?s)Walk-in.*>Cash sale</td><td[^>]*>2.00</td><td[^>]*>25.00</td><td[^>]*>50.00</td>.*>Sales</td><td[^>]*></td><td[^>]*>10.00</td><td[^>]*>10.00</td>.*>Total</td><td[^>]*>60.00</td>", view);
    }

    [Fact]
    public async Task Special_autocompletes_answer_the_stored_items_assets_employees_suppliers_and_invoices_they_filter()
    {
        var (admin, file) = await Business("Special lookup shop");
        var store = new ObjectStore();
        var id = Guid.Parse(file);
        Guid wax = Guid.NewGuid(), tools = Guid.NewGuid(), vans = Guid.NewGuid(), costs = Guid.NewGuid();
        store.Put(id, new Manager.Model.ProfitAndLossStatementAccount { Key = wax, Name = "Cleaning" });
        await Create(admin, "/inventory-item-form", file, ("Name", "Widget"));
        store.PutMany(id, new Manager.Model.Object[]
        {
            new Manager.Model.NonInventoryItem { Key = Guid.NewGuid(), Name = "Wax", IsPurchaseItem = true, PurchaseAccount = wax },
            new Manager.Model.NonInventoryItem { Key = Guid.NewGuid(), Name = "Wash", IsSaleItem = true },
            new Manager.Model.NonInventoryItem { Key = Guid.NewGuid(), Name = "Wool", IsPurchaseItem = true, IsSaleItem = true, Inactive = true },
            new Manager.Model.InventoryKit { Key = Guid.NewGuid(), Name = "Wheel kit" },
            new Manager.Model.BalanceSheetAccount { Key = tools, Name = "Tools", ControlAccount = true, ControlAccountType = Manager.Model.Enums.ControlAccountType.FixedAssets },
            new Manager.Model.BalanceSheetAccount { Key = vans, Name = "Vans", ControlAccount = true, ControlAccountType = Manager.Model.Enums.ControlAccountType.FixedAssets },
            new Manager.Model.FixedAsset { Key = Guid.NewGuid(), Name = "Drill", ControlAccount = tools },
            new Manager.Model.FixedAsset { Key = Guid.NewGuid(), Name = "Van", ControlAccount = vans },
            new Manager.Model.Employee { Key = Guid.NewGuid(), Name = "Ada" },
            new Manager.Model.Employee { Key = Guid.NewGuid(), Name = "Bob", Inactive = true },
            new Manager.Model.BalanceSheetAccount { Key = costs, Name = "Cost of sales", ControlAccount = true, ControlAccountType = Manager.Model.Enums.ControlAccountType.CostOfSales },
            new Manager.Model.SpecialAccount { Key = Guid.NewGuid(), Name = "Freight", ControlAccount = costs },
            new Manager.Model.SpecialAccount { Key = Guid.NewGuid(), Name = "Duty", ControlAccount = tools },
        });
        async Task<System.Text.Json.JsonElement> Json(string page, string query) =>
            System.Text.Json.JsonDocument.Parse(await admin.GetStringAsync(page + "?FileID=" + file + "&Page=1&" + query)).RootElement;
        static string[] Texts(System.Text.Json.JsonElement e, string list, string text) => e.GetProperty(list).EnumerateArray().Select(x => x.GetProperty(text).GetString()).ToArray();

        // Purchases offer active inventory items and purchase items; sales active inventory items, kits and sale items.
        var purchase = await Json("/purchase-invoice-item-autocomplete", "Term=w");
        Assert.Equal(new[] { "Wax", "Widget" }, Texts(purchase, "items", "text"));
        Assert.Equal(new[] { "Cleaning", "Inventory on hand" }, Texts(purchase, "items", "account"));
        Assert.Equal(new[] { "Wash", "Wheel kit", "Widget" }, Texts(await Json("/sales-invoice-item-autocomplete", "Term=w"), "core", "Name"));
        Assert.Equal(new[] { "Drill" }, Texts(await Json("/fixed-asset-autocomplete", "FilterBy=" + tools), "results", "text"));
        Assert.Equal(new[] { "Ada" }, Texts(await Json("/employee-clearing-account-autocomplete", ""), "results", "text"));
        // Special accounts under a cost of sales control account; one under none of them under the special accounts one.
        Assert.Equal(new[] { "Freight" }, Texts(await Json("/special-account-autocomplete", "FilterBy=" + costs), "results", "text"));
        Assert.Equal(new[] { "Duty" }, Texts(await Json("/special-account-autocomplete", "FilterBy=" + Manager.Model.ChartOfAccounts.SpecialAccounts), "results", "text"));

        var zeta = await Create(admin, "/supplier-form", file, ("Name", "Zeta"));
        var eta = await Create(admin, "/supplier-form", file, ("Name", "Eta"));
        await Create(admin, "/supplier-form", file, ("Name", "Zed (gone)"), ("Inactive", "true"));
        await Create(admin, "/purchase-invoice-form", file, ("IssueDate", "2026-02-01"), ("Reference", "P-1"), ("From", zeta), ("Lines[0].Amount", "5"));
        await Create(admin, "/purchase-invoice-form", file, ("IssueDate", "2026-02-02"), ("Reference", "P-2"), ("From", eta), ("Lines[0].Amount", "5"));
        Assert.Equal(new[] { "Zeta" }, Texts(await Json("/supplier-advance-payment-autocomplete", "Term=z"), "results", "text"));
        Assert.Equal(new[] { "Invoice #P-1" }, Texts(await Json("/purchase-invoices-for-debit-note-autocomplete", "FilterBy=" + zeta), "core", "Name"));
    }

    [Fact]
    public async Task The_summary_leads_to_an_account_s_postings_with_a_running_balance_and_shows_the_customized_period_and_basis()
    {
        var (admin, file) = await Business("Summary shop");
        var customer = await Create(admin, "/customer-form", file, ("Name", "Gamma Co"));
        var bank = await Create(admin, "/bank-account-form", file, ("Name", "Main bank"), ("StartingBalance", "1000"));
        var sales = Guid.NewGuid();
        new ObjectStore().Put(Guid.Parse(file), new Manager.Model.ProfitAndLossStatementAccount { Key = sales, Name = "Sales" });
        await Create(admin, "/sales-invoice-form", file, ("IssueDate", "2026-03-01"), ("To", customer), ("Lines[0].Amount", "150"), ("Lines[0].Account", sales.ToString()));
        await Create(admin, "/bank-receipt-form", file, ("Date", "2026-03-05"), ("BankAccount", bank), ("Customer", customer), ("Lines[0].Amount", "60"));
        await Create(admin, "/bank-receipt-form", file, ("Date", "2026-04-10"), ("BankAccount", bank), ("Payer", "Walk-in"), ("Lines[0].Account", sales.ToString()), ("Lines[0].Amount", "40"));

        // Cash at bank lists its bank accounts; the bank account its postings, newest first, each with the balance after it.
        static string Link(string page, string text) => WebUtility.HtmlDecode(Regex.Match(page, "href=\"([^\"]+)\">" + text).Groups[1].Value);
        var bankAccounts = await admin.GetStringAsync(Link(await admin.GetStringAsync("/summary?FileID=" + file), "1,100.00"));
        var postings = Regex.Replace(await admin.GetStringAsync(Link(bankAccounts, "1,100.00")), "<[^>]+>", " ");
        Assert.Matches(@"(?s)Walk-in\s+40\.00\s+1,100\.00.*Gamma Co\s+60\.00\s+1,060\.00.*Starting Balance\s+1,000\.00\s+1,000\.00", postings);

        // March only: the bank as at its end, the sales of the month; then every posting on the cash basis: the invoice's sale
        // counts as far as it is paid (the customer's 60, allocated to it), beside the walk-in 40.
        var key = Manager.Serialization.SummaryStartDate.ToString();
        await Create(admin, "/summary-start-date-form", file + "&Key=" + key, ("Key", key), ("Enabled", "true"), ("StartDate", "2026-03-01"), ("EndDateType", "Custom"), ("EndDate", "2026-03-31"));
        var summary = await admin.GetStringAsync("/summary?FileID=" + file);
        Assert.Matches("Cash at bank</td><td[^>]*><a[^>]*>1,060.00", summary);
        Assert.Matches("Sales</td><td[^>]*><a[^>]*>150.00", summary);
        // A journal entry is not an invoice: it counts on both bases.
        await Create(admin, "/journal-entry-form", file, ("Date", "2026-04-20"), ("Narration", "Sale in kind"),
            ("Lines[0].Account", Manager.Model.ChartOfAccounts.AccountsReceivable.ToString()), ("Lines[0].AccountsReceivableCustomer", customer), ("Lines[0].Debit", "5"), ("Lines[1].Account", sales.ToString()), ("Lines[1].Credit", "5"));
        await Create(admin, "/summary-start-date-form", file + "&Key=" + key, ("Key", key), ("AccountingBasis", "Cash"));
        Assert.Matches("Sales</td><td[^>]*><a[^>]*>105.00", await admin.GetStringAsync("/summary?FileID=" + file));
    }

    [Fact]
    public async Task The_purchase_invoice_and_debit_note_contact_autocompletes_answer_the_matching_suppliers()
    {
        var (admin, file) = await Business("Contact shop");
        var key = Manager.Serialization.BaseCurrency.ToString();
        await Create(admin, "/base-currency-form", file + "&Key=" + key, ("Key", key), ("Currency", Manager.Model.Master.Currencies.All.Single(x => x.Code == "EUR").Key.ToString()));
        await Create(admin, "/supplier-form", file, ("Name", "Delta"), ("Code", "D1"));
        await Create(admin, "/supplier-form", file, ("Name", "Delphi"), ("Inactive", "true"));
        await Create(admin, "/supplier-form", file, ("Name", "Epsilon"));

        // Active suppliers only, with the base currency's code; the debit note's lists every supplier.
        var purchase = System.Text.Json.JsonDocument.Parse(await admin.GetStringAsync("/purchase-invoice-contact-autocomplete?FileID=" + file + "&Page=1&Term=del")).RootElement;
        Assert.Equal("D1 - Delta", Assert.Single(purchase.GetProperty("results").EnumerateArray()).GetProperty("text").GetString());
        Assert.Equal("EUR", purchase.GetProperty("results")[0].GetProperty("currency").GetString());
        var debit = System.Text.Json.JsonDocument.Parse(await admin.GetStringAsync("/debit-note-contact-autocomplete?FileID=" + file + "&Page=1&Term=del")).RootElement;
        Assert.Equal(new[] { "Delphi", "D1 - Delta" }, debit.GetProperty("results").EnumerateArray().Select(x => x.GetProperty("text").GetString()));
    }

    [Fact]
    public async Task The_bank_transactions_batch_delete_lists_an_account_s_receipts_and_payments_and_deletes_only_its_ticked_ones()
    {
        var (admin, file) = await Business("Bank batch shop");
        var (main, other) = (await Create(admin, "/bank-account-form", file, ("Name", "Main")), await Create(admin, "/bank-account-form", file, ("Name", "Other")));
        var receipt = await Create(admin, "/bank-receipt-form", file, ("Date", "2026-03-05"), ("BankAccount", main), ("Payer", "Walk-in"), ("Lines[0].Amount", "40"));
        var payment = await Create(admin, "/bank-payment-form", file, ("Date", "2026-03-06"), ("BankAccount", main), ("Payee", "Landlord"), ("Lines[0].Amount", "25"));
        var elsewhere = await Create(admin, "/bank-receipt-form", file, ("Date", "2026-03-07"), ("BankAccount", other), ("Payer", "Elsewhere"), ("Lines[0].Amount", "5"));
        var page = "/bank-transactions-batch-delete?FileID=" + file + "&BankAccount=" + main;
        Assert.Matches("(?s)Landlord.*-25.00.*Walk-in.*40.00", await admin.GetStringAsync(page));
        Assert.DoesNotContain("Elsewhere", await admin.GetStringAsync(page));

        // A key of another account's receipt is ignored.
        var response = await admin.PostAsync(page, Form(("Keys", Guid.Parse(payment).ToString("N")), ("Keys", Guid.Parse(elsewhere).ToString("N"))));
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        var objects = new ObjectStore().Get(Guid.Parse(file));
        Assert.Empty(objects.OfType<Manager.Model.BankPayment>());
        Assert.Equal(new[] { receipt, elsewhere }.Order(), objects.OfType<Manager.Model.BankReceipt>().Select(x => x.Key.ToString()).Order());
    }

    [Fact]
    public async Task A_disbursement_is_listed_uninvoiced_written_off_on_its_form_or_invoiced_to_its_customer_and_the_ledger_follows()
    {
        var (admin, file) = await Business("Recharging shop");
        var customer = await Create(admin, "/customer-form", file, ("Name", "Acme"));
        var supplier = await Create(admin, "/supplier-form", file, ("Name", "Courier Co"));
        var recoverable = Manager.Model.ChartOfAccounts.DisbursementsRecoverable.ToString();
        // The purchase invoice's lines are costs recharged to the customer, on the disbursements recoverable account.
        Assert.Contains("<option value=\"" + recoverable + "\"", await admin.GetStringAsync("/purchase-invoice-form?FileID=" + file));
        await Create(admin, "/purchase-invoice-form", file, ("IssueDate", "2026-03-01"), ("From", supplier),
            ("Lines[0].Description", "Courier"), ("Lines[0].Amount", "40"), ("Lines[0].Account", recoverable), ("Lines[0].Customer", customer),
            ("Lines[1].Description", "Taxi"), ("Lines[1].Amount", "15"), ("Lines[1].Account", recoverable), ("Lines[1].Customer", customer));
        var list = await admin.GetStringAsync("/disbursements?FileID=" + file);
        Assert.Matches("(?s)Acme.*Courier.*40.00.*Uninvoiced", list);
        Assert.Matches("Disbursements recoverable</td><td[^>]*><a[^>]*>55.00", await admin.GetStringAsync("/summary?FileID=" + file));

        // The taxi is written off on its form.
        var taxi = WebUtility.HtmlDecode(Regex.Match(list, "href=\"(/disbursement-form[^\"]*)\"[^<]*(<[^<]*){0,12}Taxi").Groups[1].Value);
        Assert.Equal(HttpStatusCode.Redirect, (await admin.PostAsync(taxi, Form(("DisbursementStatus", "WrittenOff"), ("DisbursementWriteOffDate", "2026-03-05")))).StatusCode);
        Assert.Matches("(?s)Taxi.*Written-off", await admin.GetStringAsync("/disbursements?FileID=" + file));

        // A new sales invoice for the customer offers the uninvoiced courier only; ticked, it is invoiced.
        var next = (await admin.PostAsync("/select-customer-for-sales-invoice-form?FileID=" + file, Form(("Customer", customer)))).Headers.Location!.ToString();
        var form = await admin.GetStringAsync(next);
        Assert.DoesNotContain("Taxi", form);
        var item = Regex.Match(form, "name=\"Items\" value=\"([^\"]+)\"").Groups[1].Value;
        Assert.Equal(next, (await admin.PostAsync(next, Form())).Headers.Location!.ToString());
        var view = (await admin.PostAsync(next, Form(("Items", item)))).Headers.Location!.ToString();
        Assert.Contains("Courier", await admin.GetStringAsync(view));
        Assert.Matches("(?s)Courier.*Invoiced", await admin.GetStringAsync("/disbursements?FileID=" + file));
        var summary = await admin.GetStringAsync("/summary?FileID=" + file);
        Assert.Matches("Accounts receivable</td><td[^>]*><a[^>]*>40.00", summary);
        Assert.Matches("Unrecoverable disbursements</td><td[^>]*><a[^>]*>15.00", summary);
        Assert.DoesNotContain("Disbursements recoverable", summary);
        // The customer's statement holds what is owed (the invoice), not the costs recharged to it.
        var moves = await admin.PostAsync("/customer-statements-form?FileID=" + file, Form(("StatementType", "Transactions"), ("From", "2026-01-01"), ("To", "2026-12-31")));
        Assert.Matches(@"Acme</td>.*>1<.*40\.00", await admin.GetStringAsync(moves.Headers.Location!.ToString()));
    }

    [Fact]
    public async Task Disbursements_recharged_for_less_than_they_cost_leave_the_shortfall_unrecoverable()
    {
        var (admin, file) = await Business("Undercharging shop");
        var (customer, invoice) = (Guid.NewGuid(), Guid.NewGuid());
        var recoverable = new Manager.Model.TransactionLine { Account = Manager.Model.ChartOfAccounts.DisbursementsRecoverable, Customer = customer, Amount = 100, Disbursement = Guid.NewGuid(), DisbursementStatus = Manager.Model.Enums.DisbursementStatus.Invoiced, DisbursementSalesInvoice = invoice };
        new ObjectStore().PutMany(Guid.Parse(file), new Manager.Model.Object[] { new Manager.Model.Customer { Key = customer, Name = "Acme" },
            new Manager.Model.PurchaseInvoice { Key = Guid.NewGuid(), IssueDate = new DateTime(2026, 3, 1), Lines = new[] { recoverable } },
            new Manager.Model.SalesInvoice { Key = invoice, IssueDate = new DateTime(2026, 3, 2), To = customer, Lines = new[] { new Manager.Model.TransactionLine { Account = Manager.Model.ChartOfAccounts.DisbursementsIncome, Amount = 80 } } } });
        var summary = await admin.GetStringAsync("/summary?FileID=" + file);
        Assert.Matches("Accounts receivable</td><td[^>]*><a[^>]*>80.00", summary);
        Assert.Matches("Unrecoverable disbursements</td><td[^>]*><a[^>]*>20.00", summary);
        Assert.DoesNotContain("Disbursements recoverable", summary);
        Assert.DoesNotContain("Disbursements income", summary);
    }
}
