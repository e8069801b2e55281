// Runs the web service stand-in alone:
// dotnet run --project stubs/NorraLiaService -- [port] [print server Configuration folder] [printer host:port]
using Stubs.NorraLiaService;

int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
string configuration = args.Length > 1 ? args[1] : Path.Combine("006_BrisaLioTPSPrintServer", "Configuration");
string printer = args.Length > 2 ? args[2] : "127.0.0.1:9100";
await using var service = new NorraLiaService(port, Path.GetFullPath(configuration), printer);
Console.WriteLine($"NorraLia service stand-in on {service.BaseUrl} (consignor C100 at Main Street, password 'secret')");
await service.WaitForShutdownAsync();
