/*
 * Starts a file upload; the FileDescription property is written under the JSON key "file", not
 * under its own name.
 */
using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.FileUpload {
  public class UploadStart {
    [JsonPropertyName("file")]
    public FileDescription FileDescription { get; set; }

    [JsonPropertyName("specificSubDir")]
    public string SpecificSubDir { get; set; }

    [JsonPropertyName("comment")]
    public string Comment { get; set; }
  }
}
