using System.Net;
using netDumbster.smtp;
using static Manager.Tests.ServerFixture;

namespace Manager.Tests;

[Collection("server")]
public sealed class RepairPageTests(ServerFixture server)
{
    async Task<(HttpClient admin, Guid file)> Business(string name)
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", name)));
        return (admin, new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == name).Key);
    }

    [Fact]
    public async Task Purge_removes_the_objects_of_the_type_chosen_and_only_those()
    {
        var (admin, file) = await Business("Purge shop");
        var q = "?FileID=" + file;
        await admin.PostAsync("/customer-form" + q, Form(("Name", "One")));
        await admin.PostAsync("/customer-form" + q, Form(("Name", "Two")));
        await admin.PostAsync("/supplier-form" + q, Form(("Name", "Kept")));
        var type = Manager.Serialization.GetGuidByType(typeof(Manager.Model.Customer)).ToString();
        Assert.Contains("Manager.Model.Customer (2)", await admin.GetStringAsync("/purge" + q));

        Assert.Equal("Deleted 0 objects", await (await admin.PostAsync("/purge" + q, Form(("Type", "")))).Content.ReadAsStringAsync());
        Assert.Equal("Deleted 2 objects", await (await admin.PostAsync("/purge" + q, Form(("Type", type)))).Content.ReadAsStringAsync());
        Assert.Empty(new ObjectStore().Get(file).OfType<Manager.Model.Customer>());
        Assert.Single(new ObjectStore().Get(file).OfType<Manager.Model.Supplier>());
    }

    [Fact]
    public async Task The_email_test_sends_a_message_to_the_business_address_and_reports_a_failed_server()
    {
        var (admin, file) = await Business("Mail shop");
        using var smtp = Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build();
        var sent = await admin.PostAsync("/email-test?FileID=" + file, Form(("Email", "owner@shop.test"), ("Host", "127.0.0.1"), ("Port", smtp.Configuration.Port.ToString())));
        Assert.Equal("Test email successfully sent", await sent.Content.ReadAsStringAsync());
        var message = Assert.Single(smtp.ReceivedEmail);
        Assert.Equal("owner@shop.test", message.FromAddress.ToString());
        Assert.Contains("Mail shop", message.Headers["From"]);

        smtp.Stop();
        var failed = await admin.PostAsync("/email-test?FileID=" + file, Form(("Host", "127.0.0.1"), ("Port", smtp.Configuration.Port.ToString())));
        Assert.Equal(HttpStatusCode.InternalServerError, failed.StatusCode);
    }

    [Fact]
    public async Task Fix_receipts_marks_paid_by_other_a_receipt_whose_lines_name_another_customer()
    {
        var (admin, file) = await Business("Fix shop");
        var (a, b) = (Guid.NewGuid(), Guid.NewGuid());
        Manager.Model.Receipt Receipt(Guid? customer, params Guid?[] lines) => new() { Key = Guid.NewGuid(), PaidBy = Manager.Model.Enums.PayerPayeeType.Customer, Customer = customer,
            Lines = lines.Select(x => new Manager.Model.Receipt.Line { AccountsReceivableCustomer = x, Amount = 1 }).ToArray() };
        var mixed = Receipt(a, a, b);
        new ObjectStore().PutMany(file, new Manager.Model.Object[] { mixed, Receipt(a, a, a), Receipt(a, (Guid?)null), Receipt(null, b) });
        var fileId = "?FileID=" + HttpFramework.Serialization.BytesToUrlString(System.Text.Encoding.UTF8.GetBytes(file.ToString("N")));

        Assert.Contains("OK - 1", await admin.GetStringAsync("/fix-receipts" + fileId));
        var receipts = new ObjectStore().Get(file).OfType<Manager.Model.Receipt>().ToArray();
        Assert.Equal(Manager.Model.Enums.PayerPayeeType.Other, receipts.Single(x => x.Key == mixed.Key).PaidBy);
        Assert.Equal(3, receipts.Count(x => x.PaidBy == Manager.Model.Enums.PayerPayeeType.Customer));
        Assert.Contains("OK - 0", await admin.GetStringAsync("/fix" + fileId));
    }

    [Fact]
    public async Task Fix_journal_entries_moves_lines_posted_to_a_customer_onto_receivables_and_special_accounts_take_divisions()
    {
        var (admin, file) = await Business("Journal fix shop");
        var (customer, loans, division) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
        var entry = new Manager.Model.JournalEntry { Key = Guid.NewGuid(), Narration = "Old", Lines = new[] { new Manager.Model.JournalEntry.Line { Account = customer, Debit = 5 }, new Manager.Model.JournalEntry.Line { Account = loans, Division = division, Credit = 5 } } };
        var receipt = new Manager.Model.Receipt { Key = Guid.NewGuid(), Date = new DateTime(2026, 1, 2), ReceivedIn = Guid.NewGuid(), Lines = new[] { new Manager.Model.Receipt.Line { Account = customer, Amount = 5 } } };
        new ObjectStore().PutMany(file, new Manager.Model.Object[] { new Manager.Model.Customer { Key = customer, Name = "Epsilon" }, new Manager.Model.BalanceSheetAccount { Key = loans, Name = "Loans" }, new Manager.Model.Division { Key = division, Name = "North" }, entry, receipt, new Manager.Model.BankAccount { Key = receipt.ReceivedIn.Value, Name = "Main bank" } });
        var fileId = "?FileID=" + HttpFramework.Serialization.BytesToUrlString(System.Text.Encoding.UTF8.GetBytes(file.ToString("N")));

        Assert.Equal("2", await (await admin.PostAsync("/fix-journal-entries" + fileId, Form())).Content.ReadAsStringAsync());
        var line = new ObjectStore().Get(file).OfType<Manager.Model.JournalEntry>().Single().Lines[0];
        Assert.Equal((Manager.Model.ChartOfAccounts.AccountsReceivable, customer), (line.Account.Value, line.AccountsReceivableCustomer.Value));
        // The receipt now settles the customer's balance in the books: it moved from the customer's key to receivables.
        var summary = await admin.GetStringAsync("/summary?FileID=" + file);
        Assert.Matches("Main bank</td><td[^>]*><a[^>]*>5.00", summary);
        Assert.Matches("Accounts receivable</td><td[^>]*><a[^>]*>0.00", summary);

        await admin.PostAsync("/create-special-accounts" + fileId, Form(("Key", loans.ToString())));
        var objects = new ObjectStore().Get(file).ToArray();
        var control = objects.OfType<Manager.Model.ControlAccountForSpecialAccounts>().Single();
        Assert.Equal("Loans (Code)", control.Name);
        var special = objects.OfType<Manager.Model.SpecialAccount>().Single(x => x.Name == "North");
        line = objects.OfType<Manager.Model.JournalEntry>().Single().Lines[1];
        Assert.Equal((control.Key, special.Key), (line.Account.Value, line.SpecialAccount.Value));
    }

    static string FileBytes(Guid file) => "?FileID=" + HttpFramework.Serialization.BytesToUrlString(System.Text.Encoding.UTF8.GetBytes(file.ToString("N")));

    [Fact]
    public async Task Purchase_invoices_with_a_line_discounted_in_percent_get_their_discount_flag_once_and_post_less_the_discount()
    {
        var (admin, file) = await Business("Discount flag shop");
        var supplier = new Manager.Model.Supplier { Key = Guid.NewGuid(), Name = "Omega" };
        Manager.Model.PurchaseInvoice Invoice(decimal? discount) => new() { Key = Guid.NewGuid(), IssueDate = new DateTime(2026, 1, 5), From = supplier.Key, Lines = new[] { new Manager.Model.TransactionLine { Amount = 100, Discount = discount } } };
        var discounted = Invoice(10);
        new ObjectStore().PutMany(file, new Manager.Model.Object[] { supplier, discounted, Invoice(null), Invoice(0) });
        async Task<string> Post() => await (await admin.PostAsync("/set-discount-checkbox-on-purchase-invoices" + FileBytes(file), Form())).Content.ReadAsStringAsync();

        Assert.Equal("Done - 1", await Post());
        Assert.Equal(new[] { discounted.Key }, new ObjectStore().Get(file).OfType<Manager.Model.PurchaseInvoice>().Where(x => x.Discount).Select(x => x.Key));
        Assert.Equal("Done - 0", await Post());
        Assert.Contains("Accounts payable 290.00 Omega 290.00", Shop.Strip(await admin.GetStringAsync("/summary?FileID=" + file)));
    }

    [Fact]
    public async Task Undelete_restores_the_transactions_set_aside_before_the_start_date_in_place_of_their_wrappers()
    {
        var (admin, file) = await Business("Undelete shop");
        var (entry, receipt) = (Guid.NewGuid(), Guid.NewGuid());
        new ObjectStore().PutMany(file, new Manager.Model.Object[]
        {
            new Manager.Model.Obsolete.Obsolete72.Obsolete { Key = entry, JournalEntry = new() { Key = Guid.NewGuid(), Date = new DateTime(2025, 12, 30), Narration = "Set aside" } },
            new Manager.Model.Obsolete.Obsolete72.Obsolete { Key = receipt, Receipt = new() { Key = Guid.NewGuid(), Date = new DateTime(2025, 12, 31), Payer = "Old payer" } },
        });

        Assert.Equal("Done - 2", await (await admin.PostAsync("/undelete-transactions-before-start-date" + FileBytes(file), Form())).Content.ReadAsStringAsync());
        var objects = new ObjectStore().Get(file).ToArray();
        Assert.Equal("Set aside", objects.OfType<Manager.Model.JournalEntry>().Single(x => x.Key == entry).Narration);
        Assert.Equal("Old payer", objects.OfType<Manager.Model.Receipt>().Single(x => x.Key == receipt).Payer);
        Assert.Empty(objects.OfType<Manager.Model.Obsolete.Obsolete72.Obsolete>());
    }

    [Fact]
    public async Task Fix_starting_balances_reverses_what_receipts_before_the_start_date_left_on_a_balance_sheet_account_once()
    {
        var shop = await server.Business("Starting balances shop");
        var loans = Guid.NewGuid();
        new ObjectStore().PutMany(shop.File, new Manager.Model.Object[] { new Manager.Model.BalanceSheetAccount { Key = loans, Name = "Loans" },
            new Manager.Model.Obsolete.Obsolete72.StartDate { Key = Manager.Serialization.StartDate, Date = new DateTime(2026, 2, 1) } });
        await shop.Post("/bank-receipt-form", ("Date", "2026-01-10"), ("BankAccount", shop.Bank), ("Lines[0].Account", loans.ToString()), ("Lines[0].Amount", "300"));
        await shop.Post("/bank-receipt-form", ("Date", "2026-02-10"), ("BankAccount", shop.Bank), ("Lines[0].Account", loans.ToString()), ("Lines[0].Amount", "50"));
        var page = "/fix-starting-balances" + FileBytes(shop.File);

        Assert.Contains("2/1/2026 Loans 300.00 2/1/2026 Retained earnings 300.00 Click", Shop.Strip(await shop.Admin.GetStringAsync(page)));
        await shop.Admin.PostAsync(page, Form());
        var lines = new ObjectStore().Get(shop.File).OfType<Manager.Model.JournalEntry>().Single().Lines;
        Assert.Equal(new (Guid?, decimal?, decimal?)[] { (loans, 300, 0), (Manager.Model.ChartOfAccounts.RetainedEarnings, 0, 300) }, lines.Select(x => (x.Account, x.Debit, x.Credit)));
        Assert.Contains("Loans -50.00", await shop.Text("/summary"));
        Assert.Contains("Success.", await shop.Admin.GetStringAsync(page));
    }

    [Fact]
    public async Task Fix_attachments_fetches_each_remote_attachment_from_the_store_and_keeps_it_decrypted()
    {
        var (admin, file) = await Business("Attachment shop");
        using var moto = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("python3", "-m moto.server -H 127.0.0.1 -p 19850") { RedirectStandardError = true, RedirectStandardOutput = true })!;
        try
        {
            using var s3 = new HttpClient { BaseAddress = new Uri(server.AttachmentsUrl) };
            for (var i = 0; i < 100 && !await Up(s3); i++)
                await Task.Delay(100);
            using var aes = System.Security.Cryptography.Aes.Create();
            var content = System.Text.Encoding.UTF8.GetBytes("Receipt scan");
            var attachment = new Manager.Model.Attachment { Key = Guid.NewGuid(), Name = "scan.pdf", Account = Guid.NewGuid(), File = Guid.NewGuid(), AesKey = aes.Key, AesIV = aes.IV };
            (await s3.PutAsync(attachment.Account + "", null)).EnsureSuccessStatusCode();
            var upload = new ByteArrayContent(aes.CreateEncryptor().TransformFinalBlock(content, 0, content.Length)) { Headers = { ContentType = new("application/octet-stream") } };
            upload.Headers.Add("x-amz-acl", "public-read");
            (await s3.PutAsync(attachment.Account + "/" + attachment.File, upload)).EnsureSuccessStatusCode();
            new ObjectStore().Put(file, attachment);

            Assert.Contains("scan.pdf", await admin.GetStringAsync("/fix-attachments?FileID=" + file));
            Assert.True(new ObjectStore().Get(file).OfType<Manager.Model.Attachment>().Single().IsLocal);
            using var db = new ObjectStore().SQLiteConnection(file);
            Assert.Equal(content, db.Find<Manager.ApplicationData.Blob>(attachment.Key).Content);
        }
        finally
        {
            moto.Kill(true);
        }

        static async Task<bool> Up(HttpClient s3)
        {
            try { return (await s3.GetAsync("")).IsSuccessStatusCode; }
            catch (HttpRequestException) { return false; }
        }
    }
}
