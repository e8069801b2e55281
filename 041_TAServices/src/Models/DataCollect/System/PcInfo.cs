/*
 * Groups hardware data for JSON: one Cpu, one Ram and a list of Disk entries under the disks key.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TA.Services.Models.DataCollect.System
{
    internal class PcInfo
    {
        [JsonPropertyName("cpu")]
        public Cpu Cpu { get; set; }

        [JsonPropertyName("ram")]
        public Ram Ram { get; set; }

        [JsonPropertyName("disks")]
        public List<Disk> Disks {get; set;}
    }
}
