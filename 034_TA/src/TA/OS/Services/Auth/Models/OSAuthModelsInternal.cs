/*
 * Defines the JSON request and response bodies for certificate authentication: the request sends
 * AbonentId, the certificate body and the product, and the response carries a token.
 */
using System;
using System.Text.Json.Serialization;

namespace TA.OS.Services.Auth.Models
{
    internal class CertAuthRequest
    {
        /// <summary>
        /// The explicit names override any serializer naming policy.
        /// </summary>
        [JsonPropertyName("AbonentId")]
        public Guid AbonentId { get; set; }

        [JsonPropertyName("CertificateBody")]
        public string CertificateBody { get; set; }

        [JsonPropertyName("Product")]
        public string Product { get; set; }
    }

    internal class CertAuthResponse
    {
        [JsonPropertyName("Token")]
        public string Token { get; set; }
    }
}
