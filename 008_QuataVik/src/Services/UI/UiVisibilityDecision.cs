/*
 * Immutable pair of taskbar and window visibility flags plus reason.
 */
namespace QuataVik.Services.UI;

internal readonly record struct UiVisibilityDecision(bool ShowInTaskbar, bool ShowWindow, string Reason);
