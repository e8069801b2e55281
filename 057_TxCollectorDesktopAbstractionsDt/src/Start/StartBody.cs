/*
 * Start request payload: CommonInfo's product and swId keys plus machine, user, temp-folder and OS
 * data, all written into one flat JSON object through inheritance.
 */
using System.Text.Json.Serialization;

namespace TxCollector.Desktop.Abstractions.Dto.Start {
  public class StartBody : CommonInfo {
    [JsonPropertyName("pcId")]
    public string PcId { get; set; }

    [JsonPropertyName("userName")]
    public string UserName { get; set; }

    [JsonPropertyName("pcName")]
    public string PcName { get; set; }

    [JsonPropertyName("tempFolderPath")]
    public string TempFolderPath { get; set; }

    [JsonPropertyName("os")]
    public OsInfo OsInfo { get; set; }
  }
}
