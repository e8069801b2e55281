/*
 * JSON shape of one entry in the provider description list: a name, a version and an install date
 * that may be null.
 */
using System;
using System.Text.Json.Serialization;

namespace TA.Services.Models.DataCollect.Crypto.Providers
{
    internal class VipnetDescription
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("version")]
        public string Version { get; set; }

        [JsonPropertyName("installDate")]
        public DateTime? InstallDate { get; set; }
    }
}
