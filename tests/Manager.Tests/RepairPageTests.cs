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
