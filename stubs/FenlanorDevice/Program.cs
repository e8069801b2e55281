// Runs one stand-in LED controller: dotnet run --project stubs/FenlanorDevice [-- --urls URL --mac MAC --layout FILE]
using System.Text.Json.Nodes;
using FenlanorDevice;

string Arg(string key, string fallback) { int i = Array.IndexOf(args, key); return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback; }

var state = new DeviceState { Mac = Arg("--mac", "02:00:00:00:05:01"), Uuid = Arg("--uuid", "00000000-0000-0000-0000-000000000501") };
state.Layout = JsonNode.Parse(File.ReadAllText(Arg("--layout", Path.Combine(AppContext.BaseDirectory, "layout.json")))).AsObject();
DeviceStandIn.Build(state, Arg("--urls", "http://127.0.0.1:18051")).Run();
