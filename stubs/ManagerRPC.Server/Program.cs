// Stands in for the vendor's billing back end: run alone with
// `dotnet run --project stubs/ManagerRPC.Server -- <port>` (127.0.0.1 only), then start the server with
// `--RpcUrl http://127.0.0.1:<port>/ --SubscriptionUrl http://127.0.0.1:<port>/`. Every card is refused.
using Stubs.ManagerRPC.Server;

int port = args.Length > 0 ? int.Parse(args[0]) : 19810;
await using var host = await BillingServerHost.StartAsync(port);
Console.WriteLine($"Billing stand-in on {host.Address}");
await host.WaitForShutdownAsync();
