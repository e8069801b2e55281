using System.Text.Json.Serialization;
using System.Collections.Generic;
using Processor.Interfaces.DTO.BaseInfo;
using Processor.Interfaces.DTO.Storage.Common;

namespace Processor.Interfaces.DTO.CertOperation.CreateCertificateRequest;

/// <summary>A key pair and certificate request in a container (or on the token given); dates as yyyy-MM-ddTHH:mm:ss.</summary>
public class InputDto : MinimalInputUniversalObjectDto
{
    [JsonPropertyName("dn")]
    public string Dn { get; set; }
    [JsonPropertyName("localProvider")]
    public int LocalProvider { get; set; }
    [JsonPropertyName("eku")]
    public string Eku { get; set; }
    [JsonPropertyName("exportedKey")]
    public bool ExportedKey { get; set; }
    [JsonPropertyName("identificationKind")]
    public int IdentificationKind { get; set; }
    [JsonPropertyName("months")]
    public int Months { get; set; }
    [JsonPropertyName("password")]
    public string Password { get; set; }
    [JsonPropertyName("storageName")]
    public string StorageName { get; set; }
    [JsonPropertyName("altNames")]
    public List<AltName> AltNames { get; set; }
    [JsonPropertyName("statedAt")]
    public string StatedAt { get; set; }
    [JsonPropertyName("endAt")]
    public string EndAt { get; set; }
    [JsonPropertyName("template")]
    public string Template { get; set; }
    [JsonPropertyName("tokenInfo")]
    public TokenInfoExtended TokenInfo { get; set; }
    [JsonPropertyName("selectThumb")]
    public string? SelectThumb { get; set; }
    [JsonPropertyName("signRequest")]
    public bool SignRequest { get; set; }
}

public class AltName
{
    [JsonPropertyName("name")]
    public string Name { get; set; }
    [JsonPropertyName("value")]
    public string Value { get; set; }
}

public class OutputDto
{
    [JsonPropertyName("containerName")]
    public string ContainerName { get; set; }
    [JsonPropertyName("bdRequest")]
    public string BdRequest { get; set; }
    [JsonPropertyName("volumeLabel")]
    public string VolumeLabel { get; set; }
    [JsonPropertyName("storageName")]
    public string StorageName { get; set; }
    [JsonPropertyName("storageNameBase64")]
    public string StorageNameBase64 { get; set; }
    [JsonPropertyName("storageType")]
    public int StorageType { get; set; }
    [JsonPropertyName("storageShortName")]
    public string StorageShortName { get; set; }
    [JsonPropertyName("certExpired")]
    public bool CertExpired { get; set; }
}
