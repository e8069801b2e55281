/*
 * JSON shape of memory figures: available, occupied and full size in megabytes, as doubles.
 */
using System.Text.Json.Serialization;

namespace TA.Services.Models.DataCollect.System
{
    internal class Ram
    {
        [JsonPropertyName("availableMb")]
        public double AvailableMb { get; set; }

        [JsonPropertyName("occupiedMb")]
        public double OccupiedMb { get; set; }

        [JsonPropertyName("fullMb")]
        public double FullMb { get; set; }
    }
}
