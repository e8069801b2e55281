/*
 * One entry in SignsInfo: three separate validity flags, the signing time, a certificate
 * thumbprint, error text and a public key.
 */
using System;
using System.Text.Json.Serialization;

namespace Processor.Interfaces.DTO.Sign.Common;

public class Signs
{
    [JsonPropertyName("certValid")]
    public bool CertValid { get; set; }

    [JsonPropertyName("sgnValid")]
    public bool SignValid { get; set; }

    [JsonPropertyName("sgnCN")]
    public string SignCn { get; set; }

    /// <summary>
    /// System.Text.Json reads this value from an ISO 8601 string, and other formats fail
    /// deserialization.
    /// </summary>
    [JsonPropertyName("sgnDT")]
    public DateTime SignDt { get; set; }

    [JsonPropertyName("sgnCertThumb")]
    public string SignCertThumb { get; set; }

    [JsonPropertyName("errMsg")]
    public string ErrMsg { get; set; }
    /// <summary>
    /// Открытый ключ подписанта.
    /// </summary>
    [JsonPropertyName("publicKeyBodyInBase64")]
    public string PublicKeyBodyInBase64 { get; set; }

    /// <summary>
    /// This flag is separate from CertValid and SignValid; no code here derives it from them.
    /// </summary>
    [JsonPropertyName("signOK")]
    public bool SignOk { get; set; }
}
