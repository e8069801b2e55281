namespace obveLin.Util;

/// <summary>
/// Tags that mark background error notifications by their source.
/// </summary>
public static class BackgroundErrorTags
{
    /// <summary>
    /// Every tag shares the "background-error:" prefix, and each value must stay distinct to name
    /// one source.
    /// </summary>
    public const string License = "background-error:license";
    public const string Credentials = "background-error:credentials";
    public const string MountsConfig = "background-error:mounts-config";

    /// <summary>
    /// Tag for mount-related background errors.
    /// </summary>
    public const string Mount = "background-error:mount";
}
