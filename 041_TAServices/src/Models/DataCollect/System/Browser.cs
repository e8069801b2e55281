/*
 * JSON shape of one installed browser: its name, its version, whether it is the default, its run
 * command and its install location.
 */
using System.Text.Json.Serialization;

namespace TA.Services.Models.DataCollect.System
{
    public class Browser
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("version")]
        public string Version { get; set; }

        [JsonPropertyName("isDefault")]
        public bool IsDefault { get; set; }

        [JsonPropertyName("runCommand")]
        public string RunCommand { get; set; }
        
        [JsonPropertyName("installIn")]
        public string InstallIn { get; set; } 
    }
}
