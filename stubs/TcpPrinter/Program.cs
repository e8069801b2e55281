// Runs the printer stand-in on its own: `dotnet run --project stubs/TcpPrinter -- [port]`
// listens on 127.0.0.1 (port 9100 unless given) and prints what it receives, control bytes as <xx>.
using System.Text;
using Stubs.TcpPrinter;

int port = args.Length > 0 ? int.Parse(args[0]) : 9100;
using var printer = new TcpPrinter(port);
printer.Received += block =>
{
    var text = new StringBuilder();
    foreach (byte b in block)
        text.Append(b >= 0x20 && b < 0x7F ? ((char)b).ToString() : b == 0x0A ? "\n" : $"<{b:x2}>");
    Console.Write(text.ToString());
};
Console.WriteLine($"Printer stand-in listening on 127.0.0.1:{printer.Port}");
Thread.Sleep(Timeout.Infinite);
