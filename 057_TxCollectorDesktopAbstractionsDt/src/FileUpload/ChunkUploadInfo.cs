/*
 * Chunked-upload parameters for one file, keyed by a Guid that System.Text.Json reads from its
 * standard string form.
 */
using System;
using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.FileUpload {
  public class ChunkUploadInfo {
    [JsonPropertyName("fileId")]
    public Guid FileId { get; set; }

    [JsonPropertyName("chunkCount")]
    public int ChunkCount { get; set; }

    [JsonPropertyName("chunkSize")]
    public int ChunkSize { get; set; }
  }
}
