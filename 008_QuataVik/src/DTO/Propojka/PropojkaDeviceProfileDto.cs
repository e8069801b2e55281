/*
 * Describes a device's external-data profile as Newtonsoft JSON whose names equal the property
 * names. It holds profile, device-key and device ids, a name and path, boolean switches, storage
 * endpoints, optional day and night upload speed overrides, and an optional bridge executable path
 * and working directory.
 */
using Newtonsoft.Json;
using System;
using QuataVik.Services.Abstractions;

namespace QuataVik.DTO.Propojka;

public class PropojkaDeviceProfileDto
{
    /// <summary>
    /// This is nullable, unlike the device-key and device ids, which read as Guid.Empty when absent
    /// from the JSON.
    /// </summary>
    [JsonProperty("IdExternalDataProfile")]
    public Guid? IdExternalDataProfile { get; set; }

    [JsonProperty("IdExternalDataDeviceKey")]
    public Guid IdExternalDataDeviceKey { get; set; }

    [JsonProperty("IdDevice")]
    public Guid IdDevice { get; set; }

    [JsonProperty("Name")]
    public string Name { get; set; }

    [JsonProperty("Path")]
    public string Path { get; set; }

    [JsonProperty("IsActive")]
    public bool IsActive { get; set; }

    /// <summary>
    /// NullValueHandling.Ignore makes Newtonsoft leave the "Pairing" key out entirely when no
    /// settings are set, instead of writing null.
    /// </summary>
    [JsonProperty("Pairing", NullValueHandling = NullValueHandling.Ignore)]
    public ExternalDataPairingSettings? Pairing { get; set; }

    [JsonProperty("DataTypeJsonRevision")]
    public string? DataTypeJsonRevision { get; set; }

    [JsonProperty("UpdateEnabled")]
    public bool UpdateEnabled { get; set; }

    [JsonProperty("IsServiceEnabled")]
    public bool IsServiceEnabled { get; set; }

    [JsonProperty("StorageEndpoint")]
    public string? StorageEndpoint { get; set; }

    [JsonProperty("StorageEndpointLegacy")]
    public string? StorageEndpointLegacy { get; set; }

    [JsonProperty("IsSyncActive")]
    public bool? IsSyncActive { get; set; }

    [JsonProperty("UploadSpeedOverrideDay")]
    public long? UploadSpeedOverrideDay { get; set; }

    [JsonProperty("UploadSpeedOverrideNight")]
    public long? UploadSpeedOverrideNight { get; set; }

    [JsonProperty("VaTechBridgeExePath")]
    public string? VaTechBridgeExePath { get; set; }

    [JsonProperty("VaTechBridgeWorkDir")]
    public string? VaTechBridgeWorkDir { get; set; }
}
