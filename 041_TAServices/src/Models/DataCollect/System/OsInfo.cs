/*
 * JSON shape of operating system data. The version and the bitness are both plain strings.
 */
using System.Text.Json.Serialization;

namespace TA.Services.Models.DataCollect.System
{
    internal class OsInfo
    {
        [JsonPropertyName("fullName")]
        public string FullName { get; set; }
        
        [JsonPropertyName("version")]
        public string Version { get; set; }

        [JsonPropertyName("bitness")]
        public string Bitness { get; set; }
    }
}
