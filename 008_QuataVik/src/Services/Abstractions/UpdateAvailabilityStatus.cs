namespace QuataVik.Services.Abstractions;

/// <summary>
/// Value-equal record: two statuses whose fields all match compare equal and hash alike.
/// </summary>
public sealed record UpdateAvailabilityStatus(
    string CurrentVersion,
    string TargetVersion,
    bool IsUpdateAvailable,
    bool CanApply,
    bool IsInstalled,
    string ErrorMessage,
    string SelectedLane,
    string CurrentLane,
    string TargetLane,
    bool IsLaneSwitch,
    bool RequiresDowngrade,
    bool IsTargetLaneCompatible,
    string PolicyMessage
);
