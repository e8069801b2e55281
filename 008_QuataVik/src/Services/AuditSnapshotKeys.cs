/*
 * Collects the string keys under which audit snapshot values are stored, grouped by
 * colon-separated segments. The groups are full-sync progress, the watcher's daily upload count,
 * private certificate details, the last check report and the last terminal IP. Keeping the keys as
 * constants lets writers and readers share a single spelling.
 */
namespace QuataVik.Services;

internal static class AuditSnapshotKeys
{
    /// <summary>
    /// Every key begins with Audit:Snapshot:, so filtering by that prefix finds all of them.
    /// </summary>
    internal const string FullSyncCurrentlyRunning = "Audit:Snapshot:FullSync:CurrentlyRunning";
    internal const string FullSyncLastStartedAtUtc = "Audit:Snapshot:FullSync:LastStartedAtUtc";
    internal const string FullSyncLastCompletedAtUtc = "Audit:Snapshot:FullSync:LastCompletedAtUtc";
    internal const string FullSyncLastRunUploadedFiles = "Audit:Snapshot:FullSync:LastRunUploadedFiles";
    internal const string FullSyncQueueSizeWhileRunning = "Audit:Snapshot:FullSync:QueueSizeWhileRunning";
    internal const string WatcherUploadedToday = "Audit:Snapshot:Watcher:UploadedToday";
    /// <summary>
    /// Pairs with WatcherUploadedToday and holds the UTC date that its count refers to.
    /// </summary>
    internal const string WatcherUploadedTodayDateUtc = "Audit:Snapshot:Watcher:UploadedTodayDateUtc";
    internal const string PrivateCertificateExpirationUtc = "Audit:Snapshot:PrivateCertificate:ExpirationUtc";
    internal const string PrivateCertificateUsable = "Audit:Snapshot:PrivateCertificate:Usable";
    internal const string PrivateCertificateThumbprint = "Audit:Snapshot:PrivateCertificate:Thumbprint";
    internal const string PrivateCertificateName = "Audit:Snapshot:PrivateCertificate:Name";
    internal const string CheckReportCheckedAtUtc = "Audit:Snapshot:Check:Report:CheckedAtUtc";
    internal const string CheckReportStatus = "Audit:Snapshot:Check:Report:Status";
    internal const string CheckReportSummary = "Audit:Snapshot:Check:Report:Summary";
    /// <summary>
    /// The check report stores its total, ready and not-ready counts as three separate keys.
    /// </summary>
    internal const string CheckReportTotalCount = "Audit:Snapshot:Check:Report:TotalCount";
    internal const string CheckReportReadyCount = "Audit:Snapshot:Check:Report:ReadyCount";
    internal const string CheckReportNotReadyCount = "Audit:Snapshot:Check:Report:NotReadyCount";
    internal const string TerminalLastIpUsed = "Audit:Snapshot:Terminal:LastIpUsed";
}
