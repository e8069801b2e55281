/*
 * JSON shape of one crypto-provider entry. The nullable fields let an unknown install date,
 * license state or generator state stay null rather than false or a default date.
 */
using System;
using System.Text.Json.Serialization;

namespace TA.Services.Models.DataCollect.Crypto.Providers
{
    internal class CryptoProDescription
    {
        [JsonPropertyName("version")]
        public string Version { get; set; }

        [JsonPropertyName("installDate")]
        public DateTime? InstallDate { get; set; }

        [JsonPropertyName("licenseValid")]
        public bool? LicenseValid { get; set; }

        [JsonPropertyName("randomGeneratorStatus")]

        public bool? RandomGeneratorStatus { get; set; }
    }
}
