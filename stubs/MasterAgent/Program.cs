// Stands in for the local master (terminal) agent: run alone with
// `dotnet run --project stubs/MasterAgent -- <port> [minProtocolVersion]` (127.0.0.1 only).
using Stubs.MasterAgent;

int port = args.Length > 0 ? int.Parse(args[0]) : 18015;
await using var server = await MasterAgentServer.StartAsync(port);
if (args.Length > 1) server.MinProtocolVersion = int.Parse(args[1]);
Console.WriteLine($"Master agent stand-in on http://127.0.0.1:{port}/ (version {server.Version})");
await Task.Delay(Timeout.Infinite);
