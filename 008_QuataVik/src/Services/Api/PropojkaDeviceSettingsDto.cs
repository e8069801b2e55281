namespace QuataVik.Services.Api;

public class PropojkaDeviceSettingsDto
{
    public Guid IdDevice { get; set; }
    public Guid IdUser { get; set; }
    public Guid IdCompany { get; set; }
    public DateTime DateCreated { get; set; }
    public string? AuditSnapshotJson { get; set; }

    // Installed version reported by the node.
    public string InstalledVersion { get; set; } = string.Empty;

    // Desired minimum severity for the backend relay log.
    public string LogLevel { get; set; } = "Error";
    /// <summary>
    /// A JSON object kept as a string, with an empty object by default.
    /// </summary>
    public string LogLevelOverridesJson { get; set; } = "{}";
    public PropojkaDeviceSettingsJsonDto Settings { get; set; } = new();
}

public class PropojkaDeviceSettingsJsonDto
{
    public bool IsServiceEnabled { get; set; } = true;

    [Newtonsoft.Json.JsonProperty("provider")]
    public string? Provider { get; set; }

    public bool UpdateEnabled { get; set; }

    // Per-node sync pause: null/true = syncing, false = deliberately paused.
    public bool? IsSyncActive { get; set; }

    // Optional per-node upload-limit overrides (bytes/second). null = use the
    // global Day/Night limit on that node.
    public long? UploadSpeedOverrideDay { get; set; }
    public long? UploadSpeedOverrideNight { get; set; }

    // VaTech bridge override per node. null = inherit the node's own configuration.
    public string? VaTechBridgeExePath { get; set; }
    public string? VaTechBridgeWorkDir { get; set; }
}
