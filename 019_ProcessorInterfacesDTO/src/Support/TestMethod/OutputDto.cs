/*
 * Diagnostic report made of many string fields plus keyInMemory and a list of CheckCertResult
 * entries. CertDescription and CheckCertResult each pair a store name with either a certificate or
 * a result.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Processor.Interfaces.DTO.Support.TestMethod;

public class OutputDto
{
    [JsonPropertyName("keyInMemory")]    
    public bool KeyInMemory { get; set; }

    /// <summary>
    /// Every string field starts as string.Empty, so one left unset serializes as "" rather than
    /// null; a JSON null still overwrites it.
    /// </summary>
    [JsonPropertyName("cpVersion")]
    public string CpVersion { get; set; } = string.Empty;

    [JsonPropertyName("trustedURL")]
    public string TrustedURL { get; set; } = string.Empty;

    [JsonPropertyName("rngStatus")]
    public string RngStatus { get; set; }  = string.Empty;

    [JsonPropertyName("cryptoLicense")]
    public string CryptoLicense { get; set; } = string.Empty;

    [JsonPropertyName("checkCpCode")]
    public string CheckCpCode { get; set; } = string.Empty;

    [JsonPropertyName("checkCpMsg")]
    public string CheckCpMsg { get; set; } = string.Empty;

    /// <summary>
    /// Has no initializer, so unlike the strings it is null until filled.
    /// </summary>
    [JsonPropertyName("checkCerts")]
    public List<CheckCertResult> CheckCerts { get; set; }

    [JsonPropertyName("osVersion")]
    public string OsVersion { get; set; } = string.Empty;

    [JsonPropertyName("ieVersion")]
    public string IeVersion { get; set; } = string.Empty;
    
    [JsonPropertyName("userName")]
    public string UserName { get; set; } = string.Empty;

    [JsonPropertyName("computerName")]
    public string ComputerName { get; set; } = string.Empty;
}

/// <summary>
/// Both fields are nullable, so an entry may leave out either store or certBase64.
/// </summary>
public class CertDescription
{
    [JsonPropertyName("store")]
    public string? Store { get; set; }

    [JsonPropertyName("certBase64")]
    public string? CertBase64 { get; set; }
}

public class CheckCertResult
{
    [JsonPropertyName("store")]
    public string Store { get; set; }

    [JsonPropertyName("result")]
    public string Result { get; set; }
}
