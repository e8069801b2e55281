/*
 * Event name strings for lifecycle telemetry, each written as lifecycle.area.event. Renaming a
 * value changes the name that gets emitted.
 */
namespace QuataVik.Services.Startup;

/// <summary>
/// Lifecycle telemetry/event vocabulary.
/// </summary>
internal static class AppLifecycleTelemetryEvents
{
    /// <summary>
    /// Intent events cover the queue: enqueued, coalesced with a pending intent, dropped, or an
    /// overload warning.
    /// </summary>
    internal const string IntentEnqueued = "lifecycle.intent.enqueued";
    internal const string IntentCoalesced = "lifecycle.intent.coalesced";
    internal const string IntentDropped = "lifecycle.intent.dropped";
    internal const string IntentOverloadWarning = "lifecycle.intent.overload_warning";
    /// <summary>
    /// Action events mark begin and end, with timeout and failure as the other outcomes.
    /// </summary>
    internal const string ActionBegin = "lifecycle.action.begin";
    internal const string ActionEnd = "lifecycle.action.end";
    internal const string ActionTimeout = "lifecycle.action.timeout";
    internal const string ActionFailed = "lifecycle.action.failed";
    /// <summary>
    /// State events record transitions that were accepted and transitions that were rejected.
    /// </summary>
    internal const string StateTransition = "lifecycle.state.transition";
    internal const string StateTransitionRejected = "lifecycle.state.transition_rejected";
    /// <summary>
    /// Shutdown events cover drain timeout and fast mode, a foreground drain with its own begin,
    /// timeout, complete and failed events, watcher clearing, and completion.
    /// </summary>
    internal const string ShutdownDrainTimeout = "lifecycle.shutdown.drain_timeout";
    internal const string ShutdownFastMode = "lifecycle.shutdown.fast_mode";
    internal const string ShutdownForegroundDrainBegin = "lifecycle.shutdown.foreground_drain_begin";
    internal const string ShutdownForegroundDrainTimeout = "lifecycle.shutdown.foreground_drain_timeout";
    internal const string ShutdownForegroundDrainComplete = "lifecycle.shutdown.foreground_drain_complete";
    internal const string ShutdownForegroundDrainFailed = "lifecycle.shutdown.foreground_drain_failed";
    internal const string ShutdownWatchersClearTimeout = "lifecycle.shutdown.watchers_clear_timeout";
    internal const string ShutdownWatchersClearFailed = "lifecycle.shutdown.watchers_clear_failed";
    internal const string ShutdownComplete = "lifecycle.shutdown.complete";
    /// <summary>
    /// Recovery events mark an attempt and its completion.
    /// </summary>
    internal const string RecoveryAttempt = "lifecycle.recovery.attempt";
    internal const string RecoveryComplete = "lifecycle.recovery.complete";
}
