/*
 * JSON shape of one detected security product. RealTimeStatus and SignatureStatus are written as
 * enum member names through JsonStringEnumConverter, while ProductState stays a raw unsigned
 * number and TypeOf is a nested object of flags.
 */
using System;
using System.Text.Json.Serialization;
using Telbenix.SystemData.Abstractions.Enums;

namespace TA.Services.Models.DataCollect.System
{
    public class AntivirusInfo
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }
        [JsonPropertyName("version")]
        public string Version { get; set; }
        [JsonPropertyName("runCommand")]
        public string RunCommand { get; set; }
        /// <summary>
        /// This property is not nullable, so an unset date serializes as DateTime.MinValue.
        /// </summary>
        [JsonPropertyName("lastOperateDate")]
        public DateTime LastOperateDate { get; set; }
        [JsonPropertyName("productState")]
        public uint ProductState { get; set; }
        [JsonPropertyName("realTimeStatus")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public RealTimeStatus RealTimeStatus { get; set; }
        [JsonPropertyName("typeOf")]
        public AntivirusSoftwareType TypeOf { get; set; }
        [JsonPropertyName("signatureStatus")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public SignatureStatus SignatureStatus { get; set; }
    }
}
