using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.FileUpload {
  public class FileDescription {
    [JsonPropertyName("name")]
    public string Name { get; set; }

    /// <summary>
    /// Size in bytes.
    /// </summary>
    [JsonPropertyName("size")]
    public long Size { get; set; }
  }
}
