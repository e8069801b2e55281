/*
 * List of storages. Each StorageInfo gives a plain, short and Base64 name, an integer type, a
 * HasSpace flag, a volume label, a serial number and optional token details.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Processor.Interfaces.DTO.Storage.Common;

namespace Processor.Interfaces.DTO.Storage.GetStoragesInfo;

public class OutputDto
{
    [JsonPropertyName("storages")]
    public List<StorageInfo> Storages { get; set; }
}

public class StorageInfo
{
    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("shortName")]
    public string ShortName { get; set; }

    [JsonPropertyName("nameBase64")]
    public string NameBase64 { get; set; }

    [JsonPropertyName("type")]
    public int Type { get; set; }

    [JsonPropertyName("hasSpace")]
    public bool HasSpace { get; set; }

    [JsonPropertyName("volumeLabel")]
    public string VolumeLabel { get; set; }

    /// <summary>
    /// Uses the extended token shape, and is null for entries whose JSON has no tokenInfo.
    /// </summary>
    [JsonPropertyName("tokenInfo")]
    public TokenInfoExtended TokenInfo { get; set; }

    [JsonPropertyName("serialNumber")]
    public string SerialNumber { get; set; }
}
