/*
 * JSON shape of one disk: a flag, the root path and three sizes in megabytes. The sizes are
 * doubles, so fractional values are kept.
 */
using System.Text.Json.Serialization;

namespace TA.Services.Models.DataCollect.System
{
    internal class Disk
    {
        [JsonPropertyName("diskOfTA")]
        public bool DiskOfTA { get; set; }

        [JsonPropertyName("rootPath")]
        public string RootPath { get; set; }

        [JsonPropertyName("availableMb")]
        public double AvailableMb { get; set; }

        [JsonPropertyName("occupiedMb")]
        public double OccupiedMb { get; set; }

        [JsonPropertyName("fullMb")]
        public double FullMb { get; set; }
    }
}
