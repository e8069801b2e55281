/*
 * Aggregates one configuration snapshot: collection time, app version, device, session, update,
 * signing and health sections, external data profiles and a free-form key/value map. Every section
 * and collection starts as an empty instance, so a new snapshot has no null sections unless a
 * caller sets one.
 */
using System;
using System.Collections.Generic;

namespace API_Shared.DTO.Propojka
{
    public class GetCurrentConfigurationSnapshotDto
    {
        public DateTime CollectedAtUtc { get; set; }
        public string AppVersion { get; set; }
        /// <summary>
        /// The redaction flag and policy text are defaults only; nothing here masks any value.
        /// </summary>
        public bool SecretsRedacted { get; set; } = true;

        public string RedactionPolicy { get; set; } = "Config values for sensitive keys are masked and raw secrets/tokens are omitted.";

        public GetCurrentConfigurationDeviceDto Device { get; set; } = new();
        public GetCurrentConfigurationSessionDto Session { get; set; } = new();
        public GetCurrentConfigurationUpdateDto Update { get; set; } = new();
        public GetCurrentConfigurationSigningDto Signing { get; set; } = new();
        public GetCurrentConfigurationHealthDto Health { get; set; } = new();
        public List<GetCurrentConfigurationExternalDataProfileDto> ExternalDataProfiles { get; set; } = new();
        /// <summary>
        /// Keys compare case-insensitively, so "Path" and "path" address the same entry.
        /// </summary>
        public Dictionary<string, object> ConfigSnapshot { get; set; } = new(StringComparer.OrdinalIgnoreCase);
    }
}
