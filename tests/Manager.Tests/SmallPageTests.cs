using static Manager.Tests.ServerFixture;

namespace Manager.Tests;

/// <summary>Recurring payslips, sales invoice items, production orders' batch page, an email's view check, a customer's
/// disbursements recoverable, and the pending early payment discounts and late payment fees.</summary>
[Collection("server")]
public sealed class SmallPageTests(ServerFixture server)
{
    /// <summary>The FileID the business template pages name a business by (the UTF-8 bytes of its key's 32 digits).</summary>
    static string FileBytes(Guid file) => "FileID=" + HttpFramework.Serialization.BytesToUrlString(System.Text.Encoding.UTF8.GetBytes(file.ToString("N")));

    [Fact]
    public async Task A_recurring_payslip_saved_on_its_form_is_listed_with_its_employee_and_interval()
    {
        var shop = await server.Business("Recurring payslip shop");
        var ada = Guid.NewGuid();
        new ObjectStore().Put(shop.File, new Manager.Model.Employee { Key = ada, Name = "Ada" });
        Assert.Contains("value=\"" + ada + "\">Ada</option>", await shop.Page("/recurring-payslip-form"));
        await shop.Post("/recurring-payslip-form", ("Employee", ada.ToString()), ("NextPayslip", "2026-07-01"), ("PeriodNumber", "2"), ("PeriodType", "Week"), ("Earnings[0].Amount", "900"));
        Assert.Contains("Ada 7/1/2026 Every 2 Weeks", await shop.Text("/recurring-payslips"));
    }

    [Fact]
    public async Task Sales_invoice_items_pasted_from_a_spreadsheet_are_imported_and_listed()
    {
        var shop = await server.Business("Item import shop");
        var imported = await shop.Admin.PostAsync(shop.Url("/import-sales-invoice-items"), Form(("Content", "Consulting hour\t120.50\tBy the hour\nSetup fee\t300\t"), ("Import", "true"), ("Columns", "3"),
            ("Columns[0].FieldName", "Name"), ("Columns[1].FieldName", "UnitPrice"), ("Columns[2].FieldName", "Description")));
        Assert.Equal(shop.Url("/sales-invoice-items"), imported.Headers.Location?.ToString());
        Assert.Contains("Consulting hour 120.50 By the hour Setup fee 300.00", await shop.Text("/sales-invoice-items"));
    }

    [Fact]
    public async Task A_negative_price_pasted_from_a_spreadsheet_is_imported_with_its_sign()
    {
        var shop = await server.Business("Discount import shop");
        await shop.Admin.PostAsync(shop.Url("/import-sales-invoice-items"), Form(("Content", "Loyalty discount\t-15.00"), ("Import", "true"), ("Columns", "2"),
            ("Columns[0].FieldName", "Name"), ("Columns[1].FieldName", "UnitPrice")));
        Assert.Contains("Loyalty discount -15.00", await shop.Text("/sales-invoice-items"));
    }

    [Fact]
    public async Task The_production_orders_batch_page_lists_the_manufacturing_orders_and_deletes_the_ticked_ones()
    {
        var shop = await server.Business("Factory shop");
        await shop.Post("/manufacturing-order-form", ("Date", "2026-03-01"), ("Description", "Widgets run"), ("Qty", "5"));
        await shop.Post("/manufacturing-order-form", ("Date", "2026-03-02"), ("Description", "Gadgets run"), ("Qty", "2"));
        var orders = new ObjectStore().Get(shop.File).OfType<Manager.Model.ManufacturingOrder>().ToArray();
        Assert.Contains("2026-03-02 Gadgets run", await shop.Text("/production-order-batch-operations"));

        Assert.Equal("1", await shop.Post("/production-order-batch-operations", ("Keys", orders.Single(x => x.Description == "Gadgets run").Key.ToString())));
        Assert.Equal("Widgets run", new ObjectStore().Get(shop.File).OfType<Manager.Model.ManufacturingOrder>().Single().Description);
    }

    [Fact]
    public async Task An_email_shows_not_viewed_until_its_tracking_beacon_is_fetched_then_the_time_it_was_viewed()
    {
        var shop = await server.Business("Mail tracking shop");
        var email = new Manager.Model.Email { Key = Guid.NewGuid(), Attachment = "beacon-" + Guid.NewGuid().ToString("N") };
        new ObjectStore().Put(shop.File, email);
        Assert.Contains("Not viewed", await shop.Page("/email-view-check?Key=" + email.Key));

        using var billing = new HttpClient { BaseAddress = new Uri(server.Billing.Address) };
        (await billing.GetAsync("beacon/" + email.Attachment)).EnsureSuccessStatusCode();
        Assert.Contains("Viewed - ", await shop.Page("/email-view-check?Key=" + email.Key));
        Assert.NotNull(new ObjectStore().Get(shop.File).OfType<Manager.Model.Email>().Single().Viewed);
    }

    [Fact]
    public async Task A_customer_s_disbursements_recoverable_list_the_costs_paid_for_it()
    {
        var shop = await server.Business("Recharge shop");
        var (beta, gamma) = (await shop.Post("/customer-form", ("Name", "Beta")), await shop.Post("/customer-form", ("Name", "Gamma")));
        var recoverable = Manager.Model.ChartOfAccounts.DisbursementsRecoverable.ToString();
        await shop.Post("/bank-payment-form", ("Date", "2026-02-03"), ("BankAccount", shop.Bank), ("Lines[0].Account", recoverable), ("Lines[0].Customer", beta), ("Lines[0].Description", "Courier"), ("Lines[0].Amount", "40"),
            ("Lines[1].Account", recoverable), ("Lines[1].Customer", gamma), ("Lines[1].Description", "Postage"), ("Lines[1].Amount", "5"));
        var page = await shop.Text("/disbursements-recoverable?CustomerID=" + beta);
        Assert.Contains("2/3/2026 Beta Courier 40.00", page);
        Assert.DoesNotContain("Postage", page);
    }

