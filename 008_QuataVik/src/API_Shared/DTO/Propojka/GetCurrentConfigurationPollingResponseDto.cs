/*
 * Result of a configuration poll: a success flag, a message, the UTC completion time and the
 * collected snapshot.
 */
using System;

namespace API_Shared.DTO.Propojka
{
    public class GetCurrentConfigurationPollingResponseDto
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public DateTime CompletedAtUtc { get; set; }
        public GetCurrentConfigurationSnapshotDto Snapshot { get; set; }
    }
}
