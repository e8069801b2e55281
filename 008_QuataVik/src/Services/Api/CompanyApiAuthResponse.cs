using Newtonsoft.Json;

namespace QuataVik.Services.Api
{
    /// <summary>
    /// Response z Company API
    /// Propojuje JSON keys s C# properties
    /// </summary>
    internal class CompanyApiAuthResponse
    {
        /// <summary>
        /// Bearer token (JSON key: "bt")
        /// </summary>
        [JsonProperty("bt")]
        public string Bt { get; set; } = string.Empty;

        /// <summary>
        /// Refresh token (JSON key: "rt")
        /// </summary>
        [JsonProperty("rt")]
        public string Rt { get; set; } = string.Empty;
    }
}
