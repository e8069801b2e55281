/*
 * A plain holder of device settings whose strings start non-null: empty text, an empty JSON object
 * "{}" for DeviceInfoJson, and a fixed Name.
 */
using System;

namespace QuataVik.Helpers;

/// <summary>
/// PropojkaService device settings.
/// </summary>
public class PropojkaDeviceSettingsModel
{
    public Guid IdDevice { get; set; }
    public string Version { get; set; } = string.Empty;
    public string PublicCert { get; set; } = string.Empty;
    public string DeviceInfoJson { get; set; } = "{}";
    public string Name { get; set; } = "Zařízení";
}
