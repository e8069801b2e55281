/*
 * Turns the loaded light layouts into downloadable model files for the XLIGHTS_2D/3D, MAGICQ, WLED
 * and LIGHTORAMA export types. Export chooses which objects and, optionally, which devices to
 * export. PrepareExport maps each selection's coordinates onto an integer grid and returns an
 * ExportContext with the mapped pixels, grid bounds and format flags. WriteExportWithStreamAsync
 * then streams one chunk of that context in the chosen format, using the bounds to lay out rows
 * and layers. Test runs the same mapping in test mode and returns only grid sizes and a count of
 * pixels placed outside the layout. Export holds a static one-slot semaphore for its whole run and
 * zips its output whenever there are several files or chunks.
 */
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System.IO.Compression;
using System.Numerics;
using System.Text;
using LandeRix.HelperClasses;
using LandeRix.Models;
using static LandeRix.Enums;

namespace LandeRix.Controllers;

/// <summary>
/// Apart from the static export lock, nothing is stored between calls; every action reads the
/// shared layout from FenlanorObject.GetMainObject() each time.
/// </summary>
public class ModelExportController : Controller
{
    // Ensures only one export runs at a time; concurrent requests are rejected
    private static readonly SemaphoreSlim _exportLock = new SemaphoreSlim(1, 1);

    public IActionResult Index() => View("ExportLayout");

    [HttpPost]
    public IActionResult SettingsDetect([FromBody] ExportSettings settings)
    {
        return Json(new { success = false, message = "Not yet implemented" });
    }

    [HttpPost]
    public string Test([FromBody] ExportSettings settings)
    {
        // In test mode PrepareExport stops once the grid is sized, so no file content is built and
        // no progress is reported; this path does not take the export lock.
        var ctx = PrepareExport(settings, testModeOnly: true);
        // Errors and results are both returned as an indented JSON string, so the caller tells
        // them apart by the ExportResult contents rather than by HTTP status.
        if (!ctx.Success) return JsonConvert.SerializeObject(ExportResult.CreateError(ctx.ErrorMessage), Formatting.Indented);
        return JsonConvert.SerializeObject(ctx.TestResult, Formatting.Indented);
    }

