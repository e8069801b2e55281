// Stands in for the agent's statistics server: run alone with
// `dotnet run --project stubs/StatisticsServer -- <port>` (127.0.0.1 only).
using Stubs.StatisticsServer;

int port = args.Length > 0 ? int.Parse(args[0]) : 18031;
await using var host = await StatisticsServerHost.StartAsync(port);
Console.WriteLine($"Statistics server stand-in on {host.Address}");
await host.WaitForShutdownAsync();
