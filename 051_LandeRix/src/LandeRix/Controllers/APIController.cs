using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Mvc;
using LandeRix.HelperClasses;
using LandeRix.Models;
using static LandeRix.Enums;

namespace LandeRix.Controllers;

/// <summary>
/// The /API routes the pages' scripts call: objects, devices and layouts, and live output on the
/// devices of an object.
/// </summary>
public class APIController : Controller
{
    // Mode each device had before live output started, restored when it stops.
    private static readonly Dictionary<string, string> _modeBeforeLive = new Dictionary<string, string>();

    public class LayoutUpdate
    {
        public string rootId { get; set; }
        public Coordinate[] coords { get; set; }
        public float aspectXY { get; set; } = 1;
        public float aspectXZ { get; set; } = 1;
        public string source { get; set; }
        public bool synthesized { get; set; }
        public string geometry { get; set; }
    }

    public async Task<IActionResult> GetRootObjects()
    {
        // Renews the logins whose token expired or was refused and logs in the saved devices that
        // came online; the objects are read again only when a device is not in them yet.
        await FenlanorDevice.LoginFoundSavedDevices();
        var main = FenlanorObject.GetMainObject();
        var listed = main?.objects?.SelectMany(o => o.devices).Select(d => d.device.mac).ToHashSet() ?? new HashSet<string>();
        if (main?.objects == null || main.objects.Length == 0 || FenlanorDevice.GetFoundSavedDevices().Any(s => s.Gestalt != null && !listed.Contains(s.Gestalt.MacAddress)))
            main = await FenlanorObject.LoadFromDevices();
        return Json(main.objects.Select(o => new { id = o.uuid, o.name }));
    }

    public IActionResult GetDevicesForRootObject(string rootId)
    {
        var root = FindRoot(rootId);
        var list = new List<object>();
        int start = 0;
        foreach (var d in root?.devices?.OrderBy(x => x.part) ?? Enumerable.Empty<FenlanorObject.ObjectDevice>())
        {
            int count = d.device?.ledCount ?? 0;
            list.Add(new { name = d.device?.name ?? d.device?.mac, mac = d.device?.mac, part = d.part, startIndex = start, ledCount = count });
            start += count;
        }
        return Json(list);
    }

    public IActionResult GetLayout(string rootId)
    {
        var root = FindRoot(rootId);
        if (root?.layout == null) return NotFound();
        var l = root.layout;
        var coords = l.GetDecodedCoords() ?? new Coordinate[0];
        return Json(new
        {
            coords = coords.Select(c => new { x = c.X, y = c.Y, z = c.Z }),
            count = coords.Length,
            l.source,
            l.synthesized,
            l.geometry,
            l.aspectXY,
            l.aspectXZ,
            isGroup = (root.devices?.Length ?? 0) > 1
        });
    }

    /// <summary>Commits the edited layout to the object in memory; the device keeps its own until UploadLayout.</summary>
    [HttpPost]
    public IActionResult UpdateLayout([FromBody] LayoutUpdate update)
    {
        var root = FindRoot(update?.rootId);
        if (root?.layout == null) return Json(new { success = false, message = "Unknown root object" });
        int count = root.layout.GetDecodedCoords()?.Length ?? 0;
        if (update.coords == null || update.coords.Length != count)
            return Json(new { success = false, message = $"Layout must hold {count} coordinates" });
        root.layout = new FenlanorObject.Layout
        {
            source = update.source ?? root.layout.source,
            synthesized = update.synthesized,
            geometry = update.geometry,
            aspectXY = update.aspectXY,
            aspectXZ = update.aspectXZ,
            coordinates = update.coords
        };
        return Json(new { success = true, message = "Layout committed" });
    }

    /// <summary>Writes the object's layout to its devices, each device its own range of it.</summary>
    [HttpPost]
    public async Task<IActionResult> UploadLayout(string uuid)
    {
        var root = FindRoot(uuid);
        if (root?.layout?.coordinates == null) return Json(new { success = false, message = "Unknown root object" });
        bool success = true;
        int start = 0;
        foreach (var d in root.devices.OrderBy(x => x.part))
        {
            var s = FenlanorDevice.GetMatchingDeviceByMacAddress(d.device.mac);
            var part = root.layout.coordinates.Skip(start).Take(d.device.ledCount).ToArray();
            start += d.device.ledCount;
            var body = new FenlanorObject.Layout { source = root.layout.source, synthesized = root.layout.synthesized, geometry = root.layout.geometry, aspectXY = root.layout.aspectXY, aspectXZ = root.layout.aspectXZ, coordinates = part };
            var reply = s == null ? null : await s.Call(HttpMethod.Post, "led/layout/full", FenlanorString.JsonBody(body));
            success &= (int?)reply?["code"] == 1000;
        }
        return Json(new { success });
    }

