/*
 * JSON shape with a version string and a folder path, under version and pathToFolder.
 */
using System.Text.Json.Serialization;

namespace TA.Services.Models.DataCollect.Terminal
{
    public class TerminalInfo
    {
        [JsonPropertyName("version")]
        public string Version { get; set; }
        [JsonPropertyName("pathToFolder")]
        public string PathToFolder { get; set; }
    }
}
