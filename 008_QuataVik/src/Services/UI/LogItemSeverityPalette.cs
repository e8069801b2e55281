/*
 * Maps a log line's System.Drawing foreground color to a severity, then maps that severity to a
 * translucent Avalonia background tint.
 */
using Avalonia.Media;

namespace QuataVik.Services.UI;

internal static class LogItemSeverityPalette
{
    /// <summary>
    /// Alpha 51 is about 20% opacity; 38 is about 15%.
    /// </summary>
    private static readonly Color ErrorBackground = Color.FromArgb(51, 255, 90, 90);
    private static readonly Color SuccessBackground = Color.FromArgb(38, 90, 255, 122);
    private static readonly Color EndBackground = Color.FromArgb(38, 255, 195, 90);

    internal static LogItemSeverity ResolveSeverity(System.Drawing.Color? foregroundColor)
    {
        // Matched with System.Drawing.Color equality against the known colors; null or any other
        // color falls through to Neutral.
        if (foregroundColor == System.Drawing.Color.Red)
        {
            return LogItemSeverity.Error;
        }

        if (foregroundColor == System.Drawing.Color.Green)
        {
            return LogItemSeverity.Success;
        }

        if (foregroundColor == System.Drawing.Color.Orange)
        {
            return LogItemSeverity.End;
        }

        return LogItemSeverity.Neutral;
    }

    internal static Color ResolveBackground(LogItemSeverity severity)
    {
        // Neutral gets default(Color), which is fully transparent.
        return severity switch
        {
            LogItemSeverity.Error => ErrorBackground,
            LogItemSeverity.Success => SuccessBackground,
            LogItemSeverity.End => EndBackground,
            _ => default
        };
    }
}
