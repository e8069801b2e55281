using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.CertOperation.Common;
using Processor.Interfaces.DTO.Enums;
using Processor.Interfaces.DTO.Storage.Common;

namespace Processor.Interfaces.DTO.Decrypt;

/// <summary>A decrypt error with what the recipient's token supports, so the client can tell the user why.</summary>
public class UnSupportTokenAlgorithmDecryptError : UniversalErrorResultDto
{
    [JsonPropertyName("additionalInfo")]
    public AdditionalInfo AdditionalInfo { get; set; }
}

public class AdditionalInfo
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    [JsonPropertyName("algorithm")]
    public CryptoAlgorithmType Algorithm { get; set; }
    [JsonPropertyName("cert")]
    public CertDescBase Cert { get; set; }
    [JsonPropertyName("tokenDescription")]
    public TokenDescription TokenDescription { get; set; }
}

public class TokenDescription
{
    [JsonPropertyName("tokenInfo")]
    public TokenInfo TokenInfo { get; set; }
    [JsonPropertyName("isDriverPathValid")]
    public bool IsDriverPathValid { get; set; }
    [JsonPropertyName("isTokenSupportAlgorithm")]
    public bool IsTokenSupportAlgorithm { get; set; }
}
