// Stands in for the local master (terminal) agent: run alone with
// `dotnet run --project stubs/MasterAgent -- <port> [minProtocolVersion] [httpsPort]` (127.0.0.1 only).
using Stubs.MasterAgent;

int port = args.Length > 0 ? int.Parse(args[0]) : 18015;
int httpsPort = args.Length > 2 ? int.Parse(args[2]) : 0;
await using var server = await MasterAgentServer.StartAsync(port, httpsPort);
if (args.Length > 1) server.MinProtocolVersion = int.Parse(args[1]);
Console.WriteLine($"Master agent stand-in on http://127.0.0.1:{port}/" + (httpsPort > 0 ? $" and https://localhost:{httpsPort}/" : "") + $" (version {server.Version})");
await server.WaitForShutdownAsync();