    /// <summary>A sales invoice of 500 to a new customer, due on 31 January, with 2% off if paid within 10 days and 1.5% a
    /// month once overdue.</summary>
    static async Task<string> Invoice(Shop shop, string reference, string customer) =>
        await shop.Post("/sales-invoice-form", ("IssueDate", "2026-01-01"), ("DueDate", "2026-01-31"), ("Reference", reference), ("To", customer), ("Lines[0].Account", shop.Sales.ToString()), ("Lines[0].Amount", "500"),
            ("EarlyPaymentDiscount", "true"), ("EarlyPaymentDiscountDays", "10"), ("EarlyPaymentDiscountPercentage", "2"), ("LatePaymentFees", "ChargeMonthly"), ("LatePaymentFeesPercentage", "1.5"));

    static Task Receive(Shop shop, string date, string customer, string invoice, string amount) =>
        shop.Post("/bank-receipt-form", ("Date", date), ("BankAccount", shop.Bank), ("Lines[0].Account", customer), ("Lines[0].Invoice", invoice), ("Lines[0].Amount", amount));

    [Fact]
    public async Task An_invoice_paid_early_but_for_its_discount_gets_a_credit_note_for_it_and_an_overdue_one_a_monthly_late_payment_fee()
    {
        var shop = await server.Business("Terms shop");
        var terms = FileBytes(shop.File);
        var beta = await shop.Post("/customer-form", ("Name", "Beta"));
        var early = await Invoice(shop, "8", beta);
        await Invoice(shop, "9", beta);
        await Receive(shop, "2026-01-08", beta, early, "490");

        Assert.Contains("1/1/2026 8 Beta 500.00 10.00 10.00", Shop.Strip(await shop.Admin.GetStringAsync("/pending-early-payment-discounts?" + terms)));
        var created = await shop.Admin.PostAsync("/pending-early-payment-discounts?" + terms, null);
        Assert.Equal(shop.Url("/sales-invoices"), created.Headers.Location?.ToString());
        var note = new ObjectStore().Get(shop.File).OfType<Manager.Model.CreditNote>().Single();
        Assert.Equal(("1", early, 10m), (note.Reference, note.SalesInvoice.ToString(), note.Lines.Sum(x => x.Amount)));
        Assert.DoesNotContain("Beta", Shop.Strip(await shop.Admin.GetStringAsync("/pending-early-payment-discounts?" + terms)));

        // Invoice 9 is unpaid: a month after its due date 1.5% of the 500 due, then of the 507.50 due a month later.
        var fees = Shop.Strip(await shop.Admin.GetStringAsync("/pending-late-payment-fees?" + terms));
        Assert.Contains("1/1/2026 9 Beta 500.00 500.00 7.50", fees);
        Assert.DoesNotContain(" 8 Beta", fees);
        await shop.Admin.PostAsync("/pending-late-payment-fees?" + terms, null);
        Assert.Equal(new DateTime(2026, 2, 28), new ObjectStore().Get(shop.File).OfType<Manager.Model.LatePaymentFee>().Single().Date);
        Assert.Contains("9 Beta 500.00 507.50", await shop.Text("/sales-invoices"));
        Assert.Contains("Late payment fees 7.50", await shop.Text("/summary"));
        Assert.Contains("1/1/2026 9 Beta 500.00 507.50 7.61", Shop.Strip(await shop.Admin.GetStringAsync("/pending-late-payment-fees?" + terms)));
    }

    [Fact]
    public async Task No_discount_is_offered_for_a_payment_after_its_days_or_short_of_it_and_no_fee_before_a_month_overdue()
    {
        var shop = await server.Business("Terms rules shop");
        var terms = FileBytes(shop.File);
        var (late, shortPaid) = (await shop.Post("/customer-form", ("Name", "Late payer")), await shop.Post("/customer-form", ("Name", "Short payer")));
        await Receive(shop, "2026-01-12", late, await Invoice(shop, "1", late), "490");
        await Receive(shop, "2026-01-05", shortPaid, await Invoice(shop, "2", shortPaid), "480");
        Assert.DoesNotMatch("(Late|Short) payer", Shop.Strip(await shop.Admin.GetStringAsync("/pending-early-payment-discounts?" + terms)));

        // Due in a month's time: nothing is overdue yet.
        var today = Manager.DateTimeWithTimeZone.Today;
        var fresh = await shop.Post("/customer-form", ("Name", "New payer"));
        await shop.Post("/sales-invoice-form", ("IssueDate", today.ToString("yyyy-MM-dd")), ("DueDate", today.AddDays(30).ToString("yyyy-MM-dd")), ("Reference", "3"), ("To", fresh),
            ("Lines[0].Amount", "500"), ("LatePaymentFees", "ChargeMonthly"), ("LatePaymentFeesPercentage", "1.5"));
        var fees = Shop.Strip(await shop.Admin.GetStringAsync("/pending-late-payment-fees?" + terms));
        Assert.Contains("1 Late payer 500.00 10.00 0.15", fees);
        Assert.DoesNotContain("New payer", fees);
    }
}
