/*
 * The root JSON object, which nests OsInfo and PcInfo under osInfo and pcInfo.
 */
using System.Text.Json.Serialization;

namespace TA.Services.Models.DataCollect.System
{
    internal class SystemInfo
    {
        [JsonPropertyName("osInfo")]
        public OsInfo OsInfo { get; set; }
        [JsonPropertyName("pcInfo")]
        public PcInfo PcInfo { get; set; }
    }
}
