using System.Text;
using Eto.Forms;
using NorraLia.Components;
using NorraLia.Components.ConsignorAccountPanelComponents;
using NorraLia.Domain;
using NorraLia.Service;
using static NorraLia.Tests.NorraLiaFixture;

namespace NorraLia.Tests;

[Collection("NorraLia")]
public class NorraLiaTests
{
    private readonly NorraLiaFixture _fixture;

    public NorraLiaTests(NorraLiaFixture fixture) => _fixture = fixture;

    private static async Task<ConsignorAccount> SignIn(string password = "secret")
    {
        var panel = new AddConsignorPanel();
        ConsignorAccount account = null;
        panel.OnConsignorAccountSignIn += (s, e) => account = e.ConsignorAccount;
        panel.StoreText.Text = "Main Street";
        panel.ConsignorIdText.Text = "C100";
        panel.PasswordText.Text = password;
        await panel.SignInAsync();
        return account ?? new ConsignorAccount { AssignedId = panel.ErrorText.Text };
    }

    private void AssertPrinterReceived(string expected)
    {
        _fixture.Printer.WaitFor(bytes => Encoding.ASCII.GetString(bytes).Contains(expected), NorraLiaFixture.Timeout);
        Assert.Contains(expected, _fixture.Printer.ReceivedText);
    }

    [Fact]
    public void Startup_downloads_the_print_configuration_and_starts_the_print_server()
    {
        Assert.True(_fixture.StartupSucceeded);
        Assert.True(File.Exists(Path.Combine(ConfigurationService.configSaveParentFolder, "Configuration", "TPS.config")));
        Assert.Contains("CAPrinter", PrintService.Instance.PrintServer.TagPrinterNames);
        Assert.NotNull(PrintService.Instance.ConfiguredPrinter);
    }

    [Fact]
    public async Task Authenticate_answers_a_failure_when_the_service_is_unreachable()
    {
        string url = Environment.GetEnvironmentVariable("NORRALIA_SERVICE_URL");
        Environment.SetEnvironmentVariable("NORRALIA_SERVICE_URL", "http://127.0.0.1:53499");
        try
        {
            var result = await AuthService.Authenticate(new AuthService.ConsignorChallenge { consignorId = "42", time = "1", challenge = "c", Password = "secret" });
            Assert.False(result.Success);
        }
        finally
        {
            Environment.SetEnvironmentVariable("NORRALIA_SERVICE_URL", url);
        }
    }

    /// <summary>As a grid's platform does: creates a cell's control for one row, then configures it for another.</summary>
    private static Control ReuseCell(CustomCell cell, object createdFor, object configuredFor)
    {
        var callback = (CustomCell.ICallback)((Eto.ICallbackSource)cell).Callback;
        var control = callback.OnCreateCell(cell, new CellEventArgs(0, createdFor, CellStates.None));
        callback.OnConfigureCell(cell, new CellEventArgs(1, configuredFor, CellStates.None), control);
        return control;
    }

    [Fact]
    public void A_reused_grid_cell_shows_the_row_it_is_configured_for()
    {
        var first = new InventoryPrintItem { SKU = "10042" };
        var second = new InventoryPrintItem { SKU = "10043", Quantity = 3 };
        Assert.Equal("10043", ((PaddedTextCellControl)ReuseCell(new PaddedTextCell("SKU"), null, second)).Label.Text);
        var quantity = (PaddedTextCellControl)ReuseCell(new PaddedTextCell("Quantity"), first, second);
        first.Quantity = 5;
        Assert.Equal("3", quantity.Label.Text);

        var add = new ConsignorAccountPanel.ConsignorAccountTreeItem(new ConsignorAccount()) { CreateNewConsignor = true };
        var account = new ConsignorAccountPanel.ConsignorAccountTreeItem(new ConsignorAccount { AssignedId = "C100", Store = "Main Street" });
        var accountCell = (ConsignorAccountCellControl)ReuseCell(new ConsignorAccountCell(), add, account);
        Assert.Equal(("C100", "Main Street"), (accountCell.ConsignorId.Text, accountCell.Store.Text));
    }

