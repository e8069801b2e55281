/*
 * Plain data classes for a device: its model's string members start non-null, with device details
 * held as JSON text, beside a separate set of network and OS identity strings.
 */
namespace QuataVik.Services.Api;

/// <summary>
/// Local GUI model for the admin device-settings API.
/// </summary>
public class PropojkaDeviceSettingsModel
{
    public Guid IdDevice { get; set; }
    public string Version { get; set; } = string.Empty;
    public string PublicCert { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to an empty JSON object, so a new model already holds parseable JSON.
    /// </summary>
    public string DeviceInfoJson { get; set; } = "{}";
    public string? AuditSnapshotJson { get; set; }
    public string Name { get; set; } = "Zařízení";
}

public class DeviceInfoDto
{
    public string IpAddress { get; set; } = string.Empty;
    public string MacAddress { get; set; } = string.Empty;
    public string MachineName { get; set; } = string.Empty;
    public string OsVersion { get; set; } = string.Empty;
}
