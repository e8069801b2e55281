namespace obveLin.Models;

/// <summary>
/// Payload stored on a <see cref="Notification"/> row that groups repeated errors.
/// Carries the immutable list of <see cref="ErrorOccurrence"/> snapshots
/// - one per fail - so the collapsed widget and the History dialog can
/// iterate the full fold, not just the newest entry.
/// </summary>
/// <param name="Title">
/// The title carried by the newest occurrence.
/// </param>
/// <param name="Occurrences">
/// Full fold history of occurrences.
/// </param>
public record ErrorNotificationPayload(
    string Title,
    IReadOnlyList<ErrorOccurrence> Occurrences)
{
    /// <summary>The last occurrence in the list; useful for widgets that only render one row.</summary>
    public ErrorOccurrence Latest =>
        Occurrences.Count > 0
            ? Occurrences[^1]
            : throw new InvalidOperationException("ErrorNotificationPayload.Occurrences is empty");
}
