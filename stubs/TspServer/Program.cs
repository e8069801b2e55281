// Stands in for the time-stamp authority: run alone with
// `dotnet run --project stubs/TspServer -- <port>` (127.0.0.1 only); the agent's setting
// CrossCryptoSettings:TspServerAddress is then http://127.0.0.1:<port>/. Ctrl+C or SIGTERM ends it.
using TspServer.StandIn;

int port = args.Length > 0 ? int.Parse(args[0]) : 18058;
using var server = new TspServerStandIn($"http://127.0.0.1:{port}/");
Console.WriteLine($"Time-stamp server stand-in on http://127.0.0.1:{port}/");
await Task.Delay(Timeout.Infinite);
