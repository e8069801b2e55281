using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using FenlanorDevice;

namespace LandeRix.Tests;

[Collection("app")]
public class LandeRixTests
{
    private readonly AppFixture _app;
    public LandeRixTests(AppFixture app) => _app = app;

    private static object Settings(string type, string mac = null, bool split = false) => new
    {
        RootId = AppFixture.GroupId, ExportType = type, ZLayers = 4, MacAddress = mac,
        SplitModelsIntoChunks = split, MaxPixelsPerChunk = 100
    };

    [Fact]
    public async Task Pages_are_served_with_the_kendo_widgets()
    {
        string export = await _app.Client.GetStringAsync("/ModelExport/Index");
        Assert.Contains("<select id=\"rootIdSelector\"", export);
        Assert.Contains("kendoDropDownList({\"dataTextField\":\"name\",\"dataValueField\":\"id\",\"dataSource\":{\"transport\":{\"read\":{\"url\":\"/API/GetRootObjects\"}}}", export);
        Assert.Contains("/_content/Kendo.Mvc/kendo.js", export);
        string editor = await _app.Client.GetStringAsync("/");
        Assert.Contains("<title>Fenlanor Layout Editor - LandeRix</title>", editor);
        Assert.Contains("class=\"k-item tool-action-fix-grids\"", editor);
    }