    [HttpPost]
    public async Task Export([FromBody] ExportSettings settings)
    {
        // WaitAsync(0) does not wait; it returns false at once if another export holds the slot.
        // Returning here, before the try block, keeps the finally from releasing a slot this
        // request never took.
        if (!await _exportLock.WaitAsync(0))
        {
            Response.StatusCode = 429; // Too Many Requests
            await Response.WriteAsync("An export is already in progress. Please wait for it to complete.");
            return;
        }

        try
        {
            // Progress messages are broadcast over the session websocket with an
            // 'export-progress:' prefix; the same callback is passed into PrepareExport and the
            // writer.
            Action<string> progress = (msg) => SessionWebSocketHandler.Broadcast("export-progress:" + msg);
            List<ExportContext> contexts = new List<ExportContext>();
            var mainObjCheck = FenlanorObject.GetMainObject();
            if (mainObjCheck?.objects == null)
            {
                Response.StatusCode = 400;
                await Response.WriteAsync("No Fenlanor objects loaded");
                return;
            }

            List<FenlanorObject.RootObject> objectsToExport = new List<FenlanorObject.RootObject>();
            var appSettings = LandeRix.Models.AppSettings.GetAppSettings();

            // Determine allowed MAC addresses if user is logged in
            HashSet<string> allowedMacs = null;
            // allowedMacs stays null unless the user is logged in and InstallationsFilter has
            // entries; null means no filtering anywhere below, including the per-device loop.
            if (LandeRixApi.GetLoggedInStatus())
            {
                string[] instFilter = appSettings?.InstallationsFilter ?? new string[0];
                if (instFilter.Length > 0)
                {
                    allowedMacs = FenlanorObject.GetAllowedMacAddresses(instFilter);
                }
            }

            // '__ALL__' is a sentinel RootId meaning every loaded object, narrowed by the
            // allowlist when one exists; any other RootId selects at most one object by uuid.
            if (settings.RootId == "__ALL__")
            {
                if (mainObjCheck.objects != null)
                {
                    foreach (var o in mainObjCheck.objects)
                    {
                        // If we have an allowlist, check against it
                        if (allowedMacs != null)
                        {
                            // An object passes if its installation id, as a string, is in the
                            // filter list, or if any of its devices has a mac in the allowlist;
                            // either match is enough.
                            bool environmentMatch = o.installation != null && o.installation.id.HasValue && (appSettings.InstallationsFilter).Contains(o.installation.id.ToString());
                            bool deviceMatch = o.devices != null && o.devices.Any(d => d.device?.mac != null && allowedMacs.Contains(d.device.mac));
                            
                            if (environmentMatch || deviceMatch)
                            {
                                objectsToExport.Add(o);
                            }
                        }
                        else
                        {
                            // Not logged in or no filter -> export everything
                            objectsToExport.Add(o);
                        }
                    }
                }
            }
            else
            {
                // A RootId with no matching uuid leaves the list empty and ends in the 400 below.
                var singleObj = mainObjCheck.objects.FirstOrDefault(o => o.uuid == settings.RootId);
                if (singleObj != null) objectsToExport.Add(singleObj);
            }

            if (!objectsToExport.Any())
            {
                Response.StatusCode = 400;
                await Response.WriteAsync("No objects to export found.");
                return;
            }

            // Generate layouts
            foreach (var obj in objectsToExport)
            {
                progress?.Invoke($"Preparing {obj.name}...");
                // Each object gets a fresh settings copy with its own uuid as RootId, so the
                // clearing below never changes the request's settings object.
                var currentSettings = new ExportSettings
                {
                    RootId = obj.uuid,
                    ExportType = settings.ExportType,
                    ModelLayoutType = settings.ModelLayoutType,
                    UseExtraLayersFor2d = settings.UseExtraLayersFor2d,
                    ZLayers = settings.ZLayers,
                    CompressGeneratedLayout = settings.CompressGeneratedLayout,
                    SkipEmptyRows = settings.SkipEmptyRows,
                    SkipEmptyColumns = settings.SkipEmptyColumns,
                    SplitModelsIntoChunks = settings.SplitModelsIntoChunks,
                    MaxPixelsPerChunk = settings.MaxPixelsPerChunk,
                    ManualStart = settings.ManualStart,
                    ManualEnd = settings.ManualEnd,
                    MacAddress = settings.MacAddress
                };

                // Handle specific export type constraints
                if (settings.RootId == "__ALL__")
                {
                    // For full export, clear the device selection
                    // Preserve "__SEPARATE__" which is used for ZIP export mode
                    if (currentSettings.MacAddress != "__SEPARATE__")
                    {
                        // With MacAddress cleared, PrepareExport exports the object's whole
                        // coordinate range instead of one device's slice.
                        currentSettings.MacAddress = null;
                    }
                    // Manual start and end are pixel positions within one object, so they are
                    // dropped when many objects are exported at once.
                    currentSettings.ManualStart = null;
                    currentSettings.ManualEnd = null;
                }
                else if (settings.MacAddress == "__SEPARATE__")
                {
                    // Ensure manual start/end are cleared for separate export mode
                    currentSettings.ManualStart = null;
                    currentSettings.ManualEnd = null;
                }

                // '__SEPARATE__' produces one file per device: each device mac is fed back into
                // PrepareExport, which then exports only that device's contiguous pixel range.
                if (settings.MacAddress == "__SEPARATE__")
                {
                    if (obj.devices != null)
                    {
                        // multipleDevices counts device entries, including ones later skipped for
                        // a missing mac or the allowlist, so an object can get part suffixes even
                        // when only one of its files results.
                        bool multipleDevices = obj.devices.Length > 1;
                        foreach (var dev in obj.devices)
                        {
                            string mac = dev.device?.mac;
                            if (string.IsNullOrEmpty(mac)) continue;

                            // Skip devices that aren't in the allowlist
                            if (allowedMacs != null && !allowedMacs.Contains(mac)) continue;

                            // MacAddress is set to the concrete device mac; the other fields come
                            // from currentSettings, which keeps the manual range already cleared.
                            var devSettings = new ExportSettings
                            {
                                RootId = currentSettings.RootId,
                                MacAddress = mac,
                                ModelLayoutType = currentSettings.ModelLayoutType,
                                ExportType = currentSettings.ExportType,
                                UseExtraLayersFor2d = currentSettings.UseExtraLayersFor2d,
                                ZLayers = currentSettings.ZLayers,
                                CompressGeneratedLayout = currentSettings.CompressGeneratedLayout,
                                SkipEmptyRows = currentSettings.SkipEmptyRows,
                                SkipEmptyColumns = currentSettings.SkipEmptyColumns,
                                SplitModelsIntoChunks = currentSettings.SplitModelsIntoChunks,
                                MaxPixelsPerChunk = currentSettings.MaxPixelsPerChunk,
                                ManualStart = currentSettings.ManualStart,
                                ManualEnd = currentSettings.ManualEnd
                            };

                            // PrepareExport does the CPU-heavy mapping, so it runs on the thread
                            // pool while the request awaits it. A device whose preparation fails
                            // is left out without a message.
                            var devCtx = await Task.Run(() => PrepareExport(devSettings, false, progress));
                            if (devCtx.Success)
                            {
                                // Example: FileName 'Tree.xmodel' for part 2 of a multi-device
                                // object becomes 'Tree_part_2.xmodel'; with a single device entry
                                // it stays 'Tree.xmodel'.
                                string baseName = Path.GetFileNameWithoutExtension(devCtx.FileName);
                                string ext = Path.GetExtension(devCtx.FileName);
                                
                                // If we have multiple devices, append part number to filename for clarity in the ZIP
                                devCtx.FileName = multipleDevices ? $"{baseName}_part_{dev.part}{ext}" : $"{baseName}{ext}";
                                
                                contexts.Add(devCtx);
                            }
                        }
                    }
                }
                else
                {
                    // In normal mode a failure ends the request only when exactly one object was
                    // selected; with several objects the failed one is just left out.
                    var ctx = await Task.Run(() => PrepareExport(currentSettings, false, progress));
                    if (ctx.Success)
                    {
                        contexts.Add(ctx);
                    }
                    else if (objectsToExport.Count == 1)
                    {
                        Response.StatusCode = 400;
                        await Response.WriteAsync(ctx.ErrorMessage);
                        return;
                    }
                }
            }

            // Reached when every PrepareExport call failed, or when separate mode skipped or
            // failed every device.
            if (contexts.Count == 0)
            {
                Response.StatusCode = 400;
                await Response.WriteAsync("No valid exports generated.");
                return;
            }

            // Zip when there is more than one file or more than one chunk
            bool needsZip = contexts.Count > 1 || contexts.Any(c => c.Chunks.Count > 1);

            // Example: one object split into three chunks gives one context with Chunks.Count 3,
            // so it is zipped even though only one context exists.
            if (needsZip)
            {
                Response.ContentType = "application/zip";
                string zipFilename = "Export.zip";
                // Zip name: the single context's base name plus '.zip'; 'FullExport.zip' for
                // several files under '__ALL__'; otherwise 'Export.zip'.
                if (contexts.Count == 1) zipFilename = Path.GetFileNameWithoutExtension(contexts[0].FileName) + ".zip";
                else if (settings.RootId == "__ALL__") zipFilename = "FullExport.zip";
                
                Response.Headers.Add("Content-Disposition", $"attachment; filename=\"{zipFilename}\"");

                // ZipArchive writes to the response stream with synchronous calls, which ASP.NET
                // Core rejects by default, so synchronous IO is enabled for this request when the
                // server exposes the feature.
                var bodyControl = HttpContext.Features.Get<IHttpBodyControlFeature>();
                if (bodyControl != null) bodyControl.AllowSynchronousIO = true;

                // leaveOpen is true, so disposing the archive at the end of this block writes the
                // zip's central directory without closing Response.Body; the stream is a complete
                // zip only after that disposal.
                using var archive = new System.IO.Compression.ZipArchive(Response.Body, System.IO.Compression.ZipArchiveMode.Create, true);

                foreach (var ctx in contexts)
                {
                    string baseName = Path.GetFileNameWithoutExtension(ctx.FileName);
                    string ext = Path.GetExtension(ctx.FileName);

                    if (ctx.Chunks.Count > 1)
                    {
                        // Each chunk becomes its own entry, numbered from 1. Example:
                        // 'Tree.xmodel' with three chunks gives 'Tree_1.xmodel', 'Tree_2.xmodel'
                        // and 'Tree_3.xmodel'.
                        for (int i = 0; i < ctx.Chunks.Count; i++)
                        {
                            string entryName = $"{baseName}_{i + 1}{ext}";
                            var entry = archive.CreateEntry(entryName);
                            // These using declarations end with the loop body, so each writer
                            // flushes into its entry and the entry is closed before the next
                            // CreateEntry call.
                            using var entryStream = entry.Open();
                            using var writer = new StreamWriter(entryStream, Encoding.UTF8, 65536);

                            await WriteExportWithStreamAsync(ctx, writer, ctx.Chunks[i], progress);
                        }
                    }
                    else
                    {
                        // A context with a single chunk keeps its own file name inside the zip.
                        var entry = archive.CreateEntry(ctx.FileName);
                        using var entryStream = entry.Open();
                        using var writer = new StreamWriter(entryStream, Encoding.UTF8, 65536);
                        await WriteExportWithStreamAsync(ctx, writer, ctx.Chunks[0], progress);
                    }
                }
            }
            else
            {
                // Single File Export (No ZIP)
                var ctx = contexts[0];
                // MimeType and FileName come from PrepareExport, which picks them by export type.
                Response.ContentType = ctx.MimeType;
                Response.Headers.Add("Content-Disposition", $"attachment; filename=\"{ctx.FileName}\"");

                // The writer is disposed asynchronously when the method ends, which flushes its
                // 65536-character buffer into the response.
                await using var writer = new StreamWriter(Response.Body, Encoding.UTF8, 65536);

                // Only one chunk in this branch, since more than one chunk triggers the zip
                await WriteExportWithStreamAsync(ctx, writer, ctx.Chunks[0], progress);
            }
        }
        catch (Exception ex)
        {
            // The client gets the exception message and stack trace as plain text with status 500.
            Response.ContentType = "text/plain";
            Response.StatusCode = 500;
            await Response.WriteAsync($"Export Failed: {ex.Message}\n{ex.StackTrace}");
        }
        finally
        {
            // Reached only after the semaphore was taken, so each successful WaitAsync is matched
            // by exactly one Release.
            _exportLock.Release();
        }
    }

