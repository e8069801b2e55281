/*
 * Describes a daemon's registration request: its tenant, an optional device and the names of the
 * command types it can handle.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace QuataVik.DTO.Propojka;

public sealed class DaemonRegistrationDto
{
    [JsonPropertyName("TenantId")]
    public Guid TenantId { get; set; }

    [JsonPropertyName("DeviceId")]
    public Guid? DeviceId { get; set; }

    [JsonPropertyName("SupportedCommandTypes")]
    public List<string> SupportedCommandTypes { get; set; }
}
