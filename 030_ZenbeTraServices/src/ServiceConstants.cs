using ZenbeTra.Core;

namespace ZenbeTra.Services;

/// <summary>
/// Which channel of the update and survey server ("Cronos") the services ask: beta when the app's
/// IsBetaCronos feature is on, else production.
/// </summary>
public static class ServiceConstants
{
    public static class SoftwareUpdate
    {
        public static bool IsBeta = Constants.Features.IsBetaCronos;

        /// <summary>The update server's address (a setting of the host).</summary>
        public static string Address = "https://api-cronos.example/";
    }

    public static class SoftwareSurvey
    {
        public static bool IsBeta = Constants.Features.IsBetaCronos;

        public static bool IsProd = true;

        /// <summary>The survey server's address (a setting of the host).</summary>
        public static string Address = "https://api.updates.example/";
    }

    public static class Feedback
    {
        /// <summary>The feedback collector's address (a setting of the host).</summary>
        public static string Address = "https://callazo.atlassian.net/";
    }
}
