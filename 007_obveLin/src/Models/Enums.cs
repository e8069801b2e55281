namespace obveLin.Models;

public enum PinnedFileStatus { Complete, Partial, Pending }

public enum PinnedNodeType { Mount, Bucket, Directory, File }

public enum NotificationType { Info, Warning, Error, UpdateAvailable }

/// <summary>
/// How a notification with the same tag as an earlier one is shown: Replace drops the earlier one,
/// Combine folds it in and counts it.
/// </summary>
public enum NotificationCollapseMode { None, Replace, Combine }
