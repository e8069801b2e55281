// Stands in for the operator's integration API and auth service: run alone with
// `dotnet run --project stubs/OperatorApi -- <port> [tariff-expired abonent id ...]` (127.0.0.1 only).
using Stubs.OperatorApi;

int port = args.Length > 0 ? int.Parse(args[0]) : 18034;
await using var host = await OperatorApiHost.StartAsync(port);
foreach (var abonent in args.Skip(1))
{
    host.TariffExpiredAbonents[Guid.Parse(abonent)] = true;
}
Console.WriteLine($"Operator API stand-in on {host.Address}");
await host.WaitForShutdownAsync();
