namespace obveLin.Models;

/// <summary>
/// Represents a single error occurrence with timestamp, summary, and optional full details.
/// </summary>
public record ErrorOccurrence(
    DateTime Timestamp,
    string Summary,
    string FullDetails,
    bool HasDetails);
