/*
 * Plain data shapes for a health snapshot: a status string per component, startup-recovery attempt
 * counts, next delay and last error, plus a nested lifecycle configuration and lifecycle counters.
 */
namespace API_Shared.DTO.Propojka
{
    public class GetCurrentConfigurationHealthDto
    {
        public string? Registry { get; set; }
        public string? PublicCert { get; set; }
        public string? DeviceSettings { get; set; }
        public string? ApiCore { get; set; }
        public string? Profiles { get; set; }
        public string? Init { get; set; }
        public string? Startup { get; set; }
        public string? StartupRecovery { get; set; }
        /// <summary>
        /// Nullable counts, so an unreported value stays null and is not mistaken for zero
        /// attempts.
        /// </summary>
        public int? InitAttempts { get; set; }
        public int? StartupRecoveryAttemptCount { get; set; }
        public int? StartupRecoveryNextDelaySeconds { get; set; }
        public string? StartupRecoveryLastError { get; set; }
        /// <summary>
        /// Built eagerly, like Lifecycle below, so a new snapshot always has both nested objects
        /// and callers can read their fields without a null check; their own members still start
        /// null.
        /// </summary>
        public GetCurrentConfigurationLifecycleConfigDto LifecycleConfig { get; set; } = new();
        public GetCurrentConfigurationLifecycleHealthDto Lifecycle { get; set; } = new();
    }

    public class GetCurrentConfigurationLifecycleConfigDto
    {
        public int? StartupTimeoutSeconds { get; set; }
        public int? ShutdownDrainSeconds { get; set; }
        public int? RecoveryIntervalSeconds { get; set; }
        public int? RecoveryMaxBackoffSeconds { get; set; }
        public int? IntentOverloadWarnEvery { get; set; }
        public string? ShutdownMode { get; set; }
        public int? InjectStartupDelayOnceMs { get; set; }
        public bool? InjectStartupFailOnce { get; set; }
    }

    /// <summary>
    /// Each intent counter comes as a total plus protocol and tray figures, and all stay nullable
    /// so missing data is not read as zero.
    /// </summary>
    public class GetCurrentConfigurationLifecycleHealthDto
    {
        public int? IntentCoalescedTotal { get; set; }
        public int? IntentCoalescedProtocol { get; set; }
        public int? IntentCoalescedTray { get; set; }
        public int? IntentDroppedTotal { get; set; }
        public int? IntentDroppedProtocol { get; set; }
        public int? IntentDroppedTray { get; set; }
        public int? ProtocolDedupSkippedTotal { get; set; }
    }
}
