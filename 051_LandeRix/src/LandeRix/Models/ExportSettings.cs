namespace LandeRix.Models;

/// <summary>
/// Options the ExportLayout page posts to /ModelExport/Test and /ModelExport/Export.
/// </summary>
public class ExportSettings
{
    public string RootId { get; set; }
    public string ExportType { get; set; }
    public string ModelLayoutType { get; set; }
    public bool UseExtraLayersFor2d { get; set; }
    public int ZLayers { get; set; }
    public bool CompressGeneratedLayout { get; set; }
    public bool SkipEmptyRows { get; set; }
    public bool SkipEmptyColumns { get; set; }
    public bool SplitModelsIntoChunks { get; set; }
    public int MaxPixelsPerChunk { get; set; }
    public int? ManualStart { get; set; }
    public int? ManualEnd { get; set; }
    public string MacAddress { get; set; }
}
