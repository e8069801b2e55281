/*
 * JSON container for crypto-provider data: one description object, a list of descriptions, and two
 * DriverInfo entries, each under its own key.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TA.Services.Models.DataCollect.Crypto.Providers
{
    internal class CryptoProvidersInfo
    {
        [JsonPropertyName("cryptoPro")]
        public CryptoProDescription CryptoProDescription { get; set; }

        [JsonPropertyName("vipnet")]
        public List<VipnetDescription> VipnetDescriptions { get; set; }

        [JsonPropertyName("rutoken")]
        public DriverInfo RuTokenDriverInfo { get; set; }

        [JsonPropertyName("jacarta")] 
        public DriverInfo JaCartaDriverInfo { get; set; }
    }

    /// <summary>
    /// DriverInfo has no JsonPropertyName, so its key follows the serializer's naming policy, which
    /// is "Version" by default.
    /// </summary>
    public class DriverInfo
    {
        public string Version { get; set; }
    }
}
