/*
 * State shared across ParseProperty passes: each removed property's absolute start and end, a
 * pending skip into the next chunk, and the collected clean JSON.
 */
namespace Telbenix.Optimization.JsonToStreamOperations;

internal class ParseInfo
{
    public bool ComposeCleanJson { get; set; }
    public List<PropertyAbsoluteIndexData> PropertyIndexData { get; set; } = new();

    public int PropertyOffset { get; set; }
    public string CleanJson { get; set; } = string.Empty;
}

internal class PropertyAbsoluteIndexData
{
    public long Start { get; set; }
    public long End { get; set; }
}
