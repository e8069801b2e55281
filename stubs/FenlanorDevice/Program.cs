// Runs one stand-in LED controller: dotnet run --project stubs/FenlanorDevice [-- --urls URL --mac MAC --uuid UUID --name NAME --group UID --offset N --layout FILE]
// Devices given one --group play as one object, ordered by --offset.
using System.Text.Json.Nodes;
using FenlanorDevice;

string Arg(string key, string fallback) { int i = Array.IndexOf(args, key); return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback; }

// Unless given, the uuid and name are made from the MAC, so that each device has its own.
string mac = Arg("--mac", "02:00:00:00:05:01"), hex = mac.Replace(":", "");
var state = new DeviceState { Mac = mac, Uuid = Arg("--uuid", "00000000-0000-0000-0000-" + hex), Name = Arg("--name", "Stand-in string " + hex[^4..]),
    GroupUid = Arg("--group", null), GroupOffset = int.Parse(Arg("--offset", "0")) };
state.Layout = JsonNode.Parse(File.ReadAllText(Arg("--layout", Path.Combine(AppContext.BaseDirectory, "layout.json")))).AsObject();
DeviceStandIn.Build(state, Arg("--urls", "http://127.0.0.1:18051")).Run();
