using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.FileUpload {
  /// <summary>
  /// Данные по возможностям загрузки файлов
  /// </summary>
  public class UploadLimits {
    /// <summary>
    /// Максимальный размер файла для загрузки без использования чанков
    /// </summary>
    [JsonPropertyName("noChunkUpload")]
    public long NoChunkUpload { get; set; }

    /// <summary>
    /// Размер чанка файла
    /// </summary>
    [JsonPropertyName("chunkSize")]
    public int ChunkSize { get; set; }
  }
}