    /// <summary>
    /// Carries one prepared export from PrepareExport to Export and the writer: either an error
    /// message, a test result, or the mapped pixels together with grid bounds and format flags.
    /// </summary>
    private class ExportContext
    {
        public bool Success { get; set; }
        public string? ErrorMessage { get; set; }
        public ExportResult? TestResult { get; set; }

        public List<MappedCoordinate>? BulbIndexes { get; set; }
        /// <summary>
        /// On success Chunks holds at least one list; without splitting, that single list is the
        /// same object as BulbIndexes.
        /// </summary>
        public List<List<MappedCoordinate>> Chunks { get; set; } = new();

        /// <summary>
        /// XWidth and YHeight are inclusive cell counts from MinX/MinY to the largest X/Y; the
        /// writer walks rows from MinY and offsets columns by MinX.
        /// </summary>
        public int XWidth { get; set; }
        public int YHeight { get; set; }
        public int ZDepth { get; set; }
        public int MinX { get; set; }
        public int MinY { get; set; }
        public int MinZ { get; set; }
        /// <summary>
        /// MinZ and MaxZ bound the layer loop, which the writer walks from MaxZ down to MinZ.
        /// </summary>
        public int MaxZ { get; set; }

        public string? NodeText { get; set; }
        public string? StringType { get; set; }
        public string? RgbOrder { get; set; }
        public bool IsXLights { get; set; }
        public bool IsWLED { get; set; }
        public bool IsMagicQ { get; set; }
        public bool IsLightorama { get; set; }
        public int ZLayers { get; set; }
        public bool Is3D { get; set; }
        /// <summary>
        /// When true, the writer matches pixels by Y alone and ignores Z, so all pixels land in a
        /// single set of rows.
        /// </summary>
        public bool TreatAsSingleLayer { get; set; }

        public string? FileName { get; set; }
        public string? MimeType { get; set; }
    }

