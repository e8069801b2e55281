using System;
using QuataVik.Services.Abstractions;

namespace QuataVik.Views;

/// <summary>
/// Turns update-check outcomes into the State, Detail, Apply and Tone values the launch window
/// shows.
/// </summary>
internal sealed class LaunchArgumentWindowAvailabilityPresenter
{
    private readonly LaunchArgumentWindowAvailabilityMessageService _messages;

    public LaunchArgumentWindowAvailabilityPresenter(
        LaunchArgumentWindowAvailabilityMessageService? messages = null)
    {
        // Falls back to a default message service when none is supplied.
        _messages = messages ?? new LaunchArgumentWindowAvailabilityMessageService();
    }

    public string BuildFeedStatus(string effectiveFeedUrl)
    {
        return QuataVik.Properties.Resources.UPDATE_FEED_CURRENT_PREFIX + " " + effectiveFeedUrl;
    }

    public LaunchArgumentAvailabilityViewState BuildUnavailableState()
    {
        return new LaunchArgumentAvailabilityViewState(
            QuataVik.Properties.Resources.UPDATE_FEED_CHECK_UNAVAILABLE,
            string.Empty,
            string.Empty,
            LaunchArgumentAvailabilityTone.Warn);
    }

    public LaunchArgumentAvailabilityViewState BuildCheckingState()
    {
        return new LaunchArgumentAvailabilityViewState(
            QuataVik.Properties.Resources.UPDATE_FEED_CHECKING,
            string.Empty,
            string.Empty,
            LaunchArgumentAvailabilityTone.Info);
    }

    public LaunchArgumentAvailabilityViewState BuildInvalidSelectionState()
    {
        return new LaunchArgumentAvailabilityViewState(
            QuataVik.Properties.Resources.UPDATE_FEED_CHECK_INVALID_SELECTION,
            string.Empty,
            string.Empty,
            LaunchArgumentAvailabilityTone.Warn);
    }

    /// <summary>
    /// No lane lines appear here; only the status object carries them.
    /// </summary>
    public LaunchArgumentAvailabilityViewState BuildErrorState(string? errorMessage)
    {
        var detail = string.Format(
            QuataVik.Properties.Resources.UPDATE_FEED_CHECK_ERROR_DETAIL,
            _messages.FormatErrorMessage(errorMessage));

        return new LaunchArgumentAvailabilityViewState(
            QuataVik.Properties.Resources.UPDATE_FEED_CHECK_ERROR,
            detail,
            string.Empty,
            LaunchArgumentAvailabilityTone.Warn);
    }

    /// <summary>
    /// Order matters. An error outranks everything, a lane conflict outranks an available update,
    /// and up to date is the fallback.
    /// </summary>
    public LaunchArgumentAvailabilityViewState BuildState(UpdateAvailabilityStatus status)
    {
        var laneDetail = _messages.BuildLaneDetail(status);
        if (!string.IsNullOrWhiteSpace(status.ErrorMessage))
        {
            var errorDetail = string.Format(
                QuataVik.Properties.Resources.UPDATE_FEED_CHECK_ERROR_DETAIL,
                _messages.FormatErrorMessage(status.ErrorMessage));
            // Lane lines follow the error text on a new line, and only when there are any.
            if (!string.IsNullOrWhiteSpace(laneDetail))
            {
                errorDetail += Environment.NewLine + laneDetail;
            }

            return new LaunchArgumentAvailabilityViewState(
                QuataVik.Properties.Resources.UPDATE_FEED_CHECK_ERROR,
                errorDetail,
                string.Empty,
                LaunchArgumentAvailabilityTone.Warn);
        }

        // A lane conflict is reported only when a target version exists; without one, the check
        // falls through to the later branches. Here the Apply slot carries the lane lines.
        if (!status.IsTargetLaneCompatible && !string.IsNullOrWhiteSpace(status.TargetVersion))
        {
            return new LaunchArgumentAvailabilityViewState(
                _messages.Get("UPDATE_FEED_CHECK_BLOCKED_BY_LANE"),
                string.Format(
                    QuataVik.Properties.Resources.UPDATE_FEED_CHECK_VERSION_DETAIL,
                    status.CurrentVersion ?? "?",
                    status.TargetVersion ?? "?"),
                laneDetail,
                LaunchArgumentAvailabilityTone.Warn);
        }

        if (status.IsUpdateAvailable)
        {
            // Picks one of three texts: can apply, installed but cannot apply, or not installed.
            // The tone is Ok only when the update can be applied.
            var detail = status.CanApply
                ? QuataVik.Properties.Resources.UPDATE_FEED_CHECK_CAN_APPLY_YES
                : status.IsInstalled
                    ? QuataVik.Properties.Resources.UPDATE_FEED_CHECK_CAN_APPLY_NO
                    : QuataVik.Properties.Resources.UPDATE_FEED_CHECK_NOT_INSTALLED;
            if (!string.IsNullOrWhiteSpace(laneDetail))
            {
                detail += Environment.NewLine + laneDetail;
            }

            return new LaunchArgumentAvailabilityViewState(
                QuataVik.Properties.Resources.UPDATE_FEED_CHECK_AVAILABLE,
                string.Format(
                    QuataVik.Properties.Resources.UPDATE_FEED_CHECK_VERSION_DETAIL,
                    status.CurrentVersion ?? "?",
                    status.TargetVersion ?? "?"),
                detail,
                status.CanApply ? LaunchArgumentAvailabilityTone.Ok : LaunchArgumentAvailabilityTone.Warn);
        }

        // A blank version shows the unknown-version text here, while the version-detail branches
        // above show "?".
        var currentVersion = string.IsNullOrWhiteSpace(status.CurrentVersion)
            ? QuataVik.Properties.Resources.UPDATE_VERSION_UNKNOWN
            : status.CurrentVersion;
        // A lane switch with no target version is a warning, not up to date.
        if (status.IsLaneSwitch && string.IsNullOrWhiteSpace(status.TargetVersion))
        {
            return new LaunchArgumentAvailabilityViewState(
                _messages.Get("UPDATE_FEED_CHECK_NO_TARGET_FOR_SELECTED_LANE"),
                string.Format(
                    QuataVik.Properties.Resources.UPDATE_FEED_CHECK_CURRENT_DETAIL,
                    currentVersion),
                laneDetail,
                LaunchArgumentAvailabilityTone.Warn);
        }

        return new LaunchArgumentAvailabilityViewState(
            QuataVik.Properties.Resources.UPDATE_FEED_CHECK_UPTODATE,
            string.Format(
                QuataVik.Properties.Resources.UPDATE_FEED_CHECK_CURRENT_DETAIL,
                currentVersion),
            laneDetail,
            LaunchArgumentAvailabilityTone.Ok);
    }
}