    [Fact]
    public async Task Signing_in_through_the_main_form_saves_the_account_and_opens_its_inventory()
    {
        var form = new MainForm();
        var add = Assert.IsType<AddConsignorPanel>(await SignInThroughMainForm(form, "wrong"));
        Assert.Equal("Error: Wrong consignor id or password", add.ErrorText.Text);

        var consignor = Assert.IsType<ConsignorPanel>(await SignInThroughMainForm(form, "secret"));
        Assert.Equal("C100", consignor.ConsignorAccount.AssignedId);
        Assert.Equal("Main Street", consignor.LocationName.Text);
        Assert.Contains("\"C100\"", File.ReadAllText(Path.Combine(_fixture.Home, "account-store.json")));
    }

    /// <summary>Signs C100 in through the form's "Add consignor" entry; gives what the form then shows.</summary>
    private static async Task<Control> SignInThroughMainForm(MainForm form, string password)
    {
        var accounts = Field<ConsignorAccountPanel>(form, "ConsignorAccountPanel");
        var content = Field<Panel>(form, "ContentPanel");
        accounts.Select(accounts.Items.Single(i => i.CreateNewConsignor));
        var add = Assert.IsType<AddConsignorPanel>(content.Content);
        add.StoreText.Text = "Main Street";
        add.ConsignorIdText.Text = "C100";
        add.PasswordText.Text = password;
        await add.SignInAsync();
        return content.Content;
    }

    private async Task<ConsignorPanel> OpenInventoryInMainForm() => Assert.IsType<ConsignorPanel>(await SignInThroughMainForm(_fixture.Form, "secret"));

    private static string[] Skus(ConsignorPanel panel) =>
        (Field<ConsignorInventoryPanel>(panel, "ConsignorInventoryPanel").ConsignorPanelGrid.DataStore as IEnumerable<InventoryPrintItem>)?.Select(i => i.SKU).Order().ToArray() ?? new string[0];

    /// <summary>Waits until a search has shown its result (the Refresh button is enabled again once it ends) and the list matches.</summary>
    private static void AssertLists(ConsignorPanel panel, Func<string[], bool> skus) =>
        Assert.True(WaitUntil(() => Field<ConsignorInventoryPanel>(panel, "ConsignorInventoryPanel").ConsignorPanelGrid.DataStore != null
            && Field<Button>(panel, "Refresh").Enabled && skus(Skus(panel))), string.Join(",", Skus(panel)));

    [Fact]
    public async Task The_inventory_list_follows_the_filter_and_the_created_since_date()
    {
        var panel = await OpenInventoryInMainForm();
        var unprinted = _fixture.Service.Items.Where(i => !i.LabelPrinted).Select(i => i.SKU).Order().ToArray();
        AssertLists(panel, skus => skus.SequenceEqual(unprinted));

        panel.Filter.SelectedIndex = 0;
        AssertLists(panel, skus => skus.Length == 3);

        panel.CreatedSince.Value = new DateTime(2026, 11, 1);
        AssertLists(panel, skus => skus.SequenceEqual(new[] { "10042", "10043" }));
    }

    [Fact]
    public async Task Refresh_lists_the_inventory_again_without_the_items_printed_since()
    {
        var item = new Stubs.NorraLiaService.Item { ConsignorId = 42, SKU = "10050", ItemName = "Red mittens", Price = 6m, Date = new DateTime(2026, 12, 5) };
        _fixture.Service.Items.Add(item);
        try
        {
            var panel = await OpenInventoryInMainForm();
            AssertLists(panel, skus => skus.Contains("10050"));

            item.LabelPrinted = true;
            Field<Button>(panel, "Refresh").PerformClick();
            AssertLists(panel, skus => !skus.Contains("10050"));
        }
        finally
        {
            _fixture.Service.Items.Remove(item);
        }
    }

