// Runs the hub stand-in alone: dotnet run --project stubs/PropojkaHub -- PORT
var port = args.Length > 0 ? int.Parse(args[0]) : 5091;
await Stubs.PropojkaHub.DaemonHubStandIn.Build($"http://127.0.0.1:{port}").RunAsync();
