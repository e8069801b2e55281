using System;

namespace obveLin.Util;

public static class ErrorDisplayHelper
{
    /// <summary>
    /// Extracts a short, user-friendly summary from a potentially multi-line error message.
    /// Returns the first line and whether there are additional lines to show.
    /// </summary>
    public static (string Summary, bool HasDetails) Summarize(Exception e)
    {
        var fullMessage = e.Message;

        // Process.InvokeAndCheck exceptions embed stderr after "Stderr: "
        const string stderrPrefix = "Stderr:";
        var stderrIndex = fullMessage.IndexOf(stderrPrefix, StringComparison.Ordinal);
        if (stderrIndex != -1)
        {
            var stderrPart = fullMessage[(stderrIndex + stderrPrefix.Length)..].TrimStart();
            var stderrNewline = stderrPart.IndexOf('\n');
            if (stderrNewline != -1)
                stderrPart = stderrPart[..stderrNewline];
            return (stderrPart.Trim(), true);
        }

        var newlineIndex = fullMessage.IndexOf('\n');
        if (newlineIndex == -1)
            return (fullMessage, false);

        // TrimEnd('\r') handles CRLF messages, where the split at '\n' leaves a trailing carriage
        // return.
        var firstLine = fullMessage[..newlineIndex].TrimEnd('\r').Trim();
        var hasDetails = !string.IsNullOrWhiteSpace(fullMessage[(newlineIndex + 1)..]);
        return (firstLine, hasDetails);
    }
}