    [Fact]
    public async Task Printing_labels_sends_the_tags_to_the_printer_and_marks_the_items_printed()
    {
        var account = await SignIn();
        var items = (await InventoryService.LoadInventory(account, new InventoryService.InventorySearchOptions { NoLabelPrinted = true })).Data;
        var item = items.Single(i => i.SKU == "10043");
        item.Check = true;
        var window = new PrintLabelWindow(account, new List<InventoryPrintItem> { item });
        window.ShowModal();
        Field<CheckBox>(window, "PrintTotalQuantity").Checked = true;

        window.OnPrint(this, EventArgs.Empty);

        AssertPrinterReceived("\"$8.00\"");
        AssertPrinterReceived("\"10043\"");
        Assert.True(WaitUntil(() => Field<Label>(window, "PrintingStatus").Text == "Sent to printer successfully"));
        Assert.True(WaitUntil(() => _fixture.Service.Items.Single(i => i.SKU == "10043").LabelPrinted));
        var notification = _fixture.Service.PrintedNotifications.Last(n => n["printed"]![0]!.ToString() == "10043");
        Assert.Equal(2, (int)notification["totalLabelsPrinted"]!);
        Assert.Equal("Price Tag", (string)notification["tagType"]!);
    }

    [Fact]
    public async Task Mark_as_printed_retries_until_the_service_accepts_it()
    {
        var account = await SignIn();
        var panel = new ConsignorPanel(account);
        new Form { Content = panel }.Show();
        var inventory = Field<ConsignorInventoryPanel>(panel, "ConsignorInventoryPanel");
        Assert.True(WaitUntil(() => (inventory.ConsignorPanelGrid.DataStore as IEnumerable<InventoryPrintItem>)?.Any(i => i.SKU == "10042") == true),
            string.Join(",", (inventory.ConsignorPanelGrid.DataStore as IEnumerable<InventoryPrintItem>)?.Select(i => i.SKU) ?? new string[0]) + " " + Field<Label>(inventory, "ErrorText").Text);
        foreach (var item in (IEnumerable<InventoryPrintItem>)inventory.ConsignorPanelGrid.DataStore)
            item.Check = item.SKU == "10042";
        int before = _fixture.Service.PrintedNotifications.Count;
        _fixture.Service.FailNextPrintedNotifications = 1;

        Field<Button>(panel, "MarkAsPrinted").PerformClick();

        Assert.True(WaitUntil(() => _fixture.Service.Items.Single(i => i.SKU == "10042").LabelPrinted), $"{_fixture.Service.PrintedNotifications.Count - before} notifications, {Field<ConsignorInventoryPanel>(panel, "ConsignorInventoryPanel").SelectedPrintItems.Count} selected");
        Assert.Equal(before + 2, _fixture.Service.PrintedNotifications.Count);
    }

    [Theory]
    [InlineData("Restart Printer", "^@\r\n")]
    [InlineData("Calibrate Printer", "xa\r\n")]
    [InlineData("Dark", "\r\nD12\r\n")]
    [InlineData("Factory Reset Printer", "^default\r\n")]
    public void The_printer_menu_sends_its_command_to_the_printer(string menuItem, string expected)
    {
        PrinterMenuItem(menuItem).PerformClick();

        AssertPrinterReceived(expected);
    }

    private static ButtonMenuItem PrinterMenuItem(string text) =>
        new MainForm().Menu.Items.GetSubmenu("&Printer").Items.OfType<ButtonMenuItem>()
            .SelectMany(i => new[] { i }.Concat(i.Items.OfType<ButtonMenuItem>()))
            .Single(i => i.Text == text);

    [Fact]
    public async Task Restarting_the_print_system_from_the_menu_keeps_labels_printing()
    {
        PrinterMenuItem("Restart Print System").PerformClick();

        var account = await SignIn();
        var item = (await InventoryService.LoadInventory(account, new InventoryService.InventorySearchOptions())).Data.Single(i => i.SKU == "10044");
        item.Check = true;
        var window = new PrintLabelWindow(account, new List<InventoryPrintItem> { item });
        window.ShowModal();
        Assert.True(Task.Run(() => window.OnPrint(this, EventArgs.Empty)).Wait(NorraLiaFixture.Timeout), "printing hangs after the restart");
        AssertPrinterReceived("\"$30.00\"");
        Assert.True(WaitUntil(() => Field<Label>(window, "PrintingStatus").Text == "Sent to printer successfully"));
    }

    [Fact]
    public void The_print_panel_shows_the_printer_status()
    {
        var panel = new PrintPanel();
        new Form { Content = panel }.Show();
        var status = Field<Label>(panel, "PrintServerStatus");
        Assert.True(WaitUntil(() => status.Text?.EndsWith("Connected") == true), status.Text);
        Assert.Equal("LP 2844 Connected", status.Text);
    }
}
