using System.Text;
using System.Net;
using System.Text.RegularExpressions;
using BrisaLio.TPS.Common;
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.TPS.Cross;

namespace PrintServer.Tests;

public class PrintServerTests : IClassFixture<PrintServerFixture>
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);
    private readonly PrintServerFixture _fixture;

    public PrintServerTests(PrintServerFixture fixture) => _fixture = fixture;

    private PrintServerResultEventArgs WaitForResult(Action<EventHandler<PrintServerResultEventArgs>> subscribe,
        Action<EventHandler<PrintServerResultEventArgs>> unsubscribe, Func<int> start)
    {
        var results = new System.Collections.Concurrent.ConcurrentDictionary<int, PrintServerResultEventArgs>();
        EventHandler<PrintServerResultEventArgs> handler = (s, e) => results[e.PrintJobID] = e;
        subscribe(handler);
        try
        {
            int jobId = start();
            var until = DateTime.UtcNow + Timeout;
            PrintServerResultEventArgs result;
            while (!results.TryGetValue(jobId, out result) && DateTime.UtcNow < until)
                Thread.Sleep(50);
            return result;
        }
        finally { unsubscribe(handler); }
    }

    private void AssertReceived(string expected)
    {
        _fixture.Printer.WaitFor(bytes => Encoding.ASCII.GetString(bytes).Contains(expected), Timeout);
        Assert.Contains(expected, _fixture.Printer.ReceivedText);
    }

    private void AssertPrinted(PrintServerResultEventArgs result)
    {
        Assert.NotNull(result);
        Assert.True(result.Result == PrintServerResult.Success, string.Join("\n", result.PrintServerErrors?.Errors.Select(e => e.Error) ?? new string[0]));
    }

    [Fact]
    public void Initialize_loads_the_configuration_and_starts_its_printers()
    {
        Assert.True(PrintServerResult.Success == _fixture.InitializeResult, string.Join("\n", _fixture.InitializeErrors?.Errors.Select(e => e.Error) ?? new string[0]));
        Assert.Contains("Tag Printer", _fixture.Server.TagPrinterNames);
        Assert.Contains("Price Tag", _fixture.Server.TagNames);
        Assert.Contains("Sale", _fixture.Server.ReceiptNames);
    }

    [Fact]
    public void PrintTag_sends_the_tag_in_EPL_to_the_printer()
    {
        var job = new TagPrintJob("Tag Printer", "Price Tag");
        var data = new TagData(1);
        data.AddFieldValue("Price", "$12.50");
        data.AddFieldValue("SKU", "10042");
        job.AddTagData(data);
        var result = WaitForResult(h => _fixture.Server.PrintTagResult += h, h => _fixture.Server.PrintTagResult -= h, () =>
        {
            Assert.True(_fixture.Server.PrintTag(job, out int id, out string error), error);
            return id;
        });
        AssertPrinted(result);
        AssertReceived("\"$12.50\"");
        AssertReceived("\"10042\"");
        AssertReceived("\r\nP1");
    }

    [Fact]
    public void PrintReceipt_sends_the_receipt_in_ESC_POS_to_the_printer()
    {
        var job = new ReceiptPrintJob("Receipt Printer", "Sale", 1);
        job.AddFieldValue("ItemName", "Blue scarf");
        job.AddFieldValue("Price", 12.5m);
        var result = WaitForResult(h => _fixture.Server.PrintReceiptResult += h, h => _fixture.Server.PrintReceiptResult -= h, () =>
        {
            Assert.True(_fixture.Server.PrintReceipt(job, out int id, out string error), error);
            return id;
        });
        AssertPrinted(result);
        AssertReceived("SALE");
        AssertReceived("Blue scarf");
        AssertReceived("12.50");
    }

    [Fact]
    public void PrintTag_sends_a_Code_39_field_as_a_Code_39_barcode()
    {
        var job = new TagPrintJob("Tag Printer", "Barcode Tag");
        var data = new TagData(1);
        data.AddFieldValue("SKU", "C39-7");
        job.AddTagData(data);
        AssertPrinted(WaitForResult(h => _fixture.Server.PrintTagResult += h, h => _fixture.Server.PrintTagResult -= h,
            () => _fixture.Server.PrintTag(job, out int id, out string error) ? id : throw new Xunit.Sdk.XunitException(error)));
        AssertReceived("\"C39-7\"");
        Assert.Matches(@"\nB\d+,\d+,\d,3,\d+,\d+,\d+,N,""C39-7""", _fixture.Printer.ReceivedText);
    }

    // Prints a pair of tags (two prices) on the "<corner> Tag" of the double media and returns the
    // print direction and the two text commands the printer received for them.
    private Match PrintPairTag(string corner, string firstPrice, string secondPrice)
    {
        var job = new TagPrintJob("Tag Printer", corner + " Tag");
        foreach (string price in new[] { firstPrice, secondPrice })
        {
            var data = new TagData(1);
            data.AddFieldValue("Price", price);
            job.AddTagData(data);
        }
        AssertPrinted(WaitForResult(h => _fixture.Server.PrintTagResult += h, h => _fixture.Server.PrintTagResult -= h,
            () => _fixture.Server.PrintTag(job, out int id, out string error) ? id : throw new Xunit.Sdk.XunitException(error)));
        AssertReceived("\"" + secondPrice + "\"");
        var match = Regex.Match(_fixture.Printer.ReceivedText, @"\nZ(?<direction>[TB])\r\n\s*N\r\nA(?<first>-?\d+,-?\d+,\d),a,1,1,N,"""
            + Regex.Escape(firstPrice) + @"""\r\n\s*A(?<second>-?\d+,-?\d+,\d),a,1,1,N,""" + Regex.Escape(secondPrice) + @"""");
        Assert.True(match.Success, _fixture.Printer.ReceivedText);
        return match;
    }

    // Corners half way round from each other (top left and bottom right, top right and bottom left)
    // share the quarter turn of their base rotation and differ in the print direction. The second
    // tag of a pair sits half the media width (406 dots) further across the print head, in whichever
    // of the tag's axes runs across it under the corner's base rotation.
    [Theory]
    [InlineData("TopLeft", "1.01", "B", "20,183,3", "426,183,3")]
    [InlineData("TopRight", "2.01", "T", "20,20,0", "426,20,0")]
    [InlineData("BottomLeft", "3.01", "B", "20,20,0", "426,20,0")]
    [InlineData("BottomRight", "4.01", "T", "20,183,3", "426,183,3")]
    public void PrintTag_prints_each_origin_corner_in_its_own_direction_with_a_pair_side_by_side_across_the_print_head(string corner, string price, string direction, string first, string second)
    {
        var match = PrintPairTag(corner, price, price + "0");
        Assert.Equal((direction, first, second), (match.Groups["direction"].Value, match.Groups["first"].Value, match.Groups["second"].Value));
    }

    [Fact]
    public void PrintReceipt_prints_a_last_line_that_has_no_line_feed()
    {
        var job = new ReceiptPrintJob("Receipt Printer", "Note", 1);
        job.AddFieldValue("Note", "Thank you, come again");
        AssertPrinted(WaitForResult(h => _fixture.Server.PrintReceiptResult += h, h => _fixture.Server.PrintReceiptResult -= h,
            () => _fixture.Server.PrintReceipt(job, out int id, out string error) ? id : throw new Xunit.Sdk.XunitException(error)));
        AssertReceived("Thank you, come again");
    }

    [Fact]
    public void PingTagPrinter_reaches_the_printer()
    {
        int before = _fixture.Printer.ReceivedBytes.Length;
        var result = WaitForResult(h => _fixture.Server.PrintTagResult += h, h => _fixture.Server.PrintTagResult -= h, () =>
        {
            Assert.True(_fixture.Server.PingTagPrinter("Tag Printer", out int id, out string error), error);
            return id;
        });
        Assert.NotNull(result);
        Assert.True(result.Ping);
        Assert.Equal(PrintServerResult.Success, result.Result);
        Assert.True(_fixture.Printer.WaitFor(bytes => bytes.Length > before, Timeout));
    }

    [Fact]
    public void GetConfiguredPrinters_reads_the_status_of_the_connected_printers()
    {
        PrintServerErrors errors = null;
        Assert.True(_fixture.Server.GetConfiguredPrinters(PrinterType.Receipt, ref errors, out var printers));
        var printer = Assert.Single(printers.ToList());
        Assert.Equal("Receipt Printer", printer.Name);
        Assert.Equal("Epson ESC/POS", printer.ModelName);
        Assert.Equal(PrinterStatus.Ready, printer.Status);
        Assert.True(printer.Connected);
    }

    [Fact]
    public void ConfigurePrinter_writes_the_printer_to_the_user_folder_and_UnconfigurePrinter_removes_it()
    {
        var descriptor = new TagPrinterDescriptor(PrinterStatus.NotConnected, new InternalPrinterStatus())
        {
            Name = "Back Room",
            Description = "Back room tag printer",
            Model = _fixture.Server.TagPrinterModels.Single(m => m.Name == "Zebra EPL2 203"),
            Connection = new TcpConnectionDescriptor { IPAddress = IPAddress.Loopback, Port = (ushort)_fixture.Printer.Port }
        };
        string file = Path.Combine(_fixture.Folder, "Configuration", "User", "TagPrinters", "Back Room.config");

        var ready = new ManualResetEventSlim();
        EventHandler<BrisaLio.TPS.PrintServer.PrinterStatusChangedEventArgs> statusChanged = (s, e) =>
        {
            if (e.PrinterConfigurationItem.Name == "Back Room" && e.Status == PrinterStatus.Ready)
                ready.Set();
        };
        _fixture.Server.PrinterStatusChangedEvent += statusChanged;

        Assert.True(_fixture.Server.ConfigurePrinter(PrinterType.Tag, descriptor, out var errors), errors?.ToString());
        Assert.True(ready.Wait(Timeout));
        _fixture.Server.PrinterStatusChangedEvent -= statusChanged;
        Assert.Contains("ClassName:=TcpConnection", File.ReadAllText(file));
        Assert.Contains("Back Room", _fixture.Server.TagPrinterNames);

        Assert.True(_fixture.Server.UnconfigurePrinter(PrinterType.Tag, descriptor, out errors), errors?.ToString());
        Assert.False(File.Exists(file));
        Assert.DoesNotContain("Back Room", _fixture.Server.TagPrinterNames);
    }

    [Theory]
    [InlineData("reset", "^@\r\n")]
    [InlineData("factory reset", "^default\r\n")]
    [InlineData("auto-sense", "xa\r\n")]
    [InlineData("speed 9", "\r\nS5\r\n")]
    [InlineData("density 25", "\r\nD15\r\n")]
    public void Tag_printer_maintenance_jobs_send_their_EPL_commands(string action, string expected)
    {
        var server = _fixture.Server;
        var result = WaitForResult(h => server.PrintTagResult += h, h => server.PrintTagResult -= h, () =>
        {
            int id;
            string error;
            bool queued = action switch
            {
                "reset" => server.ResetTagPrinter("Tag Printer", out id, out error),
                "factory reset" => server.FactoryResetTagPrinter("Tag Printer", out id, out error),
                "auto-sense" => server.AutoSenseTagPrinter("Tag Printer", out id, out error),
                "speed 9" => server.SetSpeedTagPrinter("Tag Printer", 9, out id, out error),
                _ => server.SetDensityTagPrinter("Tag Printer", 25, out id, out error),
            };
            Assert.True(queued, error);
            return id;
        });
        Assert.NotNull(result);
        Assert.Equal(PrintServerResult.Success, result.Result);
        AssertReceived(expected);
    }

    [Fact]
    public void A_ready_status_read_after_an_error_reaches_the_listeners()
    {
        // A tag printer's container as the server makes it; its reader thread sets these two as a status read does.
        var type = typeof(BrisaLio.TPS.PrintServer.PrintServer).Assembly.GetType("BrisaLio.TPS.PrintServer.TagPrinterContainer")!;
        using var container = (IDisposable)Activator.CreateInstance(type, new object[] { null, null })!;
        var heard = new List<InternalPrinterStatus>();
        type.GetEvent("OnInternalPrinterStatusChanged")!.AddEventHandler(container,
            new EventHandler<BrisaLio.TPS.PrintServer.InternalPrinterStatusChangedEventArgs>((s, e) => heard.Add(e.InternalStatus)));
        type.GetProperty("PrinterStatus")!.SetValue(container, PrinterStatus.Ready);

        var internalStatus = type.GetProperty("InternalPrinterStatus")!;
        internalStatus.SetValue(container, new InternalPrinterStatus() + InternalPrinterStatus.StatusType.HeadUp);
        internalStatus.SetValue(container, new InternalPrinterStatus() + InternalPrinterStatus.StatusType.Ready);

        Assert.Equal(new[] { InternalPrinterStatus.StatusLevel.Error, InternalPrinterStatus.StatusLevel.OK }, heard.Select(h => h.Level));
        Assert.Equal(InternalPrinterStatus.StatusLevel.OK, ((InternalPrinterStatus)internalStatus.GetValue(container)!).Level);
    }

    [Fact]
    public void GetUnconfiguredUsbPrinters_lists_no_printer_on_a_machine_without_one()
    {
        PrintServerErrors errors = null;
        Assert.True(_fixture.Server.GetUnconfiguredUsbPrinters(PrinterType.Tag, ref errors, out var printers));
        Assert.Empty(printers);
    }
}