    /// <summary>
    /// Maps the selected object's coordinates to integer grid cells. It slices the coordinate
    /// range, scales each axis into -1..1, shifts into positive space and derives a spacing
    /// multiplier from the closest pair of points. It then rounds to cells and moves colliding
    /// pixels to free cells. Exceptions are turned into a failed context instead of being thrown.
    /// </summary>
    private ExportContext PrepareExport(ExportSettings settings, bool testModeOnly, Action<string>? progressReport = null)
    {
        try
        {
            progressReport?.Invoke("Validating settings...");
            if (string.IsNullOrEmpty(settings.RootId)) return new ExportContext { Success = false, ErrorMessage = "No root object selected" };

            var mainObj = FenlanorObject.GetMainObject();
            if (mainObj?.objects == null) return new ExportContext { Success = false, ErrorMessage = "No Fenlanor objects loaded" };
            var rootObj = mainObj.objects.FirstOrDefault(o => o.uuid == settings.RootId);
            // Each validation failure returns Success false with a message; Export shows that
            // message to the client only when a single object was requested.
            if (rootObj?.layout == null) return new ExportContext { Success = false, ErrorMessage = "Selected object has no layout" };

            progressReport?.Invoke("Fetching layout data...");
            var coords = rootObj.layout.GetDecodedCoords();
            if (coords == null || coords.Length == 0) return new ExportContext { Success = false, ErrorMessage = "Layout has no coordinates" };

            bool isXLights = settings.ExportType == EXPORT_TYPE.XLIGHTS_2D || settings.ExportType == EXPORT_TYPE.XLIGHTS_3D;
            bool isMagicQ = settings.ExportType == EXPORT_TYPE.MAGICQ;
            bool isWLED = settings.ExportType == EXPORT_TYPE.WLED;
            bool isLightorama = settings.ExportType == EXPORT_TYPE.LIGHTORAMA;
            string? stringType = "RGB";
            string? rgbOrder = "RGB Order";
            // ledProfile defaults to "RGB"; a profile other than RGB or RGBW keeps stringType
            // "RGB" and rgbOrder "RGB Order".
            string? ledProfile = rootObj.ledProfile ?? "RGB";
            
            if (ledProfile == "RGB") 
            {
                if (isXLights) stringType = "RGB Nodes";
                else if (isLightorama) { stringType = "RGB"; rgbOrder = "RGB Order"; } // RGB for RGB profile
            }
            else if (ledProfile == "RGBW") 
            {
                if (isXLights) stringType = "4 Channel WRGB";
                else if (isLightorama) { stringType = "RGBW"; rgbOrder = "WRGB order"; } // RGBW for RGBW profile
            }

            // The layout's own source decides 3D only for export types not handled below;
            // XLIGHTS_3D forces 3D and the other listed types force 2D.
            bool is3d = rootObj.layout.source == "3d";
            if (settings.ExportType == EXPORT_TYPE.XLIGHTS_3D)
            {
                is3d = true;
            }
            else if (isMagicQ || isWLED || isLightorama || settings.ExportType == EXPORT_TYPE.XLIGHTS_2D)
            {
                is3d = false;
            }

            // A 2D export always uses one layer, whatever ZLayers the request asked for.
            int zLayers = is3d ? settings.ZLayers : 1;

            // Apply manual start/end from Pixel MAPPING settings
            int deviceIndex = settings.ManualStart.HasValue ? settings.ManualStart.Value - 1 : 0;
            // ManualStart is 1-based and ManualEnd is inclusive. Example: ManualStart 11 and
            // ManualEnd 20 give deviceIndex 10 and deviceCount 20 - 10 = 10, which is coords[10]
            // through coords[19].
            int deviceCount = settings.ManualEnd.HasValue ? (settings.ManualEnd.Value - deviceIndex) : (coords.Length - deviceIndex);

            // Apply MAC address override from Test button dropdown (takes precedence over manual start/end)
            if (!string.IsNullOrEmpty(settings.MacAddress) && settings.MacAddress != "__SEPARATE__" && settings.MacAddress != "__MANUAL__")
            {
                // Find the contiguous pixel range for the requested device (part); if not found, keep the full range
                if (rootObj.devices != null)
                {
                    // Devices sit back to back in part order, so a device's first pixel is the sum
                    // of ledCount over earlier parts. Example: parts with 100, 150 and 50 LEDs; a
                    // match on the third gives deviceIndex 250 and deviceCount 50. A missing
                    // device or ledCount counts as 0, and an unmatched mac keeps the earlier
                    // range.
                    int currentOffset = 0;
                    foreach (var dev in rootObj.devices.OrderBy(x => x.part))
                    {
                        int count = dev.device?.ledCount ?? 0;
                        if (string.Equals(dev.device?.mac, settings.MacAddress, StringComparison.OrdinalIgnoreCase))
                        {
                            deviceIndex = currentOffset;
                            deviceCount = count;
                            break;
                        }
                        currentOffset += count;
                    }
                }
            }

            progressReport?.Invoke("Processing coordinates...");
            var rawCoords = new List<Coordinate>();
            // The i < coords.Length check clips a range that runs past the end. Copying into new
            // Coordinate objects keeps the decoded array untouched by the in-place scaling below.
            for (int i = deviceIndex; i < (deviceIndex + deviceCount) && i < coords.Length; i++)
            {
                rawCoords.Add(new Coordinate { X = coords[i].X, Y = coords[i].Y, Z = coords[i].Z });
            }

            // Min and Max throw on an empty selection, for example a start beyond the layout; the
            // catch at the end turns that into a failed context.
            float minZ = rawCoords.Select(x => x.Z).Min();
            float maxZ = rawCoords.Select(x => x.Z).Max();
            // Each axis is divided by its larger absolute bound, so values fall within -1..1.
            // Example: minX -2 and maxX 4 give min(1/2, 1/4) = 0.25, mapping X onto -0.5..1. A
            // zero bound gives float infinity, so the other bound decides; equal bounds keep a
            // scale of 1.
            float scaleZ = minZ == maxZ ? 1 : Math.Min(1 / Math.Abs(minZ), 1 / Math.Abs(maxZ));
            float minX = rawCoords.Select(x => x.X).Min();
            float maxX = rawCoords.Select(x => x.X).Max();
            float scaleX = minX == maxX ? 1 : Math.Min(1 / Math.Abs(minX), 1 / Math.Abs(maxX));
            float minY = rawCoords.Select(x => x.Y).Min();
            float maxY = rawCoords.Select(x => x.Y).Max();
            float scaleY = minY == maxY ? 1 : Math.Min(1 / Math.Abs(minY), 1 / Math.Abs(maxY));

            foreach (var c in rawCoords)
            {
                c.X *= scaleX;
                c.Y *= scaleY;
                c.Z *= scaleZ;
            }

            // ToArray copies references to the same Coordinate objects, so the loops below keep
            // mutating the instances that rawCoords holds.
            var relativeCoords = rawCoords.ToArray();
            for (int i = 0; i < relativeCoords.Length; i++)
            {
                // X is shifted by 1 and Y becomes 1 - Y, so both lie in 0..2 with Y growing
                // downward; example: Y 1 becomes 0, the top row, and Y -1 becomes 2. In 2D every Z
                // is set to 1, which the per-layer density pass and the single-layer writer rely
                // on.
                relativeCoords[i].X += 1;
                relativeCoords[i].Y = 1 - relativeCoords[i].Y;
                if (is3d)
                    relativeCoords[i].Z += 1;
                else
                    relativeCoords[i].Z = 1;
            }

            progressReport?.Invoke("Calculating density...");
            // Smart Density Calculation to prevent collisions
            float minDistance = 99f;
            if (is3d)
            {
                // Calculate true 3D density by checking all points against all other points
                // O(N^2) but safe for pixel counts typically < 10k
                for (int i = 0; i < relativeCoords.Length - 1; i++)
                {
                    Vector3 p1 = new Vector3(relativeCoords[i].X, relativeCoords[i].Y, relativeCoords[i].Z);
                    for (int j = i + 1; j < relativeCoords.Length; j++)
                    {
                        Vector3 p2 = new Vector3(relativeCoords[j].X, relativeCoords[j].Y, relativeCoords[j].Z);
                        float d = Vector3.Distance(p1, p2);
                        if (d > 0 && d < minDistance) minDistance = d;
                    }
                }
            }
            else
            {
                // Calculate density per Z layer
                for (int z = 1; z <= zLayers; z++)
                {
                    // In 2D every Z is 1 and zLayers is 1, so this pass compares all points once.
                    var points = relativeCoords.Where(x => x.Z == z).ToArray();
                    int n = points.Length;
                    for (int i = 0; i < n - 1; i++)
                    {
                        Vector2 p1 = new Vector2(points[i].X, points[i].Y);
                        for (int j = i + 1; j < n; j++)
                        {
                            Vector2 p2 = new Vector2(points[j].X, points[j].Y);
                            float d = Vector2.Distance(p1, p2);
                            if (d > 0 && d < minDistance) minDistance = d;
                        }
                    }
                }
            }

            // Intelligent Target Scaling
            int targetSize = 1000;
            // targetSize caps the grid: after scaling, the largest X or Y may be targetSize - 1.
            // XLIGHTS_3D keeps 1000; XLIGHTS_2D, LIGHTORAMA and WLED use 2000; MAGICQ uses 1024;
            // any other type keeps 1000.
            if (isXLights)
            {
                if (settings.ExportType == EXPORT_TYPE.XLIGHTS_3D) targetSize = 1000;
                else targetSize = 2000;
            }
            else if (isMagicQ) // MagicQ
            {
                targetSize = 1024;
            }
            else if (isLightorama) // Lightorama
            {
                // Similar to xLights 2000
                targetSize = 2000;
            }
            else if (isWLED) // WLED
            {
                // WLED 2D support: Need X,Y grid
                targetSize = 2000; 
            }

            // Calculate normalized bounds first
            float normMinX = relativeCoords.Min(c => c.X);
            float normMaxX = relativeCoords.Max(c => c.X);
            float normMinY = relativeCoords.Min(c => c.Y);
            float normMaxY = relativeCoords.Max(c => c.Y);
            float normMinZ = relativeCoords.Min(c => c.Z);
            float normMaxZ = relativeCoords.Max(c => c.Z);

            // Calculate range of normalized coordinates
            float normRangeX = normMaxX - normMinX;
            float normRangeY = normMaxY - normMinY;
            float normRangeZ = normMaxZ - normMinZ;

            // Handle case where all coordinates are the same (shouldn't happen, but be safe)
            if (normRangeX == 0) normRangeX = 1;
            if (normRangeY == 0) normRangeY = 1;
            if (normRangeZ == 0) normRangeZ = 1;

            // Calculate multiplier to achieve target size while maintaining minDistance
            // Start with density-based multiplier
            float multiplier = 1f / minDistance;
            // The multiplier above stretches the layout so the two closest points end about one
            // cell apart; with targetSize 2000, maxIndex is 1999. Example: minDistance 0.01 gives
            // multiplier 100, and an X range of 1.5 then spans 150 cells, well inside the limit.
            float maxIndex = targetSize - 1;

            // Check if this multiplier would produce coordinates within bounds
            float testRangeX = normRangeX * multiplier;
            float testRangeY = normRangeY * multiplier;

            // Reduce multiplier if needed to fit within bounds
            if (testRangeX > maxIndex)
            {
                // X is checked first and Y second. When both exceed the limit, the smaller
                // multiplier is kept, so both X and Y fit within maxIndex.
                multiplier = maxIndex / normRangeX;
            }

            // Example: minDistance 0.0005 gives multiplier 2000, so an X range of 1.5 would span
            // 3000 cells; the X check resets the multiplier to 1999 / 1.5 ≈ 1332.7, and Y can only
            // lower it further. Z uses the same multiplier but is never capped.
            if (testRangeY > maxIndex)
            {
                multiplier = Math.Min(multiplier, maxIndex / normRangeY);
            }

            // Apply multiplier to normalized coordinates
            foreach (var c in relativeCoords)
            {
                c.X *= multiplier;
                c.Y *= multiplier;
                // In 2D, Z stays 1, so every pixel rounds into layer 1.
                if (is3d) c.Z *= multiplier;
            }

            var bulbIndexes = new List<MappedCoordinate>();
            var collisions = new List<MappedCoordinate>();
            
            for (int i = 0; i < relativeCoords.Length; i++)
            {
                // Rounding can put two nearby points in one cell; the first pixel keeps the cell
                // and later ones go to collisions.
                int x = (int)Math.Round(relativeCoords[i].X);
                int y = (int)Math.Round(relativeCoords[i].Y);
                int z = (int)Math.Round(relativeCoords[i].Z);

                // This linear scan over placed pixels makes the mapping quadratic in pixel count.
                bool alreadyExists = bulbIndexes.Any(b => b.X == x && b.Y == y && b.Z == z);

                // For manual mode or a manual start, don't offset indices - pixels are already ordered in device order
                // Use 1-based indexing within the exported range: pixel (deviceIndex+1) becomes index 1
                int pixelIndex = i + 1 + deviceIndex;
                // Example: with deviceIndex 250 from a device match, the first exported pixel gets
                // index 251; with ManualStart set or '__MANUAL__' it gets 1.
                if (settings.MacAddress == "__MANUAL__" || settings.ManualStart.HasValue)
                {
                    pixelIndex = i + 1; // 1-based: pixel that was originally at (deviceIndex+1) is now index 1
                }

                if (alreadyExists)
                {
                    // A colliding pixel gets the same index numbering as non-colliding pixels.
                    collisions.Add(new MappedCoordinate { X = x, Y = y, Z = z, Index = pixelIndex });
                }
                else
                {
                    bulbIndexes.Add(new MappedCoordinate { X = x, Y = y, Z = z, Index = pixelIndex });
                }
            }

            // Resolve collisions using axial-based algorithm
            progressReport?.Invoke("Resolving collisions...");
            
            // Get bounds from existing non-colliding pixels
            int bboxMaxX = bulbIndexes.Any() ? bulbIndexes.Max(x => x.X) : 0;
            // Bounds and centroid come from non-colliding pixels only and are not updated while
            // collisions are placed; the fallback row below relies on this fixed bboxMaxX.
            int bboxMaxY = bulbIndexes.Any() ? bulbIndexes.Max(x => x.Y) : 0;
            float centroidX = bulbIndexes.Any() ? (float)bulbIndexes.Average(x => x.X) : 0;
            float centroidY = bulbIndexes.Any() ? (float)bulbIndexes.Average(x => x.Y) : 0;
            float centroidZ = bulbIndexes.Any() ? (float)bulbIndexes.Average(x => x.Z) : 0;
            
            // Counter for pixels that could not be placed near their position
            int nextSyntheticIndex = 0;

            // Collisions are placed in order, and each placed one joins bulbIndexes, so later
            // collisions also avoid cells taken by earlier ones.
            for (int i = 0; i < collisions.Count; i++)
            {
                var col = collisions[i];
                bool resolved = false;
                
                // Skip axial search for 3D models with multiple layers
                // Axial search checks 2D neighbors only and can place pixels on wrong Z-layers
                if (!is3d || zLayers == 1)
                {
                    // For 2D/1-layer models: Use axial search (spiral outward search, all 360 degrees)
                    int dx = 0, dy = 0, step = -1, side = 0;
                    // The search budget is the square of twice the largest coordinate, with a
                    // floor of 100 tries; example: bboxMaxX 30 and bboxMaxY 20 give limit 60 and
                    // 3600 tries.
                    int limit = Math.Max(bboxMaxX, bboxMaxY) * 2;
                    
                    // Maximum spiral search: calculate coverage from dimensions
                    int maxSpiralSearch = limit * limit;
                    if (maxSpiralSearch < 100) maxSpiralSearch = 100;
                    
                    // Offsets visit a square spiral ring by ring: (0,0), (1,0), (1,1), (0,1),
                    // (-1,1), (-1,0), (-1,-1), (0,-1), (1,-1), (2,-1) and onward. The first try is
                    // the occupied cell itself. Cells may go negative; the minimum bounds
                    // recomputed later take that into account.
                    for (int t = 0; t < maxSpiralSearch; t++)
                    {
                        int tryX = col.X + dx;
                        int tryY = col.Y + dy;
                        int tryZ = col.Z;
                        
                        // Check for exact collision (no collision mode)
                        bool hasCollision = bulbIndexes.Any(b => b.X == tryX && b.Y == tryY && b.Z == tryZ);
                        
                        if (!hasCollision)
                        {
                            // col is moved in place and added with its Index kept; Z is unchanged,
                            // so the pixel stays in its layer.
                            col.X = tryX;
                            col.Y = tryY;
                            bulbIndexes.Add(col);
                            resolved = true;
                            break;
                        }
                        
                        // Spiral search pattern
                        if (dx == dy || (dx < 0 && dx == -dy) || (dx > 0 && dx == 1 - dy))
                        {
                            // Turning point - rotate step directions
                            int tempStepX = side;
                            side = -step;
                            step = tempStepX;
                        }
                        dx += side;
                        dy += step;
                    }
                }
                else
                {
                    // For 3D multi-layer models: trace path from collision position toward layout centroid
                    Vector3 startPos = new Vector3(col.X, col.Y, col.Z);
                    // The probe walks in half-cell steps along the line toward the centroid and up
                    // to 20 cells past it, taking the first free rounded cell; all three axes may
                    // change.
                    Vector3 dir = Vector3.Normalize(new Vector3(centroidX, centroidY, centroidZ) - startPos);
                    float maxDist = Vector3.Distance(startPos, new Vector3(centroidX, centroidY, centroidZ));
                    // A floor of 1 sets a minimum length for the walk when the pixel lies very
                    // close to the centroid.
                    if (maxDist < 1) maxDist = 1;
                    
                    for (float distance = 0; distance <= maxDist + 20; distance += 0.5f)
                    {
                        int tryX = (int)Math.Round(startPos.X + dir.X * distance);
                        int tryY = (int)Math.Round(startPos.Y + dir.Y * distance);
                        int tryZ = (int)Math.Round(startPos.Z + dir.Z * distance);
                        
                        bool hasCollision = bulbIndexes.Any(b => b.X == tryX && b.Y == tryY && b.Z == tryZ);
                        
                        if (!hasCollision)
                        {
                            col.X = tryX;
                            col.Y = tryY;
                            col.Z = tryZ;
                            bulbIndexes.Add(col);
                            resolved = true;
                            break;
                        }
                    }
                }
                
                // Fallback: place the pixel to the right of the existing pixels
                if (!resolved)
                {
                    // Pixels that found no free cell are lined up on row 0 to the right of the
                    // layout, the first at bboxMaxX + 1 and the next at bboxMaxX + 2; the final
                    // counter is reported in test mode.
                    nextSyntheticIndex++;
                    col.X = bboxMaxX + nextSyntheticIndex;
                    col.Y = 0;
                    bulbIndexes.Add(col);
                }
            }

            // Mins and maxes are recomputed here because moved and fallback pixels can widen the
            // grid in any direction.
            int mappedMinX = bulbIndexes.Any() ? bulbIndexes.Min(x => x.X) : 0;
            int mappedMinY = bulbIndexes.Any() ? bulbIndexes.Min(x => x.Y) : 0;
            int mappedMinZ = bulbIndexes.Any() ? bulbIndexes.Min(x => x.Z) : 0;
            int mappedMaxZ = bulbIndexes.Any() ? bulbIndexes.Max(x => x.Z) : 0;
            bboxMaxX = bulbIndexes.Any() ? bulbIndexes.Max(x => x.X) : 0;
            bboxMaxY = bulbIndexes.Any() ? bulbIndexes.Max(x => x.Y) : 0;

            // 3D Model Flattening for XLights XMODEL3D
            // Flattens the model into the requested number of Z-layers.
            if (settings.ExportType == EXPORT_TYPE.XLIGHTS_3D && settings.ZLayers > 0)
            {
                // Depth is squeezed only when it already reaches ZLayers, with truncation toward
                // the lowest layer. Example: Z 10..410 with ZLayers 5 gives scale 4/400 = 0.01, so
                // Z 209 maps to 10 + (int)1.99 = 11. ZLayers 1 gives scale 0 and puts every pixel
                // on mappedMinZ.
                int currentDepth = mappedMaxZ - mappedMinZ;
                if (currentDepth >= settings.ZLayers)
                {
                    float scale = (float)(settings.ZLayers - 1) / currentDepth;
                    foreach (var b in bulbIndexes)
                    {
                        int relZ = b.Z - mappedMinZ;
                        b.Z = mappedMinZ + (int)(relZ * scale);
                    }

                    // Recalculate bounds after flattening
                    mappedMinZ = bulbIndexes.Any() ? bulbIndexes.Min(x => x.Z) : 0;
                    mappedMaxZ = bulbIndexes.Any() ? bulbIndexes.Max(x => x.Z) : 0;
                }
            }

            // Sizes are inclusive cell counts; example: X from 3 to 12 gives xWidth 10.
            int xWidth = bboxMaxX - mappedMinX + 1;
            int yHeight = bboxMaxY - mappedMinY + 1;
            int zDepth = mappedMaxZ - mappedMinZ + 1;

            progressReport?.Invoke("Finalizing export...");

            // Test mode stops here with the sizes and the fallback count, before file naming,
            // sorting and chunking.
            if (testModeOnly)
            {
                // Return stats only
                return new ExportContext { Success = true, TestResult = ExportResult.CreateTestMode(xWidth, yHeight, zDepth, nextSyntheticIndex) };
            }

            // Generate Content
            string fileName = rootObj.name ?? "CustomModel";
            string mime = "text/plain";

            if (isXLights)
            {
                fileName += ".xmodel";
                mime = "application/xml";
            }
            else if (isMagicQ)
            {
                fileName += ".csv";
                mime = "text/csv";
            }
            else if (isWLED)
            {
                fileName += ".json";
                mime = "application/json";
            }
            else if (isLightorama)
            {
                fileName += ".lpeprop";
                mime = "application/xml";
            }

            // Sorted by Y then X; the writers filter and sort again, per row or by Index, so this
            // order mainly shapes the unsplit list.
            bulbIndexes = bulbIndexes.OrderBy(i => i.Y).ThenBy(i => i.X).ToList();

            bool treatAsSingleLayer = zLayers == 1 && !is3d;

            // Handle Splitting / Chunks
            var chunks = new List<List<MappedCoordinate>>();
            if (settings.SplitModelsIntoChunks)
            {
                // Prevent infinite loop / divide by zero
                if (settings.MaxPixelsPerChunk < 100) settings.MaxPixelsPerChunk = 100;

                // Chunks follow pixel index order, not position. Example: 250 pixels with
                // MaxPixelsPerChunk 100 give chunks of 100, 100 and 50, each written later as its
                // own zip entry.
                var sortedByIndex = bulbIndexes.OrderBy(b => b.Index).ToList();
                for (int i = 0; i < sortedByIndex.Count; i += settings.MaxPixelsPerChunk)
                {
                    chunks.Add(sortedByIndex.Skip(i).Take(settings.MaxPixelsPerChunk).ToList());
                }
            }
            else
            {
                chunks.Add(bulbIndexes);
            }

            return new ExportContext
            {
                Success = true,
                Chunks = chunks,
                BulbIndexes = bulbIndexes,
                XWidth = xWidth,
                YHeight = yHeight,
                ZDepth = zDepth,
                MinX = mappedMinX,
                MinY = mappedMinY,
                MinZ = mappedMinZ,
                MaxZ = mappedMaxZ,
                NodeText = rootObj.name ?? "CustomModel",
                StringType = stringType,
                RgbOrder = rgbOrder,
                IsXLights = isXLights,
                IsWLED = isWLED,
                IsMagicQ = isMagicQ,
                IsLightorama = isLightorama,
                ZLayers = zLayers,
                Is3D = is3d,
                TreatAsSingleLayer = treatAsSingleLayer,
                FileName = fileName,
                MimeType = mime
            };
        }
        catch (Exception ex)
        {
            // Any exception, including Min or Max on an empty selection, becomes a failed context
            // that carries the message.
            return new ExportContext { Success = false, ErrorMessage = "Error: " + ex.Message };
        }
    }

