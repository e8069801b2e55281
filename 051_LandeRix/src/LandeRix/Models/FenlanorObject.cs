using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandeRix.Models;

/// <summary>
/// The objects (a device, or a group of devices playing as one) with their layouts. The main
/// object is built from the logged-in devices: devices of one gestalt group form one object, in
/// the group's offset order, and its layout is their layouts one after another.
/// </summary>
public class FenlanorObject
{
    private static FenlanorObject _mainObject;

    public RootObject[] objects { get; set; }

    public static FenlanorObject GetMainObject() => _mainObject;

    public class RootObject
    {
        public string uuid { get; set; }
        public string name { get; set; }
        public string ledProfile { get; set; }
        public Layout layout { get; set; }
        public ObjectDevice[] devices { get; set; }
        public Installation installation { get; set; }
    }

    public class ObjectDevice
    {
        public int part { get; set; }
        public DeviceInfo device { get; set; }
    }

    public class DeviceInfo
    {
        public string mac { get; set; }
        public string name { get; set; }
        public int ledCount { get; set; }
    }

    public class Installation
    {
        public int? id { get; set; }
        public string name { get; set; }
    }

    /// <summary>The led/layout/full document of a device; x and z run -1..1, y 0..1.</summary>
    public class Layout
    {
        [JsonProperty("source")] public string source { get; set; }
        [JsonProperty("synthesized")] public bool synthesized { get; set; }
        [JsonProperty("geometry")] public string geometry { get; set; }
        [JsonProperty("aspectXY")] public float aspectXY { get; set; } = 1;
        [JsonProperty("aspectXZ")] public float aspectXZ { get; set; } = 1;
        [JsonProperty("coordinates")] public Coordinate[] coordinates { get; set; }

        public Coordinate[] GetDecodedCoords() => coordinates;
    }

    public static HashSet<string> GetAllowedMacAddresses(string[] installationsFilter)
    {
        var macs = new HashSet<string>();
        foreach (var o in _mainObject?.objects ?? new RootObject[0])
        {
            if (o.installation?.id == null || !installationsFilter.Contains(o.installation.id.ToString())) continue;
            foreach (var d in o.devices ?? new ObjectDevice[0])
                if (d.device?.mac != null) macs.Add(d.device.mac);
        }
        return macs;
    }

    public static async Task<FenlanorObject> LoadFromDevices()
    {
        var result = new List<RootObject>();
        var strings = FenlanorDevice.GetFoundSavedDevices().Where(s => s.Gestalt != null).ToList();
        foreach (var group in strings.GroupBy(s => string.IsNullOrEmpty(s.Gestalt.Group?.Uid) ? s.Gestalt.Uuid ?? s.Gestalt.MacAddress : s.Gestalt.Group.Uid))
        {
            var members = group.OrderBy(s => s.Gestalt.Group?.Offset ?? 0).ToList();
            // An object listed before with the same devices is kept as it is, with the layout
            // committed to it and not yet uploaded; its devices are not read again.
            var listed = _mainObject?.objects?.FirstOrDefault(o => o.uuid == group.Key && o.devices.Select(d => d.device.mac).SequenceEqual(members.Select(s => s.Gestalt.MacAddress)));
            if (listed != null)
            {
                result.Add(listed);
                continue;
            }
            var coords = new List<Coordinate>();
            var devices = new List<ObjectDevice>();
            Layout first = null;
            foreach (var s in members)
            {
                var reply = await s.Call(HttpMethod.Get, "led/layout/full");
                var layout = reply?.ToObject<Layout>();
                if (layout?.coordinates == null) continue;
                first ??= layout;
                coords.AddRange(layout.coordinates);
                devices.Add(new ObjectDevice { part = devices.Count + 1, device = new DeviceInfo { mac = s.Gestalt.MacAddress, name = s.Gestalt.DeviceName, ledCount = layout.coordinates.Length } });
            }
            if (first == null) continue;
            result.Add(new RootObject
            {
                uuid = group.Key,
                name = members.Count > 1 ? members[0].Gestalt.DeviceName + " group" : members[0].Gestalt.DeviceName,
                ledProfile = members[0].Gestalt.LedProfile,
                devices = devices.ToArray(),
                layout = new Layout { source = first.source, synthesized = first.synthesized, geometry = first.geometry, aspectXY = first.aspectXY, aspectXZ = first.aspectXZ, coordinates = coords.ToArray() }
            });
        }
        _mainObject = new FenlanorObject { objects = result.ToArray() };
        return _mainObject;
    }
}
