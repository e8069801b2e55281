namespace QuataVik.Views;


/// <summary>
/// Apply also holds lane lines in the lane and up-to-date states.
/// </summary>
internal sealed record LaunchArgumentAvailabilityViewState(
    string State,
    string Detail,
    string Apply,
    LaunchArgumentAvailabilityTone Tone);