    [HttpPost]
    public async Task<IActionResult> StartLiveOutput(string rootId)
    {
        var strings = StringsOf(FindRoot(rootId));
        if (strings.Count == 0) return Json(new { success = false, message = "No logged-in device for this object" });
        foreach (var s in strings)
        {
            if (s.LastMode != StringMode.Streaming) lock (_modeBeforeLive) _modeBeforeLive[s.Gestalt.MacAddress] = s.LastMode;
            if (!await SetMode(s, StringMode.Streaming)) return Json(new { success = false, message = "Device " + s.Gestalt.DeviceName + " refused live mode" });
        }
        return Json(new { success = true, message = $"Live output on {strings.Count} device(s)" });
    }

    [HttpPost]
    public async Task<IActionResult> StopLiveOutput(string rootId)
    {
        var strings = StringsOf(FindRoot(rootId));
        bool success = true;
        foreach (var s in strings)
        {
            string mode;
            lock (_modeBeforeLive) if (!_modeBeforeLive.Remove(s.Gestalt.MacAddress, out mode)) mode = StringMode.Movie;
            success &= await SetMode(s, mode ?? StringMode.Movie);
        }
        return Json(new { success, message = success ? "Live output stopped" : "A device did not leave live mode" });
    }

    /// <summary>
    /// Lights the object's LEDs dim, the selected ones red and the target one white, and sends each
    /// device its part of that frame.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> SendLiveFrame(string rootId, int targetIndex, int[] selectedIndices)
    {
        var root = FindRoot(rootId);
        if (root?.devices == null) return Json(new { success = false, message = "Unknown root object" });
        var selected = new HashSet<int>(selectedIndices ?? new int[0]);
        int start = 0, sent = 0;
        foreach (var d in root.devices.OrderBy(x => x.part))
        {
            var s = FenlanorDevice.GetMatchingDeviceByMacAddress(d.device.mac);
            var frame = ArtNetHelper.FenlanorBroadcastFrame.GetUniverseBytes(d.device.mac);
            if (s != null && frame != null)
            {
                int channels = frame.Length / Math.Max(1, s.Gestalt.NumberOfLed);
                for (int i = 0; i < d.device.ledCount && i * channels + 2 < frame.Length; i++)
                {
                    int index = start + i;
                    byte r = 8, g = 8, b = 8;
                    if (index == targetIndex) r = g = b = 255;
                    else if (selected.Contains(index)) { r = 255; g = b = 0; }
                    frame[i * channels] = r; frame[i * channels + 1] = g; frame[i * channels + 2] = b;
                }
                var content = new ByteArrayContent(frame);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                if ((int?)(await s.Call(HttpMethod.Post, "led/rt/frame", content))?["code"] == 1000) sent++;
            }
            start += d.device.ledCount;
        }
        return Json(new { success = sent == root.devices.Length, message = $"Frame sent to {sent} of {root.devices.Length} device(s)" });
    }

    private static FenlanorObject.RootObject FindRoot(string rootId) =>
        FenlanorObject.GetMainObject()?.objects?.FirstOrDefault(o => o.uuid == rootId);

    private static List<FenlanorString> StringsOf(FenlanorObject.RootObject root) =>
        (root?.devices ?? new FenlanorObject.ObjectDevice[0])
            .Select(d => FenlanorDevice.GetMatchingDeviceByMacAddress(d.device?.mac))
            .Where(s => s != null).ToList();

    private static async Task<bool> SetMode(FenlanorString s, string mode)
    {
        var reply = await s.Call(HttpMethod.Post, "led/mode", FenlanorString.JsonBody(new { mode }));
        if ((int?)reply?["code"] != 1000) return false;
        s.LastMode = mode;
        return true;
    }
}
