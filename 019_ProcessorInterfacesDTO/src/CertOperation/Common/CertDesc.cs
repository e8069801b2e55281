using System.Collections.Generic;
using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.Storage.Common;

namespace Processor.Interfaces.DTO.CertOperation.Common;

public class CertDescBase
{
    [JsonPropertyName("serialNumber")]
    public string SerialNumber { get; set; }
    [JsonPropertyName("cn")]
    public string Cn { get; set; }
    [JsonPropertyName("issuer")]
    public string Issuer { get; set; }
    [JsonPropertyName("thumb")]
    public string Thumb { get; set; }
    [JsonPropertyName("o")]
    public string O { get; set; }
}

/// <summary>A certificate as the store lists it; NotBefore/NotAfter are OLE Automation dates.</summary>
public class CertDesc : CertDescBase
{
    [JsonPropertyName("country")]
    public string Country { get; set; }
    [JsonPropertyName("eku")]
    public string Eku { get; set; }
    [JsonPropertyName("email")]
    public string Email { get; set; }
    [JsonPropertyName("givenName")]
    public string GivenName { get; set; }
    [JsonPropertyName("inn")]
    public string Inn { get; set; }
    [JsonPropertyName("innFl")]
    public string InnFl { get; set; }
    [JsonPropertyName("isFL63Cert")]
    public bool IsFL63Cert { get; set; }
    [JsonPropertyName("locality")]
    public string Locality { get; set; }
    [JsonPropertyName("ogrn")]
    public string Ogrn { get; set; }
    [JsonPropertyName("ogrnIp")]
    public string OgrnIp { get; set; }
    [JsonPropertyName("ou")]
    public string Ou { get; set; }
    [JsonPropertyName("publicKeyBodyInBase64")]
    public string PublicKeyBodyInBase64 { get; set; }
    [JsonPropertyName("publicKeyOid")]
    public string PublicKeyOid { get; set; }
    [JsonPropertyName("rnsFss")]
    public string RnsFss { get; set; }
    [JsonPropertyName("rootCn")]
    public string RootCn { get; set; }
    [JsonPropertyName("rootSerialNumber")]
    public string RootSerialNumber { get; set; }
    [JsonPropertyName("rootThumb")]
    public string RootThumb { get; set; }
    [JsonPropertyName("snils")]
    public string Snils { get; set; }
    [JsonPropertyName("state")]
    public string State { get; set; }
    [JsonPropertyName("street")]
    public string Street { get; set; }
    [JsonPropertyName("surName")]
    public string SurName { get; set; }
    [JsonPropertyName("title")]
    public string Title { get; set; }
    [JsonPropertyName("notAfter")]
    public double NotAfter { get; set; }
    [JsonPropertyName("notBefore")]
    public double NotBefore { get; set; }
    [JsonPropertyName("providerName")]
    public string ProviderName { get; set; }
    [JsonPropertyName("storeName")]
    public List<string> StoreName { get; set; }
}

public class CertDescExt : CertDesc
{
    [JsonPropertyName("isFirstPerson")]
    public bool IsFirstPerson { get; set; }
    [JsonPropertyName("isCertNewQES")]
    public bool IsCertNewQES { get; set; }
    [JsonPropertyName("tokenInfo")]
    public TokenInfo TokenInfo { get; set; }
    [JsonPropertyName("extendedKeyUsage")]
    public bool ExtendedKeyUsage { get; set; }
}

public class StoredCertInfos
{
    [JsonPropertyName("certificates")]
    public List<CertDesc> Certificates { get; set; } = new();
}

/// <summary>Certificates is null until the first certificate is added.</summary>
public class StoredCertExtInfos
{
    [JsonPropertyName("certificates")]
    public List<CertDescExt> Certificates { get; set; }
}
