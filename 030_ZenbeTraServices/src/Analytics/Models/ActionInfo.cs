namespace ZenbeTra.Services.Analytics.Models;

/// <summary>The views an action is reported from (IAnalyticsService.SendActionInfo).</summary>
public enum Views
{
    Video
}

/// <summary>The controls whose use is reported (IAnalyticsService.SendActionInfo).</summary>
public enum Interaction
{
    MainstreamButton,
    SubstreamButton
}
