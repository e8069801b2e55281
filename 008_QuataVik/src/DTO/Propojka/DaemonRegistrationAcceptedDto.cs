/*
 * Describes the reply to an accepted daemon registration: user, tenant, optional device and group,
 * as System.Text.Json properties named like the C# members.
 */
using System;
using System.Text.Json.Serialization;

namespace QuataVik.DTO.Propojka;

public sealed class DaemonRegistrationAcceptedDto
{
    [JsonPropertyName("User")]
    public string User { get; set; }

    [JsonPropertyName("TenantId")]
    public Guid TenantId { get; set; }

    [JsonPropertyName("DeviceId")]
    public Guid? DeviceId { get; set; }

    [JsonPropertyName("Group")]
    public string Group { get; set; }
}
