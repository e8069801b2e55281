using Newtonsoft.Json;

namespace LandeRix.Models;

/// <summary>
/// Reply of a device's led/movie/config; Sync is also filled from the gestalt group on pro devices.
/// </summary>
public class LedMovieConfig
{
    [JsonProperty("frame_delay")] public int FrameDelay { get; set; }
    [JsonProperty("leds_number")] public int LedsNumber { get; set; }
    [JsonProperty("sync")] public SyncConfig Sync { get; set; } = new SyncConfig();

    public class SyncConfig
    {
        [JsonProperty("mode")] public string Mode { get; set; }
        [JsonProperty("slave_id")] public string SlaveID { get; set; }
        [JsonProperty("master_id")] public string MasterID { get; set; }
    }
}