    /// <summary>
    /// Writes one chunk in the context's format. xLights output is a single XML element whose
    /// compressed model attribute lists 'index,y,x' per pixel, plus the layer in 3D. The other
    /// formats write a dense grid, one line per row, walking layers from MaxZ down and rows from
    /// MinY, with placeholders for empty cells. Grid sizes come from the whole context even when a
    /// chunk holds only some of the pixels.
    /// </summary>
    private async Task WriteExportWithStreamAsync(ExportContext ctx, StreamWriter writer, List<MappedCoordinate> bulbsToWrite, Action<string>? progressReport = null)
    {
        if (ctx.IsXLights)
        {
            await writer.WriteLineAsync("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            await writer.WriteAsync(
                $"<custommodel name=\"{ctx.NodeText}\" parm1=\"{ctx.XWidth}\" parm2=\"{ctx.YHeight}\" Depth=\"{ctx.ZDepth}\" StringType=\"{ctx.StringType}\" Transparency=\"0\" PixelSize=\"2\" ModelBrightness=\"\" Antialias=\"1\" StrandNames=\"\" NodeNames=\"\" CustomModel=\"\" CustomModelCompressed=\"");

            var sortedBulbs = bulbsToWrite.OrderBy(b => b.Index).ToList();
            for (int i = 0; i < sortedBulbs.Count; i++)
            {
                var bulb = sortedBulbs[i];
                int x = bulb.X - ctx.MinX;
                int y = bulb.Y - ctx.MinY;
                // Layers are inverted, so the highest Z becomes layer 0. Example: bulb Index 40 at
                // X 15 and Y 7, with MinX 3 and MinY 2, writes '40,5,12' in 2D.
                int z = ctx.MaxZ - bulb.Z;
                
                if (ctx.Is3D)
                {
                    await writer.WriteAsync($"{bulb.Index},{y},{x},{z}"); // For 3D: output y then x, then layer
                }
                else
                {
                    await writer.WriteAsync($"{bulb.Index},{y},{x}"); // For 2D: output y then x
                }
                
                // Entries are separated by ';' with no trailing separator.
                if (i < sortedBulbs.Count - 1) await writer.WriteAsync(";");
            }

            await writer.WriteLineAsync("\" SourceVersion=\"2026.01\" >");
            await writer.WriteLineAsync("</custommodel>");
            progressReport?.Invoke("Done");
            // xLights returns before the grid loop; everything below serves the grid formats.
            return;
        }
        else if (ctx.IsWLED)
        {
            // WLED output is a JSON object whose map array holds one line per grid row; width and
            // height follow after the grid.
            await writer.WriteLineAsync("{");
            await writer.WriteLineAsync("\"map\": [");
        }
        else if (ctx.IsLightorama)
        {
            await writer.WriteLineAsync("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            await writer.WriteLineAsync("<PixelEditorPropExport version=\"1\">");
            await writer.WriteLineAsync($"<PropClass id=\"{Guid.NewGuid()}\" BulbShape=\"Square\" ChannelGrid=\"\" Comment=\"\" CustomBulbColor=\"FFFFFF80\" DeviceType=\"DMX\" DimmingCurveName=\"None\" IndividualChannels=\"False\" LegacySequenceMethod=\"\" MaxChannels=\"512\" Opacity=\"255\" MasterDimmable=\"True\" PreviewBulbSize=\"2\" RgbOrder=\"{ctx.RgbOrder}\" MasterPropId=\"\" SeparateIds=\"False\" StartLocation=\"n/a\" StringType=\"{ctx.StringType}\" TraditionalColors=\"\" TraditionalType=\"Multicolor_string_1_ch\" EffectBulbSize=\"1\" Tag=\"\" Name=\"{ctx.NodeText}\">");
            // The CustomGrid attribute is left open here; the grid rows go inside it, and the text
            // after the loop closes it.
            await writer.WriteAsync($"<shape ShapeName=\"Custom\" OffsetX=\"0\" OffsetY=\"0\" ScaleX=\"1\" ScaleY=\"1\" Radians=\"0\" CustomWidth=\"{ctx.XWidth}\" CustomHeight=\"{ctx.YHeight}\" CellSize=\"0\" CustomGrid=\"");
        }

        // Write Grid Data Loop (Writes directly to stream)
        for (int z = ctx.MaxZ; z >= ctx.MinZ; z--)
        {
            // Rows cover the full YHeight, so a row with no pixels in this chunk or layer still
            // gets a placeholder line.
            for (int y = ctx.MinY; y < ctx.MinY + ctx.YHeight; y++)
            {
                // With TreatAsSingleLayer set, Z is ignored, so each row matches pixels from every
                // layer.
                bool skipThisRow = !bulbsToWrite.Any(b => b.Y == y && (b.Z == z || ctx.TreatAsSingleLayer));
                // WLED map rows are JSON array items, so every row but the last ends with a comma.
                string wledRowEnd = z == ctx.MinZ && y == ctx.MinY + ctx.YHeight - 1 ? "" : ",";
                
                // Placeholder format for empty rows differs by device:
                // - MagicQ: '0'
                // - WLED: '-1'
                // - Lightorama: '0', with ';' as row terminator

                if (skipThisRow)
                {
                    if (ctx.IsMagicQ) await writer.WriteLineAsync(string.Join(",", Enumerable.Repeat("0", ctx.XWidth)));
                    else if (ctx.IsWLED) await writer.WriteLineAsync(string.Join(",", Enumerable.Repeat("-1", ctx.XWidth)) + wledRowEnd);
                    else if (ctx.IsLightorama) await writer.WriteLineAsync(string.Join(",", Enumerable.Repeat("0", ctx.XWidth)) + ";");
                    continue;
                }

                // Trace for a MagicQ row with XWidth 5 and pixels 7 and 9 at column offsets 1 and
                // 3: '0,' fills column 0, then '7'; ',0,' fills column 2, then '9'; after the loop
                // ',0' fills column 4, giving '0,7,0,9,0'.
                bool startOfRow = true;
                int previousXIndex = -1;
                int currentXIndex = 0;

                foreach (var bulb in bulbsToWrite
                    .Where(b => b.Y == y && (b.Z == z || ctx.TreatAsSingleLayer))
                    .OrderBy(i => i.X))
                {
                    currentXIndex = bulb.X - ctx.MinX;

                    if (ctx.IsMagicQ || ctx.IsWLED || ctx.IsLightorama)
                    {
                        if (!startOfRow) await writer.WriteAsync(",");
                        startOfRow = false;

                        // A gap between this pixel and the previous one gets one placeholder per
                        // skipped column; previousXIndex starts at -1, so leading empty columns
                        // are filled too.
                        if (currentXIndex > previousXIndex + 1)
                        {
                            string repeatString = "0";
                            if (ctx.IsWLED) repeatString = "-1";

                            int repeatLength = currentXIndex - 1 - previousXIndex;
                            // For WLED, empty spaces use -1
                            await writer.WriteAsync(string.Join(",", Enumerable.Repeat(repeatString, repeatLength)) + ",");
                        }

                        // Lightorama and WLED convert the index; MagicQ writes it as is
                        if (ctx.IsLightorama) await writer.WriteAsync(ConvertToLightORamaChannel(bulb.Index).ToString());
                        else if (ctx.IsWLED) await writer.WriteAsync(ConvertToWLEDIndex(bulb.Index).ToString());
                        else await writer.WriteAsync(bulb.Index.ToString());
                    }
                    previousXIndex = currentXIndex;
                }

                // Trailing columns after the last pixel are filled up to XWidth - 1; no fill is
                // written when the last pixel sits in the final column.
                if ((ctx.IsMagicQ || ctx.IsWLED || ctx.IsLightorama) && currentXIndex != ctx.XWidth - 1)
                    await writer.WriteAsync("," + string.Join(",", Enumerable.Repeat(ctx.IsMagicQ || ctx.IsLightorama ? "0" : "-1", ctx.XWidth - currentXIndex - 1)));

                // Row endings differ: LIGHTORAMA gets ';' and a newline, MagicQ a newline, and
                // WLED the comma-or-nothing wledRowEnd.
                if (ctx.IsLightorama) await writer.WriteLineAsync(";");
                else if (ctx.IsMagicQ) await writer.WriteLineAsync();
                else if (ctx.IsWLED) await writer.WriteLineAsync(wledRowEnd);
            }
        }

        // WLED closes the map array and adds width and height; height is YHeight and does not
        // count layers.
        if (ctx.IsWLED)
        {
            await writer.WriteLineAsync("],");
            await writer.WriteLineAsync($"\"width\":{ctx.XWidth},");
            await writer.WriteLineAsync($"\"height\":{ctx.YHeight}");
            await writer.WriteLineAsync("}");
        }
        else if (ctx.IsLightorama)
        {
            // Closes the CustomGrid attribute opened before the loop, then the shape, PropClass
            // and root elements.
            await writer.WriteLineAsync("\" BackgroundImage=\"\" BackgroundTransparency=\"0\" />");
            await writer.WriteLineAsync("    <MotionRowDefaults>");
            await writer.WriteLineAsync("    </MotionRowDefaults>");
            await writer.WriteLineAsync("  </PropClass>");
            await writer.WriteLineAsync("</PixelEditorPropExport>");
        }
    }

    /// <summary>
    /// Adds one for every full thousand in the index; example: 2500 gives 2500 + 2 = 2502, and 999
    /// stays 999. Indices below 1 throw, and the exception propagates to Export's catch.
    /// </summary>
    private int ConvertToLightORamaChannel(int logicalChannel)
    {
        if (logicalChannel < 1) throw new ArgumentOutOfRangeException(nameof(logicalChannel), "Channel must be 1-based and positive.");

        // Offset by 1 for every 1000 channels
        int result = logicalChannel;
        int excessThousands = logicalChannel / 1000;
        result += excessThousands;

        return result;
    }

    /// <summary>
    /// Converts the 1-based pixel index to a 0-based position; example: index 1 becomes 0 and index
    /// 300 becomes 299.
    /// </summary>
    private int ConvertToWLEDIndex(int logicalChannel)
    {
        return logicalChannel - 1;
    }
}
