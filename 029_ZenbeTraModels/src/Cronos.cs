using System;
using System.Text.Json.Serialization;

namespace ZenbeTra.Models
{
    /// <summary>
    /// The latest version published by the update and survey server ("Cronos"): its version text
    /// and file address. LocalVersion and RemoteVersion are filled in by the update check and kept
    /// with the download (Info.json).
    /// </summary>
    public class Cronos
    {
        [JsonPropertyName("version")]
        public string Version { get; set; }

        [JsonPropertyName("file")]
        public string File { get; set; }

        [JsonPropertyName("filename")]
        public string Filename { get; set; }

        [JsonPropertyName("localVersion")]
        public Version LocalVersion { get; set; }

        [JsonPropertyName("remoteVersion")]
        public Version RemoteVersion { get; set; }
    }
}
