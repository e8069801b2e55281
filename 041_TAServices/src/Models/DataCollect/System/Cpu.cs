/*
 * JSON shape of processor data. Cores is kept as a string, not as a number.
 */
using System.Text.Json.Serialization;

namespace TA.Services.Models.DataCollect.System
{
    internal class Cpu
    {

        [JsonPropertyName("fullName")]
        public string FullName { get; set; }

        [JsonPropertyName("cores")]
        public string Cores { get; set; }
    }
}