    [Theory]
    [InlineData("XLights xmodel 2d", ".xmodel")]
    [InlineData("XLights xmodel 3d", ".xmodel")]
    [InlineData("Chamsys MagicQ csv", ".csv")]
    [InlineData("WLed 2d mapping", ".json")]
    [InlineData("Lightorama custom lpeprop", ".lpeprop")]
    public async Task Export_writes_every_light_of_the_layout_once(string type, string extension)
    {
        var test = JsonNode.Parse(await (await _app.Client.PostAsJsonAsync("/ModelExport/Test", Settings(type))).Content.ReadAsStringAsync());
        int width = (int)test["Width"], height = (int)test["Height"], depth = (int)test["Depth"];

        var reply = await _app.Client.PostAsJsonAsync("/ModelExport/Export", Settings(type));
        Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
        Assert.EndsWith(extension, reply.Content.Headers.ContentDisposition.FileName.Trim('"'));
        string body = (await reply.Content.ReadAsStringAsync()).TrimStart('\uFEFF');

        List<int> indexes;
        if (extension == ".xmodel")
        {
            var model = XElement.Parse(body[body.IndexOf("<custommodel")..]);
            Assert.Equal(width, (int)model.Attribute("parm1"));
            Assert.Equal(type.EndsWith("3d") ? 4 : 1, depth);
            indexes = ((string)model.Attribute("CustomModelCompressed")).Split(';').Select(e => int.Parse(e.Split(',')[0])).ToList();
        }
        else if (extension == ".json")
        {
            var map = JsonNode.Parse(body)["map"].AsArray().Select(n => (int)n).ToList();
            Assert.Equal(width * height, map.Count);
            indexes = map.Where(i => i >= 0).Select(i => i + 1).ToList();
        }
        else
        {
            string grid = extension == ".csv" ? body : (string)XElement.Parse(body[body.IndexOf("<PixelEditorPropExport")..]).Descendants("shape").Single().Attribute("CustomGrid");
            var rows = grid.Split(new[] { '\n', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(r => r.Trim()).Where(r => r.Length > 0).ToList();
            Assert.Equal(height, rows.Count);
            Assert.All(rows, r => Assert.Equal(width, r.Split(',').Length));
            indexes = rows.SelectMany(r => r.Split(',')).Select(int.Parse).Where(i => i > 0).ToList();
        }
        Assert.Equal(Enumerable.Range(1, 210), indexes.OrderBy(i => i));
    }

    [Fact]
    public async Task Grid_wider_than_tall_fits_the_target_width()
    {
        // Both axes of the grid overrun the 2000 cells of an xLights 2d model; the wider one decides the scale.
        var test = JsonNode.Parse(await (await _app.Client.PostAsJsonAsync("/ModelExport/Test", Settings("XLights xmodel 2d", _app.Grid.Mac))).Content.ReadAsStringAsync());
        Assert.InRange((int)test["Width"], 1, 2000);
    }

    [Fact]
    public async Task Manual_range_numbers_a_light_sharing_a_cell_like_the_others()
    {
        // Grid light 143 and the cone's tip, light 210, sit on one spot in 2d.
        var reply = await _app.Client.PostAsJsonAsync("/ModelExport/Export",
            new { RootId = AppFixture.GroupId, ExportType = "Chamsys MagicQ csv", MacAddress = "__MANUAL__", ManualStart = 2, ManualEnd = 210 });
        string body = (await reply.Content.ReadAsStringAsync()).TrimStart('\uFEFF');
        var indexes = body.Split(new[] { '\n', ',' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(int.Parse).Where(i => i > 0);
        Assert.Equal(Enumerable.Range(1, 209), indexes.OrderBy(i => i));
    }

    [Fact]
    public async Task Test_without_an_object_answers_the_error_the_page_shows()
    {
        var test = JsonNode.Parse(await (await _app.Client.PostAsJsonAsync("/ModelExport/Test", new { ExportType = "XLights xmodel 2d" })).Content.ReadAsStringAsync());
        Assert.False((bool)test["Success"]);
        Assert.Equal("No root object selected", (string)test["ErrorMessage"]);
    }

    [Fact]
    public async Task Export_zips_chunks_and_devices()
    {
        var chunks = await _app.Client.PostAsJsonAsync("/ModelExport/Export", Settings("XLights xmodel 2d", split: true));
        using var chunkZip = new ZipArchive(await chunks.Content.ReadAsStreamAsync());
        Assert.Equal(new[] { "Grid group_1.xmodel", "Grid group_2.xmodel", "Grid group_3.xmodel" }, chunkZip.Entries.Select(e => e.FullName));

        var devices = await _app.Client.PostAsJsonAsync("/ModelExport/Export", Settings("Chamsys MagicQ csv", "__SEPARATE__"));
        using var deviceZip = new ZipArchive(await devices.Content.ReadAsStreamAsync());
        Assert.Equal(new[] { "Grid group_part_1.csv", "Grid group_part_2.csv" }, deviceZip.Entries.Select(e => e.FullName));
    }

    [Fact]
    public async Task Second_export_while_one_runs_gets_429()
    {
        // The first export's client does not read, so its large body holds the export open.
        var slow = new HttpClient(new SocketsHttpHandler
        {
            ConnectCallback = async (ctx, ct) =>
            {
                var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { ReceiveBufferSize = 4096 };
                await socket.ConnectAsync(ctx.DnsEndPoint, ct);
                return new NetworkStream(socket, true);
            }
        }) { BaseAddress = _app.Client.BaseAddress };
        var request = new HttpRequestMessage(HttpMethod.Post, "/ModelExport/Export") { Content = JsonContent.Create(Settings("Lightorama custom lpeprop")) };
        using var first = await slow.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
        Assert.Equal(HttpStatusCode.OK, first.StatusCode);

        var second = await _app.Client.PostAsJsonAsync("/ModelExport/Export", Settings("Chamsys MagicQ csv"));
        Assert.Equal(HttpStatusCode.TooManyRequests, second.StatusCode);
        await (await first.Content.ReadAsStreamAsync()).CopyToAsync(Stream.Null);
    }

    [Fact]
    public async Task Layout_is_read_updated_and_uploaded_to_the_devices()
    {
        var layout = JsonNode.Parse(await _app.Client.GetStringAsync("/API/GetLayout?rootId=" + AppFixture.GroupId));
        Assert.Equal(210, (int)layout["count"]);
        Assert.True((bool)layout["isGroup"]);
        var devices = JsonNode.Parse(await _app.Client.GetStringAsync("/API/GetDevicesForRootObject?rootId=" + AppFixture.GroupId)).AsArray();
        Assert.Equal(150, (int)devices[1]["startIndex"]);

        // Mirror the layout left to right, commit it, then upload it to the devices.
        var coords = layout["coords"].AsArray().Select(c => new { x = -(double)c["x"], y = (double)c["y"], z = (double)c["z"] }).ToArray();
        var update = await _app.Client.PostAsJsonAsync("/API/UpdateLayout", new { rootId = AppFixture.GroupId, coords, aspectXY = 1.5, source = "2d", synthesized = true });
        Assert.True((bool)JsonNode.Parse(await update.Content.ReadAsStringAsync())["success"]);
        var tooShort = await _app.Client.PostAsJsonAsync("/API/UpdateLayout", new { rootId = AppFixture.GroupId, coords = coords.Take(5) });
        Assert.False((bool)JsonNode.Parse(await tooShort.Content.ReadAsStringAsync())["success"]);

        var upload = await _app.Client.PostAsync("/API/UploadLayout?uuid=" + AppFixture.GroupId, null);
        Assert.True((bool)JsonNode.Parse(await upload.Content.ReadAsStringAsync())["success"]);
        Assert.Equal(coords[0].x, (double)_app.Grid.Layout["coordinates"][0]["x"], 4);
        Assert.Equal(coords[150].x, (double)_app.Cone.Layout["coordinates"][0]["x"], 4);
        Assert.Equal(60, _app.Cone.Layout["coordinates"].AsArray().Count);
        Assert.True((bool)_app.Cone.Layout["synthesized"]);
    }

    [Fact]
    public async Task Live_output_lights_the_target_and_the_selection_on_the_devices()
    {
        async Task<JsonNode> Post(string route, params (string, string)[] form) => JsonNode.Parse(await (await _app.Client.PostAsync(route,
            new FormUrlEncodedContent(form.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2))))).Content.ReadAsStringAsync());

        Assert.True((bool)(await Post("/API/StartLiveOutput", ("rootId", AppFixture.GroupId)))["success"]);
        Assert.Equal("rt", _app.Cone.Mode);
        var sent = await Post("/API/SendLiveFrame", ("rootId", AppFixture.GroupId), ("targetIndex", "151"), ("selectedIndices[]", "0"), ("selectedIndices[]", "152"));
        Assert.True((bool)sent["success"]);
        Assert.Equal(new byte[] { 255, 0, 0, 8, 8, 8 }, _app.Grid.LastFrame[..6]);
        Assert.Equal(new byte[] { 8, 8, 8, 255, 255, 255, 255, 0, 0 }, _app.Cone.LastFrame[..9]);
        Assert.True((bool)(await Post("/API/StopLiveOutput", ("rootId", AppFixture.GroupId)))["success"]);
        Assert.Equal("movie", _app.Cone.Mode);
    }

    [Fact]
    public async Task Saved_device_started_later_is_reached_at_its_saved_address_on_the_next_object_list_beside_one_gone_away()
    {
        Assert.DoesNotContain("Late", await _app.Client.GetStringAsync("/API/GetRootObjects"));
        // A layout committed and not uploaded, and a listed device that goes away before the late one comes.
        var layout = JsonNode.Parse(await _app.Client.GetStringAsync("/API/GetLayout?rootId=" + AppFixture.GroupId));
        var coords = layout["coords"].AsArray().Select(c => new { x = (double)c["x"], y = (double)c["y"], z = (double)c["z"] }).ToArray();
        await _app.Client.PostAsJsonAsync("/API/UpdateLayout", new { rootId = AppFixture.GroupId, coords, geometry = "edited" });
        await _app.GoneDevice.StopAsync();
        await DeviceStandIn.Build(_app.Late, _app.LateUrl).StartAsync();
        var objects = JsonNode.Parse(await _app.Client.GetStringAsync("/API/GetRootObjects")).AsArray();
        Assert.Equal(new[] { "Gone", "Grid group", "Late" }, objects.Select(o => (string)o["name"]).Order());
        Assert.Equal("edited", (string)JsonNode.Parse(await _app.Client.GetStringAsync("/API/GetLayout?rootId=" + AppFixture.GroupId))["geometry"]);
        // The device that went away fails its upload; the request itself answers.
        var upload = await _app.Client.PostAsync("/API/UploadLayout?uuid=" + _app.Gone.Uuid, null);
        Assert.False((bool)JsonNode.Parse(await upload.Content.ReadAsStringAsync())["success"]);
    }

    [Fact]
    public async Task Device_token_taken_by_another_login_is_renewed_on_the_next_object_list()
    {
        async Task<bool> Upload() => (bool)JsonNode.Parse(await (await _app.Client.PostAsync("/API/UploadLayout?uuid=" + AppFixture.GroupId, null)).Content.ReadAsStringAsync())["success"];

        using var other = new HttpClient();
        await other.PostAsJsonAsync(_app.GridUrl + "/v1/login", new { challenge = "AAAAAA==" });
        Assert.False(await Upload());
        await _app.Client.GetStringAsync("/API/GetRootObjects");
        Assert.True(await Upload());
    }
}
