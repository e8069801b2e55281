using System.Text.RegularExpressions;
using BrisaLio.TPS.Cross;
using Stubs.TcpPrinter;
using Server = BrisaLio.TPS.PrintServer.PrintServer;

namespace PrintServer.Tests;

/// <summary>
/// A copy of the shipped Configuration folder whose printers point at a printer stand-in on a free
/// loopback port, and a print server initialized and started on it.
/// </summary>
public sealed class PrintServerFixture : IDisposable
{
    public PrintServerFixture()
    {
        Printer = new TcpPrinter();
        Folder = Directory.CreateTempSubdirectory("tps").FullName;
        CopyDirectory(Path.Combine(AppContext.BaseDirectory, "Configuration"), Path.Combine(Folder, "Configuration"));
        string config = Path.Combine(Folder, "Configuration", "TPS.config");
        File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), @"Port:=\d+", "Port:=" + Printer.Port)
            .Replace("<xItem Name=\"Sale\"", "<xItem Name=\"Note\" WidthInColumns=\"42\" DecimalPointColumn=\"38\" PrintCommands=\"Name:=Note|ClassName:=ReceiptTextField|ValueName:=Note\" />\n    <xItem Name=\"Sale\"")
            .Replace("<xItem Name=\"Tag 2x1\"", "<xItem Name=\"Tag 4x1 Pair\" Units=\"inches\" Width=\"4\" Length=\"1\" Gap=\"0.125\" GapOffset=\"0\" LeadingOffset=\"0\" MediaType=\"DirectThermal\" Separator=\"Gap\" MediaStyle=\"Double\" />\n    <xItem Name=\"Tag 2x1\"")
            .Replace("<xItem Name=\"Price Tag\"", "<xItem Name=\"Barcode Tag\" Dpi=\"Dpi203\" Units=\"inches\" OriginCorner=\"TopLeft\" TagMediaName=\"Tag 2x1\" PrintCommands=\"Name:=Sku|ClassName:=TagCode39Field|X:=0.1|Y:=0.1|Height:=0.5|ValueName:=SKU\" />\n    "
                + string.Concat(new[] { "TopLeft", "TopRight", "BottomLeft", "BottomRight" }.Select(corner => $"<xItem Name=\"{corner} Tag\" Dpi=\"Dpi203\" Units=\"inches\" OriginCorner=\"{corner}\" TagMediaName=\"Tag 4x1 Pair\" PrintCommands=\"Name:=Price|ClassName:=TagTextField|X:=0.1|Y:=0.1|FontName:=Price|ValueName:=Price\" />\n    "))
                + "<xItem Name=\"Price Tag\""));
        Server = new Server();
        var initialized = new ManualResetEventSlim();
        Server.InitializeResult += (s, e) => { InitializeResult = e.Result; InitializeErrors = e.PrintServerErrors; initialized.Set(); };
        PrintServerErrors errors = null;
        Server.Initialize(Folder, ref errors);
        initialized.Wait(TimeSpan.FromSeconds(30));
    }

    public TcpPrinter Printer { get; }
    public string Folder { get; }
    public Server Server { get; }
    public PrintServerResult? InitializeResult { get; private set; }
    public PrintServerErrors InitializeErrors { get; private set; }

    private static void CopyDirectory(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from))
            File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        foreach (string dir in Directory.GetDirectories(from))
            CopyDirectory(dir, Path.Combine(to, Path.GetFileName(dir)));
    }

    public void Dispose()
    {
        Server.Dispose();
        Printer.Dispose();
        Directory.Delete(Folder, true);
    }
}
