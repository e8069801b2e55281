// Stands in for the agent's update server: run alone with
// `dotnet run --project stubs/UpdateServer -- <port> <version> <package folder>` (127.0.0.1 only).
using Stubs.UpdateServer;

int port = args.Length > 0 ? int.Parse(args[0]) : 18012;
string version = args.Length > 1 ? args[1] : "1.0.0.0";
string dir = args.Length > 2 ? args[2] : Directory.GetCurrentDirectory();
await using var host = await UpdateServerHost.StartAsync(port, version, dir);
Console.WriteLine($"Update server stand-in on {host.Address} serving {version} from {dir}");
await host.WaitForShutdownAsync();
