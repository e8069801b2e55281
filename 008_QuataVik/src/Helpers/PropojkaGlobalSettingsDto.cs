using System;

namespace QuataVik.Helpers;


/// <summary>
/// Globální nastavení propojky: povolení updatu, URL update serveru.
/// </summary>
public class PropojkaGlobalSettingsDto
{
    public bool UpdateEnabled { get; set; }
    public string? UpdateUrl { get; set; }
}

/// <summary>
/// Per-device Propojka settings.
/// </summary>
public class PropojkaDeviceSettingsDto
{
    public Guid IdDevice { get; set; }
    public Guid IdUser { get; set; }
    public Guid IdCompany { get; set; }
    /// <summary>
    /// Initialised so a new instance never has null Settings. JSON that sets it to null can still
    /// leave it null.
    /// </summary>
    public PropojkaDeviceSettingsJsonDto Settings { get; set; } = new();
    public string InstalledVersion { get; set; } = string.Empty;
    public DateTime DateCreated { get; set; }
}

/// <summary>
/// JSON část nastavení zařízení.
/// </summary>
public class PropojkaDeviceSettingsJsonDto
{
    /// <summary>
    /// Defaults to true, so JSON that omits this field leaves the service enabled.
    /// </summary>
    public bool IsServiceEnabled { get; set; } = true;
    public bool UpdateEnabled { get; set; }
    public string? VaTechBridgeExePath { get; set; }
    public string? VaTechBridgeWorkDir { get; set; }
}
